// Stand-in for the game server: one small handler per command, each applying its change to the record.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.Json;
using System.Text.Json.Nodes;

namespace GameServer
{
    public partial class StandInServer
    {
        Dictionary<string, Func<PlayerRecord, JsonElement[], JsonObject>> Handlers()
        {
            return new Dictionary<string, Func<PlayerRecord, JsonElement[], JsonObject>>
            {
                // Role
                ["role_getInfo"] = (p, a) => new JsonObject
                {
                    ["code"] = 1, ["nickName"] = p.NickName, ["avatar"] = p.Avatar, ["coin"] = p.Coin, ["cash"] = p.Cash, ["sp"] = p.Sp,
                    ["lastSpRecover"] = Store.LastSpRecover(p), ["stage"] = p.Stage, ["endlessMaxLevel"] = p.EndlessMaxLevel,
                    ["friendPoint"] = p.FriendPoint, ["recSpCount"] = p.RecSpCount, ["firstReward"] = p.FirstRewardTaken ? 0 : 1,
                    ["totalReward"] = p.TotalRewardTaken ? 0 : 1, ["leftTime"] = Store.OLLeft(p), ["topNum"] = p.TopNum, ["count"] = p.TopCount,
                    ["curTank"] = p.CurTank, ["tanks"] = Arr(p.Tanks.Select(t => (JsonNode)new JsonObject { ["tankID"] = t.Key, ["level"] = t.Value })),
                    ["equips"] = Arr(p.Equips.Values.Select(EquipJson)), ["props"] = Pairs(p.Props, "propID"), ["supplys"] = Pairs(p.Supplys, "supplyID"),
                    ["guideStep"] = p.GuideStep,
                    ["configs"] = new JsonObject { ["OLTime"] = Fixed.OLTimeMs, ["recoverTimeSp"] = Fixed.RecoverTimeSp, ["maxSp"] = Fixed.MaxSp },
                },
                ["role_init"] = (p, a) =>
                {
                    if (S(a, 0).Length == 0) return Code(0, "isSuccess");
                    p.NickName = S(a, 0); p.Avatar = S(a, 1);
                    return Code(1, "isSuccess");
                },
                ["role_guideStep"] = (p, a) => { p.GuideStep = I(a, 0); p.GuideSteps.Add(p.GuideStep); return Code(1); },
                ["role_costSP"] = (p, a) =>
                {
                    if (p.Sp < 1) return SpInfo(p, Code(0));
                    p.Sp--;
                    return SpInfo(p, Code(1));
                },
                ["role_buySP"] = (p, a) =>
                {
                    if (!Pay(p, 0, Fixed.SpBuyCash)) return SpInfo(p, Bal(p, "isSuccess", 0));
                    p.Sp += Fixed.SpBuyAmount;
                    return SpInfo(p, Bal(p, "isSuccess", 1));
                },
                // The free test recharge grants only to a player a test marked paid.
                ["role_tempTest"] = (p, a) =>
                {
                    if (p.Paid) { p.Coin += I(a, 0); p.Cash += I(a, 1); }
                    return Bal(p, "code", p.Paid ? 1 : 0);
                },

                // Tanks
                ["tank_buy"] = (p, a) => BuyTank(p, I(a, 0), false),
                // [id, 1] is the random tank offer (KikiGifts), sold at that tank's offer price.
                ["tank_buyByCash"] = (p, a) => BuyTank(p, I(a, 0), true, I(a, 1) == 1 ? Fixed.TankOfferCash.GetValueOrDefault(I(a, 0), Fixed.TankBuyCash) : Fixed.TankBuyCash),
                ["tank_lvup"] = (p, a) => LvUpTank(p, I(a, 0), false),
                ["tank_lvupByCash"] = (p, a) => LvUpTank(p, I(a, 0), true),
                ["tank_toggle"] = (p, a) =>
                {
                    if (!p.Tanks.ContainsKey(I(a, 0))) return Code(0, "isSuccess");
                    p.CurTank = I(a, 0);
                    return Code(1, "isSuccess");
                },

                // Equipment
                ["equip_lvup"] = (p, a) =>
                {
                    Equip e = GetEquip(p, S(a, 0));
                    if (e == null) return Code(3);
                    int code = e.Level >= Fixed.EquipMaxLevel ? 0 : Pay(p, Fixed.EquipLvUpCoin + Fixed.EquipLvUpCoinAdt * (e.Level - 1), 0) ? 1 : 2;
                    if (code == 1) e.Level++;
                    JsonObject r = Bal(p, "code", code);
                    r["nowLevel"] = e.Level;
                    return r;
                },
                ["equip_sell"] = (p, a) =>
                {
                    Equip e = GetEquip(p, S(a, 0));
                    if (e == null || e.Active) return Bal(p, "code", 0);
                    p.Equips.Remove(e.Tid);
                    p.Coin += Fixed.EquipSellCoin;
                    return Bal(p, "code", 1);
                },
                ["equip_toggle"] = (p, a) =>
                {
                    Equip e = GetEquip(p, S(a, 0));
                    if (e == null) return Code(0);
                    List<Equip> off = p.ActiveEquips().Where(x => x != e && x.EquipID / 100 % 10 == e.EquipID / 100 % 10).ToList();
                    off.ForEach(x => x.Active = false);
                    e.Active = true;
                    return new JsonObject { ["code"] = 1, ["equipOffTIDs"] = Arr(off.Select(x => (JsonNode)x.Tid)) };
                },
                // Materials add their provideExp (TBL/Equip) each; no material means the main item moves to its next tier.
                ["equip_compose"] = (p, a) =>
                {
                    Equip main = GetEquip(p, S(a, 0));
                    string[] mats = S(a, 1).Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries);
                    if (main == null || mats.Any(t => t == main.Tid || !p.Equips.ContainsKey(t))) return Code(2);
                    if (mats.Length == 0) { main.EquipID++; main.Level = 1; main.Exp = 0; }
                    main.Exp += mats.Sum(t => Tables.Int(m_tables.Row("Equip", p.Equips[t].EquipID), "provideExp"));
                    foreach (string t in mats) p.Equips.Remove(t);
                    return new JsonObject
                    {
                        ["code"] = 1, ["equipInfo"] = new JsonObject { ["equipID"] = main.EquipID, ["level"] = main.Level, ["exp"] = main.Exp },
                        ["deleteEquips"] = Arr(mats.Select(t => (JsonNode)t)),
                    };
                },

                // Supplies and battle items
                // A supply costs its TBL/supply price, in coins where isCoin is 1 and in diamonds otherwise.
                ["supply_buy"] = (p, a) =>
                {
                    int id = I(a, 0);
                    Dictionary<string, string> s = m_tables.Row("supply", id);
                    int price = Tables.Int(s, "price");
                    if (!(Tables.Int(s, "isCoin") == 1 ? Pay(p, price, 0) : Pay(p, 0, price))) return Bal(p, "code", 2);
                    p.Supplys[id] = Num(p.Supplys, id) + 1;
                    JsonObject r = Bal(p, "code", 1);
                    r["supplyInfo"] = new JsonObject { ["supplyID"] = id, ["num"] = p.Supplys[id] };
                    return r;
                },
                ["supply_buyItem"] = (p, a) =>
                {
                    bool cash = I(a, 0) == 1;
                    HashSet<int> owned = cash ? p.EndlessItems : p.NormalItems;
                    int code = owned.Contains(I(a, 1)) ? 0 : Pay(p, cash ? 0 : Fixed.BattleItemCoin, cash ? Fixed.BattleItemCash : 0) ? 1 : 2;
                    if (code == 1) owned.Add(I(a, 1));
                    JsonObject r = Bal(p, "code", code);
                    r["normalSupplys"] = Flags(p.NormalItems);
                    r["endlessSupplys"] = Flags(p.EndlessItems);
                    return r;
                },
                // Used supplies ("3,7,") are spent one each; a supply the player does not have is a battle result error.
                ["supply_cost"] = (p, a) =>
                {
                    List<int> used = S(a, 0).Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries).Select(int.Parse).ToList();
                    if (used.GroupBy(id => id).Any(g => Num(p.Supplys, g.Key) < g.Count())) return Code(0);
                    used.ForEach(id => p.Supplys[id]--);
                    return new JsonObject { ["code"] = 1, ["supplys"] = Arr(used.Distinct().Select(id => (JsonNode)new JsonObject { ["supplyID"] = id, ["num"] = p.Supplys[id] })) };
                },

