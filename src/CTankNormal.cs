/*
 * Charged firing for the basic tank. Holding fire past fMinStorageTime shows a charge effect at
 * tranStoragePoint and a bar filling toward fPowStorageTime. On release, a short press calls
 * Fire(). A longer charge queues one bullet, or nMaxStorageBullet if held beyond fPowStorageTime,
 * and OnContinueFireUpdate spends that queue one bullet per interval. Holding to fMaxStorageTime
 * cancels the charge.
 */
using UnityEngine;

public class CTankNormal : CTankBase {
    public GameObject objNormalBullet;

    public GameObject objStorageEffect;
    public Transform tranStoragePoint;

    public float fMinStorageTime = 0.8f;
    public float fPowStorageTime = 2f;
    public float fMaxStorageTime = 5f;

    public int nMaxStorageBullet = 1;   // 蓄力最多发射的子弹数量

    protected float fCurStorageTime;
    protected GameObject objCurStorageEffect;
    protected bool bStorageEnable = true;
    protected override void OnContinueFireUpdate() {
        if (nStorageCount > 0) {
            fStorageAtkCD += Time.deltaTime;
            // The interval is a quarter of m_fAtkSpeed divided by m_fBulletAdt; with 1 and 1 that
            // is 0.25 s. FireStorageBullet presets the timer to m_fAtkSpeed/3, which in that case
            // is already past the threshold, so the first queued bullet leaves on the next update.
            if (fStorageAtkCD >= m_fAtkSpeed / 4 / m_fBulletAdt) {       // 蓄力快速射击
                // With no prefab the queue is left untouched.
                if (objNormalBullet == null) return;
                Vector3 dir = Constants.GetDirectionByInt(m_nDirection);
                GameObject obj = Instantiate(objNormalBullet, transform.position + dir * 0.5f + Vector3.up * 0.5f, Quaternion.LookRotation(dir)) as GameObject;
                CBullet script = obj.GetComponent<CBullet>();
                script.m_nDirection = this.m_nDirection;
                script.m_emBulletType = (CBullet.EM_BulletType)this.m_emType;
                script.m_nLevel = m_pTankInfo.nLevel;
                script.m_pTank = this;
                int tempNormalAtk = m_nAtk;
                // Damage doubles attack while m_fPowerUpTime is positive, adds the skill bonus,
                // then scales by 1.5 and truncates. Attack 10, powered, with bonus 2 gives (20 +
                // 2) * 1.5 = 33.
                script.m_nDamage = tempNormalAtk + (m_fPowerUpTime > 0 ? tempNormalAtk : 0);
                script.m_nDamage += m_nSkillDamageAdt;
                script.m_nDamage = (int)(script.m_nDamage * 1.5f);
                // Speed adds 30% during power-up, a per-level bonus above level 1, and a flat 5.
                script.m_fSpeed = m_pTankInfo.fAtkSpeed + (m_fPowerUpTime > 0 ? m_pTankInfo.fAtkSpeed * 0.3f : 0) + m_pTankInfo.fAtkSpeedAdt * (nLev - 1) + 5f;
                if (m_objShootEff != null) {
                    GameObject objShootEff = Instantiate(m_objShootEff, transform.position + dir * 0.5f + Vector3.up * 0.5f, Quaternion.identity) as GameObject;
                    objShootEff.transform.parent = transform;
                }
                m_listBullets.Add(script);
                nStorageCount -= 1;
                fStorageAtkCD = 0f;
            }
        }
    }

    public override void ForceContinueFire() {
        // Setting the timer to exactly fMinStorageTime makes a repeated forced call fire normally,
        // since OverContinueFire needs a strictly greater value.
        fCurStorageTime = fMinStorageTime;
        if (m_bForceStorage) {
            OverContinueFire();
            m_fAtkCD = 0f;
        }
        m_bForceStorage = true;
        m_fForceStorageTime = UnityEngine.Random.RandomRange(0, fMaxStorageTime - fMinStorageTime);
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
            // Bar fraction with defaults 0.8 and 2: 1.4 s gives 0.5 and 2 s gives 1, and it keeps
            // rising past 1 while held.
            SetStorageBarValue((fCurStorageTime - fMinStorageTime) / (fPowStorageTime - fMinStorageTime));
        }

        // After a timeout, the zeroed timer and disabled flag make the next release fire normally.
        if (fCurStorageTime >= fMaxStorageTime) {
            // 强制持续开火
            bStorageEnable = false;
            fCurStorageTime = 0f;
            ClearStorage();
            ShowStorageBar(false);
        }
    }
    public override void OverContinueFire() {
        if (fCurStorageTime > fMinStorageTime) FireStorageBullet();
        else Fire();
        fCurStorageTime = 0f;
        ClearStorage();
        bStorageEnable = true;
    }

    protected int nStorageCount;
    protected float fStorageAtkCD;
    protected virtual void FireStorageBullet() {
        // A charge at or below fPowStorageTime queues one bullet; beyond it, nMaxStorageBullet.
        if (fCurStorageTime <= fPowStorageTime) nStorageCount = 1;
        else nStorageCount = nMaxStorageBullet;
        fStorageAtkCD = m_fAtkSpeed / 3;

        ShowStorageBar(false);
    }

    public override void Dead(bool real = false) {
        // Removes the charge effect before the base death handling.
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
