/*
 * Process-wide registry for battle tanks. It spawns the player's tank and the enemies from table
 * data, scales their stats by level, battle type, equipment and supplies, and keeps enemies in a
 * dictionary keyed by each tank's Guid. Input calls reach the player's tank only while the battle
 * has started. Removing an enemy drives the combo counter, whose timer Update must tick every
 * frame, and Destory tears down every tracked tank.
 */
using UnityEngine;
using System.Collections.Generic;

public class CTankManager {
	
    private CTankBase m_objSelfTank;
    /// <summary>
    /// Live enemies keyed by tank Guid; AddEnemy inserts and DestoryEnemy removes, so the count
    /// covers tanks spawned and not yet removed.
    /// </summary>
    private Dictionary<System.Guid, CTankBase> m_dicEnemys = new Dictionary<System.Guid, CTankBase>();
    /// <summary>
    /// Seconds left in the combo window; a kill while it is at or below zero restarts the combo at
    /// 1.
    /// </summary>
    public float m_fComboTime = 0f;
    public int m_nCombo = 0;

    private CTankManager() {
    }

    /// <summary>
    /// Created eagerly through the private constructor, so Instance always returns this one object.
    /// </summary>
    private static CTankManager _instance = new CTankManager();

    public static CTankManager Instance {
        get { return _instance; }
    }

    public CTankBase Self {
        get { return m_objSelfTank; }
    }

    public Dictionary<System.Guid, CTankBase> Enemys {
        get { return m_dicEnemys; }
    }

    public bool IsEnemyEmpty() {
        return m_dicEnemys.Count <= 0;
    }

    public int CurEnemyCount() {
        return m_dicEnemys.Count;
    }

    /// <summary>
    /// Returns the new tank's Guid, or Guid.Empty when the table has no such tank or the loaded
    /// prefab lacks a CTankBase.
    /// </summary>
    public System.Guid AddEnemy(CTBLInfo.ST_StageEnemy enemy, Vector3 position, int direction = -1, int dropPropID = 0, CTankBase.EM_TankType emTankType = CTankBase.EM_TankType.EM_TankType_Enemy, CTankBase.DeadCallback dlgDead = null, bool posTip = false) {
        int nTankID = enemy.nTankID;
        // The table row is read at level 1; level scaling is applied below from enemy.nLevel.
        CTBLInfo.ST_Tank tank = CTBLInfo.Inst.GetTank(nTankID, 1);
        if (tank == null) {
            Debug.Log("enemy tank not exists!! id: " + nTankID);
            return System.Guid.Empty;
        }

        // Spawns are put on the ground plane, whatever height is passed.
        position.y = 0f;
        GameObject objEnemy = GameObject.Instantiate(Resources.Load(tank.strMaterial)) as GameObject;
        objEnemy.transform.parent = BattleScene.Instance.ObjParent.transform;
        objEnemy.transform.position = position;
        CTankBase enemyTank = objEnemy.GetComponent<CTankBase>();
        if (enemyTank == null) {
            Debug.LogError("enemy tank load error!! id: " + nTankID);
            return System.Guid.Empty;
        }
        // Dictionary.Add throws if this Guid is already present.
        m_dicEnemys.Add(enemyTank.Guid, enemyTank);
        enemyTank.Direction(direction);

        enemyTank.m_emType = emTankType;
        enemyTank.m_pTankInfo = tank;
        // Stats grow linearly from level 1: a base of 100 HP with 20 per level gives 140 at level
        // 3.
        enemyTank.m_fHP = tank.nHP + tank.nHPLvUp * (enemy.nLevel - 1);
        enemyTank.m_fMaxHP = enemyTank.m_fHP;
        enemyTank.m_fAtkSpeed = tank.fAtkCD;
        enemyTank.m_fMoveSpeed = tank.fMoveSpeed + tank.fMoveSpeedAdt * (enemy.nLevel - 1);
        enemyTank.m_nAtk = tank.nDamage + tank.nDamageLvUp * (enemy.nLevel - 1);
        enemyTank.m_nDropPropID = dropPropID;
		enemyTank.m_nScore = tank.nScore + tank.nScoreAdt * (enemy.nLevel - 1);
		enemyTank.nLev = enemy.nLevel;
		enemyTank.m_dlgDead = dlgDead;

        if (emTankType == CTankBase.EM_TankType.EM_TankType_Enemy) {
            
            enemyTank.ToggleTexture();

            if (BattleScene.m_emBattleType == BattleScene.EM_BattleType.EM_BattleType_Endless) {
                // Endless mode overrides the level only after the stats were computed from
                // enemy.nLevel, so the stats keep the stage level.
                enemyTank.nLev = BattleScene.EndlessLevel;
            }
            if (BattleScene.m_emBattleType == BattleScene.EM_BattleType.EM_BattleType_TopBoard) {
                // In the TopBoard battle type, enemies get twice the HP and max HP.
                enemyTank.m_fHP *= 2;
                enemyTank.m_fMaxHP *= 2;
            }
        }

        if (posTip) {
            enemyTank.InitPosTip();
        }

        return enemyTank.Guid;
    }

