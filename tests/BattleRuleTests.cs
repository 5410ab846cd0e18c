using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Rules of the battle, checked in-process on a stage loaded the way the game loads it: tank 1 at level 1 with the
/// four starting equips, supplies as given, frames run by a stand-in of the global update object.
/// </summary>
public class BattleRuleTests
{
    // What CMNGlobalUpdate does each frame for a battle: the scene manager and the timers.
    class Driver : MonoBehaviour
    {
        void Update()
        {
            CSceneMgr.Instance.Update();
            CTimeCtrlManager.Instance.Update();
        }
    }
    static GameObject s_driver;

    internal static void Step(int frames) { for (int i = 0; i < frames; i++) Host.Frame(); }

    internal static List<CTankBase> Enemies() { return new List<CTankBase>(CTankManager.Instance.Enemys.Values); }

    /// <summary>
    /// The role (tank 1 at level 1, the four starting equips with the gun at gunLevel, the given supplies), the battle
    /// scenes and the driver; also for PvpRuleTests.
    /// </summary>
    internal static void SetUp(int gunLevel, params int[] supplies)
    {
        CTBLInfo.Inst.Init();
        CPlayerInfo.Instance.AddNewTank(1, 1);
        CPlayerInfo.Instance.GetTankInfo(1).nLev = 1;
        CPlayerInfo.Instance.CurTank = 1;
        CPlayerInfo.Instance.m_dicEquips.Clear();
        foreach (int id in new[] { 10101, 10201, 10301, 10401 }) CPlayerInfo.Instance.AddEquip("rule" + id, id, id == 10101 ? gunLevel : 1, 0, true);
        for (int id = 1; id <= 7; id++) CPlayerInfo.Instance.SetSupply(id, Array.IndexOf(supplies, id) >= 0 ? 1 : 0);
        foreach (string[] s in new[] { new[] { "BattleScene", "BattleScene" }, new[] { "PVPScene", "PVPScene" }, new[] { "RankScene", "TopboardScene" } })
            CSceneMgr.Instance.m_dicSceneInfo[s[0]] = new CSceneMgr.ST_SceneInfo { szSceneName = s[0], szSceneScript = s[1] };
        if (s_driver == null) { s_driver = new GameObject("RuleDriver"); s_driver.AddComponent<Driver>(); UnityEngine.Object.DontDestroyOnLoad(s_driver); }
        UnityEngine.Time.timeScale = 1f;
        UnityEngine.Random.seed = 1;
    }

    static CTankBase StartStage(int stage, int gunLevel = 1, params int[] supplies)
    {
        SetUp(gunLevel, supplies);
        BattleScene.m_emBattleType = BattleScene.EM_BattleType.EM_BattleType_PVE;
        BattleScene.ReadyStageID = stage;
        CSceneMgr.Instance.LoadScene("BattleScene");
        Step(80);   // the 2.5 s count-down
        Assert.True(BattleScene.Instance.IsStarted());
        Enemies().ForEach(e => e.Stop(100));    // they neither move nor shoot unless a test makes them
        return CTankManager.Instance.Self;
    }

    static CBullet FireOnce(CTankBase tank)
    {
        Step(30);   // past the attack cool-down
        tank.Fire();
        return tank.m_listBullets[tank.m_listBullets.Count - 1];
    }

    [Fact]
    public void DamageAndHpFollowEquipmentAndSupplies()
    {
        // Tank 1: HP 200, damage 50, +10% HP and damage. Armor +50 HP; gun level 3 +14; HP and power supplies +20% each.
        CTankBase self = StartStage(1, 3, 1, 2);
        Assert.Equal((200 + 50) * 1.1f * 1.2f, self.m_fMaxHP, 3);
        Assert.Equal(self.m_fMaxHP, self.m_fHP);
        int atk = (int)((50 + 14) * 1.1f);
        Assert.Equal(atk + (int)(atk * 0.2f), self.m_nAtk);

        CBullet shot = FireOnce(self);
        Assert.Equal(self.m_nAtk, shot.m_nDamage);
        CTankBase enemy = Enemies()[0];
        enemy.OnHit(shot);
        Assert.Equal(200 - self.m_nAtk, enemy.m_fHP);

        self.PowerUp(10);   // a power-up adds half the attack to each shot
        Assert.Equal(self.m_nAtk + self.m_nAtk / 2, FireOnce(self).m_nDamage);

        // An enemy shot (tank 1 level 1: 50) takes HP off the player's tank, a shield stops it.
        CBullet enemyShot = FireOnce(enemy);
        float hp = self.m_fHP;
        self.OnHit(enemyShot);
        Assert.Equal(hp - 50, self.m_fHP);
        self.Shield(5);
        self.OnHit(enemyShot);
        Assert.Equal(hp - 50, self.m_fHP);
    }