                // Battles
                ["battle_over"] = (p, a) => BattleOver(p, I(a, 0), I(a, 2) == 1, (float)D(a, 3), I(a, 5) == 1, new[] { I(a, 6), I(a, 7), I(a, 8) }),
                ["battle_pvpOver"] = (p, a) =>
                {
                    PlayerRecord o = Store.ById(S(a, 0));
                    bool win = I(a, 2) == 1;
                    int coin = (win ? Fixed.TopWinCoin : Fixed.TopLoseCoin) * I(a, 3);
                    p.Coin += coin;
                    if (o != null)
                    {
                        int pBefore = p.TopNum, oBefore = o.TopNum;
                        if (win && o.TopNum < p.TopNum) { p.TopNum = oBefore; o.TopNum = pBefore; p.BestTopNum = Math.Min(p.BestTopNum, p.TopNum); }
                        p.History.Insert(0, new Fight { AWin = win, AttackerID = p.PlayerID, Before = pBefore, After = p.TopNum, Other = o });
                        o.History.Insert(0, new Fight { AWin = win, AttackerID = p.PlayerID, Before = oBefore, After = o.TopNum, Other = p });
                    }
                    return new JsonObject { ["code"] = 1, ["coin"] = coin, ["cash"] = 0 };
                },
                ["fight_costCash"] = (p, a) => Bal(p, "code", Pay(p, 0, I(a, 0)) ? 1 : 0),

