/*
 * Drives the built game through PlayerRun for the single-player stage flow, then checks both the
 * printed screen dumps and the server's player record. Each test registers a fresh account with
 * Veteran and edits its record where the case needs it. It then runs one newline-separated command
 * script through PlayAs, which logs in first and fails on any exception text in the error stream.
 * Every "show" command prints a dump, and From keeps the output from the last dump of a named
 * screen to the end, so later screens of a script stay inside the slice. Record checks read
 * run.Server.Store after the game process has exited.
 */
using System.IO;
using System.Text.RegularExpressions;

/// <summary>
/// PVE from the main board's entry: chapter select, stage detail, the battle on stage 1, pause, result and defeat offers.
/// Stage 1 puts the enemies in a walled lane straight ahead of the player's tank, so firing alone wins it.
/// </summary>
public class BattleTests
{
    /// <summary>
    /// Opens the PVE entry, picks stage 1 and starts it; the trailing newline lets further commands
    /// be appended directly.
    /// </summary>
    const string Stage1 = "click m_uiButtonPVE\nclick Stage1\nclick m_uiButtonStart\n";
    /// <summary>
    /// One tap of the fire key, held for 0.1 s.
    /// </summary>
    const string Shot = "key Space down\nwait 0.1\nkey Space up\n";

    /// <summary>
    /// Joins n copies, so Repeat(Shot, 30) is thirty taps; an n of zero gives an empty string.
    /// </summary>
    static string Repeat(string s, int n) { return string.Concat(System.Linq.Enumerable.Repeat(s, n)); }

    // The part of the output from the last line containing the marker on.
    static string From(string shown, string marker) { return shown.Substring(shown.LastIndexOf(marker)); }

    /// <summary>
    /// The record numbers below are the win's pay-out on top of a new account's 1000 coins and 200
    /// diamonds, the same base the other tests count from.
    /// </summary>
    [Fact]
    public void FiringDownTheLaneWinsStageOne()
    {
        // Disposing stops the server and deletes the prefs folder, so every test starts from fresh
        // records.
        using (PlayerRun run = new PlayerRun())
        {
            run.Veteran("pvewin");
            // The 2.5 s wait lets the battle begin before the thirty taps. The result is shown,
            // its button returns to the menu, and that menu is shown too.
            string shown = run.PlayAs("pvewin", Stage1 + "wait 2.5\n" + Repeat(Shot, 30)
                + "wait 2\nshow\nclick BattleResult(Clone)/Anchor/Panel/m_uiButton\nshow");
            // The slice runs from the result dump to the end of the output, so it also holds the
            // menu dump taken after it.
            string result = From(shown, "screen BattleResult(Clone)");
            Assert.Contains("sprite BattleResult(Clone)/Anchor/Panel/m_objWin win", result);
            Assert.Contains("m_goScore/m_uiLabelMoney \"100\"", result);
            // Any positive point count passes: a nonzero first digit, then any number of digits.
            Assert.Matches("m_goScore/m_uiLabelPoint \"[1-9][0-9]*\"", result);
            Assert.Contains("m_imgStar/Star1 star", result);
            var p = run.Server.Store.Find("pvewin");
            // Stage 2 is now the next stage to play. 1100 is 1000 + 100 coins and 205 is 200 + 5
            // diamonds; stamina ends at 4 after the one battle, as in the endless run in PvpTests.
            Assert.Equal(2, p.Stage);
            Assert.Equal(1100, p.Coin);
            Assert.Equal(205, p.Cash);
            Assert.Equal(4, p.Sp);
            // Stars is keyed by stage; the first star slot of stage 1 is now set.
            Assert.Equal(1, p.Stars[1][0]);
            // Back on the main menu the stage select reopens, stage 2 now open.
            string board = From(shown, "screen PVEReady(Clone)");
            // No battle screen in this dump shows the battle was left before the menu was printed.
            Assert.DoesNotContain("screen UISimRock", board);
            Assert.Contains("Stage2/m_uiSpriteIcon StageIcon", board);
            Assert.DoesNotContain("Stage2/m_objLock", board);
            // The menu's coin label agrees with the stored 1100.
            Assert.Contains("m_uiLabelMoney \"1100\"", board);
        }
    }

