/*
 * Shows one shop offer and buys it on a click. SetInfo fills the fields and labels from one JSON
 * item, and Update then counts down a lucky item's free-draw time each frame and redraws it
 * through ShowCD. OnBuyBtn, hooked to the button in Start, hands real-money offers to CPayMgr.
 * Other offers are sent as shop_buy, and the reply code picks between applying the new balances
 * and showing a message box.
 */
using UnityEngine;

/// <summary>
/// One shop offer. Real-money offers go through CPayMgr; the others are bought with shop_buy
/// [itemID], whose reply {code, income, nowCoin, nowCash} is applied and shown. A lucky draw shows
/// its free-draw countdown (cd, ms).
/// </summary>
public class CUIShopItem : MonoBehaviour
{
    /// <summary>
    /// Compared against the JSON priceType. Money offers show no currency sprite and never reach
    /// the server here.
    /// </summary>
    protected const int PRICE_COIN = 1;
    protected const int PRICE_CASH = 2;
    protected const int PRICE_MONEY = 3;

    public UIButton m_uiBuyBtn;
    public UILabel m_uiLabelName;
    public UILabel m_uiLabelPrice;
    public UILabel m_uiLabelCD;
    public UISprite m_uiSpriteIcon;
    public UISprite m_uiSpritePriceType;

    protected int m_nItemID;
    protected int m_nPrice;
    protected int m_nPriceType;
    protected bool m_bLucky;
    /// <summary>
    /// Seconds left before the free draw. Update subtracts frame time without clamping, so the
    /// value can end slightly below zero, which ShowCD treats as free.
    /// </summary>
    protected float m_fCD;

    void Start()
    {
        UIEventListener.Get(m_uiBuyBtn.gameObject).onClick = OnBuyBtn;
    }

    void Update()
    {
        if (m_bLucky && m_fCD > 0)
        {
            // Counting stops once m_fCD is zero or less, so the free text written by this last
            // ShowCD stays on screen.
            m_fCD -= Time.deltaTime;
            ShowCD();
        }
    }

    public void SetInfo(JSONNode json)
    {
        m_nItemID = json["itemID"].AsInt;
        m_nPrice = json["price"].AsInt;
        m_nPriceType = json["priceType"].AsInt;
        // The JSON page number is one above CUIShop's lucky page value.
        m_bLucky = json["pageNum"].AsInt == CUIShop.Page_Lucky + 1;
        // cd arrives in milliseconds, so 90500 becomes 90.5 seconds.
        m_fCD = json["cd"].AsInt / 1000f;

        m_uiLabelName.text = json["name"].Value;
        m_uiSpriteIcon.spriteName = json["icon"].Value;
        if (m_nPriceType == PRICE_MONEY)
        {
            m_uiLabelPrice.text = m_nPrice + CStringMgr.GetSString(CStringMgr.CONTENT.Common_MoneyUnit);
            NGUITools.SetActive(m_uiSpritePriceType.gameObject, false);
        }
        else
        {
            m_uiLabelPrice.text = string.Empty + m_nPrice;
            // Any type other than coin, including unknown codes, gets the cash sprite.
            m_uiSpritePriceType.spriteName = m_nPriceType == PRICE_COIN ? "NewTK31" : "NewTK34";
            NGUITools.SetActive(m_uiSpritePriceType.gameObject, true);
        }
        // For items that are not lucky the label is hidden, but ShowCD still writes its text.
        NGUITools.SetActive(m_uiLabelCD.gameObject, m_bLucky);
        ShowCD();
    }

    protected void ShowCD()
    {
        if (m_fCD <= 0)
        {
            m_uiLabelCD.text = CStringMgr.GetSString(CStringMgr.CONTENT.Common_FreeLucky);
        }
        else
        {
            int nSec = (int)m_fCD;
            // The time is truncated to whole seconds, so 3725.8 shows as 01:02:05.
            string szTime = string.Format("{0:00}:{1:00}:{2:00}", nSec / 3600, nSec / 60 % 60, nSec % 60);
            m_uiLabelCD.text = string.Format(CStringMgr.GetSString(CStringMgr.CONTENT.UI_FreeTime), szTime);
        }
    }

    public void OnBuyBtn(GameObject go)
    {
        if (m_nPriceType == PRICE_MONEY)
        {
            CPayMgr.Instance.Pay(m_nPrice);
            return;
        }

        Server.Instance.SendToPlayer("shop_buy", new object[] { m_nItemID }, delegate(JSONNode json)
        {
            int nCode = json["code"].AsInt;
            if (nCode == 1)
            {
                CIncomeObj income = CIncomeManager.sendIncome(json["income"]);
                CPlayerInfo.Instance.Money = json["nowCoin"].AsInt;
                CPlayerInfo.Instance.Gold = json["nowCash"].AsInt;
                CUIIncomeShow.Show(income);
                CUIManager.Inst.GetUIComponent<CUIShop>(CUIManager.EM_UIList.EM_UIList_Shop).Refresh();
            }
            else if (nCode == 2)
            {
                // Code 2 means not enough currency, and the message title names coins or diamonds
                // depending on the price type.
                string szTitle = CStringMgr.GetSString(m_nPriceType == PRICE_COIN ? CStringMgr.CONTENT.Common_Money : CStringMgr.CONTENT.Common_Diamond);
                CUIMsgBox.Show(szTitle + CStringMgr.GetSString(CStringMgr.CONTENT.Common_NotEnough), true);
            }
            else
            {
                CUIMsgBox.Show(CStringMgr.GetSString(CStringMgr.CONTENT.Common_BuyFailed), true);
            }
        });
    }
}
