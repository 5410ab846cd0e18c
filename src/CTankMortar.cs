/*
 * Charges a mortar shot while fire is held. After fMinStorageTime a charge missile appears in
 * front of the tank and creeps outward; when homing shells are enabled, a radar also appears and
 * scales with the same distance. On release, OverContinueFire fires either a normal shot or a
 * charged shell at the missile's spot, plus homing shells at the nearest enemies inside that
 * distance. ContinueFire advances the charge timer and OnContinueFireUpdate moves the visuals.
 * ClearStorage removes them on every release, timeout, game over or death.
 */
using UnityEngine;

public class CTankMortar : CTankBase {
    public GameObject objMortarBullet;
    public GameObject objStorageMissile;
    public GameObject objRadar;

    /// <summary>
    /// Seconds of charge so far; zeroed on release and on timeout.
    /// </summary>
    protected float fCurStorageTime;
    /// <summary>
    /// Charge thresholds in seconds: the visuals appear at fMinStorageTime, the missile stops
    /// moving out at fPowStorageTime, and at fMaxStorageTime the charge is dropped.
    /// </summary>
    public float fMinStorageTime = 0.8f;
    public float fPowStorageTime = 3f;
    public float fMaxStorageTime = 5f;

    /// <summary>
    /// Distance of the charge missile from the tank. It is also the radar's scale and the radius of
    /// the homing search.
    /// </summary>
    protected float fMissileMoveDistance;
    public float fMissileSpeed = 2f;

    public float fNavigationRadius = 6f;
    /// <summary>
    /// Number of homing shells; zero also skips creating the radar.
    /// </summary>
    public int nNavigationCount = 2;

    protected GameObject objCurStorageMissile;
    GameObject objCurRadar;
    /// <summary>
    /// Cleared on timeout so ContinueFire ignores held fire until OverContinueFire re-enables it.
    /// </summary>
    protected bool bStorageEnable = true;
    protected override void OnContinueFireUpdate() {
        base.OnContinueFireUpdate();
        if (BattleScene.Instance != null && BattleScene.Instance.IsGameOver) {
            ClearStorage();
        }

        // The missile moves outward by fMissileSpeed per second of updates only while the timer is
        // below fPowStorageTime. For example, created at distance 1, it gains 2 units for each
        // such second.
        if (objCurStorageMissile != null && fCurStorageTime < fPowStorageTime) {
            fMissileMoveDistance += fMissileSpeed * Time.deltaTime;
            objCurStorageMissile.transform.position = transform.position + fMissileMoveDistance * transform.right + Vector3.up * 0.3f;
        }
        // The radar stays centred on the tank, and its scale tracks fMissileMoveDistance, the same
        // value later passed as the homing search radius.
        if (nNavigationCount != 0 && objCurRadar != null) {
            objCurRadar.transform.position = transform.position + Vector3.up * 0.5f;
            objCurRadar.transform.localScale = Vector3.one * fMissileMoveDistance;
        }
    }
    public override void ContinueFire() {
        if (!bStorageEnable) return;
        fCurStorageTime += Time.deltaTime;
        // The null check on objCurStorageMissile means the missile is created once per charge, not
        // once per frame.
        if (fCurStorageTime >= fMinStorageTime && objCurStorageMissile == null && objStorageMissile != null) {
            // 初始蓄力
            fMissileMoveDistance = 1f;
            objCurStorageMissile = Instantiate(objStorageMissile, transform.position + fMissileMoveDistance * transform.right + Vector3.up * 0.3f, transform.rotation) as GameObject;
            StorageEffectColor effect = objCurStorageMissile.GetComponent<StorageEffectColor>();
            // gradient gets the seconds from the visual's appearance to full power: 3 - 0.8 = 2.2
            // with the defaults.
            if (effect != null) effect.gradient = fPowStorageTime - fMinStorageTime;
            objCurStorageMissile.transform.parent = transform;

            if (nNavigationCount != 0) {
                objCurRadar = Instantiate(objRadar) as GameObject;
            }
        }
        // Holding past fMaxStorageTime drops the charge and zeroes the timer, so the release that
        // follows sees 0 and fires a normal shot through Fire().
        if (fCurStorageTime >= fMaxStorageTime) {
            // 强制持续开火
            bStorageEnable = false;
            fCurStorageTime = 0f;
            ClearStorage();
        }
    }

