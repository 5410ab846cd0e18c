/*
 * Runs a boss built from towers. Each frame it lerps m_tranMoveTarget toward a local point picked
 * at random from m_vMovePos. Tower destructions reach CheckOver through the delegate set in Start;
 * when no towers remain the boss dies, and when the last boss falls every enemy is killed and the
 * battle may end. Fire effects from destroyed towers are parented to the moving target so they
 * travel with it.
 */
using UnityEngine;
using System.Collections.Generic;

public class CBossTrain : CTankBase {

	public CTerrainTower[] m_pTowers;
	public Vector3[] m_vMovePos;
	public Transform m_tranMoveTarget;
	public float m_fDirLerpTime = 5;
	public float m_fMoveTime = 2;
	public GameObject m_objFireEffect;
	public GameObject m_objTip;

	protected int nTowerCount;
	protected List<GameObject> m_listEffects = new List<GameObject>();
	protected List<GameObject> m_listTips = new List<GameObject> ();
	protected float fTipTime = 20;
	protected float fCurTipTime;
	
	// Use this for initialization
	void Start () {
		nTowerCount = m_pTowers.Length;
		foreach(var tower in m_pTowers)
		{
			tower.dlgDestroy = CheckOver;
		}

		ShowTips (true);
		fCurTipTime = fTipTime;

		m_fCurDirLerpTime = m_fDirLerpTime;
		// fCurMoveTime starts at 0, so until the first pick the lerp factor is 1 and the target is
		// held at the local origin.
		vTargetPos = Vector3.zero;
	}

	protected float m_fCurDirLerpTime;
	protected float fCurMoveTime;
	protected Vector3 vTargetPos;
	// Update is called once per frame
	void Update () {
		float dt = Time.deltaTime;

		if(m_fCurDirLerpTime > 0)
			m_fCurDirLerpTime -= dt;

		if(m_fCurDirLerpTime <= 0)
		{
			m_fCurDirLerpTime = m_fDirLerpTime;
			if(m_vMovePos.Length > 0)
			{
				int rand = UnityEngine.Random.Range(0, m_vMovePos.Length);
				vTargetPos = m_vMovePos[rand];
				fCurMoveTime = m_fMoveTime;
			}
		}

		fCurMoveTime -= dt;
		if(fCurMoveTime < 0)
			fCurMoveTime = 0;
		// rate falls from 1 to 0 over m_fMoveTime. With m_fMoveTime 2, half a second after a pick
		// the factor 1 - rate is 0.25. Since each frame lerps from the current position, the
		// target lands on the point exactly when the timer reaches 0.
		float rate = fCurMoveTime / m_fMoveTime;
		
		m_tranMoveTarget.localPosition = Vector3.Lerp(m_tranMoveTarget.localPosition, vTargetPos, 1 - rate);
	}

	public override void Dead(bool real = false)
	{
		m_emState = EM_State.EM_State_Dead;
		CTankManager.Instance.DestoryEnemy(this);
	}

	public void CheckOver(GameObject go)
	{
		nTowerCount--;
		CTerrainTower tower = go.GetComponent<CTerrainTower> ();
		if (m_objFireEffect != null && tower != null && tower.bCreateFireEffect) {
			Vector3 pos = go.transform.position;
			GameObject objFire = Instantiate (m_objFireEffect, pos, Quaternion.identity) as GameObject;
			objFire.transform.parent = m_tranMoveTarget;
			m_listEffects.Add (objFire);
		}
		// A tower destroyed after the count reaches zero calls Dead and lowers BossNum again.
		if (nTowerCount <= 0) {
			this.Dead();
			BattleScene.BossNum--;
			if(BattleScene.BossNum <= 0)
			{
				// Enemies are copied first because Dead can remove an enemy from the manager
				// (CBossTrain.Dead calls DestoryEnemy) while the collection would otherwise be
				// enumerated.
				List<CTankBase> enemyList = new List<CTankBase>();
				foreach(var enemy in CTankManager.Instance.Enemys)
				{
					enemyList.Add(enemy.Value);
				}
				foreach(var enemy in enemyList)
				{
					enemy.Dead();
				}

				if(BattleScene.Instance.IsOver())
				{
					BattleScene.Instance.GameOver(true);
				}
			}
		}
	}

	public override void ToggleTexture ()
	{
		
	}

	protected void ShowTips(bool show)
	{
		if (m_objTip == null)
			return;
		if (show)
		{
			for (int i = 0; i < m_pTowers.Length; ++i)
			{
				if (m_pTowers[i].m_TipPos == null)
					continue;
				GameObject objTip = Instantiate(m_objTip, m_pTowers[i].m_TipPos.position, Quaternion.identity) as GameObject;
				objTip.transform.parent = m_pTowers[i].m_TipPos;
				m_listTips.Add(objTip);
			}
		}
		else
		{
			foreach (var go in m_listTips)
			{
				NGUITools.SetActive(go, false);
			}
		}
	}
}
