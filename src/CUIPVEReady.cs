/*
 * Runs the PVE stage selection screen. On first load it builds one stage board per chapter in a
 * horizontal grid, selects stage 1 of chapter 1 and records the grid's start position. The left
 * and right buttons step nCurIdx and tween the grid one cell width per index. bTweenAble blocks
 * new steps until the tween ends and the chapter title updates. Selecting a stage writes the stage
 * id, battle type and bought-life count into BattleScene statics, and the start button asks the
 * server to spend SP before loading the battle scene.
 */
using UnityEngine;

public class CUIPVEReady : CUIBase
{
    public CUIMainBoard_BaseInfo    m_uiBaseInfo;

    public UIButton                 m_uiCloseBtn;

    public UIButton                 m_uiButtonLeft;
    public UIButton                 m_uiButtonRight;

    public UILabel                  m_uiLabelCoin;
    public UILabel                  m_uiLabelCash;
    public UILabel                  m_uiLabelChapterTitle;
    public UILabel                  m_uiLabelStageTarget;

    public UIGrid                   m_uiGridStageBoard;
    public Transform                m_tranSelectBoard;

    public CUIStageBoardRoot        m_uiStageBoardRoot;
    public CUICommonTankInfo        m_uiTankInfoBoard;

    /// <summary>
    /// Set once LoadComplete has registered its delegates and built the boards, so later loads skip
    /// that work.
    /// </summary>
    protected bool                  bInited;
    protected CUIStageItem          m_pCurStageItem;
    protected Vector3               vGridStartPos;
    protected float                 fGirdWidth;
    /// <summary>
    /// Index of the visible board within the grid; nCurChapter is the id of the board at that
    /// index.
    /// </summary>
    protected int                   nCurIdx;
    protected int                   nMaxCount;
    protected int                   nCurChapter         = 1;

    /// <summary>
    /// False while a scroll tween runs; both arrow handlers check it, so a click during a tween is
    /// ignored.
    /// </summary>
    protected bool                  bTweenAble          = true;


	void Start ()
    {
        UIEventListener.Get( m_uiCloseBtn.gameObject ).onClick            = OnClickBack;
        UIEventListener.Get( m_uiTankInfoBoard.m_uiButtonStart.gameObject ).onClick = OnClickStart;
        UIEventListener.Get( m_uiButtonLeft.gameObject ).onClick          = OnClickLeft;
        UIEventListener.Get( m_uiButtonRight.gameObject ).onClick         = OnClickRight;
	}

	void Update ()
    {
	}
    /// <summary>
    /// Only the chapter number goes through string.Format. The name is appended afterwards, so it
    /// lands on the line after the \r\n.
    /// </summary>
    public void SetCurChapter( int nID )
    {
        CTBLInfo.ST_Chapter stChapter = CTBLInfo.Inst.GetChapter( nID );
        
        m_uiLabelChapterTitle.text = string.Format(CStringMgr.GetSString(CStringMgr.CONTENT.UI_Chapter)+"\r\n",stChapter.nID) + stChapter.szName;
    }

    /// <summary>
    /// Moves the selection frame onto the item and parents it there, so the frame travels with the
    /// item as the grid scrolls. A null item hides the frame and clears the current item.
    /// </summary>
    public void SetStageSelect( CUIStageItem item )
    {
        if ( item != null )
        {
            NGUITools.SetActive( m_tranSelectBoard.gameObject, true );

            m_tranSelectBoard.position  = item.transform.position;
            m_tranSelectBoard.parent    = item.transform;

            m_pCurStageItem             = item;

            CTBLInfo.ST_Stage stInfo    = m_pCurStageItem.GetStageInfo();

            // A locked stage is still framed and its rewards shown, but it does not replace
            // BattleScene.ReadyStageID, so the last unlocked choice stands.
            if ( !item.bLock )
            {
                BattleScene.ReadyStageID = stInfo.nID;
            }

            // Rewards and target come from arrQuestInfo[0], so every stage needs at least one
            // quest entry.
            m_uiLabelCoin.text          = string.Empty + stInfo.arrQuestInfo[0].nMoney;
            m_uiLabelCash.text          = string.Empty + stInfo.arrQuestInfo[0].nGold;
            // The prefix uses nCurChapter, the chapter the carousel is on, followed by the stage
            // number. For example, chapter 2 stage 5 gives "2-5".
            m_uiLabelStageTarget.text   = nCurChapter + "-" + stInfo.nStage + " " + CStringMgr.GetSString( CStringMgr.CONTENT.Common_Target) + ":" + stInfo.arrQuestInfo[0].szQuestDes;

            BattleScene.m_emBattleType  = BattleScene.EM_BattleType.EM_BattleType_PVE;

            BattleScene.nBuyLifeCount    = 3;           //  添加购买生命数量
        }
        else
        {
            NGUITools.SetActive( m_tranSelectBoard.gameObject, false );
            m_pCurStageItem              = null;
        }
    }

