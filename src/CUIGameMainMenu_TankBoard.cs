/*
 * Runs a tank-selection board, fed from the tank table and the player's saved state. The first
 * activation fills a horizontal grid with one slot per player tank, records the grid's start
 * position, cell width and item count, and builds one page dot per item; later activations only
 * resync the selection. Left and right clicks move a current index, tween the grid so that cell
 * sits at the start position, and when the tween ends, hide the previous slot and select the new
 * tank. The action button buys the shown tank if the player lacks it, or levels it up if owned. HP
 * and damage bars wrap every HPLERP or ATKLERP points into extra overlay sprites, and a preview
 * sprite shows the next level's gain.
 */
using UnityEngine;
using System.Collections.Generic;
using SimpleJSON;


public class CUIGameMainMenu_TankBoard : MonoBehaviour {
	public GameObject				m_objTankInfo;
	public GameObject				m_objTankSelect;

	public UIGrid					m_uiGridTankSelect;
	public CUITankSlotRoot			m_uiTargetRoot;
	
	/// <summary>
	/// nCurTankID is the tank whose stats are shown and acted on; nPreTankID keeps the one shown
	/// before the last scroll so OnTweenOver can hide its slot root, with 0 meaning none.
	/// </summary>
	protected int					nCurTankID = 0;
	protected int					nPreTankID = 0;

	public UISlider					m_uiLabelHP;
	public UISlider					m_uiLabelDamega;
	public UISlider					m_uiLabelAtkSpeed;
	public UISlider					m_uiLabelMoveSpeed;
	public UISlider					m_uiLabelBulletCount;

	public UISprite[]				m_uiSpriteHPLvUp;
	public UISprite[]				m_uiSpriteAtkLvUp;

	public UISprite					m_uiSpriteNextLvHp;
	public UISprite					m_uiSpriteNextLvDmg;

	public UILabel					m_uiLabelNameL;
	public UILabel					m_uiLabelLev;
	public UILabel					m_uiLabelNameR;
	public UILabel					m_uiLabelDes;

	public UILabel					m_uiButtonInfo;

	public UIButton					m_uiButtonLeft;
	public UIButton					m_uiButtonRight;
	public UIButton					m_uiButtonAction;

	public UnityEngine.Transform	m_tranPointRoot;
	public GameObject				m_objPointObj;
	
	public Vector3					m_vInfoShow		= new Vector3(-335f, 315f, 0f);
	public Vector3					m_vInfoHide		= new Vector3(-900f, 315f, 0f);

	public Vector3					m_vSelectShow		= new Vector3(0f, 0f, 0f);
	public Vector3					m_vSelectHide		= new Vector3(745f, 0f, 0f);

	/// <summary>
	/// Captured after the grid is filled; every scroll target is this minus fGirdWidth times the
	/// index, so index 0 sits exactly here.
	/// </summary>
	protected Vector3				vGridStartPos;

	public float					m_fPointWidth	= 50f;
	protected float					fGirdWidth;

	/// <summary>
	/// Index into both the grid and m_listPagePoints; the click guards keep it within 0 to
	/// nMaxCount - 1.
	/// </summary>
	protected int					nCurIdx;
	protected int					nMaxCount;

	/// <summary>
	/// Set after the first InitCurTankInfo so the grid and page dots are built only once.
	/// </summary>
	protected bool					m_bInited;
	/// <summary>
	/// Cleared while a scroll tween runs so extra clicks are ignored until OnTweenOver sets it
	/// back.
	/// </summary>
	protected bool					bTweenAble = true;

	protected List<GameObject>		m_listPagePoints = new List<GameObject>();

	/// <summary>
	/// Set after a successful level-up; nothing in this class reads it.
	/// </summary>
	public static bool bSave = false;

	// Use this for initialization
	void Start () {
		UIEventListener.Get(m_uiButtonLeft.gameObject).onClick = OnClickLeft;
		UIEventListener.Get(m_uiButtonRight.gameObject).onClick = OnClickRight;
		UIEventListener.Get(m_uiButtonAction.gameObject).onClick = OnClickAction;
	}
	
