/*
 * Follows a player from boot to the main board: switches, registering, logging in, quick login,
 * character creation, the board itself, the Android Escape prompt and help. Each test runs a
 * script through PlayerRun and reads the dumped screens. Play starts at the start screen, and
 * PlayAs signs in as a stored account first. InOrder is given texts in the order the script should
 * produce them. Msg turns a CStringMgr text into the message box's dump line, so message checks
 * follow the localised text.
 */
using System;
using System.Text.RegularExpressions;
using GameServer;

public class StartTests
{
    // Boot shows the start screen; the music switch turns off and stays off, and the account logged in with fills
    // the inputs, on the next start.
    [Fact]
    public void StartScreenKeepsSwitchesAndAccount()
    {
        using (PlayerRun run = new PlayerRun())
        {
            run.Veteran("keeper");
            // The music switch is clicked before login. Its 0.5 grey tint marks it off, while the
            // sound switch has no tint.
            string first = run.Play("click m_uiButtonMusic\nshow\n" + PlayerRun.Login("keeper"));
            Assert.Contains("screen Start(Clone)", first);
            Assert.Contains("button Start(Clone)/m_uiLoginBtn", first);
            Assert.Contains("sprite Start(Clone)/Anchor/Panel/m_uiButtonMusic music color 0.5,0.5,0.5\n", first);
            Assert.Contains("sprite Start(Clone)/Anchor/Panel/m_uiButtonAudio sound\n", first);

            // A second Play is the next start, and the switch state plus the last account's name
            // and password come back.
            string next = run.Play("show");
            Assert.Contains("input Start(Clone)/m_uiNameInput \"keeper\"", next);
            Assert.Contains("input Start(Clone)/m_uiPwdInput \"pass1234\"", next);
            Assert.Contains("sprite Start(Clone)/Anchor/Panel/m_uiButtonMusic music color 0.5,0.5,0.5\n", next);
        }
    }

    // CheckText's two refusals, the server's "name taken", then a registration that opens character creation.
    [Fact]
    public void RegisterChecksAndRegisters()
    {
        using (PlayerRun run = new PlayerRun())
        {
            run.Server.Store.Register("taken", "pass1234");
            // There are four attempts: empty inputs, abc with a password, the taken name, then
            // newbie. Inputs keep their text between attempts, so newbie is stored with the
            // password typed on the second attempt.
            string shown = run.Play("click m_uiRegistBtn\nshow\nclick m_uiCloseBtn\n"
                + "type m_uiNameInput abc\ntype m_uiPwdInput secret\nclick m_uiRegistBtn\nshow\nclick m_uiCloseBtn\n"
                + "type m_uiNameInput taken\nclick m_uiRegistBtn\nshow\nclick m_uiCloseBtn\n"
                + "type m_uiNameInput newbie\nclick m_uiRegistBtn\nshow");
            PlayerRun.InOrder(shown, Msg(CStringMgr.CONTENT.UI_InputUserPwdRegister), Msg(CStringMgr.CONTENT.UI_UserPwdErr),
                Msg(CStringMgr.CONTENT.UI_RegisterFailed), "screen CreateChar(Clone)");
            Assert.Equal("secret", run.Server.Store.Find("newbie").Password);
        }
    }

    // A wrong password is refused in the message box; the right one reaches the main board.
    [Fact]
    public void LogInRefusesWrongPassword()
    {
        using (PlayerRun run = new PlayerRun())
        {
            run.Veteran("loginer");
            // The close button dismisses the refusal before the correct login.
            string shown = run.Play("type m_uiNameInput loginer\ntype m_uiPwdInput wrong1\nclick m_uiLoginBtn\nshow\nclick m_uiCloseBtn\n"
                + PlayerRun.Login("loginer") + "show");
            PlayerRun.InOrder(shown, Msg(CStringMgr.CONTENT.UI_LoginFailed), "screen MainBoard(Clone)");
        }
    }

