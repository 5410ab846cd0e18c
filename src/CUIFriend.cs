/*
 * Runs a friend panel with three tabs. The first shows friendList, the second randomList and the
 * third requestList. Refresh fetches "friend_list" and RefreshRandom fetches "friend_random", and
 * each redraws through OnTabChange. ShowItems reuses grid rows by position, creating rows from the
 * template and removing surplus ones. New rows get Refresh and DeleteItem as their callbacks, so a
 * row can reload the panel or drop itself.
 */
using UnityEngine;

public class CUIFriend : CUIBase {
	public enum EM_Tab {
		EM_Tab1,
		EM_Tab2,
		EM_Tab3,
	}
	[HideInInspector]
	public EM_Tab m_emCurTab;
	
	public CUIMainBoard_BaseInfo m_pBaseInfo;
	public UIButton m_uiCloseBtn;
	public UIToggle m_uiToggleTab1;
	public UIToggle m_uiToggleTab2;
	public UIToggle m_uiToggleTab3;
	public GameObject m_uiTab1;
	public GameObject m_uiTab2;
	public GameObject m_uiTab3;
	public UILabel m_uiFriendNum;
	public UIToggle m_uiToggleAutoAccept;
	public UIImageButton m_uiButtonRandomFind;
	public UIImageButton m_uiButtonSelect;
	public UIInput m_uiInputFriend;
	public UIGrid m_uiGrid;
	public CUIFriendItem m_uiTabItem;
	// Use this for initialization
	void Start () {
		UIEventListener.Get(m_uiCloseBtn.gameObject).onClick += OnCloseBtn;
		UIEventListener.Get(m_uiToggleTab1.gameObject).onClick += OnTabChange;
		UIEventListener.Get(m_uiToggleTab2.gameObject).onClick += OnTabChange;
		UIEventListener.Get(m_uiToggleTab3.gameObject).onClick += OnTabChange;
        UIEventListener.Get(m_uiButtonRandomFind.gameObject).onClick += OnRandomFind;
        UIEventListener.Get(m_uiButtonSelect.gameObject).onClick += OnFindFriend;
        // Fills the shared player info header once, when the panel starts.
        m_pBaseInfo.InitBaseInfo();
	}

    void OnFindFriend(GameObject go) {
    }

    void OnRandomFind(GameObject go) {
        RefreshRandom();
    }
	
	void OnCloseBtn(GameObject go)
	{
        CUIMainBoard mainBoard = CUIManager.Inst.GetUIComponent<CUIMainBoard>(CUIManager.EM_UIList.EM_UIList_MainBoard);
        mainBoard.m_pBoardList.Init(false);
		CUIManager.Inst.SetUIVisible(CUIManager.EM_UIList.EM_UIList_MainBoard, true);
		CUIManager.Inst.SetUIVisible(CUIManager.EM_UIList.EM_UIList_Friend, false);
	}
	// Update is called once per frame
	void Update () {
		if (friendList != null) {
			// Runs every frame, showing the friend count against a fixed 126.
			m_uiFriendNum.text = friendList.Count + "/" + 126;
		}
	}

	public override void LoadComplete (object obj)
	{
		// Each load switches back to the first tab.
		Refresh (true); 
	}

	public void Refresh(bool bReset = false)
	{
		Server.Instance.SendToPlayer ("friend_list", null, delegate(JSONNode obj) {
            friendList = obj["friendList"].AsArray;
            requestList = obj["requestList"].AsArray;

            if (bReset) {
                // Setting the toggle before OnTabChange makes that call draw the first tab.
                m_uiToggleTab1.value = true;
            }

            OnTabChange(null);
		});
	}

	public override void OnVisibleChange (bool visible)
	{
		if (visible) {
            // Showing this panel hides the tank bag panel.
            CUIManager.Inst.SetUIVisible(CUIManager.EM_UIList.EM_UIList_TankBag, false);
		}
	}

