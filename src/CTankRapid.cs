/*
 * Charged firing for the rapid tank. It shares the basic tank's charge timer, effect and bar, but
 * a release starts a timed burst instead of a bullet count. FireStorageBullet sets fStorageAtkTime
 * to 1 s, or to fMaxStorageAtkTime past fPowStorageTime. OnContinueFireUpdate then fires
 * scattered, weak bullets at a fixed interval until that time runs out.
 */
using UnityEngine;

public class CTankRapid : CTankBase {
    public GameObject objRapidlBullet;

    public GameObject objStorageEffect;
    public Transform tranStoragePoint;

    public float fMinStorageTime = 0.8f;
    public float fPowStorageTime = 2f;
    public float fMaxStorageTime = 5f;

    /// <summary>
    /// Burst length in seconds when the charge went beyond fPowStorageTime.
    /// </summary>
    public float fMaxStorageAtkTime = 3f;

    protected float fCurStorageTime;
    protected GameObject objCurStorageEffect;
    protected bool bStorageEnable = true;
    protected override void OnContinueFireUpdate() {
        if (fStorageAtkTime > 0) {
            // Burst time counts down before the prefab check, so a missing prefab still ends the
            // burst on schedule.
            fStorageAtkTime -= Time.deltaTime;
            fStorageAtkCD += Time.deltaTime;
            // Same interval as the basic tank: m_fAtkSpeed / 4 / m_fBulletAdt, 0.25 s with both at
            // 1.
            if (fStorageAtkCD >= m_fAtkSpeed / 4 / m_fBulletAdt) {       // 蓄力快速射击
                if (objRapidlBullet == null) return;
                Vector3 dir = Constants.GetDirectionByInt(m_nDirection);
                // crossDir is horizontal and perpendicular to the firing direction; the offset
                // rate - 0.15 spreads bullets up to 0.15 units to either side.
                Vector3 crossDir = Vector3.Cross(Vector3.up, dir);
                float rate = UnityEngine.Random.Range(0f, 0.3f);
                GameObject obj = Instantiate(objRapidlBullet, transform.position + dir * 0.5f + (rate - 0.15f) * crossDir + Vector3.up * 0.5f, Quaternion.LookRotation(dir)) as GameObject;
                CBullet script = obj.GetComponent<CBullet>();
                script.m_nDirection = this.m_nDirection;
                script.m_emBulletType = (CBullet.EM_BulletType)this.m_emType;
                script.m_nLevel = m_pTankInfo.nLevel;
                script.m_pTank = this;
                // Each bullet deals 30% of attack, truncated, doubled during power-up, plus the
                // skill bonus: attack 10 gives 3, or 6 when powered.
                int tempRapidAtk = (int)(m_nAtk * 0.3f);
                script.m_nDamage = tempRapidAtk + (m_fPowerUpTime > 0 ? tempRapidAtk : 0);
                script.m_nDamage += m_nSkillDamageAdt;
                // The flat speed bonus here is 5.5.
                script.m_fSpeed = m_pTankInfo.fAtkSpeed + (m_fPowerUpTime > 0 ? m_pTankInfo.fAtkSpeed * 0.3f : 0) + m_pTankInfo.fAtkSpeedAdt * (nLev - 1) + 5.5f;
                script.bHitToTerrain = true;
                script.m_HitCount = 1;
                m_listBullets.Add(script);
                fStorageAtkCD = 0f;
            }
        }
    }

    public override void ContinueFire() {
        if (!bStorageEnable) return;
        fCurStorageTime += Time.deltaTime;
        if (fCurStorageTime >= fMinStorageTime && objCurStorageEffect == null && objStorageEffect != null) {
            ShowStorageBar(true);

            objCurStorageEffect = Instantiate(objStorageEffect, tranStoragePoint.position, tranStoragePoint.rotation) as GameObject;
            StorageEffectColor effect = objCurStorageEffect.GetComponent<StorageEffectColor>();
            if (effect != null) effect.gradient = fPowStorageTime - fMinStorageTime;
            objCurStorageEffect.transform.parent = tranStoragePoint;
        }

        if (fCurStorageTime >= fMinStorageTime) {
            // Bar fraction, e.g. 0.5 at 1.4 s with defaults 0.8 and 2.
            SetStorageBarValue((fCurStorageTime - fMinStorageTime) / (fPowStorageTime - fMinStorageTime));
        }

        if (fCurStorageTime >= fMaxStorageTime) {
            // 强制持续开火
            bStorageEnable = false;
            fCurStorageTime = 0f;
            ClearStorage();
            ShowStorageBar(false);
        }
    }

    public override void ForceContinueFire() {
        // A timer of exactly fMinStorageTime fails the strict test in OverContinueFire, so a
        // repeated forced call fires normally.
        fCurStorageTime = fMinStorageTime;
        if (m_bForceStorage) {
            OverContinueFire();
            m_fAtkCD = 0f;
        }
        m_bForceStorage = true;
        m_fForceStorageTime = UnityEngine.Random.RandomRange(0, fMaxStorageTime - fMinStorageTime);
    }
    public override void OverContinueFire() {
        if (fCurStorageTime > fMinStorageTime) FireStorageBullet();
        else Fire();
        fCurStorageTime = 0f;
        ClearStorage();
        bStorageEnable = true;
    }

    protected float fStorageAtkTime;
    protected float fStorageAtkCD;
    protected virtual void FireStorageBullet() {
        // Short charges give a 1 s burst. The cooldown preset of m_fAtkSpeed/3 lets the first shot
        // come early.
        if (fCurStorageTime <= fPowStorageTime) fStorageAtkTime = 1f;
        else fStorageAtkTime = fMaxStorageAtkTime;
        fStorageAtkCD = m_fAtkSpeed / 3;

        ShowStorageBar(false);
    }
    public override void Dead(bool real = false) {
        ClearStorage();
        base.Dead(real);
    }

    void ClearStorage() {
        if (objCurStorageEffect != null) {
            Destroy(objCurStorageEffect);
            objCurStorageEffect = null;
        }
    }
}