    // Quick login signs in through the SDK and registers the channel user.
    [Fact]
    public void QuickLoginRegistersTheChannelUser()
    {
        using (PlayerRun run = new PlayerRun())
        {
            // The channel user is stored as "local-" plus the machine's user name.
            string shown = run.Play("click m_uiQuickGameBtn\nshow");
            Assert.Contains("screen CreateChar(Clone)", shown);
            Assert.NotNull(run.Server.Store.Find("local-" + Environment.UserName));
        }
    }

    // The name checks in order, a random name, role_init; a new character goes to the first battle,
    // one whose tutorial is done to the main board.
    [Fact]
    public void CreateCharacterChecksNameAndIcon()
    {
        using (PlayerRun run = new PlayerRun())
        {
            run.Server.Store.Register("rookie", "pass1234");
            // There are five refusals or shows, each closed with m_uiCloseBtn. They are: no name,
            // the seven-letter abcdefg, abc before any icon is picked, a picked icon with a banned
            // name, and finally a random name, which OK accepts.
            string shown = run.PlayAs("rookie", "click m_uiButtonOK\nshow\nclick m_uiCloseBtn\n"
                + "type m_uiInputName abcdefg\nclick m_uiButtonOK\nshow\nclick m_uiCloseBtn\n"
                + "type m_uiInputName abc\nclick m_uiButtonOK\nshow\nclick m_uiCloseBtn\n"
                + "click m_uiGridIcon/CreateCharSlot(Clone)[1]\ntype m_uiInputName 管理员\nclick m_uiButtonOK\nshow\nclick m_uiCloseBtn\n"
                + "click m_uiButtonRandomName\nshow\nclick m_uiButtonOK\nshow");
            PlayerRun.InOrder(shown, Msg(CStringMgr.CONTENT.UI_RegsiterNameErr), Msg(CStringMgr.CONTENT.UI_RegsiterNameErr2),
                Msg(CStringMgr.CONTENT.UI_ChooseIcon), Msg(CStringMgr.CONTENT.UI_BanString));
            PlayerRecord rookie = run.Server.Store.Find("rookie");
            // The random name shown in the input is the nickname the server stored.
            Assert.Contains("input CreateChar(Clone)/m_uiInputName \"" + rookie.NickName + "\"", shown);
            Assert.Equal("Head01", rookie.Avatar);                                      // the first icon, not the last
            Assert.Contains("battle score", shown);
            // Five shows fall on the create screen. The sixth, after the last OK, is in the first
            // battle.
            Assert.Equal(5, Regex.Matches(shown, "screen CreateChar\\(Clone\\)").Count);

            run.Server.Store.Register("oldhand", "pass1234");
            run.Server.Store.FinishTutorial("oldhand");
            // A player whose tutorial is done goes straight to the main board after creating.
            shown = run.PlayAs("oldhand", "click m_uiGridIcon/CreateCharSlot(Clone)\nclick m_uiButtonRandomName\nclick m_uiButtonOK\nshow");
            Assert.Contains("screen MainBoard(Clone)", shown);
            Assert.DoesNotContain("screen CreateChar(Clone)", shown);
        }
    }

