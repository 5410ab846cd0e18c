/*
 * Keeps the single logged-in role in memory and keeps its views and SP refill in step. Init
 * replaces tanks, equipment, bag props and supplies from one role_getInfo reply and reads the SP
 * limits from its configs. Update, run every frame, then drives m_timeCtrlSP from those limits and
 * from lLastSpRecover, and OnSPRecover adds the points. Equipment is keyed by its tid string, and
 * each lookup goes through the CTBLInfo tables for its type, combat and stat sums. Listeners join
 * through the Register methods, which remove a handler before adding it.
 */
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// The logged-in role: currencies, SP, tanks, equipment, bag props and supplies. Init loads it
/// with role_getInfo; the replies of other commands patch it through the members below. The
/// Money, Gold, SP, Icon and CurTank setters call m_dlgBaseInfo so every view of them redraws.
/// </summary>
public class CPlayerInfo
{
    /// <summary>
    /// Values equal the "type" column of TBL/supply.
    /// </summary>
    public enum EM_SupplyType
    {
        /// <summary>
        /// GetSupplys casts ST_Supply.nType straight to this enum, so a type number outside 0..6
        /// still becomes a key, just one with no named member.
        /// </summary>
        EM_SupplyType_HP = 0,
        EM_SupplyType_Power = 1,
        EM_SupplyType_Speed = 2,
        EM_SupplyType_Money = 3,
        EM_SupplyType_PropTime = 4,
        EM_SupplyType_Steady = 5,
        EM_SupplyType_Coin = 6,
    }

    /// <summary>
    /// Bits of the "applyBattleType" column of TBL/supply.
    /// </summary>
    [System.Flags]
    public enum EM_SupplyBattleType
    {
        /// <summary>
        /// Each value is its own bit, so one supply row can cover several battle types;
        /// applyBattleType 6, for example, is Stage plus Endless.
        /// </summary>
        EM_SupplyBattleType_Normal = 1,
        EM_SupplyBattleType_Stage = 2,
        EM_SupplyBattleType_Endless = 4,
        EM_SupplyBattleType_Random = 8,
        EM_SupplyBattleType_Topboard = 16,
    }

    public enum EM_PROPITEM
    {
        EM_PROPITEM_None,
    }

    public delegate void DlgBaseInfoChg();
    public delegate void EquipChangeDlg(CTBLInfo.EM_EquipType emType);

    /// <summary>
    /// One owned tank; nLev is the level GetCurCombat passes to CTBLInfo.GetTank.
    /// </summary>
    public class CTankInfo
    {
        public int nID;
        public int nLev;
    }

    /// <summary>
    /// strTID is the key in m_dicEquips and nEquipID the table row. AddEquip copies emType from
    /// that row, or EM_EquipType_Null when the row is missing.
    /// </summary>
    public class ST_EquipInfo
    {
        public string strTID;
        public int nEquipID;
        public int nLevel;
        public int nExp;
        public bool bIsActive;
        public CTBLInfo.EM_EquipType emType;
    }

    /// <summary>
    /// Built fresh by each GetEquipGainData call. listSkills gets one entry per active item with a
    /// non-zero skill id, so two items with the same skill add it twice.
    /// </summary>
    public class ST_EquipGainData
    {
        public float fHP;
        public float fAtk;
        public float fAtkSpeed;
        public float fMoveSpeed;
        public List<CTBLInfo.ST_Skill> listSkills = new List<CTBLInfo.ST_Skill>();
    }

    /// <summary>
    /// Raw role fields. Writing them directly skips m_dlgBaseInfo, unlike the Money, Gold and Icon
    /// setters.
    /// </summary>
    public class ST_BaseInfo
    {
        public int nMoney;
        public int nGold;
        public int nStageProgress;
        public int nEndlessMaxLevel;
        public int nFriendPoint;
        public int nRecSpCount;
        public long lLastSpRecover;             // ms since the last SP point
        public long lOlpresentTime;             // ms to the next online gift
        public bool bFirstReward;
        public bool bTotalReward;
        public string strNickname = string.Empty;
        public string strAvatar = string.Empty;
    }

