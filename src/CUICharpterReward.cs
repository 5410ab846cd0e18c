/*
 * Shows the rewards of one chapter. Refresh only records the requested chapter. The list is built
 * in OnVisibleChange, when the panel becomes visible and the chapter differs from the one last
 * built. Grid rows are reused through CUICharpterRewardSlot and surplus rows are hidden, so
 * Refresh must come before the panel is shown.
 */
using UnityEngine;
public class CUICharpterRewardSlot : MonoBehaviour
    {
        public UISprite m_imgIcon;
        public UILabel m_txtItemDes;
        public UILabel m_ItemNum;
        public UILabel m_StarNum;
        public void Refresh(CTBLInfo.Reward reward)
        {
            m_ItemNum.text = reward.nNum.ToString();
            m_StarNum.text = reward.nProgress.ToString();
            m_txtItemDes.text = reward.strItemDes;
            CTBLInfo.ST_CommonIcon commonIcon = CTBLInfo.Inst.GetCommonIcon(reward.nComIcon);
            // Without a matching common icon the sprite is left as it was, which for a reused row
            // is the previous reward's icon.
            if (commonIcon != null)
            {
                CUIManager.Inst.SetSprite(ref m_imgIcon, commonIcon.szAltas, commonIcon.szIcon);
            }
        }
    }
public class CUICharpterRewrad : CUIBase 
{
    public UIButton m_btnClose;
    public GameObject SoltItem;
    public UIDraggablePanel panel;
    public UIGrid grid;
    /// <summary>
    /// tarChapter is the requested chapter and nCharpter the one on screen. Both start at -1, so
    /// showing the panel before any Refresh builds nothing.
    /// </summary>
    int tarChapter = -1;
    int nCharpter = -1;
    // Use this for initialization
    void Start()
    {
        UIEventListener.Get(m_btnClose.gameObject).onClick = OnClose;
    }
    private void OnClose(GameObject go)
    {
        CUIManager.Inst.SetUIVisible(CUIManager.EM_UIList.EM_UIList_CharRewrad, false);
    }
    public override void OnVisibleChange(bool visible)
    {
       if (visible && nCharpter != tarChapter)
       {
           CTBLInfo.ST_Chapter chapter = CTBLInfo.Inst.GetChapter(tarChapter);
           int i = 0;
           for (; i < chapter.aryReward.Length; i++)
           {
               UIGrid.ST_GridItem item = grid.GetItemByIdx(i);
               if (item == null)
               {
                   GameObject obj = Instantiate(SoltItem) as GameObject;
                   obj.SetActive(true);
                   obj.GetComponent<CUICharpterRewardSlot>().Refresh(chapter.aryReward[i]);
                   grid.AddItem(i, obj);
               }
               else
               {
                  item.ele.SetActive(true);
                  item.ele.GetComponent<CUICharpterRewardSlot>().Refresh(chapter.aryReward[i]);
               }
           }
           // Rows past the reward count stay in the grid but are hidden. Going from five rewards
           // to three reuses rows 0 to 2 and hides rows 3 and 4.
           for (; i < grid.GetItemCount(); i++)
           {
               grid.GetItemByIdx(i).ele.SetActive(false);
           }
          
           grid.Reposition();
           panel.ResetPosition();
           nCharpter = tarChapter;
       }
    }
    public void Refresh(int charpter)
    {
        tarChapter = charpter;
    }
}