    /// <summary>
    /// Each "wait 60" without firing ends in a loss. The first Ok buys a life, the second Ok tries
    /// to buy another, and Cancel then takes the result.
    /// </summary>
    [Fact]
    public void LosingOffersALifeThenTheTankOrStrengthenTips()
    {
        using (PlayerRun run = new PlayerRun())
        {
            // 15 diamonds: the first life (10) is bought, the second (20) is refused.
            run.Veteran("pvelose").Cash = 15;
            // The Msg close sits between the second Ok and Cancel because the second price of 20
            // is over the 5 diamonds left, so that purchase ends in the shortage message.
            string shown = run.PlayAs("pvelose", Stage1 + "wait 60\nshow\n"
                + "click MsgBoxForCharge(Clone)/Anchor/Panel/m_uiOkBtn\nshow\nwait 60\n"
                + "click MsgBoxForCharge(Clone)/Anchor/Panel/m_uiOkBtn\nshow\nclick Msg(Clone)/m_uiCloseBtn\n"
                + "click MsgBoxForCharge(Clone)/Anchor/Panel/m_uiCancelBtn\nshow\nclick BattleResult(Clone)/Anchor/Panel/m_uiButton\nshow");
            // The life price rises from 10 for the first life to 20 for the second.
            Assert.Contains("m_uiOkBtn/m_uiTextPrice \"10\"", shown);
            Assert.Contains("m_uiOkBtn/m_uiTextPrice \"20\"", shown);
            Assert.Contains("label Msg(Clone)/m_uiTextLabel \"钻石不足\"", shown);
            Assert.Contains("sprite BattleResult(Clone)/Anchor/Panel/m_objLose lose", From(shown, "screen BattleResult(Clone)"));
            // After the result button the menu comes back with the tank offer on top.
            string after = From(shown, "screen PVEReady(Clone)");
            Assert.Contains("screen RechargeTank(Clone)", after);
            Assert.Contains("btn_TankBag/txtCostDiamond \"100\"", after);   // tank 1's next star
            var p = run.Server.Store.Find("pvelose");
            // 5 is 15 less the one life bought; the refused one costs nothing, and a loss leaves
            // the stage at 1.
            Assert.Equal(5, p.Cash);
            Assert.Equal(1, p.Stage);

            // Every tank owned at its top star: nothing to offer, so the strengthen tips.
            var q = run.Veteran("pvemax");
            // Both owned tanks are set to star 3 and the diamonds to 0, so no life can be bought
            // and the tank offer has nothing to sell.
            q.Tanks[1] = 3;
            q.Tanks[4] = 3;
            q.Cash = 0;
            // A single "wait 90" covers the loss, and Cancel refuses the life offer without a
            // purchase attempt.
            shown = run.PlayAs("pvemax", Stage1 + "wait 90\nclick MsgBoxForCharge(Clone)/Anchor/Panel/m_uiCancelBtn\n"
                + "click BattleResult(Clone)/Anchor/Panel/m_uiButton\nshow");
            Assert.Contains("screen LoseStrengthen(Clone)", From(shown, "screen PVEReady(Clone)"));
        }
    }

    /// <summary>
    /// The tank position is read from three dumps: just after the start, after the stick drag, and
    /// after the restart from the pause screen.
    /// </summary>
    [Fact]
    public void TheStickSteersThenPauseSavesControlAndViewAndExits()
    {
        using (PlayerRun run = new PlayerRun())
        {
            run.Veteran("pvepause");
            // The on-screen stick in its default mode: held and pushed right, the tank drives right.
            string shown = run.PlayAs("pvepause", Stage1 + "wait 2.5\nshow\npress m_uiRocker\nkey Mouse0 down\ndrag m_uiRocker 100 0\nwait 0.5\n"
                + "key Mouse0 up\nrelease m_uiRocker\nshow\nclick m_objPause\nclick m_uiRestart\nwait 2.5\nshow\nclick m_objPause\nclick m_uiCtrl\nclick m_uiView\nshow\n"
                + "click m_uiReturn\nshow\nkey X down\nkey X up\nclick m_uiExit\nshow");
            // One click on each pause toggle switches it; both labels are read from the dump taken
            // after the two clicks.
            Assert.Contains("m_uiCtrl/m_uiLabelCtrl \"定点摇杆\"", shown);
            Assert.Contains("m_uiView/m_uiLabelView \"画质：低\"", shown);
            // Group 1 and group 2 capture the player tank's x and y as printed after "at".
            Regex self = new Regex("EM_TankType_Self hp \\S+ at (\\S+),(\\S+)");
            // Matches come in output order, so index 0 is the start dump, 1 the dump after the
            // drag and 2 the dump after the restart.
            MatchCollection at = self.Matches(shown);
            // A drag of 100 to the right must raise x by more than 0.5; on failure the message
            // prints both tank lines.
            Assert.True(float.Parse(at[1].Groups[1].Value) > float.Parse(at[0].Groups[1].Value) + 0.5f, at[0].Value + " then " + at[1].Value);
            // y is compared as text, so the sideways push must leave it exactly unchanged.
            Assert.Equal(at[0].Groups[2].Value, at[1].Groups[2].Value);
            // Restart from the pause screen: the stage again, the tank back at its start.
            Assert.Equal(at[0].Value, at[2].Value);
            // The slice spans from the second tank line to the third, which covers the dump taken
            // after the restart up to its tank line, so the pause screen had closed when restart
            // was clicked.
            Assert.DoesNotContain("screen Pause(Clone)", shown.Substring(at[1].Index, at[2].Index - at[1].Index));
            // This is the dump after Return: the battle screen is back with no pause screen over
            // it and the score line printed.
            string returned = From(shown, "screen UISimRock");
            Assert.DoesNotContain("screen Pause(Clone)", returned);
            Assert.Contains("battle score", returned);
            // The game writes its prefs under PrefsDir because PlayerRun points PLAYERPREFS_DIR
            // there.
            string prefs = File.ReadAllText(Path.Combine(run.PrefsDir, "PlayerPrefs.txt"));
            // The stored 1 and 0 match the two toggled labels checked above.
            Assert.Contains("SimRockerType\t1", prefs);
            Assert.Contains("ShadowOpen\t0", prefs);
            // After Exit, the last menu dump has neither the battle nor the pause screen.
            string menu = From(shown, "screen PVEReady(Clone)");
            Assert.DoesNotContain("screen UISimRock", menu);
            Assert.DoesNotContain("screen Pause(Clone)", menu);
            // Leaving through Exit gives no stage progress.
            Assert.Equal(1, run.Server.Store.Find("pvepause").Stage);
        }
    }