    /// <summary>
    /// Sums stat bonuses over a JSON list of equipment entries, each scaled linearly by its level,
    /// and collects the skill of each item whose skill ID is non-zero; an empty list returns the
    /// freshly constructed data unchanged.
    /// </summary>
    public CPlayerInfo.ST_EquipGainData GainEnemyEquipGain(JSONArray jsonEnemyEquips) {
        CPlayerInfo.ST_EquipGainData data = new CPlayerInfo.ST_EquipGainData();
        for (int i = 0; i < jsonEnemyEquips.Count; i++) {
            CTBLInfo.ST_Equip equip = CTBLInfo.Inst.GetEquip(jsonEnemyEquips[i]["equipID"].AsInt);
            int nLevel = jsonEnemyEquips[i]["level"].AsInt;
            data.fAtk += equip.fAtk + equip.fAtkAdt * (nLevel - 1);
            data.fHP += equip.fHp + equip.fHpAdt * (nLevel - 1);
            data.fAtkSpeed += equip.fAtkSpeed + equip.fAtkSpeedAdt * (nLevel - 1);
            data.fMoveSpeed += equip.fMoveSpeed + equip.fMoveSpeedAdt * (nLevel - 1);
            if (equip.nSkillID != 0) {
                data.listSkills.Add(CTBLInfo.Inst.GetSkill(equip.nSkillID));
            }
        }
        return data;
    }

    /// <summary>
    /// Turns a PVP enemy entry into a stage entry, with the default direction and the entry's drop
    /// prop.
    /// </summary>
    public System.Guid AddEnemy(CTBLInfo.ST_PVPEnemy enemy, Vector3 position, CTankBase.EM_TankType emTankType = CTankBase.EM_TankType.EM_TankType_Enemy, CTankBase.DeadCallback dlgDead = null, bool posTip = false) {
        CTBLInfo.ST_StageEnemy stageEnemy = new CTBLInfo.ST_StageEnemy();
        stageEnemy.nTankID = enemy.nEnemyID;
        stageEnemy.nLevel = enemy.nLevel;
        stageEnemy.nDropPropID = enemy.nDropPropID;
        return AddEnemy(stageEnemy, position, -1, stageEnemy.nDropPropID, emTankType, dlgDead, posTip);
    }

    /// <summary>
    /// Spawns by raw tank ID and level, with no drop prop.
    /// </summary>
    public System.Guid AddEnemy(int nTankID, int nLevel, Vector3 position, CTankBase.EM_TankType emTankType = CTankBase.EM_TankType.EM_TankType_Enemy, CTankBase.DeadCallback dlgDead = null, bool posTip = false) {
        CTBLInfo.ST_StageEnemy enemy = new CTBLInfo.ST_StageEnemy();
        enemy.nTankID = nTankID;
        enemy.nLevel = nLevel;
        enemy.nDropPropID = 0;
        return AddEnemy(enemy, position, -1, enemy.nDropPropID, emTankType, dlgDead, posTip);
    }
    
    /// <summary>
    /// Removes the tank from tracking even when bDestroy is false, which leaves the GameObject in
    /// place.
    /// </summary>
    public void DestoryEnemy(CTankBase tank, bool bDestroy = true) {
        if (bDestroy) {
            GameObject.Destroy(tank.gameObject);
        }
        m_dicEnemys.Remove(tank.Guid);

        if (tank.m_emType == CTankBase.EM_TankType.EM_TankType_Enemy) {
            // If the window has lapsed, the count restarts; then the window is refilled and the
            // count goes up by one. So the first kill after a lapse is combo 1, and each kill
            // inside the window adds one.
            if (CTankManager.Instance.m_fComboTime <= 0f) {
                CTankManager.Instance.m_nCombo = 0;
            }
            CTankManager.Instance.m_fComboTime = BattleScene.Instance.m_uiFight.m_fMaxComboTime;
            CTankManager.Instance.m_nCombo += 1;
            CSkillManager.TriggerSkill(CSkillManager.EM_TriggerType.EM_TriggerType_Combo, new CSkillManager.ST_Param() { nCombo = CTankManager.Instance.m_nCombo, pMainTank = tank, pOtherTank = CTankManager.Instance.Self });
            // The score bonus comes from the combo table row for the new count.
            BattleScene.Instance.Score += CTBLInfo.Inst.GetCombo(CTankManager.Instance.m_nCombo).nScore;
            // The combo UI appears only from the second chained kill.
            if (CTankManager.Instance.m_nCombo > 1) {
                BattleScene.Instance.m_uiFight.SetCombo(CTankManager.Instance.m_nCombo);
            }
        }
    }

