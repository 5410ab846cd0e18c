/*
 * Runs one tank, player or enemy. Start creates a HP bar that follows the tank on screen, plus a
 * hidden charge bar for the Self type. Each Update counts down buff and idle timers, checks for
 * death, moves the tank along grid-aligned axes, runs a timer-and-dice enemy AI and keeps the bars
 * over the tank. The player tank is told apart by comparing m_guid with the manager's Self tank.
 * Damage arrives through OnHit or OnSelfBoom, which pass it through the skill manager before
 * lowering m_fHP, and Update then calls Dead. Shield, SpeedUp, PowerUp and Stop only set timers
 * and values that RefreshStatus, Move and Fire read.
 */
using UnityEngine;

public class CTankBase : MonoBehaviour
{
	/// <summary>
	/// Signature of m_dlgDead, which Dead invokes as its last step with the dying tank.
	/// </summary>
	public delegate void DeadCallback(CTankBase tank);

	#region 枚举
	/// <summary>
	/// Idle has value 0, so it is the unset value; Update switches to Default once m_fIdleTime runs
	/// out, and Default is the only state in which the tank moves and fires.
	/// </summary>
	public enum EM_State
	{
		EM_State_Idle = 0,					// 空闲
		EM_State_Default					// 默认
		, EM_State_Dead						// 死亡
	}

	/// <summary>
	/// Fire casts this value straight to CBullet.EM_BulletType, so the two enums line up by number
	/// (Self 0, Enemy 1).
	/// </summary>
	public enum EM_TankType
	{
		EM_TankType_Self = 0,				// 自机
		EM_TankType_Enemy					// 敌机
	}
	#endregion

	[HideInInspector]
	public float		m_fMaxHP = 1.0f;						// 最大HP
	[HideInInspector]
	public float		m_fHP = 1.0f;							// 当前HP
	[HideInInspector]
	public int			m_nAtk = 1;								// 当前攻击力

	[HideInInspector]
	public float		m_fAtkSpeed;							// 攻击冷却时间 
	[HideInInspector]
	public float 		m_fMoveSpeed;							// 移动速度	

	[HideInInspector]
	public CTBLInfo.ST_Tank	m_pTankInfo;						// 配置信息

	/// <summary>
	/// Added to every bullet's damage in Fire, after the power-up bonus, so it is never scaled.
	/// </summary>
	public	int			m_nSkillDamageAdt = 0;					// 技能给予的额外伤害
	/// <summary>
	/// Read by TerrainCheck: two tanks may pass through each other only when both have this turned
	/// off.
	/// </summary>
	public	bool		m_bCheckOtherMove = true;				// 检查碰撞，移动是否会被阻挡

	public AudioClip    m_pDeadSound;							// 死亡时的音效
	/// <summary>
	/// Counted down in Update; once it is at or below zero the state is set to Default on every
	/// frame.
	/// </summary>
	public float		m_fIdleTime;							// 初始化时无法移动的时间
	public PhysicMaterial	m_physicMaterial;					// 棱角碰撞材质

	public GameObject	m_objBullet;							// 炮弹
	public GameObject	m_objEnemyBullet;						// 敌机的炮弹
	public GameObject	m_objShootEff;							// 射击效果
	

	protected  System.Guid			m_guid = System.Guid.NewGuid();			// 标识符GUID
	protected  CharacterController  m_controller;					// 角色控制器
	

	/// <summary>
	/// Movement vector used by Move and CanMove. Zero means stopped (Direction(-1)), and Move may
	/// briefly point it sideways to line the tank up with the grid.
	/// </summary>
	protected  Vector3			m_vDirection = new Vector3(0, 1, 0);// 朝向
	/// <summary>
	/// Set by CheckBorder and cleared whenever Direction picks a new heading.
	/// </summary>
	protected  Vector3			m_vCantMoveDir = Vector3.zero;		// 无法朝向的方向
	/// <summary>
	/// Direction code 0..3 fed to Constants.GetDirectionByInt; it also gives the facing rotation
	/// (code * 90 degrees) and the bullet direction.
	/// </summary>
	protected  int				m_nDirection;						// 方向
	/// <summary>
	/// Divisor of the attack cooldown in Fire; PowerUp sets it to its rate and RefreshStatus puts
	/// it back to 1 when the power-up ends.
	/// </summary>
	protected  float			m_fBulletAdt = 1.0f;				// 子弹速度加成
	/// <summary>
	/// Sensing range in world units; the enemy AI compares the squared distance to the player with
	/// 5 * 5 = 25.
	/// </summary>
	protected  float			m_fRadar = 5.0f;					// 雷达，感知
	protected  float			m_fNextReDirTime;					// 下一次重定向时间
	protected  float			m_fNextFireTime;					// 下一次开炮时间
	protected  float			m_fNextStorageTime;					// 下一次蓄力时间
	/// <summary>
	/// Seconds of Stop left; while above zero Update skips movement, shooting and AI, and Direction
	/// is ignored.
	/// </summary>
	protected  float			m_fWaitTime;						// 等待时间，无法移动
	/// <summary>
	/// Seconds of shield left; while above zero OnHit, OnSelfBoom and Stop have no effect.
	/// </summary>
	protected  float			m_fShieldTime;						// 圆盾时间
	protected  float			m_fSpeedUpTime;						// 加速时间
	protected  float			m_fPowerUpTime;						// 攻击强化时间

	/// <summary>
	/// Extra move speed added in Move; SpeedUp computes it and RefreshStatus zeroes it when
	/// m_fSpeedUpTime ends.
	/// </summary>
	protected  float			m_fSpeedUpValue;					// 加速值
	protected  float			m_fAtkSpeedUpValue;					// 攻击速度加成值

	/// <summary>
	/// Set by ForceContinueFire; while true and m_fForceStorageTime is positive, Update calls
	/// ContinueFire every frame.
	/// </summary>
	protected  bool				m_bForceStorage;					// 是否强制储存
	protected  float			m_fForceStorageTime;				// 强制储存时间
	/// <summary>
	/// Seconds since the last shot, grown every Update and reset to zero by Fire.
	/// </summary>
	protected  float			m_fAtkCD;							// 攻击CD时间

