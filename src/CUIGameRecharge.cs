/*
 * Slide-in panel showing the player's money and gold. Start fills the labels and registers
 * RefreshBaseInfo as a callback with CPlayerInfo to keep them current. Show tweens the panel in,
 * or out and then deactivates it.
 */
using UnityEngine;

public class CUIGameRecharge : MonoBehaviour {
	public UILabel					m_uiLabelMoney;
	public UILabel					m_uiLabelGold;
	public UIButton					m_uiButtonReturn;

	public CUIRechargeSlot[]		m_uiRechargeSlot;

	public Vector3					m_vBoardShow	= new Vector3(0f, 0f, -400f);
	public Vector3					m_vBoardHide	= new Vector3(0f, 740f, -400f);

	public static bool bSave = false;

	// Use this for initialization
	void Start () {
		UIEventListener.Get(m_uiButtonReturn.gameObject).onClick = OnClickReturn;
		RefreshBaseInfo();

		CPlayerInfo.Instance.RegisterBaseInfoDlg(RefreshBaseInfo);
	}
	
	// Update is called once per frame
	void Update () {
	
	}

	/// <summary>
	/// Showing snaps to hidden and tweens in; it clears onFinished so a pending deactivate from an
	/// earlier hide cannot fire.
	/// </summary>
	public void Show(bool bShow)
	{
		if (bShow)
		{
			transform.localPosition = m_vBoardHide;
			TweenPosition tween = TweenPosition.Begin(gameObject, 0.2f, m_vBoardShow);
			tween.onFinished.Clear();
		}
		else
		{
			TweenPosition tween = TweenPosition.Begin(gameObject, 0.2f, m_vBoardHide);
			tween.onFinished.Clear();
			tween.onFinished.Add(new EventDelegate(OnRechargeHide));
		}
	}

	void OnClickReturn(GameObject go)
	{
		if (bSave)
		{
			bSave = false;
		}
		Show(false);
	}

	void OnRechargeHide()
	{
		NGUITools.SetActive(gameObject, false);
	}

	public void RefreshBaseInfo()
	{
		m_uiLabelMoney.text = "" + CPlayerInfo.Instance.Money;
		m_uiLabelGold.text = "" + CPlayerInfo.Instance.Gold;
	}
}
