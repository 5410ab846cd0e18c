/*
 * Character creation screen. It shows the icons of tank 1 as clickable slots, tracks the chosen
 * icon, checks the typed name and sends role_init. On success it stores the name and icon locally
 * and hides the creation and start screens. It then opens the main board unless the start helper
 * handles the ENTERPVE step.
 */
using UnityEngine;

public class CUICreateChar : CUIBase 
{
	public CUICommonRoot m_objTargetRoot;
	public UIButton		m_uiButtonOK;
	public UIButton		m_uiButtonRandomName;
	public UIInput		m_uiInputName;
	public UIGrid		m_uiGridIcon;
	public GameObject	m_objSelectBoard;

	/// <summary>
	/// ID of the chosen icon; 0 or less means nothing is chosen.
	/// </summary>
	protected int		m_nCurSelIcon;

	void Start()
	{
		UIEventListener.Get( m_uiButtonOK.gameObject ).onClick = OnClickOK;
		UIEventListener.Get( m_uiButtonRandomName.gameObject ).onClick = OnClickRandomName;
	}

	void Update()
	{
	}

	void InitIcon()
	{
		m_uiGridIcon.CleanUp();
		// Each cloned slot is added to the grid keyed by its icon ID, the same ID the slot passes
		// back to SetCurSelIconSlot on click.
		var iconList = CTBLInfo.Inst.GetIconsByTank( 1 );
		foreach( var icon in iconList )
		{
			GameObject objSlot = GameObject.Instantiate( m_objTargetRoot.objTarget ) as GameObject;
			CUICreateCharSlot slot = objSlot.GetComponent< CUICreateCharSlot >();
			slot.SetIconInfo( icon.nID );
			m_uiGridIcon.AddItem( icon.nID , objSlot );
		}
		m_uiGridIcon.repositionNow = true;
	}

	public void SetCurSelIconSlot( int nID )
	{
		Debug.Log( nID );
		// If the grid item holds no object for this ID, the previous selection and marker stay as
		// they were.
		GameObject objIconSlot = m_uiGridIcon.GetItem( nID ).ele;
		if( objIconSlot != null )
		{
			m_nCurSelIcon = nID;
			NGUITools.SetActive( m_objSelectBoard , true );
			m_objSelectBoard.transform.position =  objIconSlot.transform.position;
		}
	}

	public override void OnVisibleChange( bool visible )
	{
		if( visible )
		{
			InitIcon();

		}
		// The choice is dropped with the marker, so OK asks for an icon again.
		m_nCurSelIcon = 0;
		NGUITools.SetActive( m_objSelectBoard , false );
	}

	public override void LoadComplete(object obj)
	{

	}


	void OnClickOK( GameObject go )
	{
		// Checks run in this order: empty name, more than 6 characters (a 7-character name fails),
		// no icon, then banned words; the first failure shows its message and stops.
		if( m_uiInputName.value.Equals( string.Empty )  )
		{
			CUIMsgBox.Show( CStringMgr.GetSString( CStringMgr.CONTENT.UI_RegsiterNameErr ) , 0 ,string.Empty ,string.Empty,null );	
			return ;
		}
		else if( m_uiInputName.value.Length > 6 )
		{
			CUIMsgBox.Show( CStringMgr.GetSString( CStringMgr.CONTENT.UI_RegsiterNameErr2 ) , 0 ,string.Empty ,string.Empty,null );	
			return ;
		}
		else if( m_nCurSelIcon <= 0 )
		{
			CUIMsgBox.Show( CStringMgr.GetSString( CStringMgr.CONTENT.UI_ChooseIcon ) , 0 ,string.Empty ,string.Empty,null );	
			return ;
		}
		else if( CStringMgr.Instance.IsBanString( m_uiInputName.value ) )
		{
			CUIMsgBox.Show( CStringMgr.GetSString( CStringMgr.CONTENT.UI_BanString ) , 0 ,string.Empty ,string.Empty,null );	
			return ;
		}

		var stIconInfo = CTBLInfo.Inst.GetPlayerIcon( m_nCurSelIcon );
		if( stIconInfo != null )
		{
			// The name sent is kept, so the local name is the registered one even if the field changes
			// before the reply.
			string strName = m_uiInputName.value;
			Server.Instance.SendToPlayer( "role_init" , new object[]{ strName , stIconInfo.szIcon }  ,delegate( JSONNode json )
			{
				int nRst = json["isSuccess"].AsInt;
				if( 1 == nRst ) 
				{
					CPlayerInfo.Instance.Name = strName;
					CPlayerInfo.Instance.Icon = stIconInfo.szIcon;
					
					CUIManager.Inst.SetUIVisible( CUIManager.EM_UIList.EM_UIList_CreateChar , false );
					CUIManager.Inst.SetUIVisible( CUIManager.EM_UIList.EM_UIList_Start , false );
					// When CheckHelp for ENTERPVE returns true, no screen is opened here after
					// these two are hidden.
					if( !CStartHelperMgr.Instance.CheckHelp( CStartHelperMgr.EMSTEP.ENTERPVE ) )
						CUIManager.Inst.CreateUI( CUIManager.EM_UIList.EM_UIList_MainBoard , true );
				}
				else
				{
					CUIMsgBox.Show( CStringMgr.GetSString( CStringMgr.CONTENT.UI_RegsiterErr ) , 0 ,string.Empty ,string.Empty,null );	
				}
			});

		}
		else
		{
			Debug.LogError( "Error Icon" );
		}

	}

	void OnClickRandomName( GameObject go )
	{
		m_uiInputName.value = CTBLInfo.Inst.GetRandomName();
	}
}
