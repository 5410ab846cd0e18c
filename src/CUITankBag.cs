/*
 * Drives the tank selection panel: a horizontal grid of tank slots that the player pages through,
 * plus details for the tank in view. The details are name, description, combat score, stat
 * sliders, stars and the buy or deploy buttons. When the panel becomes visible, the grid is built
 * once and centred on the deployed tank, then RefreshTankInfo redraws the details for nCurTankID.
 * Paging tweens the grid by one cell width, and when the tween ends it hides the previous slot's
 * root and refreshes the details. Buying and deploying go through server requests, while level-up,
 * the shop and the show view are separate panels. The static flags bOpenByOrigin, bShowTank and
 * nShowTankID decide which tank the panel shows on its next opening or load.
 */
using UnityEngine;
using SimpleJSON;

public class CUITankBag : CUIBase {
    /// <summary>
    /// Guards LoadComplete so the player-info delegates are registered only once per instance.
    /// </summary>
    protected bool bInited = false;
    /// <summary>
    /// Set after the first InitCurTankInfo; later calls re-centre on the deployed tank instead of
    /// rebuilding the grid.
    /// </summary>
    protected bool bInitedTankBoard = false;
    public UIButton m_uiButtonReturn;

    public UIButton m_uiButtonBuy;
    public UIButton m_uiButtonBuyDiamond;
    public UIButton m_uiButtonGo;
    public UIButton m_uiButtonLeft;
    public UIButton m_uiButtonRight;
    public UIButton m_uiButtonLvUp;
    public UIButton m_uiButtonShow;
    public UILabel m_uiLabelTankName;
    public UILabel m_uiLabelTankDes;
    public UILabel m_uiLabelTankPrice;
    public UILabel m_uiLabelTankPriceDiamond;
    public UILabel m_uiLabelTankGo;
    public UILabel m_uiLabelCombat;
    public UISprite m_uiSpriteBuyType;
    public UIGrid m_uiGridTankSlots;
    public UISlider m_uiSliderHP;
    public UISlider m_uiSliderDamega;
    public UISlider m_uiSliderAtkSpeed;
    public UISlider m_uiSliderMoveSpeed;
    public UISlider m_uiSliderBulletCount;

    public CUITankSlotRoot m_uiTargetRoot;
    public CUIMainBoard_BaseInfo m_pBoardBaseInfo;
    public CUITankBagEquipSlot[] m_pEquipPos;
    public GameObject[] m_uiObjStar;
    public GameObject m_objTankLvUpTip;
    

    /// <summary>
    /// Grid position captured before any scrolling; every scroll target is this minus fGirdWidth
    /// times the slot index.
    /// </summary>
    protected Vector3 vGridStartPos;
    protected float fGirdWidth;
    /// <summary>
    /// nCurIdx is the grid index of the slot in view and nCurTankID the tank whose details are
    /// shown, and paging changes both together. nPreTankID is the tank shown before the last page
    /// step, so OnTweenOver can hide its slot root; 0 means there is none.
    /// </summary>
    protected int nCurIdx;
    protected int nMaxCount;
    protected int nCurTankID;
    protected int nPreTankID;

    /// <summary>
    /// Together with bShowTank, asks the next LoadComplete to jump to this tank; bShowTank is
    /// cleared once the request is consumed.
    /// </summary>
    public static int nShowTankID = -1;
    /// <summary>
    /// When true, the next InitCurTankInfo keeps the tank selected before leaving instead of
    /// re-centring on the deployed one, then clears the flag.
    /// </summary>
    public static bool bOpenByOrigin = false;
    public static bool bShowTank = false;
    /// <summary>
    /// Cleared while a page tween runs, so left and right clicks are ignored until OnTweenOver sets
    /// it again.
    /// </summary>
    protected bool bTweenAble = true;

    
    void Start()
    {
        UIEventListener.Get(m_uiButtonLeft.gameObject).onClick = OnClickLeft;
        UIEventListener.Get(m_uiButtonRight.gameObject).onClick = OnClickRight;
        UIEventListener.Get(m_uiButtonReturn.gameObject).onClick = OnClickReturn;
        UIEventListener.Get(m_uiButtonGo.gameObject).onClick = OnClickGo;
        UIEventListener.Get(m_uiButtonBuy.gameObject).onClick = OnClickBuy;
        UIEventListener.Get(m_uiButtonBuyDiamond.gameObject).onClick = OnClickBuyDiamond;
        UIEventListener.Get(m_uiButtonLvUp.gameObject).onClick = OnClickLvUp;
        UIEventListener.Get(m_uiButtonShow.gameObject).onClick = OnClickShow;
    }

