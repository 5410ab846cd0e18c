/*
 * Main game menu that switches between stage select, shop, tank select and PVP select layouts by
 * toggling boards and setting their modes. SwitchType applies a layout and records the type it
 * left. OnClickStart and OnClickReturn move between types or leave the menu, and becoming visible
 * reapplies the current type. Recharge buttons open the recharge board, and Show3DTank lets other
 * code hide or show the stage board's tank slot.
 */
using UnityEngine;

public class CUIGameMainMenu : CUIBase 
{
	public enum EM_Type
	{
		EM_Type_StageSelect = 0,
		EM_Type_PVPSelect,
		EM_Type_Endless,
		EM_Type_Shop,
		EM_Type_TankSelect,
	}
	
	public CUIGameMainMenu_MainBoard	m_pMainBoard;
	public CUIGameMainMenu_StageBoard	m_pStageBoard;
	public CUIGameMainMenu_TankBoard	m_pTankBoard;
	public CUIGameRecharge				m_pRechargeBoard;
	public UIButton						m_uiButtonStart;
	public UIButton						m_uiButtonReturn;
	public UIButton[]					m_uiButtonRecharge;
	
	
	protected EM_Type					m_emPreType;
	protected EM_Type					m_emCurType;
	
	
#region UI Event/Mono
	
	/// <summary>
	/// Only stores the type; the layout changes on the next SwitchType or when the menu becomes
	/// visible.
	/// </summary>
	public void SetType( EM_Type emType )
	{
		m_emCurType = emType;
	}
	
	
	void Start ()
	{
		UIEventListener.Get( m_uiButtonStart.gameObject ).onClick = OnClickStart;
		UIEventListener.Get( m_uiButtonReturn.gameObject ).onClick = OnClickReturn;
		
		// Every recharge button shares the same handler.
		foreach( UIButton btn in m_uiButtonRecharge )
		{
			UIEventListener.Get( btn.gameObject ).onClick = OnClickRecharge;
		}
		
	}

	void Update()
	{
	}
#endregion
	
#region Base Fuctions
	public void SwitchType( EM_Type type )
	{
		// A repeated type keeps the previous one, so return still leaves tank select.
		if( type != m_emCurType )
			m_emPreType = m_emCurType;
		m_emCurType = type;
		
		// EM_Type_Endless has no case, so switching to it changes the stored types but no boards.
		switch( m_emCurType )
		{
		case EM_Type.EM_Type_StageSelect:
			NGUITools.SetActive( m_uiButtonStart.gameObject , true );
			NGUITools.SetActive( m_pStageBoard.gameObject , true );
			NGUITools.SetActive( m_pTankBoard.gameObject , false );
			m_pMainBoard.SwitchMode( CUIGameMainMenu_MainBoard.EM_Type.EM_Type_PVEMain );
			m_pStageBoard.SwitchMode( CUIGameMainMenu_StageBoard.EM_Type.EM_Type_Stage );
			break;
		case EM_Type.EM_Type_Shop:
			NGUITools.SetActive( m_uiButtonStart.gameObject , true );
			NGUITools.SetActive( m_pStageBoard.gameObject , true );
			NGUITools.SetActive( m_pTankBoard.gameObject , false );
			m_pMainBoard.SwitchMode( CUIGameMainMenu_MainBoard.EM_Type.EM_Type_PVEShop );
			m_pStageBoard.SwitchMode( CUIGameMainMenu_StageBoard.EM_Type.EM_Type_Shop );
			break;
		case EM_Type.EM_Type_TankSelect:
			m_pMainBoard.SwitchMode( CUIGameMainMenu_MainBoard.EM_Type.EM_Type_TankBag );
			NGUITools.SetActive( m_pStageBoard.gameObject , false );
			// In tank select, the start button is hidden while the stage board is still in PVP
			// mode, which matches the PVP select layout that also hides it.
			if ( CUIGameMainMenu_StageBoard.EM_Type.EM_Type_PVP == m_pStageBoard.emCurType )
				NGUITools.SetActive( m_uiButtonStart.gameObject , false );
			else
				NGUITools.SetActive( m_uiButtonStart.gameObject , true );

			NGUITools.SetActive( m_pTankBoard.gameObject , true );
			m_pTankBoard.OnActiveBoard();
			break;
			
		case EM_Type.EM_Type_PVPSelect:
			NGUITools.SetActive( m_uiButtonStart.gameObject , false );
			NGUITools.SetActive( m_pStageBoard.gameObject , true );
			NGUITools.SetActive( m_pTankBoard.gameObject , false );
			m_pMainBoard.SwitchMode( CUIGameMainMenu_MainBoard.EM_Type.EM_Type_PVPMain );
			m_pStageBoard.SwitchMode( CUIGameMainMenu_StageBoard.EM_Type.EM_Type_PVP );
			break;
		}
	}
	
#endregion
	
#region Dlg Fuctions
	public override void OnVisibleChange( bool visible )
	{
		if( visible )
		{
			// Reapplies the stored type, so a menu shown after SetType or after being hidden gets
			// the matching layout.
			SwitchType( m_emCurType );
		}
	}
	
