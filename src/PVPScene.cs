/*
 * Runs a battle against a rival player's main tank, backed by helper tanks. OnSceneStart builds
 * the stage from its terrain table and collects spawn points. It then fills all but one enemy slot
 * with helpers and places the player's tank. Update2RefreshTank runs each frame: it spawns the
 * rival's main tank after a cooldown, tops helpers back up after one dies, and points an arrow at
 * the rival when the rival is off screen. Death callbacks feed that loop: a main-tank death counts
 * toward IsOver and restarts the cooldown, and a helper death reopens helper spawning.
 */
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// 对战系统
/// </summary>
public class PVPScene : BattleScene
{
    /// <summary>
    /// 敌方id
    /// </summary>
    public static string m_strOtherPlayerID;
    /// <summary>
    /// 敌方坦克
    /// </summary>
    public static int m_nOtherTankID;
    /// <summary>
    /// 敌方坦克等级
    /// </summary>
    public static int m_nOtherTankLevel;
    /// <summary>
    /// 僚机等级
    /// </summary>
    public static int m_nWingmanLevel;
    /// <summary>
    /// 敌方昵称
    /// </summary>
    public static string m_strOtherPlayerName;
    /// <summary>
    /// 敌方头像
    /// </summary>
    public static string m_strOtherPlayerAvatar;
    /// <summary>
    /// 敌方装备
    /// </summary>
    public static JSONArray m_jsonEnemyEquips;

    /// <summary>
    /// 敌方死亡数
    /// </summary>
    public int m_nEnemyDeadCount = 0;

    /// <summary>
    /// Guid of the rival's main tank as returned by AddEnemy. It holds Guid.Empty until the first
    /// spawn, and while Enemys has no entry under it the main tank counts as absent.
    /// </summary>
    public System.Guid m_enemyGuid = System.Guid.Empty;
    /// <summary>
    /// 主对手刷出时间
    /// </summary>
    public float m_fMainTankCD = 3f;
    /// <summary>
    /// 主对手刷出计时器
    /// </summary>
    public float m_fMainTankNow;
    /// <summary>
    /// 副对手刷出时间
    /// </summary>
    public float m_fRefreshCD = 5f;
    /// <summary>
    /// 副对手最大数量
    /// </summary>
    public int m_nMaxEnemy = 5;

    /// <summary>
    /// Gate for helper spawning. It is cleared after the initial fill and when a refresh spawn
    /// reaches the limit, and set again by EnemyDeadOpenFlag whenever a helper dies.
    /// </summary>
    public bool m_bRefreshOpen = true;
    public float m_fNowRefreshFlag = 0f;
    /// <summary>
    /// 刷新点列表
    /// </summary>
    public List<Vector3> m_listRefreshPos = new List<Vector3>();
    /// <summary>
    /// 刷新点列表（友方）
    /// </summary>
    public List<Vector3> m_listRefreshFriendPos = new List<Vector3>();
    /// <summary>
    /// 初始刷新点列表
    /// </summary>
    public List<Vector3> m_listBasePos = new List<Vector3>();

    /// <summary>
    /// The newest instance becomes the static Instance. A TopboardScene passes through here first,
    /// so PVPScene.Instance then refers to that derived object too.
    /// </summary>
    public PVPScene()
    {
        _instance = this;
    }

    private static PVPScene _instance = null;
    public static PVPScene Instance
    {
        get
        {
            return _instance;
        }
    }

    /// <summary>
    /// Counts only deaths of the rival's main tank, which OtherDeadDlg records, so helper deaths
    /// never end the match.
    /// </summary>
    public override bool IsOver()
    {
        return m_nEnemyDeadCount >= 3;
    }

