/*
 * Friend ranking panel with two tabs. Becoming visible calls Init(true), which requests
 * "friend_list", stores the array in friendList and redraws the checked tab through OnTabChange.
 * ShowList reuses or creates one CUIMainBoardListInfo row per entry and removes the rest. It sorts
 * by rank for the PK tab or by score for the endless tab, then asks the grid to reposition.
 * m_bReset decides whether the scroll panel is snapped back when that repositioning ends.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class CUICommonRankList : CUIBase
{
    public UIGrid m_uiGridList;
    public UIDraggablePanel m_uiPanelList;
    public CUICommonRoot m_uiPlayerListInfoRoot;
    public UIToggle m_uiTogglePK;
    public UIToggle m_uiToggleEndless;
    public UIButton m_uiButtonClose;

    /// <summary>
    /// True when the next finished reposition should reset the scroll position; set by tab clicks
    /// and by Init.
    /// </summary>
    protected bool m_bReset = false;
    protected JSONArray friendList;

    #region UNITY
    // Use this for initialization
    void Start()
    {
        UIEventListener.Get(m_uiTogglePK.gameObject).onClick += OnTabChange;
        UIEventListener.Get(m_uiToggleEndless.gameObject).onClick += OnTabChange;
        UIEventListener.Get(m_uiButtonClose.gameObject).onClick += OnClickClose;
        m_uiGridList.RegisterReposOver(GridRepositionOver);
    }
    #endregion

    #region EVENT
    private void OnTabChange(GameObject obj)
    {
        // Nothing to show before the first friend list arrives; its reply draws the tab.
        if (friendList == null)
        {
            return;
        }
        if (m_uiTogglePK.value)
        {
            ShowList(friendList, CUIMainBoard_List.EM_TabType.EM_PK);
        }
        if (m_uiToggleEndless.value)
        {
            ShowList(friendList, CUIMainBoard_List.EM_TabType.EM_EndLess);
        }
        // Only a real click passes a GameObject. The call from Init passes null and leaves
        // m_bReset to Init.
        if (obj != null)
        {
            m_bReset = true;
        }
    }

    private void OnClickClose(GameObject obj)
    {
        CUIManager.Inst.SetUIVisible(CUIManager.EM_UIList.EM_UIList_CommonRankList, false);
    }
    #endregion

    #region INIT_UI

    protected void ShowList(JSONArray jsonList, CUIMainBoard_List.EM_TabType type)
    {
        int i = 0;
        for (; i < jsonList.Count; i++)
        {
            CUIMainBoardListInfo pUI = null;
            // Rows are reused by index; only positions past the current row count get a new
            // instance from the prefab.
            if (i >= m_uiGridList.GetItemCount())
            {
                GameObject objUI = Instantiate(m_uiPlayerListInfoRoot.objTarget) as GameObject;
                if (objUI != null)
                {
                    pUI = objUI.GetComponent<CUIMainBoardListInfo>();
                }
            }
            else
            {
                pUI = m_uiGridList.GetItemByIdx(i).ele.GetComponent<CUIMainBoardListInfo>();
            }

            pUI.SetInfo(jsonList[i], i, type);
            // The count has not changed since the earlier check, so this is true exactly for rows
            // created in this pass. Only those rows get the refresh delegate and are added at
            // index i.
            if(i >=m_uiGridList.GetItemCount())
            {
                pUI.m_dlgRefresh = Init;
                m_uiGridList.AddItem(i, pUI.gameObject);
            }
 
        }
        // Removing at index i again and again trims extra rows; 8 rows for 5 entries removes three
        // at index 5. The loop depends on each removal lowering the count.
        while (i < m_uiGridList.GetItemCount())
        {
            m_uiGridList.RemoveByIdx(i);
        }
       if (type == CUIMainBoard_List.EM_TabType.EM_PK)
        {
            // Rows are ordered ascending by Rank on the PK tab and by Score on the endless tab.
            m_uiGridList.SortList(new CompareListInfoByRank());
        }
        else if (type == CUIMainBoard_List.EM_TabType.EM_EndLess)
        {
            m_uiGridList.SortList(new CompareListInfoByScore());
        }
        m_uiGridList.repositionNow = true;
        CUICommonRankList pUICom = CUIManager.Inst.GetUIComponent<CUICommonRankList>(CUIManager.EM_UIList.EM_UIList_CommonRankList);
        if (pUICom != null)
        {
            CUIManager.Inst.RefreshUIDepth(pUICom);
        }
    }
    public class CompareListInfoByRank : IComparer<UIGrid.ST_GridItem>
    {
        public int Compare(UIGrid.ST_GridItem t1, UIGrid.ST_GridItem t2)
        {
            // Null items compare as equal instead of being dereferenced.
            if (t1 == null || t2 == null)
            {
                return 0;
            }
            CUIMainBoardListInfo pListInfoCom1 = t1.ele.GetComponent<CUIMainBoardListInfo>();
            CUIMainBoardListInfo pListInfoCom2 = t2.ele.GetComponent<CUIMainBoardListInfo>();
            return pListInfoCom1.Rank - pListInfoCom2.Rank;
        }
    }

    public class CompareListInfoByScore : IComparer<UIGrid.ST_GridItem>
    {
        public int Compare(UIGrid.ST_GridItem t1,UIGrid.ST_GridItem t2)
        {
            if (t1 == null || t2 == null)
            {
                return 0;
            }
            CUIMainBoardListInfo pListInfoCom1 = t1.ele.GetComponent<CUIMainBoardListInfo>();
            CUIMainBoardListInfo pListInfoCom2 = t2.ele.GetComponent<CUIMainBoardListInfo>();
            return pListInfoCom1.Score - pListInfoCom2.Score;
        }
    }
    #endregion

    #region SEVER_MSG
    public void Init(bool bReset = false)
    {
        Server.Instance.SendToPlayer("friend_list", null, (JSONNode json) =>
        {
            friendList = json["friendList"].AsArray;
            if (bReset)
            {
                // On a full reset the PK tab is checked, so a fresh show starts on that tab.
                m_uiTogglePK.value = true;
            }
            OnTabChange(null);
            // Set after the tab is drawn; GridRepositionOver reads it when the grid finishes
            // repositioning.
            m_bReset = bReset;
        });
    }

    private void GridRepositionOver()
    {
        if (m_bReset)
        {
            m_uiPanelList.ResetPosition();
        }
    }

    public override void OnVisibleChange(bool visible)
    {
        if (visible)
        {
            Init(true);
        }
    }
    #endregion
}
