/*
 * A shot that bounces back from ground and border hits a limited number of times. OnInit adds the
 * GO state and the start position to the base setup, and OnMove moves straight in both states.
 * ProcCollision damages enemy tanks without destroying the shot, reverses it on Ground or Border
 * layers while nCyclotronLev is above zero, and wears the level down when opposing bullets hit it.
 */
using UnityEngine;

public class CBulletCyclotron : CBullet
{
    public enum EM_STATE
    {
        GO,
        BACK,
    }
    [HideInInspector]
    public Vector3 vStartPos; 
    protected EM_STATE emState;
    protected Vector3 backPoint;
    [HideInInspector]
    public int nCyclotronLev = 1; //循环等级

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
        // Bullets, terrain and Empty objects set bDestroy, which here only routes to the layer
        // checks below instead of destroying.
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
                // The shot keeps flying after hitting a tank, so one shot can strike several
                // tanks.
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
                ChangeCynDir();
                nCyclotronLev--;
                // ChangeCynDir marks BACK, but the state returns to GO here; both states move the
                // same way.
                emState = EM_STATE.GO;
            }
        }
        else if(collisionInfo.collider.gameObject.layer == LayerMask.NameToLayer("EnemyBullets") ||
            collisionInfo.collider.gameObject.layer == LayerMask.NameToLayer("Bullets"))
        {
            CBullet pOtherBullet = collisionInfo.collider.gameObject.GetComponent<CBullet>();
            if(pOtherBullet != null && pOtherBullet.m_emBulletType != m_emBulletType)
            {
                // Same-camp bullets are ignored; at level 2 an opposing bullet leaves 1 and the
                // shot survives, at level 1 it drops to 0 and explodes.
                nCyclotronLev--;
                if(nCyclotronLev <= 0)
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
        // Adding two quarter turns reverses the direction, e.g. 1 becomes 3 and 3 becomes 1.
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
    }
}
