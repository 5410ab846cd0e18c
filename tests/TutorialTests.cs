using System;
using System.Linq;
using GameServer;

/// <summary>
/// The tutorial: CStartHelperMgr's steps shown in the StartHelp overlay. Each step waits for a click on the
/// overlay's pointer collider (Collider1), its back board (m_objBackCollider) or a dialog's last line.
/// </summary>
public class TutorialTests
{
    // A new account, its character, and step 1 loading stage 1.
    const string NewCharacter = "type m_uiNameInput rookie\ntype m_uiPwdInput pass1234\nclick m_uiRegistBtn\n"
        + "click m_uiGridIcon/CreateCharSlot(Clone)\nclick m_uiButtonRandomName\nclick m_uiButtonOK\nwait 3\nshow\n";

    // Step 4: two dialog lines, the stick, fire, charged fire, the special board (closed by its box),
    // the bush Terrain05 in the 3D scene, two more lines; then the pro board opens step 5: pause, its
    // control switch, a line, and the tutorial swaps in tank 4 (save 6). Firing down the lane wins.
    const string Battle = "click m_objBackCollider\nclick m_objBackCollider\nclick Collider1\nclick Collider1\nclick Collider1\nshow\n"
        + "click m_objBox\nshow\nclick Collider1\nclick m_objBackCollider\nclick m_objBackCollider\n"
        + "click m_uiButtonShowPro\nshow\nclick m_objBackCollider\nclick Collider1\nshow\nclick Collider1\nclick m_objBackCollider\nshow\n";

    // Back on the main menu the stage select shows; closing it gives the main board and step 6 (shop button),
    // 7 (first draw), 8 (second draw, save 9); the reward box opens before its OK shows.
    const string Shop = "click BattleResult(Clone)/Anchor/Panel/m_uiButton\nclick PVEReady(Clone)/Anchor/Panel/m_uiCloseBtn\nshow\n"
        + "click m_objBackCollider\nclick Collider1\nshow\nclick Collider1\nwait 1\nclick IncomeShow(Clone)/Anchor/Panel/m_uiOkBtn\nshow\n"
        + "click Collider1\nwait 1\nclick IncomeShow(Clone)/Anchor/Panel/m_uiOkBtn\nclick Shop(Clone)/Anchor/Panel/m_uiCloseBtn\n";

    // The main board shown again (here after the mail) starts step 9 (tank icon), then in the bag 10 (engine
    // slot), 11 (compose button), 12 (tick the drawn engine, OK: save 13); back in the bag 13 (gun slot, the
    // drawn gun, equip: save 14) and 14 (gun level-up: save 15).
    const string Bag = "click m_uiButtonMail\nclick Mail(Clone)/Anchor/Panel/m_uiCloseBtn\nshow\n"
        + "click m_objBackCollider\nclick Collider1\nshow\nclick m_objBackCollider\nclick Collider1\nshow\n"
        + "click m_objBackCollider\nclick Collider1\nshow\nclick Collider1\nclick Collider1\nclick m_objBackCollider\n"
        + "click Equip(Clone)/Anchor/Panel/m_uiBackBtn\nshow\nclick m_objBackCollider\nclick Collider1\nclick Collider1\nclick Collider1\nshow\n"
        + "click m_objBackCollider\nclick Collider1\nshow\n";

    // Step 15 runs on the next return to the main menu (here: leaving a battle by pause and exit): the next
    // tank, its buy and star buttons, the star screen and its special (save 16).
    const string NewTank = "click TankBag(Clone)/Anchor/Panel/m_uiButtonReturn\nclick m_uiButtonPVE\nclick Stage1\nclick m_uiButtonStart\n"
        + "wait 2.5\nclick m_objPause\nclick m_uiExit\nshow\nclick m_objBackCollider\nclick Collider1\nshow\nclick m_objBackCollider\n"
        + "click Collider1\nclick Collider1\nshow\nclick m_objBackCollider\nshow\nclick Collider1\nshow";