    private static CPlayerInfo m_Instance = new CPlayerInfo();
    public static CPlayerInfo Instance
    {
        get { return m_Instance; }
    }

    /// <summary>
    /// Both ids are empty strings, not null, until login sets them.
    /// </summary>
    private CPlayerInfo()
    {
        PlayerID = string.Empty;
        SessionID = string.Empty;
    }

    public ST_BaseInfo m_pBaseInfo = new ST_BaseInfo();
    /// <summary>
    /// The SP refill countdown. Update starts it, and Update, Init and the SP setter stop it.
    /// </summary>
    public CTimerCtrl m_timeCtrlSP = new CTimerCtrl();
    /// <summary>
    /// Starts as an empty delegate so the setters and Init can invoke it before any listener has
    /// registered.
    /// </summary>
    public DlgBaseInfoChg m_dlgBaseInfo = delegate() { };
    public EquipChangeDlg m_dlgEquipChange;
    /// <summary>
    /// Fired by SetBagProp and so by AddBagProp, but not by the supply methods or by Init.
    /// </summary>
    public DlgBaseInfoChg m_dlgPropChange;
    public Dictionary<string, ST_EquipInfo> m_dicEquips = new Dictionary<string, ST_EquipInfo>();
    /// <summary>
    /// Public field; writing it directly skips the m_dlgBaseInfo call that CurTank makes.
    /// </summary>
    public int m_nCurTankID;
    /// <summary>
    /// Recomputed by Update each frame once both SP limits are above 0; until then it keeps its
    /// last value, false at start.
    /// </summary>
    public bool bSPRecovery;

    protected Dictionary<int, CTankInfo> m_dicTanks = new Dictionary<int, CTankInfo>();
    /// <summary>
    /// propID to count; a missing id reads as 0 through GetBagPropNum.
    /// </summary>
    protected Dictionary<int, int> m_dicBagProps = new Dictionary<int, int>();
    /// <summary>
    /// supplyID to count; a missing id reads as 0 through GetSupply.
    /// </summary>
    protected Dictionary<int, int> m_dicSupplys = new Dictionary<int, int>();
    /// <summary>
    /// Init writes this field directly, so the setter's timer stop and redraw do not run there;
    /// Init notifies once at its end instead.
    /// </summary>
    protected int m_nSP;
    protected int m_nMaxSP;                     // configs maxSp; 0 until the role is loaded
    protected float m_fRecoverTimeSP;           // configs recoverTimeSp, seconds per SP point
    protected long m_lLastSpRecover;            // last lLastSpRecover seen; a new value restarts the countdown

    public string PlayerID { get; set; }
    public string SessionID { get; set; }
    public int TopFightCount { get; set; }
    public int TopRank { get; set; }

    /// <summary>
    /// Unlike Icon, setting the name does not call m_dlgBaseInfo.
    /// </summary>
    public string Name
    {
        get { return m_pBaseInfo.strNickname; }
        set { m_pBaseInfo.strNickname = value; }
    }

    public string Icon
    {
        get { return m_pBaseInfo.strAvatar; }
        set { m_pBaseInfo.strAvatar = value; m_dlgBaseInfo(); }
    }

    public int Money
    {
        get { return m_pBaseInfo.nMoney; }
        set { m_pBaseInfo.nMoney = value; m_dlgBaseInfo(); }
    }

    public int Gold
    {
        get { return m_pBaseInfo.nGold; }
        set { m_pBaseInfo.nGold = value; m_dlgBaseInfo(); }
    }

    public int SP
    {
        get { return m_nSP; }
        // The value is stored unclamped: with maxSp 10, setting 12 keeps 12, stops the timer and
        // notifies.
        set
        {
            m_nSP = value;
            // Stopped first at maxSp, so the views drawn below show MAX or +n instead of a countdown.
            if (m_nMaxSP > 0 && m_nSP >= m_nMaxSP)
            {
                m_timeCtrlSP.Stop();
            }
            m_dlgBaseInfo();
        }
    }

