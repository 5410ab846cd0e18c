using System;
using GameServer;

/// <summary>Friends, mail, notices, online present, gifts, recharge rewards, the shop and the tank offer, through the Player.</summary>
public class SocialTests
{
    static void Dump(string name, string text) { System.IO.File.WriteAllText("/tmp/soc/" + name + ".txt", text); }

    [Fact]
    public void J9_FriendsRequestAcceptSendSpDelete()
    {
        using (var run = new PlayerRun())
        {
            PlayerRecord a = run.Veteran("alfa", "Alfa"), b = run.Veteran("bravo", "Bravo");
            string shownA = run.Play(PlayerRun.Login("alfa") + "click m_uiButtonFriend\nclick m_uiToggleTab2\nshow\nclick m_uiButtonRequest\nshow");
            Dump("j9a", shownA + "\n---\n" + run.Errors);
            string shownB = run.Play(PlayerRun.Login("bravo") + "click m_uiButtonFriend\nclick m_uiToggleTab3\nshow\nclick m_uiButtonAccept\nclick m_uiToggleTab1\nshow\nclick m_uiButtonSendSP\nshow\nclick m_uiButtonDelete\nshow\nclick m_uiOkBtn\nshow");
            Dump("j9b", shownB + "\n---\n" + run.Errors);
        }
    }
    [Fact]
    public void J8_FriendRanking()
    {
        using (var run = new PlayerRun())
        {
            PlayerRecord a = run.Veteran("alfa", "Alfa"), b = run.Veteran("bravo", "Bravo");
            a.Friends.Add(b.PlayerID); b.Friends.Add(a.PlayerID); b.EndlessMaxLevel = 7;
            string shown = run.Play(PlayerRun.Login("alfa") + "click m_uiButtonMode\nshow\nclick m_uiToggleEndless\nshow\nclick m_uiButtonSend\nshow");
            Dump("j8", shown + "\n---\n" + run.Errors);
        }
    }
    [Fact]
    public void J10_MailTabsReceiveAndRefusal()
    {
        using (var run = new PlayerRun())
        {
            PlayerRecord a = run.Veteran("alfa", "Alfa");
            a.RecSpCount = 1;
            a.Mails.Add(new Mail { Tid = "sp1", Tab = "2", Title = "Stamina", Content = "Bravo sent you stamina.", Created = DateTime.UtcNow.AddHours(-2), Sp = 1 });
            a.Mails.Add(new Mail { Tid = "sys1", Tab = "3", Title = "Reward", Content = "Arena reward.", Created = DateTime.UtcNow.AddDays(-3), Cash = 5 });
            string shown = run.Play(PlayerRun.Login("alfa") + "click m_uiButtonMail\nshow\nclick m_uiButtonReceive\nshow\nclick m_uiToggleTab2\nclick m_uiButtonReceive\nshow\nclick m_uiToggleTab3\nshow");
            Dump("j10", shown + "\n---\n" + run.Errors);
        }
    }
    [Fact]
    public void J11_Notices()
    {
        using (var run = new PlayerRun())
        {
            run.Veteran("alfa", "Alfa");
            string shown = run.Play(PlayerRun.Login("alfa") + "click BillboardItem(Clone)\nshow\nclick m_uiBtnClose\nclick m_uiButtonNotice\nshow");
            Dump("j11", shown + "\n---\n" + run.Errors);
        }
    }
    [Fact]
    public void J14_OnlinePresentAndPaidChest()
    {
        using (var run = new PlayerRun())
        {
            PlayerRecord a = run.Veteran("alfa", "Alfa");
            a.OLNext = DateTime.UtcNow;
            string shown = run.Play(PlayerRun.Login("alfa") + "click m_uiButtonOLPresent\nwait 1\nshow");
            Dump("j14a", shown + "\n---\n" + run.Errors);
            a.OLNext = DateTime.UtcNow; a.Cash = 5;
            shown = run.Play(PlayerRun.Login("alfa") + "click m_uiButtonOLPresent\nwait 1\nshow\nclick m_uiButtonPay\nshow");
            Dump("j14b", shown + "\n---\n" + run.Errors);
            a.OLNext = DateTime.UtcNow; a.Cash = 200; a.OLClaims = 1;
            shown = run.Play(PlayerRun.Login("alfa") + "click m_uiButtonOLPresent\nwait 1\nclick m_uiButtonPay\nshow");
            Dump("j14c", shown + "\n---\n" + run.Errors);
        }
    }
    [Fact]
    public void J12_DailyGifts()
    {
        using (var run = new PlayerRun())
        {
            PlayerRecord a = run.Veteran("alfa", "Alfa");
            string shown = run.Play(PlayerRun.Login("alfa") + "click btnBuy\nshow\nclick m_uiOkBtn\nshow");
            Dump("j12a", shown + "\n---\n" + run.Errors);
            run.Server.Store.MarkPaid("alfa");
            shown = run.Play(PlayerRun.Login("alfa") + "click btnBuy\nwait 1\nshow\nclick m_uiOkBtn\nclick btnCLose\nclick btnBuy\nwait 1\nshow");
            Dump("j12b", shown + "\n---\n" + run.Errors);
        }
    }

