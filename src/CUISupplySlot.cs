/*
 * Shows one purchasable supply item in a list slot and buys it from the server. SetInfo loads the
 * table entry for an ID into m_stInfo and fills the name, owned count, description, icon and
 * price. The buy button, wired in Start, sends that entry's ID. On success it stores the returned
 * balances and supply count, then calls SetInfo again so the slot redraws from the new values.
 */
using UnityEngine;
using SimpleJSON;

public class CUISupplySlot : MonoBehaviour {
    public UISprite m_uiIcon;
    public UISprite m_uiPriceIcon;
    public UILabel m_uiLabelPrice;
    public UILabel m_uiLabelName;
    public UILabel m_uiLabelDes;
    public UIButton m_uiButtonBuy;

    /// <summary>
    /// Set by SetInfo, and null if the table has no entry for the ID; OnClickBuy does nothing while
    /// it is null.
    /// </summary>
    protected CTBLInfo.ST_Supply m_stInfo;
    void Start()
    {
        UIEventListener.Get(m_uiButtonBuy.gameObject).onClick = OnClickBuy;
    }

    // Update is called once per frame
    void Update()
    {

    }

    public void SetInfo(int nID)
    {
        m_stInfo = CTBLInfo.Inst.GetSupply(nID);
        if (m_stInfo != null)
        {
            m_uiLabelName.text = m_stInfo.strName;
            int nNum = CPlayerInfo.Instance.GetSupply(nID);
            // The owned count is appended only when positive, e.g. 3 owned gives "Name X3"; zero
            // shows the bare name.
            if (nNum > 0)
            {
                m_uiLabelName.text += " X" + nNum;
            }
            // A positive value is shown as a percentage through the comment's format string, e.g.
            // 0.15 is passed as 15; otherwise the comment is shown as is.
            if (m_stInfo.fSupplyValue > 0)
            {
                m_uiLabelDes.text = string.Format(m_stInfo.strComment, m_stInfo.fSupplyValue*100);
            }
            else
            {
                m_uiLabelDes.text = m_stInfo.strComment;
            }
            CTBLInfo.ST_CommonIcon stIcon = CTBLInfo.Inst.GetCommonIcon(m_stInfo.nIconID);
            CUIManager.Inst.SetSprite(ref m_uiIcon, stIcon.szAltas, stIcon.szIcon);
            m_uiLabelPrice.text = "" + m_stInfo.nPrice;
            m_uiPriceIcon.spriteName = m_stInfo.bIsCoin ? "NewTK31" : "NewTK34";
        }
        else
        {
            Debug.LogError("Error Supply Info!");
        }
    }

    void OnClickBuy(GameObject go)
    {
        if (m_stInfo == null)
        {
            return;
        }
        // The response code picks the outcome: 0 shows a buy-failed box, 1 applies the returned
        // balances and supply count, and 2 says the currency chosen by bIsCoin is short; other
        // codes do nothing.
        Server.Instance.SendToPlayer("supply_buy", new object[]{m_stInfo.nID}, (JSONNode json)=>{
            int nRet = json["code"].AsInt;
            if (nRet == 0)
            {
                CUIMsgBox.Show(CStringMgr.GetSString(CStringMgr.CONTENT.Common_BuyFailed), 0);
            }
            else if (nRet == 1)
            {
                // Gold is read before the server values overwrite it so the amount spent can be
                // reported, e.g. 500 before and 450 after reports 50; a zero difference is not
                // reported.
                int nBefore = CPlayerInfo.Instance.Gold;
                CPlayerInfo.Instance.Money = json["nowCoin"].AsInt;
                CPlayerInfo.Instance.Gold = json["nowCash"].AsInt;

                JSONNode supplyInfo = json["supplyInfo"];
                CPlayerInfo.Instance.SetSupply(supplyInfo["supplyID"].AsInt, supplyInfo["num"].AsInt);

                SetInfo(m_stInfo.nID);
                int nAfter = CPlayerInfo.Instance.Gold;
                int nOffset = nBefore - nAfter;
                if (nOffset != 0)
                {
                    TDGAItem.OnPurchase("buySupply",1,nOffset);
                }
            }
            else if (nRet == 2)
            {
                string szTitle = m_stInfo.bIsCoin ? CStringMgr.GetSString(CStringMgr.CONTENT.Common_Money) : CStringMgr.GetSString(CStringMgr.CONTENT.Common_Diamond);
                szTitle += CStringMgr.GetSString(CStringMgr.CONTENT.Common_NotEnough);
                CUIMsgBox.Show(szTitle,0);
            }
        });
    }
}
