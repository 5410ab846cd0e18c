/*
 * Drives a gift popup. Start wires the close and buy buttons. The buy button sends a
 * "pay_getReward" request and handles the reply by its code. Closing plays the close tween, and
 * its completion hides currUI and may open nextGift. Both fields are set from outside this class,
 * so they must be assigned before the popup closes.
 */
using UnityEngine;


/// <summary>
/// 礼包(9角标礼包、每日购买礼包)
/// </summary>
public class CUIGift : CUIBase
{
    public UIButton btnCLose;
    public UIImageButton btnBuy;

    public CUIManager.EM_UIList currUI; //当前打开界面
    public CUIManager.EM_UIList nextGift; //下一个要打开的礼包界面

    // Use this for initialization
    private void Start()
    {
        InitUI();
    }

    //设置界面初始化样式
    public virtual void InitUI()
    {
        UIEventListener.Get(btnCLose.gameObject).onClick = OnClose;
        UIEventListener.Get(btnBuy.gameObject).onClick = OnBuy;
    }

    //关闭礼包界面
    protected void OnClose(GameObject go)
    {
        // The hide happens only when the tween completes, in TweenComplate, so a close takes
        // effect after the animation.
        uiTweenCtrl.Play(false, TweenComplate);
    }

    //购买礼包
    public virtual void OnBuy(GameObject go)
    {
        Server.Instance.SendToPlayer("pay_getReward", new object[] { 1 }, json =>
        {
            // Codes 0 and 2 offer to open the shop on the cash page, 3 shows a notice and then
            // closes, and 1 grants the reward. Any other code does nothing.
            int code = json["code"].AsInt;
            if (code == 0 || code == 2)
            {
                CUIMsgBox.Show(CStringMgr.GetSString(CStringMgr.CONTENT.UI_TodayNoPay), true, isOK =>
                {
                    if (isOK)
                    {
                        // Set before CreateUI so the shop reads the lock flag when it opens on the
                        // Page_Cash page.
                        CUIShop.bLockItem = true;
                        CUIManager.Inst.CreateUI(CUIManager.EM_UIList.EM_UIList_Shop, true, null, CUIShop.Page_Cash);
                    }
                });
            }
            if (code == 3)
            {
                CUIMsgBox.Show(CStringMgr.GetSString(CStringMgr.CONTENT.UI_NoReceiveTodayPay), true, isOK =>
                {
                    OnClose(null);
                });
            }

            if (code == 1)
            {
                CIncomeObj income = CIncomeManager.sendIncome(json["income"]);
                CUIIncomeShow.Show(income);

                // Coin and cash are overwritten with the server's totals, not increased locally by
                // the income amounts.
                CPlayerInfo.Instance.Money = json["nowCoin"].AsInt;
                CPlayerInfo.Instance.Gold = json["nowCash"].AsInt;
            }
        });
    }

    public override void OnVisibleChange(bool visible)
    {
        if (visible)
        {
            uiTweenCtrl.Play(true, null);
        }
    }


    public override void LoadComplete(object obj)
    {
    }

    // 动画播放完毕
    void TweenComplate()
    {
        // currUI is hidden first. The next gift then opens only if its daily flag in BuyGiftData
        // is still set, and any other nextGift value just closes.
        CUIManager.Inst.SetUIVisible(currUI, false);
        switch (nextGift)
        {
            case CUIManager.EM_UIList.EM_UIList_PayGift:
                if (BuyGiftData.Inst.dailyPayGift)
                {
                    CUIManager.Inst.CreateUI(nextGift, true, null, null);
                }
                break;
            case CUIManager.EM_UIList.EM_UIList_BuyGift:
                if (BuyGiftData.Inst.dailyBuyGift)
                {
                    CUIManager.Inst.CreateUI(nextGift, true, null, null);
                }
                break;
        }
    }

    protected virtual void Unpack(JSONNode jsNode)
    {
    }
}