    [Fact]
    public void StarsFollowTheStageTargets()
    {
        // Stage 1 targets: clear the stage, within 90 s, with at least 50% HP left.
        CTankBase self = StartStage(1);
        Assert.Equal(new[] { 0, 0, 0 }, BattleScene.Instance.Assessment(false));
        Assert.Equal(new[] { 1, 1, 1 }, BattleScene.Instance.Assessment(true));
        self.m_fHP = self.m_fMaxHP * 0.4f;
        Assert.Equal(new[] { 1, 1, 0 }, BattleScene.Instance.Assessment(true));

        // 100 s of battle: the time star is gone (the tank shielded, the enemies stopped meanwhile).
        self.Shield(1000);
        Enemies().ForEach(e => e.Stop(1000));
        UnityEngine.Time.timeScale = 50f;
        Step(60);
        UnityEngine.Time.timeScale = 1f;
        Assert.Equal(new[] { 1, 0, 0 }, BattleScene.Instance.Assessment(true));
    }

    [Fact]
    public void WallsAroundTheBaseHoldTheirCells()
    {
        // Stage 1, the base at 0,-6. The steady prop: steel walls around it, after 30 s the stage's walls again.
        StartStage(1);
        CTerrainManager grid = CTerrainManager.Instance;
        BattleScene.Instance.ClearSteady();
        BattleScene.Instance.MakeSteady(30f, 3);
        Step(1);
        Assert.False(grid.IsEmptyTerrain(1, -5));
        Assert.True(grid.IsEmptyTerrain(0, 0));
        UnityEngine.Time.timeScale = 50f;
        Step(20);
        UnityEngine.Time.timeScale = 1f;
        Assert.False(grid.IsEmptyTerrain(-1, -6));
        Assert.True(grid.IsEmptyTerrain(0, 0));
    }

    [Fact]
    public void KillsWithinFiveSecondsChainIntoACombo()
    {
        // TBL/Combo: the 1st kill of a chain scores 10, the 2nd 20.
        StartStage(1);
        Step(160);  // any chain of an earlier battle has run out
        List<CTankBase> two = Enemies();
        two[0].Dead();
        Assert.Equal(10, BattleScene.Instance.Score);
        two[1].Dead();
        Assert.Equal(30, BattleScene.Instance.Score);
        Assert.Equal("2", BattleScene.Instance.m_uiFight.m_uiComboNum1.spriteName);

        Step(180);  // the last enemy has come in (1 s after a death); the chain has run out (5 s)
        List<CTankBase> last = Enemies();
        Assert.Single(last);
        Assert.Equal(0, BattleScene.Instance.GetEnemyRemainCount());
        last[0].Dead();
        Assert.Equal(40, BattleScene.Instance.Score);
    }

