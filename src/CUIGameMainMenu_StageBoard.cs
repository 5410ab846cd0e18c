/*
 * Runs the stage panel of the main menu in three modes: stage selection, shop and PVP. Start
 * builds one page per chapter into m_uiGridStage, then records the grid's start position, page
 * width and page count, and creates one page-point marker per page. The left and right buttons
 * scroll the grid one page at a time, and bTweenAble blocks a new scroll until OnTweenOver updates
 * the chapter title. SwitchMode moves between modes with chained TweenPosition slides whose
 * onFinished callbacks swap the active panel and slide the next one in. Selecting a stage item
 * moves the highlight onto it and writes the chosen stage and the PVE battle type into
 * BattleScene's static fields.
 */
using UnityEngine;
using System.Collections.Generic;

public class CUIGameMainMenu_StageBoard : MonoBehaviour {

    public enum EM_Type
    {
        EM_Type_Stage,
        EM_Type_Shop,
        EM_Type_PVP
    }

    /// <summary>
    /// These four scroll values are taken from the grid in Start; a page's offset from
    /// vGridStartPos is its index times fGirdWidth.
    /// </summary>
    protected Vector3 vGridStartPos;
    protected float fGirdWidth;
    protected int nCurIdx;
    protected int nMaxCount;
    /// <summary>
    /// Starts as the first item of chapter 1 and is selected again each time stage mode is entered.
    /// </summary>
    protected CUIStageItem m_pCurStageItem;

    public EM_Type emCurType = EM_Type.EM_Type_Stage;

    public GameObject m_objStageSelect;
    public GameObject m_objShop;
    public GameObject m_objStageInfo;
    public GameObject m_objPVPSelect;

    public GameObject m_objRankBoard;

    public UIButton m_uiButtonTank;

    /// <summary>
    /// Hidden positions sit 745 units to the right of the shown ones, so the panels slide in and
    /// out horizontally.
    /// </summary>
    public Vector3 m_vSelectShow = new Vector3(0f,0f,0f);
    public Vector3 m_vSelectHide = new Vector3(745f, 0f, 0f);

    public Vector3 m_vShopShow = new Vector3(0f,0f,0f);
    public Vector3 m_vShopHide = new Vector3(745f, 0f, 0f);

    public Vector3 m_vPVPShow = new Vector3(0f,0f,0f);
    public Vector3 m_vPVPHide = new Vector3(745f, 0f, 0f);

    /// <summary>
    /// The info panel slides along x between -900 (off to the left) and -335, keeping y at 315.
    /// </summary>
    public Vector3 m_vInfoShow = new Vector3(-335f,315f, 0f);
    public Vector3 m_vInfoHide = new Vector3(-900f, 315f, 0f);

    public CUIStageBoardRoot m_uiStageBoardRoot;
    public GameObject m_uiSpriteSelect;
    public UIGrid m_uiGridStage;
    public CUITankSlot m_uiTankSlot;

    public UILabel m_uiLabelChapterTitle;
    public UILabel m_uiLabelStage;
    public UILabel[] m_uiLabelQuestDes;
    public UILabel[] m_uiLabelQuestAward;
    public CUIGamePropItem[] m_uiPorpItems;

    public UIButton m_uiButtonLeft;
    public UIButton m_uiButtonRight;
    /// <summary>
    /// Cleared when a page scroll starts and set again in OnTweenOver, so clicks during a scroll
    /// are ignored.
    /// </summary>
    protected bool bTweenAble = true;

    public Transform m_tranPointRoot;
    /// <summary>
    /// One marker per grid page, kept in grid index order so nCurIdx can index it directly.
    /// </summary>
    protected List<GameObject> m_listPagePoints = new List<GameObject>();
    protected int nCurChapter = 1;

    public GameObject m_objPointObj;
    public float m_fPointWidth = 50f;

