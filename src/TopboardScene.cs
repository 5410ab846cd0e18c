/*
 * Runs a team match between the player's side (A) and a rival's side (B). Each side starts at 20
 * points and loses one whenever one of its tanks dies. IsOver ends the match when either score
 * reaches zero, and the scoreboard's SetTime can end it through GameOver. OnSceneStart reads base,
 * enemy and friendly spawn points, then places the player, two friendly wingmen and two rival
 * wingmen, all reporting deaths to EnemyDeadDlg. Each frame Update2RefreshTank spawns the rival's
 * main tank, drives the clock and the inherited arrow, and EnemyDeadDlg respawns fallen tanks and
 * updates the scoreboard.
 */
using UnityEngine;

/// <summary>
/// 头对头系统
/// </summary>
public class TopboardScene : PVPScene
{
    /// <summary>
    /// Tank ID and level for the two rival wingmen placed at start.
    /// </summary>
    public static int m_nOtherWingmanTankID;
    public static int m_nOtherWingmanTankLevel;

    /// <summary>
    /// 主对手刷出时间
    /// </summary>
    public float m_fMainTankCD = 5f;
    /// <summary>
    /// 主对手刷出计时器
    /// </summary>
	public float m_fNowRefreshFlag = 0f;/// <summary>
    /// 主对手最大数量
    /// </summary>
    public int m_nMaxEnemy = 5;

    /// <summary>
    /// A的分数
    /// </summary>
    public int m_nAScore = 20;
    /// <summary>
    /// B的分数
    /// </summary>
    public int m_nBScore = 20;

    /// <summary>
    /// 时间板子
    /// </summary>
    public CUIScoreboard m_uiScoreBoard;

    /// <summary>
    /// One-shot flag, so the 20-second warning plays once per match.
    /// </summary>
    protected bool bWariningTime = true;

    /// <summary>
    /// The base constructor runs first, so PVPScene.Instance and TopboardScene.Instance both point
    /// at this object afterwards.
    /// </summary>
    public TopboardScene()
    {
        _instance = this;
    }

    private static TopboardScene _instance = null;
    public static TopboardScene Instance
    {
        get
        {
            return _instance;
        }
    }

    /// <summary>
    /// IsOver is true when either score is at or below zero. IsAWin reports A's win whenever B is
    /// at zero, whatever A's score.
    /// </summary>
    public override bool IsOver()
    {
        return m_nAScore <= 0 || !(m_nBScore > 0);
    }

    public bool IsAWin()
    {
        return m_nBScore <= 0;
    }

    public override void OnSceneStart()
    {
        OnCloseOtherUI();

        InitGameConfig();

        GameObject uiSimRockObj = GameObject.Find("UISimRock");

        m_uiFight = uiSimRockObj.GetComponent<CUISimRocker>();

        bWariningTime = true;
        bWaiting = true;
        BattleScene.IsFighted = true;
        IsGameOver = false;
        LimitTime = 120;

        // This m_fMainTankCD is the class's own 5 s field, which hides PVPScene's 3 s one, while
        // m_fMainTankNow is inherited.
        m_fMainTankNow = m_fMainTankCD;

        m_objParent = GameObject.Find("ObjParent");
        m_uiScoreBoard = GameObject.Find("UIScoreboard").GetComponent<CUIScoreboard>();
        m_uiFight = GameObject.Find("UISimRock").GetComponent<CUISimRocker>();

        m_uiBeAtk = Camera.main.GetComponentInChildren<TweenAlpha>();
        m_uiBeAtk.gameObject.SetActive(false);

        //显示限定次数
        m_dicSupplys.Clear();
        m_listUsedSupplys.Clear();
        m_dicSupplys = CPlayerInfo.Instance.GetSupplys(CPlayerInfo.EM_SupplyBattleType.EM_SupplyBattleType_Topboard);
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
            if (stStageTerrain.nTerrainID == 50)
            {
                m_listBasePos.Add(new Vector3(stStageTerrain.nX, 0, stStageTerrain.nY));
            }
            else if (stStageTerrain.nTerrainID == 51)
            {
                m_listRefreshPos.Add(new Vector3(stStageTerrain.nX, 0, stStageTerrain.nY));
            }
            else if (stStageTerrain.nTerrainID == 52)
            {
                m_listRefreshFriendPos.Add(new Vector3(stStageTerrain.nX, 0, stStageTerrain.nY));
            }
            else if (stTerrain != null)
            {
                AddTerrain(stTerrain, new Vector3(stStageTerrain.nX, 0, stStageTerrain.nY), stStageTerrain);
            }
        }

