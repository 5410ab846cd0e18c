/*
 * Charge-shot tank. Holding fire builds charge time, and past the minimum it shows a charge effect
 * and a bar. On release it fires either a leveled beam bullet or, after a short press, the normal
 * bullet. ContinueFire runs for each held call, OverContinueFire ends the hold and resets the
 * charge state, and ForceContinueFire drives the same cycle without input. The charge effect
 * object is destroyed by ClearStorage on release, on overcharge and on death.
 */
using UnityEngine;

public class CTankBeam : CTankBase {
	
    public GameObject objBeamBullet;
    public GameObject objStorageEffect;
    public Transform tranStoragePoint;
    /// <summary>
    /// Charge thresholds in seconds: the effect appears at the minimum, the bar reads full at the
    /// power time, and reaching the maximum cancels the charge.
    /// </summary>
    public float fMinStorageTime = 0.8f;
    public float fPowStorageTime = 3.2f;
    public float fMaxStorageTime = 5.0f;

    protected float fCurStorageTime = 0;
    protected bool bStorageEnable = true;
    protected GameObject objCurStorageEffect = null;
    protected int nBeamLev = 0;

    protected override void OnContinueFireUpdate() {
        base.OnContinueFireUpdate();
    }

    public override void ContinueFire() {
        if (!bStorageEnable) {
            return;
        }
        fCurStorageTime += Time.deltaTime;
        if (fCurStorageTime >= fMinStorageTime && objCurStorageEffect == null && objStorageEffect != null) {
            ShowStorageBar(true);
            objCurStorageEffect = GameObject.Instantiate(objStorageEffect, tranStoragePoint.position, tranStoragePoint.rotation) as GameObject;
            StorageEffectColor storageColor = objCurStorageEffect.GetComponent<StorageEffectColor>();
            if (storageColor != null) {
                storageColor.gradient = fPowStorageTime - fMinStorageTime;
            }
            objCurStorageEffect.transform.parent = tranStoragePoint;
        }
        if (fCurStorageTime >= fMinStorageTime) {
            // The bar fraction goes from 0 at the minimum to 1 at the power time and keeps rising
            // past 1 until the maximum; with the defaults, 2.0 s gives 1.2 / 2.4 = 0.5.
            SetStorageBarValue((fCurStorageTime - fMinStorageTime) / (fPowStorageTime - fMinStorageTime));
        }
        // On overcharge the charge is dropped and reset to zero, and further held calls add
        // nothing, so the later release sees no charge and fires a normal bullet.
        if (fCurStorageTime >= fMaxStorageTime) {
            bStorageEnable = false;
            fCurStorageTime = 0;
            ClearStorage();
            ShowStorageBar(false);
        }
    }

    public override void ForceContinueFire() {
        fCurStorageTime = fMinStorageTime;
        // A forced charge still in progress is released first; the time was just set to the
        // minimum, which is not above it, so that release fires a normal bullet.
        if (m_bForceStorage) {
            OverContinueFire();
        }
        m_bForceStorage = true;
        m_fForceStorageTime = Random.RandomRange(0f, fMaxStorageTime - fMinStorageTime);
    }
    
    public override void OverContinueFire() {
        if (fCurStorageTime > fMinStorageTime) {
            FireStorageBullet();
            // The cooldown restarts after a charged shot, so a normal Fire cannot follow at once.
            m_fAtkCD = 0f;
        } else {
            Fire();
        }
        fCurStorageTime = 0f;
        ClearStorage();
        bStorageEnable = true;
    }

