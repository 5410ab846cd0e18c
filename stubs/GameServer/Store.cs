// Stand-in for the game server: the in-memory player records and the fixed numbers the replies need beside the tables.
using System;
using System.Collections.Generic;
using System.Linq;

namespace GameServer
{
    /// <summary>The fixed numbers of the stand-in; supply prices, stage and chapter rewards and equipment exp come from the tables.</summary>
    public static class Fixed
    {
        public const int StartCoin = 1000, StartCash = 200, StartSp = 5, StartStage = 1, StartTank = 1, StartGuideStep = 1;
        // One starting equip per slot, ids as in TBL/Equip: the slot type is id / 100 % 10 (1 Gun, 2 Armor, 3 Reload,
        // 4 Engine) and the next tier (compose with no material) is id + 1.
        public static readonly int[] StartEquips = { 10101, 10201, 10301, 10401 };
        // The engine (bag slot 3) starts at its top level (TBL/Equip maxLevel), so the tutorial can compose it (steps 10-12).
        public const int StartEngineLevel = 5;
        public const int TutorialDone = 16;
        public const int MaxSp = 5, RecoverTimeSp = 600, OLTimeMs = 600000;          // seconds / ms
        public const int SpBuyCash = 10, SpBuyAmount = 5;
        // A tank's parts are bag prop PartsPropBase + tank id (TBL/Tank DebrisType). Prices are those of tank 1.
        public const int PartsPropBase = 100, TankBuyParts = 10, TankBuyCash = 100, TankLvUpParts = 10, TankLvUpCash = 100, TankMaxLevel = 3;
        public static readonly Dictionary<int, int> TankOfferCash = new Dictionary<int, int> { [1] = 80, [4] = 150 };  // TBL/PlayerTank costCash
        public const int EquipLvUpCoin = 100, EquipLvUpCoinAdt = 50, EquipMaxLevel = 10, EquipSellCoin = 50;   // a level costs Coin + Adt * (level - 1)
        public const int BattleItemCoin = 100, BattleItemCash = 10;
        public const int EndlessLevelCoin = 20;
        public const int StarWarCoin = 10;
        public const int CrusadeSteps = 5, CrusadeCoin = 100, CrusadeCash = 10, CrusadeReviveCash = 20;
        public const int TopFights = 5, TopWinCoin = 100, TopLoseCoin = 20, TopRivals = 3;
        public const int TopRewardMin = 1, TopRewardMax = 10, TopRewardCoin = 500, TopRewardCash = 50;
        public const int RecSpPerDay = 5, FriendPointPerSp = 10, FriendRandom = 5, WelcomeCoin = 100, ListSize = 50;
        // Every second online gift is a chest offer (item OLChestItem) bought with diamonds instead of a free gift.
        public const int OLGiftCoin = 100, OLChestCash = 20, OLChestCoin = 500, OLChestItem = 1, OLChestEvery = 2;
        public const int ShopFreeCdMs = 86400000;   // a lucky draw is free once a day
        // Shop pages: 1 lucky draws, 2 coins, 3 diamonds. Price types: 1 coin, 2 diamonds, 3 real money (pay_add, unpaid).
        // The two draws hand out fixed equips: an Engine, then a Gun (the tutorial composes and swaps these).
        public static readonly ShopItem[] Shop =
        {
            new ShopItem { ItemID = 1, Page = 1, PriceType = 1, Price = 100, EquipID = 10401, Name = "Lucky draw" },
            new ShopItem { ItemID = 2, Page = 1, PriceType = 2, Price = 20, EquipID = 10101, Name = "Lucky draw" },
            new ShopItem { ItemID = 11, Page = 2, PriceType = 2, Price = 10, Coin = 1000, Name = "1000 coins" },
            new ShopItem { ItemID = 21, Page = 3, PriceType = 3, Price = 6, Name = "60 diamonds" },
        };
        public static readonly (string Title, string SecondTitle, string Text, int Type, int Tag)[] Notices =
        {
            ("Notice", "Welcome", "Welcome to the battlefield!\\nGood luck, commander.", 1, 1),
            ("Event", "Double coins", "This weekend every stage pays double coins.", 2, 0),
        };
        public const int PayGiftCoin = 500, BuyGiftPrice = 50, BuyGiftCoin = 1000, FirstRewardCash = 100, TotalRewardCash = 200, TotalPayNeed = 100;
    }

    public class ShopItem { public int ItemID, Page, PriceType, Price, Coin, EquipID; public string Name; }

    public class Equip { public string Tid; public int EquipID, Level = 1, Exp; public bool Active; }

    public class Mail { public string Tid, Tab, Icon = "", Title, Content; public DateTime Created; public int Coin, Cash, Sp; public bool Received; }

    /// <summary>One top-board fight as its viewer saw it; Other is the opponent.</summary>
    public class Fight { public bool AWin; public string AttackerID; public int Before, After; public PlayerRecord Other; }