    /// <summary>
    /// Chooses the tank to show on opening. The first call builds the grid and records its start
    /// position, item count and cell width. It then centres on the deployed tank, or on tank ID 1
    /// when m_nCurTankID is not positive. Later calls repeat the re-centring and move the slot root
    /// highlight, unless bOpenByOrigin is set.
    /// </summary>
    public void InitCurTankInfo()
    {
        if (!bInitedTankBoard)
        {
            InitTankSelect();
            vGridStartPos = m_uiGridTankSlots.transform.localPosition;
            nMaxCount = m_uiGridTankSlots.GetItemCount();
            fGirdWidth = m_uiGridTankSlots.cellWidth;

            if (CPlayerInfo.Instance.m_nCurTankID > 0)
            {
                nCurIdx = m_uiGridTankSlots.GetIdxById(CPlayerInfo.Instance.m_nCurTankID);
            }
            else
            {
                nCurIdx = m_uiGridTankSlots.GetIdxById(1);
            }

            SetGridCurIdx(nCurIdx);

            // Arrow states for the three cases: index 0 hides left, the last index hides right,
            // and any index between shows both.
            if (nCurIdx <= 0)
            {
                NGUITools.SetActive(m_uiButtonLeft.gameObject, false);
                NGUITools.SetActive(m_uiButtonRight.gameObject, true);
            }
            else if (nCurIdx >= nMaxCount - 1)
            {
                NGUITools.SetActive(m_uiButtonLeft.gameObject, true);
                NGUITools.SetActive(m_uiButtonRight.gameObject, false);
            }
            else
            {
                NGUITools.SetActive(m_uiButtonLeft.gameObject, true);
                NGUITools.SetActive(m_uiButtonRight.gameObject, true);
            }
            bInitedTankBoard = true;
        }
        else
        {
            if (!bOpenByOrigin)
            {
                // The old slot's root is hidden before the index moves, so only the newly centred
                // slot keeps its root visible.
                UIGrid.ST_GridItem stItem = m_uiGridTankSlots.GetItemByIdx(nCurIdx);
                CUITankSlot slot = stItem.ele.GetComponent<CUITankSlot>();
                slot.ShowRoot(false);

                if (CPlayerInfo.Instance.m_nCurTankID > 0)
                {
                    nCurIdx = m_uiGridTankSlots.GetIdxById(CPlayerInfo.Instance.m_nCurTankID);
                }
                else
                {
                    nCurIdx = m_uiGridTankSlots.GetIdxById(1);
                }

                stItem = m_uiGridTankSlots.GetItemByIdx(nCurIdx);
                slot = stItem.ele.GetComponent<CUITankSlot>();
                slot.ShowRoot(true);
                SetGridCurIdx(nCurIdx);
                if (nCurIdx <= 0)
                {
                    NGUITools.SetActive(m_uiButtonLeft.gameObject, false);
                    NGUITools.SetActive(m_uiButtonRight.gameObject, true);
                }
                else if (nCurIdx >= nMaxCount - 1)
                {
                    NGUITools.SetActive(m_uiButtonLeft.gameObject, true);
                    NGUITools.SetActive(m_uiButtonRight.gameObject, false);
                }
                else
                {
                    NGUITools.SetActive(m_uiButtonLeft.gameObject, true);
                    NGUITools.SetActive(m_uiButtonRight.gameObject, true);
                }
            }
        }
        Debug.Log(bOpenByOrigin + "  " + CPlayerInfo.Instance.m_nCurTankID);
        // With bOpenByOrigin the previously selected nCurTankID is kept; the flag is consumed here
        // so it affects a single opening.
        if (!bOpenByOrigin)
        {
            if (CPlayerInfo.Instance.m_nCurTankID > 0)
            {
                nCurTankID = CPlayerInfo.Instance.CurTank;
            }
            else
            {
                nCurTankID = 1;
            }
        }
        else
        {
            bOpenByOrigin = false;
        }
        Debug.Log(bOpenByOrigin + "  " + CPlayerInfo.Instance.m_nCurTankID);
        RefreshTankInfo(nCurTankID);
    }