    public void RefreshStageLock()
    {
        // Called on each show, so the boards reflect stages unlocked since the last visit.
        for ( int i=0; i<m_uiGridStageBoard.GetItemCount(); ++i )
        {
            GameObject objStageBoard    = m_uiGridStageBoard.GetItemByIdx( i ).ele;
            CUIStageBoard stageboard     = objStageBoard.GetComponent<CUIStageBoard>();
            stageboard.RefreshSlotLock();
        }
    }
    protected void RefreshArrowState()
    {
        // Index 0 is tested first, so on the first board the left arrow hides even when that board
        // is also the last. At the last index the right arrow hides, and elsewhere both arrows
        // show.
        if ( nCurIdx == 0 )
        {
            NGUITools.SetActive( m_uiButtonLeft.gameObject, false );
            NGUITools.SetActive( m_uiButtonRight.gameObject, true );
        }
        else if ( nCurIdx >= m_uiGridStageBoard.GetItemCount() - 1 )
        {
            NGUITools.SetActive( m_uiButtonLeft.gameObject, true );
            NGUITools.SetActive( m_uiButtonRight.gameObject, false );
        }
        else
        {
            NGUITools.SetActive( m_uiButtonLeft.gameObject, true );
            NGUITools.SetActive( m_uiButtonRight.gameObject, true );
        }
    }
    protected void InitStageSelectBoard()
    {
        // The grid is emptied first. Boards are then added with ids 1 to GetMaxChapterCount, so a
        // grid id equals a chapter number.
        m_uiGridStageBoard.CleanUp();
        int nMaxID      = CTBLInfo.Inst.GetMaxChapterCount();
        for ( int i = 1; i <= nMaxID; ++i )
        {
            GameObject objStageBoard        = GameObject.Instantiate( m_uiStageBoardRoot.objTarget ) as GameObject;
            CUIStageBoard stageboard         = objStageBoard.GetComponent<CUIStageBoard>();

            stageboard.InitChapterInfo( i );

            m_uiGridStageBoard.AddItem( i, objStageBoard );
        }

        m_uiGridStageBoard.Reposition();

        nCurChapter                     = 1;

        // The chapter 1 board and its stage item with id 1 must exist, because that item becomes
        // the initial selection.
        GameObject objBoard             = m_uiGridStageBoard.GetItem( 1 ).ele;
        CUIStageBoard board             = objBoard.GetComponent<CUIStageBoard>();
        GameObject curStageItem         = board.m_uiGridItems.GetItem( 1 ).ele;
        CUIStageItem item               = curStageItem.GetComponent<CUIStageItem>();

        m_pCurStageItem                 = item;

        SetCurChapter( nCurChapter );
        SetStageSelect( item );

        // Start position and cell width are read after Reposition, so scroll targets are measured
        // from the laid-out grid.
        vGridStartPos                   = m_uiGridStageBoard.transform.localPosition;
        nMaxCount                       = m_uiGridStageBoard.GetItemCount();
        fGirdWidth                      = m_uiGridStageBoard.cellWidth;
        nCurIdx                         = m_uiGridStageBoard.GetIdxById( nCurChapter );

        RefreshArrowState();

        CUIManager.Inst.RefreshUIDepth( this );
    }