    [Fact]
    public void SkillsTriggerOnTheirEvents()
    {
        // Table skill 4: coins x1.2 at the end of the battle.
        CTankBase self = StartStage(1);
        CTankBase enemy = Enemies()[0];
        CSkillManager.InitSkill(new List<CTBLInfo.ST_Skill> { CTBLInfo.Inst.GetSkill(4) });
        Assert.Equal(1.2f, CSkillManager.TriggerSkill(CSkillManager.EM_TriggerType.EM_TriggerType_End, null).fCoinRate, 3);

        // Hit for half damage, only on the player's tank.
        CSkillManager.InitSkill(new List<CTBLInfo.ST_Skill> { Skill(CSkillManager.EM_TriggerType.EM_TriggerType_BeAtk, "0", CSkillManager.EM_SkillType.EM_SkillType_DamageRate, "50") });
        Assert.Equal(40, CSkillManager.TriggerSkill(CSkillManager.EM_TriggerType.EM_TriggerType_BeAtk, Param(self, 80)).nDamage);
        Assert.Equal(80, CSkillManager.TriggerSkill(CSkillManager.EM_TriggerType.EM_TriggerType_BeAtk, Param(enemy, 80)).nDamage);

        // Every 3rd kill of a combo: attack power-up (+50% on each shot).
        CSkillManager.InitSkill(new List<CTBLInfo.ST_Skill> { Skill(CSkillManager.EM_TriggerType.EM_TriggerType_Combo, "3", CSkillManager.EM_SkillType.EM_SkillType_Buff, "30,5,2") });
        CSkillManager.TriggerSkill(CSkillManager.EM_TriggerType.EM_TriggerType_Combo, new CSkillManager.ST_Param { nCombo = 2, pOtherTank = self });
        Assert.Equal(self.m_nAtk, FireOnce(self).m_nDamage);
        CSkillManager.TriggerSkill(CSkillManager.EM_TriggerType.EM_TriggerType_Combo, new CSkillManager.ST_Param { nCombo = 3, pOtherTank = self });
        Assert.Equal(self.m_nAtk + self.m_nAtk / 2, FireOnce(self).m_nDamage);

        // Below 30% HP: repair 20% of the maximum.
        CSkillManager.InitSkill(new List<CTBLInfo.ST_Skill> { Skill(CSkillManager.EM_TriggerType.EM_TriggerType_HPRate, "-30", CSkillManager.EM_SkillType.EM_SkillType_RevHPRate, "20") });
        self.m_fHP = self.m_fMaxHP * 0.5f;
        CSkillManager.TriggerSkill(CSkillManager.EM_TriggerType.EM_TriggerType_HPRate, new CSkillManager.ST_Param { fHPRate = 0.5f, pOtherTank = self });
        Assert.Equal(self.m_fMaxHP * 0.5f, self.m_fHP, 3);
        self.m_fHP = self.m_fMaxHP * 0.2f;
        CSkillManager.TriggerSkill(CSkillManager.EM_TriggerType.EM_TriggerType_HPRate, new CSkillManager.ST_Param { fHPRate = 0.2f, pOtherTank = self });
        Assert.Equal(self.m_fMaxHP * 0.4f, self.m_fHP, 3);
    }

    static CTBLInfo.ST_Skill Skill(CSkillManager.EM_TriggerType trigger, string triggerParam, CSkillManager.EM_SkillType type, string param)
    {
        return new CTBLInfo.ST_Skill { nId = 90, bCanTriggerNext = true, emTriggerType = trigger, strTriggerParam = triggerParam, emType = type, fRate = 100, strParams = param };
    }

    static CSkillManager.ST_Param Param(CTankBase target, int damage)
    {
        return new CSkillManager.ST_Param { pMainTank = target, pOtherTank = target, nDamage = damage };
    }

    [Fact]
    public void DifficultyFollowsTheStage()
    {
        CTBLInfo.Inst.Init();
        CGameDiffculty.SetLevelByStage(1);
        Assert.Equal(20, CGameDiffculty.Rotate);    // TBL/Stage ICU
        Assert.Equal(60, CGameDiffculty.Fire);
        CGameDiffculty.SetLevelByStage(3);
        Assert.Equal(40, CGameDiffculty.Rotate);
        CGameDiffculty.Strengthen(10);              // endless level 10
        Assert.Equal(40, CGameDiffculty.Rotate);
        Assert.Equal(63, CGameDiffculty.Fire);
        Assert.Equal(1.14f, CGameDiffculty.LogicMaxTime, 3);

        // Stage 3 asks for combat 300; tank 1 with four level-1 equips has 180, so it fights at half HP and attack.
        CTankBase self = StartStage(3);
        Assert.Equal(40, CGameDiffculty.Rotate);
        Assert.Equal(275 * 0.5f, self.m_fMaxHP, 3);
        Assert.Equal((int)((int)(60 * 1.1f) * 0.5f), self.m_nAtk);
    }
}
