/*
 * Shows the player's stamina hearts, coin and cash totals on the main board, and handles buying
 * stamina with cash. Start wires the three buttons and registers InitBaseInfo with CPlayerInfo as
 * its base-info callback, so the labels are redrawn from CPlayerInfo's values. While stamina is
 * below the maximum, Update writes a countdown into the SP label; at or above the maximum, SetSP
 * writes "MAX" or "+n" there instead. OnClickSP hides any open tank display, asks for
 * confirmation, sends "role_buySP" and copies the server's totals back into CPlayerInfo. It
 * re-shows the hidden tank views on the success, failure and cancel paths.
 */
using UnityEngine;
using SimpleJSON;

public class CUIMainBoard_BaseInfo : MonoBehaviour
{
    public GameObject[] m_objSPHeart;
    public UILabel m_uiLabelSP;
    public UILabel m_uiLabelMoney;
    public UILabel m_uiLabelGold;
    public UIButton m_uiButtunSP;
    public UIButton m_uiButtonMoney;
    public UIButton m_uiButtonGold;

    void Start()
    {
        UIEventListener.Get(m_uiButtunSP.gameObject).onClick = OnClickSP;
        UIEventListener.Get(m_uiButtonMoney.gameObject).onClick = OnClickMoney;
        UIEventListener.Get(m_uiButtonGold.gameObject).onClick = OnClickGold;
        
        CPlayerInfo.Instance.RegisterBaseInfoDlg(InitBaseInfo, true);
    }

    void Update()
    {
        if (CPlayerInfo.Instance.m_timeCtrlSP.IsActive())
        {
            float fTime = CPlayerInfo.Instance.m_timeCtrlSP.GetLastTime();
            // The cast applies to fTime before the division, so this is integer math: 125.7
            // seconds becomes 125, which gives 2 minutes and 5 seconds and the text "02:05".
            int nMin = (int)fTime / 60;
            int nSec = (int)fTime % 60;
            m_uiLabelSP.text = string.Format("{0:00}:{1:00}",nMin,nSec);
        }
    }

    public void InitBaseInfo()
    {
        m_uiLabelMoney.text = string.Empty + CPlayerInfo.Instance.Money;
        m_uiLabelGold.text = string.Empty + CPlayerInfo.Instance.Gold;
        SetSP(CPlayerInfo.Instance.SP);
    }

    protected void SetSP(int nSP)
    {
        // A heart at index i is shown only when i is below nSP; with a maximum of 5 and nSP of 3,
        // hearts 0 to 2 show and 3 and 4 hide. The array needs at least MAXSPHEART entries.
        for (int i = 0; i < Constants.MAXSPHEART; i++)
        {
            if (i < nSP)
            {
                NGUITools.SetActive(m_objSPHeart[i], true);
            }
            else
            {
                NGUITools.SetActive(m_objSPHeart[i], false);
            }
        }

        // When stamina is below the maximum, the label is left for Update's countdown and the
        // recovery flag is raised. When it equals the maximum, the label reads "MAX". Above the
        // maximum it shows the surplus, so a maximum of 5 and SP of 7 gives "+2".
        int nExtra = nSP - Constants.MAXSPHEART;
        if (nExtra < 0)
        {
            CPlayerInfo.Instance.bSPRecovery = true;
        }
        else if (nExtra == 0)
        {
            m_uiLabelSP.text = "MAX";
        }
        else
        {
            m_uiLabelSP.text = "+" + nExtra;
        }
    }

