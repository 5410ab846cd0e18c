/*
 * Shows random PVP opponents from a "top_random" request in a fixed array of slots, and rebuilds
 * the remaining fight count label every frame. The same reply also stores the fight count and rank
 * on the player info; the header buttons only open other UI screens.
 */
using UnityEngine;

public class CUIGamePVPInfo : MonoBehaviour {
	/// <summary>
	/// Assigned at the end of Start, so Instance is null until this component's Start has run.
	/// </summary>
	static CUIGamePVPInfo		_instance;
	
	public CUIGamePVPInfoSlot[]	m_pPVPSlot;
	public UILabel				m_uiLabelPKCount;
	public UIButton				m_uiButtonRefresh;
	public UIButton				m_uiButtonWingman;
	public UIButton 			m_uiButtonRuleDes;
	public UIButton				m_uiButtonRankList;
	public UIButton				m_uiButtonRecord;
	public UILabel				m_uiLabelNoEnemy;

	public string				m_strBaseFightCount = string.Empty;

	public static CUIGamePVPInfo Instance { get { return _instance; } }

	// Use this for initialization
	void Start () {
		UIEventListener.Get(m_uiButtonRefresh.gameObject).onClick = OnClickRefresh;
		UIEventListener.Get(m_uiButtonWingman.gameObject).onClick = OnClickWingman;
		UIEventListener.Get(m_uiButtonRuleDes.gameObject).onClick = OnClickRuleDes;
		UIEventListener.Get(m_uiButtonRankList.gameObject).onClick = OnClickRankList;
		UIEventListener.Get(m_uiButtonRecord.gameObject).onClick = OnClickRecord;

		// The label's design-time text is kept as a prefix; Update rebuilds the label from it each
		// frame, as in prefix + "3/5", so text never piles up.
		m_strBaseFightCount = m_uiLabelPKCount.text;
		RefreshEnemys();


		_instance = this;
	}
	
	// Update is called once per frame
	void Update () {
		m_uiLabelPKCount.text = m_strBaseFightCount + CPlayerInfo.Instance.TopFightCount.ToString() + "/5";
	}

	void OnClickRefresh(GameObject go)
	{
		RefreshEnemys();
	}

	public void RefreshEnemys()
	{
		// Slots are hidden before the request so stale opponents don't show while the reply is
		// pending.
		for (int i = 0; i < m_pPVPSlot.Length; ++i)
		{
			m_pPVPSlot[i].gameObject.SetActive(false);
		}
		
		Server.Instance.SendToPlayer("top_random", null, delegate(SimpleJSON.JSONNode json) {
			SimpleJSON.JSONArray arrFronts = json["fronts"].AsArray;
			int i = 0;
			// Fills min(entries, slots) slots and drops any extra entries; the no-enemy label
			// shows only when none were filled, and the remaining slots are hidden.
			for (i = 0; i < Mathf.Min(arrFronts.Count, m_pPVPSlot.Length); ++i)
			{
				m_pPVPSlot[i].gameObject.SetActive(true);
				m_pPVPSlot[i].SetData(arrFronts[i]);
			}
			m_uiLabelNoEnemy.gameObject.SetActive(i == 0);
			for (; i < m_pPVPSlot.Length; ++i)
			{
				m_pPVPSlot[i].gameObject.SetActive(false);
			}
			
			CPlayerInfo.Instance.TopFightCount = json["count"].AsInt;
			CPlayerInfo.Instance.TopRank = json["topNum"].AsInt;

		});
	}


	void OnClickWingman(GameObject go)
	{
		CUIManager.Inst.CreateUI(CUIManager.EM_UIList.EM_UIList_Wingman);
	}

	void OnClickRuleDes(GameObject go)
	{
		CUIManager.Inst.CreateUI(CUIManager.EM_UIList.EM_UIList_PVPRuleDes);
	}

	void OnClickRankList(GameObject go)
	{
		CUIManager.Inst.CreateUI(CUIManager.EM_UIList.EM_UIList_PVPRankList);
	}

	void OnClickRecord(GameObject go)
	{
		CUIManager.Inst.CreateUI(CUIManager.EM_UIList.EM_UIList_PVPRecord);
	}
}