    public int CurTank
    {
        get { return m_nCurTankID; }
        set { m_nCurTankID = value; m_dlgBaseInfo(); }
    }

    /// <summary>
    /// No m_dlgBaseInfo call here, unlike Money and Gold.
    /// </summary>
    public int StageProgress
    {
        get { return m_pBaseInfo.nStageProgress; }
        set { m_pBaseInfo.nStageProgress = value; }
    }

    /// <summary>
    /// Loads the whole role (role_getInfo), then calls onLoaded. A reply without code 1 shows the
    /// data error box and onLoaded is not called.
    /// </summary>
    public void Init(System.Action onLoaded)
    {
        // The reply is handled in this callback, so every field keeps its old value until it
        // arrives.
        Server.Instance.SendToPlayer("role_getInfo", null, delegate(JSONNode json)
        {
            if (json["code"].AsInt != 1)
            {
                CUIMsgBox.Show(CStringMgr.GetSString(CStringMgr.CONTENT.Common_ServerDataErr), true);
                return;
            }

            m_pBaseInfo.strNickname = json["nickName"].Value;
            m_pBaseInfo.strAvatar = json["avatar"].Value;
            m_pBaseInfo.nMoney = json["coin"].AsInt;
            m_pBaseInfo.nGold = json["cash"].AsInt;
            // lastSpRecover and leftTime are read as doubles and cast to long, which drops any
            // fraction of a millisecond.
            m_pBaseInfo.lLastSpRecover = (long)json["lastSpRecover"].AsDouble;
            m_pBaseInfo.nStageProgress = json["stage"].AsInt;
            m_pBaseInfo.nEndlessMaxLevel = json["endlessMaxLevel"].AsInt;
            m_pBaseInfo.nFriendPoint = json["friendPoint"].AsInt;
            m_pBaseInfo.nRecSpCount = json["recSpCount"].AsInt;
            m_pBaseInfo.bFirstReward = json["firstReward"].AsInt == 1;
            m_pBaseInfo.bTotalReward = json["totalReward"].AsInt == 1;
            m_pBaseInfo.lOlpresentTime = (long)json["leftTime"].AsDouble;
            m_nSP = json["sp"].AsInt;
            TopRank = json["topNum"].AsInt;
            TopFightCount = json["count"].AsInt;
            m_nCurTankID = json["curTank"].AsInt;

            // Each collection is cleared before it is refilled, so entries missing from the reply
            // are dropped. AddNewTank skips a repeated id, so the first entry for a tankID wins.
            m_dicTanks.Clear();
            JSONArray tanks = json["tanks"].AsArray;
            for (int i = 0; i < tanks.Count; ++i)
            {
                AddNewTank(tanks[i]["tankID"].AsInt, tanks[i]["level"].AsInt);
            }

            // AddEquip overwrites by tid, so a repeated tid keeps the last entry. The equip tables
            // must be loaded for emType to resolve.
            m_dicEquips.Clear();
            JSONArray equips = json["equips"].AsArray;
            for (int i = 0; i < equips.Count; ++i)
            {
                JSONNode e = equips[i];
                AddEquip(e["tid"].Value, e["equipID"].AsInt, e["level"].AsInt, e["exp"].AsInt, e["isActive"].AsInt == 1);
            }

            m_dicBagProps.Clear();
            JSONArray props = json["props"].AsArray;
            for (int i = 0; i < props.Count; ++i)
            {
                // Uses the indexer, not SetBagProp, so m_dlgPropChange does not fire; a repeated
                // propID keeps its last count.
                m_dicBagProps[props[i]["propID"].AsInt] = props[i]["num"].AsInt;
            }

            m_dicSupplys.Clear();
            JSONArray supplys = json["supplys"].AsArray;
            for (int i = 0; i < supplys.Count; ++i)
            {
                m_dicSupplys[supplys[i]["supplyID"].AsInt] = supplys[i]["num"].AsInt;
            }

            CStartHelperMgr.Instance.nStartHelpProgress = json["guideStep"].AsInt;

            JSONNode configs = json["configs"];
            // These three values are stored globally as strings. The two SP ones are also parsed
            // below; if either comes out 0 or less, Update does nothing but tick the timer.
            string[] keys = { Constants.SZOLPRESENTTIME, Constants.SZSPRECOVERYTIME, Constants.SZMAXSP };
            foreach (string key in keys)
            {
                CGlobalConfig.SetConfig(key, configs[key].Value);
            }
            m_fRecoverTimeSP = configs[Constants.SZSPRECOVERYTIME].AsFloat;
            m_nMaxSP = configs[Constants.SZMAXSP].AsInt;

            // Forces the SP countdown to start again from the loaded lLastSpRecover.
            m_lLastSpRecover = -1;
            m_timeCtrlSP.Stop();

            // Listeners are notified once, after every field is set, and onLoaded runs after that,
            // so both see the loaded role.
            m_dlgBaseInfo();
            if (onLoaded != null)
            {
                onLoaded();
            }
        });
    }

