/*
 * Calls the client's player and table logic in-process on the shared CPlayerInfo singleton. The
 * constructor and Dispose reset it, so no test sees another's tanks, equipment or listeners. Table
 * lookups need CTBLInfo.Inst.Init first. Only the reply-race test runs a PlayerRun server. There,
 * Reply pumps requests and frames so the test can move the bag's selection while a request is out.
 */
using UnityEngine;

/// <summary>The rules under the tank and equipment screens, called in-process: combat, equipment by level, compose experience,
/// tank replies that come back after the selection moved on.</summary>
public class TankRuleTests : System.IDisposable
{
    /// <summary>
    /// One instance serves every test, so anything left here leaks into the next test unless
    /// Dispose clears it.
    /// </summary>
    readonly CPlayerInfo m_role = CPlayerInfo.Instance;

    public TankRuleTests()
    {
        CTBLInfo.Inst.Init();
        // Resetting here as well covers state left by any earlier user of the singleton.
        Dispose();
    }

    public void Dispose()
    {
        m_role.m_dlgBaseInfo = delegate { };        // the screens a test opened stop listening
        m_role.m_dicEquips.Clear();
        m_role.GetAllTank().Clear();
        m_role.CurTank = 0;
    }

    // Runs frames until the replies to the requests out have come back.
    static void Reply() { for (int i = 0; i < 5; i++) { Host.WaitForRequests(); Host.Frame(); } }

    static void Click(Component button) { UIEventListener.Get(button.gameObject).onClick(button.gameObject); }

    [Fact]
    public void RepliesApplyToTheTankAskedForWhenTheSelectionMovesFirst()
    {
        using (PlayerRun run = new PlayerRun())
        {
            GameServer.PlayerRecord p = run.Veteran("tankrace");
            // 10 is what a tank buy needs: in TankTests a count of 5 is refused as 5/10, and a
            // count of 10 is spent down to 0.
            p.Props[104] = 10;
            m_role.PlayerID = p.PlayerID;
            // Client and server records are given the same session before Init sends its requests.
            m_role.SessionID = p.SessionID = "race";
            m_role.Init(() => { });
            Reply();
            CUIKikiGifts.bHide = true;          // no tank offer over the bag
            CUIManager.Inst.CreateUI(CUIManager.EM_UIList.EM_UIList_TankBag);
            CUITankBag bag = CUIManager.Inst.GetUIComponent<CUITankBag>(CUIManager.EM_UIList.EM_UIList_TankBag);
            bag.OnClickRight(null);
            Reply();
            Click(bag.m_uiButtonBuy);       // tank 4, then back to tank 1 before the reply
            bag.OnClickLeft(null);
            Reply();
            // The buy reply still added tank 4, although the bag had already moved back to tank 1.
            Assert.True(m_role.HasTank(4));
            Click(CUIManager.Inst.GetUIComponent<CUITankShow>(CUIManager.EM_UIList.EM_UIList_TankShow).m_objBox.transform);
            Reply();
            bag.OnClickRight(null);
            Reply();
            Click(bag.m_uiButtonGo);
            bag.OnClickLeft(null);
            Reply();
            // Go was sent for tank 4 and the selection moved left before its reply, yet both the
            // server record and the client end on 4.
            Assert.Equal(4, p.CurTank);
            Assert.Equal(4, m_role.CurTank);
        }
    }

    [Fact]
    public void CombatIsTheCurrentTankStarPlusActiveEquipmentByLevel()
    {
        m_role.AddNewTank(1, 1);
        m_role.AddNewTank(4, 2);
        m_role.CurTank = 4;
        m_role.AddEquip("gun", 10101, 3, 0, true);      // 20 + 5 * 2
        m_role.AddEquip("armor", 10202, 1, 0, true);    // 60
        m_role.AddEquip("spare", 10301, 5, 0, false);   // not worn: no combat
        Assert.Equal(90, m_role.GetCurEquipCombat());
        // Combat adds the current tank's value at its star (260 for tank 4 at star 2) to the worn
        // equipment's 90; tank 1 is owned but not current.
        Assert.Equal(90 + 260, m_role.GetCurCombat());  // tank 4 at star 2
    }

    [Fact]
    public void EquipmentStatsAndCostsGrowByLevel()
    {
        CTBLInfo.ST_Equip gun = CTBLInfo.Inst.GetEquip(10101);
        Assert.Equal(new[] { 100, 150, 300 }, new[] { gun.GetLvUpCost(1), gun.GetLvUpCost(2), gun.GetLvUpCost(5) });
        // The template is filled with the level-3 attack, the same 14 the gain check reads below.
        Assert.Equal("攻击+14", gun.ConvertDescription(gun.strDescription, 3));

        m_role.AddEquip("gun", 10101, 3, 0, true);
        m_role.AddEquip("armor", 10202, 2, 0, true);
        m_role.AddEquip("engine", 10401, 4, 0, false);
        CPlayerInfo.ST_EquipGainData gain = m_role.GetEquipGainData();
        Assert.Equal(14f, gain.fAtk);
        // Only worn items count: 14 attack from the level-3 gun and 170 HP from the level-2 armor.
        // The unworn engine adds no move speed.
        Assert.Equal(170f, gain.fHP);
        Assert.Equal(0f, gain.fMoveSpeed);
        Assert.Equal(1, Assert.Single(gain.listSkills).nId);
    }

    [Fact]
    public void ComposeAddsEachTickedMaterialsExperience()
    {
        m_role.AddEquip("main", 10101, 5, 30, true);
        m_role.AddEquip("tier1", 10101, 1, 0, false);   // provides 50
        m_role.AddEquip("tier2", 10102, 1, 0, false);   // provides 100
        m_role.AddEquip("armor", 10201, 1, 0, false);   // another type: not offered
        CUIEquipListItem item = new GameObject("item").AddComponent<CUIEquipListItem>();
        item.m_pEquipInfo = m_role.GetEquip("main");
        CUIEquipCompose ui = ((GameObject)Object.Instantiate(Resources.Load("UI/EquipCompose"))).GetComponent<CUIEquipCompose>();

        ui.LoadComplete(item);
        // Only the two other guns are offered as material; the worn main item and the armor are
        // left out.
        Assert.Equal(2, ui.m_uiGrid.GetItemCount());
        Assert.Equal("30/100", ui.m_uiLabelExp.text);
        for (int i = 0; i < 2; i++)
        {
            CUIEquipComposeItem material = ui.m_uiGrid.GetItemByIdx(i).ele.GetComponent<CUIEquipComposeItem>();
            // Calling each item's callback with true ticks it as its toggle would.
            material.m_dlgCallback(material, true);
        }
        // The label reads current/limit: 30 + 50 + 100 = 180, shown past the 100 limit without
        // clamping.
        Assert.Equal("180/100", ui.m_uiLabelExp.text);
        Object.Destroy(ui.gameObject);
        Object.Destroy(item.gameObject);
    }
}
