/*
 * Gift purchase panel built on CUIGift. LoadComplete fills it from BuyGiftData and formats the
 * price into the tip, and OnBuy sends "pay_getReward" with argument 2.
 */
using UnityEngine;

public class CUIBuyGift : CUIGift
{
    public UILabel txtDes;

    public override void LoadComplete(object obj)
    {
        Unpack(BuyGiftData.Inst.buyGiftData);
        txtDes.text = string.Format(CStringMgr.Instance.GetString(CStringMgr.CONTENT.UI_BuyGiftTip), BuyGiftData.Inst.giftPrice);
    }

    public override void OnBuy(GameObject go)
    {
        Server.Instance.SendToPlayer("pay_getReward", new object[] { 2 }, (JSONNode json) =>
        {
            int nCode = json["code"].AsInt;
            // Code 1 applies the income, coin and cash from the reply and closes the panel. Any
            // other code offers to open the shop's cash page.
            if (nCode == 1)
            {
                CIncomeObj income = CIncomeManager.sendIncome(json["income"]);
                CUIIncomeShow.Show(income);
                CPlayerInfo.Instance.Money = json["nowCoin"].AsInt;
                CPlayerInfo.Instance.Gold = json["nowCash"].AsInt;
                OnClose(null);
            }
            else
            {
                //购买钻石
                CUIMsgBox.Show(CStringMgr.GetSString(CStringMgr.CONTENT.UI_NoDiamondToShop), true, (bool isOK2) =>
                {
                    if (isOK2)
                    {
                        // The static flag is set before CreateUI so the shop can read it while it
                        // is created.
                        CUIShop.bLockItem = true;
                        CUIManager.Inst.CreateUI(CUIManager.EM_UIList.EM_UIList_Shop, true, null, CUIShop.Page_Cash);
                    }
                });
            }
        });
    }
}