        // The player's current tank at level 1 supplies nWingman, the tank ID of the friendly
        // wingmen.
        CTBLInfo.ST_Tank pTankInfo = CTBLInfo.Inst.GetTank(CPlayerInfo.Instance.m_nCurTankID, 1);
        CPlayerInfo.ST_EquipInfo pGunEquip = CPlayerInfo.Instance.GetActiveEquipByType(CTBLInfo.EM_EquipType.EM_EquipType_Gun);
        CPlayerInfo.ST_EquipInfo pHullEquip = CPlayerInfo.Instance.GetActiveEquipByType(CTBLInfo.EM_EquipType.EM_EquipType_Armor);
        CPlayerInfo.ST_EquipInfo pReloadEquip = CPlayerInfo.Instance.GetActiveEquipByType(CTBLInfo.EM_EquipType.EM_EquipType_Reload);
        int nWingmanLev = (pGunEquip != null ? pGunEquip.nLevel : 0) +
            (pHullEquip != null ? pHullEquip.nLevel : 0) + (pReloadEquip != null ? pReloadEquip.nLevel : 0);
        // The level is the summed level of the active gun, armor and reload equipment, with
        // missing slots counted as 0, divided by 7.5 and floored. For example, 5 + 6 + 4 = 15
        // gives 2, and 14 gives 1.87, so 1.
        nWingmanLev = (int)Mathf.Floor(nWingmanLev / 7.5f);
        if (m_listBasePos.Count <= 0)
        {
            m_listBasePos.Add(Vector3.zero);
        }
        if (m_listRefreshPos.Count <= 0)
        {
            m_listRefreshPos.Add(Vector3.zero);
        }
        if (m_listRefreshFriendPos.Count <= 0)
        {
            m_listRefreshFriendPos.Add(Vector3.zero);
        }
        Vector3 pos = m_listRefreshPos[Random.Range(0, m_listRefreshPos.Count)];
        Vector3 friendPos = m_listRefreshFriendPos[Random.Range(0, m_listRefreshFriendPos.Count)];
        // Both friendly wingmen appear at the single friendPos chosen above and are typed Self.
        // Each rival wingman gets a freshly drawn enemy point.
        CTankManager.Instance.AddEnemy(pTankInfo.nWingman, nWingmanLev, friendPos, CTankBase.EM_TankType.EM_TankType_Self, new CTankBase.DeadCallback(EnemyDeadDlg));
        pos = m_listRefreshPos[Random.Range(0, m_listRefreshPos.Count)];
        CTankManager.Instance.AddEnemy(pTankInfo.nWingman, nWingmanLev, friendPos, CTankBase.EM_TankType.EM_TankType_Self, new CTankBase.DeadCallback(EnemyDeadDlg));
        pos = m_listRefreshPos[Random.Range(0, m_listRefreshPos.Count)];
        CTankManager.Instance.AddEnemy(m_nOtherWingmanTankID, m_nOtherWingmanTankLevel, pos, CTankBase.EM_TankType.EM_TankType_Enemy, new CTankBase.DeadCallback(EnemyDeadDlg));
        pos = m_listRefreshPos[Random.Range(0, m_listRefreshPos.Count)];
        CTankManager.Instance.AddEnemy(m_nOtherWingmanTankID, m_nOtherWingmanTankLevel, pos, CTankBase.EM_TankType.EM_TankType_Enemy, new CTankBase.DeadCallback(EnemyDeadDlg));

        // Unlike the base mode, the player's tank reports its death to EnemyDeadDlg, so it
        // respawns and costs side A a point.
        CTankManager.Instance.InitSelfTank(m_listBasePos[Random.Range(0, m_listBasePos.Count)], -1, 1f, new CTankBase.DeadCallback(EnemyDeadDlg));