    [Fact]
    public void NewPlayerRunsTheWholeTutorial()
    {
        using (PlayerRun run = new PlayerRun())
        {
            string shot = string.Concat(Enumerable.Repeat("key Space down\nwait 0.1\nkey Space up\n", 30));
            string shown = run.Play(NewCharacter + Battle + shot + "wait 2\nshow\n" + Shop + Bag + NewTank);
            Assert.DoesNotContain("Exception", run.Errors);
            Assert.DoesNotContain("command error", run.Errors);
            PlayerRun.InOrder(shown, Help(CStringMgr.CONTENT.CStartHelpUI_1), "screen TankSpecial(Clone)", Help(CStringMgr.CONTENT.CStartHelpUI_9),
                "m_objHand hand", "Collider1 highlight",
                Help(CStringMgr.CONTENT.CStartHelpUI_39), Help(CStringMgr.CONTENT.CStartHelpUI_41), "tank Tank04(Clone) EM_TankType_Self",
                "sprite BattleResult(Clone)/Anchor/Panel/m_objWin win",
                Help(CStringMgr.CONTENT.CStartHelpUI_13), Help(CStringMgr.CONTENT.CStartHelpUI_15), Help(CStringMgr.CONTENT.CStartHelpUI_16),
                Help(CStringMgr.CONTENT.CStartHelpUI_17), Help(CStringMgr.CONTENT.CStartHelpUI_19), Help(CStringMgr.CONTENT.CStartHelpUI_21),
                "m_uiButtonCompose", Help(CStringMgr.CONTENT.CStartHelpUI_23),
                Help(CStringMgr.CONTENT.CStartHelpUI_30), "Gun/m_uiLabelLev \"LV 2\"",
                Help(CStringMgr.CONTENT.CStartHelpUI_32), Help(CStringMgr.CONTENT.CStartHelpUI_34), Help(CStringMgr.CONTENT.CStartHelpUI_37),
                Help(CStringMgr.CONTENT.CStartHelpUI_38), "screen TankShow(Clone)");
            // After the last step's pointer the overlay is gone.
            Assert.DoesNotContain("screen StartHelp(Clone)", shown.Substring(shown.LastIndexOf(Help(CStringMgr.CONTENT.CStartHelpUI_38))));

            PlayerRecord p = run.Server.Store.Find("rookie");
            Assert.Equal(16, p.GuideStep);
            Assert.Equal(new[] { 6, 9, 13, 14, 15, 16 }, p.GuideSteps);
            Equip engine = p.Equips.Values.Single(e => e.EquipID == 10401);     // the drawn engine went into it
            Assert.Equal(50, engine.Exp);
            Equip gun = p.Equips.Values.Single(e => e.EquipID == 10101 && e.Active);
            Assert.Equal(2, gun.Level);
        }
    }

    [Fact]
    public void RestartResumesAtTheSavedStep()
    {
        using (PlayerRun run = new PlayerRun())
        {
            // Saved at 13 with the drawn gun in the bag: the main board opens the bag and step 13 runs; quit
            // with step 14 on screen after its save.
            PlayerRecord p = run.Server.Store.Register("resumer", "pass1234", "Resumer", "Head01");
            p.GuideStep = 13;
            Equip drawn = p.Equips["drawn"] = new Equip { Tid = "drawn", EquipID = 10101 };
            string first = run.Play(PlayerRun.Login("resumer") + "show\nclick m_objBackCollider\nclick Collider1\nclick Collider1\nclick Collider1\nshow");
            Assert.DoesNotContain("command error", run.Errors);
            PlayerRun.InOrder(first, Help(CStringMgr.CONTENT.CStartHelpUI_26), Help(CStringMgr.CONTENT.CStartHelpUI_30));
            Assert.Equal(14, p.GuideStep);
            Assert.True(drawn.Active);

            // The next start resumes at 14: its dialog comes first, the gun levels up.
            string second = run.Play(PlayerRun.Login("resumer") + "show\nclick m_objBackCollider\nshow\nclick Collider1\nshow");
            Assert.DoesNotContain("Exception", run.Errors);
            Assert.DoesNotContain("command error", run.Errors);
            PlayerRun.InOrder(second, Help(CStringMgr.CONTENT.CStartHelpUI_30), Help(CStringMgr.CONTENT.CStartHelpUI_31), "Gun/m_uiLabelLev \"LV 2\"");
            Assert.DoesNotContain(Help(CStringMgr.CONTENT.CStartHelpUI_26), second);
            Assert.Equal(new[] { 14, 15 }, p.GuideSteps);
            Assert.Equal(2, drawn.Level);
        }
    }

    static string Help(CStringMgr.CONTENT text)
    {
        return " \"" + PlayerRun.Text(text) + "\"\n";
    }
}
