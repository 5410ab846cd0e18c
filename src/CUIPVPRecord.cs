/*
 * Match history panel. Each time it is shown it hides the main menu's 3D tank, resets scrolling
 * and requests top_getHistory, rebuilding the grid with one row per record from a template.
 */
using UnityEngine;

public class CUIPVPRecord : CUIBase 
{
    public CUICommonRoot m_objRoot;
    public UIButton m_uiButtonExit;
    public UIGrid m_uiGridRecord;
    public UIDraggablePanel m_uiPanelRecord;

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
            CUIGameMainMenu.Show3DTank(false);
            m_uiPanelRecord.ResetPosition();
            RefreshRecords();
        }
        else
        {
            CUIGameMainMenu.Show3DTank(true);
        }
    }

    void OnClickExit(GameObject go)
    {
        CUIManager.Inst.SetUIVisible(CUIManager.EM_UIList.EM_UIList_PVPRecord, false);
    }

    void RefreshRecords()
    {
        Server.Instance.SendToPlayer("top_getHistory", null, delegate(JSONNode json)
        {
            m_uiGridRecord.CleanUp();
            JSONArray arrRecords = json["historys"].AsArray;
            for (int i = 0; i < arrRecords.Count; ++i)
            {
                GameObject obj = GameObject.Instantiate(m_objRoot.objTarget) as GameObject;

                CUIPVPRecordSlot pSlot = obj.GetComponent<CUIPVPRecordSlot>();
                pSlot.SetData(arrRecords[i]);
                // Unlike the rank list, the AddItem argument here is the loop index, not a rank.
                m_uiGridRecord.AddItem(i, obj);
            }

            m_uiGridRecord.repositionNow = true;
            CUIManager.Inst.RefreshUIDepth(this);
        });

        // Depth is refreshed right after sending, and again in the callback once the rows exist.
        CUIManager.Inst.RefreshUIDepth(this);
    }
}