    [Fact]
    public void J13_FirstAndTotalRechargeRewards()
    {
        using (var run = new PlayerRun())
        {
            PlayerRecord a = run.Veteran("alfa", "Alfa");
            string shown = run.Play(PlayerRun.Login("alfa") + "click m_uiBtnFirstReward\nclick FirstReward(Clone)/Anchor/Panel/m_uiBtnFirstReward\nshow\nclick m_uiOkBtn\nshow\nclick m_uiCloseBtn\nclick m_uiBtnTotalReward\nshow\nclick TotalReward(Clone)/Anchor/Panel/m_uiBtnTotalReward\nclick m_uiOkBtn\nshow");
            Dump("j13a", shown + "\n---\n" + run.Errors);
            run.Server.Store.MarkPaid("alfa");
            shown = run.Play(PlayerRun.Login("alfa") + "click m_uiBtnFirstReward\nclick FirstReward(Clone)/Anchor/Panel/m_uiBtnFirstReward\nwait 1\nshow\nclick m_uiOkBtn\nclick m_uiBtnTotalReward\nclick TotalReward(Clone)/Anchor/Panel/m_uiBtnTotalReward\nwait 1\nshow");
            Dump("j13b", shown + "\n---\n" + run.Errors);
        }
    }
    [Fact]
    public void J15_ShopPages()
    {
        using (var run = new PlayerRun())
        {
            PlayerRecord a = run.Veteran("alfa", "Alfa");
            string shown = run.Play(PlayerRun.Login("alfa") + "click m_uiButtonShop\nshow\nclick m_uiBuyBtn\nwait 1\nshow\nclick m_uiOkBtn\nshow\nclick PageCoin\nclick m_uiBuyBtn\nwait 1\nshow\nclick m_uiOkBtn\nclick PageCash\nclick m_uiBuyBtn\nshow");
            Dump("j15", shown + "\n---\n" + run.Errors);
        }
    }
    [Fact]
    public void J28_TankOffer()
    {
        using (var run = new PlayerRun())
        {
            PlayerRecord a = run.Veteran("alfa", "Alfa");
            a.Cash = 50;
            string shown = run.Play(PlayerRun.Login("alfa") + "click m_uiSpriteTankIcon\nwait 1\nshow\nclick btn_TankBag\nwait 1\nshow\nclick m_uiOkBtn\nshow");
            Dump("j28a", shown + "\n---\n" + run.Errors);
            a.Cash = 200;
            shown = run.Play(PlayerRun.Login("alfa") + "click m_uiSpriteTankIcon\nwait 1\nclick btn_TankBag\nwait 1\nshow");
            Dump("j28b", shown + "\n---\n" + run.Errors);
        }
    }
}