                // Chapters and auto-battle
                ["chapter_getInfo"] = (p, a) =>
                {
                    int c = I(a, 0);
                    return new JsonObject
                    {
                        ["code"] = 1, ["chapterID"] = c, ["allStar"] = AllStars(p), ["star"] = ChapterStars(p, c), ["rewardCount"] = Num(p.ChapterRewards, c),
                        ["stageList"] = Arr(ChapterStages(c).Select(id =>
                        {
                            int[] s = p.Stars.ContainsKey(id) ? p.Stars[id] : new int[3];
                            return (JsonNode)new JsonObject { ["stageID"] = id, ["target1"] = s[0], ["target2"] = s[1], ["target3"] = s[2] };
                        })),
                    };
                },
                // The steps of the chapter's TBL/Chapter Reward column, "stars,item#count;…", taken in order.
                ["chapter_getReward"] = (p, a) =>
                {
                    int c = I(a, 0), taken = Num(p.ChapterRewards, c);
                    string[] steps = m_tables.Row("Chapter", c)["Reward"].Split(';');
                    if (taken >= steps.Length) return Code(2);
                    string[] step = steps[taken].Split(',', '#');
                    if (ChapterStars(p, c) < int.Parse(step[0])) return Code(3);
                    p.ChapterRewards[c] = taken + 1;
                    return new JsonObject { ["code"] = 1, ["income"] = AddItem(p, step[1], int.Parse(step[2]), Give(p, 0)) };
                },
                ["star_getInfo"] = (p, a) => new JsonObject { ["star"] = AllStars(p), ["coin"] = AllStars(p) * Fixed.StarWarCoin },
                ["star_war"] = (p, a) =>
                {
                    if (p.Sp < 1) return SpInfo(p, Code(2));
                    p.Sp--;
                    JsonObject r = SpInfo(p, Code(1));
                    r["income"] = Give(p, AllStars(p) * Fixed.StarWarCoin);
                    return r;
                },

                // Crusade: step k's rival is the other registered players in turn; the last step is a chest.
                ["crusade_getInfo"] = (p, a) => new JsonObject
                {
                    ["need"] = Fixed.CrusadeReviveCash,
                    ["configs"] = Arr(Enumerable.Range(1, Fixed.CrusadeSteps).Select(k => (JsonNode)new JsonObject
                    {
                        ["id"] = k, ["coin"] = Fixed.CrusadeCoin * k, ["cash"] = Fixed.CrusadeCash, ["stageMin"] = 0, ["stageMax"] = 0,
                        ["isChest"] = k == Fixed.CrusadeSteps ? 1 : 0, ["incomeStr"] = "coin#" + Fixed.CrusadeCoin * k,
                    })),
                    ["info"] = new JsonObject
                    {
                        ["curCrusadeID"] = p.CrusadeID, ["isFighting"] = p.CrusadeFighting ? 1 : 0,
                        ["preEnemy"] = CrusadeEnemy(p, p.CrusadeID - 1), ["curEnemy"] = CrusadeEnemy(p, p.CrusadeID), ["nextEnemy"] = CrusadeEnemy(p, p.CrusadeID + 1),
                    },
                },
                // A fight left without crusade_win (lost) may be fought again: the ready screen has no revive.
                ["crusade_fight"] = (p, a) =>
                {
                    if (p.CrusadeID == Fixed.CrusadeSteps)
                    {
                        JsonObject income = Give(p, Fixed.CrusadeCoin * p.CrusadeID, Fixed.CrusadeCash);
                        p.CrusadeID = 1;
                        return new JsonObject { ["code"] = 2, ["income"] = income };
                    }
                    if (p.Sp < 1) return SpInfo(p, Code(4));
                    PlayerRecord o = Rival(p, p.CrusadeID);
                    var r = new JsonObject { ["code"] = 1, ["otherPlayerID"] = Guid.Empty.ToString() };
                    if (o != null)
                    {
                        p.Sp--;
                        p.CrusadeFighting = true;
                        r["otherPlayerID"] = o.PlayerID; r["otherTankID"] = o.CurTank; r["otherTankLevel"] = o.Tanks[o.CurTank];
                        r["otherAvatar"] = o.Avatar; r["otherName"] = o.NickName; r["equips"] = EquipObjs(o);
                    }
                    return SpInfo(p, r);
                },
                ["crusade_win"] = (p, a) =>
                {
                    bool won = p.CrusadeFighting;
                    int coin = won ? Fixed.CrusadeCoin * p.CrusadeID * I(a, 0) : 0, cash = won ? Fixed.CrusadeCash : 0;
                    if (won) { Give(p, coin, cash); p.CrusadeFighting = false; p.CrusadeID++; }
                    JsonObject r = Bal(p, "code", won ? 1 : 0);
                    r["coin"] = coin; r["cash"] = cash;
                    return r;
                },
                ["crusade_clear"] = (p, a) =>
                {
                    if (!p.CrusadeFighting) return Bal(p, "code", 0);
                    if (!Pay(p, 0, Fixed.CrusadeReviveCash)) return Bal(p, "code", 2);
                    p.CrusadeFighting = false;
                    return Bal(p, "code", 1);
                },

