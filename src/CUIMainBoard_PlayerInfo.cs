/*
 * Drives the player summary on the main board: the player icon, the combat label, the current
 * tank's icon and slot, the reward buttons and the online-present button. RegisterPlayerDlg hooks
 * InitPlayerInfo and OnEquipChg into CPlayerInfo, so the summary redraws on base-info changes and
 * the combat label on equipment changes. Every frame, Update shows or hides the first-reward and
 * total-reward buttons from flags in the base info. For the online present, StartOLPresentTime
 * fetches the remaining time and starts a timer that re-shows the button when it fires. Clicking
 * the button claims the reward, shows the income or a pay dialog, and restarts the same timer.
 */
using UnityEngine;
using SimpleJSON;

public class CUIMainBoard_PlayerInfo : MonoBehaviour 
{
    public UISprite m_uiSpritePlayerIcon;
    public UISprite m_uiSpriteTankIcon;
    public UISprite m_uiSpriteAssistantIcon;
    public UILabel m_uiLabelCombat;
    public CUITankSlot m_pTankSlot;
    public UIButton m_uiButtonMode;
    public GameObject m_objTankBoard;
    public GameObject m_objTankIconTip;
    public UIImageButton m_uiBtnFirstReward;
    public UIImageButton m_uiBtnTotalReward;
    public UIButton m_uiButtonOLPresent;

    void Start()
    {
        UIEventListener.Get(m_uiButtonMode.gameObject).onClick = OnClickMode;
        UIEventListener.Get(m_uiSpritePlayerIcon.gameObject).onClick = OnClickPlayerIcon;
        UIEventListener.Get(m_uiSpriteTankIcon.gameObject).onClick = OnClickTankIcon;
        UIEventListener.Get(m_uiSpriteAssistantIcon.gameObject).onClick = OnClickAssistantIcon;
        UIEventListener.Get(m_objTankBoard.gameObject).onClick = OnClickTankBoard;
        UIEventListener.Get(m_uiButtonOLPresent.gameObject).onClick = OnClickOLPresent;
    }

    void Update()
    {
        // Runs every frame, so the reward buttons follow the base-info flags without any explicit
        // refresh.
        NGUITools.SetActiveSelf(m_uiBtnFirstReward.gameObject, CPlayerInfo.Instance.m_pBaseInfo.bFirstReward);
        NGUITools.SetActiveSelf(m_uiBtnTotalReward.gameObject, CPlayerInfo.Instance.m_pBaseInfo.bTotalReward);
    }

    public void InitPlayerInfo()
    {
        // These click handlers are assigned here rather than in Start. Because they are assigned
        // with "=", repeated calls replace them instead of stacking.
        UIEventListener.Get(m_uiBtnFirstReward.gameObject).onClick = OnClickFirstReward;
        UIEventListener.Get(m_uiBtnTotalReward.gameObject).onClick = OnClickTotalReward;  

        NGUITools.SetActive(m_objTankIconTip, CheckTip());
    
        m_uiSpritePlayerIcon.spriteName = CPlayerInfo.Instance.Icon;
        // The label holds two lines, the localized caption and the combat value, split by CRLF;
        // OnEquipChg rebuilds the same text.
        m_uiLabelCombat.text = CStringMgr.GetSString(CStringMgr.CONTENT.Common_CombatPoint) + "\r\n" + CPlayerInfo.Instance.GetCurCombat();
        
        RefreshTankIcon();
    }

    void RefreshTankIcon()
    {
        // A CurTank of zero or less means no tank is selected, and the icon is hidden. Otherwise
        // the icon sprite comes from the table entry for the tank's id and level.
        if (CPlayerInfo.Instance.CurTank > 0)
        {
            NGUITools.SetActive(m_uiSpriteTankIcon.gameObject, true);
            CPlayerInfo.CTankInfo tankinfo = CPlayerInfo.Instance.GetTankInfo(CPlayerInfo.Instance.CurTank);
            if(tankinfo!=null)
            {
                CTBLInfo.ST_Tank tank = CTBLInfo.Inst.GetTank(tankinfo.nID, tankinfo.nLev);

                m_uiSpriteTankIcon.spriteName = tank.strIcon;
                // The slot is cleared before the current tank is set into it.
                m_pTankSlot.ClearTank();
                m_pTankSlot.SetTankInfo(tankinfo.nID, tankinfo.nLev);
            }
            else
            {
                Debug.LogError("None CurTank Info!");
            }

        }
        else
        {
            NGUITools.SetActive(m_uiSpriteTankIcon.gameObject, false);
        }       
    }

    public void RegisterPlayerDlg()
    {
        CPlayerInfo.Instance.RegisterBaseInfoDlg(InitPlayerInfo, true);
        CPlayerInfo.Instance.RegisterEquipChgDlg(OnEquipChg, true);
    }

    void OnEquipChg(CTBLInfo.EM_EquipType emEquipType)
    {
        m_uiLabelCombat.text = CStringMgr.GetSString(CStringMgr.CONTENT.Common_CombatPoint) + "\r\n" + CPlayerInfo.Instance.GetCurCombat();
    }

    public void OnClickMode(GameObject go)
    {
        CUIManager.Inst.CreateUI(CUIManager.EM_UIList.EM_UIList_CommonRankList, true, null);
    }

    public void OnClickPlayerIcon(GameObject go)
    {
        CUIManager.Inst.CreateUI(CUIManager.EM_UIList.EM_UIList_SelectIcon, true, null);
    }

