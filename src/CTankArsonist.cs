/*
 * Implements a charge-up weapon. While fire is held, ContinueFire adds up time; after
 * fMinStorageTime it spawns a charge effect, shows a bar and enters a storage stage in which
 * OnContinueFireUpdate streams weaker rapid bullets. On release, OverContinueFire fires one normal
 * shot only if the hold was shorter than the minimum, then resets all charge state. Game over also
 * resets that state and blocks charging until the next release re-enables it.
 */
using UnityEngine;

public class CTankArsonist : CTankBase {
	
	public GameObject objRapidlBullet;
	public GameObject objStorageEffect;
	public Transform tranStoragePoint;
	
	protected float fCurStorageTime;
	protected GameObject objRapidlBulletEffect;
	
	public float fMinStorageTime = .8f;
	public float fPowStorageTime = 3.2f;
	public float fMaxStorageTime = 5;
	
	protected float fStorageAtkCD;
	protected int nStorageLev;

	private bool storageStage = false;
	protected bool bStorageEnable = true;	// 避免停火后同屏按钮按下继续累计蓄力

	protected override void OnContinueFireUpdate()
	{
		base.OnContinueFireUpdate ();
		if (storageStage)
		{
			UpdateStorageBullet();
		}
		if (BattleScene.Instance.IsGameOver) {
			bStorageEnable = false;
			fCurStorageTime = 0;
			ClearStorage ();
			ShowStorageBar (false);
			storageStage = false;
		}
	}

	//蓄能开关
	public override void ContinueFire ()
	{
		if (!bStorageEnable)
			return;
		
		fCurStorageTime += Time.deltaTime;
		
		// The null check on the effect makes this setup run once per hold.
		if (fCurStorageTime >= fMinStorageTime
		    && objStorageEffect != null
		    && objRapidlBulletEffect == null)
		{
			ShowStorageBar(true);
			CreateStorage ();
			storageStage = true;
		}
		if (fCurStorageTime >= fMinStorageTime)
		{
			// With the defaults 0.8 and 3.2, a 2.0 s hold gives (2.0 - 0.8) / 2.4 = 0.5; the value
			// passes 1 after 3.2 s.
			SetStorageBarValue ((fCurStorageTime - fMinStorageTime)
			                    / (fPowStorageTime - fMinStorageTime));
		}
	}

	public override void OverContinueFire ()
	{
		// A hold past the minimum fires nothing on release, because its shots came from the rapid
		// stream.
		if (fCurStorageTime < fMinStorageTime) {
			this.Fire();
		}
		fCurStorageTime = 0;
		ClearStorage();
		ShowStorageBar (false);
		bStorageEnable = true;
		storageStage = false;
	}
	
	private void UpdateStorageBullet()
	{
		float lev_range = (fPowStorageTime - fMinStorageTime) / 3;
		
		// Each level spans a third of the charge window, 0.8 s by default. At 2.5 s, (2.5 - 0.8) /
		// 0.8 = 2.1 gives level 2; the clamp raises the first window to 1 and caps long holds at
		// 3.
		nStorageLev = (int)((fCurStorageTime - fMinStorageTime) / lev_range);
		nStorageLev = Mathf.Max(1, nStorageLev);
		nStorageLev = Mathf.Min(3, nStorageLev);
		fStorageAtkCD += Time.deltaTime;
		// The interval shrinks with level: with m_fAtkSpeed 1 and m_fBulletAdt 1 it is 1 / 4 =
		// 0.25 s at level 1 and 1 / 5 = 0.2 s at level 3.
		if(fStorageAtkCD >= m_fAtkSpeed / (3.5f + 0.5f* nStorageLev) / m_fBulletAdt)
		{
			if(objRapidlBullet == null)
				return;
			
			Vector3 dir = Constants.GetDirectionByInt(m_nDirection);
			Vector3 crossDir = Vector3.Cross(Vector3.up, dir);
			float rate = UnityEngine.Random.Range(0, 0.3f);
			// The spawn point is jittered sideways by -0.15 to 0.15 along the axis perpendicular
			// to both up and dir.
			GameObject go = Instantiate(objRapidlBullet, transform.position + dir * 0.5f + (rate- 0.15f)*crossDir+ Vector3.up*0.5f, Quaternion.LookRotation(dir)) as GameObject;
			CBullet bullet = go.GetComponent<CBullet>();
			bullet.m_nDirection = m_nDirection;
			bullet.m_emBulletType = (CBullet.EM_BulletType)m_emType;
			bullet.m_nLevel = m_pTankInfo.nLevel;
			bullet.m_pTank = this;
			// Rapid shots deal 30% of attack, truncated, and double that during power-up: m_nAtk
			// 25 gives 7, or 14.
			int atk = (int)(m_nAtk * 0.3f);
			bullet.m_nDamage = atk + (m_fPowerUpTime > 0? atk : 0);
			bullet.m_nDamage += m_nSkillDamageAdt;
			bullet.m_fSpeed = m_pTankInfo.fAtkSpeed + 
				(m_fPowerUpTime > 0? m_pTankInfo.fAtkSpeed*0.3f: 0)+
					m_pTankInfo.fAtkSpeedAdt * (nLev - 1) + 5.5f;
			
			bullet.bHitToTerrain = true;
			bullet.m_HitCount = 1;
			m_listBullets.Add(bullet);
			
			fStorageAtkCD = 0;
		}
	}