    /// <summary>
    /// Every equip slot is re-initialised whatever equip type is passed, then the combat label is
    /// recomputed.
    /// </summary>
    public void RefreshEquipSlots(CTBLInfo.EM_EquipType emEquipType)
    {
        foreach (CUITankBagEquipSlot slot in m_pEquipPos)
        {
            slot.InitSlot();
        }
        RefreshCombat();
    }

    /// <summary>
    /// Redraws the detail area for a tank ID. An owned tank uses the table row at the player's
    /// level and shows the deploy button, labelled in battle or ready. An unowned tank uses the
    /// level-1 row and shows both buy buttons, the diamond price and the parts count.
    /// </summary>
    public void RefreshTankInfo(int nID)
    {
        int nLev = 1;
        CTBLInfo.ST_PlayerTank stPlayerInfo = CTBLInfo.Inst.GetPlayerTank(nID);
        CTBLInfo.ST_Tank stInfo = null;
        if (CPlayerInfo.Instance.HasTank(nID))
        {
            CPlayerInfo.CTankInfo playerinfo = CPlayerInfo.Instance.GetTankInfo(nID);
            stInfo = CTBLInfo.Inst.GetTank(nID, playerinfo.nLev);
            nLev = playerinfo.nLev;
            if (CPlayerInfo.Instance.CurTank == nID)
            {
                m_uiLabelTankGo.text = CStringMgr.GetSString(CStringMgr.CONTENT.UI_IsInBattle);
            }
            else
            {
                m_uiLabelTankGo.text = CStringMgr.GetSString(CStringMgr.CONTENT.UI_ReadyInBattle);
            }
            NGUITools.SetActive(m_uiButtonGo.gameObject, true);
            NGUITools.SetActive(m_uiButtonBuy.gameObject, false);
            NGUITools.SetActive(m_uiButtonBuyDiamond.gameObject, false);
        }
        else
        {
            stInfo = CTBLInfo.Inst.GetTank(nID, 1);
            NGUITools.SetActive(m_uiButtonGo.gameObject, false);
            NGUITools.SetActive(m_uiButtonBuy.gameObject, true);
            NGUITools.SetActive(m_uiButtonBuyDiamond.gameObject, true);
            m_uiLabelTankPriceDiamond.text = "" + stPlayerInfo.nCostDiamond;
            // Parts are shown as owned over needed, e.g. 12/30. The owned count comes from the bag
            // prop named by the tank row's nDebrisType, while the cost icon comes from the
            // player-tank row's nCostType.
            m_uiLabelTankPrice.text = CPlayerInfo.Instance.GetBagPropNum(stInfo.nDebrisType) + "/" + stPlayerInfo.nCost;

            CTBLInfo.ST_BagProp stProp = CTBLInfo.Inst.GetBagProp(stPlayerInfo.nCostType);
            CTBLInfo.ST_CommonIcon stIcon = CTBLInfo.Inst.GetCommonIcon(stProp.nIconID);
            CUIManager.Inst.SetSprite(ref m_uiSpriteBuyType, stIcon.szAltas, stIcon.szIcon);
        }
        if (stInfo != null && stPlayerInfo != null)
        {
            m_uiLabelTankName.text = "" + stInfo.strName;
            m_uiLabelTankDes.text = "" + stInfo.strDes;
            // Combat is the equipped gear's combat plus the tank row's own nCombat, e.g. 800 +
            // 1200 shows 2000.
            m_uiLabelCombat.text = CStringMgr.GetSString(CStringMgr.CONTENT.Common_CombatPoint) + ":" + (CPlayerInfo.Instance.GetCurEquipCombat() + stInfo.nCombat);
        }
        else
        {
            Debug.LogError("Tank Info: " + (stInfo != null) + " PlayerTank Info: " + (stPlayerInfo != null));
        }

        // The grid item is looked up by tank ID, not by nCurIdx, and its slot is redrawn with the
        // level found above.
        CUITankSlot slot = m_uiGridTankSlots.GetItem(nID).ele.GetComponent<CUITankSlot>();
        if (slot != null)
        {
            slot.SetTankInfo(nID, nLev);
        }
        RefreshAllProp(nID, nLev);

        // The first nQuality star objects are shown and the rest hidden, e.g. quality 3 with five
        // stars shows indices 0 to 2.
        for (int i = 0; i < m_uiObjStar.Length; i++)
        {
            if (i < stInfo.nQuality)
            {
                NGUITools.SetActive(m_uiObjStar[i], true);
            }
            else
            {
                NGUITools.SetActive(m_uiObjStar[i], false);
            }
        }

        NGUITools.SetActive(m_objTankLvUpTip, CGlobalTools.TankCanLvUp(nID));
    }