	public	   Texture2D		m_texOther;							// 其他贴图
	protected  Texture2D		m_texDefault;						// 默认贴图

	[HideInInspector]
	public	   int				m_nDropPropID;						// 掉落物品ID

	[HideInInspector]
	public CTankBase.EM_State		m_emState;													// 当前状态
	[HideInInspector]
	public CHPBar					m_pHPBar;													// 血条
	public CHPBar					m_pStorageBar;												// 蓄力条
	[HideInInspector]
	public int						m_nScore;													// 分数
	[HideInInspector]
	public	System.Collections.Generic.List<CBullet>	m_listBullets	 = new System.Collections.Generic.List<CBullet>();		// 子弹列表

	protected CTankEffectController		m_pShieldController;									// 屏障
	protected DestoryThinTimed			m_pSpeedUpController;									// 加速
	protected DestoryThinTimed			m_pPowerUpController;									// 攻击强化
	protected GameObject				m_objCurPosTip;											// 当前位置提示
	public CTankBase.EM_TankType		m_emType = EM_TankType.EM_TankType_Enemy;				// 类型

    [HideInInspector]
    public CTankBase.DeadCallback	m_dlgDead;													// 死亡回调
	
	[HideInInspector]
	public  int							nLev = 1;												// 敌人等级

	/// <summary>
	/// Identity compared with the Self tank's Guid to tell the player tank from enemies.
	/// </summary>
	public System.Guid Guid
	{
		get
		{
			return m_guid;
		}
	}

	/// <summary>
    /// 添加装备的属性加成
	/// </summary>
    /// <param name="gainData">装备加成数据结构</param>
    public void AddEquipData(CPlayerInfo.ST_EquipGainData gainData)
    {
        // Adds the equipment bonuses on top of current stats and refills HP to the new maximum.
        // Attack speed is subtracted because m_fAtkSpeed is a cooldown, so a positive bonus
        // shortens the wait between shots. Calling this twice stacks the bonuses.
        m_fMaxHP += gainData.fHP;
        m_fHP = m_fMaxHP;
        m_nAtk += (int)gainData.fAtk;
        m_fAtkSpeed -= gainData.fAtkSpeed;
        m_fMoveSpeed += gainData.fMoveSpeed;
        // Registers the equipment skills with CSkillManager, whose triggers OnHit and OnSelfBoom
        // fire later.
        CSkillManager.InitSkill(gainData.listSkills);
    }

	// Use this for initialization
	void Start () 
	{
		m_controller = GetComponent<CharacterController>();

		// Any tank other than Self starts on a random heading; Direction(-2) also sets
		// m_vDirection, so the tank moves as soon as it is allowed.
		if (!m_guid.Equals(CTankManager.Instance.Self.m_guid))
		{
			Direction(-2);
		}

		// The first shot and first redirect come 0.1 to 5 seconds in, and the first forced charge
		// 5 to 7 seconds in, which staggers enemies spawned together.
		m_fNextFireTime = RandomTime(0.1f,5.0f);
		m_fNextReDirTime = RandomTime(0.1f,5.0f);
		m_fNextStorageTime = RandomTime(5.0f,7.0f);

		if (m_guid.Equals(CTankManager.Instance.Self.m_guid))
		{
			// The player tank always starts facing Up.
			m_nDirection            = (int)EM_Direction.EM_Direction_Up;
		}
		else
		{
		}

		// 添加血条
		GameObject obj  = Instantiate(
										BattleScene.Instance.m_uiFight.m_uiHPBarInstance,
										Vector3.zero,
										Quaternion.identity
										) as GameObject;

		// The HP bar is a separate UI object; Update positions it every frame and Dead destroys
		// it.
		m_pHPBar		= obj.GetComponent<CHPBar>();
        if (m_emType == EM_TankType.EM_TankType_Enemy)
        {
            // 设置成红色
            m_pHPBar.m_uiForegground.color = new Color(1.0f, 67.0f / 255.0f, 67.0f / 255.0f);
        }
        m_pHPBar.Init();
		// Snaps the model to the starting direction; Move then slerps toward later changes.
		transform.transform.rotation = Quaternion.Euler(0, m_nDirection * 90, 0);

		// 添加蓄力条
		if (m_emType == EM_TankType.EM_TankType_Self)
		{
			// Only the Self type gets a charge bar. It reuses the HP bar prefab, is drawn white
			// and stays hidden until ShowStorageBar turns it on.
			obj			= Instantiate(
											BattleScene.Instance.m_uiFight.m_uiHPBarInstance,
											Vector3.zero,
											Quaternion.identity
											) as GameObject;

			m_pStorageBar		= obj.GetComponent<CHPBar>();
			m_pStorageBar.Init();
			m_pStorageBar.m_uiForegground.color = new Color(1.0f, 1.0f, 1.0f);
			transform.transform.rotation = Quaternion.Euler(0, m_nDirection * 90, 0);
			NGUITools.SetActive(m_pStorageBar.gameObject, false);
		}
	}

	public virtual void ToggleTexture()
	{
		// Does nothing when either the alternate texture or the renderer is missing.
		if (m_texOther != null && renderer != null)
		{
			renderer.material.mainTexture = m_texOther;
		}
	}
	