	protected virtual void FireStorageBullet()
	{
		float lev_range = (fPowStorageTime - fMinStorageTime) / 3;
		
		// Same clamped level formula as UpdateStorageBullet, computed without firing anything.
		nStorageLev = (int)((fCurStorageTime - fMinStorageTime) / lev_range);

		nStorageLev = Mathf.Max(1, nStorageLev);
		nStorageLev = Mathf.Min(3, nStorageLev);
	}
	
	public override void Dead(bool real = false)
	{
		base.Dead(real);
	}
	
	private void CreateStorage()
	{
		objRapidlBulletEffect = Instantiate(objStorageEffect, tranStoragePoint.position, tranStoragePoint.rotation) as GameObject;
		objRapidlBulletEffect.transform.parent = tranStoragePoint;
	}
	
	private void ClearStorage()
	{
		if(objRapidlBulletEffect != null)
		{
			Destroy(objRapidlBulletEffect);
			objRapidlBulletEffect = null;
		}
	}
	
	public override void Fire()
	{
		if(!BattleScene.Instance.IsStarted())
		{
			return;
		}
		if(m_fAtkCD < m_fAtkSpeed/m_fBulletAdt)
		{
			return;
		}
		// The cooldown is reset before the state check, so a tank that is not in the default state
		// uses up its cooldown without firing.
		m_fAtkCD = 0;

		if(m_emState != EM_State.EM_State_Default)
			return;

		Vector3 dir = Constants.GetDirectionByInt(m_nDirection);

		Vector3 beginPos = transform.position + dir * 0.5f + Vector3.up*0.5f;
		GameObject go = null;
		if(m_emType == EM_TankType.EM_TankType_Self)
		{
			go = Instantiate(m_objBullet, beginPos, Quaternion.identity) as GameObject;
		}
		else
		{
			go = Instantiate(m_objEnemyBullet, beginPos, Quaternion.identity) as GameObject;
		}
		
		if(m_objShootEff != null)
		{
			GameObject shoot = Instantiate(m_objShootEff, beginPos, Quaternion.identity) as GameObject;
			shoot.transform.parent = transform;
		}

		CBullet bullet = go.GetComponent<CBullet>();
		bullet.m_nDirection = m_nDirection;
		bullet.m_emBulletType = (CBullet.EM_BulletType)m_emType;
		bullet.m_nLevel = m_pTankInfo.nLevel;
		bullet.m_pTank = this;
		int atk = m_nAtk;
		// Power-up adds half of attack, truncated, so m_nAtk 25 gives 25 + 12 = 37 before the
		// skill bonus.
		bullet.m_nDamage = atk + (m_fPowerUpTime > 0? (int)(atk*0.5f) : 0);
		bullet.m_nDamage += m_nSkillDamageAdt;
		bullet.m_fSpeed = m_pTankInfo.fAtkSpeed + 
			(m_fPowerUpTime > 0? m_pTankInfo.fAtkSpeed*0.3f: 0)+
			m_pTankInfo.fAtkSpeedAdt * (nLev - 1) + 5f;

		m_listBullets.Add(bullet);
	}
}
