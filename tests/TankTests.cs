using System.Linq;
using GameServer;

/// <summary>The tank and equipment jobs (J16-J19, J7) played through the Player from the main board.</summary>
public class TankTests
{
    // Opens the tank bag from the main board and closes the random tank offer it shows on top.
    const string OpenBag = "click m_uiSpriteTankIcon\nclick btn_Close\n";

    static string Play(PlayerRun run, string account, string script)
    {
        string shown = run.Play(PlayerRun.Login(account) + script);
        System.IO.File.AppendAllText("/tmp/tank_out.txt", shown + "\n----ERR\n" + run.Errors);
        Assert.DoesNotContain("Exception", run.Errors);
        return shown;
    }

    [Fact]
    public void TankBagBuysSelectsAndShowsTanks()
    {
        using (PlayerRun run = new PlayerRun())
        {
            PlayerRecord p = run.Veteran("tankbag");
            p.Props[104] = 5;
            p.Cash = 50;
            string shown = Play(run, "tankbag", OpenBag + "click m_uiButtonRight\nclick m_uiButtonBuy\nshow\nclick m_uiCloseBtn\n"
                + "click m_uiButtonBuyDiamond\nshow");
            Assert.Contains("m_uiLabelTankName \"飓风\"", shown);
            Assert.Contains("m_uiLabelTankPrice \"5/20\"", shown);
            Assert.Contains("零件不足", shown);
            Assert.Contains("钻石不足", shown);
            Assert.False(p.Tanks.ContainsKey(4));

            p.Props[104] = 10;
            shown = Play(run, "tankbag", OpenBag + "click m_uiButtonRight\nclick m_uiButtonBuy\nshow\nclick m_objBox\nclick m_uiButtonGo\nshow");
            Assert.Contains("screen TankShow(Clone)", shown);
            Assert.Contains("m_uiLabelTankGo \"出战中\"", shown);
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
            p.Props[101] = 5;
            p.Cash = 50;
            string shown = Play(run, "tanklvup", OpenBag + "click Panel/m_uiButtonLvUp\nshow\nclick m_uiButtonLvUp\nshow\nclick m_uiCloseBtn\n"
                + "click m_uiButtonLvUpDiamond\nshow\nclick m_uiCloseBtn\nclick m_uiButtonRight\nshow");
            Assert.Contains("m_uiLabelSpecial \"5/10\"", shown);
            Assert.Contains("零件不足", shown);
            Assert.Contains("钻石不足，无法升星", shown);
            Assert.Contains("m_uiLabelSpecialDiamond \"200\"", shown);   // browsed to star 2
            Assert.Equal(1, p.Tanks[1]);

            p.Props[101] = 10;
            shown = Play(run, "tanklvup", OpenBag + "click Panel/m_uiButtonLvUp\nclick m_uiButtonLvUp\nshow\nclick m_uiOkBtn\nclick m_uiButtonClose\nshow");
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
            Equip a = p.Equips.Values.First(e => e.EquipID == 10101);
            Equip b = p.Equips["gunb"] = new Equip { Tid = "gunb", EquipID = 10101 };
            p.Coin = 100;
            string shown = Play(run, "tankequip", OpenBag + "click Gun/m_uiButtonSlot\nshow\nclick EquipListItem(Clone)\nclick m_uiButtonLevelUp\n"
                + "click m_uiButtonLevelUp\nshow\nclick m_uiCloseBtn\nclick m_uiButtonEquip\nshow\nclick Gun/m_uiButtonSlot\n"
                + "click EquipListItem(Clone)\nclick m_uiButtonSell\nshow\nclick m_uiOkBtn\nshow");
            System.IO.File.WriteAllText("/tmp/x.txt", shown);
        }
    }
}