                // Top board (ranked PVP) against the other registered players
                ["top_random"] = (p, a) => new JsonObject
                {
                    ["fronts"] = Arr(Others(p).OrderBy(o => o.TopNum < p.TopNum ? 0 : 1).ThenBy(o => Math.Abs(o.TopNum - p.TopNum))
                        .Take(Fixed.TopRivals).Select(o => (JsonNode)TopEntry(o))),
                    ["count"] = p.TopCount, ["topNum"] = p.TopNum,
                },
                ["top_fight"] = (p, a) =>
                {
                    PlayerRecord o = Store.ById(S(a, 0));
                    if (p.TopCount <= 0 || o == null) return new JsonObject { ["code"] = 0, ["count"] = p.TopCount };
                    p.TopCount--;
                    return new JsonObject
                    {
                        ["code"] = 1, ["count"] = p.TopCount, ["equips"] = EquipObjs(o),
                    };
                },
                ["top_list"] = (p, a) => new JsonObject
                {
                    ["tops"] = Arr(Store.Players.OrderBy(o => o.TopNum).Take(Fixed.ListSize).Select(o => (JsonNode)new JsonObject
                    {
                        ["topNum"] = o.TopNum, ["avatar"] = o.Avatar, ["nickName"] = o.NickName, ["tankID"] = o.CurTank, ["tankLevel"] = o.Tanks[o.CurTank],
                    })),
                },
                ["top_getHistory"] = (p, a) => new JsonObject
                {
                    ["historys"] = Arr(p.History.Take(Fixed.ListSize).Select(f => (JsonNode)new JsonObject
                    {
                        ["isAWin"] = f.AWin ? 1 : 0, ["playerID"] = f.AttackerID, ["afterTopNum"] = f.After, ["beforeTopNum"] = f.Before,
                        ["tankID"] = f.Other.CurTank, ["avatar"] = f.Other.Avatar, ["tankLevel"] = f.Other.Tanks[f.Other.CurTank], ["nickName"] = f.Other.NickName,
                    })),
                },
                ["top_info"] = (p, a) => new JsonObject
                {
                    ["minTopNum"] = p.BestTopNum, ["rewardMin"] = Fixed.TopRewardMin, ["rewardMax"] = Fixed.TopRewardMax,
                    ["rewardCoin"] = Fixed.TopRewardCoin, ["rewardCash"] = Fixed.TopRewardCash,
                },
                ["endlessRank_getInfo"] = (p, a) =>
                {
                    List<PlayerRecord> ranked = Store.Players.OrderByDescending(o => o.EndlessMaxLevel).ToList();
                    return new JsonObject
                    {
                        ["code"] = 1, ["rank"] = ranked.IndexOf(p) + 1, ["endlessMaxLevel"] = p.EndlessMaxLevel,
                        ["list"] = Arr(ranked.Take(Fixed.ListSize).Select((o, i) => (JsonNode)new JsonObject
                        {
                            ["avatar"] = o.Avatar, ["tankID"] = o.CurTank, ["tankLevel"] = o.Tanks[o.CurTank], ["rank"] = i + 1,
                            ["endlessMaxLevel"] = o.EndlessMaxLevel, ["nickName"] = o.NickName,
                        })),
                    };
                },