	// Use this for initialization
	void Start () {
        UIEventListener.Get(m_uiButtonTank.gameObject).onClick = OnClickTank;
        UIEventListener.Get(m_uiButtonLeft.gameObject).onClick = OnClickLeft;
        UIEventListener.Get(m_uiButtonRight.gameObject).onClick = OnClickRight;

        // Must run before the grid is read below, because it fills the grid and sets nCurChapter
        // to 1.
        InitStageSelectBoard();

        vGridStartPos = m_uiGridStage.transform.localPosition;
        nMaxCount = m_uiGridStage.GetItemCount();
        fGirdWidth = m_uiGridStage.cellWidth;

        nCurIdx = m_uiGridStage.GetIdxById(nCurChapter);
        SetCurChapter(nCurChapter);

        // Comes last because it needs both nMaxCount and nCurIdx to place the markers and mark the
        // current one.
        InitPagePoint();
	}
	
	// Update is called once per frame
	void Update () {
        // While the rank board is visible, its label is rewritten every frame with the player's
        // TopRank formatted into the UI_CurPVPRank string.
        if (m_objRankBoard != null && m_objRankBoard.activeSelf)
        {
            m_objRankBoard.GetComponentInChildren<UILabel>().text = string.Format(CStringMgr.GetSString(CStringMgr.CONTENT.UI_CurPVPRank), CPlayerInfo.Instance.TopRank);
        }
	}

    public void SwitchMode(EM_Type type)
    {
        // The rank board is hidden for every mode, and only the PVP case shows it again.
        NGUITools.SetActive(m_objRankBoard, false);
        emCurType = type;
	    switch (type)
        {
            case EM_Type.EM_Type_Stage:
                NGUITools.SetActive(m_objPVPSelect, false);
                bool bTween = false;
                // Shop inactive means the mode was not entered from the shop, so the stage list
                // and info slide straight in. Otherwise the shop and info slide out first, and
                // OnShopHide and OnStageInfoHide bring the stage list and info back.
                bTween = !NGUITools.GetActive(m_objShop);

                // Lock states are refreshed on every entry to stage mode before anything is shown.
                RefreshStageLock();

                if (bTween)
                {
                    NGUITools.SetActive(m_objStageSelect, true);
                    m_objStageSelect.transform.localPosition = m_vSelectHide;
                    // tween move
                    TweenPosition t2 =  TweenPosition.Begin(m_objStageSelect, 0.2f, m_vSelectShow);
                    t2.onFinished.Clear();
                    t2.onFinished.Add(new EventDelegate(OnStageSelectTweenOver));

                    m_objStageInfo.transform.localPosition = m_vInfoHide;
                    TweenPosition t5 = TweenPosition.Begin(m_objStageInfo, 0.2f, m_vInfoShow);
                    t5.onFinished.Clear();
                }
                else
                {
                    m_objShop.transform.localPosition = m_vShopShow;
                    TweenPosition t2 =  TweenPosition.Begin(m_objShop, 0.2f, m_vShopHide);
                    t2.onFinished.Clear();
                    t2.onFinished.Add(new EventDelegate(OnShopHide));

                    m_objStageInfo.transform.localPosition = m_vInfoShow;
                    TweenPosition t5 =  TweenPosition.Begin(m_objStageInfo, 0.2f, m_vInfoHide);
                    t5.onFinished.Clear();
                    t5.onFinished.Add(new EventDelegate(OnStageInfoHide));
                }

                // Selecting the stored item again restores the highlight, the stage info text and,
                // for an unlocked item, ReadyStageID.
                if(m_pCurStageItem != null)
                {
                   SetStageSelect(m_pCurStageItem);
                }

                break;
            case  EM_Type.EM_Type_Shop: {
                // Info text is set for the ready stage before the info panel slides out and back.
                // Chain: the stage list slides out, then OnSelectHide swaps in the shop and slides
                // it in, then OnShopTweenOver refreshes the prop items.
                SetStageInfo(BattleScene.ReadyStageID);
                NGUITools.SetActive(m_objStageSelect, true);
                NGUITools.SetActive(m_objShop, false);
                NGUITools.SetActive(m_objPVPSelect, false);

                m_objStageSelect.transform.localPosition = m_vSelectShow;
                TweenPosition t =  TweenPosition.Begin(m_objStageSelect, 0.2f, m_vSelectHide);
                t.onFinished.Clear();
                t.onFinished.Add(new EventDelegate(OnSelectHide));
 
                m_objStageInfo.transform.localPosition = m_vInfoShow;
                TweenPosition t5 =  TweenPosition.Begin(m_objStageInfo, 0.2f, m_vInfoHide);
                t5.onFinished.Clear();
                t5.onFinished.Add(new EventDelegate(OnStageInfoHide));
                break; }

            case EM_Type.EM_Type_PVP: {
                // No chained callbacks in PVP; the stage list and shop are deactivated at once,
                // and only the PVP list and info slide in.
                NGUITools.SetActive(m_objRankBoard, true);
                NGUITools.SetActive(m_objStageSelect, false);
                NGUITools.SetActive(m_objShop, false);
                NGUITools.SetActive(m_objPVPSelect, true);


                m_objPVPSelect.transform.localPosition = m_vPVPHide;
                TweenPosition t5 =  TweenPosition.Begin(m_objPVPSelect, 0.2f, m_vPVPShow);
                t5.onFinished.Clear();

                m_objStageInfo.transform.localPosition = m_vInfoHide;
                TweenPosition t2 =  TweenPosition.Begin(m_objStageInfo, 0.2f, m_vInfoShow);
                t2.onFinished.Clear();

                break; }
        }

        // The tank slot is rebuilt only when the player's current tank differs from the one it
        // already shows.
        if(CPlayerInfo.Instance.CurTank != m_uiTankSlot.nTankID)
        {
            m_uiTankSlot.ClearTank();
            m_uiTankSlot.SetTankInfo(CPlayerInfo.Instance.CurTank, 1);
        }
    }

