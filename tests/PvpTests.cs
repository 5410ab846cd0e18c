/*
 * Plays endless mode, the crusade (random PVP) and the arena through the built game with
 * PlayerRun, then checks the screen dumps and the stored player record. Each test first registers
 * other accounts so they appear as rank entries or rivals, then plays as its own account. Two of
 * the tests then play again on the same server with the record edited in between. Part slices the
 * output between the n-th dump of a screen and the next one, so each assertion sees one dump,
 * while Last keeps everything from the last dump on. Record checks read the PlayerRecord that
 * Veteran returned.
 */
using System.Linq;
using GameServer;

/// <summary>
/// Endless mode, random PVP / crusade and ranked PVP / arena from the main board's entries, through the
/// Player. The endless floors and the PVP stage put the enemies in a walled lane straight ahead, so firing alone wins.
/// </summary>
public class PvpTests
{
    /// <summary>
    /// The same tap as in BattleTests: the fire key held for 0.1 s.
    /// </summary>
    const string Shot = "key Space down\nwait 0.1\nkey Space up\n";

    /// <summary>
    /// Joins n copies, so Repeat(Shot, 6) is six taps.
    /// </summary>
    static string Repeat(string s, int n) { return string.Concat(Enumerable.Repeat(s, n)); }

    // The part of the output from the n-th line (1-based) containing the marker to the next one.
    static string Part(string shown, string marker, int n)
    {
        // at starts at -1 so the first search begins at index 0. After n rounds at is the n-th
        // match: markers at 10, 50 and 90 with n = 2 give at = 50 and next = 90, returning
        // characters 50 to 89.
        int at = -1;
        for (int i = 0; i < n; i++) at = shown.IndexOf(marker, at + 1);
        int next = shown.IndexOf(marker, at + 1);
        // With no later marker the slice runs to the end of the output.
        return next < 0 ? shown.Substring(at) : shown.Substring(at, next - at);
    }

    /// <summary>
    /// Same as From in BattleTests: the last dump of the screen through to the end.
    /// </summary>
    static string Last(string shown, string marker) { return shown.Substring(shown.LastIndexOf(marker)); }


