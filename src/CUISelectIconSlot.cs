/*
 * Holds one selectable player icon. SetIconState stores the icon id and whether it may be chosen.
 * A click sends "role_init" with the current name and the icon's sprite name. On success the local
 * icon is updated, the selection panel is hidden and the main menu board is refreshed if it
 * exists. Otherwise an error box is shown.
 */
using UnityEngine;

public class CUISelectIconSlot : MonoBehaviour {

    /// <summary>
    /// These stay false and 0 until SetIconState is called, so a slot that was never set ignores
    /// clicks.
    /// </summary>
    bool m_bActive;
    int m_nID;

    // Use this for initialization
    void Start()
    {
        UIEventListener.Get(gameObject).onClick = OnClickSlot;
    }

    // Update is called once per frame
    void Update() 
    {
    }

    public void SetIconState(int nID, bool bActive)
    {
        m_nID = nID;
        m_bActive = bActive;
    }

    void OnClickSlot(GameObject go)
    {
        if (m_bActive && m_nID >= 0)
        {
            CTBLInfo.ST_PlayerIcon stIconInfo = CTBLInfo.Inst.GetPlayerIcon(m_nID);
            if (stIconInfo != null)
            {            
                Server.Instance.SendToPlayer("role_init", new object[] { CPlayerInfo.Instance.Name, stIconInfo.szIcon },
                    (JSONNode json) =>
                    {
                        int ret = json["isSuccess"].AsInt;
                        if (ret == 1)
                        {
                            CPlayerInfo.Instance.Name = CPlayerInfo.Instance.Name;
                            // The icon changes locally only after the server reports success.
                            CPlayerInfo.Instance.Icon = stIconInfo.szIcon;

                            CUIManager.Inst.SetUIVisible(CUIManager.EM_UIList.EM_UIList_SelectIcon, false);
                            CUIGameMainMenu uiMenu = CUIManager.Inst.GetUIComponent<CUIGameMainMenu>(CUIManager.EM_UIList.EM_UIList_GameMainMenu);
                            if(uiMenu != null)
                            {
                                uiMenu.m_pMainBoard.RefreshBaseInfo();
                            }
                        }
                        else
                        {
                            CUIMsgBox.Show(CStringMgr.GetSString(CStringMgr.CONTENT.UI_SetIconErr));
                        }
                    }
                );
            }
            else
            {
                // If the table has no icon with this id, an error is logged and no request is
                // sent.
                Debug.LogError("Error Icon");
            }
        }
    }
}
