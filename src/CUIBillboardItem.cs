/*
 * List row for one notice. SetData fills its labels and sprites from a notice entry and remembers
 * its index, and a click passes that index to m_dlgClick.
 */
using UnityEngine;

public class CUIBillboardItem : MonoBehaviour 
{
    public delegate void BillboardClickCallback(int id);
    public UISprite m_uiSpriteTag;
    public UISprite m_uiSpriteType;
    public UILabel m_uiLabelSecondTitle;
    public UISprite m_uiSpriteSquare;
    public BillboardClickCallback m_dlgClick;

    private int id;

    // Use this for initialization
    void Start () 
    {
        UIEventListener.Get(gameObject).onClick = OnClickItem;
    }
	
	// Update is called once per frame
	void Update () 
    {
	
	}

    public void SetData(JSONNode json,int idx)
    {
        id = idx;
        m_uiLabelSecondTitle.text = json["secondTitle"].Value;
        // Only types 1 and 2 pick a sprite; any other type leaves the sprite from the prefab or
        // from earlier data.
        switch (json["type"].AsInt)
        {
            case 1:
                m_uiSpriteType.spriteName = "NEWboomUI200";
                break;
            case 2:
                m_uiSpriteType.spriteName = "NEWboomUI199";
                break;
        }
        // The tag is shown first, so tags 1 to 3 display it even if tag 0 hid this object before.
        // Other tag values keep it shown with its current sprite.
        NGUITools.SetActive(m_uiSpriteTag.gameObject, true);
        switch (json["tag"].AsInt)
        {
            case 0:
                NGUITools.SetActive(m_uiSpriteTag.gameObject, false);
                break;
            case 1:
                m_uiSpriteTag.spriteName = "NEWboomUI201";
                break;
            case 2:
                m_uiSpriteTag.spriteName = "NEWboomUI202";
                break;
            case 3:
                m_uiSpriteTag.spriteName = "NEWboomUI203";
                break;
        }
    }

    private void OnClickItem(GameObject go)
    {
        if (m_dlgClick != null)
        {
            m_dlgClick(id);
        }
    }
}
