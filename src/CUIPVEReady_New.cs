/*
 * Drives the PVE stage-selection screen. It keeps a current chapter number, asks the server for
 * that chapter's info, and lays out or updates one stage slot per returned stage in a grid, with
 * point markers joining the slots. LoadComplete does the one-time setup: it reads the chapter
 * count from the table, selects chapter 1 and starts the first fetch. Later visibility changes
 * only refresh lock states and re-fetch the same chapter without rebuilding the slots. Stage
 * targets from each reply are cached in the static stageTarget dictionary, which every instance
 * shares, while the other buttons open the auto-war and chapter-reward dialogs or claim the
 * chapter reward.
 */
using System.Collections.Generic;
using UnityEngine;

public class CUIPVEReady_New : CUIBase
{
    #region UIField
    public CUIMainBoard_BaseInfo m_uiBaseInfo;//头部公共区域
    public UIGrid m_uiGridStageBoard;//关卡选择界面
    public Transform m_tranSelectBoard;//可点击关卡滚动区域
    public UIButton m_uiCloseBtn;//关闭按钮
    public UIDraggablePanel m_uiDragePanel;//滚动区域
    public UILabel m_uiLabelChapterTitle;//当前章节名称
    public UIButton m_uiButtonLeft;//向左章节选择按钮
    public UIButton m_uiButtonRight;//向右章节选择按钮

    //star info
    public UILabel m_txtStar;
    public UIButton m_btnAutoWar;
    /// <summary>
    /// Enabled only when a reward tier remains and the chapter's stars reach its progress value;
    /// m_ReceiveTip is shown or hidden to match.
    /// </summary>
    public UIButton m_btnReceive;
    public GameObject m_btnWatchReward;
    public GameObject m_ReceiveTip;
    #endregion

    /// <summary>
    /// Template that RefreshStageBoard clones for each stage slot; uiTargetPointRoot is the
    /// template for the point markers placed between slots.
    /// </summary>
    public CUICommonRoot uiTargetSlotRoot;
    public CUICommonRoot uiTargetPointRoot;
    public Vector3 vSlotStartPos;
    public Vector3 vGridStartPos;
    /// <summary>
    /// Horizontal step between consecutive slots; fYLerp is the downward offset given to every
    /// odd-indexed slot, so the slots zigzag.
    /// </summary>
    public float fXLerp;
    public float fYLerp;

    #region CacheData
    protected CUIStageItem m_pCurStageItem;//缓存
    protected int nCurIdx;//当前章节ID
    /// <summary>
    /// Filled with GetMaxChapterCount in InitStageSelectBoard; OnClickRight and RefreshArrowState
    /// treat it as the last reachable chapter.
    /// </summary>
    protected int nMaxCount;//总关卡数
    /// <summary>
    /// Guards the one-time setup in LoadComplete; until it is set, OnVisibleChange does not fetch
    /// the board.
    /// </summary>
    protected bool bInited;//缓存当前界面是否已初始化+
    /// <summary>
    /// One-based; OnClickLeft never lets it drop below 1.
    /// </summary>
    protected int nCurChapter = 1;//当前章节
    //保存关卡目标
    public static Dictionary<int, int[]> stageTarget = new Dictionary<int, int[]>();

    #endregion
    private void Start()
    {
        // Handlers are assigned with =, so they replace any earlier onClick on these objects.
        UIEventListener.Get(m_uiCloseBtn.gameObject).onClick = OnClickBack;
        UIEventListener.Get(m_uiButtonLeft.gameObject).onClick = OnClickLeft;
        UIEventListener.Get(m_uiButtonRight.gameObject).onClick = OnClickRight;

        UIEventListener.Get(m_btnAutoWar.gameObject).onClick = OnAutoWar;
        UIEventListener.Get(m_btnWatchReward).onClick = CharpterReward;
        UIEventListener.Get(m_btnReceive.gameObject).onClick = OnReccive;
    }

    void OnAutoWar(GameObject go)
    {
        // The star_getInfo reply is handed to CreateUI along with AutoWarRefresh as the callback;
        // AutoWarRefresh expects a JSONNode as its argument.
        Server.Instance.SendToPlayer("star_getInfo",null,
        (json)=>{
            CUIManager.Inst.CreateUI(CUIManager.EM_UIList.EM_UIList_AutoWar,true,AutoWarRefresh,json);
        });
    }