    /// <summary>
    /// Bravo's best of 7 ranks above Alpha's 5, and the level-100 gun lets six taps clear the two
    /// enemies.
    /// </summary>
    [Fact]
    public void EndlessFloorsRankSuppliesAndARunToTheFirstLoss()
    {
        using (PlayerRun run = new PlayerRun())
        {
            run.Veteran("endrival", "Bravo").EndlessMaxLevel = 7;
            PlayerRecord p = run.Veteran("endless", "Alpha");
            p.EndlessMaxLevel = 5;
            p.Equips.Values.First(e => e.EquipID == 10101).Level = 100;    // a gun that kills with one hit
            // Floor 3 is locked (best 5 < 10); the double-coin supply is bought; floor 2 starts at level 15: won (its two
            // enemies shot), then level 16 is lost and the offered life refused.
            string shown = run.PlayAs("endless", "click m_uiButtonEndless\nclick Floor3\nshow\nclick Msg(Clone)/m_uiCloseBtn\n"
                + "click m_uiRankBtn\nshow\nclick EndlessRank(Clone)/Anchor/Panel/m_uiBtnClose\nclick SupplySlot(Clone)[7]/m_uiButtonBuy\n"
                + "click Floor2\nclick m_uiStartBtn\nwait 2.5\nshow\n" + Repeat(Shot, 6) + "show\nwait 4\nshow\nwait 60\nshow\n"
                + "click MsgBoxForCharge(Clone)/Anchor/Panel/m_uiCancelBtn\nshow\nclick m_uiReceivePVEButton\n"
                + "click IncomeShow(Clone)/Anchor/Panel/m_uiBox\nwait 1\nshow\nclick IncomeShow(Clone)/Anchor/Panel/m_uiOkBtn\nclick BattleResult(Clone)/Anchor/Panel/m_uiButton\nshow");
            // First endless menu dump: best level 5, with floor 1 selected.
            string ready = Part(shown, "screen EndlessReady(Clone)", 1);
            Assert.Contains("m_uiMax \"最高纪录：第5关\"", ready);
            Assert.Contains("m_uiToggles/Floor1 on", ready);
            Assert.Contains("SupplySlot(Clone)[7]/m_uiLabelName \"双倍金币\"", ready);
            // Clicking floor 3 is refused with its unlock message.
            Assert.Contains("label Msg(Clone)/m_uiTextLabel \"通过第10关后解锁\"", shown);
            string rank = Part(shown, "screen EndlessRank(Clone)", 1);
            Assert.Contains("EndlessRankItem(Clone)[1]/m_uiLabelName \"Bravo\"", rank);
            Assert.Contains("EndlessRankItem(Clone)[1]/m_uiLabelLevel \"最高关卡：7\"", rank);
            // Alpha sits at rank 2, below Bravo.
            Assert.Contains("selfRankItem/m_uiLabelRank \"2\"", rank);

            // The battle dumps come in order: before firing, after the six taps, and after the 4 s
            // wait.
            Assert.Contains("EM_TankType_Enemy hp 200/200", Part(shown, "battle score", 1));
            string won = Part(shown, "battle score", 2);
            // A score of 30 with no enemy left marks the cleared level.
            Assert.StartsWith("battle score 30", won);
            Assert.DoesNotContain("EM_TankType_Enemy", won);
            string next = Part(shown, "battle score", 3);
            Assert.StartsWith("battle score 0", next);                  // the next level, its enemies back
            Assert.Contains("EM_TankType_Enemy hp 200/200", next);
            // The life offer after the loss costs 10 and is cancelled.
            Assert.Contains("m_uiOkBtn/m_uiTextPrice \"10\"", Part(shown, "screen MsgBoxForCharge(Clone)", 1));
            string result = Part(shown, "screen BattleResult(Clone)", 1);
            Assert.Contains("m_objLose lose", result);
            Assert.Contains("m_goScore/m_uiLabelMoney \"120\"", result);  // level 6 reached
            Assert.Contains("m_uiPVEBox box", result);                   // a level cleared: the reward box
            Assert.Contains("m_pItem(Clone)[2]/m_uiName \"铁拳零件×1\"", shown);    // after the level's coins
            Assert.Contains("m_uiMax \"最高纪录：第6关\"", Last(shown, "screen EndlessReady(Clone)"));

            // The stored best matches the level shown on the result screen.
            Assert.Equal(6, p.EndlessMaxLevel);
            Assert.Equal(4, p.Sp);                          // one run, one stamina
            // 240 is the 120 on the result screen doubled by the bought supply, which is then used
            // up.
            Assert.Equal(1000 + 240, p.Coin);               // the level's coins, doubled by the supply
            Assert.Equal(200 - 20, p.Cash);                 // TBL/supply: the double-coin supply costs 20 diamonds
            Assert.Equal(0, p.Supplys[7]);
            // One of item 101 comes from the reward box.
            Assert.Equal(1, p.Prop(101));
        }
    }

