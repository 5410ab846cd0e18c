using UnityEngine;

/// <summary>
/// One stage on a chapter page. A stage is locked while its id is above the role's stage
/// progress. A click selects it on the screen that holds the page (CUIPVEReady or the main menu's
/// stage board).
/// </summary>
public class CUIStageItem : MonoBehaviour
{
    public bool bLock;
    public UILabel m_uiLabelStage;
    public UISprite m_uiSpriteIcon;
    public GameObject m_objLock;

    protected CTBLInfo.ST_Stage m_stStage;

    void Start()
    {
        UIEventListener.Get(gameObject).onClick = OnClickItem;
    }

    public void SetStageInfo(CTBLInfo.ST_Stage stage)
    {
        m_stStage = stage;
        m_uiLabelStage.text = stage.nChapter + "-" + stage.nStage;
        RefreshLock();
    }

    public CTBLInfo.ST_Stage GetStageInfo()
    {
        return m_stStage;
    }

    public void RefreshLock()
    {
        bLock = m_stStage.nID > CPlayerInfo.Instance.StageProgress;
        NGUITools.SetActive(m_objLock, bLock);
        m_uiSpriteIcon.spriteName = bLock ? m_stStage.strLockIconName : m_stStage.strIconName;
    }

    void OnClickItem(GameObject go)
    {
        for (Transform tran = transform.parent; tran != null; tran = tran.parent)
        {
            CUIPVEReady pReady = tran.GetComponent<CUIPVEReady>();
            if (pReady != null)
            {
                pReady.SetStageSelect(this);
                return;
            }
            CUIGameMainMenu_StageBoard pBoard = tran.GetComponent<CUIGameMainMenu_StageBoard>();
            if (pBoard != null)
            {
                pBoard.SetStageSelect(this);
                return;
            }
        }
    }
}