    void AutoWarRefresh(object obj)
    {
        // Any argument that is not a JSONNode becomes null through the as cast, and the method
        // then does nothing.
        JSONNode json = obj as JSONNode;
        if(json != null)
        {
            CUIAutoWar autowar = CUIManager.Inst.GetUIComponent<CUIAutoWar>(CUIManager.EM_UIList.EM_UIList_AutoWar);
            if(autowar != null)
            {
                autowar.Refresh(json["star"].AsInt,json["coin"].AsInt);
            }
        }
    }

    void CharpterReward(GameObject go)
    {
        // Passes the current chapter number as the argument; RefreshReward unboxes it with an int
        // cast, so this argument must stay an int.
        CUIManager.Inst.CreateUI(CUIManager.EM_UIList.EM_UIList_CharRewrad,true,RefreshReward,nCurChapter);
    }

    void RefreshReward(object obj)
    {
        CUIBase ui = CUIManager.Inst.GetUI(CUIManager.EM_UIList.EM_UIList_CharRewrad);
        if(ui != null)
        {
            ui.GetComponent<CUICharpterRewrad>().Refresh((int)obj);
        }
    }

    /// <summary>
    /// reward
    /// </summary>
    /// <param name="go"></param>
    void OnReccive(GameObject go)
    {
        // Claims the reward for the chapter shown. On code 1 the income is displayed and the board
        // is re-fetched without rebuilding slots, which updates the star label and the receive
        // button. Codes 2 and 3 show their messages, and code 0 or any other code does nothing.
        Server.Instance.SendToPlayer("chapter_getReward",new object[]{nCurChapter},
        (json)=>{
            switch(json["code"].AsInt)
            {
                case 0:
                    break;
                case 1:
                    {
                        CUIIncomeShow.Show(CIncomeManager.sendIncome(json["income"]));
                        RefreshStageBoard(nCurChapter,false,true);
                        break;
                    }
                case 2:
                    {
                        CUIMsgBox.Show(CStringMgr.GetSString(CStringMgr.CONTENT.Common_ReceiveComplete));
                        break;
                    }
                case 3:
                    {
                        CUIMsgBox.Show(CStringMgr.GetSString(CStringMgr.CONTENT.UI_StarNotEnough));
                        break;
                    }

            }
        });
    }

    void OnClickBack(GameObject go)
    {
        CUIManager.Inst.SetUIVisible(CUIManager.EM_UIList.EM_UIList_PVEReady, false);
        CUIManager.Inst.CreateUI(CUIManager.EM_UIList.EM_UIList_MainBoard);
    }

    void OnClickLeft(GameObject go)
    {
        // Stops at chapter 1. The arrows and title update at once, then the board is rebuilt with
        // bReset true, which clears the previous chapter's slots.
        if(nCurChapter > 1 )
        {
            nCurChapter--;
            RefreshArrowState();
            SetCurChapter(nCurChapter);
            RefreshStageBoard(nCurChapter,true,true);
        }
    }

    void OnClickRight(GameObject go)
    {
        Debug.Log(nCurChapter + " " + nMaxCount);
        // The right arrow never moves past nMaxCount, the chapter count.
        if(nCurChapter < nMaxCount)
        {
            nCurChapter++;
            RefreshArrowState();
            SetCurChapter(nCurChapter);
            RefreshStageBoard(nCurChapter,true,true);
        }
    }