    /// <summary>
    /// Every frame, also before login. Below maxSp one SP point comes back every recoverTimeSp
    /// seconds; the first one lastSpRecover ms after the countdown was last reset by the server.
    /// </summary>
    public void Update()
    {
        // Ticked first, so OnSPRecover can fire inside this call before SP is compared with maxSp.
        m_timeCtrlSP.Update();
        // Before Init has loaded the configs both values are 0, so SP never refills before login.
        if (m_nMaxSP <= 0 || m_fRecoverTimeSP <= 0)
        {
            return;
        }

        bSPRecovery = m_nSP < m_nMaxSP;
        if (!bSPRecovery)
        {
            m_timeCtrlSP.Stop();
            // Kept in step while SP is full. When SP is later spent without a new server value,
            // the last branch then starts a full-length countdown.
            m_lLastSpRecover = m_pBaseInfo.lLastSpRecover;
        }
        else if (m_lLastSpRecover != m_pBaseInfo.lLastSpRecover)
        {
            m_lLastSpRecover = m_pBaseInfo.lLastSpRecover;
            // fLeft is the time still owed for the point in progress. With recoverTimeSp 300 and
            // lastSpRecover 120000 ms, 120 s have passed and fLeft is 180; with 400000 ms it
            // clamps to 0, so the point is due at once.
            float fLeft = Mathf.Max(m_fRecoverTimeSP - m_lLastSpRecover / 1000f, 0f);
            m_timeCtrlSP.Start(fLeft, m_fRecoverTimeSP, OnSPRecover);
        }
        else if (!m_timeCtrlSP.IsActive())
        {
            // Reached when SP is below maxSp, the server value is unchanged and no countdown is
            // running, for example just after SP was spent from full.
            m_timeCtrlSP.Start(m_fRecoverTimeSP, m_fRecoverTimeSP, OnSPRecover);
        }
    }

    protected void OnSPRecover()
    {
        // A long frame fires the timer more than once; the SP setter stops it at maxSp.
        if (m_nSP >= m_nMaxSP)
        {
            return;
        }
        // Goes through the setter so the timer stops on reaching maxSp and the views redraw.
        SP = m_nSP + 1;
    }

    /// <summary>
    /// The handler is removed before it is added, so registering it twice keeps one copy; bAdd
    /// false only unregisters it.
    /// </summary>
    public void RegisterBaseInfoDlg(DlgBaseInfoChg dlg, bool bAdd = true)
    {
        m_dlgBaseInfo -= dlg;
        if (bAdd)
        {
            m_dlgBaseInfo += dlg;
        }
    }

    public void RegisterEquipChgDlg(EquipChangeDlg dlg, bool bAdd = true)
    {
        m_dlgEquipChange -= dlg;
        if (bAdd)
        {
            m_dlgEquipChange += dlg;
        }
    }