    void OnClickTank(GameObject go)
    {
       CUIGameMainMenu cui = CUIManager.Inst.GetUIComponent<CUIGameMainMenu>(CUIManager.EM_UIList.EM_UIList_GameMainMenu);
       cui.SwitchType(CUIGameMainMenu.EM_Type.EM_Type_TankSelect); 
    }

    /// <summary>
    /// Runs when the stage list has slid out: swaps it for the shop and starts the shop's slide in
    /// from the right.
    /// </summary>
    void OnSelectHide()
    {
        NGUITools.SetActive(m_objStageSelect, false);
        NGUITools.SetActive(m_objShop, true);

        m_objShop.transform.localPosition = m_vShopHide;
        TweenPosition ts =  TweenPosition.Begin(m_objShop, 0.2f, m_vShopShow);
        ts.onFinished.Clear();
        ts.onFinished.Add(new EventDelegate(OnShopTweenOver));
    }

    /// <summary>
    /// Runs after the info panel has slid out, sliding it straight back in.
    /// </summary>
    void OnStageInfoHide()
    {
        m_objStageInfo.transform.localPosition = m_vInfoHide;
        TweenPosition t =  TweenPosition.Begin(m_objStageInfo, 0.2f, m_vInfoShow);
        t.onFinished.Clear();
    }

    /// <summary>
    /// Runs when the shop has slid out: swaps it for the stage list and slides that in.
    /// </summary>
    void OnShopHide()
    {
        NGUITools.SetActive(m_objShop, false);
        NGUITools.SetActive(m_objStageSelect, true);
        m_objStageSelect.transform.localPosition = m_vSelectHide;
        TweenPosition t =  TweenPosition.Begin(m_objStageSelect, 0.2f, m_vSelectShow);
        t.onFinished.Clear();
    }

