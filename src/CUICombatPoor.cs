/*
 * Popup shown when a battle is requested. The force-battle button asks the server to spend SP,
 * then either starts the battle or offers to buy SP. The shop and tank bag buttons open those
 * screens and then close this popup. Every exit path goes through OnClose, which only hides this
 * UI through CUIManager.
 */
using UnityEngine;

public class CUICombatPoor : CUIBase 
{
	public UIButton btn_Close = null;
	public UIImageButton btn_forceBattle = null;
	public UIImageButton btn_Shop = null;
	public UIImageButton btn_TankBag = null;
	static CUIMsgBox.CloseDlg co = null;
	static OnData cp = null;
	void Start() 
	{
		// Each button is wired only if it is assigned, so a prefab may leave any of them out.
		if( btn_Close != null )
		{
			UIEventListener.Get( btn_Close.gameObject ).onClick = OnClose;
		}

		if( btn_forceBattle != null )
		{
			UIEventListener.Get( btn_forceBattle.gameObject ).onClick = OnforceBattle;
		}

		if( btn_Shop != null )
		{
			UIEventListener.Get( btn_Shop.gameObject ).onClick = OnGoShop;
		}

		if( btn_TankBag != null )
		{
			UIEventListener.Get( btn_TankBag.gameObject ).onClick = OnGoTankBag;
		}
	}

	void OnClose( GameObject go )
	{
		CUIManager.Inst.SetUIVisible( CUIManager.EM_UIList.EM_UIList_CombatPoor , false );
	}

	void OnforceBattle( GameObject go )
	{
		// Code 0 from role_costSP means the SP was not spent and leads to the buy prompt; code 1
		// means it was spent and the battle scene loads; any other code does nothing.
		Server.Instance.SendToPlayer("role_costSP", null , delegate( JSONNode json )
		                             {
			int nRst = json["code"].AsInt;
			if( 0 == nRst )
			{
				CUIMsgBox.Show( CStringMgr.GetSString( CStringMgr.CONTENT.UI_NoSpBuySp ) , true , delegate (bool isOK)
				               {
					if( isOK )
					{
						Server.Instance.SendToPlayer("role_buySP", null , delegate( JSONNode json2 )
						                             {
							// A successful purchase only refreshes money, gold, SP and the recover
							// time and notifies base-info listeners; the player must press force
							// battle again to fight.
							if( json2["isSuccess"].AsInt == 1 )
							{
								CPlayerInfo.Instance.m_pBaseInfo.nMoney = json2["nowCoin"].AsInt;
							 	CPlayerInfo.Instance.m_pBaseInfo.nGold = json2["nowCash"].AsInt;
								CPlayerInfo.Instance.m_pBaseInfo.lLastSpRecover = (long)json2["lastSpRecover"].AsDouble;
								CPlayerInfo.Instance.SP = json2["sp"].AsInt;
								CPlayerInfo.Instance.m_dlgBaseInfo();
							}
							else
							{
								CUIMsgBox.Show( CStringMgr.GetSString( CStringMgr.CONTENT.Common_NoDiamond ) , 0 , string.Empty , string.Empty , null );
							}
						});
					}
				});
			}
			else if( 1 == nRst )
			{
				CPlayerInfo.Instance.m_pBaseInfo.lLastSpRecover = (long)json["lastSpRecover"].AsDouble;
				CPlayerInfo.Instance.SP = json["sp"].AsInt;
				// Both PVE ready screens and this popup are hidden before the scene load starts.
				CUIManager.Inst.SetUIVisible(CUIManager.EM_UIList.EM_UIList_PVEReadyStart, false );
				CUIManager.Inst.SetUIVisible(CUIManager.EM_UIList.EM_UIList_PVEReady, false );
				OnClose( null );
				CSceneMgr.Instance.LoadScene( "BattleScene" );
			}
		});
	}

	void OnGoShop( GameObject go )
	{
		CUIManager.Inst.CreateUI( CUIManager.EM_UIList.EM_UIList_Shop , true , null );
		OnClose( null );
	}

	void OnGoTankBag( GameObject go )
	{
		CUIManager.Inst.CreateUI( CUIManager.EM_UIList.EM_UIList_TankBag , true , null );
		OnClose( null );
	}
}
