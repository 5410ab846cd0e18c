/*
 * Notice board that requests "notice_get" on first load and on each later show. It builds one
 * CUIBillboardItem per notice in m_uiGrid and shows the first notice's title and text. Clicking an
 * item calls RefreshText with that item's index. RefreshText marks the item and rebuilds the
 * single text label from the stored list p_currData.
 */
using UnityEngine;

public class CUIBillboard : CUIBase
{
    public CUIMainBoard_BaseInfo m_uiBaseInfo;
    public UILabel m_uiLabelTitle;

    public CUICommonRoot pBillBoardItemRoot;
    public CUICommonRoot pBillBoardLabelRoot;

    public UIButton m_uiBtnClose;
    public UIGrid m_uiGrid;
    public UIGrid m_uiGridText;
    public UIDraggablePanel m_uiPanelText;

    protected bool bInited = false;

    #region UNITY
    // Use this for initialization
    void Start()
    {
        UIEventListener.Get(m_uiBtnClose.gameObject).onClick = OnClose;
    }

    // Update is called once per frame
    void Update()
    {

    }
    #endregion

    #region MAIN_BOARD

    public override void LoadComplete(object obj)
    {
        // The bInited flag makes the base-info registration and the first Refresh happen once.
        // OnVisibleChange skips Refresh until this has run.
        if (!bInited)
        {
            CPlayerInfo.Instance.RegisterBaseInfoDlg(m_uiBaseInfo.InitBaseInfo, true);
            Refresh();
            bInited = true;
        }
    }

    public override void OnVisibleChange(bool visible)
    {
        if (visible)
        {
            m_uiBaseInfo.InitBaseInfo();
            if (bInited)
            {
                Refresh();
            }
        }
        else
        {

        }
    }
    /// <summary>
    /// Holds the "list" array of the last reply. RefreshText indexes into it by the id an item
    /// reports.
    /// </summary>
    private JSONNode p_currData;

    private void Refresh()
    {
        //RPC
        Server.Instance.SendToPlayer("notice_get", null, (JSONNode json) =>
        {
            json = json["list"];
            p_currData = json;
            // The grid is emptied and rebuilt on every reply, so indexes 0 to Count-1 match
            // positions in p_currData.
            m_uiGrid.CleanUp();
            for (int i = 0; i < json.Count; i++)
            {
                GameObject obj = GameObject.Instantiate(pBillBoardItemRoot.objTarget) as GameObject;
                CUIBillboardItem cui = obj.GetComponent<CUIBillboardItem>();
                NGUITools.SetActiveSelf(cui.gameObject, true);
                cui.SetData(json[i], i);
                cui.m_dlgClick = RefreshText;
                m_uiGrid.AddItem(i, cui.gameObject);
            }
            m_uiGrid.Reposition();

            // Selects the first notice after each reload.
            RefreshText(0);
            CUIManager.Inst.RefreshUIDepth(this);
        });
    }

    private void RefreshText(int id)
    {
        for (int i = 0; i < m_uiGrid.GetItemCount(); i++)
        {
            // Only the square of the item whose index equals id is shown. For example, id 2 in a
            // list of four shows the third square and hides the rest.
            NGUITools.SetActive(m_uiGrid.GetItemByIdx(i).ele.GetComponent<CUIBillboardItem>().m_uiSpriteSquare.gameObject, i == id);
        }
        m_uiGridText.CleanUp();
        //添加文字
        GameObject obj = GameObject.Instantiate(pBillBoardLabelRoot.objTarget) as GameObject;
        NGUITools.SetActive(obj, true);
        // In the stored text, each backslash followed by the letter n is replaced with a real
        // newline character, so one string can show several lines.
        obj.GetComponentInChildren<UILabel>().text = p_currData[id]["text"].Value.Replace("\\n", "\n");
        m_uiGridText.AddItem(0, obj);
        m_uiGridText.Reposition();
        m_uiPanelText.ResetPosition();
        m_uiLabelTitle.text = p_currData[id]["title"].Value;
        CUIManager.Inst.RefreshUIDepth(this);
    }

    #endregion

    #region CallBack

    // 关闭
    private void OnClose(GameObject go)
    {
        CUIManager.Inst.SetUIVisible(CUIManager.EM_UIList.EM_UIList_Billboard, false);
    }

    #endregion
}