	// Update is called once per frame
	void Update () 
	{
		// While the start helper runs, the whole tank freezes, including cooldown, buff and idle
		// timers.
		if (CStartHelperMgr.Instance.bStartHelping)
		{
			return;
		}

		// Cooldown and buff timers advance before the death check, so they tick even on the frame
		// the tank dies.
		m_fAtkCD += Time.deltaTime;
		RefreshStatus();
		m_fIdleTime -= Time.deltaTime;
		if (m_fIdleTime <= 0.0f)
		{
			m_emState = CTankBase.EM_State.EM_State_Default;
		}

		// 血量不足则死亡
		if (m_fHP <= 0.0f && m_emState != CTankBase.EM_State.EM_State_Dead)
		{
			// HP lost through OnHit or OnSelfBoom is only turned into death here; the rest of
			// Update is skipped on that frame.
			Dead();
			return;
		}

		if (m_emState == CTankBase.EM_State.EM_State_Dead)
		{
			return;
		}

		// 非初始化状态，可以移动和射击
		if (m_fWaitTime <= 0.0f && m_emState == CTankBase.EM_State.EM_State_Default)
		{
			// Moving and shooting need both an ended Stop wait and the Default state.
			Move();
			// 持续发射炮弹
			OnContinueFireUpdate();

			// 强制储存
			if (m_bForceStorage && m_fForceStorageTime > 0.0f)
			{
				// A forced charge fires through ContinueFire every frame until its one-second
				// timer runs out, and then OverContinueFire gives the closing shot. Fire's
				// cooldown limits how many of these calls actually spawn bullets.
				m_fForceStorageTime -= Time.deltaTime;
				ContinueFire();
				if (m_fForceStorageTime <= 0.0f)
				{
					OverContinueFire();
					m_bForceStorage = false;
				}
			}

			// 敌机简单逻辑
			if (!m_guid.Equals(CTankManager.Instance.Self.m_guid))
			{
				m_fNextFireTime    -= Time.deltaTime;
				m_fNextReDirTime   -= Time.deltaTime;

				// The forced-charge timer only runs in TopBoard and Multi battles; in other battle
				// types enemies charge only through the dice roll below.
				if (BattleScene.m_emBattleType == BattleScene.EM_BattleType.EM_BattleType_TopBoard
					|| BattleScene.m_emBattleType == BattleScene.EM_BattleType.EM_BattleType_Multi)
				{
					m_fNextStorageTime -= Time.deltaTime;
				}

				// Redirect tick. Within radar, the enemy may turn toward the player and may fire
				// or charge. If it is out of range or the turn roll fails, it takes a random
				// direction.
				if (m_fNextReDirTime <= 0.0f)
				{
					bool		bReReDir = false;
					if (CTankManager.Instance.Self != null)
					{
						Vector3		dis		= CTankManager.Instance.Self.transform.position - transform.position;
						// 在感知范围内才重定向
						if (dis.sqrMagnitude <= m_fRadar * m_fRadar)
						{
							// 直线寻找自机
							int			nRandom = Random.Range(1, 100);
							// Integer Random.Range(1, 100) gives 1..99, so Rotate works like a
							// percentage: with Rotate 30, rolls 1..30 turn the tank toward the
							// player.
							if (nRandom <= CGameDiffculty.Rotate)
							{
								Direction(Constants.GetIntByDirection(dis));
								bReReDir = true;
							}

							// A fresh roll picks the action. At or below Fire the tank shoots;
							// above Fire but below Storage it starts a forced charge. For example,
							// Fire 20 and Storage 35 give 20 shooting rolls and 14 charging ones.
							nRandom = Random.Range(1, 100);
							if (nRandom <= CGameDiffculty.Fire)
							{
								Fire();
							}
							else if (nRandom < CGameDiffculty.Storage)
							{
								ForceContinueFire();
							}
						}
					}

					if (!bReReDir)
					{
						Direction(-2);
					}
					
					// The next redirect interval comes from the difficulty settings.
					m_fNextReDirTime = RandomTime(CGameDiffculty.LogicMinTime, CGameDiffculty.LogicMaxTime);
				}

				// Apart from the redirect tick, enemies also fire and charge on their own random
				// timers.
				if (m_fNextFireTime <= 0.0f)
				{
					// 随机时间发射
					Fire();
					m_fNextFireTime = RandomTime(0.1f, 5.0f);
				}

				if (m_fNextStorageTime <= 0.0f)
				{
					// 随机时间发射
					ForceContinueFire();
					m_fNextStorageTime = RandomTime(5.0f, 7.0f);
				}
			}
		}

		// 血条处理
		if (m_pHPBar != null)
		{
			// Projects a point 0.7 behind and 0.5 left of the tank through the main camera into
			// viewport space, then into the UI camera's world space with z flattened, so the bar
			// follows the tank on screen.
			Vector3		uiPos		= Camera.main.WorldToViewportPoint(transform.position + Vector3.back * 0.7f + Vector3.left * 0.5f);
			uiPos = UICamera.mainCamera.ViewportToWorldPoint(uiPos);
			uiPos.z = 0.0f;
			m_pHPBar.transform.position = uiPos;
			m_pHPBar.SetValue(m_fHP / m_fMaxHP);
		}

		// 蓄力时的蓄力条的显示
		if (m_pStorageBar != null)
		{
			// Same projection as the HP bar but 1.0 behind, so the charge bar sits 0.3 further
			// along -z than the HP bar.
			Vector3		uiPos		= Camera.main.WorldToViewportPoint(transform.position + Vector3.back * 1.0f + Vector3.left * 0.5f);
			uiPos = UICamera.mainCamera.ViewportToWorldPoint(uiPos);
			uiPos.z = 0.0f;
			m_pStorageBar.transform.position = uiPos;
		}
	}

	/// <summary>
	/// 刷新状态
	/// </summary>
	protected void    RefreshStatus()
	{
		// Each timer is handled in two steps. A timer that went negative last frame has its effect
		// cleared and is set to zero here; then positive timers are reduced by this frame's time.
		// A buff's end therefore takes effect one frame after its timer crosses zero.
		if (m_fSpeedUpTime < 0.0f)
		{
			m_fSpeedUpValue = 0.0f;
			m_fSpeedUpTime = 0.0f;
		}

		// Ending the power-up restores the normal cooldown divisor.
		if (m_fPowerUpTime < 0.0f)
		{
			m_fBulletAdt = 1.0f;
			m_fPowerUpTime = 0.0f;
		}

		if (m_fWaitTime < 0.0f)
		{
			m_fWaitTime = 0.0f;
		}

		// The shield visual is destroyed here when its timer ends; the SpeedUp and PowerUp visuals
		// destroy themselves through DestoryThinTimed instead.
		if (m_fShieldTime < 0.0f)
		{
			m_fShieldTime = 0.0f;
			if (m_pShieldController != null)
			{
				Destroy(m_pShieldController.gameObject);
				m_pShieldController = null;
			}
		}

		float		fTime		= Time.deltaTime;

		if (m_fWaitTime > 0.0f)
		{
			m_fWaitTime -= fTime;
		}

		if (m_fShieldTime > 0.0f)
		{
			m_fShieldTime -= fTime;
		}

		if (m_fSpeedUpTime > 0.0f)
		{
			m_fSpeedUpTime -= fTime;
		}

		if (m_fPowerUpTime > 0.0f)
		{
			m_fPowerUpTime -= fTime;
		}
	}


