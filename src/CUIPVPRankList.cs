/*
 * Ranking list panel. Each time it is shown it hides the main menu's 3D tank, resets the scroll
 * position and fetches top_list, building one row per entry from a template. Hiding it brings the
 * 3D tank back.
 */
using UnityEngine;

public class CUIPVPRankList : CUIBase 
{
    public CUICommonRoot m_objRoot;
    public UIButton m_uiButtonExit;
    public UIGrid m_uiGridRankList;
    public UIDraggablePanel m_uiPanelRankList;

	// Use this for initialization
	void Start () 
    {
        UIEventListener.Get(m_uiButtonExit.gameObject).onClick = OnClickExit;
	}
	
	// Update is called once per frame
	void Update () 
    {
	    
	}

    public override void OnVisibleChange(bool visible)
    {
        if (visible)
        {
            m_uiPanelRankList.ResetPosition();
            CUIGameMainMenu.Show3DTank(false);
            RefreshRankList();
        }
        else
        {
            CUIGameMainMenu.Show3DTank(true);
        }
    }

    void RefreshRankList()
    {
        Server.Instance.SendToPlayer("top_list", null, delegate(JSONNode json)
        {
            // Old rows are cleared in the reply rather than before sending, so the previous list
            // stays until new data arrives.
            m_uiGridRankList.CleanUp();
            JSONArray arrTops = json["tops"].AsArray;
            for (int i = 0; i < arrTops.Count; ++i)
            {
                GameObject obj = GameObject.Instantiate(m_objRoot.objTarget) as GameObject;

                CUIPVPRankListSlot pSlot = obj.GetComponent<CUIPVPRankListSlot>();
                pSlot.SetData(arrTops[i]);
                // Each row goes in with its server rank, topNum, as the first AddItem argument.
                // Afterwards the grid repositions and the UI depth is refreshed for the new
                // widgets.
                m_uiGridRankList.AddItem(arrTops[i]["topNum"].AsInt, obj);
            }

            m_uiGridRankList.repositionNow = true;
            CUIManager.Inst.RefreshUIDepth(this);
        });
    }

    void OnClickExit(GameObject go)
    {
        CUIManager.Inst.SetUIVisible(CUIManager.EM_UIList.EM_UIList_PVPRankList, false);
    }
}
