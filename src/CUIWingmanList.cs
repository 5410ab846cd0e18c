using UnityEngine; 

public class CUIWingmanList : CUIBase {

    public UIButton m_uiBtnClose;
    public CUIMainBoard_BaseInfo m_pBaseInfo;
    public UIButton m_uiBtnTogglePos;
    public UILabel m_uiLabelName;
    public UIGrid m_uiGrid;
    public CUIWingmanListItem m_pItem;
    public UIButton m_uiBtnPageLeft;
    public UIButton m_uiBtnPageRight;
    public UILabel m_uiLabelPageNum;
    public UIButton m_uiBtnEquip;
    public UIButton m_uiBtnSell;

    private int m_nMaxNum = 10;
    private int m_nPos = 1;
    private CUIWingmanListItem m_pCurItem = null;

	// Use this for initialization
	void Start () {
        // Close only hides the list; the created items remain. It hides the screen under the type it
        // was opened as (EM_UIList_Wingman), which has no class of its own.
        UIEventListener.Get(m_uiBtnClose.gameObject).onClick += (GameObject go) => {
            CUIManager.Inst.SetUIVisible(m_emType, false);
        };

        // Creates m_nMaxNum (10) copies of the item prefab, adds them to the grid in order, then
        // asks the grid to reposition.
        for (int i = 0; i < m_nMaxNum; ++i)
        {
            CUIWingmanListItem item = Instantiate(m_pItem) as CUIWingmanListItem;
            m_uiGrid.AddItem(i, item.gameObject);
        }
        m_uiGrid.repositionNow = true;
        m_pBaseInfo.InitBaseInfo();
    }

	// Update is called once per frame
	void Update () {
	
	}
}
