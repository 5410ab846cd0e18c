/*
 * Runs one tank battle as a scene: it loads the stage, places terrain and tanks, counts down a
 * start delay, moves the camera, decides stars and game over, and sells extra lives. OnSceneStart
 * fills the state that the rest of the file reads: the current stage, the queue of enemies not yet
 * spawned, the list of home terrain and the supplies in use. OnSceneUpdate then drives timers and
 * the camera each frame. Enemy deaths pull the next queued enemy through onDead. GameOver either
 * ends the battle, moves endless mode to its next level, or opens the buy-life board, whose
 * callbacks resume the battle or close it.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.Linq;

public partial class BattleScene : CSceneBase
{
    #region Sigleton
    /// <summary>
    /// Each construction overwrites the static instance, so Instance returns the scene built most
    /// recently.
    /// </summary>
    public BattleScene()
    {
        _instance = this;
    }

    private static BattleScene _instance;
    public static BattleScene Instance
    {
        get { return _instance; }
    }
    #endregion

    #region Members
    protected GameObject m_objParent;
    public GameObject ObjParent { get { return m_objParent; } }
    /// <summary>
    /// Tween shown by BeAtk as the hit flash; OnSceneStart finds it under the main camera and hides
    /// it.
    /// </summary>
    protected TweenAlpha m_uiBeAtk;
    //
    public CTBLInfo.ST_Stage m_objCurStage;
    protected float m_fStartTime;
    /// <summary>
    /// Seconds left on the current protective ring; OnSceneUpdate counts it down only while bSteady
    /// is true.
    /// </summary>
    protected float m_fSteadyTime;
    protected bool bSteady = false;
    /// <summary>
    /// Seconds of camera shake left after a hit; BeAtk sets it to 0.3 and OnSceneUpdate lowers it
    /// every frame.
    /// </summary>
    protected float fBeAtkTime;
    /// <summary>
    /// Seconds played since the start delay ended; Assessment compares it with m_TargetTime for a
    /// Time target.
    /// </summary>
    protected float m_RunTime;
    protected float m_TargetTime;
    /// <summary>
    /// Slot of the last home terrain added, kept so OnOkBuyLife can rebuild the home after it was
    /// destroyed.
    /// </summary>
    private CTBLInfo.ST_StageTerrain m_homeInfo;

    // enemy
    protected List<CTBLInfo.ST_StageEnemy> m_listEnemyRemain = new List<CTBLInfo.ST_StageEnemy>();

    // wait start
    protected bool bWaiting = true;
    /// <summary>
    /// Start delay in seconds; OnSceneStart resets it to 2.5, and it keeps falling below zero,
    /// which IsStarted relies on.
    /// </summary>
    protected float fWaittime = 2;

    // game
    public CUISimRocker m_uiFight;

    public bool IsGameOver { get; set; }
    public int Score { get; set; }
    public float LimitTime { get; set; }
    /// <summary>
    /// Static fields such as this one, ReadyStageID, EndlessLevel and nBuyLifeCount live outside
    /// any scene instance, so their values carry over when ReloadScene rebuilds the battle.
    /// </summary>
    public static EM_BattleType m_emBattleType = EM_BattleType.EM_BattleType_PVE;
    public static int ReadyStageID = 1; 
    public static int EndlessLevel{ get; set; }
    public static bool IsEndless
    {
        get
        {
            return BattleScene.m_emBattleType == BattleScene.EM_BattleType.EM_BattleType_Endless;
        }
    }
    public static bool IsFighted { get; set; }
    public static bool IsReward { get; set; }
    public static int BossNum { get; set; }

    /// <summary>
    /// Terrain pieces whose destruction ends the game; the steady functions build their rings
    /// around each entry.
    /// </summary>
    protected List<CTerrainBase> m_listHome = new List<CTerrainBase>();

    /// <summary>
    /// Supplies for this battle by type; OnSceneStart replaces the dictionary with the player's
    /// supplies for stage or endless mode.
    /// </summary>
    public Dictionary<CPlayerInfo.EM_SupplyType, CTBLInfo.ST_Supply> m_dicSupplys = new Dictionary<CPlayerInfo.EM_SupplyType, CTBLInfo.ST_Supply>();
    public List<int> m_listUsedSupplys = new List<int>();
    /// <summary>
    /// Returns 0 when the supply type is absent, so callers can treat a missing supply as a zero
    /// bonus.
    /// </summary>
    public float GetSupplyValue(CPlayerInfo.EM_SupplyType emSupplyType)
    {
        if(m_dicSupplys.ContainsKey(emSupplyType))
        {
            return m_dicSupplys[emSupplyType].fSupplyValue;
        }
        return 0;
    }

    public static int nBuyLifeCount = 0;
    public enum EM_BattleType
    {
        EM_BattleType_Random,
        EM_BattleType_TopBoard,
        EM_BattleType_PVE,
        EM_BattleType_Endless,
        EM_BattleType_Multi
    }
    public enum EMGameOverType
    {
        NONE,
        SELFOVER,
        HOMEOVER,
    }
    protected EMGameOverType m_emOverType = EMGameOverType.NONE;
    #endregion

    #region Event
    /// <summary>
    /// True once the start delay has run out and the battle has not ended.
    /// </summary>
    public bool IsStarted()
    {
        return fWaittime <= 0 && !IsGameOver;
    }
    public virtual bool IsOver()
    {
        // The battle counts as cleared only when no enemy tank is alive and none is still queued.
        return CTankManager.Instance.IsEnemyEmpty() && !(m_listEnemyRemain.Count > 0);
    }

    protected void ReloadScene()
    {
        CSceneMgr.Instance.LoadScene("BattleScene");
    }
    #endregion

    #region Help
    /// <summary>
    /// One slot per stage target, with 1 for a met target; a loss returns all zeros. Example: an HP
    /// target with nRate 50 and max HP 200 needs at least 100 HP left, and a Time target needs
    /// m_RunTime no higher than m_TargetTime.
    /// </summary>
    public int[] Assessment(bool isWin)
    {
        int[] nStar = new int[] { 0, 0, 0 };//Max 3star
        if (isWin == false)
        {
            return nStar;
        }

        for (int i = 0; i < m_objCurStage.aryTarget.Length; i++)
        {
            CTBLInfo.ST_StageTarget stStageTarget = CTBLInfo.Inst.GetStageTarget(m_objCurStage.aryTarget[i]);
            if (stStageTarget.nType == CTBLInfo.TargetType.Time)
            {
                if (m_RunTime <= m_TargetTime)
                {
                    nStar[i] = 1;
                }
            }
            else if (stStageTarget.nType == CTBLInfo.TargetType.HP)
            {
                if (CTankManager.Instance.Self != null)
                {
                    if (CTankManager.Instance.Self.m_fHP >= CTankManager.Instance.Self.m_fMaxHP * stStageTarget.nRate / 100)
                    {
                        nStar[i] = 1;
                    }
                }
            }
            else
            {
                // Target types other than Time and HP count as met whenever the battle is won.
                nStar[i] = 1;
            }
        }
        return nStar;
    }
    public void GameOver(bool isWin, EMGameOverType emType = EMGameOverType.NONE)
    {
        // Repeated calls after the battle has ended are ignored; while the buy-life board is open
        // IsGameOver is still false, so another call can still reach here.
        if (IsGameOver)
        {
            return;
        }

        // An endless win shows no result screen: stage and level counters advance and the scene
        // reloads into the next round.
        if (isWin == true && IsEndless == true)
        {
            IsGameOver = true;

            ReadyStageID++;
            EndlessLevel++;
            IsReward = true;
            m_uiFight.DoReloadScene();
        }
        else
        {
            CUIBaseEventElements.bActive = true;

            if (isWin == false)
            {
                // The buy-life board is offered only for a named cause (SELFOVER or HOMEOVER), in
                // PVE or endless mode, and while purchases remain; any other loss goes straight to
                // the result screen.
                bool bOpen = true;
                if (emType == EMGameOverType.NONE)
                {
                    bOpen = false;
                }
                if (m_emBattleType != EM_BattleType.EM_BattleType_PVE && m_emBattleType != EM_BattleType.EM_BattleType_Endless)
                {
                    bOpen = false;
                }
                if (nBuyLifeCount <= 0)
                {
                    bOpen = false;
                }
                if (bOpen)
                {
                    OpenBuyLifeBoard(emType);
                }
                else
                {
                    IsGameOver = true;
                    CUIManager.Inst.CreateUI(CUIManager.EM_UIList.EM_UIList_BattleResult, true, null, isWin);
                }
            }
            else
            {
                IsGameOver = true;
                CUIManager.Inst.CreateUI(CUIManager.EM_UIList.EM_UIList_BattleResult, true, null, isWin);
            }
        }
    }

    /// <summary>
    /// Setup order matters: supplies are read before the steady checks at the end, the stage must
    /// be known before terrain and enemies are placed, and the self tank must exist before its HP
    /// is sent to the UI.
    /// </summary>
    public override void OnSceneStart()
    {
        OnCloseOtherUI();
        InitGameConfig();
        GameObject uisimRockObj = GameObject.Find("UISimRock");
        m_uiFight = uisimRockObj.GetComponent<CUISimRocker>();
        bWaiting = true;
        IsFighted = true;
        IsGameOver = false;

        m_objParent = GameObject.Find("ObjParent");
        m_uiBeAtk = Camera.main.GetComponentInChildren<TweenAlpha>();
        m_uiBeAtk.gameObject.SetActive(false);
        LimitTime = float.MaxValue;

        m_dicSupplys.Clear();
        m_listUsedSupplys.Clear();
        // Supply IDs other than money are listed as used from the start; MakeSteady adds the
        // steady supply's ID if it is not already there.
        m_dicSupplys = CPlayerInfo.Instance.GetSupplys(BattleScene.IsEndless ? CPlayerInfo.EM_SupplyBattleType.EM_SupplyBattleType_Endless : CPlayerInfo.EM_SupplyBattleType.EM_SupplyBattleType_Stage);
        foreach (var sp in m_dicSupplys)
        {
            if (sp.Value.nType != (int)CPlayerInfo.EM_SupplyType.EM_SupplyType_Money)
            {
                m_listUsedSupplys.Add(sp.Value.nID);
            }
        }

        // Stage choice falls back in turn: a stage already set, then the stage ReadyStageID names,
        // then stage 1; ReadyStageID is then synced to the chosen stage.
        if (m_objCurStage == null)
        {
            m_objCurStage = CTBLInfo.Inst.GetStageByID(ReadyStageID);
        }
        if (m_objCurStage == null)
        {
            m_objCurStage = CTBLInfo.Inst.GetStageByID(1);
        }
        ReadyStageID = m_objCurStage.nID;
        if (IsEndless)
        {
            CGameDiffculty.Strengthen(EndlessLevel);
        }
        else
        {
            CGameDiffculty.SetLevelByStage(ReadyStageID);
        }
        if (!IsEndless)
        {
            TDGAMission.OnBegin("stage_" + m_objCurStage.nID);
        }
        Instantiate(Resources.Load(m_objCurStage.strStageRes), Vector3.zero, Quaternion.identity);
        m_listEnemyRemain.Clear();
        // Enemies are copied into a working queue, so spawning and removing entries leaves the
        // stage's own array intact.
        m_listEnemyRemain.AddRange(m_objCurStage.arrStageEnemy.Clone() as CTBLInfo.ST_StageEnemy[]);

        // init tips
        if (m_emBattleType == EM_BattleType.EM_BattleType_PVE || m_emBattleType == EM_BattleType.EM_BattleType_Endless)
        {
            foreach (CTBLInfo.ST_StageEnemy enemy in m_objCurStage.arrStageEnemy)
            {
                m_uiFight.AddEnemyInfo(enemy.nTankID, (int)(CTBLInfo.TankModel.AI));
            }
            m_uiFight.RefreshEnemyList();
        }


        // init bg
        CTerrainManager.Instance.ResetTerrainPos(m_objCurStage.nEndBorder[0], m_objCurStage.nEndBorder[1], m_objCurStage.nEndBorder[2], m_objCurStage.nEndBorder[3]);
        // init terrain
        foreach (CTBLInfo.ST_StageTerrain terrain in m_objCurStage.arrStageTerrains)
        {
            CTBLInfo.ST_Terrain terrainInfo = CTBLInfo.Inst.GetTerrain(terrain.nTerrainID);
            if (terrainInfo == null)
            {
                continue;
            }
            Vector3 pos = new Vector3(terrain.nX, 0f, terrain.nY);
            AddTerrain(terrainInfo, pos, terrain);
        }

        // init tank
        float fOwnAttrRate = CPlayerInfo.Instance.GetCurCombat() < m_objCurStage.nCombat ? 0.5f : 1f;
        CTankManager.Instance.InitSelfTank(new Vector3(0, 0, -4), -1, fOwnAttrRate);

        // Spawns from the front of the queue until the stage's enemy limit is reached; each
        // spawned tank gets onDead as its death callback so the queue can refill the field.
        while (CTankManager.Instance.Enemys.Count < m_objCurStage.nEnemyLimit && m_listEnemyRemain.Count > 0)
        {
            CTBLInfo.ST_StageEnemy enemy = m_listEnemyRemain[0];
            CTankManager.Instance.AddEnemy(enemy, new Vector3(enemy.nX, 0, enemy.nY), -1, enemy.nDropPropID, emTankType: CTankBase.EM_TankType.EM_TankType_Enemy, dlgDead: onDead);
            m_listEnemyRemain.Remove(enemy);

        }

        if (m_objCurStage.emType == CTBLInfo.EM_StageType.BOSS)
        {
            // The index is raised and lowered on each pass, so it stays 0; each pass spawns the
            // first queued enemy and removes it, which empties the queue. These boss-stage enemies
            // get no death callback.
            for (int i = 0; i < m_listEnemyRemain.Count; ++i, --i)
            {
                CTBLInfo.ST_StageEnemy enemy = m_listEnemyRemain[i];
                CTankManager.Instance.AddEnemy(enemy, new Vector3(enemy.nX, 0, enemy.nY), -1, enemy.nDropPropID, emTankType: CTankBase.EM_TankType.EM_TankType_Enemy, dlgDead: null);
                m_listEnemyRemain.Remove(enemy);
            }
        }

        m_RunTime = 0;
        m_TargetTime = 0;
        // m_TargetTime takes the rate of the first Time target and stays 0 when the stage has
        // none.
        int[] targetIdx = CTBLInfo.Inst.GetStageByID(ReadyStageID).aryTarget;
        for (int i = 0; i < targetIdx.Length; i++)
        {
            CTBLInfo.ST_StageTarget target = CTBLInfo.Inst.GetStageTarget(targetIdx[i]);
            if (target.nType == CTBLInfo.TargetType.Time)
            {
                m_TargetTime = target.nRate;
                break;
            }

        }

        Score = 0;

        this.fWaittime = 2.5f;

        // ui
        BossNum = m_objCurStage.nBossNum;
        m_uiFight.OnHPChg(CTankManager.Instance.Self.m_fHP, CTankManager.Instance.Self.m_fMaxHP);
        m_uiFight.PlayStart(true);
        m_uiFight.PlayTip(m_emBattleType);
        NGUITools.SetActive(m_uiFight.m_objBoard, false);
        NGUITools.SetActive(m_uiFight.m_objPause, false);
        m_uiFight.InitShow();

        // suppl
        if (Instance.m_dicSupplys.ContainsKey(CPlayerInfo.EM_SupplyType.EM_SupplyType_Steady))
        {
            this.MakeSteady(30f, 3);
        }
        else
        {
            this.ClearSteady();
            this.RefreshSteady();
        }
    }
    protected CTerrainBase AddTerrain(CTBLInfo.ST_Terrain terrain, Vector3 position, CTBLInfo.ST_StageTerrain slotInfo = null)
    {
        // The new piece is placed under ObjParent, which is where the steady functions look for
        // terrain.
        GameObject objOwn = Instantiate(Resources.Load(terrain.strResources)) as GameObject;
        objOwn.transform.parent = m_objParent.transform;
        objOwn.transform.position = position;
        CTerrainBase terScript = objOwn.GetComponent<CTerrainBase>();
        terScript.InitData(terrain.nID);
        if (slotInfo == null)
        {
            // Without slot info the grid index comes from the world position: grid Y is world z,
            // as in the slot-based positions.
            terScript.nXIdx = (int)position.x;
            terScript.nYIdx = (int)position.z;
        }
        else
        {
            terScript.nXIdx = slotInfo.nX;
            terScript.nYIdx = slotInfo.nY;
        }
        CTerrainManager.Instance.AddTerrain(terScript, true);

        // A piece flagged to end the game is a home: one hit destroys it, and its slot is kept for
        // the buy-life rebuild.
        if (terrain.bGameoverOnDestory)
        {
            m_homeInfo = slotInfo;
            terScript.nMaxHitCount = 1;
            m_listHome.Add(terScript);
        }
        return terScript;
    }
    public void BeAtk()
    {
        // The tween is reset before it plays, so a new hit restarts the flash from the beginning.
        m_uiBeAtk.gameObject.SetActive(true);
        m_uiBeAtk.Reset();
        m_uiBeAtk.Toggle();
        fBeAtkTime = 0.3f;
    }

    public void RemoveHome(CTerrainBase script)
    {
        m_listHome.Remove(script);
    }

    /// <summary>
    /// Around each home it kills enemies and removes other terrain within 2 units, then fills the
    /// eight cells next to the home, skipping any with x or z beyond 6. Example: a home at (0,0,-6)
    /// gets five cells, because the row at z = -7 is out of range.
    /// </summary>
    public void MakeSteady(float fSteadyTime = 30f, int nTerrainID = 3)
    {
        // The terrain snapshot is taken before new pieces are added, so the new ring pieces are
        // never matched for removal in this call.
        CTerrainBase[] allTerrain = m_objParent.GetComponentsInChildren<CTerrainBase>();
        List<CTankBase> readyDead = new List<CTankBase>();
        List<CTerrainBase> readyRemove = new List<CTerrainBase>();
        List<Vector3> readyAdd = new List<Vector3>();

        CTBLInfo.ST_Terrain terrainInfo = CTBLInfo.Inst.GetTerrain(nTerrainID);
        // This pass only collects work; removing, killing and adding run after it, so none of them
        // happens while Enemys.Values is being enumerated.
        m_listHome.ForEach(delegate(CTerrainBase home)
            {
                if (m_dicSupplys.ContainsKey(CPlayerInfo.EM_SupplyType.EM_SupplyType_Steady))
                {
                    CTBLInfo.ST_Supply supply = m_dicSupplys[CPlayerInfo.EM_SupplyType.EM_SupplyType_Steady];
                    if (!m_listUsedSupplys.Contains(supply.nID))
                    {
                        m_listUsedSupplys.Add(supply.nID);
                    }
                }

                foreach (CTankBase enemy in CTankManager.Instance.Enemys.Values)
                {
                    if ((home.transform.position - enemy.transform.position).magnitude < 2)
                    {
                        readyDead.Add(enemy);
                    }
                }

                readyRemove.AddRange(Array.FindAll<CTerrainBase>(allTerrain, item => (home != item) && (home.transform.position - item.transform.position).magnitude < 2));

                for (int x = -1; x <= 1; x++)
                {
                    for (int z = -1; z <= 1; z++)
                    {
                        Vector3 pos = home.transform.position + new Vector3(x, 0, z);
                        if (x == 0 && z == 0)
                        {
                            continue;
                        }
                        if (Math.Abs(pos.x) > 6)
                        {
                            continue;
                        }
                        if (Math.Abs(pos.z) > 6)
                        {
                            continue;
                        }
                        readyAdd.Add(pos);
                    }
                }
            });
        foreach (CTerrainBase item in readyRemove)
        {
            item.Destory();
        }
        foreach (CTankBase enemy in readyDead)
        {
            enemy.Dead(false);
        }
        foreach (Vector3 pos in readyAdd)
        {
            CTerrainBase script = AddTerrain(terrainInfo, pos);
            script.bSelfProtect = true;
        }

        // With the steady supply the timer is 1e9 seconds, so the ring effectively lasts the whole
        // battle; otherwise it expires after fSteadyTime and OnSceneUpdate calls RefreshSteady.
        m_fSteadyTime = m_dicSupplys.ContainsKey(CPlayerInfo.EM_SupplyType.EM_SupplyType_Steady) ? 1e9f : fSteadyTime;
        bSteady = true;
    }
    public void ClearSteady()
    {
        // Removes every terrain piece within 2 units of a home, except the home itself, and adds
        // nothing back.
        CTerrainBase[] allTerrain = m_objParent.GetComponentsInChildren<CTerrainBase>();
        List<CTerrainBase> readyRemove = new List<CTerrainBase>();
        m_listHome.ForEach(delegate(CTerrainBase home)
        {
            readyRemove.AddRange(Array.FindAll<CTerrainBase>(allTerrain, item => (home != item) && (home.transform.position - item.transform.position).magnitude < 2));
        });
        foreach (CTerrainBase item in readyRemove)
        {
            item.Destory();
        }
    }

    public void RefreshSteady()
    {
        CTerrainBase[] allTerrain = m_objParent.GetComponentsInChildren<CTerrainBase>();
        List<CTerrainBase> readyRemove = new List<CTerrainBase>();
        // The replacement type is the stage's nSteady terrain, the same one OnOkBuyLife passes to
        // MakeSteady.
        CTBLInfo.ST_Terrain terrainInfo = CTBLInfo.Inst.GetTerrain(m_objCurStage.nSteady);
        m_listHome.ForEach(delegate(CTerrainBase home)
        {
            readyRemove.AddRange(Array.FindAll<CTerrainBase>(allTerrain, item => (home != item) && (home.transform.position - item.transform.position).magnitude < 2));
        });
        foreach (CTerrainBase item in readyRemove)
        {
            // Each piece around the base is replaced in place by the stage's nSteady terrain,
            // marked self-protecting. The old piece is destroyed first, so clearing its cell does
            // not clear the new piece's.
            item.Destory();
            CTerrainBase script = AddTerrain(terrainInfo, item.transform.position);
            script.bSelfProtect = true;
        }
    }

    public override void OnSceneLeave()
    {
        // The fight UI is closed before the base leave logic runs, then tanks and terrain are
        // cleared.
        m_uiFight.Close();
        base.OnSceneLeave();
        CTankManager.Instance.Destory();
        CTerrainManager.Instance.ClearAllTerrain();
    }
    public override void OnSceneUpdate()
    {
        // While the start helper is active the whole update is skipped, which also freezes the
        // wait, hit and steady timers.
        if (CStartHelperMgr.Instance.bStartHelping)
        {
            return;
        }
        // Runs once, on the first frame after the start delay ends: it shows the pause button and
        // may start the battle help, which stops this frame.
        if (fWaittime <= 0 && bWaiting)
        {
            NGUITools.SetActive(m_uiFight.m_objPause, true);
            bWaiting = false;

            CStartHelperMgr.Instance.CheckHelp(CStartHelperMgr.EMSTEP.HELPBATTLE);
            if (CStartHelperMgr.Instance.bStartHelping)
            {
                return;
            }
        }

        Update2RefreshTank();

        CTankManager.Instance.Update();
        fWaittime -= Time.deltaTime;
        fBeAtkTime -= Time.deltaTime;

        if (bSteady == true)
        {
            // When the ring timer runs out, the ring is rebuilt with the stage's nSteady terrain
            // and the steady state ends.
            if (m_fSteadyTime < 0)
            {
                RefreshSteady();
                m_fSteadyTime = 0;
                bSteady = false;
            }
            else
            {
                m_fSteadyTime -= Time.deltaTime;
            }
        }

        #region Camera
        if (CTankManager.Instance.Self == null)
        {
            return;
        }

        // During the start delay the camera slides toward negative z at 3 units per second but
        // never behind the tank's z minus 5, and z stays within -9 to -3. Example: a tank at z -4
        // lets the camera settle at -9.
        if (fWaittime >= 0)
        {
            Vector3 cpos = Camera.main.transform.position;
            cpos.z -= 3 * Time.deltaTime;
            cpos.z = Math.Max(CTankManager.Instance.Self.transform.position.z - 5, cpos.z);
            cpos.z = Math.Min(-3, cpos.z);
            cpos.z = Math.Max(-9, cpos.z);
            cpos.z = Math.Min(-3, cpos.z);
            Camera.main.transform.position = cpos;

        }
        else
        {
            // Run time counts only after the start delay, so the countdown does not count against
            // the Time target.
            m_RunTime += Time.deltaTime;
            Vector3 cpos = Camera.main.transform.position;
            // After the start the camera stays 5 units behind the tank in z, clamped to -9 to -3,
            // and follows the tank's x within ±1.8. Example: a tank at x 3 holds the camera at x
            // 1.8.
            cpos.z = CTankManager.Instance.Self.transform.position.z - 5;
            cpos.z = Math.Max(-9, cpos.z);
            cpos.z = Math.Min(-3, cpos.z);
            cpos.x = CTankManager.Instance.Self.transform.position.x;
            cpos.x = Math.Max(-1.8f, cpos.x);
            cpos.x = Math.Min(1.8f, cpos.x);
            if (fBeAtkTime > 0)
            {
                // During the hit shake each axis jitters by up to 0.1 every frame.
                cpos.z += UnityEngine.Random.Range(-0.1f, 0.1f);
                cpos.x += UnityEngine.Random.Range(-0.1f, 0.1f);
            }
            Camera.main.transform.position = cpos;
        }
        #endregion
    }
    #endregion

    /// <summary>
    /// The timer key is a random int from 10000000 up to but not including int.MaxValue, and the
    /// delegate stops the timer under the same key after it has run.
    /// </summary>
    private void onDead(CTankBase tank)
    {
        int key = UnityEngine.Random.Range(10000000, int.MaxValue);
        CTimeCtrlManager.Instance.StartTimer(key, 1, 1, delegate
        {
            // When the delegate runs it spawns one queued enemy per death, again with onDead as
            // its callback, so deaths keep drawing from the queue until it is empty.
            if (m_listEnemyRemain.Count > 0)
            {
                CTBLInfo.ST_StageEnemy enemy = m_listEnemyRemain[0];
                CTankManager.Instance.AddEnemy(enemy, new Vector3(enemy.nX, 0, enemy.nY), -1, enemy.nDropPropID, emTankType: CTankBase.EM_TankType.EM_TankType_Enemy, dlgDead: onDead);
                m_listEnemyRemain.Remove(enemy);
            }
            CTimeCtrlManager.Instance.StopTimer(key);
        });
    }

    /// <summary>
    /// Compares grid indices, not world positions, against every home still listed.
    /// </summary>
    public bool IsInHomePos(int nX, int nY)
    {
        foreach (CTerrainBase terrain in m_listHome)
        {
            if (terrain.nXIdx == nX && terrain.nYIdx == nY)
            {
                return true;
            }
        }

        return false;
    }

    protected void OpenBuyLifeBoard(EMGameOverType emType)
    {
        string content = string.Empty;
        // The price grows as purchases run out: with 3 left it costs 10, with 1 left it costs 30.
        int cost = (4 - nBuyLifeCount) * 10;
        m_emOverType = emType;
        switch (emType)
        {
            case EMGameOverType.SELFOVER:
                content = CStringMgr.GetSString(CStringMgr.CONTENT.UI_BattleRepairTank);
                content += string.Format(CStringMgr.GetSString(CStringMgr.CONTENT.UI_BattleRepairNum), nBuyLifeCount);
                break;
            case EMGameOverType.HOMEOVER:
                content = CStringMgr.GetSString(CStringMgr.CONTENT.UI_BattleRepairHome);
                content += string.Format(CStringMgr.GetSString(CStringMgr.CONTENT.UI_BattleRepairNum), nBuyLifeCount);
                break;
        }
        // The board is shown only on the listed platforms; both branches make the same call.
        if (Application.platform == RuntimePlatform.WindowsPlayer ||
            Application.platform == RuntimePlatform.WindowsEditor ||
            Application.platform == RuntimePlatform.Android ||
            Application.platform == RuntimePlatform.IPhonePlayer)
        {
            CUIMsgBoxForCharge.Show(content, cost, CUIMsgBoxForCharge.EMType.DIAMOND, OnOkBuyLife, OnCloseBuyLife);
        }
        else if (Application.platform == RuntimePlatform.WP8Player)
        {
            CUIMsgBoxForCharge.Show(content, cost, CUIMsgBoxForCharge.EMType.DIAMOND, OnOkBuyLife, OnCloseBuyLife);
        }
    }
    protected void OnOkBuyLife(int cost)
    {
        // The server reports success with code 1; any other code shows the not-enough-diamonds
        // message and changes nothing.
        Server.Instance.SendToPlayer("fight_costCash", new object[] { cost }
            , delegate(JSONNode json)
            {
                int code = json["code"].AsInt;

                if (code != 1)
                {
                    // 返回钻石不足
                    CUIMsgBox.Show(CStringMgr.GetSString(CStringMgr.CONTENT.Common_NoDiamond));
                    return;
                }

                // 统计
                int nBefore = CPlayerInfo.Instance.Gold;
                CPlayerInfo.Instance.Gold = json["nowCash"].AsInt;      // 钻石
                nBefore -= CPlayerInfo.Instance.Gold;
                if (nBefore != 0)
                {
                    TDGAItem.OnPurchase("buyLife", 1, nBefore);
                }

                // A destroyed tank is created again at the start point with full attributes; a
                // living one is healed to full HP and the HP display is updated.
                if (CTankManager.Instance.Self == null)
                {
                    CTankManager.Instance.InitSelfTank(new Vector3(0, 0, -4), -1, 1f);
                }
                else
                {
                    CTankManager.Instance.Self.m_fHP = CTankManager.Instance.Self.m_fMaxHP;
                    GameObject uisimRockObj = GameObject.Find("UISimRock");
                    CUISimRocker uisimRockScript = uisimRockObj.GetComponent<CUISimRocker>();
                    uisimRockScript.OnHPChg(CTankManager.Instance.Self.m_fHP, CTankManager.Instance.Self.m_fMaxHP);
                }

                // When every home is gone it is rebuilt from the saved slot and ringed again, with
                // a 1-second ring unless the steady supply is present.
                if (m_listHome.Count == 0 && m_homeInfo != null)
                {
                    CTBLInfo.ST_Terrain terrainInfo = CTBLInfo.Inst.GetTerrain(m_homeInfo.nTerrainID);
                    Vector3 pos = new Vector3(m_homeInfo.nX, 0f, m_homeInfo.nY);
                    AddTerrain(terrainInfo, pos, m_homeInfo);
                    MakeSteady(1f, m_objCurStage.nSteady);
                }

                CUIManager.Inst.SetUIVisible(CUIManager.EM_UIList.EM_UIList_MsgBoxForCharge, false);
                // One purchase is used up, and the flag set by GameOver is cleared again as the
                // battle resumes.
                nBuyLifeCount--;
                CUIBaseEventElements.bActive = false;
            });
    }
    /// <summary>
    /// Declining the board ends the battle as a loss and shows the result screen.
    /// </summary>
    protected void OnCloseBuyLife(int cost)
    {
        CUIManager.Inst.SetUIVisible(CUIManager.EM_UIList.EM_UIList_MsgBoxForCharge, false);
        IsGameOver = true;
        CUIManager.Inst.CreateUI(CUIManager.EM_UIList.EM_UIList_BattleResult, true, null, false);
    }
    public int GetEnemyRemainCount()
    {
        return m_listEnemyRemain.Count;
    }

    /// <summary>
    /// Clears the event flag, hides the menu and ready screens left open from before the battle,
    /// and turns on multi-touch for the UI camera.
    /// </summary>
    protected void OnCloseOtherUI()
    {
        CUIBaseEventElements.bActive = false;
        CUIManager.Inst.SetUIVisible(CUIManager.EM_UIList.EM_UIList_Msg, false);
        CUIManager.Inst.SetUIVisible(CUIManager.EM_UIList.EM_UIList_Shop, false);
        CUIManager.Inst.SetUIVisible(CUIManager.EM_UIList.EM_UIList_PVEReady, false);
        CUIManager.Inst.SetUIVisible(CUIManager.EM_UIList.EM_UIList_PVEReadyStart, false);
        CUIManager.Inst.SetUIVisible(CUIManager.EM_UIList.EM_UIList_EndlessReady, false);
        CUIManager.Inst.SetUIVisible(CUIManager.EM_UIList.EM_UIList_PVPReady, false);
        CUIManager.Inst.SetUIVisible(CUIManager.EM_UIList.EM_UIList_RandomReady, false);
        UICamera uiCamera = CUIManager.Inst.GetUICamera().GetComponent<UICamera>();

        uiCamera.allowMultiTouch = true;
    }
    /// <summary>
    /// Soft shadows are used when the shadow setting is on and none when it is off; nothing changes
    /// if no GlobalLight object is found.
    /// </summary>
    protected void InitGameConfig()
    {
        GameObject lightObj = GameObject.Find("GlobalLight");
        if (lightObj != null)
        {
            Light light = lightObj.GetComponent<Light>();
            if (CUISimRocker.bShadowOpen)
            {
                light.shadows = LightShadows.Soft;
            }
            else
            {
                light.shadows = LightShadows.None;
            }
        }
    }
}