                // Friends
                ["friend_list"] = (p, a) => new JsonObject
                {
                    ["friendList"] = Arr(Ids(p.Friends).Select(o => (JsonNode)FriendEntry(p, o))),
                    ["requestList"] = Arr(Ids(p.Requests).Select(o => (JsonNode)FriendEntry(p, o))),
                },
                ["friend_random"] = (p, a) => new JsonObject
                {
                    ["randomList"] = Arr(Others(p).Where(o => !p.Friends.Contains(o.PlayerID) && !o.Requests.Contains(p.PlayerID))
                        .Take(Fixed.FriendRandom).Select(o => (JsonNode)FriendEntry(p, o))),
                },
                ["friend_sendRequest"] = (p, a) =>
                {
                    PlayerRecord o = Store.ById(S(a, 0));
                    if (o == null || o == p || p.Friends.Contains(o.PlayerID)) return Code(0);
                    o.Requests.Add(p.PlayerID);
                    return Code(1);
                },
                ["friend_accept"] = (p, a) =>
                {
                    PlayerRecord o = Store.ById(S(a, 0));
                    if (o == null || !p.Requests.Remove(o.PlayerID)) return Code(0);
                    p.Friends.Add(o.PlayerID); o.Friends.Add(p.PlayerID);
                    o.Requests.Remove(p.PlayerID);
                    return Code(1);
                },
                ["friend_delete"] = (p, a) =>
                {
                    PlayerRecord o = Store.ById(S(a, 0));
                    if (o == null || !p.Friends.Remove(o.PlayerID)) return Code(0);
                    o.Friends.Remove(p.PlayerID);
                    return Code(1);
                },
                // One stamina a day to each friend, as a mail; the sender earns friend points.
                ["friend_sendSP"] = (p, a) =>
                {
                    PlayerRecord o = Store.ById(S(a, 0));
                    bool ok = o != null && p.Friends.Contains(o.PlayerID) && p.SpSent.Add(o.PlayerID);
                    if (ok)
                    {
                        p.FriendPoint += Fixed.FriendPointPerSp;
                        o.Mails.Add(new Mail { Tid = Store.NewId(), Tab = "2", Icon = p.Avatar, Title = "Stamina", Content = p.NickName + " sent you stamina.", Created = DateTime.UtcNow, Sp = 1 });
                    }
                    return new JsonObject { ["code"] = ok ? 1 : 0, ["friendPoint"] = p.FriendPoint };
                },

                // Mail
                ["mail_list"] = (p, a) =>
                {
                    var lists = new JsonObject();
                    foreach (string tab in new[] { "1", "2", "3" })
                        lists[tab] = Arr(p.Mails.Where(m => m.Tab == tab).Reverse().Select(m => (JsonNode)new JsonObject
                        {
                            ["tid"] = m.Tid, ["icon"] = m.Icon, ["title"] = m.Title, ["content"] = m.Content, ["state"] = m.Received ? 1 : 0,
                            ["createTime"] = Store.Ms(DateTime.UtcNow - m.Created),
                        }));
                    return new JsonObject { ["mailList"] = lists };
                },
                ["mail_receive"] = (p, a) =>
                {
                    Mail m = p.Mails.FirstOrDefault(x => x.Tid == S(a, 0));
                    int code = m == null || m.Received ? 0 : p.RecSpCount <= 0 ? 2 : 1;
                    var r = new JsonObject { ["code"] = code };
                    if (code == 1)
                    {
                        m.Received = true;
                        p.RecSpCount--;
                        r["income"] = Give(p, m.Coin, m.Cash, m.Sp);
                    }
                    r["friendPoint"] = p.FriendPoint;
                    return r;
                },

                // Notice board and shop
                ["notice_get"] = (p, a) => new JsonObject
                {
                    ["list"] = Arr(Fixed.Notices.Select(n => (JsonNode)new JsonObject
                    {
                        ["title"] = n.Title, ["secondTitle"] = n.SecondTitle, ["text"] = n.Text, ["type"] = n.Type, ["tag"] = n.Tag,
                    })),
                },
                ["shop_getInfo"] = (p, a) => new JsonObject
                {
                    ["shopItems"] = Arr(Fixed.Shop.Select(i => (JsonNode)new JsonObject
                    {
                        ["itemID"] = i.ItemID, ["pageNum"] = i.Page, ["priceType"] = i.PriceType, ["price"] = i.Price, ["name"] = i.Name, ["icon"] = "",
                        ["cd"] = i.Page == 1 ? Store.Ms(FreeDraw(p, i) - DateTime.UtcNow) : 0,
                    })),
                },
                // A lucky draw is free when its countdown is over; real-money items are never sold here.
                ["shop_buy"] = (p, a) =>
                {
                    ShopItem i = Fixed.Shop.FirstOrDefault(x => x.ItemID == I(a, 0));
                    if (i == null || i.PriceType == 3) return Bal(p, "code", 0);
                    if (i.Page == 1 && FreeDraw(p, i) <= DateTime.UtcNow) p.FreeDrawAt[i.ItemID] = DateTime.UtcNow.AddMilliseconds(Fixed.ShopFreeCdMs);
                    else if (!Pay(p, i.PriceType == 1 ? i.Price : 0, i.PriceType == 2 ? i.Price : 0)) return Bal(p, "code", 2);
                    JsonObject income = Give(p, i.Coin);
                    if (i.EquipID > 0) income["equips"] = new JsonArray(EquipJson(Store.AddEquip(p, i.EquipID, false)));
                    JsonObject r = Bal(p, "code", 1);
                    r["income"] = income;
                    return r;
                },

