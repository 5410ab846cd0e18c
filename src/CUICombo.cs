/*
 * Shows the combo count as label text, e.g. 5 becomes "Combo X5".
 */
using UnityEngine;

public class CUICombo : CUIBase
{
	public UILabel m_uiLabelCombo;

	void Start()
	{
	}

	void Update()
	{
	}

	public void SetCombo( int nCombo )
	{
		m_uiLabelCombo.text = "Combo X" + nCombo.ToString();
	}
}
