using UnityEngine;
using System.Collections.Generic;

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
        while (m_uiGridItems.GetItemCount() > 0)
        {
            m_uiGridItems.RemoveByIdx(0, true);
        }

        List<CTBLInfo.ST_Stage> listStages = CTBLInfo.Inst.GetChapterStage(nChapter);
        if (listStages != null)
        {
            foreach (CTBLInfo.ST_Stage stage in listStages)
            {
                GameObject obj = Instantiate(m_uiItemRoot.objTarget) as GameObject;
                NGUITools.SetActive(obj, true);
                obj.GetComponent<CUIStageItem>().SetStageInfo(stage);
                m_uiGridItems.AddItem(stage.nStage, obj);
            }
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