    /// <summary>
    /// Subscribed to the prop-change delegate in LoadComplete. It updates only the parts counter,
    /// and only for an unowned current tank, because owned tanks hide the buy buttons.
    /// </summary>
    void OnRefreshTankPrice()
    {
        CTBLInfo.ST_PlayerTank stPlayer = CTBLInfo.Inst.GetPlayerTank(nCurTankID);
        CTBLInfo.ST_Tank stTank = null;
        if (!CPlayerInfo.Instance.HasTank(nCurTankID))
        {
            stTank = CTBLInfo.Inst.GetTank(nCurTankID, 1);
            m_uiLabelTankPrice.text = CPlayerInfo.Instance.GetBagPropNum(stTank.nDebrisType) + "/" + stPlayer.nCost;
        }
    }

    /// <summary>
    /// The sliders always read the level-1 row, so nLev does not change them. Each rate is divided
    /// by Constants.MAX_COMMON_PRORATE for a 0 to 1 fill; if that maximum were 100, a rate of 60
    /// would fill 0.6. The bullet-count slider shows fATKCDRate.
    /// </summary>
    void RefreshAllProp(int nTankID, int nLev)
    {
        CTBLInfo.ST_Tank pStInfo = CTBLInfo.Inst.GetTank(nTankID, 1);
        if (pStInfo != null)
        {
            float fHPProrate = pStInfo.fHPRate;
            float fDMGProrate = pStInfo.fDMGRate;
            float fASProrate = pStInfo.fASRate;
            float fMSProrate = pStInfo.fMSRate;
            float fATKCDRate = pStInfo.fATKCDRate;

            m_uiSliderHP.value = fHPProrate / Constants.MAX_COMMON_PRORATE;
            m_uiSliderDamega.value = fDMGProrate / Constants.MAX_COMMON_PRORATE;
            m_uiSliderAtkSpeed.value = fASProrate / Constants.MAX_COMMON_PRORATE;
            m_uiSliderMoveSpeed.value = fMSProrate / Constants.MAX_COMMON_PRORATE;
            m_uiSliderBulletCount.value = fATKCDRate / Constants.MAX_COMMON_PRORATE;
        }
        else
        {
            Debug.LogError("None Tank Info");
        }

    }

    /// <summary>
    /// Rebuilds the grid with one copy of m_uiTargetRoot.objTarget per player-tank table row, in
    /// list order and keyed by tank ID. Each slot gets the player's level, or 1 if unowned. Only
    /// the deployed tank's slot, or tank 1 when none is deployed, shows its root.
    /// </summary>
    public void InitTankSelect()
    {
        m_uiGridTankSlots.CleanUp();
        foreach(CTBLInfo.ST_PlayerTank pTankInfo in CTBLInfo.Inst.GetPlayerTankList())
        {
            GameObject pObjTank = Instantiate(m_uiTargetRoot.objTarget) as GameObject;
            CUITankSlot pTankSlot = pObjTank.GetComponent<CUITankSlot>();
            int nLev = 1;
            if (CPlayerInfo.Instance.HasTank(pTankInfo.nID))
            {
                nLev = CPlayerInfo.Instance.GetTankInfo(pTankInfo.nID).nLev;
            }
            pTankSlot.SetTankInfo(pTankInfo.nID, nLev);
            if (CPlayerInfo.Instance.CurTank > 0)
            {
                pTankSlot.ShowRoot(pTankSlot.nTankID == CPlayerInfo.Instance.CurTank);
            }
            else
            {
                pTankSlot.ShowRoot(pTankSlot.nTankID == 1);
            }
            m_uiGridTankSlots.AddItem(pTankInfo.nID, pObjTank);
        }
        m_uiGridTankSlots.repositionNow = true;
    }