    /// <summary>
    /// A negative nAdd spends. The sum goes through Money, so listeners redraw.
    /// </summary>
    public void AddMoney(int nAdd)
    {
        Money += nAdd;
    }

    public void AddGold(int nAdd)
    {
        Gold += nAdd;
    }

    #region Tank
    public bool HasTank(int nID)
    {
        return m_dicTanks.ContainsKey(nID);
    }

    public CTankInfo GetTankInfo(int nID)
    {
        CTankInfo info = null;
        m_dicTanks.TryGetValue(nID, out info);
        return info;
    }

    public Dictionary<int, CTankInfo> GetAllTank()
    {
        // Returns the live dictionary, so any change a caller makes to it changes the role.
        return m_dicTanks;
    }

    /// <summary>
    /// A known id is left as it is; its level is not updated.
    /// </summary>
    public void AddNewTank(int nID, int nLev = 1)
    {
        if (!m_dicTanks.ContainsKey(nID))
        {
            CTankInfo info = new CTankInfo();
            info.nID = nID;
            info.nLev = nLev;
            m_dicTanks.Add(nID, info);
        }
    }

    /// <summary>
    /// An id that is not owned is ignored.
    /// </summary>
    public void TankLvUp(int nID, int nAdd = 1)
    {
        CTankInfo info = GetTankInfo(nID);
        if (info != null)
        {
            info.nLev += nAdd;
        }
    }

    /// <summary>
    /// Combat of the current tank at its level plus that of the active equipment.
    /// </summary>
    public int GetCurCombat()
    {
        int nCombat = GetCurEquipCombat();
        CTankInfo info = GetTankInfo(CurTank);
        // A current tank that is not owned falls back to the level 1 row.
        CTBLInfo.ST_Tank tank = CTBLInfo.Inst.GetTank(CurTank, info != null ? info.nLev : 1);
        if (tank != null)
        {
            nCombat += tank.nCombat;
        }
        return nCombat;
    }

    public int GetCurEquipCombat()
    {
        int nCombat = 0;
        foreach (ST_EquipInfo info in m_dicEquips.Values)
        {
            CTBLInfo.ST_Equip equip = CTBLInfo.Inst.GetEquip(info.nEquipID);
            if (info.bIsActive && equip != null)
            {
                // Level scales from the base: nCombat 50 and nCombatLvUp 10 give 50 at level 1 and
                // 50 + 10 × 2 = 70 at level 3.
                nCombat += equip.nCombat + equip.nCombatLvUp * (info.nLevel - 1);
            }
        }
        return nCombat;
    }
    #endregion

    #region Equip
    /// <summary>
    /// Returns the first active match in dictionary order; with two active items of one type, which
    /// one comes back depends on that order.
    /// </summary>
    public ST_EquipInfo GetActiveEquipByType(CTBLInfo.EM_EquipType emType)
    {
        foreach (ST_EquipInfo info in m_dicEquips.Values)
        {
            if (info.bIsActive && info.emType == emType)
            {
                return info;
            }
        }
        return null;
    }

    /// <summary>
    /// Inactive items are included too. Only the item whose tid equals strExcludeTID is left out.
    /// </summary>
    public List<ST_EquipInfo> GetEquipByType(CTBLInfo.EM_EquipType emType, string strExcludeTID)
    {
        List<ST_EquipInfo> list = new List<ST_EquipInfo>();
        foreach (ST_EquipInfo info in m_dicEquips.Values)
        {
            if (info.emType == emType && info.strTID != strExcludeTID)
            {
                list.Add(info);
            }
        }
        return list;
    }

    public ST_EquipInfo GetEquip(string strTID)
    {
        ST_EquipInfo info = null;
        m_dicEquips.TryGetValue(strTID, out info);
        return info;
    }