	//碰撞
	void OnControllerColliderHit(ControllerColliderHit hit)
	{
		ProcColliderHit(hit);
	}

	/// <summary>
	/// 处理碰撞
	/// </summary>
	/// <param name="hit">碰撞数据</param>
	protected virtual void    ProcColliderHit(ControllerColliderHit hit)
	{
		// The hit counts as a wall when the hit object's BoxCollider is not this tank's own child
		// BoxCollider. For an enemy tank, such a hit has a 20% chance of a random redirect.
		bool		bWallCollider    = hit.gameObject.GetComponent<BoxCollider>() != GetComponentInChildren<BoxCollider>();

		if (!m_guid.Equals(CTankManager.Instance.Self.m_guid) 
			&& bWallCollider
			&& Random.Range(0.0f, 1.0f) < 0.2f
			)
		{
			Direction(-2);
		}
	}

	/// <summary>
	/// 随机数
	/// </summary>
	/// <param name="fMin">随机最小值</param>
	/// <param name="fMax">随机最大值</param>
	/// <returns>返回随机值</returns>
	protected float RandomTime(float fMin = 0.1f, float fMax = 5.0f)
	{
		// Float Random.Range includes both ends, so results lie in [fMin, fMax].
		return Random.Range(fMin, fMax);
	}

	/// <summary>
	/// 坦克被击中时
	/// </summary>
	/// <param name="bullet">子弹</param>
	public virtual void    OnHit(CBullet bullet)
	{
		// A running shield blocks the whole hit, including the skill triggers.
		if (m_fShieldTime <= 0.0f)
		{
			// 触发被攻击技能
			CSkillManager.ST_Param		pParam = new CSkillManager.ST_Param();
			pParam.pMainTank	= bullet.m_pTank;
			pParam.pOtherTank	= this;
			pParam.nDamage		= bullet.m_nDamage;
			CSkillManager.ST_Result		pResult;
			// 伤害调整在生命值触发技能之前
			pResult = CSkillManager.TriggerSkill(CSkillManager.EM_TriggerType.EM_TriggerType_BeAtk, pParam);
			pParam.nDamage = pResult.nDamage;
			pParam.fHPRate = m_fHP / m_fMaxHP;
			pResult = CSkillManager.TriggerSkill(CSkillManager.EM_TriggerType.EM_TriggerType_HPRate, pParam);

			// HP may drop below zero here; Update detects it and calls Dead.
			m_fHP -= pResult.nDamage;

			pParam.nDamage = 0;
			pParam.fHPRate = m_fHP / m_fMaxHP;
			CSkillManager.TriggerSkill(CSkillManager.EM_TriggerType.EM_TriggerType_HPRate, pParam);

			// UISimRock更新
			if (m_guid.Equals(CTankManager.Instance.Self.m_guid))
			{
				// For the player tank, the on-screen control's HP display is refreshed and the
				// battle scene is told about the hit.
				GameObject objUI = GameObject.Find("UISimRock");
				CUISimRocker uiSimRock = objUI.GetComponent<CUISimRocker>();
				uiSimRock.OnHPChg(m_fHP, m_fMaxHP);

				BattleScene.Instance.BeAtk();
			}
		}
	}

	/// <summary>
	/// 自爆
	/// </summary>
	/// <param name="enemy">造成伤害的敌人</param>
	public virtual void    OnSelfBoom(CTankBase enemy)
	{
		if (m_fShieldTime <= 0.0f)
		{
			// Self-destruct damage is half of this tank's maximum HP, truncated (max HP 15 gives
			// 7), before skills adjust it. The rest matches OnHit, with enemy as the attacker.
			int damage = (int)(m_fMaxHP * 0.5f);
			// 触发被攻击技能
			CSkillManager.ST_Param		pParam = new CSkillManager.ST_Param();
			pParam.pMainTank	= enemy;
			pParam.pOtherTank	= this;
			pParam.nDamage		= damage;
			CSkillManager.ST_Result		pResult;
			// 伤害调整在生命值触发技能之前
			pResult = CSkillManager.TriggerSkill(CSkillManager.EM_TriggerType.EM_TriggerType_BeAtk, pParam);
			pParam.nDamage = pResult.nDamage;
			pParam.fHPRate = m_fHP / m_fMaxHP;
			pResult = CSkillManager.TriggerSkill(CSkillManager.EM_TriggerType.EM_TriggerType_HPRate, pParam);

			m_fHP -= pResult.nDamage;

			pParam.nDamage = 0;
			pParam.fHPRate = m_fHP / m_fMaxHP;
			CSkillManager.TriggerSkill(CSkillManager.EM_TriggerType.EM_TriggerType_HPRate, pParam);

			// UISimRock更新
			if (m_guid.Equals(CTankManager.Instance.Self.m_guid))
			{
				GameObject objUI = GameObject.Find("UISimRock");
				CUISimRocker uiSimRock = objUI.GetComponent<CUISimRocker>();
				uiSimRock.OnHPChg(m_fHP, m_fMaxHP);

				BattleScene.Instance.BeAtk();
			}
		}
	}
 
