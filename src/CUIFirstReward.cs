/*
 * Drives a reward popup with two variants, the first reward and the total reward. Which variant it
 * acts as depends on which of its two button fields is assigned. Claiming sends "pay_getReward"
 * with 3 or 4. Code 1 updates coins, cash and flags and shows the income, while the failure codes
 * offer to open the shop on its cash page. When it becomes visible, the total-reward variant draws
 * from the BuyGiftData cache, or first fills that cache with "pay_getInfo". InitReward builds
 * every reward label from that cache.
 */
using UnityEngine;

public class CUIFirstReward : CUIBase {
    public UIButton m_uiBtnClose;
    public UIImageButton m_uiBtnFirstReward;
    public UIImageButton m_uiBtnTotalReward;
    public UISprite m_uiSpriteCash;
    public UILabel m_uiLabelCash;
    public UISprite m_uiSpriteCoin;
    public UILabel m_uiLabelCoin;
    public UISprite m_uiSpriteObj;
    public UILabel m_uiLabelObj;
    public UILabel m_uiLabelComment;
    public UILabel m_uiLabelNeedPay;
	// Use this for initialization
	void Start () {
        // Uses plain assignment, so each button keeps only this handler. The null checks rely on
        // Unity's object test, which also treats unassigned references as false.
        UIEventListener.Get(m_uiBtnClose.gameObject).onClick = OnClose;
        if (m_uiBtnFirstReward) {
            UIEventListener.Get(m_uiBtnFirstReward.gameObject).onClick = OnFirstReward;
        }
        if (m_uiBtnTotalReward) {
            UIEventListener.Get(m_uiBtnTotalReward.gameObject).onClick = OnTotalReward;
        }
	}
	
	// Update is called once per frame
	void Update () {
	
	}

    public override void LoadComplete(object obj) {
    }

    void OnClose(GameObject go) {
        // Each assigned button plays the closing tween and then hides its own panel; if both are
        // set, both panels are hidden.
        if (m_uiBtnFirstReward) {
            uiTweenCtrl.Play(false, delegate()
            {
                CUIManager.Inst.SetUIVisible(CUIManager.EM_UIList.EM_UIList_FirstReward, false);
            });
        }
        if (m_uiBtnTotalReward) {
            uiTweenCtrl.Play(false, delegate()
            {
                CUIManager.Inst.SetUIVisible(CUIManager.EM_UIList.EM_UIList_TotalReward, false);
            });
        }
    }

    void OnFirstReward(GameObject go) {
        Server.Instance.SendToPlayer("pay_getReward", new object[] {
            3
        }, delegate(JSONNode json) {
            // Only code 1 grants the reward. Codes 0 and 2 fall through to the same shop prompt.
            switch(json["code"].AsInt) {
                case 1:
                    CIncomeObj income = CIncomeManager.sendIncome(json["income"]);
                    CUIIncomeShow.Show(income, false);
                    // The local coin and cash totals are replaced by the server's values, not
                    // adjusted.
                    CPlayerInfo.Instance.Money = json["nowCoin"].AsInt;
                    CPlayerInfo.Instance.Gold = json["nowCash"].AsInt;
                    CPlayerInfo.Instance.m_pBaseInfo.bFirstReward = false;
                    // The null argument is fine because OnClose ignores its sender.
                    OnClose(null);
                    break;
                case 0://error
                case 2://not pay
                    // Only a confirmed prompt locks the shop item and opens the shop on the cash
                    // page.
                    CUIMsgBox.Show(CStringMgr.GetSString(CStringMgr.CONTENT.UI_NoPay), true, delegate(bool isOK) {
                        if (isOK) {
                            CUIShop.bLockItem = true;
                            CUIManager.Inst.CreateUI(CUIManager.EM_UIList.EM_UIList_Shop, true, null, CUIShop.Page_Cash);
                        }
                    });
                    break;
            }
        });
    }

    void OnTotalReward(GameObject go) {
        Server.Instance.SendToPlayer("pay_getReward", new object[] {
            4
        }, delegate(JSONNode json) {
            switch(json["code"].AsInt) {
                case 1:
                    CIncomeObj income = CIncomeManager.sendIncome(json["income"]);
                    CUIIncomeShow.Show(income, false);
                    CPlayerInfo.Instance.Money = json["nowCoin"].AsInt;
                    CPlayerInfo.Instance.Gold = json["nowCash"].AsInt;
                    // The flag is true only when the server sends isTotalReward as 0.
                    CPlayerInfo.Instance.m_pBaseInfo.bTotalReward = json["isTotalReward"].AsInt == 0;
                    // Stores the next reward from the reply, so the InitReward call below shows it
                    // without another request.
                    BuyGiftData.Inst.totalRewardData = json["totalReward"];
                    BuyGiftData.Inst.totalPay = json["totalPay"].AsInt;
                    // A totalPay of 0 closes the popup; any other value redraws it with the new
                    // data.
                    if (json["totalPay"].AsInt == 0) {
                        OnClose(null);
                    } else {
                        InitReward();
                    }

                    break;
                case 0://error
                case 2://not pay
                    // Codes 0 and 2 end the callback without any message.
                    break;
                case 3://not reward
                case 4://pay not enough
                    // Codes 3 and 4 share the prompt that offers the shop.
                    CUIMsgBox.Show(CStringMgr.GetSString(CStringMgr.CONTENT.UI_NoPayEnough), true, delegate(bool isOK) {
                        if (isOK) {
                            CUIShop.bLockItem = true;
                            CUIManager.Inst.CreateUI(CUIManager.EM_UIList.EM_UIList_Shop, true, null, CUIShop.Page_Cash);
                        }
                    });
                    break;
            }
        });
    }

