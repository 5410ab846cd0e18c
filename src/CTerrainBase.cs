/*
 * A destructible map obstacle whose stats come from the terrain table through InitData, and which
 * reacts to bullets hitting it. Depending on the bullet, it either counts hits and swaps in more
 * broken meshes until nMaxHitCount is reached, or subtracts damage from HP. At zero HP it
 * explodes, may end the game, and unregisters from the battle scene and CTerrainManager before
 * destroying itself. Its trigger fades any tank inside to 30% alpha and restores full alpha when
 * the tank leaves.
 */
using UnityEngine;
using System;

public class CTerrainBase : MonoBehaviour
{
	public bool bHPSerials;

	public int nMaxHpSerials;

	/// <summary>
	/// 机关mesh变化动画
	/// </summary>
	public MeshFilter meshFilter;

	/// <summary>
	/// 机关mesh动画的所有动态资源
	/// </summary>
	public Mesh[] meshBroken;

	/// <summary>
	/// 建筑物Guid
	/// </summary>
	public Guid Guid { get { return m_guid; } }

	/// <summary>
	/// Assigned once per instance at creation and used as the key in CTerrainManager's
	/// dictionaries.
	/// </summary>
	protected Guid m_guid = Guid.NewGuid();

	/// <summary>
	/// 阵营
	/// </summary>
	public CTankBase.EM_TankType emCampType = CTankBase.EM_TankType.EM_TankType_Enemy;

	#region
	/// <summary>
	/// 血量
	/// </summary>
	protected int m_nHP;

	/// <summary>
	/// 等级
	/// </summary>
	protected int m_nLevel;

	/// <summary>
	/// 能否被攻击
	/// </summary>
	protected bool m_bCanAttack;
	/// <summary>
	/// 能否隐藏
	/// </summary>
	protected bool m_bHide;
	/// <summary>
	/// 被击中是否GameOver
	/// </summary>
	protected bool m_bGameoverOnDestory;

	/// <summary>
	/// 被击中次数
	/// </summary>
	protected int m_nBeHitCount;

    public bool CanAttack { get { return m_bCanAttack; } }

    /// <summary>
    /// Tip坐标
    /// </summary>
    public Transform m_TipPos;

	/// <summary>
	/// 自己会做出保护措施
	/// </summary>
	public bool bSelfProtect;

	/// <summary>
	/// 子弹推送检测
	/// </summary>
	public bool bCheckBullet;

	/// <summary>
	/// Hits needed to break the object in hit-count mode. It is also the denominator of the mesh
	/// progress.
	/// </summary>
	public int nMaxHitCount = 4;

    public int nXIdx
    {
        get;
        set;
    }

    public int nYIdx
    {
        get;
        set;
    }

    /// <summary>
    /// 等级
    /// </summary>
    public int Lev
    {
        get { return m_nLevel; }
        set { m_nLevel = value; }
    }
	#endregion

	public void InitData( int nID )
	{
		// 配置
		CTBLInfo.ST_Terrain pInfo = CTBLInfo.Inst.GetTerrain( nID );

		// With bHPSerials set, the inspector's nMaxHpSerials replaces the table HP.
		m_nHP = bHPSerials ? nMaxHpSerials : pInfo.nHP;
		m_nLevel = pInfo.nLevel;
		m_bCanAttack = pInfo.bCanAttack;
		m_bHide = pInfo.bHide;
		m_bGameoverOnDestory = pInfo.bGameoverOnDestory;
	}

	void OnCollisionEnter(Collision collisionInfo)
	{
		OnOtherCollsion( collisionInfo );
	}

	/// <summary>
	/// 机关形变
	/// </summary>
	private void ChangeMesh( float progress )
	{
		if( meshFilter == null || meshBroken == null || meshBroken.Length == 0 )
		{
			return;
		}

		// Maps progress to a mesh slot. With 4 meshes, progress 2/4 gives index 2, while progress
		// 1 would give 4 and is ignored.
		int index = (int)( meshBroken.Length * progress );
		if( index >= meshBroken.Length || index < 0 )
		{
			return;
		}
		// Comparing first means the effect plays only when the stage actually changes, not on
		// every hit.
		if( meshFilter.mesh != meshBroken[index] )
		{
			BrokenEffect();
			meshFilter.mesh = meshBroken[index];
		}
	}

	/// <summary>
	/// 破碎特效
	/// </summary>
	private void BrokenEffect()
	{
		GameObject pAttackObj = (GameObject)MonoBehaviour.Instantiate ( Resources.Load("Effects/Explosions/BioExplosion"), transform.position, Quaternion.identity );
		pAttackObj.transform.parent =  BattleScene.Instance.ObjParent.transform;
	}

	protected virtual void OnOtherCollsion(Collision collisionInfo)
	{
		CBullet pBullet = collisionInfo.gameObject.GetComponent<CBullet>();
		bool bBullet = ( pBullet != null );

		// With bSelfProtect set, bullets of self type have no effect at all.
		if( bBullet && pBullet.m_emBulletType == CBullet.EM_BulletType.EM_BulletType_Self && bSelfProtect )
		{
			return;
		}

		// A bullet's level must be at least the obstacle's level to affect it.
		if( bBullet && m_bCanAttack && pBullet.m_nLevel >= m_nLevel )
		{
			if (pBullet.bHitToTerrain)
			{
				m_nBeHitCount += pBullet.m_HitCount;

				if (pBullet.bHitTerrainDestroy)
				{
					// Bullets with bHitTerrainDestroy break the object in a single hit.
					m_nBeHitCount = nMaxHitCount;
				}
				if (m_nBeHitCount >= nMaxHitCount)
				{
					m_nHP = 0;
				}
				else
				{
					// For example, with nMaxHitCount 4, two one-count hits give progress 0.5 and
					// select the middle mesh.
					ChangeMesh((float)m_nBeHitCount / (float)nMaxHitCount);
				}
			}
			else
			{
				m_nHP -= pBullet.m_nDamage;
			}

			if ( m_nHP <= 0 )
			{
				BrokenEffect();
				// Game over is triggered only once, guarded by IsGameOver.
				if( m_bGameoverOnDestory && !BattleScene.Instance.IsGameOver )
				{
					BattleScene.Instance.GameOver( false,BattleScene.EMGameOverType.HOMEOVER );
				}
				Destory();
			}
		}
	}

	public virtual void Destory()
	{
		if( this.m_bGameoverOnDestory )
		{
			// Only objects that end the game when destroyed are removed from the battle scene's
			// home list.
			BattleScene.Instance.RemoveHome( this );
		}
        // Frees its grid cell as well as its registry entry.
        CTerrainManager.Instance.RemoveTerrain(this);
		GameObject.Destroy( this.gameObject );
	}

	// 遮挡透明
	void OnTriggerEnter( Collider other )
	{
		if( other.GetComponent<CTankBase>() != null )
		{
			Renderer render = other.gameObject.renderer;
			if( render != null )
			{
				// Only the alpha of the tank's material colour changes, and OnTriggerExit sets it
				// back to 1.
				Color c = render.material.color;
				c.a = 0.3f;
				other.gameObject.renderer.material.color = c;
			}
		}
	}

	void OnTriggerExit( Collider other )
	{
		if( other.GetComponent<CTankBase>() != null )
		{
			Renderer render = other.gameObject.renderer;
			if( render != null )
			{
				Color c = render.material.color;
				c.a = 1.0f;
				other.gameObject.renderer.material.color = c;
			}
		}
	}
}
