using UnityEngine;

/// <summary>
/// Gift and recharge state from pay_getInfo (CUIMainBoard.OpenGift), kept for later main-board
/// entries and the reward screens.
/// </summary>
public class BuyGiftData
{
    private static BuyGiftData m_Instance = new BuyGiftData();
    public static BuyGiftData Inst
    {
        get { return m_Instance; }
    }

    private BuyGiftData()
    {
    }

    public bool dailyPayGift;
    public bool dailyBuyGift;
    public bool isPay;
    public bool isTotalPay;
    public bool payToday;
    public int giftPrice;
    public int totalPay;
    public JSONNode payGiftData;
    public JSONNode buyGiftData;
    public JSONNode firstRewardData;
    public JSONNode totalRewardData;

    /// <summary>
    /// Opens at most one gift from the cached flags; the pay gift wins, as in OpenGift.
    /// </summary>
    public static void ShowGift()
    {
        if (Inst.dailyPayGift)
        {
            CUIManager.Inst.CreateUI(CUIManager.EM_UIList.EM_UIList_PayGift, true, null, null);
        }
        else if (Inst.dailyBuyGift)
        {
            CUIManager.Inst.CreateUI(CUIManager.EM_UIList.EM_UIList_BuyGift, true, null, null);
        }
    }
}