    public void OnClickTankIcon(GameObject go)
    {
        OpenTankBag();
    }

    public void OnClickTankBoard(GameObject go)
    {
        OpenTankBag();
    }

    public void OnClickOLPresent(GameObject go)
    {
        CEffectMgr.Instance.CreateClickEff(m_uiButtonOLPresent.transform, false);
        // Claiming sends 1 as the only argument.
        Server.Instance.SendToPlayer("dailyOL_getReward", new object[] { 1 }, delegate(JSONNode json)
        {
            int nCode = json["code"].AsInt;
            // The returned time is stored whatever the result code, so the timer restarted below
            // uses the server's value even when the claim fails.
            CPlayerInfo.Instance.m_pBaseInfo.lOlpresentTime = (long)json["dailyOLRewardTime"].AsDouble;
            if (nCode == 1)
            {
                CIncomeObj income = CIncomeManager.unpackIncome(json["income"]);
                int nPrice = json["price"].AsInt;
                int nItemID = json["itemID"].AsInt;
                // A positive price opens the pay dialog, whose fields are filled in its creation
                // callback. A price of zero or less shows the income directly.
                if (nPrice > 0)
                {
                    CUIManager.Inst.CreateUI(CUIManager.EM_UIList.EM_UIList_OLPresentPay, true, delegate(object data)
                    {
                        CUIOLPresentPay presentPay = CUIManager.Inst.GetUIComponent<CUIOLPresentPay>(CUIManager.EM_UIList.EM_UIList_OLPresentPay);
                        presentPay.nPrice = nPrice;
                        presentPay.nItemID = nItemID;
                        presentPay.m_uiLabelPrice.text = string.Empty + nPrice;
                    }, income);
                }
                else
                {
                    CUIIncomeShow.Show(income, false);
                }
                CPlayerInfo.Instance.Money = json["nowCoin"].AsInt;
                CPlayerInfo.Instance.Gold = json["nowCash"].AsInt;
            }

            // The button stays hidden until the timer fires. Both the remaining time and the full
            // period are divided by 1000 and truncated, so 90500 becomes 90.
            NGUITools.SetActive(m_uiButtonOLPresent.gameObject, false);
            CTimeCtrlManager.Instance.StartTimer(CTimeCtrlManager.EM_TimerType.EM_TimerType_OnlinePresent,
                (int)(CPlayerInfo.Instance.m_pBaseInfo.lOlpresentTime / 1000f),
                (int)(CGlobalConfig.GetConfigAsInt(Constants.SZOLPRESENTTIME) / 1000f),
                delegate()
                {
                    CTimeCtrlManager.Instance.StopTimer(CTimeCtrlManager.EM_TimerType.EM_TimerType_OnlinePresent);
                    NGUITools.SetActive(m_uiButtonOLPresent.gameObject, true);
                });
        });
    }

    public void OnClickAssistantIcon(GameObject go)
    {
        CUIManager.Inst.CreateUI(CUIManager.EM_UIList.EM_UIList_Wingman, true, null);
    }

    void OpenTankBag()
    {
        CUIManager.Inst.CreateUI(CUIManager.EM_UIList.EM_UIList_TankBag, true, null);
    }



    /// <summary>
    /// Returns true when any equipment can be levelled up, or any tank can be bought or levelled
    /// up; this drives the tank icon tip.
    /// </summary>
    public bool CheckTip()
    {
        if (CGlobalTools.AnyEquipCanLvUp())
        {
            return true;
        }
        if (CGlobalTools.AnyTankCanBuyOrLvUp())
        {
            return true;
        }
        return false;
    }

    void OnClickFirstReward(GameObject go)
    {
        CUIManager.Inst.CreateUI(CUIManager.EM_UIList.EM_UIList_FirstReward, true, null);
    }

    void OnClickTotalReward(GameObject go)
    {
        CUIManager.Inst.CreateUI(CUIManager.EM_UIList.EM_UIList_TotalReward, true, null);
    }

    public void StartOLPresentTime()
    {
        // The button is hidden and any running timer stopped before the request, so the button is
        // not re-shown while the new remaining time is still being fetched.
        NGUITools.SetActive(m_uiButtonOLPresent.gameObject, false);
        CTimeCtrlManager.Instance.StopTimer(CTimeCtrlManager.EM_TimerType.EM_TimerType_OnlinePresent);
        Server.Instance.SendToPlayer("dailyOL_getInfo", new object[0], delegate(JSONNode json)
        {
            CPlayerInfo.Instance.m_pBaseInfo.lOlpresentTime = (long)json["leftTime"].AsDouble;
            CTimeCtrlManager.Instance.StartTimer(CTimeCtrlManager.EM_TimerType.EM_TimerType_OnlinePresent,
                (int)(CPlayerInfo.Instance.m_pBaseInfo.lOlpresentTime / 1000f),
                (int)(CGlobalConfig.GetConfigAsInt(Constants.SZOLPRESENTTIME) / 1000f),
                delegate()
                {
                    // When this timer fires it logs the stored time, stops the timer and shows the
                    // button again.
                    Debug.Log("LastTime: " + CPlayerInfo.Instance.m_pBaseInfo.lOlpresentTime);
                    CTimeCtrlManager.Instance.StopTimer(CTimeCtrlManager.EM_TimerType.EM_TimerType_OnlinePresent);
                    NGUITools.SetActive(m_uiButtonOLPresent.gameObject, true);
                });
        });
    }
}