    void OnStageSelectTweenOver()
    {

    }
    /// <summary>
    /// Prop items are refreshed only after the shop has fully slid in.
    /// </summary>
    void OnShopTweenOver()
    {
        foreach (CUIGamePropItem item in m_uiPorpItems)
        {
            item.Refresh();
        }
    }

#region Stage
    protected void InitStageSelectBoard()
    {
        // Chapters are numbered from 1 and used as grid item ids, so the loop runs 1..chapter
        // inclusive.
        m_uiGridStage.CleanUp();
        int chapter = CTBLInfo.Inst.GetMaxChapterCount();
        for (int i = 1; i <= chapter; i++)
        {
            GameObject objStage = Instantiate(m_uiStageBoardRoot.objTarget) as GameObject; 
            CUIStageBoard uiBoard = objStage.GetComponent<CUIStageBoard>();
            uiBoard.InitChapterInfo(i);

            m_uiGridStage.AddItem(i, objStage); 
        }

        m_uiGridStage.Reposition();

        nCurChapter = 1;

        // Requires a chapter with id 1 whose board contains an item with id 1; that item becomes
        // the initial selection.
        GameObject objStageFrist = m_uiGridStage.GetItem(1).ele;
        CUIStageBoard uiBoardFrist = objStageFrist.GetComponent<CUIStageBoard>();
        GameObject objItem = uiBoardFrist.m_uiGridItems.GetItem(1).ele;
        CUIStageItem uiStageItem = objItem.GetComponent<CUIStageItem>();
        m_pCurStageItem = uiStageItem;
    }

    public void RefreshStageLock()
    {
        // Iterates by grid index, not by chapter id, so every page is refreshed whatever its id.
        for(int i=0; i<m_uiGridStage.GetItemCount(); ++i)
        {
            GameObject obj = m_uiGridStage.GetItemByIdx(i).ele;
            CUIStageBoard uiBoard = obj.GetComponent<CUIStageBoard>();
            uiBoard.RefreshSlotLock();
        }
    }

    public void SetStageSelect(CUIStageItem item)
    {
        if (item != null)
        {
            NGUITools.SetActive(m_uiSpriteSelect,true);
            // The highlight is placed at the item's world position and then parented to it, so it
            // follows the item when the grid scrolls.
            m_uiSpriteSelect.transform.position = item.transform.position;
            m_uiSpriteSelect.transform.parent = item.transform;
            m_pCurStageItem = item;
            CTBLInfo.ST_Stage stStage = m_pCurStageItem.GetStageInfo();
            // A locked stage still shows its info but does not become ReadyStageID, which keeps
            // the last unlocked choice.
            if (!item.bLock)
            {
                BattleScene.ReadyStageID = stStage.nID;
            }

            SetStageInfo(stStage.nID);
            // The battle type becomes PVE whenever an item is selected, locked or not.
            BattleScene.m_emBattleType =  BattleScene.EM_BattleType.EM_BattleType_PVE;
        }
        else
        {
            // A null item hides the highlight and clears the current selection.
            NGUITools.SetActive(m_uiSpriteSelect, false);
            m_pCurStageItem = null;
        }
    }

    public void SetStageInfo(int nStageID)
    {
        CTBLInfo.ST_Stage stage = CTBLInfo.Inst.GetStageByID(nStageID);
        // Shown as chapter-stage, e.g. chapter 2 stage 5 gives "2-5".
        m_uiLabelStage.text = "" + stage.nChapter + "-" + stage.nStage;
        // Only for stage ID 30 is the second quest line shown and the award labels switched from
        // Conquest/DestroyEnemy to Endless/Alive.
        m_uiLabelQuestDes[1].gameObject.SetActive(stage.nID == 30);
        m_uiLabelQuestAward[0].text = stage.nID == 30 ? CStringMgr.GetSString(CStringMgr.CONTENT.Common_Endless) : CStringMgr.GetSString(CStringMgr.CONTENT.Common_Conquest);
        m_uiLabelQuestAward[1].text = stage.nID == 30 ? CStringMgr.GetSString(CStringMgr.CONTENT.Common_Alive) : CStringMgr.GetSString(CStringMgr.CONTENT.Common_DestroyEnemy);
    }

