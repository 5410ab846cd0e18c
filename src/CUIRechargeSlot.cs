/*
 * Fills a recharge entry's labels from the inspector values nRMG and nAward. On click it sends a
 * "role_tempTest" request whose payload depends on emType. The reply overwrites the player's coin
 * and cash totals and fires the base-info refresh delegate. The click effect plays as soon as the
 * request is sent, before any reply.
 */
using UnityEngine;

public class CUIRechargeSlot : MonoBehaviour {

    public int nRMG;
    public int nAward;
    public UIButton m_uiButton;
    public UILabel m_uiLabelRMB;
    public UILabel m_uiLabelAward;
    public UILabel m_uiLabelDes;

    public enum EM_TYPE
    {
        EM_TYPE_Money,
        EM_TYPE_Gold
    };
    public EM_TYPE emType;

    // Use this for initialization
    void Start () 
    {
        UIEventListener.Get(m_uiButton.gameObject).onClick = OnClickOK;
        RefreshRechargeInfo();
    }
    
    void OnClickOK(GameObject go)
    {

        switch (emType)
        {
            case EM_TYPE.EM_TYPE_Money:
                {
                    // The payload order is {coin amount, cash amount}. The Money type sends
                    // {nAward, 0} and the Gold type sends {0, nAward}.
                    Server.Instance.SendToPlayer("role_tempTest", new object[] { nAward, 0 },
                            (JSONNode json) =>
                            {
                                // Both branches handle the reply the same way: the server totals
                                // replace the local ones, then the displays are refreshed.
                                CPlayerInfo.Instance.m_pBaseInfo.nMoney = json["nowCoin"].AsInt;
                                CPlayerInfo.Instance.m_pBaseInfo.nGold = json["nowCash"].AsInt;
                                CPlayerInfo.Instance.m_dlgBaseInfo();
                            });
                }
                break;
            case EM_TYPE.EM_TYPE_Gold:
                {
                    Server.Instance.SendToPlayer("role_tempTest", new object[] { 0, nAward },
                        (JSONNode json) =>
                        {
                            CPlayerInfo.Instance.m_pBaseInfo.nMoney = json["nowCoin"].AsInt;
                            CPlayerInfo.Instance.m_pBaseInfo.nGold = json["nowCash"].AsInt;
                            CPlayerInfo.Instance.m_dlgBaseInfo();                            
                        });
                }
                break;
        }
        
        CEffectMgr.Instance.CreateClickEff(m_uiButton.transform);
    }

    public void RefreshRechargeInfo()
    {
        // Starting from string.Empty forces string concatenation. For example, nRMG 6 becomes "6"
        // followed by the localized money unit.
        m_uiLabelRMB.text = string.Empty + nRMG + CStringMgr.GetSString(CStringMgr.CONTENT.Common_MoneyUnit);
        m_uiLabelAward.text = string.Empty + nAward;
    }
}