    /// <summary>
    /// Jumps the grid without animation so slot nIdx sits where slot 0 started, e.g. cell width 200
    /// and index 3 shift it left by 600. It handles only the two edge cases for the arrows, so
    /// callers set both arrows themselves for a middle index.
    /// </summary>
    void SetGridCurIdx(int nIdx)
    {
        nCurIdx = nIdx;
        if (nCurIdx <= 0)
        {
            NGUITools.SetActive(m_uiButtonLeft.gameObject, false);
            NGUITools.SetActive(m_uiButtonRight.gameObject, true);
        }
        else if (nCurIdx >= nMaxCount - 1)
        {
            NGUITools.SetActive(m_uiButtonLeft.gameObject, true);
            NGUITools.SetActive(m_uiButtonRight.gameObject, false);
        }

        float fMove = fGirdWidth * nIdx;
        m_uiGridTankSlots.transform.localPosition = vGridStartPos - new Vector3(fMove, 0, 0);
    }

    /// <summary>
    /// RefreshEquipSlots runs after InitCurTankInfo so that RefreshCombat reads the nCurTankID just
    /// chosen; OnDepthOver is registered last.
    /// </summary>
    public override void OnVisibleChange(bool visible)
    {
        if (visible)
        {
            m_pBoardBaseInfo.InitBaseInfo();
            InitCurTankInfo();
            RefreshEquipSlots(CTBLInfo.EM_EquipType.EM_EquipType_Max);
            RegisterDepthDlg(OnDepthOver, true);
        }
    }

    /// <summary>
    /// Runs the three equip-screen guide checks in this order, then the gifts check.
    /// </summary>
    void OnDepthOver()
    {
        CStartHelperMgr.Instance.CheckHelp(CStartHelperMgr.EMSTEP.ENTEREQUIP);
        CStartHelperMgr.Instance.CheckHelp(CStartHelperMgr.EMSTEP.HELPEQUIPCHG);
		CStartHelperMgr.Instance.CheckHelp(CStartHelperMgr.EMSTEP.HELPEQUIPCLICKLVUP);

        CUIKikiGifts.CanShow();
    }

    /// <summary>
    /// The bInited guard stops the handlers being added twice, which matters most for the += on
    /// m_dlgPropChange, where a repeat would stack.
    /// </summary>
    public override void LoadComplete(object obj)
    {
        if (!bInited)
        {
            CPlayerInfo.Instance.RegisterBaseInfoDlg(m_pBoardBaseInfo.InitBaseInfo, true);
            CPlayerInfo.Instance.RegisterBaseInfoDlg(RefreshEquipLvUpBtn, true);
            CPlayerInfo.Instance.RegisterEquipChgDlg(RefreshEquipSlots, true);
            CPlayerInfo.Instance.m_dlgPropChange += OnRefreshTankPrice;
            bInited = true;
        }
        // A pending show request moves the highlight and grid to nShowTankID, while a non-positive
        // ID only redraws the current tank. The old slot is read through nCurIdx, so the grid must
        // already be built.
        if (bShowTank)
        {
            bShowTank = false;
            if (nShowTankID > 0)
            {
                nCurTankID = nShowTankID;
                UIGrid.ST_GridItem stItem = m_uiGridTankSlots.GetItemByIdx(nCurIdx);
                CUITankSlot slot = stItem.ele.GetComponent<CUITankSlot>();
                slot.ShowRoot(false);

                nCurIdx = m_uiGridTankSlots.GetIdxById(nCurTankID);

                stItem = m_uiGridTankSlots.GetItemByIdx(nCurIdx);
                slot = stItem.ele.GetComponent<CUITankSlot>();
                slot.ShowRoot(true);
                SetGridCurIdx(nCurIdx);
                if (nCurIdx <= 0)
                {
                    NGUITools.SetActive(m_uiButtonLeft.gameObject, false);
                    NGUITools.SetActive(m_uiButtonRight.gameObject, true);
                }
                else if (nCurIdx >= nMaxCount - 1)
                {
                    NGUITools.SetActive(m_uiButtonLeft.gameObject, true);
                    NGUITools.SetActive(m_uiButtonRight.gameObject, false);
                }
                else
                {
                    NGUITools.SetActive(m_uiButtonLeft.gameObject, true);
                    NGUITools.SetActive(m_uiButtonRight.gameObject, true);
                }
            }
            RefreshTankInfo(nCurTankID);
        }
        
    }

    void OnClickReturn(GameObject go)
    {
        CUIManager.Inst.SetUIVisible(CUIManager.EM_UIList.EM_UIList_TankBag, false);
    }