    /// <summary>
    /// Gun at 50, armor at 100 and the rest at 1. The first run wins stage 1; the record is then
    /// moved to stage 5 with no stamina for a second run.
    /// </summary>
    [Fact]
    public void CrusadeWinTheChestAndNoStamina()
    {
        using (PlayerRun run = new PlayerRun())
        {
            run.Veteran("crusbravo", "Bravo");
            run.Veteran("cruscharlie", "Charlie");
            PlayerRecord p = run.Veteran("crusade", "Alpha");
            // The ternary chain sets 10101 to 50, 10201 to 100 and every other equip to 1.
            foreach (Equip e in p.Equips.Values) e.Level = e.EquipID == 10101 ? 50 : e.EquipID == 10201 ? 100 : 1;
            string shown = run.PlayAs("crusade", "click m_uiButtonRandomPVP\nshow\nclick m_uiButtonStart\nwait 3\nshow\n" + Repeat(Shot, 30)
                + "click m_uiReceiveButton\nwait 2\nshow\nclick BattleResult(Clone)/Anchor/Panel/m_uiButton\nshow");
            string ready = Part(shown, "screen RandomReady(Clone)", 1);
            // Stage 1 offers 100 coins and 10 diamonds, the amounts the win pays.
            Assert.Contains("m_uiLabelCoin \"100\"", ready);
            Assert.Contains("m_uiLabelCash \"10\"", ready);
            Assert.Contains("RandomReadyItem(Clone)[1]/m_uiLabelName \"Bravo\"", ready);
            Assert.Contains("EM_TankType_Enemy hp 250/250", Part(shown, "battle score", 1));  // Bravo's tank with its armor
            string result = Part(shown, "screen BattleResult(Clone)", 1);
            Assert.Contains("m_objWin win", result);
            Assert.Contains("m_uiLabelPVPMoney \"100\"", result);
            Assert.Contains("m_uiLabelPVPGold \"10\"", result);
            // The last ready dump shows stage 2's 200 coins.
            Assert.Contains("m_uiLabelCoin \"200\"", Last(shown, "screen RandomReady(Clone)"));    // on to stage 2
            Assert.Equal(2, p.CrusadeID);
            // 1100 and 210 are 1000 + 100 and 200 + 10, and the run cost one stamina.
            Assert.Equal(1100, p.Coin);
            Assert.Equal(210, p.Cash);
            Assert.Equal(4, p.Sp);

            // The last stage is a chest, won at once; stage 1 again then needs stamina.
            p.CrusadeID = 5;
            // The record is edited between runs on the same server.
            p.Sp = 0;
            shown = run.PlayAs("crusade", "click m_uiButtonRandomPVP\nshow\nclick m_uiButtonStart\nshow\nclick Msg(Clone)/m_uiCloseBtn\n"
                + "click m_uiButtonStart\nshow");
            Assert.Contains("RandomReadyItem(Clone)[2]/m_uiLabelName \"宝箱\"", shown);
            Assert.Contains("m_uiLabelCoin \"500\"", Part(shown, "screen RandomReady(Clone)", 1));
            // The first Start on the chest stage pays out at once, with a message listing 500
            // coins.
            Assert.Matches("label Msg\\(Clone\\)/m_uiTextLabel \"获得：.*金币:500", shown);
            // The second Start, back on stage 1, is refused for lack of stamina.
            Assert.Contains("label Msg(Clone)/m_uiTextLabel \"体力不足\"", shown);
            Assert.Contains("m_uiLabelCoin \"100\"", Last(shown, "screen RandomReady(Clone)"));
            Assert.Equal(1, p.CrusadeID);
            // 1600 is 1100 + 500, and the diamonds rise by 10 to 220.
            Assert.Equal(1600, p.Coin);
            Assert.Equal(220, p.Cash);
        }
    }

