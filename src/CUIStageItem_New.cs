using UnityEngine;

/// <summary>
/// One stage on the campaign map (CUIPVEReady_New): chapter-stage label, lock and the three goal
/// stars. A click on an open stage makes it the battle stage and opens the stage detail screen.
/// </summary>
public class CUIStageItem_New : MonoBehaviour
{
    public UILabel m_uiLabelStage;
    public UISprite m_uiSpriteIcon;
    public GameObject m_objLock;
    public GameObject[] m_objStars;

    protected CTBLInfo.ST_Stage m_stStage;
    protected bool m_bLock;

    void Start()
    {
        UIEventListener.Get(gameObject).onClick = OnClickItem;
    }

    public void SetStageInfo(int nStageID)
    {
        m_stStage = CTBLInfo.Inst.GetStageByID(nStageID);
        name = "Stage" + nStageID;      // one node per stage, found by its stage
        m_uiLabelStage.text = m_stStage.nChapter + "-" + m_stStage.nStage;
        RefreshLock();
    }

    /// <summary>
    /// One flag per star; 1 means that goal was reached.
    /// </summary>
    public void SetTarget(int[] aryTarget)
    {
        for (int i = 0; i < m_objStars.Length; ++i)
        {
            NGUITools.SetActive(m_objStars[i], aryTarget[i] == 1);
        }
    }

    public void RefreshLock()
    {
        m_bLock = m_stStage.nID > CPlayerInfo.Instance.StageProgress;
        NGUITools.SetActive(m_objLock, m_bLock);
        m_uiSpriteIcon.spriteName = m_bLock ? m_stStage.strLockIconName : m_stStage.strIconName;
    }

    public void OnClickItem(GameObject go)
    {
        if (m_bLock)
        {
            CUIMsgBox.Show(CStringMgr.GetSString(CStringMgr.CONTENT.UI_NotPassPreStage), true);
            return;
        }
        BattleScene.ReadyStageID = m_stStage.nID;
        BattleScene.m_emBattleType = BattleScene.EM_BattleType.EM_BattleType_PVE;
        BattleScene.nBuyLifeCount = 3;
        CUIManager.Inst.CreateUI(CUIManager.EM_UIList.EM_UIList_PVEReadyStart, true);
    }
}
