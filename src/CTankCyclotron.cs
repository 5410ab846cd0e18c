/*
 * Charge-shot tank with the same hold, release and force cycle as the beam tank, but its charged
 * shot spawns a fission cyclotron bullet at 80% damage. The charge effect is owned here and
 * destroyed on release, on overcharge and on death.
 */
using UnityEngine;

public class CTankCyclotron : CTankBase {
	
    public GameObject objCyclotronBullet;
    public GameObject objStorageEffect;
    /// <summary>
    /// Copied onto each charged bullet; a value above 1 also sets the bullet's multi flag.
    /// </summary>
    public int nFission;
    public Transform tranStoragePoint;
    public float fMinStorageTime = 0.8f;
    /// <summary>
    /// A shorter power time than the beam tank: the bar fills 1.2 s past the minimum, and each
    /// level third is 0.4 s.
    /// </summary>
    public float fPowStorageTime = 2f;
    public float fMaxStorageTime = 5.0f;

    protected float fCurStorageTime = 0;
    protected bool bStorageEnable = true;
    protected GameObject objCurStorageEffect = null;
    protected int nCyclotronLev = 0;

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
            SetStorageBarValue((fCurStorageTime - fMinStorageTime) / (fPowStorageTime - fMinStorageTime));
        }
        // Overcharge cancels the charge and blocks further charging, so the next release fires a
        // normal bullet.
        if (fCurStorageTime >= fMaxStorageTime) {
            bStorageEnable = false;
            fCurStorageTime = 0;
            ClearStorage();
            ShowStorageBar(false);
        }
    }

    public override void ForceContinueFire() {
        fCurStorageTime = fMinStorageTime;
        if (m_bForceStorage) {
            // Releases a forced charge still in progress; at exactly the minimum this fires a
            // normal bullet.
            OverContinueFire();
        }
        m_bForceStorage = true;
        m_fForceStorageTime = Random.RandomRange(0f, fMaxStorageTime - fMinStorageTime);
    }
    
    public override void OverContinueFire() {
        if (fCurStorageTime > fMinStorageTime) {
            FireStorageBullet();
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
        // The level counts whole thirds of the span, clamped to 1..3: 1.5 s gives 0.7 / 0.4 =
        // 1.75, which is level 1, and 1.7 s gives 2.25, which is level 2.
        nCyclotronLev = (int)((fCurStorageTime - fMinStorageTime) / lSpace);
        nCyclotronLev = Mathf.Max(1, nCyclotronLev);
        nCyclotronLev = Mathf.Min(3, nCyclotronLev);
        if (objCyclotronBullet == null) {
            return;
        }
        Vector3 direction = Constants.GetDirectionByInt(m_nDirection);
        GameObject objBullet = GameObject.Instantiate(objCyclotronBullet, transform.position + Vector3.up * 0.5f, Quaternion.LookRotation(direction)) as GameObject;
        CBulletFissionCyclotron bullet = objBullet.GetComponent<CBulletFissionCyclotron>();
        bullet.nCyclotronLev = nCyclotronLev;
        bullet.nFission = nFission;
        bullet.bMulti = nFission > 1;
        bullet.m_nDirection = m_nDirection;
        bullet.m_emBulletType = (CBullet.EM_BulletType)m_emType;
        bullet.m_nLevel = m_pTankInfo.nLevel;
        bullet.m_pTank = this;
        int att = m_nAtk;
        bullet.m_nDamage = att + (m_fPowerUpTime > 0f ? att : 0);
        bullet.m_nDamage += m_nSkillDamageAdt;
        // The speed formula matches the beam tank's normal shot: table speed, a 30% power-up
        // bonus, per-level addition and a flat 5.
        bullet.m_fSpeed = m_pTankInfo.fAtkSpeed + (m_fPowerUpTime > 0f ? m_pTankInfo.fAtkSpeed * 0.3f : 0f) + m_pTankInfo.fAtkSpeedAdt * (nLev - 1) + 5.0f;
        float underRate = 0.8f;
        // After the power-up and skill additions, charged damage is cut to 80% and truncated, so
        // 100 becomes 80.
        bullet.m_nDamage = (int)(underRate * bullet.m_nDamage);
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
}