    /// <summary>
    /// Steps one slot left with a 0.1 second tween. The right arrow is shown first, since moving
    /// left always leaves a slot to the right. The new slot's root appears at once, but the old one
    /// is hidden and the details refreshed only in OnTweenOver.
    /// </summary>
    public void OnClickLeft(GameObject go)
    {
        NGUITools.SetActive(m_uiButtonRight.gameObject, true);

        if (nCurIdx > 0 && bTweenAble)
        {
            nCurIdx--;
            if (nCurIdx <= 0)
            {
                NGUITools.SetActive(m_uiButtonLeft.gameObject, false);
            }
            float fMove = fGirdWidth * nCurIdx;
            Vector3 vTarget = vGridStartPos - new Vector3(fMove, 0, 0);
            TweenPosition tween = TweenPosition.Begin(m_uiGridTankSlots.gameObject, 0.1f, vTarget);
            // Clearing first leaves OnTweenOver as the only finish callback, so it runs once per
            // step.
            tween.onFinished.Clear();
            tween.onFinished.Add(new EventDelegate(OnTweenOver));
            bTweenAble = false;

            UIGrid.ST_GridItem stItem = m_uiGridTankSlots.GetItemByIdx(nCurIdx);
            CUITankSlot slot = stItem.ele.GetComponent<CUITankSlot>();
            slot.ShowRoot(true);

            nPreTankID = nCurTankID;
            nCurTankID = stItem.id;
        }
    }

    /// <summary>
    /// Mirror of OnClickLeft: the left arrow is shown first, and the right one is hidden on
    /// reaching the last index.
    /// </summary>
    public void OnClickRight(GameObject go)
    {
        NGUITools.SetActive(m_uiButtonLeft.gameObject, true);
        if (nCurIdx < nMaxCount - 1 && bTweenAble)
        {
            nCurIdx++;
            if (nCurIdx >= nMaxCount - 1)
            {
                NGUITools.SetActive(m_uiButtonRight.gameObject, false);
            }
            float fMove = fGirdWidth * nCurIdx;
            Vector3 vTarget = vGridStartPos - new Vector3(fMove, 0, 0);
            TweenPosition tween = TweenPosition.Begin(m_uiGridTankSlots.gameObject, 0.1f, vTarget);
            tween.onFinished.Clear();
            tween.onFinished.Add(new EventDelegate(OnTweenOver));
            bTweenAble = false;

            UIGrid.ST_GridItem stItem = m_uiGridTankSlots.GetItemByIdx(nCurIdx);
            CUITankSlot slot = stItem.ele.GetComponent<CUITankSlot>();
            slot.ShowRoot(true);

            nPreTankID = nCurTankID;

            nCurTankID = stItem.id;
        }
    }

    /// <summary>
    /// Only an owned tank that is not already deployed is sent. The ID is copied so the reply
    /// applies the requested tank, while the redraw uses whatever nCurTankID is at reply time.
    /// </summary>
    void OnClickGo(GameObject go)
    {
        if (nCurTankID != CPlayerInfo.Instance.CurTank)
        {
            if (CPlayerInfo.Instance.HasTank(nCurTankID))
            {
                int nGoTankID = nCurTankID;
                Server.Instance.SendToPlayer("tank_toggle", new object[]{nGoTankID}, (JSONNode json)=>{
                    if (json["isSuccess"].AsInt == 1)
                    {
                        CPlayerInfo.Instance.CurTank = nGoTankID;
                        Debug.Log(CPlayerInfo.Instance.CurTank);
                        RefreshTankInfo(nCurTankID);
                        CEffectMgr.Instance.CreateClickEff(m_uiButtonGo.transform, true);
                    }
                });
            }
        }
    }

    void OnClickBuy(GameObject go)
    {
        DoBuy(false);
    }

    void OnClickBuyDiamond(GameObject go)
    {
        DoBuy(true);
    }

