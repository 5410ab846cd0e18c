/*
 * Buy button for one supply item. Refresh picks the currency from BattleScene.IsEndless, gold in
 * endless mode and money otherwise, and swaps the matching icon. The same choice is sent with the
 * purchase request.
 */
using UnityEngine;

public class CUIGamePropItem : MonoBehaviour {
	public CPlayerInfo.EM_PROPITEM	m_emType;
	public UIButton					m_uiButton;
	public UILabel					m_uiLabel;
	public UISprite					m_uiMoney;
	public UISprite					m_uiGold;

	public int						nCost;
	public int						nID;

	/// <summary>
	/// Stays true, meaning money, until Refresh runs.
	/// </summary>
	protected bool					bCostMoney = true;
	// Use this for initialization
	void Start () {
		UIEventListener.Get(m_uiButton.gameObject).onClick = OnClickProp;
	}
	
	// Update is called once per frame
	void Update () {
		// Rewritten each frame so changes to nCost show without a call.
		m_uiLabel.text = "" + nCost;
	}

	public void Refresh()
	{
		bCostMoney = BattleScene.IsEndless ? false : true;
		if (bCostMoney)
		{
			NGUITools.SetActive(m_uiMoney.gameObject, true);
			NGUITools.SetActive(m_uiGold.gameObject, false);
		}
		else
		{
			NGUITools.SetActive(m_uiMoney.gameObject, false);
			NGUITools.SetActive(m_uiGold.gameObject, true);
		}
	}

	void OnClickProp(GameObject go)
	{
		// The first argument is 0 for money and 1 for gold. Reply 0 shows the repeat-item message,
		// 1 updates balances, 2 opens recharge, and others are ignored.
		Server.Instance.SendToPlayer("supply_buyItem", new object[]{bCostMoney ? 0 : 1, nID}, delegate(SimpleJSON.JSONNode json){
			int code = json["code"].AsInt;
			switch(code)
			{
			case 0:
				CUIMsgBox.Show(CStringMgr.GetSString(CStringMgr.CONTENT.Common_RepeatItem), 0);
				break;
			case 1:
			{
				CPlayerInfo.Instance.m_pBaseInfo.nMoney = json["nowCoin"].AsInt;
				CPlayerInfo.Instance.m_pBaseInfo.nGold = json["nowCash"].AsInt;
				CPlayerInfo.Instance.m_dlgBaseInfo();

				char[] endlessSupplys = json["endlessSupplys"].Value.ToCharArray();
				char[] normalSupplys = json["normalSupplys"].Value.ToCharArray();
				Refresh();
				CEffectMgr.Instance.CreateClickEff(m_uiButton.transform, true);
			}
				break;
			case 2:
				{
					CUIGameMainMenu menu = CUIManager.Inst.GetUIComponent<CUIGameMainMenu>(CUIManager.EM_UIList.EM_UIList_GameMainMenu);
					menu.OnClickRecharge(null);
				}
				break;
			default:
				
				break;
			}
		});
	}

	/// <summary>
	/// Checks the cost against the balance of the chosen currency; a cost equal to the balance
	/// passes.
	/// </summary>
	public bool CheckMoneyGold()
	{
		if (bCostMoney)
		{
			if (nCost > CPlayerInfo.Instance.m_pBaseInfo.nMoney)
				return false;
		}
		else
		{
			if (nCost > CPlayerInfo.Instance.m_pBaseInfo.nGold)
				return false;
		}

		return true;
	}
}