	public void OnClickStart( GameObject go )
	{
		// Stage select advances to the shop; the shop hides the menu and loads BattleScene; tank
		// select clears the TankBoard save flag and goes to the shop. PVP select and endless do
		// nothing here.
		if( EM_Type.EM_Type_StageSelect == m_emCurType )
		{
			SwitchType( EM_Type.EM_Type_Shop );
		}
		else if( EM_Type.EM_Type_Shop == m_emCurType )
		{
			CUIManager.Inst.SetUIVisible( CUIManager.EM_UIList.EM_UIList_GameMainMenu , false );
			CSceneMgr.Instance.LoadScene( "BattleScene" );
		}
		else if( EM_Type.EM_Type_TankSelect == m_emCurType )
		{
			if( CUIGameMainMenu_TankBoard.bSave == true )
			{
				CUIGameMainMenu_TankBoard.bSave = false;
			}
			SwitchType( EM_Type.EM_Type_Shop );
		}
	}
	
	void OnClickReturn( GameObject go )
	{
		Debug.Log( m_emCurType );
		if( EM_Type.EM_Type_StageSelect == m_emCurType )
		{
			CUIManager.Inst.SetUIVisible( CUIManager.EM_UIList.EM_UIList_SelectMode , true );
			CUIManager.Inst.SetUIVisible( CUIManager.EM_UIList.EM_UIList_GameMainMenu , false );
		}
		else if( EM_Type.EM_Type_Shop == m_emCurType )
		{
			Debug.Log( BattleScene.ReadyStageID );
			// A ReadyStageID of 0 sends the shop back to mode selection instead of stage select.
			if( BattleScene.ReadyStageID == 0 )
			{
				CUIManager.Inst.SetUIVisible( CUIManager.EM_UIList.EM_UIList_SelectMode , true );
				CUIManager.Inst.SetUIVisible( CUIManager.EM_UIList.EM_UIList_GameMainMenu , false );
			}
			else
			{
				SwitchType( EM_Type.EM_Type_StageSelect );
			}
		}
		else if( EM_Type.EM_Type_TankSelect == m_emCurType )
		{
			// Returns to the type recorded by SwitchType; e.g. going from shop to tank select and
			// pressing return goes back to shop.
			SwitchType( m_emPreType );
		}
		else if( EM_Type.EM_Type_PVPSelect == m_emCurType )
		{
			CUIManager.Inst.SetUIVisible( CUIManager.EM_UIList.EM_UIList_SelectMode , true );
			CUIManager.Inst.SetUIVisible( CUIManager.EM_UIList.EM_UIList_GameMainMenu , false );
		}
	}
	
	public void OnClickRecharge( GameObject go )
	{
		NGUITools.SetActive( m_pRechargeBoard.gameObject , true );
		m_pRechargeBoard.Show( true );
	}
	
	public static void Show3DTank( bool bShow )
	{
		var uiGameMainMenu = CUIManager.Inst.GetUIComponent< CUIGameMainMenu >( CUIManager.EM_UIList.EM_UIList_GameMainMenu );
		if( uiGameMainMenu != null )
		{
			var uiStageBoard = uiGameMainMenu.m_pStageBoard;
			// Does nothing when the menu UI is not found, and skips SetActive when the slot
			// already has the wanted state.
			if( uiStageBoard.m_uiTankSlot.gameObject.activeSelf != bShow )
			{
				NGUITools.SetActive( uiStageBoard.m_uiTankSlot.gameObject , bShow );
			}
		}
	}
#endregion

}