    /// <summary>
    /// Alpha, registered third, starts at rank 3. The fight with Charlie runs out its time, then
    /// the record is read and Charlie's side checked, and a second run with no fights left is
    /// refused.
    /// </summary>
    [Fact]
    public void ArenaRivalsRulesRanksAFightToTheTimeLimitAndNoFightsLeft()
    {
        using (PlayerRun run = new PlayerRun())
        {
            run.Veteran("arenabravo", "Bravo");
            run.Veteran("arenacharlie", "Charlie");
            PlayerRecord p = run.Veteran("arena", "Alpha");
            // The PK is started on Rival1, Charlie, and "wait 120" lets the clock run out without
            // firing.
            string shown = run.PlayAs("arena", "click m_uiButtonPVP\nshow\nclick m_uiButtonRuleDes\nshow\nclick PVPRuleDes(Clone)/Anchor/Panel/m_uiButtonExit\n"
                + "click m_uiButtonRankList\nshow\nclick PVPRankList(Clone)/Anchor/Panel/m_uiButtonExit\nclick Rival1/m_uiButtonPK\nwait 3\nshow\n"
                + "wait 120\nshow\nclick BattleResult(Clone)/Anchor/Panel/m_uiButton\nclick m_uiButtonRecord\nshow");
            string modle = Part(shown, "screen PVPModle(Clone)", 1);
            Assert.Contains("m_uiLabelPKCount \"剩余挑战：5/5\"", modle);
            Assert.Contains("m_uiLabelRank \"当前排名：3\"", modle);
            Assert.Contains("Rival1/m_uiLabelName \"Charlie\"", modle);
            Assert.Contains("Rival2/m_uiLabelName \"Bravo\"", modle);
            Assert.Contains("Rival2/m_uiLabelRank \"1\"", modle);
            string rules = Part(shown, "screen PVPRuleDes(Clone)", 1);
            Assert.Contains("m_uiLabelHighestRank \"历史最高排名：3\"", rules);
            Assert.Contains("m_uiRankReward \"每日排名第1至10名可获得奖励\"", rules);
            Assert.Contains("m_uiRewardMoney \"500\"", rules);
            Assert.Contains("PVPRankListSlot(Clone)[3]/m_uiLabelName \"Alpha\"", Part(shown, "screen PVPRankList(Clone)", 1));

            string battle = Part(shown, "screen UIScoreboard", 1);
            // Each side starts at 20 points; PvpRuleTests shows the score counting down from there
            // as tanks die.
            Assert.Contains("m_uiLeftLabel \"20\"", battle);
            // Only the prefix is checked: a few seconds in, the clock reads 01:5 and a digit.
            Assert.Contains("m_uiTimeLabel \"01:5", battle);
            // Tank lines are counted by splitting the dump on newlines.
            Assert.Equal(3, battle.Split('\n').Count(l => l.Contains("EM_TankType_Self")));   // us and our two wingmen
            Assert.Equal(2, battle.Split('\n').Count(l => l.Contains("EM_TankType_Enemy hp 400/400")));    // theirs, HP doubled
            Assert.Contains("EM_TankType_Enemy hp 450/450", battle);   // the rival's tank: doubled, plus its armor
            Assert.Contains("m_uiTimeLabel \"00:00\"", Part(shown, "screen UIScoreboard", 2));
            string result = Part(shown, "screen BattleResult(Clone)", 1);
            Assert.Contains("m_objLose lose", result);                 // the time ran out
            Assert.Contains("m_uiLabelTopBoardMoney \"20\"", result);
            // One fight has been spent.
            Assert.Contains("m_uiLabelPKCount \"剩余挑战：4/5\"", Last(shown, "screen PVPModle(Clone)"));
            string record = Part(shown, "screen PVPRecord(Clone)", 1);
            Assert.Contains("PVPRecordSlot(Clone)/m_uiLabelName \"Charlie\"", record);
            Assert.Contains("m_uiLabelRankLerp \"[ff0000]↓3\"", record);
            // A second process logs in as Charlie on the same server and reads the same fight from
            // the other side.
            record = Part(run.PlayAs("arenacharlie", "click m_uiButtonPVP\nclick m_uiButtonRecord\nshow"), "screen PVPRecord(Clone)", 1);
            Assert.Contains("m_uiLabelRankLerp \"[00ffff]↑2\"", record);      // Charlie held off Alpha: a win
            Assert.Contains("m_objWinBoard win", record);
            // 1020 is 1000 plus the 20 on the result screen, and History holds the one fight.
            Assert.Equal(4, p.TopCount);
            Assert.Equal(1020, p.Coin);
            Assert.Single(p.History);

            // With TopCount at 0 the PK click shows the shortage message, no battle screen
            // appears, and History keeps its single entry.
            p.TopCount = 0;
            shown = run.PlayAs("arena", "click m_uiButtonPVP\nclick Rival1/m_uiButtonPK\nshow");
            Assert.Contains("label Msg(Clone)/m_uiTextLabel \"挑战次数不足\"", shown);
            Assert.Contains("m_uiLabelPKCount \"剩余挑战：0/5\"", shown);
            Assert.DoesNotContain("screen UISimRock", shown);
            Assert.Single(p.History);
        }
    }
}