    public override void OnSceneStart()
    {
        OnCloseOtherUI();

        InitGameConfig();

        GameObject uiSimRockObj = GameObject.Find("UISimRock");
       
        m_uiFight = uiSimRockObj.GetComponent<CUISimRocker>();

        bWaiting = true;
        BattleScene.IsFighted = true;
        IsGameOver = false;
        LimitTime = float.MaxValue;

        // Starting the timer at the cooldown makes the main tank spawn on the first refresh frame
        // after waiting ends, because the first added deltaTime pushes it past m_fMainTankCD.
        m_fMainTankNow = m_fMainTankCD;

        m_objParent = GameObject.Find("ObjParent");

        m_uiFight = GameObject.Find("UISimRock").GetComponent<CUISimRocker>();

        m_uiBeAtk = Camera.main.GetComponentInChildren<TweenAlpha>();
        m_uiBeAtk.gameObject.SetActive(false);

        //显示限定次数
        m_dicSupplys.Clear();
        m_listUsedSupplys.Clear();
        m_dicSupplys = CPlayerInfo.Instance.GetSupplys(CPlayerInfo.EM_SupplyBattleType.EM_SupplyBattleType_Random);
        foreach (CTBLInfo.ST_Supply stShowSupply in m_dicSupplys.Values)
        {
            if (stShowSupply.nType != (int)CPlayerInfo.EM_SupplyType.EM_SupplyType_Money)
            {
                m_listUsedSupplys.Add(stShowSupply.nID);
            }
        }
      
        if (this.m_objCurStage == null)
        {
            m_objCurStage = CTBLInfo.Inst.GetPVPStage();
        }

        //取随机的PVP信息
        m_nMaxEnemy = m_objCurStage.nEnemyLimit;

        Object.Instantiate(Resources.Load(m_objCurStage.strStageRes), Vector3.zero, Quaternion.identity);
        CTerrainManager.Instance.ResetTerrainPos(-6, 6, -6, 6);

        foreach (CTBLInfo.ST_StageTerrain stStageTerrain in m_objCurStage.arrStageTerrains)
        {
            CTBLInfo.ST_Terrain stTerrain = CTBLInfo.Inst.GetTerrain(stStageTerrain.nTerrainID);
            // Entries with terrain ID 50 become player base points and entries with ID 51 become
            // enemy spawn points instead of terrain. Other IDs are built only when GetTerrain
            // returns a record.
            if (stStageTerrain.nTerrainID == 50)
            {
                m_listBasePos.Add(new Vector3(stStageTerrain.nX, 0, stStageTerrain.nY));
            }
            else if (stStageTerrain.nTerrainID == 51)
            {
                m_listRefreshPos.Add(new Vector3(stStageTerrain.nX, 0, stStageTerrain.nY));
            }
            else if (stTerrain != null)
            {
                Vector3 pos = new Vector3(stStageTerrain.nX, 0, stStageTerrain.nY);
                AddTerrain(stTerrain, pos, stStageTerrain);
            }
        }

        // Falling back to the origin keeps the later Random.Range indexing valid, since indexing
        // an empty list would throw.
        if (m_listBasePos.Count <= 0)
        {
            m_listBasePos.Add(Vector3.zero);
        }
        if (m_listRefreshPos.Count <= 0)
        {
            m_listRefreshPos.Add(Vector3.zero);
        }
		// Fills all but one slot with helpers, leaving room for the rival's main tank within the
		// stage's enemy limit.
		for (int i = 0; i < m_nMaxEnemy-1 ; i++) {
            // Each helper takes its data from GetPVPEnemy, but its level is replaced by the static
            // wingman level. A limit of 5 spawns 4 helpers here, and a limit of 1 spawns none.
            CTBLInfo.ST_PVPEnemy pvp = CTBLInfo.Inst.GetPVPEnemy();
            pvp.nLevel = m_nWingmanLevel;
            Vector3 pos = m_listRefreshPos[Random.Range(0, m_listRefreshPos.Count)];
			CTankManager.Instance.AddEnemy( pvp, pos, CTankBase.EM_TankType.EM_TankType_Enemy, new CTankBase.DeadCallback(EnemyDeadOpenFlag),false);
		}
		m_bRefreshOpen = false;
        // The player's tank gets no death callback in this mode.
        CTankManager.Instance.InitSelfTank(m_listBasePos[Random.Range(0,m_listBasePos.Count)], -1, 1f, null);

        Score = 0;
        m_uiFight.OnHPChg(CTankManager.Instance.Self.m_fHP, CTankManager.Instance.Self.m_fMaxHP);
        m_uiFight.PlayStart(true);
        NGUITools.SetActive(m_uiFight.m_objBoard, false);
        m_uiFight.InitShow();
        m_uiFight.PlayTip(EM_BattleType.EM_BattleType_Random);
    }

