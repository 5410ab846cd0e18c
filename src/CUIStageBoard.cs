using UnityEngine;

/// <summary>
/// One chapter page of the stage picker: a CUIStageItem per stage of the chapter, grid id = stage
/// number in the chapter.
/// </summary>
public class CUIStageBoard : MonoBehaviour
{
    public UIGrid m_uiGridItems;
    public CUICommonRoot m_uiItemRoot;

    public void InitChapterInfo(int nChapter)
    {
        m_uiGridItems.CleanUp();

        foreach (CTBLInfo.ST_Stage stage in CTBLInfo.Inst.GetChapterStage(nChapter))
        {
            GameObject obj = Instantiate(m_uiItemRoot.objTarget) as GameObject;
            NGUITools.SetActive(obj, true);
            obj.GetComponent<CUIStageItem>().SetStageInfo(stage);
            m_uiGridItems.AddItem(stage.nStage, obj);
        }
        m_uiGridItems.Reposition();
    }

    public void RefreshSlotLock()
    {
        for (int i = 0; i < m_uiGridItems.GetItemCount(); ++i)
        {
            m_uiGridItems.GetItemByIdx(i).ele.GetComponent<CUIStageItem>().RefreshLock();
        }
    }
}