	/// <summary>
	/// 死亡
	/// </summary>
	public virtual void    Dead(bool real = false)
	{
		// Guard so a tank already in the Dead state is not torn down again.
		if (m_emState == EM_State.EM_State_Dead)
		{
			return;
		}

		// The UI objects live outside the tank, so they are destroyed here explicitly.
		if (m_pHPBar != null)
		{
			Destroy(m_pHPBar.gameObject);
		}

		if (m_pStorageBar != null)
		{
			Destroy(m_pStorageBar.gameObject);
		}

		if (m_objCurPosTip != null)
		{
			Destroy(m_objCurPosTip.gameObject);
		}

		CAudioManager.Inst.PlaySound(m_pDeadSound);
		// Removes one entry of this tank's configured ID from the fight UI's enemy list.
		BattleScene.Instance.m_uiFight.RemoveEnemyInfo(m_pTankInfo.nID, 1);
		// 爆炸效果
		GameObject objEft    = Instantiate(Resources.Load("Effects/Explosions/BioExplosion"),
										   transform.position,
										   Quaternion.identity
										   ) as GameObject;
		objEft.transform.parent = BattleScene.Instance.ObjParent.transform;
		// The game-over checks below are attached to this explosion's DestoryCallback, so they run
		// only once the explosion effect is destroyed.
		DestoryThinTimed		destoryEft	= objEft.gameObject.GetComponent<DestoryThinTimed>();

		// The Dead state is set before DestoryEnemy and m_dlgDead run, so any code they call sees
		// m_emState as Dead.
		m_emState = EM_State.EM_State_Dead;

		// 销毁坦克
		CTankManager.Instance.DestoryEnemy(this, true);

		// 可能要判断是否最后一个敌人了
		if (BattleScene.m_emBattleType != BattleScene.EM_BattleType.EM_BattleType_TopBoard)
		{
			// Outside TopBoard, the player tank's death ends the game as a loss, except during the
			// HELPBATTLE_2 tutorial step.
			if (m_guid.Equals(CTankManager.Instance.Self.m_guid))
			{
				// 自机被破坏游戏结束
				if(CStartHelperMgr.Instance.nStartHelpProgress==(int)CStartHelperMgr.EMSTEP.HELPBATTLE_2)
				{
				}
				else
				{
					destoryEft.DestoryCallback	= delegate()
					{
						BattleScene.Instance.GameOver(false, BattleScene.EMGameOverType.SELFOVER);
					};
				}
			}
			else
			{
				// An enemy death ends the battle as a win once BattleScene.IsOver reports it.
				destoryEft.DestoryCallback	= delegate()
				{
					// 如果敌人全部死亡了，游戏结束
					if(BattleScene.Instance.IsOver())
					{
						BattleScene.Instance.GameOver(true, BattleScene.EMGameOverType.NONE);
					}
				};
			}
		}
		else
		{
			// In TopBoard battles every death checks IsOver, and the outcome comes from
			// TopboardScene.IsAWin.
			destoryEft.DestoryCallback	= delegate()
			{
				if(BattleScene.Instance.IsOver())
				{
					BattleScene.Instance.GameOver(TopboardScene.Instance.IsAWin(), BattleScene.EMGameOverType.NONE);
				}
			};
		}

		// 道具掉落
		if (m_nDropPropID != 0)
		{
            // A value of -1 picks a random prop ID from 1 to 6 (integer Random.Range excludes 7);
            // any other non-zero value is used as is. The prop spawns at the tank's position.
            CTBLInfo.ST_Prop info = CTBLInfo.Inst.GetPropByID(m_nDropPropID == -1 ? Random.Range(1, 7) : m_nDropPropID);
			GameObject			objProp	= Instantiate(Resources.Load(info.strResources),
														 transform.position,
														 Quaternion.identity
														 ) as GameObject;
			objProp.transform.parent = BattleScene.Instance.ObjParent.transform;
			objProp.gameObject.GetComponent<CProp>().InitData(info);
		}

		// The dead callback fires last, after the tank has been handed to DestoryEnemy.
		if (m_dlgDead != null)
		{
			m_dlgDead(this);
		}
	} 

	/// <summary>
	/// 停止操作若干秒
	/// </summary>
	/// <param name="second">秒</param>
	public void  Stop(int second)
	{
		// A shielded tank ignores Stop. Otherwise movement, shooting and direction changes pause
		// for the given seconds.
		if (m_fShieldTime <= 0.0f)
		{
			m_fWaitTime = second;
		}
	}

	/// <summary>
	/// 拥有护盾
	/// </summary>
	/// <param name="second">秒</param>
	public void  Shield(int second)
	{
		// Calling again resets the timer and replaces the old visual with a fresh one;
		// RefreshStatus removes it once the timer runs out.
		m_fShieldTime = second;
		if (m_pShieldController != null)
		{
			Destroy(m_pShieldController.gameObject);
			m_pShieldController = null;
		}

		// 创建护盾
		if (m_pShieldController == null)
		{
			GameObject			objShield	= Instantiate(Resources.Load("Effects/Tank/forceFieldBase"),
															transform.position + Vector3.up * 0.3f,
														 Quaternion.identity
														 ) as GameObject;
            objShield.transform.parent = transform;
			m_pShieldController		= objShield.GetComponent<CTankEffectController>();
		}

        // Buff index 2 in the fight UI, next to 1 for SpeedUp and 0 for PowerUp; shown only for
        // the player tank.
        if (Guid == CTankManager.Instance.Self.Guid)
        {
            BattleScene.Instance.m_uiFight.SetBuffStart(2, second);
        }
	}

	/// <summary>
	/// 回复血量
	/// </summary>
	/// <param name="rate">回复的量，相对于总血量的比率</param>
	public void  Repair(float rate)
	{
		// Healing is truncated to whole HP (max HP 10 and rate 0.25 give 2), and the total is
		// capped at m_fMaxHP.
		int			nRepair	= (int)(m_fMaxHP * rate);

		m_fHP += nRepair;
		m_fHP = System.Math.Min(m_fHP, m_fMaxHP);

		GameObject			objRepair	= Instantiate(Resources.Load("Effects/Tank/heailngRitual"),
														 transform.position + Vector3.up * 0.3f,
													 Quaternion.identity
													 ) as GameObject;
		// The heal effect is parented to the scene's object root, not the tank, so it stays where
		// it was spawned.
		objRepair.transform.parent = BattleScene.Instance.ObjParent.transform;
	}

