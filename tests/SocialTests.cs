/*
 * Drives whole flows through PlayerRun. PlayAs runs a script of click, type, wait and show steps
 * as one player, and each show appends the visible screens as path-and-text lines. Assertions
 * match that dump and the server-side PlayerRecord, so each test checks both what the player saw
 * and what the server stored. A Veteran player reaches the main board with 1000 coins and 200
 * diamonds, which is the base for the sums below.
 */
using System;
using System.Linq;
using GameServer;

/// <summary>
/// Friends, ranking, mail, notices, the online present, gifts, recharge rewards, the shop and the random tank offer,
/// played through the Player from the main board.
/// </summary>
public class SocialTests
{
    /// <summary>
    /// This is the dump line of the first cash-shop item. Finding it shows that a prompt's OK led
    /// to the cash page.
    /// </summary>
    const string CashPage = "GridCash/ShopItem(Clone)/m_uiLabelName \"60 diamonds\"";


    [Fact]
    public void FriendsRequestAcceptSendSpDelete()
    {
        using (var run = new PlayerRun())
        {
            PlayerRecord a = run.Veteran("alfa", "Alfa"), b = run.Veteran("bravo", "Bravo");
            // Alfa sends the request from tab 2, and it lands in Bravo's Requests.
            string shown = run.PlayAs("alfa", "click m_uiButtonFriend\nclick m_uiToggleTab2\nshow\nclick m_uiButtonRequest");
            Assert.Contains("m_uiGroup2/m_uiButtonRequest", shown);
            Assert.Contains("FriendItem(Clone)/m_uiLabelName \"Bravo\"", shown);
            Assert.Contains(a.PlayerID, b.Requests);

            // Bravo accepts on tab 3, then sends stamina from tab 1. Bravo then deletes Alfa after
            // confirming with OK, and the friend count goes from 1/126 to 0/126.
            shown = run.PlayAs("bravo", "click m_uiButtonFriend\nclick m_uiToggleTab3\nshow\nclick m_uiButtonAccept\nclick m_uiToggleTab1\nshow\n"
                + "click m_uiButtonSendSP\nshow\nclick m_uiButtonDelete\nshow\nclick m_uiOkBtn\nshow");
            Assert.Contains("m_uiGroup3/m_uiButtonAccept", shown);
            Assert.Contains("m_uiFriendNum \"1/126\"", shown);
            Assert.Contains("\"赠送成功\"", shown);
            Assert.Contains("\"确定删除该好友吗？\"", shown);
            Assert.Contains("m_uiFriendNum \"0/126\"", shown);
            // Sending stamina gives the sender 10 friend points and the receiver a tab "2" mail
            // carrying 1 stamina.
            Assert.Equal(10, b.FriendPoint);
            Assert.Contains(a.Mails, m => m.Tab == "2" && m.Sp == 1);
            Assert.Empty(a.Friends);
            Assert.Empty(b.Friends);

            // A delete, a redraw after sending stamina, then a delete of the second row: that row goes.
            PlayerRecord c = run.Veteran("charlie", "Charlie"), d = run.Veteran("delta", "Delta");
            foreach (PlayerRecord f in new[] { a, b, d }) { c.Friends.Add(f.PlayerID); f.Friends.Add(c.PlayerID); }
            const string Row = "click FriendItem(Clone)[{0}]/m_uiGroup1/m_uiButton{1}\n";
            // The checks fit rows in the order the friends were added. Deleting row 1 drops Alfa,
            // leaving Bravo and Delta. Row 1, now Bravo, gets stamina, and row 2, Delta, is
            // deleted after the redraw.
            shown = run.PlayAs("charlie", "click m_uiButtonFriend\n" + string.Format(Row, 1, "Delete") + "click m_uiOkBtn\n"
                + string.Format(Row, 1, "SendSP") + string.Format(Row, 2, "Delete") + "click m_uiOkBtn\nshow");
            Assert.Contains("FriendItem(Clone)/m_uiLabelName \"Bravo\"", shown);
            Assert.DoesNotContain("\"Delta\"", shown);
            Assert.Equal(new[] { b.PlayerID }, c.Friends);
        }
    }

