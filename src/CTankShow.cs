/*
 * Plays a looping showcase of a tank in eight steps. It moves right, turns round, fires normal
 * shots, then charges and fires a charged shot, and repeats this facing the other way. Update
 * advances tickTime and runs the current step. Each step ends by calling ActiveNextEvent, which
 * wraps the enum and creates the charge effect for charge steps. SetTank picks the tank type and
 * star level that index the prefab arrays, and ReStart resets the cycle to its first step.
 */
using UnityEngine;

public class CTankShow : MonoBehaviour {
    [HideInInspector]
    public Transform shootPoint;          // 射击口
    [HideInInspector]
    public GameObject goShootEff;         // 当前射击特效
    public GameObject[] StorageEffect;
    public GameObject[] NormalBullet;
    public GameObject[] StorageBullet;
    /// <summary>
    /// Steps run in declaration order; MaxEvent only gives the wrap count.
    /// </summary>
    public enum Event {
        MoveRight,
        RotateLeft,
        FireLeft,
        StorageLeft,
        MoveLeft,
        RotateRight,
        FireRight,
        StorageRight,
        MaxEvent,
    }
    private bool bAtk;
    /// <summary>
    /// The tank travels between local x = -130 and 130 and turns between 0 and 180 degrees about y.
    /// </summary>
    private float LeftX = -130f;
    private float RightX = 130f;

    private float RotateR = 0;
    private float RotateL = 180f;
    
    private float tickTime = 0;                 // 计时器
    public float moveTime = 1f;
    public float rotateTime = 0.4f;
    /// <summary>
    /// Normal shots fire at each multiple of fireCD until fireTiem. With 0.5 and 1 that is two
    /// shots, the second in the frame the step ends.
    /// </summary>
    public float fireTiem = 1f;
    public float fireCD = 0.5f;
    private int fireCount = 1;

    /// <summary>
    /// Length of each charge step; the charged shot fires 1 s before its end.
    /// </summary>
    public float storageTime = 3f;
    private int rapidCount = 1;

    // 角色储存信息
    private int tankStar = 0;
    private CTankShowSlot.EM_STORGE emTankType = CTankShowSlot.EM_STORGE.NORMAL;

    GameObject currStorageEffect = null;

    private Event currEvent;

    void ActiveNextEvent() {
        fireCount = 1;
        currEvent++;
        tickTime = 0;
        // Wraps from StorageRight back to MoveRight, so the cycle repeats.
        currEvent = (Event)((int)currEvent % (int)Event.MaxEvent);
        // Entering a charge step re-arms the single charged shot and resets the rapid-shot
        // counter.
        if (currEvent == Event.StorageLeft || currEvent == Event.StorageRight) {
            rapidCount = 1;
            bAtk = true;
            CreateStorageEffect();
        }
    }
    public void ReStart() {
        // Starting from the last step makes ActiveNextEvent wrap to MoveRight with the tick reset.
        currEvent = Event.StorageRight;
        transform.localEulerAngles = Vector3.up * RotateR;
        ActiveNextEvent();
    }

    public void SetTank(CTBLInfo.ST_Tank tankInfo) {
        emTankType = (CTankShowSlot.EM_STORGE)tankInfo.nID;
        // Star level counts quality above 3, floored at 0, so quality 5 gives 2. It indexes
        // StorageEffect directly and picks one of three prefabs per tank type.
        tankStar = Mathf.Max(0, tankInfo.nQuality - 3);
        CheckShootPoint();
    }