	/// <summary>
	/// 加速
	/// </summary>
	/// <param name="second">持续时间</param>
	/// <param name="rate">移动速度加成比率</param>
	public void  SpeedUp(int second, float rate = 0.3f)
	{
		// The bonus is a share of the current move speed: 4 * 0.3 = 1.2, so Move uses 5.2 until
		// the timer ends. A repeat call replaces the bonus rather than stacking it.
		m_fSpeedUpTime 	= second;
		m_fSpeedUpValue = m_fMoveSpeed * rate;

		if (m_pSpeedUpController != null)
		{
			Destroy(m_pSpeedUpController.gameObject);
			m_pSpeedUpController = null;
		}

		// 创建加速效果
		if (m_pSpeedUpController == null)
		{
			GameObject			objSpeedUp	= Instantiate(Resources.Load("Effects/Tank/sacredGround"),
															transform.position + Vector3.up * 0.3f,
														 Quaternion.identity
														 ) as GameObject;
           objSpeedUp.transform.parent = transform;
			m_pSpeedUpController	= objSpeedUp.GetComponent<DestoryThinTimed>();
			// The visual destroys itself after the same duration and clears the field through its
			// callback.
			m_pSpeedUpController.m_fDestoryTime = second;
			m_pSpeedUpController.DestoryCallback = delegate() 
			{
				m_pSpeedUpController = null;
			};	
		}

        if (Guid == CTankManager.Instance.Self.Guid)
        {
            BattleScene.Instance.m_uiFight.SetBuffStart(1, second);
        }
	}

	/// <summary>
	/// 攻击强化
	/// </summary>
	/// <param name="second">持续时间</param>
	/// <param name="rate">攻击速度加成比率</param>
	public void  PowerUp(int second, float rate = 2)
	{
		// While active, rate 2 halves the cooldown in Fire, and Fire also adds 50% damage and 30%
		// bullet speed. Repeat calls replace the timer and the rate.
		m_fPowerUpTime	= second;
		m_fBulletAdt	= rate;

		
		if (m_pPowerUpController != null)
		{
			Destroy(m_pPowerUpController.gameObject);
			m_pPowerUpController = null;
		}

		if (m_pPowerUpController == null)
		{
			GameObject			objPowerUp	= Instantiate(Resources.Load("Effects/Tank/berserkBase"),
															transform.position + Vector3.up * 0.3f,
														 Quaternion.identity
														 ) as GameObject;
			objPowerUp.transform.parent = transform;
			m_pPowerUpController	= objPowerUp.GetComponent<DestoryThinTimed>();
			m_pPowerUpController.m_fDestoryTime = second;
			m_pPowerUpController.DestoryCallback = delegate() 
			{
				m_pPowerUpController = null;
			};	
		}

        if (Guid == CTankManager.Instance.Self.Guid)
        {
            BattleScene.Instance.m_uiFight.SetBuffStart(0, second);
        }
	}

	/// <summary>
	/// 变更方向
	/// </summary>
	/// <param name="direction">-1表示暂停前进，-2表示随机方向</param>
	public void  Direction(int direction)
	{
		// Ignored during a Stop wait, so a stopped tank keeps its current heading.
		if(m_fWaitTime > 0.0f)
		{
			// 停机的情况下，不会移动
			return;
		}

		// -1 stops the tank by zeroing the vector but keeps m_nDirection, so the facing rotation
		// stays put. -2 picks a random value from 0 to 3. Any other value is clamped between None
		// and Up, the highest direction code.
		if ( direction != -1  )
		{
			m_nDirection	= (direction == -2 ? Random.Range(0, 4) : direction);
            m_nDirection    = System.Math.Max(m_nDirection, (int)EM_Direction.EM_Direction_None);
            m_nDirection    = System.Math.Min(m_nDirection, (int)EM_Direction.EM_Direction_Up);
			m_vDirection	= Constants.GetDirectionByInt(m_nDirection);
			// Choosing a new heading clears the blocked-direction marker.
			m_vCantMoveDir	= Vector3.zero;
		}
		else
		{
			m_vDirection	*= 0.0f;
		}
	}

	/// <summary>
	/// 发射炮弹
	/// </summary>
	public virtual void Fire()
	{
		// 游戏未开始的话不移动不发射
		if (!BattleScene.Instance.IsStarted())
		{
			return;
		}

		// The cooldown is m_fAtkSpeed / m_fBulletAdt: with m_fAtkSpeed 1.0, a shot needs 1 s
		// normally and 0.5 s under a rate-2 power-up.
		if (m_fAtkCD < m_fAtkSpeed / m_fBulletAdt )
		{
			return;
		}

		m_fAtkCD		= 0.0f;
		if (m_emState != EM_State.EM_State_Default)
		{
			return;
		}

		// The muzzle point is half a unit ahead in the facing direction and half a unit up.
		Vector3		offset	= Constants.GetDirectionByInt(m_nDirection);
		Vector3		newPos	= transform.position + offset * 0.5f + Vector3.up * 0.5f;
		GameObject	objBul	= null;
		
		if( m_emType == EM_TankType.EM_TankType_Self)
		{
			objBul		= Instantiate(m_objBullet,
										newPos,
			                           Quaternion.identity) as GameObject;
		}
		else
		{
			objBul		= Instantiate(m_objEnemyBullet,
										newPos,
										Quaternion.identity) as GameObject;
		}

		if (m_objShootEff != null)
		{
			GameObject			objShootEft = Instantiate (m_objShootEff,
														newPos,
														Quaternion.identity) as GameObject;
			objShootEft.transform.parent = transform;
		}

		
		CBullet		bullet		= objBul.GetComponent<CBullet>();
		bullet.m_nDirection		= m_nDirection;
		bullet.m_emBulletType	= (CBullet.EM_BulletType)m_emType;
		bullet.m_nLevel			= m_pTankInfo.nLevel;
		// 设置子弹的坦克源
		bullet.m_pTank			= this;
		// 子弹攻击力需要包含当前攻击力
		int		nDamage			= m_nAtk;
		// During a power-up, damage is attack plus half of it, truncated: attack 5 gives 5 + 2 =
		// 7.
		bullet.m_nDamage		= nDamage + (m_fPowerUpTime > 0 ? (int)(nDamage * 0.5f) : 0);
		// The bullet speed below is base fAtkSpeed, plus 30% of it during a power-up, plus
		// fAtkSpeedAdt per level above 1, plus 5. For base 2, adt 0.5 and nLev 3 that is 2 + 1 + 5
		// = 8.
		bullet.m_nDamage       += m_nSkillDamageAdt;

		// 基础速度的基础上再加一个级别加成
		bullet.m_fSpeed			= m_pTankInfo.fAtkSpeed + 
									(m_fPowerUpTime > 0 ? m_pTankInfo.fAtkSpeed * 0.3f : 0) + 
									m_pTankInfo.fAtkSpeedAdt * (nLev - 1) + 5.0f;
		m_listBullets.Add(bullet);
    }