    /// <summary>
    /// 刷新左右按钮状态
    /// </summary>
    protected void RefreshArrowState()
    {
        // Chapter 1 hides the left arrow and the last chapter hides the right one. When nMaxCount
        // is 1, chapter 1 takes the first branch, so the right arrow shows, but OnClickRight still
        // refuses to advance.
        if (nCurChapter == 1)
        {
            NGUITools.SetActive(m_uiButtonLeft.gameObject, false);
            NGUITools.SetActive(m_uiButtonRight.gameObject, true);
        }
        else if (nCurChapter >= nMaxCount)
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

    #region BaseUIImplement
    public override void OnVisibleChange(bool visible)
    {
        if (visible)
        {
            // Every time the screen is shown, the header and stage locks refresh. The board is
            // re-fetched only after LoadComplete has built it, and with (false, false), so slots
            // are updated in place and the scroll position is kept.
            m_uiBaseInfo.InitBaseInfo();
            RefreshStageLock();
            if (bInited)
            {
                RefreshStageBoard(nCurChapter,false, false);
            }
        }
    }


    private void OnDepthOver()
    {
        // Runs at the end of each chapter_getInfo reply, so the SELECTSTAGE help check happens
        // after the board is filled.
        CStartHelperMgr.Instance.CheckHelp(CStartHelperMgr.EMSTEP.SELECTSTAGE);
    }

    public override void LoadComplete(object obj)
    {
        if(!bInited)
        {
            // Registered once; bInited stops later LoadComplete calls from registering again or
            // resetting the view to chapter 1.
            CPlayerInfo.Instance.RegisterBaseInfoDlg(m_uiBaseInfo.InitBaseInfo);
            InitStageSelectBoard();
            bInited = true;
        }
    }
    #endregion

    #region logicfiled
    /// <summary>
    /// 刷新关卡开启/关闭状态
    /// </summary>
    public void RefreshStageLock()
    {
        // Walks every slot currently in the grid, each of which must carry a CUIStageItem_New.
        // With an empty grid, before the first reply, the loop does nothing.
        for (int i = 0; i < m_uiGridStageBoard.GetItemCount(); i++)
        {
            GameObject ele = m_uiGridStageBoard.GetItemByIdx(i).ele;
            CUIStageItem_New item = ele.GetComponent<CUIStageItem_New>();
            item.RefreshLock();
        }
    }
    
    /// <summary>
    /// 设置当前章节标题
    /// </summary>
    public void SetCurChapter(int nID)
    {
        CTBLInfo.ST_Chapter chapter = CTBLInfo.Inst.GetChapter(nID);
        // The chapter label format gets the chapter ID at its placeholder, a space is added, and
        // then the chapter name is appended: for format "Chapter {0}", ID 2 and name X the title
        // is "Chapter 2 X".
        m_uiLabelChapterTitle.text = string.Format(CStringMgr.GetSString(CStringMgr.CONTENT.UI_Chapter) + " ", chapter.nID) + chapter.szName;
    }


    /// <summary>
    /// 初始化关卡选择面板
    /// </summary>
    protected void InitStageSelectBoard()
    {
        nMaxCount = CTBLInfo.Inst.GetMaxChapterCount();
        nCurChapter = 1;
        // Only starts the request; the arrows and title below are set right away, without waiting
        // for the reply.
        RefreshStageBoard(nCurChapter,true,true);
        RefreshArrowState();
        SetCurChapter(nCurChapter);
    }

    /// <summary>
    /// 刷新关卡选择面板
    /// </summary>
    /// <param name="nCurChapter">当前章节</param>
    /// <param name="bReset">是否清空关卡，用于切换章节时</param>
    protected void RefreshStageBoard(int nCurChapter, bool bReset = false,bool bReposition = true)
    {
        // Both arrows stay disabled until the reply arrives, so no chapter change can start
        // mid-fetch. The end of the callback re-enables them, even when code is not 1, but the
        // early return for a mismatched chapterID skips that step.
        m_uiButtonLeft.isEnabled = false;
        m_uiButtonRight.isEnabled = false;
        Server.Instance.SendToPlayer("chapter_getInfo", new object[] { nCurChapter }, 
        (JSONNode json) =>
        {
            // Set before the chapter check, so even a reply that is then dropped updates the
            // auto-war button.
            m_btnAutoWar.isEnabled = json["allStar"].AsInt > 0;
            int curChapter = json["chapterID"].AsInt;
            // Here nCurChapter is the parameter, which shadows the field; a reply for any other
            // chapter is dropped.
            if(curChapter != nCurChapter)//合法性检测
            {return;}
            if (json["code"].AsInt == 1)
            {
                int starcount = json["star"].AsInt;
                int rewardCount = json["rewardCount"].AsInt;
                CTBLInfo.ST_Chapter chapter = CTBLInfo.Inst.GetChapter(nCurChapter);
                // The denominator is the progress value of the next unclaimed tier, or of the last
                // tier once all are claimed. With tiers 10/20/30 and 15 stars, rewardCount 1 gives
                // "15/20" and rewardCount 3 gives "15/30". aryReward must not be empty.
                m_txtStar.text = starcount + "/" + (rewardCount >= chapter.aryReward.Length ? chapter.aryReward[chapter.aryReward.Length - 1].nProgress : chapter.aryReward[rewardCount].nProgress);
                // With tiers 10/20/30 and rewardCount 1, 15 stars leave Receive off and 20 stars
                // turn it on; once rewardCount reaches 3 it stays off.
                m_btnReceive.isEnabled = rewardCount >= chapter.aryReward.Length ? false : (starcount < chapter.aryReward[rewardCount].nProgress) ? false : true;
                m_ReceiveTip.SetActive(m_btnReceive.isEnabled);
                JSONArray arry = json["stageList"].AsArray;
                if (bReset)
                {
                    
                    
                    // Rebuild path: clears the grid, then creates one slot per stage in reply
                    // order.
                    m_uiGridStageBoard.CleanUp();
                    Vector3 vLastPosition = Vector3.zero;
                    for (int i = 0; i < arry.Count; i++)
                    {
                        int nStageID = arry[i]["stageID"].AsInt;
                        // Targets are cached per stage ID; an existing array is reused and its
                        // three entries are overwritten on each fetch.
                        if(!stageTarget.ContainsKey(nStageID))
                        {
                            stageTarget.Add(nStageID,new int[3]);
                        }
                        stageTarget[nStageID][0] = arry[i]["target1"].AsInt;
                        stageTarget[nStageID][1] = arry[i]["target2"].AsInt;
                        stageTarget[nStageID][2] = arry[i]["target3"].AsInt;
                        GameObject element = GameObject.Instantiate(uiTargetSlotRoot.objTarget) as GameObject;
                        m_uiGridStageBoard.AddItem(i, element);
                        // The position is set after AddItem. x grows by fXLerp per index and odd
                        // indices drop by fYLerp: with start (0,0), fXLerp 200 and fYLerp 100,
                        // indices 0, 1 and 2 sit at (0,0), (200,-100) and (400,0).
                        element.transform.localPosition = vSlotStartPos + new Vector3(i * fXLerp, (i % 2) * fYLerp * -1, 0);
                        CUIStageItem_New item = element.GetComponent<CUIStageItem_New>();
                        item.SetStageInfo(nStageID);
                        item.SetTarget(stageTarget[nStageID]);

                        // From the second slot on, markers link the previous slot to this one, but
                        // only for a positive stage ID; vLastPosition advances either way.
                        if (i != 0 && nStageID > 0)
                        {
                            CreatePoints(vLastPosition, element.transform.localPosition, 3);
                        }
                        vLastPosition = element.transform.localPosition;
                    }

                    m_uiDragePanel.ResetPosition();
                }
                else
                {
                    // Update path: reuses existing slots by index and refreshes only their stage
                    // info and targets, so the grid must already hold at least arry.Count slots
                    // from an earlier rebuild.
                    for (int i = 0; i < arry.Count; i++)
                    {
                        int nStageID = arry[i]["stageID"].AsInt;
                        if(!stageTarget.ContainsKey(nStageID))
                        {
                            stageTarget.Add(nStageID,new int[3]);
                        }
                        stageTarget[nStageID][0] = arry[i]["target1"].AsInt;
                        stageTarget[nStageID][1] = arry[i]["target2"].AsInt;
                        stageTarget[nStageID][2] = arry[i]["target3"].AsInt;
                        UIGrid.ST_GridItem itemData = m_uiGridStageBoard.GetItemByIdx(i);
                        
                        CUIStageItem_New item = itemData.ele.GetComponent<CUIStageItem_New>();
                        
                        item.SetStageInfo(nStageID);
                        item.SetTarget(stageTarget[nStageID]);
                    }
                    // The reward-claim refresh passes true and scrolls back; the visibility
                    // refresh passes false and keeps the scroll position.
                    if(bReposition)
                    {
                        m_uiDragePanel.ResetPosition();
                    }
                }
            }
            m_uiButtonLeft.isEnabled = true;
            m_uiButtonRight.isEnabled = true;
            OnDepthOver();
        });
    }

    protected void CreatePoints(Vector3 from, Vector3 to, int nCount = 3)
    {
        // Places three markers at quarter steps along the line. From (0,0) to (200,-100), the step
        // is distance/4, about 55.9, giving (50,-25), (100,-50) and (150,-75). If both points are
        // equal, normalized is zero and all markers land on from.
        float dis = (to - from).magnitude;
        float lerp = dis / 4f;
        Vector3 lerpshift = (to - from).normalized;
        for (int i = 0; i < 3; i++)
        {
            GameObject eleShift = GameObject.Instantiate(uiTargetPointRoot.objTarget) as GameObject;
            // Parented under the grid and reset to unit scale before positioning, so the
            // localPosition is relative to the grid.
            eleShift.transform.parent = m_uiGridStageBoard.transform;
            eleShift.transform.localScale = Vector3.one;
            eleShift.transform.localPosition = from + lerpshift * (i + 1) * lerp;
        }
    }

    private int CompareSlot(CTBLInfo.ST_Stage info1, CTBLInfo.ST_Stage info2)
    {
        // Orders stages by ascending nStage.
        return info1.nStage - info2.nStage;
    }
    #endregion

}
