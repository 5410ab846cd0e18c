/*
 * A bouncing shot like the cyclotron one that also splits when it reverses. ProcCollision handles
 * tanks, walls and opposing bullets the same way; on a Ground or Border hit ChangeCynDir turns it
 * around and, while nFission is above zero, clones the shot into two children flying at right
 * angles. Each child is registered in the firing tank's m_listBullets and runs its own OnInit on
 * Start, which resets its state to GO.
 */
using UnityEngine;

public class CBulletFissionCyclotron : CBullet
{
    public enum EM_STATE
    {
        GO,
        BACK,
    }
    [HideInInspector]
    public Vector3 vStartPos;
    /// <summary>
    /// Chooses whether split children keep bouncing: when set they get one less bounce than the
    /// parent, otherwise none.
    /// </summary>
    [HideInInspector]
    public bool bMulti;
    protected EM_STATE emState;
    protected Vector3 backPoint;
    [HideInInspector]
    public int nCyclotronLev = 1; //循环等级
    [HideInInspector]
    public int nFission = 1; //分裂数量

    protected override void OnMove()
    {
        switch (emState)
        {
            case EM_STATE.GO:
                if (Time.timeScale != 0)
                {
                    transform.localPosition = transform.localPosition + m_vDirection * m_fSpeed * Time.deltaTime;
                }
                break;
            case EM_STATE.BACK:
                if (Time.timeScale != 0)
                {
                    transform.localPosition = transform.localPosition + m_vDirection * m_fSpeed * Time.deltaTime;
                }
                break;
        }

    }

    protected override void OnInit()
    {
        transform.parent = BattleScene.Instance.ObjParent.transform;
        m_vDirection = Constants.GetDirectionByInt(m_nDirection);
        //出炮效果
        if (m_pMuzzleFire != null)
        {
            GameObject objExp = (GameObject)GameObject.Instantiate(m_pMuzzleFire, transform.position, transform.rotation);
            objExp.transform.parent = BattleScene.Instance.ObjParent.transform;
        }
        //如果有刚体, 直接设置子弹速度
        if (rigidbody != null)
        {
            rigidbody.AddForce(Constants.GetDirectionByInt(m_nDirection) * m_fSpeed, ForceMode.Impulse);
        }


        transform.transform.rotation = Quaternion.Euler(90, m_nDirection * 90 + 90, 0);

        CAudioManager.Inst.PlaySound(m_pSound);
        emState = EM_STATE.GO;
        vStartPos = transform.position;
    }


    protected override void ProcCollision(Collision collisionInfo)
    {
        bool bDestroy = false;
        //碰撞到子弹销毁
        CBullet pBullet = collisionInfo.gameObject.GetComponent<CBullet>();
        bDestroy = pBullet != null;
        //碰撞到墙销毁
        CTerrainBase pTerrain = collisionInfo.gameObject.GetComponent<CTerrainBase>();
        bDestroy = bDestroy || pTerrain != null;

        //碰撞到空
        bDestroy = bDestroy || collisionInfo.gameObject.GetComponent<Empty>() != null;

        if (!bDestroy)
        {
            //碰撞坦克
            CTankBase pTank = null;
            bDestroy = (pTank = collisionInfo.gameObject.GetComponent<CTankBase>()) != null;
            bDestroy = bDestroy && (int)pTank.m_emType != (int)m_emBulletType; //阵营分别
            if (bDestroy)
            {
                MakeEffect();
                pTank.OnHit(this);

            }
            else
            {

            }
        }
        else if (collisionInfo.collider.gameObject.layer == LayerMask.NameToLayer("Ground") ||
            collisionInfo.collider.gameObject.layer == LayerMask.NameToLayer("Border"))
        {


            MakeEffect();
            //碰撞改变方向
            if (nCyclotronLev <= 0)
            {
                Destory();
            }
            else
            {
                // ChangeCynDir runs before this decrement, so children inherit levels computed
                // from the value before this bounce.
                ChangeCynDir();
                nCyclotronLev--;
                emState = EM_STATE.GO;
            }
        }
        else if (collisionInfo.collider.gameObject.layer == LayerMask.NameToLayer("EnemyBullets") ||
            collisionInfo.collider.gameObject.layer == LayerMask.NameToLayer("Bullets"))
        {
            CBullet pOtherBullet = collisionInfo.collider.gameObject.GetComponent<CBullet>();
            if (pOtherBullet != null && pOtherBullet.m_emBulletType != m_emBulletType)
            {
                nCyclotronLev--;
                if (nCyclotronLev <= 0)
                {
                    MakeEffect();
                    Destory();
                }
            }
        }
    }

    /// <summary>
    /// 改变方向
    /// </summary>
    void ChangeCynDir()
    {
        m_nDirection = (m_nDirection + 2) % 4;
        m_vDirection = Constants.GetDirectionByInt(m_nDirection);
        transform.transform.rotation = Quaternion.Euler(90, m_nDirection * 90 + 90, 0);

        emState = EM_STATE.BACK;

        //光体设置方向
        if (rigidbody != null)
        {
            // Velocity is cleared first so the new impulse does not add onto the old motion.
            rigidbody.velocity = Vector3.zero;
            rigidbody.AddForce(m_vDirection * m_fSpeed, ForceMode.Impulse);
        }

        backPoint = transform.position;

        //分裂
        Vector3 vFissionPos = backPoint + m_vDirection * 0.2f;
        vFissionPos.x = Mathf.RoundToInt(vFissionPos.x);
        vFissionPos.z = Mathf.RoundToInt(vFissionPos.z);
        // With no splits left the shot only reverses.
        if (nFission <= 0) return;
        int[] direc = new int[2];
        // Plus one and plus three quarter turns give the two sides perpendicular to the new
        // heading, e.g. heading 0 yields 1 and 3.
        direc[0] = (m_nDirection + 1) % 4;
        direc[1] = (m_nDirection + 3) % 4;
        for(int i = 0; i < direc.Length; ++i)
        {
            // Cloning copies this shot, so fields not set below keep the parent's current values.
            GameObject bullet = (GameObject)GameObject.Instantiate(gameObject, vFissionPos, Quaternion.LookRotation(Constants.GetDirectionByInt(direc[i])));
            CBulletFissionCyclotron bulletCyc = bullet.GetComponent<CBulletFissionCyclotron>();
            bulletCyc.m_nDirection = direc[i];
            bulletCyc.m_emBulletType = m_emBulletType;
            bulletCyc.m_nLevel = m_nLevel;
            bulletCyc.bMulti = bMulti;
            // Example: a parent at level 2 with bMulti gives children 1; without bMulti they get 0
            // and are destroyed at their first wall.
            bulletCyc.nCyclotronLev = bMulti ? nCyclotronLev - 1: 0;
            bulletCyc.nFission = nFission - 1;
            bulletCyc.m_pTank = m_pTank;
            bulletCyc.m_fSpeed = m_fSpeed;
            // Damage falls by a quarter per generation and truncates, e.g. 10 becomes 7.
            bulletCyc.m_nDamage = (int)(m_nDamage * 0.75f);
            m_pTank.m_listBullets.Add(bulletCyc);
        }
    }
}