    /// <summary>
    /// The account is at stage 3, with all three stars on stages 1 and 2, the first chapter reward
    /// taken and no stamina. The script pages the chapters, tries the locked stage 4, claims the
    /// second reward and runs AutoWar.
    /// </summary>
    [Fact]
    public void ChapterSelectPagesLocksByProgressAndHandsOutStarRewards()
    {
        using (PlayerRun run = new PlayerRun())
        {
            var p = run.Veteran("pvechapter");
            p.Stage = 3;
            p.Stars[1] = new[] { 1, 1, 1 };
            p.Stars[2] = new[] { 1, 1, 1 };
            p.ChapterRewards[1] = 1;
            p.Sp = 0;
            string shown = run.PlayAs("pvechapter", "click m_uiButtonPVE\nshow\nclick m_uiButtonRight\nshow\nclick Stage4\nshow\n"
                + "click Msg(Clone)/m_uiCloseBtn\nclick m_uiButtonLeft\nclick m_btnWatchReward\nshow\nclick CharRewrad(Clone)/Anchor/Panel/m_btnClose\n"
                + "click m_btnReceive\nclick IncomeShow(Clone)/Anchor/Panel/m_uiBox\nwait 1\nshow\nclick IncomeShow(Clone)/Anchor/Panel/m_uiOkBtn\nshow\nclick m_btnReceive\n"
                + "click PVEReady(Clone)/Anchor/Panel/m_btnAutoWar\nclick AutoWar(Clone)/Anchor/Panel/m_btnAutoWar\nshow\n"
                + "click Msg(Clone)/Anchor/Panel/m_uiOkBtn\nclick AutoWar(Clone)/Anchor/Panel/m_btnAutoWar\nshow");
            // Splitting on the board screen's name makes s[k] the k-th dump, with s[0] holding the
            // output before the first show; these indexes rely on each dump naming that screen
            // once.
            string[] s = shown.Split("screen Billboard(Clone)");
            Assert.Contains("m_uiLabelChapterTitle \"第1章 新兵训练\"", s[1]);
            Assert.Contains("Stage1/m_objStars/Star3 star", s[1]);
            Assert.DoesNotContain("Stage3/m_objLock", s[1]);
            // Six stars: three on each of the two finished stages.
            Assert.Contains("m_txtStar \"6/6\"", s[1]);
            Assert.Contains("m_uiLabelChapterTitle \"第2章 钢铁防线\"", s[2]);      // paged right
            Assert.Contains("Stage4/m_uiLabelStage \"2-1\"", s[2]);
            // Stage 4 is labelled 2-1 and locked, since the account is only at stage 3.
            Assert.Contains("Stage4/m_objLock lock", s[2]);
            Assert.Contains("m_txtStar \"0/3\"", s[2]);
            // Clicking the locked stage prints a message instead of opening the stage detail.
            Assert.Contains("label Msg(Clone)/m_uiTextLabel \"请先通过上一关\"", s[3]);
            Assert.Contains("m_uiLabelChapterTitle \"第1章 新兵训练\"", s[4]);      // and back
            Assert.Contains("m_StarNum \"9\"", s[4]);
            // s[5] is the dump after the box was opened and given a second.
            Assert.Contains("m_pItem/m_uiName \"火炮I×1\"", s[5]);                  // the second step: an equip
            // After the claim the count reads 6/9, and the Receive click that follows is refused,
            // as run.Errors records.
            Assert.Contains("m_txtStar \"6/9\"", s[6]);
            Assert.Contains("command error: click m_btnReceive: disabled", run.Errors);  // too few stars for the next reward
            // The AutoWar panel shows 60 coins. With stamina at 0 the stamina prompt appears, and
            // its Ok buys stamina before the second AutoWar click.
            Assert.Contains("label AutoWar(Clone)/Anchor/Panel/m_coin \"*60\"", shown);
            Assert.Contains("\"体力不足，是否购买体力？\"", shown);
            p = run.Server.Store.Find("pvechapter");
            // ChapterRewards[1] counts claims: 1 before this test's claim, 2 after it.
            Assert.Equal(2, p.ChapterRewards[1]);
            // Exactly one unworn gun 10101 exists, next to the worn one from the starting equips.
            Assert.Single(p.Equips.Values, e => e.EquipID == 10101 && !e.Active);   // beside the one worn
            // The 60 coins come from AutoWar, and the 10 diamonds were spent at the stamina
            // prompt, as in the detail test.
            Assert.Equal(1000 + 60, p.Coin);
            Assert.Equal(190, p.Cash);
            Assert.Equal(4, p.Sp);
        }
    }

