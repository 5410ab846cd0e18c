/*
 * Shows the current tank's name, model slot, equipment slots and combat value, refreshed by the
 * player-info callbacks that RegisterDlg hooks up. Clicking the tank board hides the model and
 * opens the tank bag, and the model is shown again when the bag reports closing.
 */
using UnityEngine;

public class CUICommonTankInfo : MonoBehaviour 
{
	public UIButton				m_uiButtonStart;
	public UILabel				m_uiLabelTankName;
	public UILabel				m_uiLabelCombat;
	public CUITankSlot			m_pTankSlot;
	public GameObject			m_objTankBoard;
	public CUIPVEReadyEquipSlot[] m_arrEquipSlot;

	void Start()
	{
		UIEventListener.Get( m_objTankBoard ).onClick = OnClickTankBoard;
	}

	void Update()
	{	
	}

	public void InitTankBoard()
	{
		InitTankInfo();
		// InitTankEquipInfo does not read the equip type, so Max only fills the parameter; every
		// slot is reinitialised.
		InitTankEquipInfo( CTBLInfo.EM_EquipType.EM_EquipType_Max );
	}

	public void RegisterDlg()
	{
		CPlayerInfo.Instance.RegisterBaseInfoDlg( new CPlayerInfo.DlgBaseInfoChg(InitTankInfo),true );
		CPlayerInfo.Instance.RegisterEquipChgDlg( new CPlayerInfo.EquipChangeDlg(InitTankEquipInfo),true );
	}

	public void InitTankInfo()
	{
		CPlayerInfo.CTankInfo stTankInfo = CPlayerInfo.Instance.GetTankInfo( CPlayerInfo.Instance.CurTank );
		CTBLInfo.ST_Tank pTankInfo = CTBLInfo.Inst.GetTank( CPlayerInfo.Instance.CurTank , stTankInfo.nLev );
		// When the table has no entry for this tank and level, the name label keeps its old text,
		// but the slot and combat value still update.
		if( pTankInfo != null )
			m_uiLabelTankName.text = pTankInfo.strName;
		m_pTankSlot.ClearTank();
		m_pTankSlot.SetTankInfo( CPlayerInfo.Instance.CurTank , stTankInfo.nLev );
		m_uiLabelCombat.text = CStringMgr.GetSString( CStringMgr.CONTENT.Common_CombatPoint ) + ":" + CPlayerInfo.Instance.GetCurCombat();
	}

	public void InitTankEquipInfo( CTBLInfo.EM_EquipType emEquipType )
	{
		foreach( CUIPVEReadyEquipSlot slot in m_arrEquipSlot )
		{
			slot.InitSlot();
		}

		m_uiLabelCombat.text = CStringMgr.GetSString( CStringMgr.CONTENT.Common_CombatPoint ) + ":" + CPlayerInfo.Instance.GetCurCombat();
	}

	void OnClickTankBoard( GameObject go )
	{
		ShowTank( false );
		// The close callback can be attached only after the bag UI has loaded, so it is registered
		// in the load-complete handler.
		CUIManager.Inst.CreateUI( CUIManager.EM_UIList.EM_UIList_TankBag , true , OnLoadTankBagComplete );
	}

	public void ShowTank( bool show )
	{
		NGUITools.SetActive( m_pTankSlot.gameObject , show );
	}

	void OnLoadTankBagComplete( object obj )
	{
		CUITankBag pTankBag = CUIManager.Inst.GetUIComponent<CUITankBag>( CUIManager.EM_UIList.EM_UIList_TankBag );
		pTankBag.RegisterCloseDlg( OnCloseTankBagDlg , true );
	}

	void OnCloseTankBagDlg()
	{
		ShowTank( true );
	}
}
