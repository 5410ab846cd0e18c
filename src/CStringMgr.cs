/*
 * Holds the game's text tables in one shared instance: two lookup tables of display strings and
 * one list of banned substrings. Each Load method walks every row of a CTBLLoader, reads the "id"
 * and "content" columns, and fills its own collection. The matching Get methods read from that
 * collection. Loading must come before lookups, because an id that has not been loaded yields an
 * empty string rather than an error. Lookups also turn the literal backslash-r backslash-n text
 * stored in the table into real line breaks.
 */
using System;
using System.Text;
using System.Collections.Generic;

public class CStringMgr
{
    /// <summary>
    /// The values are the row ids of the table given to LoadString, which casts each id straight to
    /// this enum. Ids are grouped as general texts from 1, interface messages from 100 and
    /// start-help pages from 500. An id with no member here is still stored, since C# allows any
    /// int to be cast to the enum, but it can only be read back through an explicit cast.
    /// </summary>
    public enum CONTENT : int
    {
        NONE = 0,
        Common_ExitGame = 1,
        Common_Sp = 2,
        Common_Money = 3,
        Common_Diamond = 4,
        Common_ServerDataErr = 5,
        Common_ServerDisconnect = 6,
        Common_BattleResErr = 7,
        Common_CombatPoint = 8,
        Common_NoDiamond = 9,
        Common_BattleStart = 10,
        Common_Recure = 11,
        Common_Endless = 12,
        Common_Conquest = 13,
        Common_Alive = 14,
        Common_DestroyEnemy = 15,
        Common_UnknownErr = 16,
        Common_CostMoneyLvUp = 17,
        Common_RepeatItem = 18,
        Common_Level = 19,
        Common_BattleUnable = 20,
        Common_UnknownObj = 21,
        Common_Level2 = 22,
        Common_MoneyUnit = 23,
        Common_NoSp = 24,
        Common_Effect = 25,
        Common_None = 26,
        Common_FloorUp = 27,
        Common_NoMoney = 28,
        Common_DayBefore = 29,
        Common_HourBefore = 30,
        Common_MinuteBefore = 31,
        Common_Get = 32,
        Common_ConnectTimeOut = 33,
        Common_Target = 34,
        Common_Treasure = 35,
        Common_FreeLucky = 36,
        Common_FreeBuy = 37,
        Common_NoFriendPoint = 38,
        Common_BuyFailed = 39,
        Common_NotEnough = 40,
        Common_FloorUpOver = 41,
        Common_FloorUpSuc = 42,
        Common_FloorUpFailed = 43,
        Common_Cancel = 44,
        Common_OK = 45,
        Common_Floor = 46,
        Common_MailReceive = 47,
        Common_ReceiveComplete = 48,
        Common_BuySuc = 49,
        UI_PVPNoNum = 100,
        UI_RegsiterNameErr = 101,
        UI_RegsiterNameErr2 = 102,
        UI_ChooseIcon = 103,
        UI_RegsiterErr = 104,
        UI_BuyLife = 105,
        UI_CurPVPRank = 106,
        UI_Stage = 107,
        UI_MaxLev = 108,
        UI_SetIconErr = 109,
        UI_LoginFailed = 110,
        UI_RegisterFailed = 111,
        UI_RegisterFailed2 = 112,
        UI_RegisterFailed3 = 113,
        UI_UserPwdErr = 114,
        UI_NoEquip = 115,
        UI_EquipNotMaxLv = 116,
        UI_ItemChoosed = 117,
        UI_EquipSellFailed = 118,
        UI_EquipChgFailed = 119,
        UI_EquipMaxLv = 120,
        UI_DeleteFriend = 121,
        UI_GivingSuc = 122,
        UI_ChallengeNoNum = 123,
        UI_NoReceiveNum = 124,
        UI_SomeoneNoReady = 125,
        UI_PlayerNotEnough = 126,
        UI_PlayerHost = 127,
        UI_PlayerReady = 128,
        UI_PlayerIsReady = 129,
        UI_Chapter = 130,
        UI_ChapterStage = 131,
        UI_CurChallengeNum = 132,
        UI_FriendPoint = 133,
        UI_FreeTime = 134,
        UI_IsInBattle = 135,
        UI_ReadyInBattle = 136,
        UI_PartsNoEnough = 137,
        UI_RemoteOLConnecting = 138,
        UI_RemoteOLCreateRoomPwdErr = 139,
        UI_RemoteOLCreateRoomFail = 140,
        UI_BattleRepairTank = 141,
        UI_BattleRepairHome = 142,
        UI_BattleRepairNum = 143,
        UI_BattleRepairByDiamond = 144,
        UI_GetByPVE = 145,
        UI_ViewHighQuality = 146,
        UI_ViewLowQuality = 147,
        UI_InputUserPwdRegister = 148,
        UI_NoSpBuySp = 149,
        UI_PassStageUnlock = 150,
        UI_EquipSellOKOrCancel = 151,
        UI_NoMoneyToShop = 152,
        UI_BuySpByDiamond = 153,
        UI_NoDiamondToShop = 154,
        UI_StarNotEnough = 155,
        UI_RandomBattleGet = 156,
        UI_NoFriendPointToGet = 157,
        UI_NotPassPreStage = 158,
        UI_UnlockSuccess = 159,
        UI_BanString = 160,
        UI_SimRockerFixed = 161,
        UI_SimRockerFixedPoint = 162,
        UI_SimRockerFollow = 163,
        UI_CurReceiveSP = 164,
        UI_HighestFloor = 165,
        UI_RankFloor = 166,
        UI_BuyTankDiamondErr = 167,
        UI_TankLvupDiamondErr = 168,
        UI_BuyGiftTip = 169,
        UI_TodayNoPay = 170,
        UI_NoPay = 171,
        UI_NoPayEnough = 172,
        UI_NoReceiveTodayPay = 173,
        UI_TotalPayComment = 174,
        UI_TotalNeedPay = 175,
        UI_DiamondsUnlockTank = 176,

