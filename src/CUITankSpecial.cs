/*
 * Shows a special picture from the common-icon table. The icon ID arrives as the load data, and a
 * backdrop click hides the screen.
 */
using UnityEngine; 

public class CUITankSpecial : CUIBase {

    public UITexture m_uiTexture;
    public UILabel m_uiLabelTag;
    public GameObject m_objBox;

	// Use this for initialization
	void Start () {
        UIEventListener.Get(m_objBox).onClick = OnClickBox;
	}

    public void SetInfo(int nID)
    {
        CTBLInfo.ST_CommonIcon info = CTBLInfo.Inst.GetCommonIcon(nID);
        if(info == null)
        {
            return;
        }
        // A missing row, a row whose texture path is the text "null", or a missing texture leaves
        // the current picture unchanged.
        if(info.szTexture.Equals("null"))
        {
            return;
        }
        Texture texture = Resources.Load(info.szTexture) as Texture;
        if(texture == null)
        {
            return;
        }
        m_uiTexture.mainTexture = texture;
    }

    public void SetTag(string tag)
    {
        m_uiLabelTag.text = tag;
    }

    public override void LoadComplete(object obj)
    {
        // The load data must be a boxed int; any other type throws on this cast.
        int nID = (int)obj;
        SetInfo(nID);
    }

    protected void OnClickBox(GameObject go)
    {
        CUIManager.Inst.SetUIVisible(CUIManager.EM_UIList.EM_UIList_TankSpecial, false);
    }
}
