/*
 * Main board panel. LoadComplete registers the base info and player listeners once. Each time the
 * board becomes visible, it refreshes its sub-panels and registers OnDepthOver. OnDepthOver
 * chooses among tutorial steps, the tank bag, or gift popups and the billboard. OpenGift asks the
 * server for pay info, stores it in BuyGiftData, and opens at most one gift popup.
 */
using UnityEngine;

public class CUIMainBoard : CUIBase
{
    /// <summary>
    /// Keeps the listener registration in LoadComplete from running again on later loads.
    /// </summary>
    protected bool bInited = false;
    public CUIMainBoard_BaseInfo m_pBoardBaseInfo;
    public CUIMainBoard_List m_pBoardList;
    public CUIMainBoard_PlayerInfo m_pBoardPlayerInfo;
    public CUIMainboard_Config m_pBoardConfig;

    /// <summary>
    /// Cleared on the first OnDepthOver, whichever branch runs.
    /// </summary>
    private bool b_FirstLoad = true;
    public override void OnVisibleChange(bool visible)
    {
        if (visible)
        {
            m_pBoardBaseInfo.InitBaseInfo();
            m_pBoardPlayerInfo.InitPlayerInfo();
            m_pBoardList.Init(true);

            m_pBoardPlayerInfo.StartOLPresentTime();

            RegisterDepthDlg(OnDepthOver, true);

            uiTweenCtrl.Play(true, () => { });
        }
    }
    public override void LoadComplete(object obj)
    {
        if (!bInited)
        {
            CPlayerInfo.Instance.RegisterBaseInfoDlg(m_pBoardBaseInfo.InitBaseInfo, true);
            m_pBoardPlayerInfo.RegisterPlayerDlg();

            bInited = true;
        }
    }

    private void OnDepthOver()
    {
        bool bFlag = false;
        // The || short-circuits, so the ENTERBAG step is checked only if the ENTERSHOP step did
        // not claim the screen.
        bFlag = bFlag || CStartHelperMgr.Instance.CheckHelp(CStartHelperMgr.EMSTEP.ENTERSHOP);
        bFlag = bFlag || CStartHelperMgr.Instance.CheckHelp(CStartHelperMgr.EMSTEP.ENTERBAG);

        // While tutorial progress is between the HELPEQUIPCHG and HELPEQUIPCLICKLVUP steps, the
        // tank bag opens and gifts are suppressed.
        if (CStartHelperMgr.Instance.nStartHelpProgress >= (int)CStartHelperMgr.EMSTEP.HELPEQUIPCHG && CStartHelperMgr.Instance.nStartHelpProgress <= (int)CStartHelperMgr.EMSTEP.HELPEQUIPCLICKLVUP)
        {
            bFlag = true;
            CUIManager.Inst.CreateUI(CUIManager.EM_UIList.EM_UIList_TankBag, true, null, null);
        }

        if (!bFlag)
        {
            // The first time, the gift info is fetched and the billboard opens. Later visits use
            // BuyGiftData.ShowGift. If a tutorial step claims the first visit, the flag is still
            // cleared below, so the first-visit gift and billboard are skipped.
            if (b_FirstLoad)
            {
                OpenGift();
                CUIManager.Inst.CreateUI(CUIManager.EM_UIList.EM_UIList_Billboard, true, null, null);
                b_FirstLoad = false;
            }
            else
            {
                BuyGiftData.ShowGift();
            }
        }
        else
        {
            if (b_FirstLoad)
            {
                b_FirstLoad = false;
            }
        }
    }


    public static void OpenGift()
    {
        Server.Instance.SendToPlayer("pay_getInfo", null, json =>
        {
            // With no "playerPay" the daily pay gift is offered and both reward flags are cleared.
            // Otherwise each flag is true only when its field equals 1.
            if (string.IsNullOrEmpty(json["playerPay"].ToString()))
            {
                BuyGiftData.Inst.dailyPayGift = true;
                BuyGiftData.Inst.isPay = false;
                BuyGiftData.Inst.isTotalPay = false;
            }
            else
            {
                BuyGiftData.Inst.dailyPayGift = json["playerPay"]["dailyPayGiftCount"].AsInt == 1 ? true : false;
                BuyGiftData.Inst.isPay = json["playerPay"]["firstReward"].AsInt == 1 ? true : false;
                BuyGiftData.Inst.isTotalPay = json["playerPay"]["totalReward"].AsInt == 1 ? true : false;
            }
            BuyGiftData.Inst.payToday = json["isPayToday"].AsInt == 1 ? true : false;
            BuyGiftData.Inst.dailyBuyGift = json["dailyBuyCount"].AsInt == 1 ? true : false;
            BuyGiftData.Inst.giftPrice = json["dailyPayBuyPrice"].AsInt;
            BuyGiftData.Inst.payGiftData = json["dailyPayGift"];
            BuyGiftData.Inst.buyGiftData = json["dailyPayBuy"];
            BuyGiftData.Inst.firstRewardData = json["firstReward"];
            BuyGiftData.Inst.totalRewardData = json["totalReward"];
            BuyGiftData.Inst.totalPay = json["totalPay"].AsInt;

            // The pay gift takes priority, so at most one popup opens here. A CUIGift may then
            // open the other through its nextGift chain.
            if (BuyGiftData.Inst.dailyPayGift)
            {
                CUIManager.Inst.CreateUI(CUIManager.EM_UIList.EM_UIList_PayGift, true, null, null);
            }
            else if (BuyGiftData.Inst.dailyBuyGift)
            {
                CUIManager.Inst.CreateUI(CUIManager.EM_UIList.EM_UIList_BuyGift, true, null, null);
            }
        });
    }
}