    /// <summary>
    /// Reads the detail screen for the already-passed stage 1 and buys the double-coin supply. A
    /// start without stamina is answered by buying some, and stage 3 is then started with too
    /// little combat power and forced through.
    /// </summary>
    [Fact]
    public void StageDetailSellsSuppliesAndChecksCombatAndStamina()
    {
        using (PlayerRun run = new PlayerRun())
        {
            var p = run.Veteran("pvedetail");
            p.Stage = 3;
            p.Sp = 0;
            string shown = run.PlayAs("pvedetail", "click m_uiButtonPVE\nclick Stage1\nclick m_uiButtonBuy\nshow\n"
                + "click m_uiButtonStart\nshow\nclick Msg(Clone)/Anchor/Panel/m_uiOkBtn\n"
                + "click Stage3\nclick m_uiButtonStart\nshow\nclick btn_forceBattle\nwait 2.5\nshow");
            // Cutting at the first message keeps only the output before the stamina prompt, and
            // From then takes the last stage-1 detail dump within it.
            string detail = From(shown.Substring(0, shown.IndexOf("screen Msg(Clone)")), "screen PVEReadyStart(Clone)");
            Assert.Contains("m_uiLabelStage \"1-1\"", detail);
            Assert.Contains("m_uiLabelGold \"10\"", detail);        // passed already: a tenth of the coins, no diamonds
            Assert.Contains("m_uiLabelDiamond \"0\"", detail);
            Assert.Contains("m_enemyCount/Count1 \"*3\"", detail);
            Assert.Contains("m_uiLabelTarget/Target2 \"90秒内通关\"", detail);
            Assert.Contains("m_uiLabelName \"双倍金币 X1\"", detail);
            Assert.Contains("m_uiButtonBuy/m_uiLabelPrice \"20\"", detail);    // TBL/supply: 20 diamonds
            Assert.Contains("m_uiPriceIcon NewTK34", detail);
            Assert.Contains("\"体力不足，是否购买体力？\"", shown);
            // The regex escapes the brackets in the screen name.
            Assert.Matches("sprite PVEReadyStart\\(Clone\\)/Anchor/Panel/tweenColor combat color", shown);    // combat 180 < 300 flashes
            Assert.Contains("screen CombatPoor(Clone)", shown);
            // The tank line is taken from the last battle dump onward.
            Assert.Contains("tank Tank01(Clone) EM_TankType_Self hp 137.5/137.5", From(shown, "battle score"));   // forced in at half strength
            p = run.Server.Store.Find("pvedetail");
            // The bought supply is counted under key 7, and the coins are untouched.
            Assert.Equal(1, p.Supplys[7]);
            Assert.Equal(1000, p.Coin);
            Assert.Equal(200 - 20 - 10, p.Cash);                // the supply, then stamina
            Assert.Equal(4, p.Sp);
        }
    }
}