    public override void ForceContinueFire() {
        // The timer is set to exactly fMinStorageTime, so the strict test in OverContinueFire
        // sends a repeated forced call to Fire() rather than to the charged shot.
        fCurStorageTime = fMinStorageTime;
        if (m_bForceStorage) OverContinueFire();
        m_bForceStorage = true;
        // A random span between 0 and fMaxStorageTime - fMinStorageTime, which is 4.2 with the
        // defaults.
        m_fForceStorageTime = UnityEngine.Random.RandomRange(0, fMaxStorageTime - fMinStorageTime);
    }
    public override void OverContinueFire() {
        // Only a charge held longer than fMinStorageTime fires the charged shell and zeroes
        // m_fAtkCD; shorter presses fire normally.
        if (fCurStorageTime > fMinStorageTime) {
            FireStorageBullet();
            m_fAtkCD = 0;
        } else Fire();
        fCurStorageTime = 0f;
        ClearStorage();
        bStorageEnable = true;
    }
    protected virtual void FireStorageBullet() {
        // Without a charge missile there is no aim position, so nothing fires, not even the homing
        // shells.
        if (objMortarBullet == null || objCurStorageMissile == null) return;
        CreateBulletMortar(objCurStorageMissile.transform.position, null);

        // Homing shells search out to the missile's final distance from the tank.
        NavigationTraget(nNavigationCount, fMissileMoveDistance);
    }

    /// <summary>
    /// radius holds a squared distance, not a radius.
    /// </summary>
    public class Navigation {
        public float radius;
        public Transform traget;
    }
    /// <summary>
    /// Keeps up to count enemies inside radius, sorted nearest first by squared distance, by
    /// insertion into a fixed array. With count 2: an enemy at 9 fills slot 0; one at 4 shifts 9
    /// into slot 1 and takes slot 0; a third at 1 pushes 9 out. An equal distance goes after the
    /// existing entry.
    /// </summary>
    private void NavigationTraget(int count, float radius) {
        if (count < 1) return;
        Navigation[] navigations = new Navigation[count];
        foreach (CTankBase tank in CTankManager.Instance.Enemys.Values) {
            if (tank != null) {
                float sqr = (transform.position - tank.transform.position).sqrMagnitude;
                if (sqr < radius * radius) {
                    for (int i = 0; i < count; ++i) {
                        if (navigations[i] == null) {
                            navigations[i] = new Navigation();
                            navigations[i].radius = sqr;
                            navigations[i].traget = tank.transform;
                            break;
                        } else if (navigations[i].radius > sqr) {

                            // Shifts entries i..count-2 down one slot and drops the last. Filled
                            // slots run contiguously from 0, so nulls appear only at the tail.
                            for (int j = count - 2; j >= i; --j) {
                                if (navigations[j] == null) continue;
                                if (navigations[j + 1] == null) navigations[j + 1] = new Navigation();
                                navigations[j + 1].radius = navigations[j].radius;
                                navigations[j + 1].traget = navigations[j].traget;
                            }
                            navigations[i].radius = sqr;
                            navigations[i].traget = tank.transform;
                            break;
                        }
                    }
                }
            }
        }

        // One homing shell per kept target; the zero position goes unused because a target
        // transform is given.
        foreach (Navigation navigation in navigations) {
            if (navigation != null && navigation.traget != null) {
                CreateBulletMortar(Vector3.zero, navigation.traget);
            }
        }
    }
    private void CreateBulletMortar(Vector3 target, Transform transfTarget) {
        // Shells start 1.5 units above the tank whatever the aim point.
        GameObject newBullet = Instantiate(objMortarBullet, transform.position + Vector3.up * 1.5f, Quaternion.identity) as GameObject;
        CBulletMortar script = newBullet.GetComponent<CBulletMortar>();
        script.m_emBulletType = (CBullet.EM_BulletType)this.m_emType;
        script.m_nLevel = 1;
        script.m_pTank = this;
        // Damage is attack plus the skill bonus, with no power-up doubling.
        script.m_nDamage = m_nAtk + m_nSkillDamageAdt;
        script.m_bRandomPos = false;
        script.transfTarget = transfTarget;   // 目标方向
        // Position-aimed shells land on whole-number x and z, e.g. (3.6, y, -1.4) becomes (4, y,
        // -1), and a sign is placed there.
        if (transfTarget == null) {
            script.vTargetPos = target;
            script.vTargetPos.x = Mathf.RoundToInt(script.vTargetPos.x);
            script.vTargetPos.z = Mathf.RoundToInt(script.vTargetPos.z);
            script.CreateSign(script.vTargetPos);
        } else if (nNavigationCount < 2) {
            script.emBoomType = CBulletMortar.EM_BOOMTYPE.ONE;
        }
        m_listBullets.Add(script);
    }
    public override void Dead(bool real = false) {
        // The radar is not parented to the tank, so the charge is cleared before the base death
        // handling, as the other tanks do.
        ClearStorage();
        base.Dead(real);
    }

    void ClearStorage() {
        // Nulling both fields lets ContinueFire and OnContinueFireUpdate see that no charge
        // exists.
        if (objCurStorageMissile != null) {
            Destroy(objCurStorageMissile);
            objCurStorageMissile = null;
        }
        if (objCurRadar != null) {
            Destroy(objCurRadar);
            objCurRadar = null;
        }
    }
}