    /// <summary>
    /// Returns early while waiting or after game over. The main-tank timer advances every frame,
    /// and one random enemy point is shared by both spawn branches. Spawning stops after three
    /// main-tank deaths, but the arrow keeps updating.
    /// </summary>
    protected override void Update2RefreshTank()
    {
        if (bWaiting || IsGameOver)
        {
            return;
        }
        m_fMainTankNow += Time.deltaTime;
        Vector3 pos = m_listRefreshPos[Random.Range(0, m_listRefreshPos.Count)];
        if (m_nEnemyDeadCount < 3)
        {
            // The main tank appears only when it is absent and its cooldown has passed. With the
            // default 3 s, it returns a little over 3 s after OtherDeadDlg zeroes the timer.
            if (!CTankManager.Instance.Enemys.ContainsKey(m_enemyGuid) && m_fMainTankNow > m_fMainTankCD)
            {
                m_enemyGuid = CTankManager.Instance.AddEnemy(m_nOtherTankID, m_nOtherTankLevel, pos, CTankBase.EM_TankType.EM_TankType_Enemy, new CTankBase.DeadCallback(OtherDeadDlg));
                CTankBase pEnemy = CTankManager.Instance.Enemys[m_enemyGuid];
                GameObject pFireSource = Object.Instantiate(Resources.Load("Effects/Tank/LaserFire2"),
                    pEnemy.transform.position, Quaternion.identity) as GameObject;
                pFireSource.transform.parent = pEnemy.transform;
                GameObject pObj = Object.Instantiate(Resources.Load("Effects/Tank/LightningRotateBall"),
                pEnemy.transform.position + Vector3.up * 0.5f, Quaternion.identity) as GameObject;
                pObj.transform.parent = pEnemy.transform;
                m_uiFight.PlayWarning();
				pEnemy.AddEquipData( CTankManager.Instance.GainEnemyEquipGain(m_jsonEnemyEquips));
            }

			// With a limit of 5, four helpers and the main tank fill the scene. When a helper
			// dies, the gate opens and the count drops to 4. After 5 s of accumulated time a new
			// helper spawns, and the gate closes again once Enemys.Count is back at 5.
			if( m_bRefreshOpen && CTankManager.Instance.CurEnemyCount() < m_nMaxEnemy )
			{
				m_fNowRefreshFlag += Time.deltaTime;
				if( m_fNowRefreshFlag >= m_fRefreshCD )
				{
					m_fNowRefreshFlag = 0;
                    CTBLInfo.ST_PVPEnemy pPvpEnemy = CTBLInfo.Inst.GetPVPEnemy();
                    pPvpEnemy.nLevel = m_nWingmanLevel;
                    CTankManager.Instance.AddEnemy( pPvpEnemy, pos, CTankBase.EM_TankType.EM_TankType_Enemy, new CTankBase.DeadCallback(EnemyDeadOpenFlag),false);
					m_bRefreshOpen = CTankManager.Instance.Enemys.Count < m_nMaxEnemy;
				}
			}
        }

        UpdateArrow();
    }

    /// <summary>
    /// Hides the arrow when the rival's main tank is absent or within the screen margins. Otherwise
    /// it places the arrow at the edge point from IsInScreen, converted through the UI camera, and
    /// turns its right axis toward the rival.
    /// </summary>
    protected void UpdateArrow()
    {
        Vector3 intersection = Vector3.zero, gameObjectPos = Vector3.zero;

        if (CTankManager.Instance.Enemys.ContainsKey(m_enemyGuid))
        {
            if (IsInScreen(CTankManager.Instance.Enemys[m_enemyGuid].gameObject, out intersection, out gameObjectPos))
            {
                NGUITools.SetActive(m_uiFight.m_uiArrow.gameObject, false);
            }
            else
            {
                m_uiFight.m_uiArrow.gameObject.transform.position = UICamera.currentCamera.ViewportToWorldPoint(intersection);
                NGUITools.SetActive(m_uiFight.m_uiArrow.gameObject, true);

                gameObjectPos = UICamera.currentCamera.ViewportToWorldPoint(gameObjectPos);
                // reset Z coordinate
                gameObjectPos.z = m_uiFight.m_uiArrow.gameObject.transform.position.z;

                Vector3 direction = (gameObjectPos - m_uiFight.m_uiArrow.transform.position).normalized;

                m_uiFight.m_uiArrow.transform.right = direction;
            }
        }
        else
        {
            NGUITools.SetActive(m_uiFight.m_uiArrow.gameObject, false);
        }
    }