    /// <summary>
    /// bDiamond picks the request name, and the second argument is always 0. The tank ID is copied
    /// for the same reason as in OnClickGo.
    /// </summary>
    void DoBuy(bool bDiamond)
    {
        string szBuy = bDiamond ? "tank_buyByCash" : "tank_buy";
        Debug.Log(szBuy);
        int nBuyTankID = nCurTankID;
        Server.Instance.SendToPlayer(szBuy, new object[] { nBuyTankID, 0 }, (JSONNode json) =>
        {
            // Case 1 stores coin, cash and the updated prop count, adds the tank at level 1,
            // redraws, and opens the show panel. Cases 0 and 2 hide the grid and show a message
            // box whose close handler can open the shop. Any other value shows an unknown error.
            switch (json["isSuccess"].AsInt)
            {
                case 1:
                    {
                        CPlayerInfo.Instance.m_pBaseInfo.nMoney = json["nowCoin"].AsInt;
                        CPlayerInfo.Instance.m_pBaseInfo.nGold = json["nowCash"].AsInt;
                        int nPropID = json["propID"].AsInt;
                        int nPropNum = json["propNum"].AsInt;
                        CPlayerInfo.Instance.SetBagProp(nPropID, nPropNum);
                        // The balances are written straight into m_pBaseInfo, so the delegate is
                        // invoked by hand to notify its listeners.
                        CPlayerInfo.Instance.m_dlgBaseInfo();

                        CPlayerInfo.Instance.AddNewTank(nBuyTankID, 1);

                        RefreshTankInfo(nCurTankID);

                        CEffectMgr.Instance.CreateTankUnLock(m_uiButtonGo.transform);

                        CTBLInfo.ST_Tank stTank = CTBLInfo.Inst.GetTank(nBuyTankID, 1);
                        CUIManager.Inst.CreateUI(CUIManager.EM_UIList.EM_UIList_TankShow, true, OnLoadSpecialOver, stTank);
                        break;
                    }
                case 0:
                    ShowTank(false);
                    CUIMsgBox.Show(CStringMgr.GetSString(CStringMgr.CONTENT.UI_PartsNoEnough), true, OnCloseMsgBox);
                    break;
                case 2:
                    ShowTank(false);
                    CUIMsgBox.Show(CStringMgr.GetSString(CStringMgr.CONTENT.UI_BuyTankDiamondErr),true,OnCloseMsgBox);
                    break;
                default:
                    CUIMsgBox.Show(CStringMgr.GetSString(CStringMgr.CONTENT.Common_UnknownErr), 0);
                    break;
            }
        });
    }
    

    /// <summary>
    /// Hides this panel before opening level-up; OnTankLvUpOpen then passes it the current tank and
    /// its level, or 1 if unowned.
    /// </summary>
    public void OnClickLvUp(GameObject go)
    {
		CUIManager.Inst.SetUIVisible(CUIManager.EM_UIList.EM_UIList_TankBag,false);
        CUIManager.Inst.CreateUI(CUIManager.EM_UIList.EM_UIList_TankLvUp, true, OnTankLvUpOpen);
    }

    /// <summary>
    /// Uses the player's level when the tank is owned, otherwise 1, and does nothing when the table
    /// has no such row.
    /// </summary>
    public void OnClickShow(GameObject go)
    {
        int nLev = 1;
        CPlayerInfo.CTankInfo stInfo = CPlayerInfo.Instance.GetTankInfo(nCurTankID);
        if (stInfo != null)
        {
            nLev = stInfo.nLev;
        }
        CTBLInfo.ST_Tank pStInfo = CTBLInfo.Inst.GetTank(nCurTankID, nLev);
        if (pStInfo == null)
        {
            return;
        }
        CUIManager.Inst.CreateUI(CUIManager.EM_UIList.EM_UIList_TankShow, true, OnLoadSpecialOver, pStInfo);
    }

    void OnTankLvUpOpen(object obj)
    {
        CUITankLvUp pPanel = CUIManager.Inst.GetUIComponent<CUITankLvUp>(CUIManager.EM_UIList.EM_UIList_TankLvUp);
        if (pPanel != null)
        {
            int nLev = 1;
            if (CPlayerInfo.Instance.HasTank(nCurTankID))
            {
                nLev = CPlayerInfo.Instance.GetTankInfo(nCurTankID).nLev;
            }
            pPanel.SetCurTank(nCurTankID, nLev);
        }
    }

    /// <summary>
    /// Re-enables paging, hides the root of the slot left behind and redraws the details;
    /// nPreTankID 0 means there is no slot to hide.
    /// </summary>
    void OnTweenOver()
    {
        bTweenAble = true;
        if (nPreTankID != 0)
        {
            UIGrid.ST_GridItem stItem = m_uiGridTankSlots.GetItem(nPreTankID);
            CUITankSlot slot = stItem.ele.GetComponent<CUITankSlot>();
            slot.ShowRoot(false);
        }
        RefreshTankInfo(nCurTankID);
    }