	/// <summary>
	/// 开始持续发射炮弹
	/// </summary>
	public virtual void    ForceContinueFire()
	{
        // Starting a charge while one is running first fires the closing shot of the old one; the
        // new charge then lasts one second of Update time.
        if (m_bForceStorage)
        {
            OverContinueFire();
        }

        m_bForceStorage      = true;
		m_fForceStorageTime  = 1.0f;
	}

	/// <summary>
	/// 开始持续发射炮弹
	/// </summary>
	public virtual void    ContinueFire()
	{
		// The base class just calls Fire; subclasses can override the charge hooks.
		Fire();
	}

	/// <summary>
	/// 结束持续炮弹发射
	/// </summary>
	public virtual void    OverContinueFire()
	{
       Fire();
	}

	/// <summary>
	/// 在Update中处理持续发射炮弹
	/// </summary>
	protected virtual void OnContinueFireUpdate()
	{
	}

	/// <summary>
	/// 检查地形
	/// </summary>
	/// <param name="objHit">碰撞点</param>
	/// <returns>是否可以穿过</returns>
	public bool    TerrainCheck(RaycastHit  objHit)
	{
		// Returns true only for hits the tank may pass: a Ground object with CTerrainBase whose
		// collider is a trigger, or an Enemy tank when both tanks have m_bCheckOtherMove off.
		// Every other hit blocks, including the Bullets and Border layers.
		if (objHit.transform != null)
		{
			GameObject	targetObject	= objHit.transform.gameObject;
			// 撞击地形的情况下
			if (targetObject.layer ==LayerMask.NameToLayer("Ground"))
			{
				CTerrainBase	terrain	= targetObject.GetComponent<CTerrainBase>();
				if (terrain != null)
				{
					// 可以穿过的情况下
					return (terrain.collider != null && terrain.collider.isTrigger);
				}
			}

			// 撞击敌机的情况下
			if (targetObject.layer ==LayerMask.NameToLayer("Enemy"))
			{
				CTankBase	enemy	= targetObject.GetComponent<CTankBase>();
				if (enemy != null)
				{
					// 可以穿过的情况下
					return (!enemy.m_bCheckOtherMove && !m_bCheckOtherMove);
				}
			}
		}

		return false;
	}

	/// <summary>
	/// 更新碰撞射线的位置
	/// </summary>
	private void UpdateSideRay()
	{
		// offset runs across the move direction: x movement uses the z axis and z movement uses x.
		// The back row of three points sits 0.4 behind the center and the front row 0.5 ahead,
		// each with side points 0.45 to either side, all 0.2 up.
		Vector3		moveDir	= m_vDirection.normalized;
		Vector3		vCenter	= transform.position;
		Vector3		offset	= Vector3.one;
		if (moveDir.x != 0)
		{
			offset = Vector3.back;
			if (moveDir.x > 0.0f)
				offset *= -1.0f;
		}
		if (moveDir.z != 0)
		{
			offset = Vector3.left;
			if (moveDir.z < 0.0f)
				offset *= -1.0f;
		}
		// 先计算四个点的坐标
		rayPoint[0] = transform.position + Vector3.up * 0.2f - moveDir * 0.4f;
		rayPoint[1] = rayPoint[0] + offset * 0.45f;
		rayPoint[2] = rayPoint[0] - offset * 0.45f;

		rayPoint[3] = transform.position + Vector3.up * 0.2f + moveDir * 0.5f;
		rayPoint[4] = rayPoint[3] + offset * 0.45f;
		rayPoint[5] = rayPoint[3] - offset * 0.45f;
	}

	/// <summary>
	/// Filled by UpdateSideRay; CanMove builds its own origins in a local of the same name.
	/// </summary>
	private Vector3[]	rayPoint		= new Vector3[6];		// 用于射线检查的射线数组

