/*
 * Runs the main board's list panel: it fills a grid of player rows from a JSON array and handles
 * the mail, friend, shop and game-mode buttons. ShowList reuses existing grid rows, adds or
 * removes rows to match the array's length, then sorts by rank or score depending on the tab. Most
 * navigation handlers play the main board's closing tween, and only in its completion callback
 * hide the board and open the next UI. Init stores a reset flag and refreshes the tip markers;
 * GridRepositionOver, registered with the grid in Start, reads that flag after the grid lays out
 * and scrolls the panel back to the top.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using SimpleJSON;

public class CUIMainBoard_List : MonoBehaviour
{

    #region member

    /// <summary>
    /// The tab type picks the comparer in ShowList and is passed to each row's SetInfo.
    /// </summary>
    public enum EM_TabType
    {
        EM_PK,
        EM_EndLess,
    }
    public UIGrid m_uiGridList;
    public UIDraggablePanel m_uiPanelList;
    public CUICommonRoot m_uiPlayerListInfoRoot;

    public UIImageButton m_uiButtonMail;
    public UIImageButton m_uiButtonFriend;
    public UIImageButton m_uiButtonShop;

    public UIButton m_uiButtonPVE;
    public UIButton m_uiButtonRandomPVP;
    public UIButton m_uiButtonPVP;
    public UIButton m_uiButtonEndless;

    public GameObject m_objMailTip;
    public GameObject m_objFriendTip;
    public GameObject m_objShopTip;

    /// <summary>
    /// Set by Init and read in GridRepositionOver; it decides whether the panel scrolls back to the
    /// top after a layout.
    /// </summary>
    protected bool m_bReset;

    protected JSONArray friendList;

    #endregion

    #region function

    void Start()
    {
        // The mail, friend and shop handlers are added to any existing click delegate. The four
        // mode buttons replace theirs.
        UIEventListener.Get(m_uiButtonMail.gameObject).onClick += OnMail;
        UIEventListener.Get(m_uiButtonFriend.gameObject).onClick += OnFriend;
        UIEventListener.Get(m_uiButtonShop.gameObject).onClick += OnShop;

        UIEventListener.Get(m_uiButtonPVE.gameObject).onClick = OnClickPVE;
        UIEventListener.Get(m_uiButtonRandomPVP.gameObject).onClick = OnClickRandomPVP;
        UIEventListener.Get(m_uiButtonPVP.gameObject).onClick = OnClickPVP;
        UIEventListener.Get(m_uiButtonEndless.gameObject).onClick = OnClickEndLess;

        m_uiGridList.RegisterReposOver(GridRepositionOver);
    }

    void Update()
    {
    }


    void OnMail(GameObject go)
    {
        CUIMainBoard mainBoard = CUIManager.Inst.GetUIComponent<CUIMainBoard>(CUIManager.EM_UIList.EM_UIList_MainBoard);
        // Hiding the board and creating the mail UI wait for the closing tween to finish, so the
        // board disappears only after it has animated out.
        mainBoard.uiTweenCtrl.Play(false, delegate()
            {
                CUIManager.Inst.SetUIVisible(CUIManager.EM_UIList.EM_UIList_MainBoard, false);
                CUIManager.Inst.CreateUI(CUIManager.EM_UIList.EM_UIList_Mail, true, null);
            });
    }

    void OnFriend(GameObject obj)
    {
        CUIMainBoard mainBoard = CUIManager.Inst.GetUIComponent<CUIMainBoard>(CUIManager.EM_UIList.EM_UIList_MainBoard);
        mainBoard.uiTweenCtrl.Play(false, delegate()
            {
                CUIManager.Inst.SetUIVisible(CUIManager.EM_UIList.EM_UIList_MainBoard, false);
                CUIManager.Inst.CreateUI(CUIManager.EM_UIList.EM_UIList_Friend, true, null);
            });
    }

    public void OnShop(GameObject go)
    {
        CUIManager.Inst.CreateUI(CUIManager.EM_UIList.EM_UIList_Shop, true, null, CUIShop.Page_Lucky);
    }

    /// <summary>
    /// Rows are matched to the array by index. Existing grid items are refilled in place, and new
    /// ones are cloned from the template only when the array is longer than the grid. For example,
    /// with 5 rows and 3 entries, rows 0 to 2 are refilled and rows 3 and 4 are removed.
    /// </summary>
    protected void ShowList(JSONArray jsonList, EM_TabType type)
    {
        int index = 0;
        for (; index < jsonList.Count; index++)
        {
            CUIMainBoardListInfo listInfo = null;
            // The grid count is not changed until AddItem, so the same test below is still true
            // for a row cloned here.
            if (index >= m_uiGridList.GetItemCount())
            {
                GameObject newTarget = Instantiate(m_uiPlayerListInfoRoot.objTarget) as GameObject;
                if (newTarget != null)
                {
                    listInfo = newTarget.GetComponent<CUIMainBoardListInfo>();
                }
            }
            else
            {
                listInfo = m_uiGridList.GetItemByIdx(index).ele.GetComponent<CUIMainBoardListInfo>();
            }

            listInfo.SetInfo(jsonList[index], index, type);

            if (index >= m_uiGridList.GetItemCount())
            {
                // Only newly cloned rows get Init as their refresh delegate and are added to the
                // grid; reused rows keep what they already had.
                listInfo.m_dlgRefresh = Init;
                m_uiGridList.AddItem(index, listInfo.gameObject);
            }
            
        }
        // The index is not advanced, because each removal lowers the item count; the loop keeps
        // removing at the same index until the count equals the array length.
        for (; index < m_uiGridList.GetItemCount(); )
        {
            m_uiGridList.RemoveByIdx(index, true);
        }
        if (type == EM_TabType.EM_PK)
        {
            // Both comparers sort ascending, so in the PK tab the lowest rank comes first, and in
            // the endless tab the lowest score comes first.
            m_uiGridList.SortList(new CompareListInfoByRank());
        }
        else if (type == EM_TabType.EM_EndLess)
        {
            m_uiGridList.SortList(new CompareListInfoByScore());
        }
        // Asks the grid to lay out its rows again after the sort.
        m_uiGridList.repositionNow = true;

        CUIMainBoard mainBoard = CUIManager.Inst.GetUIComponent<CUIMainBoard>(CUIManager.EM_UIList.EM_UIList_MainBoard);
        if (mainBoard != null)
        {
            // The board's UI depth is refreshed after rows have been added or refilled.
            CUIManager.Inst.RefreshUIDepth(mainBoard);
        }
    }

    /// <summary>
    /// bReset is kept for GridRepositionOver, which scrolls the list back to the top.
    /// </summary>
    public void Init(bool bReset = false)
    {
        m_bReset = bReset;
        CGlobalTools.MainCanReceive(m_objMailTip);
        CGlobalTools.HasFriendRequest(m_objFriendTip);
        CGlobalTools.HasFreeDraw(m_objShopTip);
    }

    void GridRepositionOver ()
    {
        if (m_bReset)
        {
            m_uiPanelList.ResetPosition();
        }
    }
    public void OnClickPVE(GameObject go)
    {
        CUIMainBoard mainBoard = CUIManager.Inst.GetUIComponent<CUIMainBoard>(CUIManager.EM_UIList.EM_UIList_MainBoard);
        mainBoard.uiTweenCtrl.Play(false, delegate()
        {
            // The battle type is set before the PVE ready screen is created.
            BattleScene.m_emBattleType = BattleScene.EM_BattleType.EM_BattleType_PVE;
            CUIManager.Inst.SetUIVisible(CUIManager.EM_UIList.EM_UIList_MainBoard, false);
            CUIManager.Inst.CreateUI(CUIManager.EM_UIList.EM_UIList_PVEReady, true, OnLoadGameMainOverByPVE);
        });
        
    }

    void OnClickRandomPVP(GameObject go)
    {
        CUIMainBoard mainBoard = CUIManager.Inst.GetUIComponent<CUIMainBoard>(CUIManager.EM_UIList.EM_UIList_MainBoard);
        mainBoard.uiTweenCtrl.Play(false, delegate()
        {
            CUIManager.Inst.SetUIVisible(CUIManager.EM_UIList.EM_UIList_MainBoard, false);
            CUIManager.Inst.CreateUI(CUIManager.EM_UIList.EM_UIList_RandomReady, true, null);
        });
    }

    void OnLoadGameMainOverByPVE(object obj)
    {

    }

    void OnClickPVP(GameObject go)
    {
        CUIMainBoard mainBoard = CUIManager.Inst.GetUIComponent<CUIMainBoard>(CUIManager.EM_UIList.EM_UIList_MainBoard);
        mainBoard.uiTweenCtrl.Play(false, delegate()
        {
            CUIManager.Inst.SetUIVisible(CUIManager.EM_UIList.EM_UIList_MainBoard, false);
            CUIManager.Inst.CreateUI(CUIManager.EM_UIList.EM_UIList_PVPModle, true, OnLoadGameMainOverByPVP);
        });
    }

    void OnLoadGameMainOverByPVP(object obj)
    {
    }

    void OnClickEndLess(GameObject go)
    {
        CUIMainBoard mainBoard = CUIManager.Inst.GetUIComponent<CUIMainBoard>(CUIManager.EM_UIList.EM_UIList_MainBoard);
        mainBoard.uiTweenCtrl.Play(false, delegate()
        {
            CUIManager.Inst.SetUIVisible(CUIManager.EM_UIList.EM_UIList_MainBoard, false);
            CUIManager.Inst.CreateUI(CUIManager.EM_UIList.EM_UIList_EndlessReady, true, null);

        });

    }

    void OnLoadGameMainOverByEndLess(object obj)
    {
        BattleScene.ReadyStageID = 0;
        BattleScene.m_emBattleType = BattleScene.EM_BattleType.EM_BattleType_Endless;
        CUIGameMainMenu menu = CUIManager.Inst.GetUIComponent<CUIGameMainMenu>(CUIManager.EM_UIList.EM_UIList_GameMainMenu);
        menu.SetType(CUIGameMainMenu.EM_Type.EM_Type_Shop);
    }

    #endregion

    #region other class
    public class CompareListInfoByRank : IComparer<UIGrid.ST_GridItem>
    {
        /// <summary>
        /// Null items compare as equal. Otherwise the rank difference decides the order: ranks 3
        /// and 7 give -4, so the rank-3 row goes first.
        /// </summary>
        public int Compare(UIGrid.ST_GridItem t1, UIGrid.ST_GridItem t2)
        {
            if (t1 == null || t2 == null)
            {
                return 0;
            }

            CUIMainBoardListInfo data1 = t1.ele.GetComponent<CUIMainBoardListInfo>();
            CUIMainBoardListInfo data2 = t2.ele.GetComponent<CUIMainBoardListInfo>();

            return data1.Rank - data2.Rank;
        }
    }
    public class CompareListInfoByScore : IComparer<UIGrid.ST_GridItem>
    {
        /// <summary>
        /// Same ordering rule as the rank comparer, applied to the rows' scores.
        /// </summary>
        public int Compare(UIGrid.ST_GridItem t1, UIGrid.ST_GridItem t2)
        {
            if (t1 == null || t2 == null)
            {
                return 0;
            }

            CUIMainBoardListInfo data1 = t1.ele.GetComponent<CUIMainBoardListInfo>();
            CUIMainBoardListInfo data2 = t2.ele.GetComponent<CUIMainBoardListInfo>();

            return data1.Score - data2.Score;
        }
    }

    #endregion
}