        CStartHelpUI_1 = 500,
        CStartHelpUI_2 = 501,
        CStartHelpUI_3 = 502,
        CStartHelpUI_4 = 503,
        CStartHelpUI_5 = 504,
        CStartHelpUI_6 = 505,
        CStartHelpUI_7 = 506,
        CStartHelpUI_8 = 507,
        CStartHelpUI_9 = 508,
        CStartHelpUI_10 = 509,
        CStartHelpUI_11 = 510,
        CStartHelpUI_12 = 511,
        CStartHelpUI_13 = 512,
        CStartHelpUI_14 = 513,
        CStartHelpUI_15 = 514,
        CStartHelpUI_16 = 515,
        CStartHelpUI_17 = 516,
        CStartHelpUI_18 = 517,
        CStartHelpUI_19 = 518,
        CStartHelpUI_20 = 519,
        CStartHelpUI_21 = 520,
        CStartHelpUI_22 = 521,
        CStartHelpUI_23 = 522,
        CStartHelpUI_24 = 523,
        CStartHelpUI_25 = 524,
        CStartHelpUI_26 = 525,
        CStartHelpUI_27 = 526,
        CStartHelpUI_28 = 527,
        CStartHelpUI_29 = 528,
        CStartHelpUI_30 = 529,
        CStartHelpUI_31 = 530,
        CStartHelpUI_32 = 531,
        CStartHelpUI_33 = 532,
        CStartHelpUI_34 = 533,
        CStartHelpUI_35 = 534,
        CStartHelpUI_36 = 535,
        CStartHelpUI_37 = 536,
        CStartHelpUI_38 = 537,
        CStartHelpUI_39 = 538,
        CStartHelpUI_40 = 539,
        CStartHelpUI_41 = 540,
        CStartHelpUI_42 = 541,
    }

    /// <summary>
    /// Filled by LoadString and read by GetString; callers name texts by enum member instead of by
    /// number.
    /// </summary>
    protected Dictionary<CONTENT, string> m_dicContent = new Dictionary<CONTENT, string>();
    /// <summary>
    /// Same role as m_dicContent for the second table, but keyed by plain int, so its ids need no
    /// enum member.
    /// </summary>
    protected Dictionary<int, string> m_dicCommonContent = new Dictionary<int, string>();