                // Online gift
                ["dailyOL_getInfo"] = (p, a) => new JsonObject { ["leftTime"] = Store.OLLeft(p) },
                ["dailyOL_getReward"] = (p, a) =>
                {
                    bool claim = I(a, 0) == 1, ready = Store.OLLeft(p) == 0;
                    JsonObject r = Code(0);
                    if (claim && ready)
                    {
                        // A chest offer shows its contents and credits nothing until dailyOL_buyReward.
                        p.OLChest = ++p.OLClaims % Fixed.OLChestEvery == 0;
                        JsonObject income = p.OLChest ? new JsonObject { ["coin"] = Fixed.OLChestCoin } : Give(p, Fixed.OLGiftCoin);
                        r = Bal(p, "code", 1);
                        r["income"] = income; r["price"] = p.OLChest ? Fixed.OLChestCash : 0; r["itemID"] = p.OLChest ? Fixed.OLChestItem : 0;
                    }
                    if (!claim || ready) p.OLNext = DateTime.UtcNow.AddMilliseconds(Fixed.OLTimeMs);
                    r["dailyOLRewardTime"] = Store.OLLeft(p);
                    return r;
                },
                ["dailyOL_buyReward"] = (p, a) =>
                {
                    if (!p.OLChest || I(a, 0) != Fixed.OLChestItem) return Bal(p, "code", 0);
                    if (!Pay(p, 0, Fixed.OLChestCash)) return Bal(p, "code", 2);
                    p.OLChest = false;
                    JsonObject income = Give(p, Fixed.OLChestCoin);
                    JsonObject r = Bal(p, "code", 1);
                    r["income"] = income;
                    return r;
                },