    /// <summary>
    /// 是否在屏幕之内
    /// </summary>
    bool IsInScreen(GameObject go, out Vector3 intersection, out Vector3 gameObjectPos)
    {
        // screen limit border
        float left = 0.02f, right = 0.98f, up = 0.98f, down = 0.02f;

        Resolution ru = Screen.currentResolution;

        // check gameObject position      

        Vector3 target = Camera.main.WorldToViewportPoint(go.transform.position);

        // The rival counts as on screen only when its viewport position lies strictly inside a 2%
        // margin on every side.
        bool insideWidth = (target.x < right) && (target.x > left);
        bool insideHeight = (target.y < up) && (target.y > down);
        bool inside = insideWidth && insideHeight;

        Vector3 viewportPos = Camera.main.WorldToViewportPoint(go.transform.position);

        intersection = Vector2.zero;
        gameObjectPos = viewportPos;

        if (!inside)
        {
            Vector3 source = Camera.main.WorldToViewportPoint(CTankManager.Instance.Self.transform.position);
            // The arrow sits where the line from the player to the rival crosses a horizontal line
            // at 93% or 7% of viewport height, depending on whether the rival is above or below.
            Vector3 LB = new Vector3(0, viewportPos.y > source.y ? 0.93f : 0.07f, 0);
            Vector3 RB = new Vector3(ru.width, viewportPos.y > source.y ? 0.93f : 0.07f, 0);
            intersection = GetIntersection(source, viewportPos, LB, RB);         
            // A rival off to the side reaches a side line first, at 7% or 93% of viewport width.
            if (!(intersection.x >= 0.07f && intersection.x <= 0.93f))
            {
                Vector3 side = new Vector3(viewportPos.x > source.x ? 0.93f : 0.07f, 0, 0);
                intersection = GetIntersection(source, viewportPos, side, side + Vector3.up);
            }
        }

        return inside;
    }

    /// <summary>
    /// 获得线段的交点
    /// </summary>
    /// <param name="aStart"></param>
    /// <param name="aEnd"></param>
    /// <param name="bStart"></param>
    /// <param name="bEnd"></param>
    /// <returns></returns>
    Vector2 GetIntersection(Vector3 aStart, Vector3 aEnd, Vector3 bStart, Vector3 bEnd)
    {
        // Uses the determinant form for the crossing of two infinite lines, so the point may lie
        // outside both segments. For example, a player at (0.5, 0.5), a rival at (0.5, 1.5) and
        // the line y = 0.93 give (0.5, 0.93). Parallel lines make the denominator zero, and float
        // division then yields infinity or NaN rather than throwing.
        float pX = ((aStart.x - aEnd.x) * (bStart.x * bEnd.y - bEnd.x * bStart.y) - (bStart.x - bEnd.x) * (aStart.x * aEnd.y - aEnd.x * aStart.y))
              / ((bStart.x - bEnd.x) * (aStart.y - aEnd.y) - (aStart.x - aEnd.x) * (bStart.y - bEnd.y));
        float pY = ((aStart.y - aEnd.y) * (bStart.x * bEnd.y - bEnd.x * bStart.y) - (aStart.x * aEnd.y - aEnd.x * aStart.y) * (bStart.y - bEnd.y))
                   / ((aStart.y - aEnd.y) * (bStart.x - bEnd.x) - (aStart.x - aEnd.x) * (bStart.y - bEnd.y));
        return new Vector3(pX, pY, 0f);
    } 

    /// <summary>
    /// Death callback of the rival's main tank. It counts the death for IsOver and zeroes the
    /// timer, so the next spawn waits a full m_fMainTankCD.
    /// </summary>
    void OtherDeadDlg(CTankBase tank)
    {
        m_nEnemyDeadCount++;
        m_fMainTankNow = 0f;
    }

	/// <summary>
	/// Death callback of every helper. It only reopens the gate, so the next spawn still waits for
	/// m_fRefreshCD to accumulate.
	/// </summary>
	void EnemyDeadOpenFlag( CTankBase tank )
	{
		m_bRefreshOpen = true;
	}
}