    // The top bar and player card, the notice board and gifts opening and closing, buying SP, the online gift button.
    [Fact]
    public void MainBoardShowsPlayerAndBuysSp()
    {
        using (PlayerRun run = new PlayerRun())
        {
            PlayerRecord p = run.Veteran("boarder");
            p.Sp = 2;
            p.OLNext = DateTime.UtcNow.AddSeconds(30);
            // The board opens with Billboard and PayGift over it, and closing both brings BuyGift.
            // Closing that, buying stamina with OK and waiting 30 s makes the present due.
            string shown = run.PlayAs("boarder", "show\nclick m_uiBtnClose\nclick btnCLose\nshow\nclick btnCLose\n"
                + "click m_uiButtunSP\nclick m_uiOkBtn\nwait 30\nshow");
            // The dump is split on the board header. s[1], s[2] and s[3] follow the three shows,
            // and s[0] is the text before the first.
            string[] s = shown.Split("screen MainBoard(Clone)\n");
            Assert.Equal(4, s.Length);
            const string bar = "MainBoard(Clone)/Anchor/Panel/m_pBoardBaseInfo/";
            Assert.Contains("sprite MainBoard(Clone)/Anchor/Panel/m_pBoardPlayerInfo/m_uiSpritePlayerIcon Head01", s[1]);
            Assert.Contains("label " + bar + "m_uiLabelMoney \"1000\"", s[1]);
            Assert.Contains("label " + bar + "m_uiLabelGold \"200\"", s[1]);
            // With 2 stamina, heart 2 is drawn and heart 3 is not.
            Assert.Contains(bar + "m_objSPHeart/Heart2 ", s[1]);
            Assert.DoesNotContain(bar + "m_objSPHeart/Heart3 ", s[1]);
            Assert.Matches("label MainBoard\\(Clone\\)/Anchor/Panel/m_pBoardPlayerInfo/m_uiLabelCombat \"[^\"]+\\\\n[1-9][0-9]*\"", s[1]);
            Assert.Contains("screen Billboard(Clone)", s[1]);
            Assert.Contains("screen PayGift(Clone)", s[1]);
            Assert.DoesNotContain("screen Billboard(Clone)", s[2]);
            Assert.DoesNotContain("screen PayGift(Clone)", s[2]);
            Assert.Contains("screen BuyGift(Clone)", s[2]);
            Assert.DoesNotContain("screen BuyGift(Clone)", s[3]);
            // OLNext 30 s ahead hides the present button until the wait has passed.
            Assert.DoesNotContain("m_uiButtonOLPresent", s[2]);
            Assert.Contains("label " + bar + "m_uiLabelGold \"" + (200 - Fixed.SpBuyCash) + "\"", s[3]);
            // Stamina above 5 shows all five hearts plus a label of the excess: 2 + SpBuyAmount -
            // 5.
            Assert.Contains("label " + bar + "m_uiLabelSP \"+" + (2 + Fixed.SpBuyAmount - 5) + "\"", s[3]);
            Assert.Contains(bar + "m_objSPHeart/Heart5 ", s[3]);
            Assert.Contains("button MainBoard(Clone)/Anchor/Panel/m_pBoardPlayerInfo/m_uiButtonOLPresent", s[3]);
            Assert.Equal(2 + Fixed.SpBuyAmount, p.Sp);
        }
    }

    // On Android, Escape asks through the message box and OK quits.
    [Fact]
    public void EscapeAsksAndQuitsOnAndroid()
    {
        using (PlayerRun run = new PlayerRun())
        {
            // The second argument runs the script as Android. The start screen header appears
            // once, so the show after OK quits draws no start screen.
            string shown = run.Play("key Escape down\nkey Escape up\nshow\nclick m_uiOkBtn\nshow", "Android");
            Assert.Contains(Msg(CStringMgr.CONTENT.Common_ExitGame), shown);
            Assert.Single(Regex.Matches(shown, "screen Start"));
        }
    }

    // The help screen opens from the start screen and a tap closes it.
    [Fact]
    public void HelpOpensAndCloses()
    {
        using (PlayerRun run = new PlayerRun())
        {
            // A tap on m_objBoard closes help, so the second show has no help screen.
            string shown = run.Play("click m_uiButtonHelp\nshow\nclick m_objBoard\nshow");
            string[] s = shown.Split("screen Start(Clone)\n");
            Assert.Contains("label Help(Clone)/Anchor/Panel/m_objBoard/Text", s[1]);
            Assert.DoesNotContain("screen Help(Clone)", s[2]);
        }
    }

    /// <summary>
    /// Builds the exact label line that the message box dumps for a localised text.
    /// </summary>
    static string Msg(CStringMgr.CONTENT text)
    {
        return "label Msg(Clone)/m_uiTextLabel \"" + PlayerRun.Text(text) + "\"";
    }
}
