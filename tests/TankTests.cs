/*
 * Plays the tank bag, star-up, equipment, wingman and avatar screens through PlayerRun scripts.
 * Each test seeds a veteran's server record and plays newline-separated commands as that player.
 * It then checks the text each show dumps and the record the server kept. Between two PlayAs calls
 * the record is edited, so one script path is tried first while refused, then while accepted.
 * Splitting the dump at a screen header separates one show from the next.
 */
using System.Linq;
using System.Text.RegularExpressions;
using GameServer;

/// <summary>The tank and equipment jobs played through the Player from the main board.</summary>
public class TankTests
{
    // Opens the tank bag from the main board and closes the random tank offer it shows on top.
    const string OpenBag = "click m_uiSpriteTankIcon\nclick btn_Close\n";


    [Fact]
    public void TankBagBuysSelectsAndShowsTanks()
    {
        using (PlayerRun run = new PlayerRun())
        {
            PlayerRecord p = run.Veteran("tankbag");
            // With 5 of prop 104 and 50 cash, both buy paths are refused: the price reads 5/10 and
            // tank 4 is never added.
            p.Props[104] = 5;
            p.Cash = 50;
            // The drag changes the shown tank before the buy; after the refusal its message is
            // closed, and the diamond buy is tried.
            string shown = run.PlayAs("tankbag", OpenBag + "drag m_objBoxCollider -30 0\nclick m_uiButtonBuy\nshow\nclick m_uiCloseBtn\n"
                + "click m_uiButtonBuyDiamond\nshow");
            Assert.Contains("m_uiLabelTankName \"飓风\"", shown);
            Assert.Contains("m_uiLabelTankPrice \"5/10\"", shown);
            Assert.Contains("零件不足", shown);
            Assert.Contains("钻石不足", shown);
            Assert.False(p.Tanks.ContainsKey(4));

            // Raised to 10, the buy goes through and spends all of it, so Prop(104) ends at 0.
            p.Props[104] = 10;
            // The buy opens TankShow; m_objBox is clicked before Go makes the bought tank current,
            // and Return goes back to the main board.
            shown = run.PlayAs("tankbag", OpenBag + "click m_uiButtonRight\nclick m_uiButtonBuy\nshow\nclick m_objBox\nclick m_uiButtonGo\nshow\n"
                + "click m_uiButtonReturn\nshow");
            Assert.Contains("screen TankShow(Clone)", shown);
            Assert.Contains("m_uiLabelTankGo \"出战中\"", shown);
            string board = shown.Substring(shown.LastIndexOf("screen MainBoard(Clone)"));    // redrawn for the new tank
            Assert.Contains("m_uiSpriteTankIcon TankIcon04", board);
            Assert.Contains("\\n280\"", board);                            // its combat
            // A tank's value here is its star level: 1 when just bought, 2 after the star-up in
            // the next test.
            Assert.Equal(1, p.Tanks[4]);
            Assert.Equal(4, p.CurTank);
            Assert.Equal(0, p.Prop(104));
        }
    }

    [Fact]
    public void TankLvUpRefusesShortPartsAndDiamondsThenLevelsUp()
    {
        using (PlayerRun run = new PlayerRun())
        {
            PlayerRecord p = run.Veteran("tanklvup");
            // 5 against the 10 the star-up needs (shown 5/10), and 50 cash, refuse both the parts
            // and the diamond paths.
            p.Props[101] = 5;
            p.Cash = 50;
            // The bag's Panel button opens the star screen; its own m_uiButtonLvUp tries the
            // star-up, and m_uiButtonRight browses the next star.
            string shown = run.PlayAs("tanklvup", OpenBag + "click Panel/m_uiButtonLvUp\nshow\nclick m_uiButtonLvUp\nshow\nclick m_uiCloseBtn\n"
                + "click m_uiButtonLvUpDiamond\nshow\nclick m_uiCloseBtn\nclick m_uiButtonRight\nshow");
            Assert.Contains("m_uiLabelSpecial \"5/10\"", shown);
            Assert.Contains("零件不足", shown);
            Assert.Contains("钻石不足，无法升星", shown);
            Assert.Contains("m_uiSlotNext/m_uiObjRoot/m_ojbStar/Star5 star", shown);   // browsed to star 2 of 3
            Assert.Equal(1, p.Tanks[1]);

            // Exactly 10 lets the star-up spend it all; OK dismisses the success message and
            // m_uiButtonClose returns to the bag.
            p.Props[101] = 10;
            shown = run.PlayAs("tanklvup", OpenBag + "click Panel/m_uiButtonLvUp\nclick m_uiButtonLvUp\nshow\nclick m_uiOkBtn\nclick m_uiButtonClose\nshow");
            Assert.Contains("升级成功", shown);
            Assert.Contains("screen TankBag(Clone)", shown);
            Assert.Equal(2, p.Tanks[1]);
            Assert.Equal(0, p.Prop(101));
        }
    }

