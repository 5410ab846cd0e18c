/*
 * Moves a fired shot in a straight line each frame and decides, on each physics collision, whether
 * it explodes and disappears. Start runs OnInit once, which parents the shot under the battle
 * scene's object root, turns the int direction into a vector, spawns the muzzle effect and plays
 * the sound; Update then calls OnMove every frame. OnCollisionEnter forwards to ProcCollision, and
 * a destroying hit ends in MakeEffect then Destory, which also removes the shot from the firing
 * tank's m_listBullets. Subclasses override OnInit, OnMove, ProcCollision and Destory to change
 * flight and hit rules.
 */
using UnityEngine;

public class CBullet : MonoBehaviour
{
    /// <summary>
    /// 子弹类型
    /// </summary>
    public enum EM_BulletType
    {
        EM_BulletType_Self,
        EM_BulletType_Enemy
    }
    
    public GameObject m_pMuzzleFire;//枪口爆发效果
    public GameObject m_pExplosion;//爆炸效果
    public float m_fSpeed;//速度
    public int m_nDamage;//伤害

    public int m_nLevel;//子弹等级
    [HideInInspector]
    public EM_BulletType m_emBulletType;//阵营
    public AudioClip m_pSound;//音效
    /// <summary>
    /// When set, hitting terrain whose Lev is at or below m_nLevel spends one of m_nDestroyCount,
    /// and the shot explodes only once that count runs out.
    /// </summary>
    public bool bHitTerrainDestroy;
    public bool bHitToTerrain = true; //碰撞到地形,销毁标记
    [HideInInspector]
    public CTankBase m_pTank;//发射者
    public int m_nDirection;//方向
    /// <summary>
    /// Counts down per qualifying terrain hit; the shot survives while it stays above zero, so 1
    /// means it explodes on the first such hit.
    /// </summary>
    public int m_nDestroyCount = 1; //地形可销毁几次
    public int m_HitCount = 2; //受击销毁次数
    /// <summary>
    /// Unit step used by OnMove; OnInit overwrites it from m_nDirection, so the up default only
    /// holds before Start.
    /// </summary>
    protected Vector3 m_vDirection = new Vector3(0, 1, 0);//方向

    public bool bCheckBullet = true; //检测子弹碰撞
    public bool bCheckTerrain = true; //检测地形碰撞
    /// <summary>
    /// 生成爆炸效果
    /// </summary>
    public void MakeEffect()
    {
        GameObject objExp = (GameObject)GameObject.Instantiate(m_pExplosion, transform.position, transform.rotation);
        objExp.transform.parent = BattleScene.Instance.ObjParent.transform;
    }
    /// <summary>
    /// 销毁
    /// </summary>
    public virtual void Destory()
    {
        Destroy(gameObject);

        if (m_pTank != null)
        {
            m_pTank.m_listBullets.Remove(this);
        }
    }

    void OnCollisionEnter(Collision collisionInfo)
    {
        ProcCollision(collisionInfo);
    }

   
    protected virtual void ProcCollision(Collision collisionInfo)
    {
        // Each check ORs into bDestroy; a tank is only looked at when nothing earlier chose to
        // destroy the shot.
        bool bDestroy = false;
        //碰撞到子弹销毁
        if (bCheckBullet)
        {
            CBullet pBullet = collisionInfo.gameObject.GetComponent<CBullet>();
            bDestroy = pBullet != null;
        }
        //碰撞到墙销毁
        if (bCheckTerrain)
        {
            CTerrainBase pTerrain = collisionInfo.gameObject.GetComponent<CTerrainBase>();
            bDestroy = bDestroy || pTerrain != null;
            if (bDestroy && pTerrain != null && pTerrain.bCheckBullet)
            {
                // Compares the two enums by their integers (Self 0, Enemy 1), so terrain of the
                // shot's own camp lets it pass without exploding.
                bDestroy = bDestroy && (int)pTerrain.emCampType != (int)m_emBulletType;
            }
            if (bDestroy && bHitTerrainDestroy && pTerrain != null && pTerrain.Lev <= m_nLevel)
            {
                if (m_emBulletType == EM_BulletType.EM_BulletType_Self && pTerrain.bSelfProtect) //玩家子弹打玩家基地无效
                {
                   
                }
                else
                {
                    // Example: with m_nDestroyCount 2, the first qualifying hit leaves 1 and the
                    // shot flies on; the second leaves 0 and it explodes.
                    m_nDestroyCount--;

                    if (m_nDestroyCount > 0)
                    {
                        bDestroy = false;
                    }
                }
            }
        }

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
                pTank.OnHit(this);
            }
        }

        //生成爆炸特效
        if (bDestroy)
        {
            MakeEffect();
            Destory();
        }
    }
    void Start()
    {
        OnInit();
    }
    void Update()
    {
        OnMove();
    }
    protected virtual void OnInit()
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

        // Lays the model flat and yaws it by quarter turns: direction 0 gives 90 degrees,
        // direction 1 gives 180.
        transform.transform.rotation = Quaternion.Euler(90, m_nDirection * 90 + 90, 0);

        CAudioManager.Inst.PlaySound(m_pSound);
    }
    /// <summary>
    /// 直线移动
    /// </summary>
    protected virtual void OnMove()
    {
        // Movement stops while the game is paused at time scale zero.
        if(Time.timeScale != 0)
        {
            transform.localPosition = transform.localPosition + m_vDirection * m_fSpeed * Time.deltaTime;
        }      
    }

}
