/*
 * A stationary enemy turret built on the obstacle base. Start registers it as a tower, scales its
 * damage and HP by stage level, and sets its facing. Each Update while the battle runs, it waits
 * out any stun from Stop, turns to face the player tank along the dominant axis at intervals, and
 * fires at a fixed interval. Non-enemy bullets damage it through OnHit, which sets a short shield.
 * On death it spawns an explosion, notifies dlgDestroy, and unregisters from both the tower and
 * terrain lists.
 */
using UnityEngine;
using System;

public class CTerrainTower : CTerrainBase 
{
    public GameObject m_objBullet;

    public Transform m_tranFirePoint;

    /// <summary>
    /// 动画切换
    /// </summary>
    public Animator m_aniCtrl;

    /// <summary>
    /// 攻击间隔
    /// </summary>
    public float m_fAtkInterval;
    /// <summary>
    /// 搜索间隔
    /// </summary>
    public float m_fSearchInterval;
    /// <summary>
    /// 当前攻击
    /// </summary>
    protected float m_fCurAtkInterval;
    /// <summary>
    /// 当前搜索
    /// </summary>
    protected float m_fCurSearchInterval;

    /// <summary>
    /// 朝向
    /// </summary>
    public int m_nDirection;
    /// <summary>
    /// The direction held before the last change, recorded by Direction.
    /// </summary>
    protected int m_nOldDirection;
    protected Vector3 m_vDirection;

    public int m_nDamage = 100;
    public int m_nDamageLvUp = 50;
    public int m_nHpLvUp = 50;

    /// <summary>
    /// 要检测方向吗？
    /// </summary>
    public bool bCheckDirection = true;

	public bool bCreateFireEffect = true;

    /// <summary>
    /// Multiplied by the fixed time step to give the Slerp fraction. With a 0.02 step, each frame
    /// covers 0.8 of the remaining turn.
    /// </summary>
    protected float m_fRonateSpeed = 40.0f;

    protected bool bDead;
    //材料体防止连续被击中破碎的情况
    [HideInInspector]
    public float m_fShieldTime;

    /// <summary>
    /// Stun time set by Stop. While it is positive, the tower neither retargets nor fires.
    /// </summary>
    protected float m_fWaitTime;

    public delegate void DestroyDlg(GameObject go);
    public DestroyDlg dlgDestroy;

	// Use this for initialization
	void Start () 
    {
        OnInitTower();
	}

    public virtual void OnInitTower()
    {
        OnAnime("idle");
        Direction(m_nDirection);
        m_fCurAtkInterval = m_fAtkInterval;
        m_fCurSearchInterval = m_fSearchInterval;

        if (bHPSerials)
        {
            m_nHP = nMaxHpSerials;
        }

        m_bCanAttack = true;

        if (BattleScene.Instance.m_objCurStage != null)
        {
            // For example, at stage level 3 with the default values, damage becomes 100 + 50×2 =
            // 200 and HP gains 100.
            m_nDamage = m_nDamage + m_nDamageLvUp * (BattleScene.Instance.m_objCurStage.nLev - 1);
            // Builds on the HP already set by InitData or nMaxHpSerials.
            m_nHP = m_nHP + m_nHpLvUp * (BattleScene.Instance.m_objCurStage.nLev - 1);
        }

        CTerrainManager.Instance.AddTerrainTower(this);
    }

	// Update is called once per frame
	void Update ()
    {
        // This runs before the battle check, so the turret keeps turning before the start and
        // after game over.
        if (bCheckDirection)
            transform.transform.rotation = Quaternion.Slerp(gameObject.transform.rotation, Quaternion.Euler(0, m_nDirection * 90, 0), m_fRonateSpeed * Time.fixedDeltaTime);

        if (!BattleScene.Instance.IsStarted() || BattleScene.Instance.IsGameOver )
        {
            return;
        }

        // Returning here also pauses the shield countdown.
        if (m_fWaitTime > 0 )
        {
            m_fWaitTime -= Time.deltaTime;
            return;
        }

        if (m_fShieldTime > 0)
        {
            m_fShieldTime -= Time.deltaTime;
        }

		if( bCheckDirection )
		{
        	OnCheckDirection();
		}
        OnAttackCheck();
	}

    void OnCollisionEnter(Collision collisionInfo)
    {
        OnOtherCollsion(collisionInfo);
    }

