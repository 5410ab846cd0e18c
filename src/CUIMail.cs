/*
 * Mail window with three tabs. LoadComplete calls Refresh, which fetches the "mail_list" reply and
 * keeps it in mailList. It then draws the selected tab and sets unread markers. Tab clicks redraw
 * from the stored list without a request. New CUIMailItem rows are given Refresh as their receive
 * callback, so claiming a mail reloads the list. Update keeps the SP count label current every
 * frame.
 */
using UnityEngine;
using System;


public class CUIMail : CUIBase
{
    public enum EM_Tab
    {
        EM_Tab1 = 1,
        EM_Tab2,
        EM_Tab3
    }


    [HideInInspector]
    public EM_Tab m_emCurTab =EM_Tab.EM_Tab1;

    public UIButton m_uiCloseBtn;
    public CUIMainBoard_BaseInfo m_uiBaseInfo;

    public UIToggle m_uiToggleTab1;
    public UIToggle m_uiToggleTab2;
    public UIToggle m_uiToggleTab3;
    public GameObject[] m_uiBorders;

    public UIDraggablePanel m_uiDragPanel;
    public UIGrid m_uiGrid;
    public CUIMailItem m_uiTabItem;

    public UILabel m_uiLabelSPCount;
    public UIImageButton m_uiButtonAllReceive;

    private JSONNode mailList;
    private string m_strSPCount;

	// Use this for initialization
	void Start ()
    {
        m_uiBaseInfo.InitBaseInfo();
        // Kept as a template. Update replaces its "%d" with the current receive count each frame.
        m_strSPCount = CStringMgr.GetSString(CStringMgr.CONTENT.UI_CurReceiveSP);

        UIEventListener.Get(m_uiCloseBtn.gameObject).onClick += OnCloseBtn;

        UIEventListener.Get(m_uiToggleTab1.gameObject).onClick += OnTabChange;
        UIEventListener.Get(m_uiToggleTab2.gameObject).onClick += OnTabChange;
        UIEventListener.Get(m_uiToggleTab3.gameObject).onClick += OnTabChange;
    }

    /// <summary>
    /// 点击关闭按钮
    /// </summary>
    private void OnCloseBtn(GameObject go)
    {
        CUIManager.Inst.SetUIVisible(CUIManager.EM_UIList.EM_UIList_Mail, false);
        CUIManager.Inst.SetUIVisible(CUIManager.EM_UIList.EM_UIList_MainBoard, true);
    }
    /// <summary>
    /// 加载完成
    /// </summary>
    /// <param name="obj"></param>
    public override void LoadComplete(object obj)
    {
        Refresh(true);
    }

    public void Refresh(bool bReset = false)
    {
        Server.Instance.SendToPlayer("mail_list", null, (json) =>
        {
            mailList = json["mailList"];

            if (bReset)
            {
                // Only a reset selects tab 1. A refresh after claiming a mail keeps the current
                // tab.
                m_uiToggleTab1.value = true;
            }

            OnTabChange(null);


            // Uses i = 0 and 2, so it checks mail lists "1" and "3" and sets m_uiBorders[0] and
            // [2]. A marker shows when any mail in that list has a state other than 1.
            for (int i = 0; i < 3; i += 2)
            {
                JSONArray jsArray = mailList[(i + 1).ToString()].AsArray;
                bool bShow = false;
                for (int j = 0; j < jsArray.Count; ++j)
                {
                    JSONNode js = jsArray[j];
                    if (js["state"].AsInt != 1)
                    {
                        m_uiBorders[i].gameObject.SetActive(true);
                        bShow = true;
                        break;
                    }
                }

                if(!bShow)
                {
                    m_uiBorders[i].gameObject.SetActive(false);
                }
            }
        });
    }

    private void OnTabChange(GameObject obj)
    {
        // Nothing to show before the first mail list arrives; its reply draws the tab.
        if (mailList == null)
        {
            return;
        }
        // Each tab whose toggle is on redraws the shared grid in turn, so if several were on, the
        // last one would be the one shown.
        if(m_uiToggleTab1.value)
        {
            ShowItems(mailList[1.ToString()].AsArray, EM_Tab.EM_Tab1);
        }
        if (m_uiToggleTab2.value)
        {
            ShowItems(mailList[2.ToString()].AsArray, EM_Tab.EM_Tab2);
        }
        if (m_uiToggleTab3.value)
        {
            ShowItems(mailList[3.ToString()].AsArray, EM_Tab.EM_Tab3);
        }

        // The SP count label is shown only on tab 1.
        NGUITools.SetActive(m_uiLabelSPCount.gameObject, m_uiToggleTab1.value);
    }

    private void ShowItems(JSONArray jsonList, EM_Tab tab)
    {
        m_emCurTab = tab;

        int i = 0;
        for (; i < jsonList.Count; ++i)
        {
            CUIMailItem temp;
            // Existing grid rows are reused by index and new ones are instantiated only past the
            // current count. For example, 5 mails over 3 rows reuse 3 and add 2.
            if(i < m_uiGrid.GetItemCount())
            {
                temp = m_uiGrid.GetItemByIdx(i).ele.GetComponent<CUIMailItem>();
            }
            else
            {
                temp = Instantiate(m_uiTabItem) as CUIMailItem;
            }
            temp.SetData(tab, jsonList[i], i);
            if (i >= m_uiGrid.GetItemCount())
            {
                // Only newly added rows get the callback. Reused rows already got it when they
                // were added.
                temp.m_dlgReceive = Refresh;
                m_uiGrid.AddItem(i,temp.gameObject);
            }
        }

        while (i < m_uiGrid.GetItemCount())
        {
            // Removing at the same index repeats because the grid shifts down. Leftover rows from
            // a longer earlier list go away.
            m_uiGrid.RemoveByIdx(i, true);
        }

        m_uiGrid.repositionNow = true;

        CUIManager.Inst.RefreshUIDepth(this);
    }


    // Update is called once per frame
    void Update ()
    {
        m_uiLabelSPCount.text = m_strSPCount.Replace("%d", CPlayerInfo.Instance.m_pBaseInfo.nRecSpCount.ToString());
    }
}