    public class PlayerRecord
    {
        public string Account, Password, PlayerID, SessionID, NickName = "", Avatar = "";
        public int Coin = Fixed.StartCoin, Cash = Fixed.StartCash, Sp = Fixed.StartSp, Stage = Fixed.StartStage, GuideStep = Fixed.StartGuideStep;
        public int EndlessMaxLevel, FriendPoint, RecSpCount, CurTank = Fixed.StartTank, TopNum, BestTopNum, TopCount, CrusadeID = 1;
        public int OLClaims;
        public bool CrusadeFighting, Paid, FirstRewardTaken, TotalRewardTaken, PayGiftTaken, BuyGiftTaken, OLChest;
        public List<int> PayRequests = new List<int>();   // pay_add amounts, all answered unpaid
        public List<int> GuideSteps = new List<int>();    // each role_guideStep sent (the tutorial's save points), in order
        public DateTime SpTime, OLNext, Day;
        public Dictionary<int, int> Tanks = new Dictionary<int, int> { { Fixed.StartTank, 1 } };
        public Dictionary<int, int> Props = new Dictionary<int, int>(), Supplys = new Dictionary<int, int>();
        public Dictionary<string, Equip> Equips = new Dictionary<string, Equip>();
        public Dictionary<int, int[]> Stars = new Dictionary<int, int[]>();        // stage id -> target1..3 (0/1)
        public Dictionary<int, int> ChapterRewards = new Dictionary<int, int>();   // chapter id -> rewards taken
        public Dictionary<int, DateTime> FreeDrawAt = new Dictionary<int, DateTime>();  // lucky item id -> next free draw
        public HashSet<string> Friends = new HashSet<string>(), Requests = new HashSet<string>(), SpSent = new HashSet<string>();
        public HashSet<int> NormalItems = new HashSet<int>(), EndlessItems = new HashSet<int>();
        public List<Mail> Mails = new List<Mail>();
        public List<Fight> History = new List<Fight>();

        public int Prop(int id) { int n; return Props.TryGetValue(id, out n) ? n : 0; }
        public IEnumerable<Equip> ActiveEquips() { return Equips.Values.Where(e => e.Active); }
    }

    /// <summary>The records. Tests set up theirs with Register, FinishTutorial and MarkPaid.</summary>
    public class Store
    {
        public readonly List<PlayerRecord> Players = new List<PlayerRecord>();

        /// <summary>A new account with the starting record; null if the account name is taken.</summary>
        public PlayerRecord Register(string account, string password, string nickName = "", string avatar = "")
        {
            lock (this)
            {
                if (Find(account) != null) return null;
                DateTime now = DateTime.UtcNow;
                var p = new PlayerRecord { Account = account, Password = password, PlayerID = Guid.NewGuid().ToString(), NickName = nickName, Avatar = avatar,
                    SpTime = now, OLNext = now.AddMilliseconds(Fixed.OLTimeMs), Day = now.Date, RecSpCount = Fixed.RecSpPerDay, TopCount = Fixed.TopFights };
                foreach (int id in Fixed.StartEquips) AddEquip(p, id, true).Level = id == Fixed.StartEquips[3] ? Fixed.StartEngineLevel : 1;
                p.Mails.Add(new Mail { Tid = NewId(), Tab = "1", Title = "Welcome", Content = "Welcome, commander! Here are some coins to start with.", Created = now, Coin = Fixed.WelcomeCoin });
                Players.Add(p);
                p.TopNum = p.BestTopNum = Players.Count;
                return p;
            }
        }

        public PlayerRecord Find(string account) { lock (this) return Players.FirstOrDefault(p => p.Account == account); }
        public PlayerRecord ById(string id) { lock (this) return Players.FirstOrDefault(p => p.PlayerID == id); }
        public void FinishTutorial(string account) { lock (this) Find(account).GuideStep = Fixed.TutorialDone; }
        /// <summary>Only a test may call this; every payment answers unpaid otherwise.</summary>
        public void MarkPaid(string account) { lock (this) Find(account).Paid = true; }

        internal static string NewId() { return Guid.NewGuid().ToString("N"); }

        internal static Equip AddEquip(PlayerRecord p, int equipID, bool active)
        {
            var e = new Equip { Tid = NewId(), EquipID = equipID, Active = active };
            p.Equips[e.Tid] = e;
            return e;
        }

        internal string Login(PlayerRecord p) { return p.SessionID = Guid.NewGuid().ToString(); }

        /// <summary>Daily counters roll over; SP regenerates one point per RecoverTimeSp seconds up to MaxSp.</summary>
        internal void Touch(PlayerRecord p)
        {
            DateTime now = DateTime.UtcNow;
            if (p.Day != now.Date)
            {
                p.Day = now.Date;
                p.RecSpCount = Fixed.RecSpPerDay;
                p.TopCount = Fixed.TopFights;
                p.SpSent.Clear();
                p.PayGiftTaken = p.BuyGiftTaken = false;
            }
            if (p.Sp >= Fixed.MaxSp) { p.SpTime = now; return; }
            long n = (long)((now - p.SpTime).TotalSeconds / Fixed.RecoverTimeSp);
            if (n <= 0) return;
            p.Sp = (int)Math.Min(Fixed.MaxSp, p.Sp + n);
            p.SpTime = p.Sp >= Fixed.MaxSp ? now : p.SpTime.AddSeconds(n * Fixed.RecoverTimeSp);
        }

        /// <summary>Milliseconds since the last SP point (0 when full).</summary>
        internal int LastSpRecover(PlayerRecord p)
        {
            return p.Sp >= Fixed.MaxSp ? 0 : Ms(DateTime.UtcNow - p.SpTime);
        }

        internal int OLLeft(PlayerRecord p)
        {
            return Ms(p.OLNext - DateTime.UtcNow);
        }

        /// <summary>A time span as the int milliseconds the client reads, never below 0.</summary>
        internal static int Ms(TimeSpan t)
        {
            return (int)Math.Max(0, Math.Min(int.MaxValue, t.TotalMilliseconds));
        }
    }
}