    /// <summary>
    /// A deploy request is sent only for owned tanks, but the details for nID are redrawn at once,
    /// before any reply. On success only CurTank is updated, with no second redraw.
    /// </summary>
    public void SetCurTankID(int nID)
    {
        if (CPlayerInfo.Instance.HasTank(nID))
        {
            Server.Instance.SendToPlayer("tank_toggle", new object[]{nID}, (JSONNode json)=>{
                if (json["isSuccess"].AsInt == 1)
                {
                    CPlayerInfo.Instance.CurTank = nID;
                    Debug.Log(CPlayerInfo.Instance.CurTank);
                }
            });
        }
        RefreshTankInfo(nID);
    }

    /// <summary>
    /// Static, so it can be called without a reference. It hides or shows only the slot grid, and
    /// only while the bag panel exists and is visible, keeping the grid out of view under message
    /// boxes and the show panel.
    /// </summary>
    public static void ShowTank(bool show)
    {
        CUITankBag pBag = CUIManager.Inst.GetUIComponent<CUITankBag>(CUIManager.EM_UIList.EM_UIList_TankBag);
        if (pBag != null && CUIManager.Inst.GetUIVisible(CUIManager.EM_UIList.EM_UIList_TankBag))
        {
            NGUITools.SetActive(pBag.m_uiGridTankSlots.gameObject, show);
        }

    }

    /// <summary>
    /// Restores the grid. On OK it swaps this panel for the shop, and OnLoadShopOver makes closing
    /// the shop reopen it.
    /// </summary>
    void OnCloseMsgBox(bool isOK)
    {
        ShowTank(true);
        if (isOK)
        {
            CUIManager.Inst.SetUIVisible(CUIManager.EM_UIList.EM_UIList_TankBag, false);
            CUIManager.Inst.CreateUI(CUIManager.EM_UIList.EM_UIList_Shop, true, OnLoadShopOver);
        }
    }

    void OnLoadShopOver(object go)
    {
        CUIShop pUIShop = CUIManager.Inst.GetUIComponent<CUIShop>(CUIManager.EM_UIList.EM_UIList_Shop);
        pUIShop.RegisterCloseDlg(OnCloseShopUI, true);
    }

    /// <summary>
    /// Sets bOpenByOrigin before reopening so InitCurTankInfo keeps the tank the player was trying
    /// to buy instead of jumping back to the deployed one.
    /// </summary>
    void OnCloseShopUI()
    {
        bOpenByOrigin = true;
        CUIManager.Inst.SetUIVisible(CUIManager.EM_UIList.EM_UIList_TankBag, true);
    }

    /// <summary>
    /// Receives the table row passed to CreateUI and fills the show panel with its ID and nStar;
    /// the grid stays hidden until OnCloseSpecial.
    /// </summary>
    void OnLoadSpecialOver(object data)
    {
        CTBLInfo.ST_Tank pTank = data as CTBLInfo.ST_Tank;
        ShowTank(false);
        CUITankShow pShow = CUIManager.Inst.GetUIComponent<CUITankShow>(CUIManager.EM_UIList.EM_UIList_TankShow);
        pShow.SetInfo(pTank.nID, pTank.nStar);
        pShow.RegisterCloseDlg(OnCloseSpecial, true);
    }

    void OnCloseSpecial()
    {
        ShowTank(true);
    }

    /// <summary>
    /// Same formula as RefreshTankInfo, equipped combat plus the row's nCombat at the player's
    /// level or 1, but the label is left unchanged when no row is found.
    /// </summary>
    void RefreshCombat()
    {
        int nLev = 1;
        CPlayerInfo.CTankInfo pTankInfo = CPlayerInfo.Instance.GetTankInfo(nCurTankID);
        if (pTankInfo != null)
        {
            nLev = pTankInfo.nLev;
        }
        CTBLInfo.ST_Tank pStInfo = CTBLInfo.Inst.GetTank(nCurTankID, nLev);
        if (pStInfo != null)
        {
            m_uiLabelCombat.text = CStringMgr.GetSString(CStringMgr.CONTENT.Common_CombatPoint) + ":" + (CPlayerInfo.Instance.GetCurEquipCombat() + pStInfo.nCombat);
        }
    }

    /// <summary>
    /// Registered as a base-info listener, so each base-info update also refreshes combat and every
    /// equip slot's level-up state.
    /// </summary>
    void RefreshEquipLvUpBtn()
    {
        RefreshCombat();
        foreach (CUITankBagEquipSlot slot in m_pEquipPos)
        {
            slot.RefreshLvUp();
        }
    }


}