    [Fact]
    public void FriendRankingTabsAndSendSp()
    {
        using (var run = new PlayerRun())
        {
            PlayerRecord a = run.Veteran("alfa", "Alfa"), b = run.Veteran("bravo", "Bravo");
            a.Friends.Add(b.PlayerID); b.Friends.Add(a.PlayerID);
            b.EndlessMaxLevel = 7;
            // The PK tab comes first and Bravo's row shows rank 2. The endless tab then shows
            // Bravo's EndlessMaxLevel of 7.
            string shown = run.PlayAs("alfa", "click m_uiButtonMode\nshow\nclick m_uiToggleEndless\nshow\nclick m_uiButtonSend\nshow");
            Assert.Contains("MainBoardListInfo(Clone)/m_uiLabelNum \"2\"", shown);      // PK: Bravo's rank
            Assert.Contains("m_uiToggleEndless on", shown);
            Assert.Contains("MainBoardListInfo(Clone)/m_uiLabelNum \"7\"", shown);      // Endless: Bravo's score
            Assert.Contains("\"赠送成功\"", shown);
            Assert.Contains(b.Mails, m => m.Tab == "2" && m.Sp == 1);
            Assert.Equal(10, a.FriendPoint);
        }
    }

    [Fact]
    public void MailTabsReceiveAndNoReceivesLeft()
    {
        using (var run = new PlayerRun())
        {
            PlayerRecord a = run.Veteran("alfa", "Alfa");
            // One stamina receive is left for today, which matches the label in the first dump.
            a.RecSpCount = 1;
            a.Mails.Add(new Mail { Tid = "sp1", Tab = "2", Title = "Stamina", Content = "Bravo sent you stamina.", Created = DateTime.UtcNow.AddHours(-2), Sp = 1 });
            a.Mails.Add(new Mail { Tid = "sys1", Tab = "3", Title = "Reward", Content = "Arena reward.", Created = DateTime.UtcNow.AddDays(-3), Cash = 5 });
            // Tab 1 holds a welcome mail the player already had, and receiving it pays 100 coins:
            // 1000 becomes 1100. The two added mails are 2 hours and 3 days old, so their ages
            // show in hours and days.
            string shown = run.PlayAs("alfa", "click m_uiButtonMail\nshow\nclick m_uiButtonReceive\nshow\nclick m_uiToggleTab2\nclick m_uiButtonReceive\nshow\n"
                + "click m_uiToggleTab3\nshow");
            Assert.Contains("m_uiLabelSPCount \"今日还可领取体力：1次\"", shown);
            Assert.Contains("m_uiLabelTitle \"Welcome\"", shown);
            Assert.Contains("\\n金币:100\"", shown);                      // Common_Get + the income text
            Assert.Contains("m_uiLabelTime \"2小时前\"", shown);
            Assert.Contains("\"今日领取次数已用完\"", shown);
            Assert.Contains("m_uiLabelTime \"3天前\"", shown);
            Assert.Equal(1100, a.Coin);
            Assert.Equal(0, a.RecSpCount);
            // Only the welcome mail, first in Mails, ends up received.
            Assert.Equal(new[] { true, false, false }, a.Mails.Select(m => m.Received));
        }
    }

    [Fact]
    public void Notices()
    {
        using (var run = new PlayerRun())
        {
            run.Veteran("alfa", "Alfa");
            string shown = run.PlayAs("alfa", "click BillboardItem(Clone)\nshow\nclick m_uiBtnClose\nclick m_uiButtonNotice\nshow");
            Assert.Contains("m_uiLabelSecondTitle \"Double coins\"", shown);
            Assert.Contains("m_uiLabelTitle \"Event\"", shown);
            Assert.Contains("Text \"This weekend every stage pays double coins.\"", shown);
            Assert.Contains("Text \"Welcome to the battlefield!\\nGood luck, commander.\"", shown);     // reopened on the first notice
        }
    }