    /// <summary>
    /// A tid already present is replaced, not duplicated.
    /// </summary>
    public void AddEquip(string strTID, int nEquipID, int nLevel, int nExp, bool bIsActive)
    {
        ST_EquipInfo info = new ST_EquipInfo();
        info.strTID = strTID;
        info.nEquipID = nEquipID;
        info.nLevel = nLevel;
        info.nExp = nExp;
        info.bIsActive = bIsActive;
        CTBLInfo.ST_Equip equip = CTBLInfo.Inst.GetEquip(nEquipID);
        info.emType = equip != null ? equip.emType : CTBLInfo.EM_EquipType.EM_EquipType_Null;
        m_dicEquips[strTID] = info;
    }

    public void DeleteEquip(string strTID)
    {
        m_dicEquips.Remove(strTID);
    }

    /// <summary>
    /// Stat bonus of the active equipment, the same sums as CTankManager.GainEnemyEquipGain.
    /// </summary>
    public ST_EquipGainData GetEquipGainData()
    {
        ST_EquipGainData data = new ST_EquipGainData();
        foreach (ST_EquipInfo info in m_dicEquips.Values)
        {
            CTBLInfo.ST_Equip equip = CTBLInfo.Inst.GetEquip(info.nEquipID);
            if (!info.bIsActive || equip == null)
            {
                continue;
            }
            int nLevel = info.nLevel;
            // Each stat grows the same way: fAtk 20 with fAtkAdt 5 at level 4 adds 20 + 5 × 3 =
            // 35.
            data.fAtk += equip.fAtk + equip.fAtkAdt * (nLevel - 1);
            data.fHP += equip.fHp + equip.fHpAdt * (nLevel - 1);
            data.fAtkSpeed += equip.fAtkSpeed + equip.fAtkSpeedAdt * (nLevel - 1);
            data.fMoveSpeed += equip.fMoveSpeed + equip.fMoveSpeedAdt * (nLevel - 1);
            // Skill id 0 means the item has no skill.
            if (equip.nSkillID != 0)
            {
                data.listSkills.Add(CTBLInfo.Inst.GetSkill(equip.nSkillID));
            }
        }
        return data;
    }
    #endregion

    #region Bag props and supplies
    public int GetBagPropNum(int nPropID)
    {
        int nNum = 0;
        m_dicBagProps.TryGetValue(nPropID, out nNum);
        return nNum;
    }

    /// <summary>
    /// A count of 0 stays stored as an entry.
    /// </summary>
    public void SetBagProp(int nPropID, int nNum)
    {
        m_dicBagProps[nPropID] = nNum;
        if (m_dlgPropChange != null)
        {
            m_dlgPropChange();
        }
    }

    public void AddBagProp(int nPropID, int nNum)
    {
        // A negative nNum consumes props.
        SetBagProp(nPropID, GetBagPropNum(nPropID) + nNum);
    }

    public int GetSupply(int nSupplyID)
    {
        int nNum = 0;
        m_dicSupplys.TryGetValue(nSupplyID, out nNum);
        return nNum;
    }

    /// <summary>
    /// No listener is told of supply changes.
    /// </summary>
    public void SetSupply(int nSupplyID, int nNum)
    {
        m_dicSupplys[nSupplyID] = nNum;
    }

    public void AddSupply(int nSupplyID, int nNum)
    {
        SetSupply(nSupplyID, GetSupply(nSupplyID) + nNum);
    }

    /// <summary>
    /// Owned supplies (count above 0) that apply to the battle type, keyed by their type.
    /// </summary>
    public Dictionary<EM_SupplyType, CTBLInfo.ST_Supply> GetSupplys(EM_SupplyBattleType emType)
    {
        Dictionary<EM_SupplyType, CTBLInfo.ST_Supply> dic = new Dictionary<EM_SupplyType, CTBLInfo.ST_Supply>();
        // Rows come in table order and only the first owned supply of each type is kept; later
        // rows of that type are dropped.
        foreach (CTBLInfo.ST_Supply supply in CTBLInfo.Inst.GetSupplysByType(emType))
        {
            EM_SupplyType key = (EM_SupplyType)supply.nType;
            if (GetSupply(supply.nID) > 0 && !dic.ContainsKey(key))
            {
                dic.Add(key, supply);
            }
        }
        return dic;
    }
    #endregion
}