    protected virtual void FireStorageBullet() {
        float lSpace = (fPowStorageTime - fMinStorageTime) / 3;
        // The level counts whole thirds of the minimum-to-power span and is clamped to 1..3; with
        // the defaults each third is 0.8 s, so 2.5 s gives 1.7 / 0.8 = 2.125, which is level 2.
        nBeamLev = (int)((fCurStorageTime - fMinStorageTime) / lSpace);
        nBeamLev = Mathf.Max(1, nBeamLev);
        nBeamLev = Mathf.Min(3, nBeamLev);
        if (objBeamBullet == null) {
            return;
        }
        Vector3 direction = Constants.GetDirectionByInt(m_nDirection);
        GameObject objBullet = GameObject.Instantiate(objBeamBullet, transform.position + Vector3.up * 0.5f, Quaternion.LookRotation(direction)) as GameObject;
        CBulletBeam bullet = objBullet.GetComponent<CBulletBeam>();
        bullet.m_nDirection = m_nDirection;
        bullet.m_emBulletType = (CBullet.EM_BulletType)m_emType;
        bullet.m_nLevel = nLev;
        bullet.m_pTank = this;
        int att = m_nAtk;
        bullet.m_nDamage = att + (m_fPowerUpTime > 0f ? att : 0);
        bullet.m_nDamage += m_nSkillDamageAdt;
        float underRate = 0;
        underRate += 0.2f * nBeamLev;
        // Each level adds 20% on top of the summed damage, so level 2 turns 100 into 140,
        // truncated to int.
        bullet.m_nDamage += (int)(underRate * bullet.m_nDamage);
		// The third argument grows by one per level: 3, 4 or 5.
		bullet.SetFrom(transform.position + direction * 0.6f + Vector3.up * 0.5f, direction, 3.0f + (nBeamLev - 1));
        m_listBullets.Add(bullet);
        ShowStorageBar(false);
    }

    public override void Dead(bool real = false) {
        ClearStorage();
        base.Dead(real);
    }

    private void ClearStorage() {
        if (objCurStorageEffect != null) {
            Destroy(objCurStorageEffect);
            objCurStorageEffect = null;
        }
    }

    public override void Fire() {
        if (!BattleScene.Instance.IsStarted()) {
            return;
        }

        // Fires only once the cooldown counter reaches m_fAtkSpeed divided by m_fBulletAdt, so a
        // larger divisor shortens the wait.
        if (m_fAtkCD < m_fAtkSpeed / m_fBulletAdt) {
            return;
        }
        m_fAtkCD = 0f;

        if (m_emState != EM_State.EM_State_Default) {
            return;
        }
        
        Vector3 direction = Constants.GetDirectionByInt(m_nDirection);
        GameObject objBullet = null;

        if (m_emType == EM_TankType.EM_TankType_Self) {
            objBullet = GameObject.Instantiate(m_objBullet, transform.position + direction * 0.1f + Vector3.up * 0.5f, Quaternion.identity) as GameObject;
        } else {
            objBullet = GameObject.Instantiate(m_objEnemyBullet, transform.position + direction * 0.1f + Vector3.up * 0.5f, Quaternion.identity) as GameObject;
        }

        Vector3 shootEffPos = transform.position + direction * 0.5f + Vector3.up * 0.5f;
        if (m_objShootEff != null) {
            GameObject objShootEff = GameObject.Instantiate(m_objShootEff, shootEffPos, Quaternion.identity) as GameObject;
            objShootEff.transform.parent = this.transform;
        }

        CBullet bullet = objBullet.GetComponent<CBullet>();
		bullet.m_nDirection = m_nDirection;
		bullet.m_emBulletType = (CBullet.EM_BulletType)m_emType;
		bullet.m_nLevel = m_pTankInfo.nLevel;
		bullet.m_pTank = this;
        int att = m_nAtk;
        bullet.m_nDamage = att + (m_fPowerUpTime > 0f ? att : 0);
        bullet.m_nDamage += m_nSkillDamageAdt;
		// Bullet speed is the table speed, plus 30% of it while powered up, plus the per-level
		// addition beyond level 1, plus a flat 5.
		bullet.m_fSpeed = m_pTankInfo.fAtkSpeed + (m_fPowerUpTime > 0f ? m_pTankInfo.fAtkSpeed * 0.3f : 0f) + m_pTankInfo.fAtkSpeedAdt * (nLev - 1) + 5.0f;

		m_listBullets.Add(bullet);
    }
}
