using System.Linq;
using SimpleJSON;
using UnityEngine;
using static BattleRuleTests;

/// <summary>
/// Rules of the endless, random PVP and arena battles, checked in-process on the scenes loaded the way the game
/// loads them: tank 1 at level 1 with the four starting equips, frames run by a stand-in of the global update object
/// (BattleRuleTests.SetUp).
/// </summary>
public class PvpRuleTests
{
    public PvpRuleTests()
    {
        SetUp(1);
        // The rival: tank 1 at level 2 with a level-3 gun II and a level-2 armor II.
        PVPScene.m_nOtherTankID = 1;
        PVPScene.m_nOtherTankLevel = 2;
        PVPScene.m_jsonEnemyEquips = JSONNode.Parse("[{\"equipID\":10102,\"level\":3},{\"equipID\":10202,\"level\":2}]").AsArray;
        TopboardScene.m_nOtherWingmanTankID = 1;
        TopboardScene.m_nOtherWingmanTankLevel = 1;
    }

    static void Load(BattleScene.EM_BattleType type, string scene)
    {
        BattleScene.m_emBattleType = type;
        CSceneMgr.Instance.LoadScene(scene);
    }

    // Loads the scene on the PVP stage without its refresh points (terrain 51 and 52): everyone comes in at the origin.
    static void LoadWithoutRefreshPoints(BattleScene.EM_BattleType type, string scene)
    {
        CTBLInfo.ST_Stage stage = CTBLInfo.Inst.GetPVPStage();
        CTBLInfo.ST_StageTerrain[] terrains = stage.arrStageTerrains;
        stage.arrStageTerrains = terrains.Where(t => t.nTerrainID != 51 && t.nTerrainID != 52).ToArray();
        try { Load(type, scene); Step(70); }
        finally { stage.arrStageTerrains = terrains; }
    }

    [Fact]
    public void EndlessWinLoadsTheNextHarderLevel()
    {
        // Floor 3 starts at stage 9 as endless level 19; the AI strengthens with the level.
        BattleScene.ReadyStageID = 9;
        BattleScene.EndlessLevel = 19;
        BattleScene.IsReward = false;
        Load(BattleScene.EM_BattleType.EM_BattleType_Endless, "BattleScene");
        Step(80);
        Assert.Equal(9, BattleScene.Instance.m_objCurStage.nID);
        Assert.Equal(30 + 19, CGameDiffculty.Rotate);
        Assert.Equal(65, CGameDiffculty.Fire);              // 60 + 19 * 0.3
        Assert.All(Enemies(), e => Assert.Equal(19, e.nLev));
        CTankManager.Instance.Self.Shield(1000);

        // Every enemy of the level killed (the rest come in 1 s after each death): the next level, no result screen.
        for (int i = 0; i < 10 && (Enemies().Count > 0 || BattleScene.Instance.GetEnemyRemainCount() > 0); i++)
        {
            Enemies().ForEach(e => e.Dead());
            Step(40);
            Enemies().ForEach(e => e.Stop(100));
        }
        Assert.True(BattleScene.Instance.IsGameOver);
        Assert.Equal(10, BattleScene.ReadyStageID);
        Assert.Equal(20, BattleScene.EndlessLevel);
        Assert.True(BattleScene.IsReward);
        Assert.Null(CUIManager.Inst.GetUI(CUIManager.EM_UIList.EM_UIList_BattleResult));

        Step(90 + 80);  // the 3 s endless tip, then the new level's count-down (no stage 10: stage 1 is loaded)
        Assert.False(BattleScene.Instance.IsGameOver);
        Assert.Equal(1, BattleScene.Instance.m_objCurStage.nID);
        Assert.Equal(1, BattleScene.ReadyStageID);
        Assert.Equal(30 + 20, CGameDiffculty.Rotate);
        Assert.All(Enemies(), e => Assert.Equal(20, e.nLev));
    }

