using SimpleJSON;
using UnityEngine;

/// <summary>Rules under the social screens, called in-process: income packing and the mail age text.</summary>
public class SocialRuleTests
{
    public SocialRuleTests() { CTBLInfo.Inst.Init(); }

    [Fact]
    public void IncomeTextAddsRepeatedKeys()
    {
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
        string[] lines = income.ToString().Split('\n');
        Assert.Equal(new[] { "金币:100", "钻石:5", "铁拳零件×3" }, lines[..3]);
        Assert.Equal(5, lines.Length);
    }

    [Fact]
    public void MailAgeShowsTheLargestWholeUnit()
    {
        CUIMailItem item = ((GameObject)Resources.Load("UI/Items/MailItem")).GetComponent<CUIMailItem>();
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
        Assert.False(item.m_uiButtonReceive.gameObject.activeSelf);
    }
}
