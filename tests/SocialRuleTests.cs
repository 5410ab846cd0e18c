/*
 * Calls client code directly, without the server. Income strings and JSON are unpacked and applied
 * to the CPlayerInfo singleton. Income and message boxes open through CUIManager and are stepped
 * frame by frame. The mail item prefab is filled with crafted JSON. Checks on the singleton
 * compare against values read first.
 */
using SimpleJSON;
using UnityEngine;

/// <summary>
/// Rules under the social screens, called in-process: income packing and showing, the mail age text, and the message
/// box and screen manager under them.
/// </summary>
public class SocialRuleTests
{
    /// <summary>
    /// xUnit builds a new instance for each test, so the tables are initialised before every test.
    /// </summary>
    public SocialRuleTests() { CTBLInfo.Inst.Init(); }

    [Fact]
    public void IncomeTextAddsRepeatedKeys()
    {
        // The string pairs keys and counts as key#count joined by ';'. Repeated keys add up, so
        // coin is 100 + 50 = 150 and prop 101 is 3 + 2 = 5.
        CIncomeObj income = CIncomeManager.unpackIncome("coin#100;cash#5;sp#2;101#3;101#2;coin#50");
        Assert.Equal(150, income.nCoin);
        Assert.Equal(5, income.nCash);
        Assert.Equal(2, income.nSP);
        Assert.Equal(5, income.dicObjs[101]);
    }

    [Fact]
    public void ReceivedIncomeIsAppliedAndDescribed()
    {
        CPlayerInfo pi = CPlayerInfo.Instance;
        // Starting values are read first because the singleton keeps its state between tests, so
        // each check below is a difference.
        int coin = pi.Money, cash = pi.Gold, parts = pi.GetBagPropNum(101), supply = pi.GetSupply(3);
        CIncomeObj income = CIncomeManager.sendIncome(JSONNode.Parse(
            "{\"coin\":100,\"cash\":5,\"props\":[{\"propID\":101,\"num\":3}],\"supplys\":[{\"supplyID\":3,\"num\":2}]," +
            "\"equips\":[{\"tid\":\"rule1\",\"equipID\":10401,\"level\":2,\"exp\":0,\"isActive\":0}]}"));
        Assert.Equal(coin + 100, pi.Money);
        Assert.Equal(cash + 5, pi.Gold);
        Assert.Equal(parts + 3, pi.GetBagPropNum(101));
        Assert.Equal(supply + 2, pi.GetSupply(3));
        Assert.False(pi.GetEquip("rule1").bIsActive);
        Assert.Equal(2, pi.GetEquip("rule1").nLevel);
        // Only the first three lines are pinned, and the string has five lines in all.
        string[] lines = income.ToString().Split('\n');
        Assert.Equal(new[] { "金币:100", "钻石:5", "铁拳零件×3" }, lines[..3]);
        Assert.Equal(5, lines.Length);
    }

    [Fact]
    public void IncomeShowCountsStamina()
    {
        // Each call shows a new income and returns the component held in the income-show slot of
        // the manager.
        CUIIncomeShow Open(string income)
        {
            CUIIncomeShow.Show(CIncomeManager.unpackIncome(income));
            BattleRuleTests.Step(30);     // the box opens in 0.5 s
            return CUIManager.Inst.GetUIComponent<CUIIncomeShow>(CUIManager.EM_UIList.EM_UIList_IncomeShow);
        }
        // One entry gives the single-item panel. Two entries give the multi panel, with one grid
        // item each.
        CUIIncomeShow show = Open("sp#2");
        Assert.True(show.m_uiSinglePanel.activeSelf);
        Assert.Equal("体力×2", show.m_pItem.m_uiName.text);
        show = Open("coin#100;sp#2");
        Assert.True(show.m_uiMultiPanel.activeSelf);
        Assert.Equal(2, show.m_uiGrid.GetItemCount());
    }

    [Fact]
    public void AFollowUpDialogReportsItsChoice()
    {
        bool? second = null;
        // The first box's callback opens the second, and both use the one EM_UIList_Msg slot. So
        // the second click on the same OK button has to reach the second callback.
        CUIMsgBox.Show("first", true, ok => CUIMsgBox.Show("second", true, ok2 => second = ok2));
        Host.Frame();   // Start hooks the buttons
        CUIMsgBox box = CUIManager.Inst.GetUIComponent<CUIMsgBox>(CUIManager.EM_UIList.EM_UIList_Msg);
        UIEventListener.Get(box.m_uiOkBtn.gameObject).onClick(box.m_uiOkBtn.gameObject);
        UIEventListener.Get(box.m_uiOkBtn.gameObject).onClick(box.m_uiOkBtn.gameObject);
        Assert.True(second);
    }

    [Fact]
    public void ScreenManagerKeepsTheLayerAndForgetsClearedScreens()
    {
        CUIMsgBox.Show("layer 2");
        CUIMsgBox box = CUIManager.Inst.GetUIComponent<CUIMsgBox>(CUIManager.EM_UIList.EM_UIList_Msg);
        // Refreshing a box that is already placed must not add its layer offset a second time.
        int depth = box.m_uiOkBtnDes.depth;
        CUIManager.Inst.RefreshUIDepth(box);
        Assert.Equal(depth, box.m_uiOkBtnDes.depth);

        // After the clear and one frame, the next box is placed as the first in its layer again.
        CUIManager.Inst.ClearUI();
        Host.Frame();
        CUIMsgBox.Show("after the clear");
        box = CUIManager.Inst.GetUIComponent<CUIMsgBox>(CUIManager.EM_UIList.EM_UIList_Msg);
        Assert.Equal(box.m_uiOkBtnDes.OriginDepth + 2 * 5000, box.m_uiOkBtnDes.depth);     // first in layer 2
    }

    [Fact]
    public void MailAgeShowsTheLargestWholeUnit()
    {
        CUIMailItem item = ((GameObject)Resources.Load("UI/Items/MailItem")).GetComponent<CUIMailItem>();
        // Each createTime in milliseconds is paired with its text. 30000 already shows 1 minute,
        // exactly 60 minutes stays in minutes, and 7200000 moves to 2 hours. Exactly one day stays
        // at 24 hours, and 3 days plus 5 s shows 3 days.
        string Age(int ms)
        {
            item.SetData(CUIMail.EM_Tab.EM_Tab1, JSONNode.Parse("{\"tid\":\"m\",\"createTime\":" + ms + ",\"state\":1}"), 0);
            return item.m_uiLabelTime.text;
        }
        Assert.Equal("1分钟前", Age(30000));
        Assert.Equal("60分钟前", Age(3600000));
        Assert.Equal("2小时前", Age(7200000));
        Assert.Equal("24小时前", Age(86400000));
        Assert.Equal("3天前", Age(3 * 86400000 + 5000));
        // A mail with state 1 hides the receive button.
        Assert.False(item.m_uiButtonReceive.gameObject.activeSelf);
    }
}