        Score = 0;
        m_uiFight.OnHPChg(CTankManager.Instance.Self.m_fHP, CTankManager.Instance.Self.m_fMaxHP);
        m_uiFight.PlayStart(true);
        NGUITools.SetActive(m_uiFight.m_objBoard, false);
        m_uiFight.InitShow();
        m_uiFight.PlayTip(EM_BattleType.EM_BattleType_TopBoard);
    }

    /// <summary>
    /// Unlike the base version, there is no helper refresh and no cap on main-tank deaths. The main
    /// tank respawns whenever it has been absent past the cooldown, and other tanks return through
    /// EnemyDeadDlg.
    /// </summary>
    protected override void Update2RefreshTank()
    {
        if (bWaiting || IsGameOver)
        {
            return;
        }
        m_fMainTankNow += Time.deltaTime;
        Vector3 pos = m_listRefreshPos[Random.Range(0, m_listRefreshPos.Count)];
        if (!CTankManager.Instance.Enemys.ContainsKey(m_enemyGuid) && m_fMainTankNow > m_fMainTankCD)
        {
            m_enemyGuid = CTankManager.Instance.AddEnemy(PVPScene.m_nOtherTankID, PVPScene.m_nOtherTankLevel, pos, CTankBase.EM_TankType.EM_TankType_Enemy, new CTankBase.DeadCallback(EnemyDeadDlg));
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

        UpdateArrow();
        // Remaining time subtracts fWaittime only once it is negative, truncated to whole seconds.
        // For example, fWaittime = -30.4 gives (int)89.6 = 89. A true return from SetTime ends the
        // match with GameOver(false).
        if (m_uiScoreBoard.SetTime((int)(LimitTime + Mathf.Min(0f, fWaittime))))
        {
            GameOver(false);
        }
        // On the frame the warning fires, the else branch is skipped, so time-triggered skills
        // miss that one frame.
        if (bWariningTime && (int)(LimitTime + Mathf.Min(0f, fWaittime)) <= 20f)
        {
            m_uiFight.PlayRight("w9");
            bWariningTime = false;
        }
        else if (fWaittime < 0)
        {
            // fTimeRate is the remaining fraction of the limit; fWaittime = -30 gives 90 / 120 =
            // 0.75.
            CSkillManager.TriggerSkill(CSkillManager.EM_TriggerType.EM_TriggerType_Time,
                new CSkillManager.ST_Param() { pMainTank = CTankManager.Instance.Self, pOtherTank = CTankManager.Instance.Self, fTimeRate = (LimitTime + fWaittime) / LimitTime });
        }
    }

    /// <summary>
    /// Shared death callback for every tank in this mode. The rival's main tank only restarts its
    /// cooldown, and the player respawns at once at a random base point. Any other tank is re-added
    /// through a timer with the same tank ID, level and type, at a fresh point for its side.
    /// </summary>
    void EnemyDeadDlg(CTankBase tank)
    {
        if (!tank.Guid.Equals(m_enemyGuid))
        {
            if (tank.Guid.Equals(CTankManager.Instance.Self.Guid))
            {
                CTankManager.Instance.InitSelfTank(m_listBasePos[Random.Range(0, m_listBasePos.Count)], -1, 1f, new CTankBase.DeadCallback(EnemyDeadDlg));
                m_uiFight.OnHPChg(CTankManager.Instance.Self.m_fHP, CTankManager.Instance.Self.m_fMaxHP);
            }
            else
            {
                Vector3 vecRefreshPos = Vector3.zero;
                if (tank.m_emType == CTankBase.EM_TankType.EM_TankType_Self)
                {
                    vecRefreshPos = m_listRefreshFriendPos[Random.Range(0, m_listRefreshFriendPos.Count)];
                }
                else//EM_TankType_Enemy
                {
                    vecRefreshPos = m_listRefreshPos[Random.Range(0, m_listRefreshPos.Count)];
                }

                // A random ID from 1000000 to int.MaxValue - 1 names the timer. The delegate
                // captures the tank and the chosen point, then stops that same timer after
                // respawning.
                int nTimerID = Random.Range(1000000, int.MaxValue);
                CTimeCtrlManager.Instance.StartTimer(nTimerID, 1, 1, delegate
                {
                    CTankManager.Instance.AddEnemy(tank.m_pTankInfo.nID, tank.nLev, vecRefreshPos, tank.m_emType, new CTankBase.DeadCallback(EnemyDeadDlg));

                    CTimeCtrlManager.Instance.StopTimer(nTimerID);
                });
            }
        }
        else
        {
            m_fMainTankNow = 0f;
        }

        // The side is decided by m_emType: Self-typed tanks cost A, and everything else, including
        // the rival's main tank, costs B. Both scores are clamped at zero, so A at 1 losing a
        // wingman drops to 0 and IsOver becomes true.
        if (tank.m_emType == CTankBase.EM_TankType.EM_TankType_Self)
        {
            this.m_nAScore -= 1;
            this.m_nAScore = Mathf.Max(0, this.m_nAScore);
        }
        else
        {
            this.m_nBScore -= 1;
            this.m_nBScore = Mathf.Max(0, this.m_nBScore);
        }

        m_uiScoreBoard.SetValue(this.m_nAScore, this.m_nBScore);
    }
}
