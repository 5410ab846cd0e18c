/*
 * Panel that shows a star count and a coin count and runs an automatic battle through the
 * "star_war" request. Pressing the battle button disables it until the reply arrives. A reply with
 * code 2 leads to an offer to buy SP through "role_buySP". Any other reply applies the returned
 * income and SP to CPlayerInfo. Closing only hides the panel through CUIManager.
 */
using UnityEngine;

public class CUIAutoWar : CUIBase
{
    public UIButton m_btnClose;
    public UIButton m_btnAutoWar;
    public UILabel m_txtStar;           // 最大通关星数
    public UILabel m_coin;              // 金币

    // Use this for initialization
    void Start()
    {
        UIEventListener.Get(m_btnAutoWar.gameObject).onClick = OnAutoWar;
        UIEventListener.Get(m_btnClose.gameObject).onClick = OnClose;
    }

    /// <summary>
    /// Both labels get a "*" prefix, so star 3 and coin 250 show as "*3" and "*250".
    /// </summary>
    public void Refresh(int star, int coin)
    {
        m_txtStar.text = "*" + star;
        m_coin.text = "*" + coin;
    }

    // 关闭
    void OnClose(GameObject go)
    {
        CUIManager.Inst.SetUIVisible(CUIManager.EM_UIList.EM_UIList_AutoWar, false);
    }

    // 自动作战
    void OnAutoWar(GameObject go)
    {
        // Disabling the button blocks a second request while this one is pending; the callback
        // turns it back on at its end.
        m_btnAutoWar.isEnabled = false;
        Server.Instance.SendToPlayer("star_war", null, (JSONNode json) =>
        {
            if (json["code"].AsInt == 2)  //体力不够
            {
                CUIMsgBox.Show(CStringMgr.GetSString(CStringMgr.CONTENT.UI_NoSpBuySp), true, (bool isOK) =>
                {
                    if (isOK) //购买体力
                    {
                        Server.Instance.SendToPlayer("role_buySP", null, (JSONNode json2) =>
                        {
                            if (json2["isSuccess"].AsInt == 1)
                            {
                                CPlayerInfo.Instance.m_pBaseInfo.nMoney = json2["nowCoin"].AsInt;
                                CPlayerInfo.Instance.m_pBaseInfo.nGold = json2["nowCash"].AsInt;
                                CPlayerInfo.Instance.m_pBaseInfo.lLastSpRecover = (long)json2["lastSpRecover"].AsDouble;
                                CPlayerInfo.Instance.SP = json2["sp"].AsInt;
                                // Calls the delegate that panels register through
                                // RegisterBaseInfoDlg, so they redraw the new money, cash and SP.
                                CPlayerInfo.Instance.m_dlgBaseInfo();
                            }
                            else
                            {
                                CUIMsgBox.Show(CStringMgr.GetSString(CStringMgr.CONTENT.Common_NoDiamond));
                            }
                        });
                    }
                });
            }
            else
            {
                // Every code other than 2 comes here. The reward goes to CIncomeManager and is
                // shown before SP is updated.
                CPlayerInfo.Instance.m_pBaseInfo.lLastSpRecover = (long)json["lastSpRecover"].AsDouble;
                CIncomeObj income = CIncomeManager.sendIncome(json["income"]);
                CUIIncomeShow.Show(income);
                CPlayerInfo.Instance.SP = json["sp"].AsInt;
            }
            // Runs after both branches, so in the SP case the button is enabled again as soon as
            // the message box opens, not after a purchase.
            m_btnAutoWar.isEnabled = true;
        });

    }
}