    /// <summary>
    /// Spawns the player's current tank at its owned level and applies stats in a fixed order:
    /// table base plus level scaling, equipment, table rates, supply bonuses, then revise. Attack
    /// is truncated to int at each multiplication, so changing the order changes the results.
    /// </summary>
    public void InitSelfTank(Vector3 position, int direction = -1, float revise = 1.0f, CTankBase.DeadCallback dlgDead = null) {
        int nTankID = CPlayerInfo.Instance.CurTank;
        position.y = 0f;
        CPlayerInfo.CTankInfo tankInfo = CPlayerInfo.Instance.GetTankInfo(nTankID);
        // Unlike enemies, the table row is fetched at the owned level.
        CTBLInfo.ST_Tank tank = CTBLInfo.Inst.GetTank(nTankID, tankInfo.nLev);

        GameObject objSelf = GameObject.Instantiate(Resources.Load(tank.strMaterial)) as GameObject;
        objSelf.transform.parent = BattleScene.Instance.ObjParent.transform;
        objSelf.transform.position = position;
        CTankBase tankSelf = objSelf.GetComponent<CTankBase>();
        if (tankSelf == null) {
            Debug.LogError("self tank load error!! id: " + nTankID);
            return;
        }
        m_objSelfTank = tankSelf;
        tankSelf.Direction(direction);

        tankSelf.m_emType = CTankBase.EM_TankType.EM_TankType_Self;
        tankSelf.m_pTankInfo = tank;
        tankSelf.m_fHP = tank.nHP + tank.nHPLvUp * (tankInfo.nLev - 1);
        tankSelf.m_fMaxHP = tankSelf.m_fHP;
        tankSelf.m_fAtkSpeed = tank.fAtkCD;
        tankSelf.m_fMoveSpeed = tank.fMoveSpeed + tank.fMoveSpeedAdt * (tankInfo.nLev - 1);
        tankSelf.m_nAtk = tank.nDamage + tank.nDamageLvUp * (tankInfo.nLev - 1);
        tankSelf.nLev = tankInfo.nLev;
		tankSelf.m_dlgDead = dlgDead;

        tankSelf.AddEquipData(CPlayerInfo.Instance.GetEquipGainData());
        // Example: 1000 HP with rate 0.1 gives 1100, a 0.2 HP supply makes it 1320, and revise 0.5
        // leaves 660, which also becomes the max HP.
        tankSelf.m_fHP = tankSelf.m_fHP * (1.0f + tank.fHPRate);
        tankSelf.m_fMaxHP = tankSelf.m_fHP;
        // CTankBeam.Fire waits until its cooldown counter reaches m_fAtkSpeed, so lowering it by
        // the rate makes the tank fire faster.
        tankSelf.m_fAtkSpeed = tankSelf.m_fAtkSpeed * (1.0f - tank.fATKCDRate);
        tankSelf.m_fMoveSpeed = tankSelf.m_fMoveSpeed * (1.0f + tank.fMSRate);
        tankSelf.m_nAtk = (int)(tankSelf.m_nAtk * (1.0f + tank.fDMGRate)); 

        tankSelf.m_fHP += tankSelf.m_fHP * BattleScene.Instance.GetSupplyValue(CPlayerInfo.EM_SupplyType.EM_SupplyType_HP);
        tankSelf.m_fHP *= revise;
        tankSelf.m_fMaxHP = tankSelf.m_fHP;
        tankSelf.m_nAtk += (int)(tankSelf.m_nAtk * BattleScene.Instance.GetSupplyValue(CPlayerInfo.EM_SupplyType.EM_SupplyType_Power));
        tankSelf.m_nAtk = (int)(tankSelf.m_nAtk * revise);
        // The speed supply also lowers the cooldown; revise does not scale it.
        tankSelf.m_fAtkSpeed -= tankSelf.m_fAtkSpeed * BattleScene.Instance.GetSupplyValue(CPlayerInfo.EM_SupplyType.EM_SupplyType_Speed);
    }