	/// <summary>
	/// 是否可以移动
	/// </summary>
	/// <param name="fDistance">指定距离</param>
	/// <returns>返回是否可以移动</returns>
	protected virtual bool    CanMove(float fDistance)
	{
		//从四个点往4个方向射线检测，有Terrain或者Enemy的情况下，允许会移动1次
		LayerMask	mask	= (1 << LayerMask.NameToLayer("Ground")) | (1 << LayerMask.NameToLayer("Enemy")) |
			(1 << LayerMask.NameToLayer("Bullets")) | (1 << LayerMask.NameToLayer("Border"));

		// Rays test the Ground, Enemy, Bullets and Border layers; TerrainCheck decides which of
		// those hits can be passed.
		RaycastHit		objHit;
        Vector3         moveDir = m_vDirection.normalized;

		// 前后左右的方式
		for (int i = 0; i < 9; ++i)
		{
            // Index i walks a 3 by 3 grid: column (i % 3) - 1 and row (i / 3) - 1 each run from -1
            // to 1. The skips keep only the leading edge. Moving +x keeps column -1, whose offset
            // Vector3.left * -1 * 0.45 is +0.45 in x, and rows -1..1 give z offsets -0.45, 0 and
            // +0.45. So three rays start at the tank's front edge.
            if (moveDir.x > 0 && ((i % 3) - 1) >= 0)
            {
                continue;
            }

            if (moveDir.x < 0 && ((i % 3) - 1) <= 0)
            {
                continue;
            }

            if (moveDir.z > 0 && ((i / 3) - 1) <= 0)
            {
                continue;
            }

            if (moveDir.z < 0 && ((i / 3) - 1) >= 0)
            {
                continue;
            }
			Vector3 off_x = Vector3.left * ((i % 3) - 1) * 0.45f;
			Vector3 off_z = Vector3.forward * ((i / 3) - 1) * 0.45f;
			bool    b = (moveDir.x > 0 && moveDir.y > 0);
			Vector3		rayPoint	= transform.position + Vector3.up * 0.2f + off_x + off_z;
			// A blocking hit on any origin ends the check at once; a passable terrain or enemy hit
			// lets the later origins be tested.
			if (Physics.Raycast(rayPoint, moveDir, out objHit, fDistance, mask))
			{
				if(objHit.collider != null && !TerrainCheck(objHit))
				{
					return false;
				}
			}
		}

		return true;
	}

	/// <summary>
	/// 移动
	/// </summary>
	protected virtual void    Move()
	{
		// 游戏未开始的话不移动不发射
		if (!BattleScene.Instance.IsStarted())
		{
			return;
		}

		// A zero vector from Direction(-1) keeps the tank in place, while the rotation below still
		// runs.
		if (m_vDirection != Vector3.zero)
		{
			float		fMove	= (m_fMoveSpeed + m_fSpeedUpValue) * Time.deltaTime;
            // Grid alignment: newDir points from the tank to the nearest whole coordinate on the
            // axis across its travel. Moving along z at x = 2.3 gives an x component of 2 - 2.3 =
            // -0.3 and z of 0, normalised to (-1, 0, 0), so the tank slides toward x = 2. Once it
            // is within 0.05 the vector is zero and the direction code's vector is used again.
            Vector3 newDir = new Vector3(Mathf.Abs(m_vDirection.z) * (Mathf.Round(transform.position.x) - transform.position.x), transform.position.y, Mathf.Abs(m_vDirection.x) * (Mathf.Round(transform.position.z) - transform.position.z));
			newDir.x	= Mathf.Abs(newDir.x) < 0.05f ? 0.0f : newDir.x;
			newDir.z	= Mathf.Abs(newDir.z) < 0.05f ? 0.0f : newDir.z;
			newDir.Normalize();
			if (newDir != Vector3.zero)
			{
				m_vDirection = newDir;
			}
			else
			{
				m_vDirection	= Constants.GetDirectionByInt(m_nDirection);
			}

			// The step is (m_fMoveSpeed + m_fSpeedUpValue) * deltaTime. When CanMove reports a
			// block, an enemy has a 40% chance per frame of picking a new random direction, while
			// the player stays put.
			if (fMove > 0.0f && CanMove(fMove))
			{
				transform.position	= transform.position + m_vDirection * fMove;
			}
			else if(m_guid != CTankManager.Instance.Self.Guid && Random.Range(0.0f, 1.0f)  < 0.4f)
			{
				Direction(-2);
			}

			// Height is pinned to zero after every step.
			Vector3		vPos	= transform.position;
			vPos.y		= 0.0f;
			transform.position	= vPos;
		}
		// The rotation target comes from m_nDirection, not from the alignment vector, so the model
		// keeps facing its travel direction while it slides onto the grid.
		transform.transform.rotation =	Quaternion.Slerp(gameObject.transform.rotation,
		  												 Quaternion.Euler(0, m_nDirection * 90, 0), m_pTankInfo.fRotationSpeed * Time.fixedDeltaTime);
	}

	/// <summary>
	/// 检查是否超出边界
	/// </summary>
	protected virtual void    CheckBorder()
	{
		float		fX	= transform.position.x;
		float		fY	= transform.position.z;

		// fY is the grid Y, the world z. The clamped position is written back before the redirect.
		if (System.Math.Abs(fX) > 6.0f || System.Math.Abs(fY) > 6.0f)
		{
			// The playfield is the square from -6 to 6 on both x and z.
			fX	= Mathf.Max(-6.0f, fX);
			fX	= Mathf.Min( 6.0f, fX);

			fY	= Mathf.Max(-6.0f, fY);
			fY	= Mathf.Min( 6.0f, fY);
			transform.position = new Vector3(fX, transform.position.y, fY);
			Direction(-2);
			m_vCantMoveDir = m_vDirection;
		}
	}

	/// <summary>
	/// 是否显示蓄力条
	/// </summary>
	/// <param name="bShow">是否显示</param>
	public void ShowStorageBar(bool bShow)
	{
		// Has no effect on tanks without a charge bar, which Start creates only for the Self type.
		if (m_pStorageBar != null)
		{
			NGUITools.SetActive(m_pStorageBar.gameObject, bShow);
		}
	}

	/// <summary>
	/// 设置蓄力条值
	/// </summary>
	/// <param name="fValue">当前资源，为保证刷新正常，可以设置大于1的值（1f系统认为是满的）</param>
	public void SetStorageBarValue(float fValue)
	{
		if (m_pStorageBar != null)
		{
			// Lower values pass through unchanged; only the upper end is clamped.
			fValue	= Mathf.Min(1.0f, fValue);
			m_pStorageBar.SetValue(fValue);
		}
	}

	/// <summary>
	/// 显示坐标提示
	/// </summary>
	public void InitPosTip()
	{
		// The tip returned by the fight UI is kept so that Dead can destroy it.
		m_objCurPosTip = BattleScene.Instance.m_uiFight.AddPosTip(transform);
	}
}