    /// <summary>
    /// Created eagerly when the type is first used; with the private constructor this is the only
    /// instance, and the static helpers go through it.
    /// </summary>
    private static CStringMgr _instance = new CStringMgr();
    public static CStringMgr Instance
    {
        get { return CStringMgr._instance; }
    }

    private CStringMgr()
    {

    }

    public void LoadString(CTBLLoader loader)
    {
        for (int i = 0; i < loader.GetLineCount(); i++)
        {
            loader.GotoLineByIndex(i);

            int id = loader.GetIntByName("id");
            string content = loader.GetStringByName("content");

            // Dictionary.Add throws ArgumentException on a repeated id. A table with duplicate
            // ids, or a second call to LoadString, therefore stops partway with the earlier rows
            // already stored.
            m_dicContent.Add((CONTENT)id, content);
        }
    }

    public string GetString(CONTENT type)
    {
        string res = string.Empty;
        // On a miss TryGetValue sets res to null, so res is reset to empty; without that the
        // Replace below would throw NullReferenceException.
        if (!m_dicContent.TryGetValue(type, out res))
        {
            res = string.Empty;
        }
        // Replaces the four stored characters backslash, r, backslash, n with a real CR LF pair,
        // so table text Line1\r\nLine2 comes back as two lines. Other escapes are left as typed.
        res = res.Replace("\\r\\n", "\r\n");
        return res;
    }

    public static string GetSString(CONTENT type)
    {
        return CStringMgr.Instance.GetString(type);
    }

    public void LoadCommonString(CTBLLoader loader)
    {
        for (int i = 0; i < loader.GetLineCount(); i++)
        {
            loader.GotoLineByIndex(i);

            int id = loader.GetIntByName("id");
            string content = loader.GetStringByName("content");

            // As in LoadString, a repeated id makes Dictionary.Add throw ArgumentException.
            m_dicCommonContent.Add(id, content);
        }
    }

    public string GetCommonString(int type)
    {
        string res = string.Empty;
        if (!m_dicCommonContent.TryGetValue(type, out res))
        {
            res = string.Empty;
        }
        res = res.Replace("\\r\\n", "\r\n");
        return res;
    }

    public static string GetCString(int type)
    {
        return CStringMgr.Instance.GetCommonString(type);
    }

    /// <summary>
    /// Banned substrings in table order; filled by LoadBanString and scanned by IsBanString.
    /// </summary>
    protected List<string> m_listBanString = new List<string>();

    public void LoadBanString(CTBLLoader loader)
    {
        for (int i = 0; i < loader.GetLineCount(); i++)
        {
            loader.GotoLineByIndex(i);

            int id = loader.GetIntByName("id");
            string content = loader.GetStringByName("content");

            // Entries are appended, so duplicates are kept and loading twice doubles the list;
            // only the content column is kept.
            m_listBanString.Add(content);
        }
    }

    /// <summary>
    /// idx must lie in 0..GetBanSize()-1; outside that range the list indexer throws
    /// ArgumentOutOfRangeException.
    /// </summary>
    public string GetBanString(int idx)
    {
        string res = string.Empty;
        res = m_listBanString[idx];
        return res;
    }

    public int GetBanSize()
    {
        return m_listBanString.Count;
    }

    /// <summary>
    /// Returns true as soon as any banned entry occurs anywhere inside res. string.Contains
    /// compares ordinally and case-sensitively, so with the entry abc the text xxabcxx is caught
    /// but xxABCxx passes. With an empty list every input gives false.
    /// </summary>
    public bool IsBanString(string res)
    {
        bool bRes = false;
        for (int i = 0; i < GetBanSize(); ++i)
        {
            string banStr = GetBanString(i);
            if (res.Contains(banStr))
            {
                bRes = true;
                break;
            }
        }
        return bRes;
    }
}