    public override void LoadComplete(object obj)
    {
        if ( !bInited )
        {
            // Runs only inside the bInited guard, so the base-info delegate is not registered
            // again when the panel reloads.
            CPlayerInfo.Instance.RegisterBaseInfoDlg( m_uiBaseInfo.InitBaseInfo, true );
            m_uiTankInfoBoard.RegisterDlg();
            InitStageSelectBoard();
            bInited = true;
        }
    }

    public override void OnVisibleChange(bool visible)
    {
        if ( visible )
        {
            // Each show re-reads base info, the tank board and the stage locks, since these can
            // change while the panel is hidden.
            m_uiBaseInfo.InitBaseInfo();
            m_uiTankInfoBoard.InitTankBoard();
            RefreshStageLock();
        }
    }
    void OnClickBack( GameObject go )
    {
        CUIManager.Inst.SetUIVisible( CUIManager.EM_UIList.EM_UIList_PVEReady, false );
        CUIManager.Inst.SetUIVisible( CUIManager.EM_UIList.EM_UIList_MainBoard, true );
    }
    
    void OnClickStart( GameObject go )
    {
        // Code 0 means not enough SP and keeps the panel open. Code 1 stores the new SP and
        // recovery time, hides the panel and loads BattleScene. Other codes do nothing.
        Server.Instance.SendToPlayer( "role_costSP", null, delegate( JSONNode json )
        {
            int code    = json["code"].AsInt;
            if ( code == 0 )
            {
                CUIMsgBox.Show(CStringMgr.GetSString(CStringMgr.CONTENT.Common_NoSp), true);
            }
            else if ( code == 1 )
            {
                CPlayerInfo.Instance.m_pBaseInfo.lLastSpRecover = (long)(json["lastSpRecover"].AsDouble);
                CPlayerInfo.Instance.SP                         = json["sp"].AsInt;

                CUIManager.Inst.SetUIVisible( CUIManager.EM_UIList.EM_UIList_PVEReady, false );
                CSceneMgr.Instance.LoadScene( "BattleScene" );
            }
        } );
    }

    void OnClickLeft( GameObject go )
    {
        if ( nCurIdx > 0 && bTweenAble )
        {
            nCurIdx     -= 1;
            RefreshArrowState();

            // The target is the start position shifted left by one cell per index. For example,
            // cellWidth 800 and nCurIdx 2 give start.x - 1600; stepping left moves the grid back
            // to the right.
            float fOffset               = fGirdWidth * nCurIdx;
            Vector3 vTarget             = vGridStartPos - new Vector3( fOffset, 0.0f, 0.0f );

            TweenPosition tp            = TweenPosition.Begin( m_uiGridStageBoard.gameObject, 0.1f, vTarget );
            tp.onFinished.Clear();
            tp.onFinished.Add( new EventDelegate( OnTweenOver ) );
            bTweenAble  = false;

            // nCurChapter changes immediately, but the title only changes in OnTweenOver.
            nCurChapter = m_uiGridStageBoard.GetItemByIdx( nCurIdx ).id;
        }
    }

    void OnClickRight( GameObject go )
    {
        // Stops at nMaxCount-1, the last board; nMaxCount is cached when the boards are built.
        if ( nCurIdx < nMaxCount-1 && bTweenAble )
        {
            nCurIdx     += 1;
            RefreshArrowState();

            float fOffset           = fGirdWidth * nCurIdx;
            Vector3 vTarget         = vGridStartPos - new Vector3( fOffset, 0.0f, 0.0f );

            TweenPosition tp        = TweenPosition.Begin( m_uiGridStageBoard.gameObject, 0.1f, vTarget );
            tp.onFinished.Clear();
            tp.onFinished.Add( new EventDelegate( OnTweenOver ) );
            bTweenAble             = false;

            nCurChapter             = m_uiGridStageBoard.GetItemByIdx( nCurIdx ).id;
        }
    }

    void OnTweenOver()
    {
        // Re-enables the arrows and shows the title of the chapter reached.
        bTweenAble = true;
        SetCurChapter( nCurChapter );
    }
}