	// Update is called once per frame
	void Update () {
	
	}

	/// <summary>
	/// On later calls it first hides the page dot and slot root at the old index, then lights those
	/// at the player's current tank, so only one dot and one root stay on. When m_nCurTankID is not
	/// positive, tank id 1 is used instead.
	/// </summary>
	public void InitCurTankInfo()
	{
		if (!m_bInited)
		{
			InitTankSelect();

			vGridStartPos = m_uiGridTankSelect.transform.localPosition;
			nMaxCount = m_uiGridTankSelect.GetItemCount();
			fGirdWidth = m_uiGridTankSelect.cellWidth;
			if (CPlayerInfo.Instance.m_nCurTankID > 0)
				nCurIdx = m_uiGridTankSelect.GetIdxById(CPlayerInfo.Instance.m_nCurTankID);
			else
				nCurIdx = m_uiGridTankSelect.GetIdxById(1);		
			
			// This must run before InitPagePoint, which reads nCurIdx to choose the lit dot.
			SetGridCurIdx(nCurIdx);
			
			InitPagePoint();

			m_bInited = true;
		}
		else
		{
			SetPagePointShow(nCurIdx, false);
			UIGrid.ST_GridItem item = m_uiGridTankSelect.GetItemByIdx(nCurIdx);
			CUITankSlot slot = item.ele.GetComponent<CUITankSlot>();
			slot.ShowRoot(false);
			if (CPlayerInfo.Instance.m_nCurTankID > 0)
				nCurIdx = m_uiGridTankSelect.GetIdxById(CPlayerInfo.Instance.m_nCurTankID);
			else
				nCurIdx = m_uiGridTankSelect.GetIdxById(1);
			SetPagePointShow(nCurIdx, true);
			item = m_uiGridTankSelect.GetItemByIdx(nCurIdx);
			slot = item.ele.GetComponent<CUITankSlot>();
			slot.ShowRoot(true);
			SetGridCurIdx(nCurIdx);
		}

		// The shown tank is taken from CurTank when m_nCurTankID is positive, otherwise id 1.
		if (CPlayerInfo.Instance.m_nCurTankID > 0)
			nCurTankID = CPlayerInfo.Instance.CurTank;
		else
			nCurTankID = 1;
		RefreshTankInfo(nCurTankID);
	}

	/// <summary>
	/// Both panels snap to their hidden positions and tween in over 0.2 seconds; onFinished is
	/// cleared first because TweenPosition.Begin can reuse a tween already on the object, which
	/// would keep old callbacks.
	/// </summary>
	public void OnActiveBoard()
	{
		InitCurTankInfo();
		m_objTankSelect.transform.localPosition = m_vSelectHide;
		TweenPosition selecttween = TweenPosition.Begin(m_objTankSelect, 0.2f, m_vSelectShow);
		selecttween.onFinished.Clear();
		selecttween.onFinished.Add(new EventDelegate(OnTankSelectTweenOver));

		m_objTankInfo.transform.localPosition = m_vInfoHide;
		TweenPosition infotween = TweenPosition.Begin(m_objTankInfo, 0.2f, m_vInfoShow);
		infotween.onFinished.Clear();
		infotween.onFinished.Add(new EventDelegate(OnTankInfoTweenOver));
	}

	void OnTankInfoTweenOver()
	{
		
	}
	
	void OnTankSelectTweenOver()
	{
		
	}
	