    void Update() {
        tickTime += Time.deltaTime;
        switch (currEvent) {
            case Event.MoveRight:
                if (tickTime > moveTime) {
                    transform.localPosition = Vector3.right * RightX;
                    ActiveNextEvent();
                } else transform.localPosition = Vector3.right * Mathf.Lerp(LeftX, RightX, tickTime / moveTime);
                break;
            case Event.RotateLeft:
                if (tickTime > rotateTime) {         // 旋转到180
                    transform.localEulerAngles = Vector3.up * RotateL;
                    ActiveNextEvent();
                } else transform.localEulerAngles = Vector3.up * Mathf.Lerp(RotateR, RotateL, tickTime / rotateTime);
                break;
            case Event.FireLeft:
            case Event.FireRight:
                if (tickTime > fireCount * fireCD) {
                    ShootNormal();
                    fireCount++;
                }
                if (tickTime > fireTiem) ActiveNextEvent();
                break;
            case Event.StorageLeft:
            case Event.StorageRight:
                // bAtk limits the charged shot to once per step, at storageTime - 1 (2 s by
                // default).
                if (tickTime > storageTime - 1f && bAtk) {
                    bAtk = false;
                    ClearStorageEffect();
                    CreateStorageBullet();
                }
                if (emTankType == CTankShowSlot.EM_STORGE.RAPID) {
                    // Rapid tanks add a charged bullet every 0.2 s after the first, at about 2.2
                    // s, 2.4 s and so on, until the step ends at storageTime.
                    if (tickTime > storageTime - 1f + 0.2f * rapidCount) {
                        rapidCount++;
                        CreateStorageBullet();
                    }
                }

                if (tickTime > storageTime) ActiveNextEvent();
                break;
            case Event.MoveLeft:
                if (tickTime > moveTime) {      // 移动对头
                    transform.localPosition = Vector3.right * LeftX;
                    ActiveNextEvent();
                } else transform.localPosition = Vector3.right * Mathf.Lerp(RightX, LeftX, tickTime / moveTime);
                break;
            case Event.RotateRight:
                if (tickTime > rotateTime) {    // 旋转到0
                    transform.localEulerAngles = Vector3.up * RotateR;
                    ActiveNextEvent();
                } else transform.localEulerAngles = Vector3.up * Mathf.Lerp(RotateL, RotateR, tickTime / rotateTime);
                break;
        }
    }

    // 检测射击点
    void CheckShootPoint() {
    }

    // 创建蓄力子弹附魔
    void CreateStorageEffect() {
        if (StorageEffect[tankStar] == null) return;
        currStorageEffect = Instantiate(StorageEffect[tankStar]) as GameObject;
        // gradient spans storageTime - 1, the 2 s with defaults between the start of the charge
        // step and the charged shot.
        currStorageEffect.GetComponent<StorageEffectColor>().gradient = storageTime - 1f;
        currStorageEffect.transform.parent = shootPoint;
        currStorageEffect.transform.position = shootPoint.position;
        currStorageEffect.transform.localScale = Vector3.one * 0.3f;
        currStorageEffect.gameObject.layer = gameObject.layer;

        // 调整大小
        ParticleSystem[] allParticles = currStorageEffect.GetComponentsInChildren<ParticleSystem>(true);
        foreach (ParticleSystem all in allParticles) {
            all.startSize *= 0.5f;
        }
        // 改变层级
        Transform[] trans = currStorageEffect.GetComponentsInChildren<Transform>(true);
        foreach(Transform t in trans){
            t.gameObject.layer = gameObject.layer;
        }
    }

    // 清楚蓄力子弹附魔
    void ClearStorageEffect() {
        if (currStorageEffect != null) Destroy(currStorageEffect);
    }

    // 创建射击效果
    void CreateShootEffect() {
        if (goShootEff != null) {
            CheckShootPoint();
            GameObject obj = Instantiate(goShootEff) as GameObject;
            obj.transform.parent = shootPoint;
            obj.transform.position = shootPoint.position;
            obj.gameObject.layer = gameObject.layer;
            // 调整大小
            ParticleSystem[] allParticles = obj.GetComponentsInChildren<ParticleSystem>(true);
            foreach (ParticleSystem all in allParticles) {
                all.startSize *= 0.5f;
            }
            // 改变层级
            Transform[] trans = obj.GetComponentsInChildren<Transform>(true);
            foreach (Transform t in trans) {
                t.gameObject.layer = gameObject.layer;
            }
        }
    }

