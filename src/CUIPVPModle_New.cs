/*
 * Drives a PVP ladder screen that lists random opponents in slot widgets, shows the player's rank
 * and fight count, and shows supply boards for the top-board battle type. Header registration
 * happens once behind bInited, but every LoadComplete fetches a fresh opponent list. Each
 * visibility change refreshes the header and supply boards, and the refresh button re-fetches.
 * Update rebuilds the fight-count label every frame from CPlayerInfo.TopFightCount, which each
 * fetch overwrites.
 */
using System;
using UnityEngine;

public class CUIPVPModle_New : CUIBase
{
    #region UIField

    public UIButton m_uiButtonBack;
    public CUIMainBoard_BaseInfo m_pBaseInfo;
    public CUISupplyBoards m_uiSupplyBoards;

    public CUIGamePVPInfoSlot[] m_pPVPSlot;
    public UILabel m_uiLabelRank;
    public UILabel m_uiLabelNoEnemy;
    public UILabel m_uiLabelPKCount;

    public UIButton m_uiButtonRefresh;
    public UIButton m_uiButtonRuleDes;
    public UIButton m_uiButtonRankList;
    public UIButton m_uiButtonRecord;
    #endregion

    #region CacheData
    protected bool bInited = false;
    #endregion
    // Use this for initialization
    void Start()
    {
        UIEventListener.Get(m_uiButtonBack.gameObject).onClick = OnClickReturn;
        UIEventListener.Get(m_uiButtonRefresh.gameObject).onClick = OnClickRefresh;
        UIEventListener.Get(m_uiButtonRuleDes.gameObject).onClick = OnClickRuleDes;
        UIEventListener.Get(m_uiButtonRankList.gameObject).onClick = OnClickRankList;
        UIEventListener.Get(m_uiButtonRecord.gameObject).onClick = OnClickRecord;
    }

    void Update()
    {
        // Rebuilt every frame from the shared player info rather than from the last reply.
        m_uiLabelPKCount.text = CStringMgr.GetSString(CStringMgr.CONTENT.UI_CurChallengeNum) + CPlayerInfo.Instance.TopFightCount + "/" + Constants.MAXSPVPCOUNT;
    }

    /// <summary>
    /// 刷新敌人列表
    /// </summary>
    public void RefreshEnemyInfo()
    {
        // Hiding the slots first clears the old list while the request is pending.
        for (int i = 0; i < m_pPVPSlot.Length; i++)
        {
            m_pPVPSlot[i].gameObject.SetActive(false);
        }
        Server.Instance.SendToPlayer("top_random", null,
            (JSONNode json) =>
            {
                JSONArray enemies = json["fronts"].AsArray;
                int nAvailable = 0;
                // With 4 slots and 6 opponents, all 4 slots are filled, nAvailable ends at 4 and
                // the hiding loop below runs zero times; the extra 2 opponents are ignored.
                for (nAvailable = 0; nAvailable < Mathf.Min(enemies.Count, m_pPVPSlot.Length); nAvailable++)
                {
                    m_pPVPSlot[nAvailable].gameObject.SetActive(true);
                    m_pPVPSlot[nAvailable].SetData(enemies[nAvailable]);
                }
                // Shown only when zero opponents came back.
                m_uiLabelNoEnemy.gameObject.SetActive(nAvailable == 0);
                for (; nAvailable < m_pPVPSlot.Length; nAvailable++)
                {
                    m_pPVPSlot[nAvailable].gameObject.SetActive(false);
                }

                // Overwrites the shared count and rank that Update and the rank label read.
                CPlayerInfo.Instance.TopFightCount = json["count"].AsInt;
                CPlayerInfo.Instance.TopRank = json["topNum"].AsInt;
                m_uiLabelRank.text = string.Format(CStringMgr.GetSString(CStringMgr.CONTENT.UI_CurPVPRank), CPlayerInfo.Instance.TopRank);
                
            }
        );
    }


    #region BaseUIImplement
    public override void OnVisibleChange(bool visible)
    {
        if (visible)
        {
            m_pBaseInfo.InitBaseInfo();
            // Supply boards are initialised for the top-board battle type on each show.
            m_uiSupplyBoards.InitSupplys(CPlayerInfo.EM_SupplyBattleType.EM_SupplyBattleType_Topboard);
        }
    }

    public override void LoadComplete(object obj)
    {
        if (!bInited)
        {
            CPlayerInfo.Instance.RegisterBaseInfoDlg(m_pBaseInfo.InitBaseInfo);
            
            bInited = true;
        }
        // Outside the bInited guard, so every LoadComplete requests a new opponent list.
        RefreshEnemyInfo();
    }
    #endregion

    #region event

    private void OnClickReturn(GameObject go)
    {
        // Hides the screen registered under EM_UIList_PVPModle and opens the main board.
        CUIManager.Inst.SetUIVisible(CUIManager.EM_UIList.EM_UIList_PVPModle, false);
        CUIManager.Inst.CreateUI(CUIManager.EM_UIList.EM_UIList_MainBoard);
    }

    void OnClickWingman(GameObject go)
    {
        CUIManager.Inst.CreateUI(CUIManager.EM_UIList.EM_UIList_Wingman);
    }

    /// <summary>
    /// 刷新敌人列表
    /// </summary>
    /// <param name="go"></param>
    private void OnClickRefresh(GameObject go)
    {
        RefreshEnemyInfo();
    }

    /// <summary>
    /// 规则说明
    /// </summary>
    /// <param name="go"></param>
    private void OnClickRuleDes(GameObject go)
    {
        CUIManager.Inst.CreateUI(CUIManager.EM_UIList.EM_UIList_PVPRuleDes);
    }
    /// <summary>
    /// 排行榜
    /// </summary>
    /// <param name="go"></param>
    private void OnClickRankList(GameObject go)
    {
        CUIManager.Inst.CreateUI(CUIManager.EM_UIList.EM_UIList_PVPRankList);
    }

    private void OnClickRecord(GameObject go)
    {
        CUIManager.Inst.CreateUI(CUIManager.EM_UIList.EM_UIList_PVPRecord);
    }

    #endregion

    #region GameLogic
    public static void RefreshEnemyByBattle()
    {
        // Looks up the CUIPVPModle component registered under EM_UIList_PVPModle and refreshes it;
        // if none is found, nothing happens.
        CUIPVPModle ui = CUIManager.Inst.GetUIComponent<CUIPVPModle>(CUIManager.EM_UIList.EM_UIList_PVPModle);
        if (ui != null)
        {
            ui.RefreshEnemyInfo();
        }
    }
    #endregion
}
