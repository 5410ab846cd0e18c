/*
 * Drives the PVP ladder screen. It asks the server for a random set of opponents, fills a fixed
 * array of slot widgets with them, and shows the player's rank and fight count. Opponents are
 * fetched on the first LoadComplete, on the refresh button, and through the static
 * RefreshEnemyByBattle. Each visibility change refreshes the header and tank boards, while Update
 * rebuilds the fight-count label every frame from CPlayerInfo.TopFightCount, which each fetch
 * overwrites.
 */
using System;
using UnityEngine;

public class CUIPVPModle : CUIBase
{
    #region UIField

    public UIButton m_uiButtonBack;
    public CUICommonTankInfo m_pTankInfo;
    public CUIMainBoard_BaseInfo m_pBaseInfo;

    public UISprite m_uiSpriteAssistantIcon;
    public GameObject m_objAssistantSlot;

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
    /// <summary>
    /// Guards the one-time registration and first fetch in LoadComplete.
    /// </summary>
    protected bool bInited = false;
    #endregion
    // Use this for initialization
    void Start()
    {
        UIEventListener.Get(m_uiButtonBack.gameObject).onClick = OnClickReturn;
        UIEventListener.Get(m_objAssistantSlot).onClick = OnClickWingman;
        UIEventListener.Get(m_uiButtonRefresh.gameObject).onClick = OnClickRefresh;
        UIEventListener.Get(m_uiButtonRuleDes.gameObject).onClick = OnClickRuleDes;
        UIEventListener.Get(m_uiButtonRankList.gameObject).onClick = OnClickRankList;
        UIEventListener.Get(m_uiButtonRecord.gameObject).onClick = OnClickRecord;
    }

    void Update()
    {
        // Rebuilt every frame, so any change to TopFightCount shows at once; with a count of 3 and
        // a maximum of 5 the label ends in "3/5".
        m_uiLabelPKCount.text = CStringMgr.GetSString(CStringMgr.CONTENT.UI_CurChallengeNum) + CPlayerInfo.Instance.TopFightCount + "/" + Constants.MAXSPVPCOUNT;
    }

    /// <summary>
    /// 刷新敌人列表
    /// </summary>
    public void RefreshEnemyInfo()
    {
        // All slots are hidden before the request, so the previous opponents vanish while the
        // reply is pending.
        for (int i = 0; i < m_pPVPSlot.Length; i++)
        {
            m_pPVPSlot[i].gameObject.SetActive(false);
        }
        Server.Instance.SendToPlayer("top_random", null,
            (JSONNode json) =>
            {
                JSONArray enemies = json["fronts"].AsArray;
                int nAvailable = 0;
                // Fills min(opponents, slots) slots in order. With 5 slots and 3 opponents, slots
                // 0 to 2 are set, nAvailable ends at 3 and the next loop hides slots 3 and 4.
                // Opponents beyond the slot count are ignored.
                for (nAvailable = 0; nAvailable < Mathf.Min(enemies.Count, m_pPVPSlot.Length); nAvailable++)
                {
                    m_pPVPSlot[nAvailable].gameObject.SetActive(true);
                    m_pPVPSlot[nAvailable].SetData(enemies[nAvailable]);
                }
                // The no-enemy label appears only when the reply held no opponents.
                m_uiLabelNoEnemy.gameObject.SetActive(nAvailable == 0);
                for (; nAvailable < m_pPVPSlot.Length; nAvailable++)
                {
                    m_pPVPSlot[nAvailable].gameObject.SetActive(false);
                }

                // The reply's count and topNum overwrite CPlayerInfo's values, which Update and
                // the rank label then read.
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
            // Both boards are refreshed on every show, not only the first.
            m_pTankInfo.InitTankBoard();
        }
    }

    public override void LoadComplete(object obj)
    {
        if (!bInited)
        {
            // Registration and the opponent fetch happen only on the first LoadComplete; later
            // calls do nothing.
            CPlayerInfo.Instance.RegisterBaseInfoDlg(m_pBaseInfo.InitBaseInfo);
            m_pTankInfo.RegisterDlg();
            RefreshEnemyInfo();
            bInited = true;
        }
    }
    #endregion

    #region event

    private void OnClickReturn(GameObject go)
    {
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
        // If the screen has not been created, the lookup yields null and nothing happens, so
        // callers need not check first.
        CUIPVPModle ui = CUIManager.Inst.GetUIComponent<CUIPVPModle>(CUIManager.EM_UIList.EM_UIList_PVPModle);
        if (ui != null)
        {
            ui.RefreshEnemyInfo();
        }
    }
    #endregion
}