                // Payment: a recharge is recorded and always answered unpaid; the rewards need a player a test marked paid.
                // [2] is the daily gift bought with diamonds.
                ["pay_add"] = (p, a) => { p.PayRequests.Add(I(a, 0)); return Code(0); },
                ["pay_getInfo"] = (p, a) =>
                {
                    var r = new JsonObject
                    {
                        ["isPayToday"] = p.Paid ? 1 : 0, ["dailyBuyCount"] = p.BuyGiftTaken ? 0 : 1, ["dailyPayBuyPrice"] = Fixed.BuyGiftPrice,
                        ["dailyPayBuy"] = Reward(Fixed.BuyGiftCoin, 0),
                        ["totalReward"] = p.TotalRewardTaken ? new JsonObject() : Reward(0, Fixed.TotalRewardCash),
                        ["totalPay"] = p.TotalRewardTaken ? 0 : Fixed.TotalPayNeed,
                    };
                    if (p.Paid)
                        r["playerPay"] = new JsonObject
                        {
                            ["dailyPayGiftCount"] = p.PayGiftTaken ? 0 : 1, ["firstReward"] = p.FirstRewardTaken ? 0 : 1, ["totalReward"] = p.TotalRewardTaken ? 0 : 1,
                        };
                    return r;
                },
                ["pay_getReward"] = (p, a) =>
                {
                    int kind = I(a, 0), coin = 0, cash = 0, code;
                    switch (kind)
                    {
                        case 1: code = !p.Paid ? 0 : p.PayGiftTaken ? 3 : 1; coin = Fixed.PayGiftCoin; if (code == 1) p.PayGiftTaken = true; break;
                        case 2: code = p.BuyGiftTaken || !Pay(p, 0, Fixed.BuyGiftPrice) ? 0 : 1; coin = Fixed.BuyGiftCoin; if (code == 1) p.BuyGiftTaken = true; break;
                        case 3: code = !p.Paid ? 0 : p.FirstRewardTaken ? 2 : 1; cash = Fixed.FirstRewardCash; if (code == 1) p.FirstRewardTaken = true; break;
                        case 4: code = !p.Paid ? 3 : p.TotalRewardTaken ? 2 : 1; cash = Fixed.TotalRewardCash; if (code == 1) p.TotalRewardTaken = true; break;
                        default: code = 0; break;
                    }
                    JsonObject income = code == 1 ? Give(p, coin, cash) : new JsonObject();
                    JsonObject r = Bal(p, "code", code);
                    r["income"] = income;
                    r["isTotalReward"] = p.TotalRewardTaken ? 1 : 0;
                    r["totalReward"] = new JsonObject();
                    r["totalPay"] = p.TotalRewardTaken ? 0 : Fixed.TotalPayNeed;
                    return r;
                },
            };
        }

        // ---- helpers -------------------------------------------------------------------------

        JsonObject Bal(PlayerRecord p, string key, int code) { return new JsonObject { [key] = code, ["nowCoin"] = p.Coin, ["nowCash"] = p.Cash }; }

        JsonObject SpInfo(PlayerRecord p, JsonObject r)
        {
            r["sp"] = p.Sp;
            r["lastSpRecover"] = Store.LastSpRecover(p);
            return r;
        }

        /// <summary>Takes coin and cash if the player has both amounts.</summary>
        static bool Pay(PlayerRecord p, int coin, int cash)
        {
            if (p.Coin < coin || p.Cash < cash) return false;
            p.Coin -= coin; p.Cash -= cash;
            return true;
        }

        /// <summary>Credits the player and returns the income shape the client reads.</summary>
        static JsonObject Give(PlayerRecord p, int coin, int cash = 0, int sp = 0)
        {
            p.Coin += coin; p.Cash += cash; p.Sp += sp;
            return new JsonObject { ["coin"] = coin, ["cash"] = cash, ["sp"] = sp };
        }

        /// <summary>Credits n of a table's reward item ("coin", "cash", "sp", an equip id or a bag prop id) and lists it in the income.</summary>
        static JsonObject AddItem(PlayerRecord p, string item, int n, JsonObject income)
        {
            int id;
            if (!int.TryParse(item, out id))
            {
                Give(p, item == "coin" ? n : 0, item == "cash" ? n : 0, item == "sp" ? n : 0);
                income[item] = (int)income[item] + n;
            }
            else if (id > 10000 && id / 100000 == 0)     // the ids the client reads as equipment
                income["equips"] = Arr(Enumerable.Range(0, n).Select(k => EquipJson(Store.AddEquip(p, id, false))));
            else
            {
                p.Props[id] = p.Prop(id) + n;
                income["props"] = new JsonArray(new JsonObject { ["propID"] = id, ["num"] = n });
            }
            return income;
        }

        static JsonObject Reward(int coin, int cash) { return new JsonObject { ["obj"] = new JsonArray(), ["coin"] = coin, ["cash"] = cash }; }

        static int Num(Dictionary<int, int> d, int key) { int n; return d.TryGetValue(key, out n) ? n : 0; }

        static JsonArray Pairs(Dictionary<int, int> d, string idKey)
        {
            return Arr(d.Where(kv => kv.Value > 0).Select(kv => (JsonNode)new JsonObject { [idKey] = kv.Key, ["num"] = kv.Value }));
        }

        /// <summary>"0110…": one flag per battle-item id.</summary>
        static string Flags(HashSet<int> items)
        {
            int n = items.Count == 0 ? 0 : Math.Max(0, items.Max()) + 1;
            return new string(Enumerable.Range(0, n).Select(i => items.Contains(i) ? '1' : '0').ToArray());
        }

        static JsonNode EquipJson(Equip e)
        {
            return new JsonObject { ["tid"] = e.Tid, ["equipID"] = e.EquipID, ["level"] = e.Level, ["exp"] = e.Exp, ["isActive"] = e.Active ? 1 : 0 };
        }

        static DateTime FreeDraw(PlayerRecord p, ShopItem i) { DateTime t; return p.FreeDrawAt.TryGetValue(i.ItemID, out t) ? t : DateTime.MinValue; }

        static Equip GetEquip(PlayerRecord p, string tid) { Equip e; return p.Equips.TryGetValue(tid, out e) ? e : null; }

        JsonObject BuyTank(PlayerRecord p, int id, bool byCash, int cash = Fixed.TankBuyCash)
        {
            int code = p.Tanks.ContainsKey(id) ? 3
                : byCash ? (Pay(p, 0, cash) ? 1 : 2)
                : (UseParts(p, id, Fixed.TankBuyParts) ? 1 : 0);
            if (code == 1) p.Tanks[id] = 1;
            return TankReply(p, id, code);
        }

        JsonObject LvUpTank(PlayerRecord p, int id, bool byCash)
        {
            int code = !p.Tanks.ContainsKey(id) ? 3 : p.Tanks[id] >= Fixed.TankMaxLevel ? 2
                : byCash ? (Pay(p, 0, Fixed.TankLvUpCash) ? 1 : 4)
                : (UseParts(p, id, Fixed.TankLvUpParts) ? 1 : 0);
            if (code == 1) p.Tanks[id]++;
            return TankReply(p, id, code);
        }

        static bool UseParts(PlayerRecord p, int tank, int n)
        {
            if (p.Prop(Fixed.PartsPropBase + tank) < n) return false;
            p.Props[Fixed.PartsPropBase + tank] -= n;
            return true;
        }

        JsonObject TankReply(PlayerRecord p, int tank, int code)
        {
            JsonObject r = Bal(p, "isSuccess", code);
            r["propID"] = Fixed.PartsPropBase + tank;
            r["propNum"] = p.Prop(Fixed.PartsPropBase + tank);
            return r;
        }

        JsonObject BattleOver(PlayerRecord p, int level, bool win, float coinRate, bool endless, int[] stars)
        {
            int coin = 0, cash = 0;
            if (endless)
            {
                p.EndlessMaxLevel = Math.Max(p.EndlessMaxLevel, level);
                if (win) coin = level * Fixed.EndlessLevelCoin;
            }
            else if (win)
            {
                // The stage's TBL/Stage Quest1Money and Quest1Gold; a stage passed before pays a tenth of the coins.
                bool first = level >= p.Stage;
                Dictionary<string, string> stage = m_tables.Row("Stage", level);
                coin = Tables.Int(stage, "Quest1Money") / (first ? 1 : 10);
                cash = first ? Tables.Int(stage, "Quest1Gold") : 0;
                if (first) p.Stage = level + 1;
                int[] s = p.Stars.ContainsKey(level) ? p.Stars[level] : (p.Stars[level] = new int[3]);
                for (int j = 0; j < 3; j++) s[j] = Math.Max(s[j], stars[j] == 1 ? 1 : 0);
            }
            JsonObject income = Give(p, (int)(coin * coinRate), cash);
            income["obj"] = new JsonArray();
            if (endless && win)
            {
                // The reward box: one piece of a TBL/bagprop row, by the level reached.
                List<Dictionary<string, string>> props = m_tables.Rows("bagprop");
                int id = Tables.Int(props[level % props.Count], "id");
                AddItem(p, id.ToString(), 1, income);
                income["obj"] = new JsonArray(new JsonArray(id, 1));
            }
            return new JsonObject
            {
                ["coin"] = coin, ["cash"] = cash, ["lastSpRecover"] = Store.LastSpRecover(p), ["income"] = income,
                ["roleInfo"] = new JsonObject { ["stage"] = p.Stage, ["endlessMaxLevel"] = p.EndlessMaxLevel, ["coin"] = p.Coin, ["cash"] = p.Cash, ["sp"] = p.Sp },
            };
        }

        IEnumerable<int> ChapterStages(int chapter)
        {
            return m_tables.Rows("Stage").Where(r => Tables.Int(r, "Chapter") == chapter).OrderBy(r => Tables.Int(r, "Stage")).Select(r => Tables.Int(r, "id"));
        }

        int ChapterStars(PlayerRecord p, int chapter) { return ChapterStages(chapter).Where(p.Stars.ContainsKey).Sum(id => p.Stars[id].Sum()); }

        static int AllStars(PlayerRecord p) { return p.Stars.Values.Sum(s => s.Sum()); }

        IEnumerable<PlayerRecord> Others(PlayerRecord p) { return Store.Players.Where(o => o != p); }

        IEnumerable<PlayerRecord> Ids(IEnumerable<string> ids) { return ids.Select(Store.ById).Where(o => o != null); }

        PlayerRecord Rival(PlayerRecord p, int step)
        {
            List<PlayerRecord> others = Others(p).ToList();
            return others.Count == 0 ? null : others[(step - 1) % others.Count];
        }

        JsonObject CrusadeEnemy(PlayerRecord p, int step)
        {
            if (step < 1 || step > Fixed.CrusadeSteps) return new JsonObject();
            if (step == Fixed.CrusadeSteps) return new JsonObject { ["crusadeID"] = step, ["tankID"] = Fixed.StartTank, ["avatar"] = "", ["name"] = "" };
            PlayerRecord o = Rival(p, step);
            if (o == null) return new JsonObject();
            return new JsonObject { ["crusadeID"] = step, ["tankID"] = o.CurTank, ["avatar"] = o.Avatar, ["name"] = o.NickName };
        }

        /// <summary>The active equips as the battle reads them: [{equipID, level}].</summary>
        static JsonArray EquipObjs(PlayerRecord o)
        {
            return Arr(o.ActiveEquips().Select(e => (JsonNode)new JsonObject { ["equipID"] = e.EquipID, ["level"] = e.Level }));
        }

        static JsonObject TopEntry(PlayerRecord o)
        {
            return new JsonObject
            {
                ["playerID"] = o.PlayerID, ["tankID"] = o.CurTank, ["tankLevel"] = o.Tanks[o.CurTank], ["avatar"] = o.Avatar, ["nickName"] = o.NickName,
                ["topNum"] = o.TopNum, ["wingmanTankID"] = o.CurTank, ["wingmanTankLevel"] = 1,
                ["equips"] = Arr(o.ActiveEquips().Select(e => (JsonNode)new JsonArray(e.EquipID, e.Level))),
            };
        }

        static JsonObject FriendEntry(PlayerRecord me, PlayerRecord o)
        {
            return new JsonObject
            {
                ["friendID"] = o.PlayerID, ["avatar"] = o.Avatar, ["name"] = o.NickName, ["tankID"] = o.CurTank, ["topNum"] = o.TopNum,
                ["endlessScore"] = o.EndlessMaxLevel, ["canSendSP"] = me.Friends.Contains(o.PlayerID) && !me.SpSent.Contains(o.PlayerID) ? 1 : 0,
            };
        }
    }
}