    // 射击普通子弹
    void ShootNormal() {
        CheckShootPoint();
        Vector3 vDirecion = (currEvent == Event.FireLeft ? Vector3.left : Vector3.right);
        // Prefabs are grouped three per tank type at index (type - 1) * 3 + star, so type value 2
        // with star 2 takes index 5.
        GameObject obj = Instantiate(NormalBullet[((int)emTankType - 1) * 3 + tankStar]) as GameObject;
        obj.transform.parent = shootPoint;
        obj.transform.localPosition = Vector3.zero;
        // Mortar bullets get fixed tilted angles per side instead of facing the travel direction.
        if (emTankType == CTankShowSlot.EM_STORGE.MOTAR) {
            if (currEvent == Event.FireLeft) obj.transform.localEulerAngles = new Vector3(0, 90, 276);
            else obj.transform.localEulerAngles = new Vector3(0, 90, 266);
        }
        else obj.transform.forward = vDirecion;
        obj.GetComponent<DestoryThinTimed>().m_fDestoryTime = moveTime;
        CTankShowBullet bulletScript = obj.GetComponent<CTankShowBullet>();
        bulletScript.m_vDirection = vDirecion;
        bulletScript.moveSpace = Space.World;
        bulletScript.m_fSpeed = 4f;

        // 改变层级
        Transform[] trans = obj.GetComponentsInChildren<Transform>(true);
        foreach (Transform t in trans) {
            t.gameObject.layer = gameObject.layer;
        }

        CreateShootEffect();
    }

    // 射击蓄力子弹
    protected void CreateStorageBullet() {
        CheckShootPoint();
        // Uses the same three-per-type indexing as ShootNormal.
        GameObject obj = Instantiate(StorageBullet[((int)emTankType - 1) * 3 + tankStar]) as GameObject;
        obj.transform.parent = shootPoint;
        obj.transform.localPosition = Vector3.zero;
        obj.gameObject.layer = gameObject.layer;
        obj.GetComponent<DestoryThinTimed>().m_fDestoryTime = moveTime;
        CTankShowBullet bulletScript = obj.GetComponent<CTankShowBullet>();
        bulletScript.m_vDirection = (currEvent == Event.StorageLeft ? Vector3.left : Vector3.right);
        bulletScript.moveSpace = Space.World;
        bulletScript.m_fSpeed = 5f;

        // 改变层级
        Transform[] trans = bulletScript.GetComponentsInChildren<Transform>(true);
        foreach (Transform t in trans) {
            t.gameObject.layer = gameObject.layer;
        }

        switch (emTankType) {
            case CTankShowSlot.EM_STORGE.NORMAL:
            case CTankShowSlot.EM_STORGE.CYCLOTRON:
                CreateShootEffect();
                bulletScript.transform.forward = bulletScript.m_vDirection;
                break;
            case CTankShowSlot.EM_STORGE.BEAM:
                // Casts the bullet component to CTankShowBulletBeam and draws the beam from the
                // shoot point to one unit ahead.
                CTankShowBulletBeam beamScript = bulletScript as CTankShowBulletBeam;
                beamScript.SetFrom(shootPoint.position, shootPoint.position + bulletScript.m_vDirection);
                break;
            case CTankShowSlot.EM_STORGE.RAPID:
                CreateShootEffect();
                // Random.Range with ints excludes the upper bound, so the vertical offset runs
                // from -0.20 to 0.19.
                float randomV = UnityEngine.Random.Range(-20, 20);
                obj.transform.localPosition += new Vector3(0f, randomV / 100, 0f);
                break;
            case CTankShowSlot.EM_STORGE.MOTAR:
                CreateShootEffect();
                CTankShowBulletMortar motarScript = bulletScript as CTankShowBulletMortar;
                motarScript.m_fSpeed = 20f;
                // The mortar shell aims at a point 0.63 ahead of and 0.2 below the shoot point.
                motarScript.SetTargetPos(shootPoint.position + bulletScript.m_vDirection * 0.63f - shootPoint.up * 0.2f);
                break;
        }
    }
}
