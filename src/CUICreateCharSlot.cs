/*
 * One icon slot on the character creation screen: it shows the table sprite for its icon ID and,
 * on click, reports that ID to the CUICreateChar found through CUIManager.
 */
using UnityEngine;

public class CUICreateCharSlot : MonoBehaviour 
{
	public UISprite	m_uiSpriteIcon;

	protected int	m_nID;
	
	void Start()
	{
		UIEventListener.Get( this.gameObject ).onClick = OnClickIcon;
	}

	void Update()
	{
	}

	public void SetIconInfo( int nID )
	{
		m_nID = nID;
		var stIconInfo = CTBLInfo.Inst.GetPlayerIcon( m_nID );
		if( stIconInfo != null )
		{

			m_uiSpriteIcon.spriteName = stIconInfo.szIcon;

		}
	}

	void OnClickIcon( GameObject go)
	{
		var uiCreateChar = CUIManager.Inst.GetUIComponent< CUICreateChar >( CUIManager.EM_UIList.EM_UIList_CreateChar );
		uiCreateChar.SetCurSelIconSlot( m_nID );
	}
}