    /// <summary>
    /// The same stat pipeline as the other overload, but for an explicit tank ID and level rather
    /// than the player's current tank; the equipment gain still comes from the player's data.
    /// </summary>
    public void InitSelfTank(int nID, int nLev, Vector3 position, int direction = -1, float revise = 1.0f, CTankBase.DeadCallback dlgDead = null) {
        int nTankID = nID;
        position.y = 0f;
        CTBLInfo.ST_Tank tank = CTBLInfo.Inst.GetTank(nTankID, nLev);

        GameObject objSelf = GameObject.Instantiate(Resources.Load(tank.strMaterial)) as GameObject;
        objSelf.transform.parent = BattleScene.Instance.ObjParent.transform;
        objSelf.transform.position = position;
        CTankBase tankSelf = objSelf.GetComponent<CTankBase>();
        if (tankSelf == null) {
            Debug.LogError("self tank load error!! id: " + nTankID);
            return;
        }
        m_objSelfTank = tankSelf;
        tankSelf.Direction(direction);

        tankSelf.m_emType = CTankBase.EM_TankType.EM_TankType_Self;
        tankSelf.m_pTankInfo = tank;
        tankSelf.m_fHP = tank.nHP + tank.nHPLvUp * (nLev - 1);
        tankSelf.m_fMaxHP = tankSelf.m_fHP;
        tankSelf.m_fAtkSpeed = tank.fAtkCD;
        tankSelf.m_fMoveSpeed = tank.fMoveSpeed + tank.fMoveSpeedAdt * (nLev - 1);
        tankSelf.m_nAtk = tank.nDamage + tank.nDamageLvUp * (nLev - 1);
        tankSelf.nLev = nLev;
        tankSelf.m_dlgDead = dlgDead;

        tankSelf.AddEquipData(CPlayerInfo.Instance.GetEquipGainData());
        tankSelf.m_fHP = tankSelf.m_fHP * (1.0f + tank.fHPRate);
        tankSelf.m_fMaxHP = tankSelf.m_fHP;
        tankSelf.m_fAtkSpeed = tankSelf.m_fAtkSpeed * (1.0f - tank.fATKCDRate);
        tankSelf.m_fMoveSpeed = tankSelf.m_fMoveSpeed * (1.0f + tank.fMSRate);
        tankSelf.m_nAtk = (int)(tankSelf.m_nAtk * (1.0f + tank.fDMGRate));

        tankSelf.m_fHP += tankSelf.m_fHP * BattleScene.Instance.GetSupplyValue(CPlayerInfo.EM_SupplyType.EM_SupplyType_HP);
        tankSelf.m_fHP *= revise;
        tankSelf.m_fMaxHP = tankSelf.m_fHP;
        tankSelf.m_nAtk += (int)(tankSelf.m_nAtk * BattleScene.Instance.GetSupplyValue(CPlayerInfo.EM_SupplyType.EM_SupplyType_Power));
        tankSelf.m_nAtk = (int)(tankSelf.m_nAtk * revise);
        tankSelf.m_fAtkSpeed -= tankSelf.m_fAtkSpeed * BattleScene.Instance.GetSupplyValue(CPlayerInfo.EM_SupplyType.EM_SupplyType_Speed);
    }

    public void Update() {
        // Must be called each frame; the timer can dip just below zero, which DestoryEnemy treats
        // as lapsed.
        if (m_fComboTime > 0f) {
            m_fComboTime -= Time.deltaTime;
        }
    }
    
    public void InputDirection(int direction) {
        // Input before the battle starts, or before a self tank exists, is ignored.
        if (!BattleScene.Instance.IsStarted() || m_objSelfTank == null) {
            return;
        }
        m_objSelfTank.Direction(direction);
    }
    
    public void InputFire() {
        if (!BattleScene.Instance.IsStarted() || m_objSelfTank == null) {
            return;
        }
        m_objSelfTank.Fire();
    }

    /// <summary>
    /// Called while fire is held; for charge tanks each call adds one frame's time to the charge.
    /// </summary>
    public void ContinueInputFire() {
        if (!BattleScene.Instance.IsStarted() || m_objSelfTank == null) {
            return;
        }
        m_objSelfTank.ContinueFire();
    }

    /// <summary>
    /// Ends the held fire; charge tanks choose a charged or a normal shot here.
    /// </summary>
    public void OverContinueInputFire() {
        if (!BattleScene.Instance.IsStarted() || m_objSelfTank == null) {
            return;
        }
        m_objSelfTank.OverContinueFire();
    }

	public void Destory()
	{
		if (m_objSelfTank != null && m_objSelfTank.gameObject != null) 
		{
			GameObject.Destroy(m_objSelfTank.gameObject);
        }
        // Destroys every tracked enemy, then empties the dictionary after the loop so the
        // enumeration is not invalidated.
        var enumerator = m_dicEnemys.Values.GetEnumerator();
        while (enumerator.MoveNext()) {
            var enemy = enumerator.Current;
            GameObject.Destroy(enemy.gameObject);
        }
        m_dicEnemys.Clear();
	}

	
}