    public override void OnVisibleChange(bool visible) {
        if (visible) {
            uiTweenCtrl.Play(true, null);
            if (m_uiBtnTotalReward) {
                // A non-null totalRewardData means a "pay_getInfo" reply or a claim has already
                // filled the cache, so no request is sent.
                if (BuyGiftData.Inst.totalRewardData != null) {
                    InitReward();
                }
                else {
                    Server.Instance.SendToPlayer("pay_getInfo", null, delegate(JSONNode json) {
                        // 每日礼包
                        if (string.IsNullOrEmpty(json["playerPay"].ToString())) {
                            BuyGiftData.Inst.dailyPayGift = true;
                            BuyGiftData.Inst.isPay = false;
                            BuyGiftData.Inst.isTotalPay = false;
                        } else {
                            BuyGiftData.Inst.dailyPayGift = json["playerPay"]["dailyPayGiftCount"].AsInt == 1;
                            BuyGiftData.Inst.isPay = json["playerPay"]["firstReward"].AsInt == 1;
                            BuyGiftData.Inst.isTotalPay = json["playerPay"]["totalReward"].AsInt == 1;
                        }
                        // Each of these two flags is true only when its field equals 1.
                        BuyGiftData.Inst.payToday = json["isPayToday"].AsInt == 1;
                        BuyGiftData.Inst.dailyBuyGift = json["dailyBuyCount"].AsInt == 1;
                        BuyGiftData.Inst.giftPrice = json["dailyPayBuyPrice"].AsInt;
                        BuyGiftData.Inst.payGiftData = json["dailyPayGift"];
                        BuyGiftData.Inst.buyGiftData = json["dailyPayBuy"];
                        BuyGiftData.Inst.firstRewardData = json["firstReward"];
                        BuyGiftData.Inst.totalRewardData = json["totalReward"];
                        BuyGiftData.Inst.totalPay = json["totalPay"].AsInt;

                        // Runs after totalRewardData and totalPay are set, because InitReward
                        // reads both from the cache.
                        InitReward();
                    });
                }
            }
        }
    }

    public void InitReward() {
        // Only the first item pair is shown, read as [prop id, count]: [[101,5]] gives the prop's
        // name followed by "X5".
        JSONArray objAry = BuyGiftData.Inst.totalRewardData["obj"].AsArray;
        string objStr = string.Empty;
        // With no items, the item label stays empty and the item sprite keeps its previous image.
        if (objAry.Count != 0) {
            CTBLInfo.ST_BagProp bagProp = CTBLInfo.Inst.GetBagProp(objAry[0][0].AsInt);
            objStr = bagProp.strName + "X" + objAry[0][1].AsInt;
            CTBLInfo.ST_CommonIcon icon = CTBLInfo.Inst.GetCommonIcon(bagProp.nIconID);
            // Only variants that assign the item sprite get its icon.
            if (m_uiSpriteObj != null) {
                CUIManager.Inst.SetSprite(ref m_uiSpriteObj, icon.szAltas, icon.szIcon);
            }
        }
        string money = CStringMgr.Instance.GetString(CStringMgr.CONTENT.Common_Money) + "X" + BuyGiftData.Inst.totalRewardData["coin"].AsInt;
        string diamond = CStringMgr.Instance.GetString(CStringMgr.CONTENT.Common_Diamond) + "X" + BuyGiftData.Inst.totalRewardData["cash"].AsInt;
        m_uiLabelCash.text = diamond;
        m_uiLabelCoin.text = money;
        m_uiLabelObj.text = objStr;
        // The coin, diamond and item texts fill placeholders 0, 1 and 2 of the localized comment.
        m_uiLabelComment.text = string.Format(CStringMgr.Instance.GetString(CStringMgr.CONTENT.UI_TotalPayComment), money, diamond, objStr);
        // The cached totalPay fills the localized need-pay text.
        m_uiLabelNeedPay.text = string.Format(CStringMgr.Instance.GetString(CStringMgr.CONTENT.UI_TotalNeedPay), BuyGiftData.Inst.totalPay);
    }
}