    [Fact]
    public void OnlinePresentAndPaidChest()
    {
        using (var run = new PlayerRun())
        {
            PlayerRecord a = run.Veteran("alfa", "Alfa");
            // Setting OLNext to now makes the present due at once, and the wait lets its box open.
            a.OLNext = DateTime.UtcNow;
            string shown = run.PlayAs("alfa", "click m_uiButtonOLPresent\nwait 1\nshow");
            Assert.Contains("m_pItem/m_uiName \"金币×100\"", shown);
            Assert.Equal(1100, a.Coin);

            // With the present taken, the chest is offered for 20 diamonds. 5 is too few, so
            // OLChest stays set and Cash is unchanged.
            a.OLNext = DateTime.UtcNow; a.Cash = 5;
            shown = run.PlayAs("alfa", "click m_uiButtonOLPresent\nwait 1\nshow\nclick m_uiButtonPay\nshow");
            Assert.Contains("m_uiShowItem/m_uiName \"金币×500\"", shown);
            Assert.Contains("m_uiLabelPrice \"20\"", shown);
            Assert.Contains("\"钻石不足\"", shown);
            Assert.True(a.OLChest);
            Assert.Equal(5, a.Cash);

            // With 200 diamonds the chest sells, leaving 200 - 20 = 180. The money label of 1600
            // is the earlier 1100 plus the chest's 500 coins.
            a.OLNext = DateTime.UtcNow; a.Cash = 200; a.OLClaims = 1;
            shown = run.PlayAs("alfa", "click m_uiButtonOLPresent\nwait 1\nclick m_uiButtonPay\nshow");
            Assert.Contains("\"购买成功\"", shown);
            Assert.Contains("m_uiLabelMoney \"1600\"", shown);
            Assert.Equal(180, a.Cash);
            Assert.False(a.OLChest);
        }
    }

    [Fact]
    public void DailyGiftsUnpaidGoToTheCashPagePaidGetTheGift()
    {
        using (var run = new PlayerRun())
        {
            PlayerRecord a = run.Veteran("alfa", "Alfa");
            // The player is unpaid, so btnBuy asks first and OK goes to the cash page. Coins stay
            // at 1000.
            string shown = run.PlayAs("alfa", "click btnBuy\nshow\nclick m_uiOkBtn\nshow");
            Assert.Contains("\"今日还未充值，是否前往充值？\"", shown);
            Assert.Contains(CashPage, shown);
            Assert.DoesNotContain("m_uiPageBtn/PageLucky", shown);      // locked on the cash page
            Assert.Equal(1000, a.Coin);

            // Once paid, the pay gift gives 500 coins and the diamond-bought gift 1000 more: 1000
            // + 500 + 1000 = 2500. Diamonds fall from 200 to 150.
            run.Server.Store.MarkPaid("alfa");
            shown = run.PlayAs("alfa", "click btnBuy\nwait 1\nshow\nclick m_uiOkBtn\nclick btnCLose\nclick btnBuy\nwait 1\nshow");
            Assert.Contains("m_pItem/m_uiName \"金币×500\"", shown);
            Assert.Contains("m_pItem/m_uiName \"金币×1000\"", shown);    // then the diamond-bought gift
            Assert.True(a.PayGiftTaken && a.BuyGiftTaken);
            Assert.Equal(2500, a.Coin);
            Assert.Equal(150, a.Cash);
        }
    }

    [Fact]
    public void FirstAndTotalRechargeRewards()
    {
        using (var run = new PlayerRun())
        {
            PlayerRecord a = run.Veteran("alfa", "Alfa");
            // Unpaid, both reward buttons ask to recharge, and OK leads to the cash page. The
            // total reward panel shows 100 still needed and 200 diamonds, and Cash stays at 200.
            string shown = run.PlayAs("alfa", "click m_uiBtnFirstReward\nclick FirstReward(Clone)/Anchor/Panel/m_uiBtnFirstReward\nshow\nclick m_uiOkBtn\nshow\n"
                + "click m_uiCloseBtn\nclick m_uiBtnTotalReward\nclick TotalReward(Clone)/Anchor/Panel/m_uiBtnTotalReward\nshow\nclick m_uiOkBtn\nshow");
            Assert.Contains("\"还未充值，是否前往充值？\"", shown);
            Assert.Contains("m_uiLabelNeedPay \"还需充值100元\"", shown);
            Assert.Contains("m_uiLabelCash \"钻石X200\"", shown);
            Assert.Contains("\"累计充值不足，是否前往充值？\"", shown);
            Assert.Contains(CashPage, shown);
            Assert.Equal(200, a.Cash);

            // Once paid, the two rewards add 100 and 200 diamonds: 200 + 100 + 200 = 500.
            run.Server.Store.MarkPaid("alfa");
            shown = run.PlayAs("alfa", "click m_uiBtnFirstReward\nclick FirstReward(Clone)/Anchor/Panel/m_uiBtnFirstReward\nwait 1\nshow\nclick m_uiOkBtn\n"
                + "click m_uiBtnTotalReward\nclick TotalReward(Clone)/Anchor/Panel/m_uiBtnTotalReward\nwait 1\nshow");
            Assert.Contains("m_pItem/m_uiName \"钻石×100\"", shown);
            Assert.Contains("m_pItem/m_uiName \"钻石×200\"", shown);
            // Only the dump from the last main board onward is searched, where the total reward
            // button is gone after claiming.
            Assert.DoesNotContain("m_pBoardPlayerInfo/m_uiBtnTotalReward", shown.Substring(shown.LastIndexOf("screen MainBoard")));
            Assert.True(a.FirstRewardTaken && a.TotalRewardTaken);
            Assert.Equal(500, a.Cash);
        }
    }