	/// <summary>
	/// Each slot is keyed in the grid by tank id, so GetItem(id) and GetIdxById work later; only
	/// the slot of the current tank, or of id 1 when none is set, shows its root.
	/// </summary>
	public void InitTankSelect()
	{
		m_uiGridTankSelect.CleanUp();

		List<CTBLInfo.ST_PlayerTank> listTank = CTBLInfo.Inst.GetPlayerTankList();
		foreach (CTBLInfo.ST_PlayerTank tank in listTank)
		{
			GameObject ele = Instantiate(m_uiTargetRoot.objTarget) as GameObject;

			CUITankSlot slot = ele.GetComponent<CUITankSlot>();
			slot.SetTankInfo(tank.nID, 1);

			if (CPlayerInfo.Instance.CurTank > 0)
			{
				if (slot.nTankID != CPlayerInfo.Instance.CurTank)
				slot.ShowRoot(false);
				else
					slot.ShowRoot(true);
			}
			else
			{
				if (slot.nTankID != 1)
					slot.ShowRoot(false);
				else
					slot.ShowRoot(true);
			}
			
			m_uiGridTankSelect.AddItem(tank.nID, ele);

		}
		
		m_uiGridTankSelect.repositionNow = true;
	}


	/// <summary>
	/// nActionTankID is captured before the request, so the reply applies the level-up or purchase
	/// to the tank that was clicked, even if the player scrolls before it arrives. The panel
	/// refresh uses whatever nCurTankID is at reply time. Level-up reply codes: 1 is success, 2
	/// shows the max-level message, 0 opens recharge, and any other code is ignored.
	/// </summary>
	public void OnClickAction(GameObject go)
	{
		int nActionTankID = nCurTankID;
		if (CPlayerInfo.Instance.HasTank(nCurTankID))
		{
			Server.Instance.SendToPlayer("tank_lvup", new object[]{nActionTankID}, delegate(JSONNode json){
				int isSuccess = json["isSuccess"].AsInt;
				switch(isSuccess)
				{
				case 1:
				{
					CPlayerInfo.Instance.m_pBaseInfo.nMoney = json["nowCoin"].AsInt;
					CPlayerInfo.Instance.m_pBaseInfo.nGold = json["nowCash"].AsInt;
					CPlayerInfo.Instance.m_dlgBaseInfo();
					CPlayerInfo.Instance.TankLvUp(nActionTankID, 1);
					bSave = true;
					RefreshTankInfo(nCurTankID, true);

					// The effect is parented under the upgraded tank's slot, found by id, at a
					// fixed offset below its effect root.
					GameObject ele = m_uiGridTankSelect.GetItem(nActionTankID).ele;
					CUITankSlot slot = ele.GetComponent<CUITankSlot>();
					GameObject effect = Resources.Load("Effects/UI/Eff_LvUp") as GameObject;
					GameObject eff = Instantiate(effect) as GameObject;
					eff.transform.parent = slot.m_tranEffectRoot;
					eff.transform.localPosition = new Vector3(0f, -0.5f, 0f);

					CEffectMgr.Instance.CreateClickEff(m_uiButtonAction.transform, true);
				}
					break;
				case 2:
				{
					CUIMsgBox.Show(CStringMgr.GetSString(
						CStringMgr.CONTENT.UI_MaxLev), 0);
				}
					break;
				case 0:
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
		else
		{
			// Purchase reply codes: 1 adds the tank at level 1, 0 opens recharge, and any other
			// code shows the unknown-error message.
			Server.Instance.SendToPlayer("tank_buy", new object[]{nActionTankID}, delegate(JSONNode json){
				int isSuccess = json["isSuccess"].AsInt;
				switch(isSuccess)
				{
				case 1:
				{
					CPlayerInfo.Instance.m_pBaseInfo.nMoney = json["nowCoin"].AsInt;
					CPlayerInfo.Instance.m_pBaseInfo.nGold = json["nowCash"].AsInt;
					CPlayerInfo.Instance.m_dlgBaseInfo();
					
					CPlayerInfo.Instance.AddNewTank(nActionTankID, 1);
					// Once the tank is added, HasTank passes for it while it is still current, so
					// SetCurTankID sends the toggle request and redraws the panel with owned-tank
					// stats.
					SetCurTankID(nCurTankID);

					CEffectMgr.Instance.CreateClickEff(m_uiButtonAction.transform, true);
				}
					break;
				case 0:
				{
					CUIGameMainMenu menu = CUIManager.Inst.GetUIComponent<CUIGameMainMenu>(CUIManager.EM_UIList.EM_UIList_GameMainMenu);
					menu.OnClickRecharge(null);
				}
					break;
				default:
					CUIMsgBox.Show(CStringMgr.GetSString(
						CStringMgr.CONTENT.Common_UnknownErr), 0);
					break;
				}
			});
		}
	}
	
	/// <summary>
	/// Ignored at index 0 or while a tween runs. The grid tweens over 0.1 seconds to the start
	/// position minus width times index; with a cell width of 200, index 2 moves it 400 left. The
	/// new slot root shows now; the old one is hidden in OnTweenOver.
	/// </summary>
	void OnClickLeft(GameObject go)
	{
		if (nCurIdx > 0 && bTweenAble)
		{
			SetPagePointShow(nCurIdx, false);
			nCurIdx -= 1;
			SetPagePointShow(nCurIdx, true);
			float dis = fGirdWidth * nCurIdx;
			Vector3 v = vGridStartPos - new Vector3(dis, 0f, 0f);
			TweenPosition tween = TweenPosition.Begin(m_uiGridTankSelect.gameObject, 0.1f, v);
			tween.onFinished.Clear();
			tween.onFinished.Add(new EventDelegate(OnTweenOver));
			bTweenAble = false;

			UIGrid.ST_GridItem item = m_uiGridTankSelect.GetItemByIdx(nCurIdx);
			CUITankSlot slot = item.ele.GetComponent<CUITankSlot>();
			slot.ShowRoot(true);

			nPreTankID = nCurTankID;
			nCurTankID = item.id;
		}
	}

	void OnClickRight(GameObject go)
	{
		// Mirrors OnClickLeft; the guard stops at the last item, nMaxCount - 1.
		if (nCurIdx < nMaxCount - 1 && bTweenAble)
		{
			SetPagePointShow(nCurIdx, false);
			nCurIdx += 1;
			SetPagePointShow(nCurIdx, true);
			float dis = fGirdWidth * nCurIdx;
			Vector3 v = vGridStartPos - new Vector3(dis, 0f, 0f);
			TweenPosition tween = TweenPosition.Begin(m_uiGridTankSelect.gameObject, 0.1f, v);
			tween.onFinished.Clear();
			tween.onFinished.Add(new EventDelegate(OnTweenOver));
			bTweenAble = false;

			UIGrid.ST_GridItem item = m_uiGridTankSelect.GetItemByIdx(nCurIdx);
			CUITankSlot slot = item.ele.GetComponent<CUITankSlot>();
			slot.ShowRoot(true);

			nPreTankID = nCurTankID;
			nCurTankID = item.id;
		}
	}

	/// <summary>
	/// Jumps the grid to the index without a tween, using the same offset formula as the click
	/// handlers.
	/// </summary>
	void SetGridCurIdx(int nIdx)
	{
		nCurIdx = nIdx;
		float dis = fGirdWidth * nIdx;
		m_uiGridTankSelect.transform.localPosition = vGridStartPos - new Vector3(dis, 0f, 0f);
	}

	/// <summary>
	/// Ownership is checked for nCurTankID, while the request and the refresh use nID; every caller
	/// in this class passes nCurTankID. The refresh runs at once, without waiting for the toggle
	/// reply.
	/// </summary>
	public void SetCurTankID(int nID)
	{
		if (CPlayerInfo.Instance.HasTank(nCurTankID))
		{
			Server.Instance.SendToPlayer("tank_toggle", new object[]{nID}, delegate(JSONNode json){
				int isSuccess = json["isSuccess"].AsInt;
				switch(isSuccess)
				{
				case 1:
				{
					CPlayerInfo.Instance.CurTank = nID;
					Debug.Log(CPlayerInfo.Instance.CurTank);
				}
					break;
				default:
					break;
				}
			});
		}
		RefreshTankInfo(nID);
	}

	/// <summary>
	/// Draws the level-1 table row first, after resetting every overlay sprite. For owned tanks it
	/// redraws HP and damage with level scaling, then shows the next-level preview and cost, or
	/// hides the action button at max level.
	/// </summary>
	public void RefreshTankInfo(int nID, bool bLvUp = false)
	{
		CTBLInfo.ST_Tank tank = CTBLInfo.Inst.GetTank(nID, 1);
		if (tank != null)
		{
			NGUITools.SetActive(m_uiSpriteNextLvHp.gameObject, false);
			NGUITools.SetActive(m_uiSpriteNextLvDmg.gameObject, false);
			
			foreach (UISprite sprite in m_uiSpriteHPLvUp)
			{
				NGUITools.SetActive(sprite.gameObject, false);
			}
			
			foreach (UISprite sprite in m_uiSpriteAtkLvUp)
			{
				NGUITools.SetActive(sprite.gameObject, false);
			}
			
			ShowHPBar(tank.nHP);
			ShowATKBar(tank.nDamage);
			// Inverted so a shorter cooldown fills more; if MAXATKCD were 2 and fAtkCD 0.5, the
			// bar would read 0.75.
			m_uiLabelAtkSpeed.value = (Constants.MAXATKCD - tank.fAtkCD) / Constants.MAXATKCD;
			m_uiLabelMoveSpeed.value = tank.fMoveSpeed / Constants.MAXMOVE;
			m_uiLabelBulletCount.value = tank.fAtkCD / Constants.MAXCOMMON;

			m_uiLabelNameL.text = "" + tank.strName;
			m_uiLabelLev.text = "";
			m_uiLabelNameR.text = "" + tank.strName;
			m_uiLabelDes.text = "" + tank.strDes;
			if (CPlayerInfo.Instance.HasTank(nID))
			{
				CPlayerInfo.CTankInfo info = CPlayerInfo.Instance.GetTankInfo(nID);
				if (info != null)
				{
					// Stats grow linearly per level: base HP 150 with a gain of 20 at level 3
					// gives 150 + 20 * 2 = 190.
					float fLvHp = (float)tank.nHP + tank.nHPLvUp * (info.nLev - 1);
					float fLvDmg = (float)tank.nDamage + tank.nDamageLvUp * (info.nLev - 1);

					int newHp = ShowHPBar((int)fLvHp);
					int newAtk = ShowATKBar((int)fLvDmg);

					if (info.nLev < tank.nMaxLev)
					{
						NGUITools.SetActive(m_uiSpriteNextLvHp.gameObject, true);
						NGUITools.SetActive(m_uiSpriteNextLvDmg.gameObject, true);

						int nlerp = 0, datklerp = 0;
						// The preview gain width is 190 times the gain over one segment; with
						// HPLERP 100 and a gain of 20 it is 38.
						int maxWidth = 190;
						if (newHp > 0)
						{
							int liulanghp = (int)fLvHp % Constants.HPLERP;
							if (liulanghp + tank.nHPLvUp < Constants.HPLERP)
								nlerp = ((int)fLvHp + tank.nHPLvUp) % Constants.HPLERP;
							else
								nlerp = Constants.HPLERP;

							int tlerpup = (int)(maxWidth * ((float)tank.nHPLvUp / Constants.HPLERP));

							// At least one full segment: the preview sits one depth below overlay
							// sprite newHp - 1, the partial one, so it shows only past that
							// sprite's end.
							m_uiSpriteNextLvHp.depth = m_uiSpriteHPLvUp[newHp -1].depth - 1;
							// With no remainder, sprite newHp - 1 stays hidden after the reset, so
							// the preview is just the gain width.
							if (liulanghp == 0)
								m_uiSpriteNextLvHp.width = tlerpup;
							else
								m_uiSpriteNextLvHp.width = m_uiSpriteHPLvUp[newHp - 1].width + tlerpup;
						}
						else
						{
							if ((int)fLvHp + tank.nHPLvUp < Constants.HPLERP)
								nlerp = (int)fLvHp + tank.nHPLvUp;
							else
								nlerp = Constants.HPLERP;

							int tlerpup = (int)(maxWidth * ((float)tank.nHPLvUp / Constants.HPLERP));
							// Below one segment, the preview sits under the slider foreground and
							// extends past its width.
							m_uiSpriteNextLvHp.depth = m_uiLabelHP.foreground.GetComponent<UISprite>().depth - 1;
							if ((int)fLvHp == Constants.HPLERP)
								m_uiSpriteNextLvHp.width = tlerpup;
							else
								m_uiSpriteNextLvHp.width = m_uiLabelHP.foreground.GetComponent<UISprite>().width + tlerpup;
						}





						// Damage preview follows the same layering and width rules as HP, using
						// ATKLERP and nDamageLvUp.
						if (newAtk > 0)
						{
							int liulangatk = (int)fLvDmg % Constants.ATKLERP;
							if (liulangatk + tank.nDamageLvUp < Constants.ATKLERP)
								datklerp = ((int)fLvDmg + tank.nDamageLvUp) % Constants.ATKLERP;
							else
								datklerp = Constants.ATKLERP;

							int tlerpup = (int)(maxWidth * ((float)tank.nDamageLvUp / Constants.ATKLERP));

							m_uiSpriteNextLvDmg.depth = m_uiSpriteAtkLvUp[newAtk -1].depth - 1;
							if (liulangatk == 0)
								m_uiSpriteNextLvDmg.width = tlerpup;
							else
								m_uiSpriteNextLvDmg.width = m_uiSpriteAtkLvUp[newAtk - 1].width + tlerpup;
						}
						else
						{
							if ((int)fLvDmg + tank.nDamageLvUp < Constants.ATKLERP)
								datklerp = (int)fLvDmg + tank.nDamageLvUp;
							else
								datklerp = Constants.ATKLERP;

							int tlerpup = (int)(maxWidth * ((float)tank.nDamageLvUp / Constants.ATKLERP));

							m_uiSpriteNextLvDmg.depth = m_uiLabelDamega.foreground.GetComponent<UISprite>().depth - 1;
							if ((int)fLvDmg == Constants.ATKLERP)
								m_uiSpriteNextLvDmg.width = tlerpup;
							else
								m_uiSpriteNextLvDmg.width = m_uiLabelDamega.foreground.GetComponent<UISprite>().width + tlerpup;
						}


						// Cost rises per level: base 100 with a step of 50 at level 3 gives 100 +
						// 2 * 50 = 200.
						int nCost = tank.nLvUpCost + (info.nLev - 1) * tank.nLvUpCostLerp;
						NGUITools.SetActive(m_uiButtonAction.gameObject, true);
						m_uiButtonInfo.text = string.Format(CStringMgr.GetSString(
							CStringMgr.CONTENT.Common_CostMoneyLvUp), nCost);
					}
					else
					{
						NGUITools.SetActive(m_uiButtonAction.gameObject, false);
					}
					m_uiLabelLev.text = "LV " + info.nLev + "/" + tank.nMaxLev;
				}
			}
			else
			{
				// For a tank the player lacks, the action button stays on so it can be bought.
				NGUITools.SetActive(m_uiButtonAction.gameObject, true);
				CTBLInfo.ST_PlayerTank pTank = CTBLInfo.Inst.GetPlayerTank(nID);
				Debug.Log(pTank.nCost);
			}
		}
	}

	/// <summary>
	/// Re-enables clicks, hides the previous tank's slot root looked up by id, then selects the
	/// current tank.
	/// </summary>
	void OnTweenOver()
	{
		bTweenAble = true;
		if (nPreTankID != 0)
		{
			UIGrid.ST_GridItem item = m_uiGridTankSelect.GetItem(nPreTankID);
			CUITankSlot slot = item.ele.GetComponent<CUITankSlot>();
			slot.ShowRoot(false);
		}
		SetCurTankID(nCurTankID);
	}

	/// <summary>
	/// Dots are centred on the root: 5 dots 50 apart start at -100, giving -100, -50, 0, 50 and
	/// 100. Needs nMaxCount and nCurIdx set first.
	/// </summary>
	public void InitPagePoint()
	{
		int nCount = nMaxCount;
		float fStart = -m_fPointWidth * (nCount - 1) / 2;
		for (int i = 0; i < nCount; ++i)
		{
			GameObject objPoint = Instantiate(m_objPointObj) as GameObject;
			NGUITools.SetActive(objPoint, true);
			objPoint.transform.parent = m_tranPointRoot;
			objPoint.transform.localScale = Vector3.one;
			objPoint.transform.localPosition = new Vector3(fStart + i * m_fPointWidth, 0f, 0f);

			CUIPagePoint point = objPoint.GetComponent<CUIPagePoint>();
			point.Show(i == nCurIdx);

			m_listPagePoints.Add(objPoint);
		}
	}

	/// <summary>
	/// nIdx must lie within the list built by InitPagePoint.
	/// </summary>
	public void SetPagePointShow(int nIdx, bool show)
	{
		GameObject obj = m_listPagePoints[nIdx];
		CUIPagePoint point = obj.GetComponent<CUIPagePoint>();
		point.Show(show);
	}


	/// <summary>
	/// Splits HP into full segments of HPLERP and a remainder. Below one segment only the slider
	/// fills; otherwise the slider is full, sprites 0 to nLv - 2 take full width and sprite nLv - 1
	/// takes the remainder fraction. With HPLERP 100 and 250 HP, that gives a full slider, a full
	/// sprite 0 and a half-width sprite 1, returning 2. Sprites are never hidden here; the caller
	/// resets them.
	/// </summary>
	private int ShowHPBar(int nHP)
	{
		int nLv = nHP / Constants.HPLERP;
		int liulang = nHP % Constants.HPLERP;
		if (nLv >= 1)
		{
			int i = 0;
			m_uiLabelHP.value = 1;
			
			int nWidth = m_uiLabelHP.foreground.GetComponent<UISprite>().width;
			for (i = 1; i < nLv; ++i)
			{
				NGUITools.SetActive(m_uiSpriteHPLvUp[i-1].gameObject, true);
				m_uiSpriteHPLvUp[i-1].width = nWidth;
			}
			if (liulang > 0)
			{
				NGUITools.SetActive(m_uiSpriteHPLvUp[i-1].gameObject, true);
				m_uiSpriteHPLvUp[i-1].width = (int)(nWidth * ((float)liulang / Constants.HPLERP));
			}
		}
		else
		{
			m_uiLabelHP.value = nHP / (float)Constants.HPLERP;
		}
		return nLv;
	}

	/// <summary>
	/// Same segment scheme as ShowHPBar, applied to damage with ATKLERP and the damage sprites.
	/// </summary>
	private int ShowATKBar(int nATK)
	{
		int nLv = nATK / Constants.ATKLERP;
		int liulang = nATK % Constants.ATKLERP;
		if (nLv >= 1)
		{
			int i = 0;
			m_uiLabelDamega.value = 1;
			int nWidth = m_uiLabelDamega.foreground.GetComponent<UISprite>().width;
			for (i = 1; i < nLv; ++i)
			{
				NGUITools.SetActive(m_uiSpriteAtkLvUp[i-1].gameObject, true);
				m_uiSpriteAtkLvUp[i-1].width = nWidth;
			}
			if (liulang > 0)
			{
				NGUITools.SetActive(m_uiSpriteAtkLvUp[i-1].gameObject, true);
				m_uiSpriteAtkLvUp[i-1].width = (int)(nWidth * ((float)liulang / Constants.ATKLERP));
			}
		}
		else
		{
			m_uiLabelDamega.value = nATK / (float)Constants.ATKLERP;
		}
		return nLv;
	}
}