    void OnClickLeft(GameObject go)
    {
        Debug.Log(nCurIdx);
        // Nothing happens on the first page or while a scroll tween is still running.
        if (nCurIdx > 0 && bTweenAble)
        {
            SetPagePointShow(nCurIdx, false);
            nCurIdx = nCurIdx-1;
            SetPagePointShow(nCurIdx, true);

            // The grid moves left by one page width per index; e.g. with cellWidth 800, going from
            // index 2 to 1 targets vGridStartPos minus (800, 0, 0).
            float fDis = fGirdWidth * nCurIdx;
            Vector3 vTarget = vGridStartPos - new Vector3(fDis, 0f, 0f);
            TweenPosition t =  TweenPosition.Begin(m_uiGridStage.gameObject, 0.2f, vTarget);
            t.onFinished.Clear();
            t.onFinished.Add(new EventDelegate(OnTweenOver));
            bTweenAble = false;

            // nCurChapter changes now, but the title only updates when the tween finishes.
            nCurChapter = m_uiGridStage.GetItemByIdx(nCurIdx).id;
        }
    }

    void OnClickRight(GameObject go)
    {
        // Stops at the last page, index nMaxCount-1.
        if (nCurIdx < nMaxCount-1 && bTweenAble)
        {
            SetPagePointShow(nCurIdx, false);
            nCurIdx = nCurIdx+1;
            SetPagePointShow(nCurIdx, true);
            float fDis = fGirdWidth * nCurIdx;
            Vector3 vTarget = vGridStartPos - new Vector3(fDis, 0f, 0f);
            TweenPosition t =  TweenPosition.Begin(m_uiGridStage.gameObject, 0.2f, vTarget);
            t.onFinished.Clear();
            t.onFinished.Add(new EventDelegate(OnTweenOver));
            bTweenAble = false;

            nCurChapter = m_uiGridStage.GetItemByIdx(nCurIdx).id;
        }
    }

    void OnTweenOver()
    {
        // Ends the scroll lock and shows the title of the chapter the grid has scrolled to.
        bTweenAble = true;
        SetCurChapter(nCurChapter);
    }

    public void SetCurChapter(int nID)
    {
        CTBLInfo.ST_Chapter chapter = CTBLInfo.Inst.GetChapter(nID);
        // The UI_Stage string is formatted with the chapter id and the chapter name is appended.
        m_uiLabelChapterTitle.text = string.Format(CStringMgr.GetSString(CStringMgr.CONTENT.UI_Stage), chapter.nID)+ chapter.szName;
    }

    public void InitPagePoint()
    {
        int nCount = nMaxCount;
        // Centres the markers on the root; e.g. 5 markers 50 apart gives fStart = -100 and
        // positions -100, -50, 0, 50, 100.
        float fStart = -(m_fPointWidth * (nCount-1) / 2f);
        for(int i=0; i<nCount; ++i)
        {
            GameObject obj = Instantiate(m_objPointObj) as GameObject;    
            NGUITools.SetActive(obj, true);
            obj.transform.parent = m_tranPointRoot;
            obj.transform.localScale = Vector3.one;
            obj.transform.localPosition = new Vector3(fStart + i*m_fPointWidth, 0f, 0f);
            CUIPagePoint pPagePoint = obj.GetComponent<CUIPagePoint>();
            // Only the marker for the current page starts shown.
            pPagePoint.Show(i == nCurIdx);
            m_listPagePoints.Add(obj);
        }
    }

    public void SetPagePointShow(int nIdx, bool show)
    {
        // nIdx is a grid page index, matching the order in which the markers were added.
        GameObject obj = m_listPagePoints[nIdx];
        CUIPagePoint pPagePoint = obj.GetComponent<CUIPagePoint>();
        pPagePoint.Show(show);
    }
#endregion
}