    protected override void OnOtherCollsion(Collision collisionInfo)
    {
        CBullet pBullet = collisionInfo.gameObject.GetComponent<CBullet>();
        bool bBullet = (pBullet != null);

        Debug.Log(collisionInfo.gameObject.name);

        // The tower ignores enemy bullets, including its own shots.
        if (bBullet && pBullet.m_emBulletType == CBullet.EM_BulletType.EM_BulletType_Enemy)
        {
            return;
        }

        // Hits arriving within 0.05 seconds of the previous one are dropped.
        if (bBullet && m_bCanAttack &&  pBullet.m_nLevel >= m_nLevel && m_fShieldTime <=0)
        {
            OnHit(pBullet.m_nDamage);
        }
    }

    public virtual void OnHit( int damage )
    {
        m_fShieldTime = 0.05f;
        m_nHP -= damage;
        OnAnime("hit");

        Debug.Log(m_nHP + " " + m_nDamage);

        // bDead limits the death sequence to a single run, even if more hits arrive before
        // destruction.
        if (m_nHP <= 0 && !bDead )
        {
            GameObject pAttackObj = (GameObject)MonoBehaviour.Instantiate(Resources.Load("Effects/Explosions/BioExplosion"), transform.position, Quaternion.identity);
            pAttackObj.transform.parent = BattleScene.Instance.ObjParent.transform;
            if (m_bGameoverOnDestory && !BattleScene.Instance.IsGameOver)
            {
                // Destroying a home tower kills the player's tank rather than calling GameOver
                // directly.
                CTankManager.Instance.Self.Dead(true);
            }
            bDead = true;
            Destory();
        }
    }

    protected void OnAnime( string trigger )
    {
        if (m_aniCtrl != null)
        {
            m_aniCtrl.SetTrigger(trigger);
        }
    }

    protected virtual void OnCheckDirection()
    {
		if (CTankManager.Instance.Self == null)
			return;

        if (m_fCurSearchInterval > 0)
        {
           m_fCurSearchInterval -= Time.deltaTime;
           return;
        }

        Vector3 pos1 = transform.position;
        Vector3 pos2 = CTankManager.Instance.Self.transform.position;
        Vector3 pos = pos2 - pos1;

        // Picks the axis with the larger gap, and ties go to z. For example, offset (3, 0, -5)
        // gives direction 1 because |z| is larger and z is negative.
        if (Math.Abs(pos.x) > Math.Abs(pos.z))
        {
            if (pos.x > 0)
            {
                Direction(0);
            }
            else
            {
                Direction(2);
            }
        }
        else
        {
            if (pos.z > 0)
            {
                Direction(3);
            }
            else
            {
                Direction(1);
            }
        }
        // The tower searches again only after a full m_fSearchInterval.
        m_fCurSearchInterval = m_fSearchInterval;
    }

    protected virtual void OnAttackCheck()
    {
        if (m_fCurAtkInterval > 0)
        {
            m_fCurAtkInterval -= Time.deltaTime;
            return;
        }

        OnFire();
        // The first shot comes one full interval after OnInitTower.
        m_fCurAtkInterval = m_fAtkInterval;
    }

    protected virtual void OnFire()
    {
        // The bullet is not parented, and its travel direction comes from m_nDirection rather than
        // the tower's rotation.
        GameObject obj = (GameObject)MonoBehaviour.Instantiate(m_objBullet, m_tranFirePoint.position, Quaternion.identity);
        CBullet bullet = obj.GetComponent<CBullet>();
        bullet.m_nDirection = m_nDirection;
        bullet.m_emBulletType = CBullet.EM_BulletType.EM_BulletType_Enemy;
        bullet.m_nLevel = 1;
        bullet.m_pTank = null;
        bullet.m_nDamage = m_nDamage;
    }

    public void Direction( int direction )
    {
        if (direction != -1)
        {
            m_nOldDirection = m_nDirection;
            m_nDirection = direction;
            // Clamps to the range -1 to 4, so GetDirectionByInt only receives values in that
            // range.
            m_nDirection = Math.Max( m_nDirection,-1);
            m_nDirection = Math.Min(m_nDirection, 4);
            m_vDirection = Constants.GetDirectionByInt(m_nDirection);
        }
        else
        {
            // Passing -1 zeroes the movement vector and leaves m_nDirection unchanged.
            m_vDirection *= 0;
        }
    }

	public virtual void Stop( float fSecond )
	{
		m_fWaitTime = fSecond;
	}

    public override void Destory()
    {
        if (dlgDestroy != null)
        {
            // Listeners are called before the tower unregisters and its GameObject is destroyed.
            dlgDestroy(gameObject);
        }
        CTerrainManager.Instance.RemoveTerrainTower(this);
        // The base removes it from the home list if it is one, frees its grid cell, and destroys
        // the GameObject.
        base.Destory();
    }
}