    [Fact]
    public void EquipmentLevelsUpEquipsSellsAndComposes()
    {
        using (PlayerRun run = new PlayerRun())
        {
            PlayerRecord p = run.Veteran("tankequip");
            // a is the veteran's seeded gun; b is a second, unworn gun of the same EquipID.
            Equip a = p.Equips.Values.First(e => e.EquipID == 10101);
            Equip b = p.Equips["gunb"] = new Equip { Tid = "gunb", EquipID = 10101 };
            // Level 1 to 2 costs 100 (GetLvUpCost(1)), so the second level-up, at 150, is refused.
            // The final 50 then comes from selling a.
            p.Coin = 100;
            // Each click on the list item picks the unworn gun: first b, which is levelled and
            // equipped, then a, which is sold after confirming.
            string shown = run.PlayAs("tankequip", OpenBag + "click Gun/m_uiButtonSlot\nshow\nclick EquipListItem(Clone)\nclick m_uiButtonLevelUp\n"
                + "click m_uiButtonLevelUp\nshow\nclick m_uiCloseBtn\nclick m_uiButtonEquip\nshow\nclick Gun/m_uiButtonSlot\n"
                + "click EquipListItem(Clone)\nclick m_uiButtonSell\nshow\nclick m_uiOkBtn\nshow");
            Assert.Contains("m_uiLabelLevelUpCost \"150\"", shown);
            Assert.Contains("金币不足", shown);
            Assert.Contains("Gun/m_uiLabelLev \"LV 2\"", shown);
            Assert.Contains("确定出售这件装备吗", shown);
            Assert.True(b.Active);
            Assert.Equal(2, b.Level);
            Assert.False(p.Equips.ContainsKey(a.Tid));
            Assert.Equal(50, p.Coin);

            // At level 5, b's bag slot offers compose instead of level-up, with gunm as the only
            // material.
            b.Level = 5;
            p.Equips["gunm"] = new Equip { Tid = "gunm", EquipID = 10102 };      // TBL/Equip provideExp 100
            p.Coin = 1000;
            // At max level the bag slot's level-up button opens the equipment screen straight at compose.
            shown = run.PlayAs("tankequip", OpenBag + "click Gun/m_uiButtonLvUp\nclick m_uiOKBtn\nshow\n"
                + "click m_uiToggleBtn\nshow\nclick m_uiOKBtn\nshow");
            Assert.Contains("m_uiButtonCompose \"升级\"", shown);          // at max level compose replaces level-up
            Assert.Contains("m_uiLabelCount \"已选择：0\"", shown);          // OK with nothing ticked stays silent
            Assert.DoesNotContain("screen Msg", shown);
            Assert.Contains("m_uiLabelExp \"100/100\"", shown);
            // Compose adds gunm's 100 experience to b and consumes gunm, but keeps b's EquipID.
            Assert.Equal(100, b.Exp);
            Assert.Equal(10101, b.EquipID);
            Assert.False(p.Equips.ContainsKey("gunm"));
        }
    }

    [Fact]
    public void WingmanScreenOpensAndCloses()
    {
        using (PlayerRun run = new PlayerRun())
        {
            run.Veteran("tankwing");
            string shown = run.PlayAs("tankwing", "click m_uiSpriteAssistantIcon\nshow\nclick m_uiBtnClose\nshow\nclick m_uiSpriteAssistantIcon\nshow");
            // The lookahead splits before each MainBoard header and keeps it, so three shows give
            // four pieces and shows[0] is the text before the first.
            string[] shows = Regex.Split(shown, "(?=screen MainBoard)");
            Assert.Equal(4, shows.Length);
            Assert.Contains("screen Wingman(Clone)", shows[1]);
            Assert.Contains("button Wingman(Clone)/Anchor/Panel/m_uiBtnClose", shows[1]);
            Assert.DoesNotContain("screen Wingman", shows[2]);
            Assert.Contains("screen Wingman(Clone)", shows[3]);

            // The second run reaches the wingman screen from the ranked-PVP screen's wingman slot
            // instead of the main board icon.
            shown = run.PlayAs("tankwing", "click m_uiButtonPVP\nclick m_objAssistantSlot\nshow\nclick m_uiBtnClose\nshow");
            shows = Regex.Split(shown, "(?=screen Billboard)");                   // from the ranked-PVP screen's wingman slot
            Assert.Contains("screen PVPModle(Clone)", shows[1]);
            Assert.Contains("screen Wingman(Clone)", shows[1]);
            Assert.DoesNotContain("screen Wingman", shows[2]);
        }
    }

    [Fact]
    public void AvatarChangesOnlyToIconsOfOwnedTanks()
    {
        using (PlayerRun run = new PlayerRun())
        {
            PlayerRecord p = run.Veteran("tankicon");
            // Icon1 shows a lock and Icon2 does not; clicking the first must leave SelectIcon
            // open, and clicking the second must close it and set Head02.
            string shown = run.PlayAs("tankicon", "click m_uiSpritePlayerIcon\nshow\nclick Icon1\nshow\nclick Icon2\nshow");
            string[] shows = Regex.Split(shown, "(?=screen MainBoard)");
            Assert.Contains("IconSprite1 Head04", shows[1]);
            Assert.Contains("m_objLock/Lock1 lock", shows[1]);
            Assert.Contains("screen SelectIcon", shows[2]);                     // the locked icon did nothing
            Assert.DoesNotContain("screen SelectIcon", shows[3]);
            Assert.Contains("m_uiSpritePlayerIcon Head02", shows[3]);
            Assert.Equal("Head02", p.Avatar);
            // Changing the avatar leaves the nickname as it was.
            Assert.Equal("Veteran", p.NickName);
        }
    }
}
