using UnityEngine;

/// <summary>
/// Help overlay; a tap anywhere on the board hides it through the UI manager.
/// </summary>
public class CUIHelpUI : CUIBase {
	public GameObject				m_objBoard;
	// Use this for initialization
	void Start () {
		UIEventListener.Get(m_objBoard).onClick = OnClickBoard;
	}
	
	// Update is called once per frame
	void Update () {
	
	}

	void OnClickBoard(GameObject go)
	{
		CUIManager.Inst.SetUIVisible(CUIManager.EM_UIList.EM_UIList_Help, false);
	}
}