	public JSONArray friendList;
	public JSONArray requestList;
	public JSONArray randomList;

	void OnTabChange(GameObject obj)
	{
		// Nothing to show before the first friend list arrives; its reply draws the tab.
		if (friendList == null) {
			return;
		}
        NGUITools.SetActive(m_uiTab1, m_uiToggleTab1.value);
        NGUITools.SetActive(m_uiTab2, m_uiToggleTab2.value);
        NGUITools.SetActive(m_uiTab3, m_uiToggleTab3.value);
		if (m_uiToggleTab1.value)
		{
			ShowItems(friendList, EM_Tab.EM_Tab1);
		}
		if (m_uiToggleTab2.value) {
			// With no candidates, this asks for new ones and empties the grid. The reply redraws
			// only when the new list is not empty.
			if (randomList == null || randomList.Count <= 0) {
				RefreshRandom();
				// The index stays at 0, and the loop keeps removing the first row until
				// GetItemCount reports zero.
				for (int i = 0; i < m_uiGrid.GetItemCount(); ) {
					m_uiGrid.RemoveByIdx(i, true);
				}
				return;
			} else {
            	ShowItems(randomList, EM_Tab.EM_Tab2);
			}
		}
		if (m_uiToggleTab3.value) {
			ShowItems(requestList, EM_Tab.EM_Tab3);
		}
	}

	public void RefreshRandom() {
		Server.Instance.SendToPlayer ("friend_random", null, delegate(JSONNode obj) {
			randomList = obj["randomList"].AsArray;
            // The view moves to the second tab only when candidates come back; an empty reply
            // leaves the view as it is.
            if (randomList.Count > 0) {
                m_uiToggleTab2.value = true;
                OnTabChange(null);
            }
		});
	}

	public void DeleteItem(CUIFriendItem item) {
		// Reads the row's position before removing it. Rows are built in list order, so that
		// position is also the entry's index in the JSON list.
		int idx = m_uiGrid.GetIdxById(item.m_nIdx);
		m_uiGrid.Remove(item.m_nIdx, true);
		// On the third tab only the grid row is removed; requestList keeps the entry.
		switch(m_emCurTab) {
		case EM_Tab.EM_Tab1:
			friendList.Remove(idx);
			break;
		case EM_Tab.EM_Tab2:
			randomList.Remove(idx);
			break;
		}
        m_uiGrid.repositionNow = true;
	}

    void ShowItems(JSONArray jsonList, EM_Tab tab) {
        // DeleteItem reads m_emCurTab to choose which list to shorten.
        m_emCurTab = tab;
        int i;
		for (i = 0; i < jsonList.Count; ++i) {
            CUIFriendItem item;
            // GetItemCount does not change until AddItem, so this test and the one below match for
            // the same i.
            if (i >= m_uiGrid.GetItemCount()) {
                item = Instantiate(m_uiTabItem) as CUIFriendItem;
            }
            else {
                // A reused row takes its position as its grid id, the id SetData gives it below.
                m_uiGrid.GetItemByIdx(i).id = i;
                item = m_uiGrid.GetItemByIdx(i).ele.GetComponent<CUIFriendItem>();
            }
			item.SetData(tab, jsonList[i], i);
			// Only new rows get the callbacks and join the grid under id i; reused rows keep what
			// they already have.
			if (i >= m_uiGrid.GetItemCount()) {
				item.m_dlgRefresh = Refresh;
                item.m_dlgDelete = DeleteItem;
				m_uiGrid.AddItem(i, item.gameObject);
			}
		}
		// Removes rows past the end of the new list, always at index i, until the count reaches i.
		while(i < m_uiGrid.GetItemCount()) {
			m_uiGrid.RemoveByIdx(i, true);
		}
        m_uiGrid.repositionNow = true;
        // Rows may have just been added, so the panel's UI depth is refreshed after the grid
        // changes.
        CUIManager.Inst.RefreshUIDepth(this);
	}
}
