/*
 * A straight-flying laser bullet that moves along its firing direction on every unpaused frame
 * and, when bThroghTank is set, keeps going after it damages a tank. OnInit orients it and records
 * its start point. ProcCollision then chooses between damaging a tank, stopping on ground or
 * border, and cancelling against a bullet from the other side.
 */
using UnityEngine;

//这是一个激光子弹类，可以穿透敌人的子弹
public class CBulletRapid : CBullet
{
    [HideInInspector]
    public Vector3 vStartPos;
    public bool bThroghTank = false;
    [HideInInspector]
    public int nCyclotronLev = 1;

    //激光的特效是一直向一个方向的传播
    protected override void OnMove()
    {
        // Movement is applied by hand each frame and scaled by deltaTime, on top of any rigidbody
        // impulse given at start.
        if (Time.timeScale != 0)
            transform.localPosition += m_vDirection * m_fSpeed * Time.deltaTime;
    }

    //初始化的方法，设置方向，生成特效等
    protected override void OnInit()
    {
        transform.parent = BattleScene.Instance.ObjParent.transform;
        // The direction index drives both the movement vector and the yaw set below, which is
        // index × 90 + 90 degrees: index 0 gives 90° and index 1 gives 180°.
        m_vDirection = Constants.GetDirectionByInt(m_nDirection);
        //产生开火的effect
        if (m_pMuzzleFire != null)
        {
            GameObject objFire = (GameObject)GameObject.Instantiate(m_pMuzzleFire, transform.position, transform.rotation);
            objFire.transform.parent = BattleScene.Instance.ObjParent.transform;
        }

        //给子弹一个飞出去的方向的一个速度  
        if (rigidbody != null)
            rigidbody.AddForce(Constants.GetDirectionByInt(m_nDirection) * m_fSpeed, ForceMode.Impulse);

        //设置开火子弹的初始方向.  
        transform.transform.rotation = Quaternion.Euler(90, m_nDirection * 90 + 90, 0);

        //播放子弹发射的声音.  
        CAudioManager.Inst.PlaySound(m_pSound);

        //记录起始位置.
        vStartPos = transform.position;
    }

    //子弹碰撞函数，分为碰撞地面、坦克、子弹三种类型。
    protected override void ProcCollision(Collision collisionInfo)
    {
        // Bullets, terrain and Empty objects go to the layer checks in the else branch. Anything
        // else is acted on only if it is a tank.
        bool bHit = 
               collisionInfo.gameObject.GetComponent<CBullet>() != null 
            || collisionInfo.gameObject.GetComponent<CTerrainBase>() != null 
            || collisionInfo.gameObject.GetComponent<Empty>() != null;
        if (!bHit)
        {
            CTankBase tankHit = null;
            bHit = (tankHit = collisionInfo.gameObject.GetComponent<CTankBase>()) != null;
            // A tank on the bullet's own side is ignored and the bullet flies on; the two enums
            // are compared as integers.
            bHit = bHit && (int)tankHit.m_emType != (int)m_emBulletType;
            if (bHit)
            {
                MakeEffect();
                tankHit.OnHit(this);
                if (!bThroghTank)
                {
                    Destory();
                }
            }
        }
        else
        {
            // Among non-tank objects, only the Ground and Border layers stop the laser; terrain on
            // any other layer is passed through.
            if (collisionInfo.collider.gameObject.layer == LayerMask.NameToLayer("Ground") ||
                collisionInfo.collider.gameObject.layer == LayerMask.NameToLayer("Border"))
            {
                MakeEffect();
                Destory();
            }
            else if (collisionInfo.collider.gameObject.layer == LayerMask.NameToLayer("EnemyBullets") ||
                    collisionInfo.collider.gameObject.layer == LayerMask.NameToLayer("Bullets"))
            {
                CBullet pOtherBullet = collisionInfo.collider.gameObject.GetComponent<CBullet>();
                // Two bullets cancel only when their sides differ. A bullet from the same side is
                // ignored.
                if (pOtherBullet != null && pOtherBullet.m_emBulletType != m_emBulletType)
                {
                    MakeEffect();
                    Destory();
                }
            }
        }
    }
}