    public void OnClickSP(GameObject go)
    {
        // These flags remember whether each tank view was showing before the dialog, so only views
        // that were hidden here are shown again afterwards.
        bool bTankBag = false;
        bool bTankLvup = false;
        if (CUIManager.Inst.GetUIVisible(CUIManager.EM_UIList.EM_UIList_TankBag))
        {
            CUITankBag tankBag = CUIManager.Inst.GetUIComponent<CUITankBag>(CUIManager.EM_UIList.EM_UIList_TankBag);
            bTankBag = tankBag.m_uiGridTankSlots.gameObject.activeSelf;
            CUITankBag.ShowTank(false);
        }
        if (CUIManager.Inst.GetUIVisible(CUIManager.EM_UIList.EM_UIList_TankLvUp))
        {
            CUITankLvUp tankLvUp = CUIManager.Inst.GetUIComponent<CUITankLvUp>(CUIManager.EM_UIList.EM_UIList_TankLvUp);
            bTankLvup = tankLvUp.m_uiSlotPre.gameObject.activeSelf;
            tankLvUp.ShowTank(false);
        }

        CUIMsgBox.Show(CStringMgr.GetSString(CStringMgr.CONTENT.UI_BuySpByDiamond), true, delegate(bool isOK)
        {
            if (isOK)
            {
                Server.Instance.SendToPlayer("role_buySP", null, delegate(JSONNode json)
                {
                    if (json["isSuccess"].AsInt == 1)
                    {
                        // The gold total is read before the server's values overwrite it. The
                        // difference taken later is the amount spent: 100 before and 80 after
                        // reports 20.
                        int nCostGold = CPlayerInfo.Instance.m_pBaseInfo.nGold;
                        CPlayerInfo.Instance.m_pBaseInfo.nMoney = json["nowCoin"].AsInt;
                        CPlayerInfo.Instance.m_pBaseInfo.nGold = json["nowCash"].AsInt;
                        CPlayerInfo.Instance.m_pBaseInfo.lLastSpRecover = (long)json["lastSpRecover"].AsDouble;
                        CPlayerInfo.Instance.SP = json["sp"].AsInt;
                        // Calls the registered base-info delegate so the labels pick up the new
                        // totals.
                        CPlayerInfo.Instance.m_dlgBaseInfo();
                        if (bTankBag)
                        {
                            CUITankBag.ShowTank(true);
                        }
                        if (bTankLvup)
                        {
                            CUITankLvUp tankLvUp = CUIManager.Inst.GetUIComponent<CUITankLvUp>(CUIManager.EM_UIList.EM_UIList_TankLvUp);
                            tankLvUp.ShowTank(true);
                        }
                        nCostGold -= CPlayerInfo.Instance.Gold;
                        if (nCostGold != 0)
                        {
                            // A purchase is reported only when the gold total actually changed.
                            TDGAItem.OnPurchase("buySP", 1, nCostGold);
                        }
                    }
                    else
                    {
                        // If the purchase fails, a second dialog is shown. Its callback restores
                        // the tank views first and then, only if confirmed, opens the shop on its
                        // cash page.
                        CUIMsgBox.Show(CStringMgr.GetSString(CStringMgr.CONTENT.UI_NoDiamondToShop), true, delegate(bool isOK2)
                        {
                            if (bTankBag)
                            {
                                CUITankBag.ShowTank(true);
                            }
                            if (bTankLvup)
                            {
                                CUITankLvUp tankLvUp = CUIManager.Inst.GetUIComponent<CUITankLvUp>(CUIManager.EM_UIList.EM_UIList_TankLvUp);
                                tankLvUp.ShowTank(true);
                            }
                            if (isOK2)
                            {
                                CUIManager.Inst.CreateUI(CUIManager.EM_UIList.EM_UIList_Shop, true, null, CUIShop.Page_Cash);
                            }
                        });
                    }
                });
            }
            else
            {
                // On cancel, nothing is sent and only the tank views are restored.
                if (bTankBag)
                {
                    CUITankBag.ShowTank(true);
                }
                if (bTankLvup)
                {
                    CUITankLvUp tankLvUp = CUIManager.Inst.GetUIComponent<CUITankLvUp>(CUIManager.EM_UIList.EM_UIList_TankLvUp);
                    tankLvUp.ShowTank(true);
                }
            }
        });
    }

    /// <summary>
    /// The coin and cash buttons open the same shop UI on different pages.
    /// </summary>
    public void OnClickMoney(GameObject go)
    {
        CUIManager.Inst.CreateUI(CUIManager.EM_UIList.EM_UIList_Shop, true, null, CUIShop.Page_Coin);
    }

    public void OnClickGold(GameObject go)
    {
        CUIManager.Inst.CreateUI(CUIManager.EM_UIList.EM_UIList_Shop, true, null, CUIShop.Page_Cash);
    }
}