    [Fact]
    public void ShopPagesFreeDrawBuyAndUnpaidRecharge()
    {
        using (var run = new PlayerRun())
        {
            PlayerRecord a = run.Veteran("alfa", "Alfa");
            // The lucky page's second item draws free and then counts down. The coin page buys
            // 1000 coins. The cash page's item priced 6 is only tapped.
            string shown = run.PlayAs("alfa", "click m_uiButtonShop\nshow\nclick m_uiBuyBtn\nwait 1\nshow\nclick m_uiOkBtn\nshow\n"
                + "click PageCoin\nclick m_uiBuyBtn\nwait 1\nshow\nclick m_uiOkBtn\nclick PageCash\nclick m_uiBuyBtn\nshow");
            Assert.Contains("GridLucky/ShopItem(Clone)[2]/m_uiLabelCD \"免费抽取\"", shown);
            Assert.Contains("m_pItem/m_uiName \"火炮I×1\"", shown);             // the second draw, free
            Assert.Contains("m_uiLabelCD \"23:59:5", shown);                      // now counting down
            Assert.Contains("GridCoin/ShopItem(Clone)/m_uiLabelName \"1000 coins\"", shown);
            Assert.Contains("m_pItem/m_uiName \"金币×1000\"", shown);
            Assert.Contains("GridCash/ShopItem(Clone)/m_uiBuyBtn/m_uiLabelPrice \"6元\"", shown);
            // Coins go from 1000 to 2000 and diamonds from 200 to 190. The cash-page tap is only
            // logged in PayRequests, and Paid stays false.
            Assert.Equal(5, a.Equips.Count);
            Assert.Equal(2000, a.Coin);
            Assert.Equal(190, a.Cash);                                            // the real-money item gave nothing
            Assert.Equal(new[] { 6 }, a.PayRequests);
            Assert.False(a.Paid);
        }
    }

    [Fact]
    public void TankOfferRefusedThenBought()
    {
        using (var run = new PlayerRun())
        {
            PlayerRecord a = run.Veteran("alfa", "Alfa");
            a.Cash = 50;
            // With 50 diamonds the 150-diamond unlock is refused. OK goes to the cash page, and no
            // tank 4 is added.
            string shown = run.PlayAs("alfa", "click m_uiSpriteTankIcon\nshow\nclick btn_TankBag\nshow\nclick m_uiOkBtn\nshow");
            Assert.Contains("txtCostDiamond \"150钻石立即解锁\"", shown);
            Assert.Contains("\"钻石不足，无法购买坦克，是否前往商店？\"", shown);
            Assert.Contains(CashPage, shown);
            Assert.False(a.Tanks.ContainsKey(4));

            a.Cash = 200;
            // With 200 diamonds the tank is bought: 200 - 150 = 50. Tanks[4] becomes 1, the tank
            // fills the second slot, and no KikiGifts screen opens.
            shown = run.PlayAs("alfa", "click m_uiSpriteTankIcon\nclick btn_TankBag\nshow");
            Assert.Contains("TankSlot(Clone)[2]/m_uiLabelName \"飓风\"", shown);
            Assert.DoesNotContain("screen KikiGifts", shown);
            Assert.Equal(1, a.Tanks[4]);
            Assert.Equal(50, a.Cash);
        }
    }
}
