using UnityEngine;

public class CHPBar : MonoBehaviour {

	public UISlider 	m_uiHP;
	public UISprite 	m_uiForegground;
	[HideInInspector]
	public CTankBase 	m_pTargetTank;

	// Use this for initialization
	void Start () {
	
	}

	/// <summary>
	/// Must be called after the fight screen exists, since it registers through
	/// BattleScene.Instance.m_uiFight.
	/// </summary>
	public void Init()
	{
		BattleScene.Instance.m_uiFight.AddHPBar(this);
	}

	// Update is called once per frame
	void Update () {
	
	}

	/// <summary>
	/// Passes the value straight to the slider, which expects 0 to 1.
	/// </summary>
	public void SetValue(float value)
	{
		m_uiHP.value = value;
	}
}
