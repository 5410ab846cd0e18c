/*
 * Shows one entry of the friend panel. SetData shows the button group that matches the tab and
 * fills the avatar, name and tank from the JSON entry. It also stores the friend id and the row
 * index. Each button sends a friend request to the server with the stored id. Replies call back
 * the panel through m_dlgRefresh, which reloads the lists, or m_dlgDelete, which drops this row;
 * the panel assigns both when it creates the row.
 */
using UnityEngine;

public class CUIFriendItem : MonoBehaviour {
    public delegate void DeleteCallback(CUIFriendItem item);
    public DeleteCallback m_dlgDelete;

	public delegate void RefreshCallback(bool bReset = false);
	public RefreshCallback m_dlgRefresh;

	[HideInInspector]
	public int m_nIdx;

	string m_strFriendID;

	public UISprite m_uiRoleIcon;
	public UILabel m_uiLabelName;
	public UISprite m_uiTankIcon;
	public UILabel m_uiLabelTankName;
	public UIButton m_uiButtonSendSP;
	public UIButton m_uiButtonDelete;
	public UIButton m_uiButtonRequest;
	public UIButton m_uiButtonAccept;
	public GameObject m_uiGroup1;
	public GameObject m_uiGroup2;
	public GameObject m_uiGroup3;

	public void SetData(CUIFriend.EM_Tab emTab, JSONNode json, int idx) {
		NGUITools.SetActive (m_uiGroup1, emTab == CUIFriend.EM_Tab.EM_Tab1);
		NGUITools.SetActive (m_uiGroup2, emTab == CUIFriend.EM_Tab.EM_Tab2);
		NGUITools.SetActive (m_uiGroup3, emTab == CUIFriend.EM_Tab.EM_Tab3);

        // The tank is always looked up at level 1, and only its icon and name are used.
        CTBLInfo.ST_Tank tank = CTBLInfo.Inst.GetTank(json["tankID"].AsInt, 1);
		m_strFriendID = json ["friendID"].Value;
		m_uiRoleIcon.spriteName = json ["avatar"];
		m_uiLabelName.text = json ["name"];

        m_uiTankIcon.spriteName = tank.strIcon;
        m_uiLabelTankName.text = tank.strName;

		// The send button shows only when canSendSP is 1.
		NGUITools.SetActive (m_uiButtonSendSP.gameObject, json ["canSendSP"].AsInt == 1);

		m_nIdx = idx;
	}

	// Use this for initialization
	void Start () {
		UIEventListener.Get(m_uiButtonSendSP.gameObject).onClick += OnSendSP;
		UIEventListener.Get(m_uiButtonDelete.gameObject).onClick += OnDelete;
		UIEventListener.Get(m_uiButtonRequest.gameObject).onClick += OnRequest;
		UIEventListener.Get(m_uiButtonAccept.gameObject).onClick += OnAccept;
	}

	void OnAccept(GameObject go)
	{
		Server.Instance.SendToPlayer ("friend_accept", new object[] {
			m_strFriendID
		}, delegate(JSONNode json) {
			if (json["code"].AsInt == 1) {
				if (m_dlgRefresh != null) {
					// The reload passes false, so the panel stays on its current tab.
					m_dlgRefresh(false);
				}
			}
		});
	}

	void OnRequest(GameObject go)
	{
		Server.Instance.SendToPlayer("friend_sendRequest", new object[] {
			m_strFriendID
		}, delegate(JSONNode json) {
            // The reply code is not read here, so the row is removed after any reply.
            if (m_dlgDelete != null) {
                m_dlgDelete(this);
            }
		});
	}

	void OnDelete(GameObject go)
	{
        CUIMsgBox.Show(CStringMgr.GetSString(CStringMgr.CONTENT.UI_DeleteFriend), true, delegate(bool isOk) {
            if (isOk) {
                Server.Instance.SendToPlayer("friend_delete", new object[] {
                    m_strFriendID
                }, delegate(JSONNode json) {
                    // The row is dropped only when the server confirms the deletion.
                    if (json["code"].AsInt == 1 && m_dlgDelete != null) {
                        m_dlgDelete(this);
                    }
                });
            }
        });
	}
	
	void OnSendSP(GameObject obj)
	{
		Server.Instance.SendToPlayer ("friend_sendSP", new object[] {
			m_strFriendID,
		}, delegate(JSONNode json) {
			if (json["code"].AsInt == 1) {
				// On success this shows a message, reloads the lists, then stores the new friend
				// point total and calls the base-info delegate.
				CUIMsgBox.Show(CStringMgr.GetSString(CStringMgr.CONTENT.UI_GivingSuc), 0, string.Empty, string.Empty, null);
                if (m_dlgRefresh != null)
                {
                    m_dlgRefresh(false);
                }
				CPlayerInfo.Instance.m_pBaseInfo.nFriendPoint = json["friendPoint"].AsInt;
				CPlayerInfo.Instance.m_dlgBaseInfo();
			}
		});
	}

	void Update () {
	
	}
}