    [Fact]
    public void RivalTankCarriesItsEquipmentAndFallsForGoodAfterThreeDeaths()
    {
        LoadWithoutRefreshPoints(BattleScene.EM_BattleType.EM_BattleType_Random, "PVPScene");
        Assert.Equal(3, Enemies().Count);

        // Level 2: HP 200 + 20, damage 50 + 5. Gun II at level 3: +30 + 4 * 2 attack; armor II at level 2: +150 + 20 HP.
        Load(BattleScene.EM_BattleType.EM_BattleType_Random, "PVPScene");
        Step(70);
        PVPScene crusade = PVPScene.Instance;
        CTankBase rival = CTankManager.Instance.Enemys[crusade.m_enemyGuid];
        Assert.Equal(220 + 170, rival.m_fMaxHP);
        Assert.Equal(rival.m_fMaxHP, rival.m_fHP);
        Assert.Equal(55 + 38, rival.m_nAtk);
        Assert.Equal(3, Enemies().Count);   // the stage's limit: two helpers and the rival
        // Helpers are drawn from TBL/PVPEnemys by weight: tank 1 weighs 3, tank 4 weighs 1.
        Assert.Contains(4, Enumerable.Range(0, 40).Select(i => CTBLInfo.Inst.GetPVPEnemy().nEnemyID));

        // The rival comes back 3 s after each death; the third one ends the match.
        for (int death = 1; death <= 2; death++)
        {
            rival.Dead();
            Step(60);
            Assert.False(CTankManager.Instance.Enemys.ContainsKey(crusade.m_enemyGuid));
            Step(40);
            Assert.NotSame(rival, CTankManager.Instance.Enemys[crusade.m_enemyGuid]);
            rival = CTankManager.Instance.Enemys[crusade.m_enemyGuid];
            Assert.Equal(390, rival.m_fHP);
            Assert.False(crusade.IsOver());
        }
        rival.Dead();
        Assert.True(crusade.IsOver());
        crusade.IsGameOver = true;  // the result screen (and its server call) is not part of the rule
    }

    [Fact]
    public void ArenaScoresEveryDeathAndCountsDownTwoMinutes()
    {
        LoadWithoutRefreshPoints(BattleScene.EM_BattleType.EM_BattleType_TopBoard, "RankScene");
        Assert.Equal(5, Enemies().Count);   // the wingmen of both sides and the rival

        Load(BattleScene.EM_BattleType.EM_BattleType_TopBoard, "RankScene");
        Step(70);
        TopboardScene arena = TopboardScene.Instance;
        CUIScoreboard board = GameObject.Find("UIScoreboard").GetComponent<CUIScoreboard>();
        CTankBase rival = CTankManager.Instance.Enemys[arena.m_enemyGuid];
        Assert.Equal((220 * 2) + 170, rival.m_fMaxHP);     // the arena doubles the rival's HP, then adds the equipment
        Assert.Equal(2, Enemies().Count(e => e.m_emType == CTankBase.EM_TankType.EM_TankType_Self));    // our wingmen
        Assert.Equal(3, Enemies().Count(e => e.m_emType == CTankBase.EM_TankType.EM_TankType_Enemy));   // theirs and the rival
        Assert.Equal("01:59", board.m_uiTimeLabel.text);     // 2.33 s in: 2 s count-down, then the clock runs

        rival.Dead();
        CTankBase self = CTankManager.Instance.Self;
        self.Dead();
        Enemies().First(e => e.m_emType == CTankBase.EM_TankType.EM_TankType_Self).Dead();
        Assert.Equal(18, arena.m_nAScore);
        Assert.Equal(19, arena.m_nBScore);
        Assert.Equal("18", board.m_uiLeftLabel.text);
        Assert.Equal("19", board.m_uiRightLabel.text);
        Assert.False(arena.IsOver());
        Assert.NotSame(self, CTankManager.Instance.Self);  // our tank comes back at once

        Step(40);   // wingmen come back after 1 s, the rival after 5 s
        Assert.Equal(2, Enemies().Count(e => e.m_emType == CTankBase.EM_TankType.EM_TankType_Self));
        Assert.False(CTankManager.Instance.Enemys.ContainsKey(arena.m_enemyGuid));
        Step(120);
        Assert.True(CTankManager.Instance.Enemys.ContainsKey(arena.m_enemyGuid));
        Assert.Equal("01:54", board.m_uiTimeLabel.text);     // 2 s count-down, then 5.67 s of the 120

        // The side that loses its 20th point loses.
        arena.m_nBScore = 1;
        Assert.False(arena.IsOver());
        Enemies().First(e => e.m_emType == CTankBase.EM_TankType.EM_TankType_Enemy).Dead();
        Assert.True(arena.IsOver());
        Assert.True(arena.IsAWin());
        arena.IsGameOver = true;    // the result screen (and its server call) is not part of the rule
    }
}
