/*
 * Holds the game's static configuration tables in one lazily created singleton (`Inst`). `Init`
 * reads each table file through `LoadTBL`. `LoadTBL` gives a freshly loaded `CTBLLoader` to a
 * per-table callback, and that callback walks the rows and turns each one into a plain row class,
 * mostly stored in dictionaries keyed by ID. Getters then return the stored row objects
 * themselves, or null when an ID is absent. The load order matters because chapter rewards look up
 * equipment and bag props while parsing. Stages also read their own terrain and enemy files. The
 * crusade table is the one exception: it is filled from a JSON array through a separate call.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;

/// <summary>
/// Singleton cache of table rows. The private constructor means `Inst` is the only way to reach it,
/// and every loaded row stays in memory for the life of the instance.
/// </summary>
public class CTBLInfo
{
	/// <summary>
	/// Callback shape used by `LoadTBL`: it receives a loader whose file has already been read, and
	/// it walks the lines itself.
	/// </summary>
	public delegate void DelegateLoadTBL(CTBLLoader loader);

	/// <summary>
	/// One row of the UI prefab list, stored under its `emType`, so each UI type may appear only
	/// once.
	/// </summary>
	public class ST_UIInfo
	{
		public int nID;
		public int nLayer;
		public CUIManager.EM_UIList emType;
		public string strName = string.Empty;
		public string strPath = string.Empty;
		/// <summary>
		/// The default here is overwritten by `LoadUIInfo`, which sets it from the `StayInSence`
		/// column.
		/// </summary>
		public bool bStayInSence = true;
	}

	/// <summary>
	/// One row of the tank table. The same tank ID appears once per star value, and `m_dicTanks`
	/// nests the rows by ID, then by star.
	/// </summary>
	public class ST_Tank
	{
		public int 		nID;
		public int 		nStar;
		public int 		nQuality;
		public string 	strName;
		public string 	strMaterial;
		public float	fMoveSpeed;
		public float	fAtkSpeed;
		public float	fRotationSpeed;
		public int 		nHP;
		public int 		nScore;
		public int 		nLevel;
		public int 		nDamage;
		public int 		nCombat;
		public float 	fAtkCD;
		public float 	fMSRate;
		public float 	fASRate;
		public float 	fHPRate;
		public float 	fDMGRate;
		public float 	fATKCDRate;
		public int 		nDebrisType;
		public int 		nDebrisNum;
		public int 		nSpecial;
		public int 		nLvUpCostDiamond;
		public string 	strDes;
		public string   strIcon;
		public string   strMinIcon;
		public string   strShow;
		public int 		nMaxLev;
		public int 		nHPLvUp;
		public int 		nDamageLvUp;
		public int 		nLvUpCost;
		public int 		nLvUpCostLerp;
		public float	fMoveSpeedAdt;
		public float	fAtkSpeedAdt;
		public int 		nScoreAdt;
		public int 		nWingman;
	}

	public class ST_Terrain
	{
		public int 		nID;
		public string 	strResources;
		public int 		nHP;
		public int 		nLevel;
		public bool 	bCanAttack;
		public bool 	bHide;
		public bool     bGameoverOnDestory;
	}

	public class ST_Prop
	{
		public int nID;
		public CTBLInfo.EM_PropType emType;
		public string strParam;
		public string strResources;
		public string strSelfText;
		public string strEnemyText;
	}

	/// <summary>
	/// One chapter reward step, built by `Expression` from a text entry of the form
	/// progress,item#count.
	/// </summary>
	public class Reward
	{
		public int nProgress;
		public int nComIcon;
		public int nNum;
		public string strItemDes;
	}

	public class ST_Chapter
	{
		public int nID;
		public string szName;
		public string szTexture;
		/// <summary>
		/// Its length comes from the chapter's `Step` column. Entries are filled only when the
		/// `Reward` string splits into exactly that many parts; otherwise every slot stays null.
		/// </summary>
		public Reward[] aryReward;
	}

	public class ST_StageTarget
	{
		public int nID;
		public TargetType nType;
		public int nRate;
		public string strTargetDes;
	}

	public class ST_Stage
	{
		/// <summary>
		/// ID
		/// </summary>
		public int nID;
		/// <summary>
		/// 资源文件名
		/// </summary>
		public string strStageRes;
		/// <summary>
		/// 地形文件
		/// </summary>
		public string strTerrainFile;		
		/// <summary>
		/// 敌人组成文件
		/// </summary>
		public string strEnemyFile;
		public int nChapter;
		public int nStage;
		public int nProgress;
		/// <summary>
		/// Filled from the columns `Target1`, `Target2` and `Target3` in that order.
		/// </summary>
		public int[] aryTarget = new int[3];
		//关卡过关格子区域
		public int[] nEndBorder = new int[4];
		/// <summary>
		/// 地形数组
		/// </summary>
		public ST_StageTerrain[] arrStageTerrains;
		/// <summary>
		/// 地形敌人数组
		/// </summary>
		public ST_StageEnemy[] arrStageEnemy;
		/// <summary>
		/// 任务信息
		/// </summary>
		public ST_QuestInfo[] arrQuestInfo;

		/// <summary>
		/// Maps an enemy tank ID to how many enemy entries in the stage's enemy file use it.
		/// `LoadStage` builds it from `arrStageEnemy`.
		/// </summary>
		public Dictionary<int, int> enemyCount = new Dictionary<int, int>();

		//评分上限
		public int nSteady;
		//EM_StageType
		public EM_StageType emType;
		//Boss个数
		public int nBossNum;
		//Lev
		public int nLev;
		//AIRotate
		public int nAIRotate;
		//战斗力
		public int nCombat;
		//怪物总数限制
		public int nEnemyLimit;
		//关卡图标
		public string strIconName;
		//关卡锁定图标
		public string strLockIconName;
	}
	
	/// <summary>
	/// 任务信息
	/// </summary>
	public class ST_QuestInfo
	{
		public string szQuestDes;
		public int nMoney;
		public int nGold;
	}
	
	/// <summary>
	/// 关卡地形
	/// </summary>
	public class ST_StageTerrain
	{
		public int nID;
		public int nX;
		public int nY;
		public int nTerrainID;
	}

	/// <summary>
	/// 关卡敌人
	/// </summary>
	public class ST_StageEnemy
	{
		public int nID;
		public int nX;
		public int nY;
		public int nTankID;
		public int nLevel;
		public int nWaitMillisecond;
		public int nDropPropID;
	}

	public class ST_PlayerTank
	{
		public int nID;
		public int nCost;
		public int nCostDiamond;
		public int nCostCash;
		public int nMaxStar;
		public int nCostType;
	}

	public class ST_Combo
	{
		public int 		nNum;
		public int 		nScore;
		public int 		nAllScore;
	}

	public class ST_PlayerIcon
	{
		public int 		nID;
		public string 	szIcon;
		public int 		nTank;
	}

	public class ST_Name
	{
		public int nID;
		public string szSurName;
		public string szName;
	}

	public class ST_PVPEnemy
	{
		public int nEnemyID;
		public int nLevel;
		public int nDropPropID;
		public int nWeight;
	}

	public class ST_Wingman
	{
		public int nId;
		public int nBaseID;
		public int nNextID;
		public int nNextNeedExp;
		public int nProvideExp;
		public int nMaxLevel;
		public int nLevelUpNeedCoin;
		public int nLevelUpNeedCoinAdt;
		public int nCombat;
		public int nCombatLvUp;
		public string strName;
		public int nIconID;
		public int nTankID;
		public int nSellCoin;
	}

	public class ST_Equip
	{
		public int nId;
		public int nBaseID;
		public int nNextID;
		public int nNextNeedExp;
		public int nProvideExp;
		public int nMaxLevel;
		public int nLevelUpNeedCoin;
		public int nLevelUpNeedCoinAdt;
		public int nCombat;
		public int nCombatLvUp;
		public string strName;
		public int nIcon;
		public int nQuality;
		public EM_EquipType emType;
		public float fAtk;
		public float fHp;
		public float fAtkSpeed;
		public float fMoveSpeed;
		public float fAtkAdt;
		public float fHpAdt;
		public float fAtkSpeedAdt;
		public float fMoveSpeedAdt;
		public int nSkillID;
		public string strComment;
		public string strDescription;
		public string strNextDescription;
		public int nSortID;

		/// <summary>
		/// Fills the `{ATK}`, `{HP}`, `{AS}` and `{MS}` placeholders with the stat at the given
		/// level, computed as base plus per-level add times (level - 1). For example, with `fAtk`
		/// 10, `fAtkAdt` 2 and level 3, `{ATK}` becomes 14. `{AS}` is multiplied by 100 and gets a
		/// "%" suffix, while `{MS}` is multiplied by 100 with no suffix.
		/// </summary>
		public string ConvertDescription(string description, int level)
		{
			return description.Replace("{ATK}", string.Empty + (fAtk + fAtkAdt * (level - 1)))
				.Replace("{HP}", string.Empty + (fHp + fHpAdt * (level - 1)))
					.Replace("{AS}", (fAtkSpeed + fAtkSpeedAdt * (level - 1)) * 100 + "%")
					.Replace("{MS}", (fMoveSpeed + fMoveSpeedAdt * (level - 1)) * 100 + (string.Empty));
		}

		/// <summary>
		/// Linear cost: base plus add times (level - 1). For example, with `nLevelUpNeedCoin` 100,
		/// `nLevelUpNeedCoinAdt` 20 and `nLev` 4, the cost is 160, and at level 1 it is the base
		/// alone.
		/// </summary>
		public int GetLvUpCost(int nLev)
		{
			int nBaseNeedCoin = nLevelUpNeedCoin + nLevelUpNeedCoinAdt * (nLev - 1);
			return nBaseNeedCoin;
		}
	}

	public class ST_Skill
	{
		public int nId;
		public string strName;
		public bool bCanTriggerNext;
		public CSkillManager.EM_TriggerType emTriggerType;
		public string strTriggerParam;
		public CSkillManager.EM_SkillType emType;
		public float fRate;
		public string strParams;
		public int nResources;
		public int nTextSide;
		public string strComment;

		/// <summary>
		/// Builds display text from `strComment`. `{tp1}` takes the first comma-separated trigger
		/// parameter, `{r}` takes the rate, `{p1}` takes the first parameter, and `{p2}` takes the
		/// second parameter only when one exists. Every '-' is removed first, so negative values
		/// show as their magnitude: params "-30,5" give `{p1}` = 30 and `{p2}` = 5.
		/// </summary>
		public string GetComment()
		{
			string[] arrTP = strTriggerParam.Split(',');
			string[] arrP = strParams.Split(',');
			string strTmp = strComment
				.Replace("{tp1}", arrTP[0].Replace("-", string.Empty))
					.Replace("{r}", fRate.ToString().Replace("-", string.Empty))
					.Replace("{p1}", arrP[0].Replace("-", string.Empty));
			if (arrP.Length > 1)
			{
				strTmp = strTmp.Replace("{p2}", arrP[1].Replace("-", string.Empty));
			}
			return strTmp;
		}
	}

	public class ST_Crusade
	{
		public int nId;
		public int nCoin;
		public int nCash;
		public int nStageMin;
		public int nStageMax;
		public bool bIsChest;
		public string strIncomeStr;
	}

	public class ST_CommonIcon
	{
		public int nId;
		public string szName;
		public string szIcon;
		public string szAltas;
		public string szTexture;
	}

	public class ST_BagProp
	{
		public int nID;
		public int nType;
		public string strName;
		public int nIconID;
	}

	public class ST_Supply
	{
		public int nID;
		public string strName;
		public int nIconID;
		public bool bIsCoin;
		public int nPrice;
		public int nType;
		public float fSupplyValue;
		public int nApplyBattleType;
		public string strComment;
	}

	/// <summary>
	/// The `Equip` loader casts its integer `type` column to this enum, so the column values follow
	/// the declaration order starting at 0.
	/// </summary>
	public enum EM_EquipType
	{
		EM_EquipType_Null,
		EM_EquipType_Gun,
		EM_EquipType_Armor,
		EM_EquipType_Reload,
		EM_EquipType_Engine,
		EM_EquipType_Max,
	}

	/// <summary>
	/// `LoadProp` casts the integer `type` column to this enum, so 0 is `None` and the rest follow
	/// in order.
	/// </summary>
	public enum EM_PropType
	{
		EM_PropType_None,
		EM_PropType_Bomb,
		EM_PropType_Stop,
		EM_PropType_Shield,
		EM_PropType_SpeedUp,
		EM_PropType_PowerUp,
		EM_PropType_Steady,
		EM_PropType_Repair,
	}

	/// <summary>
	/// Cast from the stage table's integer `Type` column: 0 is PVP, 1 is PVE, 2 is BOSS.
	/// </summary>
	public enum EM_StageType
	{
		PVP,
		PVE,
		BOSS
	}

	/// <summary>
	/// Values start at 1, matching the integers in the stage-target table's `type` column that
	/// `LoadStageTarget` casts.
	/// </summary>
	public enum TargetType
	{
		Normal = 1,
		Time = 2,
		HP = 3,
		BOSS = 4,
	}

	public enum EM_COSTTYPE
	{
		EM_COSTTYPE_Money,
		EM_COSTTYPE_Gold,
	}

	// An enemy driven by the game counts once in the battle's enemy list.
	public enum TankModel
	{
		AI = 1,
	}

/// <summary>
/// Set once `Init` has loaded every table, so later `Init` calls do nothing and no table is added
/// twice. A second load would throw on the duplicate dictionary keys.
/// </summary>
protected   bool    m_bInited = false;
private     CTBLInfo() { }
static      CTBLInfo m_Instance = null;
/// <summary>
/// Largest chapter ID seen by `LoadChapter`, not a count of rows.
/// </summary>
private     int m_nMaxChapter = 0;
/// <summary>
/// Largest combo count seen, used by `GetCombo` as the fallback row.
/// </summary>
private 	int m_nMaxCombo = 0;

	Dictionary<CUIManager.EM_UIList, ST_UIInfo> m_dicUIInfo = new Dictionary<CUIManager.EM_UIList, ST_UIInfo>();
	
	/// <summary>
	/// Keyed by enemy ID. Each `nWeight` here holds a running total of weights rather than the
	/// row's own weight.
	/// </summary>
	protected Dictionary<int, ST_PVPEnemy> m_dicPvpEnemys = new Dictionary<int, ST_PVPEnemy>();
	/// <summary>
	/// Outer key is the tank ID, inner key is the star value. Each row's star must be unique within
	/// its ID.
	/// </summary>
	Dictionary<int, Dictionary<int, ST_Tank>> m_dicTanks = new Dictionary<int, Dictionary<int, ST_Tank>>();
	Dictionary<int, ST_Terrain> m_dicTerrains = new Dictionary<int, ST_Terrain>();
	Dictionary<int, ST_Prop> m_dicProps = new Dictionary<int, ST_Prop>();
	Dictionary<int, ST_Chapter> m_dicChapter = new Dictionary<int, ST_Chapter>();
	Dictionary<int, ST_StageTarget> m_dicStageTarget = new Dictionary<int, ST_StageTarget>();
	Dictionary<int, ST_Stage> m_dicStages = new Dictionary<int, ST_Stage>();
	//章节和关卡的关系
	Dictionary<int, List<ST_Stage>> m_dicChapterStage = new Dictionary<int, List<ST_Stage>>();
	//竞技场关卡
	Dictionary<int, ST_Stage> m_dicPVPStages = new Dictionary<int, ST_Stage>();

	List<ST_PlayerTank> m_listPlayerTank = new List<ST_PlayerTank>();

	Dictionary<int, ST_Combo> m_dicCombo = new Dictionary<int, ST_Combo>();
	
	Dictionary<int, ST_PlayerIcon> m_dicPlayerIcon = new Dictionary<int, ST_PlayerIcon>();

	Dictionary<int, ST_Name> m_dicName = new Dictionary<int, ST_Name>();

	Dictionary<int, ST_Wingman> m_dicWingmanConfig = new Dictionary<int, ST_Wingman>();

	protected	Dictionary<int, ST_Equip> m_dicEquips = new Dictionary<int, ST_Equip>();

	protected	Dictionary<int, ST_Skill> m_dicSkills = new Dictionary<int, ST_Skill>();

	protected   Dictionary<int, ST_Crusade> m_dicCrusade = new Dictionary<int, ST_Crusade>();

	protected   Dictionary<int, ST_CommonIcon> m_dicCommonIcon = new Dictionary<int, ST_CommonIcon>();

	protected   Dictionary<int, ST_BagProp> m_dicBagProps = new Dictionary<int, ST_BagProp>();

	protected   Dictionary<int, ST_Supply> m_dicSupplys = new Dictionary<int, ST_Supply>();

	/// <summary>
	/// Created on first access. No `Init` call happens here, so callers must call `Init` before
	/// reading any table.
	/// </summary>
	public static CTBLInfo Inst
	{
		get
		{
			if (m_Instance == null)
			{
				m_Instance = new CTBLInfo();
			}
			return m_Instance;
		}
	}

	/// <summary>
	/// The string tables load first, so text lookups made by later loaders can find content.
	/// `Chapter` loads last because its reward parsing reads the `Equip` and `bagprop` tables,
	/// which must already be filled. `Stage` also opens each stage's own terrain and enemy files
	/// while it loads.
	/// </summary>
	public void Init()
	{
		if (!m_bInited)
		{
			LoadTBL("TBL/StringBan", CStringMgr.Instance.LoadBanString);
			LoadTBL("TBL/StringContent", CStringMgr.Instance.LoadString);
			LoadTBL("TBL/StringCommonContent", CStringMgr.Instance.LoadCommonString);
			LoadTBL("TBL/UIPrefabList", LoadUIInfo);
			LoadTBL("TBL/Tank", LoadTank);
			LoadTBL("TBL/Terrain", LoadTerrain);
			LoadTBL("TBL/Stage", LoadStage);
			LoadTBL("TBL/Prop", LoadProp);
			LoadTBL("TBL/PlayerTank", LoadPlayerTankInfo);
			LoadTBL("TBL/Combo", LoadCombo);
			LoadTBL("TBL/PlayerIcon", LoadPlayerIcon);
			LoadTBL("TBL/RandomName", LoadRandomName);
			LoadTBL("TBL/PVPEnemys", LoadPVPEnemys);
			LoadTBL("TBL/Wingman", LoadWingman);
			LoadTBL("TBL/Equip", LoadEquip);
			LoadTBL("TBL/Skill", LoadSkill);
			LoadTBL("TBL/CommonIcon", LoadCommonIcon);
			LoadTBL("TBL/bagprop", LoadBagProp);
			LoadTBL("TBL/supply", LoadSupply);
			LoadTBL("TBL/StageTarget", LoadStageTarget);
			LoadTBL("TBL/Chapter", LoadChapter);
			m_bInited = true;
		}
	}
	/// <summary>
	/// Each table gets its own new loader. A null callback still reads the file but stores nothing.
	/// </summary>
	public void LoadTBL(string szPath, DelegateLoadTBL dlg)
	{
		CTBLLoader loader = new CTBLLoader();
		loader.LoadFromFile(szPath);
		if (dlg != null)
		{
			dlg(loader);
		}		
	}

	/// <summary>
	/// Rows are keyed by their `Type` column parsed as a `CUIManager.EM_UIList` name. A name that
	/// is not in the enum makes `Enum.Parse` throw, and a repeated type makes `Dictionary.Add`
	/// throw.
	/// </summary>
	public void LoadUIInfo(CTBLLoader loader)
	{
		for (int i = 0; i < loader.GetLineCount(); i++)
		{
			loader.GotoLineByIndex(i);
			ST_UIInfo stUIInfo = new ST_UIInfo();
			stUIInfo.nID = loader.GetIntByName("ID");
			stUIInfo.nLayer = loader.GetIntByName("Layer");
			stUIInfo.strName = loader.GetStringByName("Name");
			stUIInfo.strPath = loader.GetStringByName("Path");
			string strTypeName = loader.GetStringByName("Type");
			stUIInfo.emType = (CUIManager.EM_UIList)System.Enum.Parse(typeof(CUIManager.EM_UIList), strTypeName);
			int nStayInSence = loader.GetIntByName("StayInSence");
			// The column's meaning is inverted: 0 means the UI stays, and any other value means it
			// does not.
			stUIInfo.bStayInSence = ( nStayInSence == 0 );
			m_dicUIInfo.Add(stUIInfo.emType, stUIInfo);
		}
	}
    /// <summary>
    /// Returns null when the type was not in the table.
    /// </summary>
    public ST_UIInfo GetUIInfo(CUIManager.EM_UIList type)
    {
        ST_UIInfo info = null;
        if (!m_dicUIInfo.TryGetValue(type, out info))
        {
        }
        return info;
    }
	
	/// <summary>
	/// Reads every column of a tank row, then files it under ID and star. A new ID gets a fresh
	/// inner dictionary. A repeated ID+star pair throws from `Dictionary.Add`.
	/// </summary>
	public void LoadTank(CTBLLoader loader)
	{
		for (int i = 0; i < loader.GetLineCount(); i++)
		{
			loader.GotoLineByIndex(i);
			ST_Tank stTank = new ST_Tank();
			stTank.nID = loader.GetIntByName("id");
			stTank.nStar = loader.GetIntByName("Star");
			stTank.nQuality = loader.GetIntByName("Quality");
			stTank.strName = loader.GetStringByName("name");
			stTank.strMaterial = loader.GetStringByName("material");
			stTank.fAtkSpeed = loader.GetFloatByName("atkSpeed");
			stTank.fMoveSpeed = loader.GetFloatByName("moveSpeed");
			stTank.fRotationSpeed = loader.GetFloatByName("rotationSpeed");
			stTank.nHP = loader.GetIntByName("HP");
			stTank.nScore = loader.GetIntByName("score");
			stTank.nCombat = loader.GetIntByName("combat");
			stTank.nLevel = loader.GetIntByName("level");
			stTank.nDamage = loader.GetIntByName("damage");
			stTank.fAtkCD = loader.GetFloatByName("atkCD");
			stTank.strDes = loader.GetStringByName("des");
            stTank.strIcon = loader.GetStringByName("Icon");
            stTank.strMinIcon = loader.GetStringByName("minIcon");
            stTank.strShow = loader.GetStringByName("show");
            stTank.nLvUpCostDiamond = loader.GetIntByName("LvupDiamond");

            stTank.fMSRate = loader.GetFloatByName("MSRate");
            stTank.fASRate = loader.GetFloatByName("ASRate");
            stTank.fHPRate = loader.GetFloatByName("HPRate");
            stTank.fDMGRate = loader.GetFloatByName("DMGRate");
            stTank.fATKCDRate = loader.GetFloatByName("ATKCDRate");
            stTank.nDebrisType = loader.GetIntByName("DebrisType");
            stTank.nDebrisNum = loader.GetIntByName("DebrisNum");
            stTank.nSpecial = loader.GetIntByName("Special");
            stTank.nMaxLev = loader.GetIntByName("MaxLev");
            stTank.nHPLvUp = loader.GetIntByName("HPLvUp");
            stTank.nDamageLvUp = loader.GetIntByName("DamageLvUp");
            stTank.nLvUpCost = loader.GetIntByName("LvUpCost");
            stTank.nLvUpCostLerp = loader.GetIntByName("LvUpCostLerp");
            stTank.fMoveSpeedAdt = loader.GetFloatByName("moveSpeedAdt");
            stTank.fAtkSpeedAdt = loader.GetFloatByName("atkSpeedAdt");
            stTank.nScoreAdt = loader.GetIntByName("scoreAdt");
            stTank.nWingman = loader.GetIntByName("wingman");
			//stTank 1星到最大等级 
			Dictionary<int, ST_Tank> dicStarTank;
			if (m_dicTanks.TryGetValue(stTank.nID, out dicStarTank))
			{
				dicStarTank.Add(stTank.nStar, stTank);
			}
			else
			{
				dicStarTank = new Dictionary<int, ST_Tank>();
				dicStarTank.Add(stTank.nStar, stTank);
				m_dicTanks.Add(stTank.nID, dicStarTank);
			}
		}
	}
	/// <summary>
	/// Returns the live nested dictionary, not a copy, so changes made by a caller alter the cache.
	/// </summary>
	public Dictionary<int, Dictionary<int, ST_Tank>> GetAllTankInfo()
	{
		return m_dicTanks;
	}
    //玩家所拥有的坦克中，品质最低的坦克品质,-1为没有
    public int GetTankMinQuality(int nID)
    {
        Dictionary<int, ST_Tank> dicStarTank;
        if (m_dicTanks.TryGetValue(nID, out dicStarTank))
        {
            int nMinQuality = 99;
            foreach (ST_Tank stAllStarTank in dicStarTank.Values)
            {
                if (stAllStarTank.nQuality < nMinQuality) nMinQuality = stAllStarTank.nQuality;
            }
            return nMinQuality;
        }
        return -1;
    }
	/// <summary>
	/// The second lookup key is the star value, although the parameter is named `nLev`; the default
	/// is 1. Null comes back if either the ID or that star is missing.
	/// </summary>
	public ST_Tank GetTank(int nID, int nLev = 1)
	{
		ST_Tank stRetTank = null;
		Dictionary<int, ST_Tank> dicStarTank;
		if (m_dicTanks.TryGetValue(nID, out dicStarTank))
		{
			if (dicStarTank.TryGetValue(nLev, out stRetTank))
			{
			}
		}
		return stRetTank;
	}

	/// <summary>
	/// The `canAttack`, `hide` and `gameoverOnDestory` flags are true only when the column is
	/// exactly 1. A repeated ID throws on `Add`.
	/// </summary>
	public void LoadTerrain(CTBLLoader loader)
	{
		for (int i = 0; i < loader.GetLineCount(); i++)
		{
			loader.GotoLineByIndex(i);
			ST_Terrain stTerrain = new ST_Terrain();
			stTerrain.nID = loader.GetIntByName("id");
			stTerrain.strResources = loader.GetStringByName("resources");
			stTerrain.nHP = loader.GetIntByName("HP");
			stTerrain.nLevel = loader.GetIntByName("level");
			stTerrain.bCanAttack = (loader.GetIntByName("canAttack") == 1);
			stTerrain.bHide = (loader.GetIntByName("hide") == 1);
            stTerrain.bGameoverOnDestory = (loader.GetIntByName("gameoverOnDestory") == 1);
			m_dicTerrains.Add(stTerrain.nID, stTerrain);

		}
	}
	public ST_Terrain GetTerrain(int nID)
	{
		ST_Terrain stRetTerrain = null;
		if (m_dicTerrains.TryGetValue(nID, out stRetTerrain))
		{
		}
		return stRetTerrain;
	}

	/// <summary>
	/// The integer `type` column is cast straight to `EM_PropType`, so a number with no enum member
	/// is kept as an unnamed value rather than rejected.
	/// </summary>
	public void LoadProp(CTBLLoader loader)
	{
		for (int i = 0; i < loader.GetLineCount(); i++)
		{
			loader.GotoLineByIndex(i);
			ST_Prop stProp = new ST_Prop();
			stProp.nID = loader.GetIntByName("id");
			stProp.emType = (EM_PropType)loader.GetIntByName("type");
			stProp.strParam = loader.GetStringByName("param");
			stProp.strResources = loader.GetStringByName("resources");
			stProp.strSelfText = loader.GetStringByName("selfText");
			stProp.strEnemyText = loader.GetStringByName("enemyText");
			m_dicProps.Add(stProp.nID, stProp);

		}
	}
	/// <summary>
	/// Returns null for an unknown prop ID.
	/// </summary>
	public ST_Prop GetPropByID(int nID)
	{
		ST_Prop stRetProp = null;
		if (m_dicProps.TryGetValue(nID, out stRetProp))
		{
		}
		return stRetProp;
	}

	/// <summary>
	/// The `Reward` column holds `Step` entries separated by ';'. Each entry is parsed by
	/// `Expression` into the matching slot, but only when the two counts agree. `m_nMaxChapter` is
	/// updated to the largest ID seen.
	/// </summary>
	public void LoadChapter(CTBLLoader loader)
	{
		for (int i = 0; i < loader.GetLineCount(); i++)
		{
			loader.GotoLineByIndex(i);
			ST_Chapter stChapter = new ST_Chapter();
			stChapter.nID = loader.GetIntByName("id");
			stChapter.szName = loader.GetStringByName("Name");
			stChapter.szTexture = loader.GetStringByName("Texture");

			stChapter.aryReward = new Reward[loader.GetIntByName("Step")];
			string[] arrRipStr = loader.GetStringByName("Reward").Split(';');
			if (arrRipStr != null && arrRipStr.Length == stChapter.aryReward.Length)
			{
				for (int j=0; j<arrRipStr.Length; j++)
				{
					Expression(arrRipStr[j], out stChapter.aryReward[j]);
				}
			}

			m_nMaxChapter = System.Math.Max(m_nMaxChapter, stChapter.nID);
			m_dicChapter.Add(stChapter.nID, stChapter);
		}

	}

	/// <summary>
	/// Parses one entry like "50,coin#200" into progress 50, a coin item, and count 200. A missing
	/// or leading comma leaves progress at 0 and parsing starts at index 0. The entry needs a '#'
	/// after the comma, because the item text is cut between the comma and '#'.
	/// </summary>
	void Expression(string str, out Reward reward)
	{
		reward = new Reward();
		//str 进度,资源#数量
		//解析进度
		int nFirstPos = 0;
		// `IndexOf` returns -1 when there is no comma, which makes `nFirstPos` 0 below.
		int nJinComma = str.IndexOf(',');
		if (nJinComma > 0)
		{
			int.TryParse(str.Substring(0, nJinComma), out reward.nProgress);
		}

		nFirstPos = nJinComma + 1;
		//解析出道具id
		int nJingSign = str.IndexOf('#', nFirstPos);
		string strTmp = str.Substring(nFirstPos, nJingSign - nFirstPos);
		// The three literal names map to shared currency text and the fixed common-icon IDs 200,
		// 201 and 202.
		if (strTmp == "coin")
		{
			reward.strItemDes = CStringMgr.GetSString(CStringMgr.CONTENT.Common_Money);
			reward.nComIcon = 200;
		}
		else if (strTmp == "cash")
		{
			reward.strItemDes = CStringMgr.GetSString(CStringMgr.CONTENT.Common_Diamond);
			reward.nComIcon = 201;
		}
		else if (strTmp == "sp")
		{
			reward.strItemDes = CStringMgr.GetSString(CStringMgr.CONTENT.Common_Sp);
			reward.nComIcon = 202;
		}
		else 
		{
			int nItemTempId;
			// A non-numeric item leaves `nItemTempId` at 0, which then takes the bag-prop path and
			// usually finds nothing.
			int.TryParse(strTmp, out nItemTempId);
			// IDs above 10000 whose integer division by 100000 is 0 (that is, up to 99999) are
			// treated as equipment. For example, 12345 counts as equipment, while 100001 or 500
			// counts as a bag prop. When no row is found, the description and icon stay unset.
			if (nItemTempId > 10000 && nItemTempId/100000 == 0)
			{
				//道具是装备
				ST_Equip taskEquip = CTBLInfo.Inst.GetEquip(nItemTempId);
				if (taskEquip != null)
				{
					reward.strItemDes = taskEquip.strName;
					reward.nComIcon = taskEquip.nIcon;
				}
			}
			else
			{
				//其余的是背包道具
				ST_BagProp taskBagProp = GetBagProp(nItemTempId);
				if (taskBagProp != null)
				{
					reward.strItemDes = taskBagProp.strName;
					reward.nComIcon = taskBagProp.nIconID;
				}
			}
		}

		nFirstPos = nJingSign + 1;
		//解析出数量
		int.TryParse(str.Substring(nFirstPos), out reward.nNum);
	}
	
	public ST_Chapter GetChapter(int nID)
	{
		ST_Chapter stRetChapter = null;
		if (m_dicChapter.TryGetValue(nID, out stRetChapter))
		{
		}
		return stRetChapter;
	}
    //获得当前章节数
	public int GetMaxChapterCount()
    {
        return m_nMaxChapter;
    }
	
	/// <summary>
	/// Stage targets are keyed by ID, with the integer `type` column cast to `TargetType`.
	/// </summary>
	public void LoadStageTarget(CTBLLoader loader)
	{
		for (int i = 0; i < loader.GetLineCount(); i++)
		{
			loader.GotoLineByIndex(i);
			ST_StageTarget stStageTarget = new ST_StageTarget();
			stStageTarget.nID = loader.GetIntByName("id");
			stStageTarget.nType = (TargetType)loader.GetIntByName("type");
			stStageTarget.nRate = loader.GetIntByName("rate");
			stStageTarget.strTargetDes = loader.GetStringByName("targetDes");
			m_dicStageTarget.Add(stStageTarget.nID, stStageTarget);
		}

	}
	
	/// <summary>
	/// Returns null for an unknown target ID.
	/// </summary>
	public ST_StageTarget GetStageTarget(int id)
	{
		ST_StageTarget stRetStageTarget = null;
		m_dicStageTarget.TryGetValue(id, out stRetStageTarget);		
		return stRetStageTarget;
	}
	
	/// <summary>
	/// For each stage row, the loader opens the terrain and enemy files named in that row, counts
	/// enemies per tank ID, and reads the remaining columns. It then routes the stage by the sign
	/// of its ID. For example, enemy entries with tank IDs 5, 5 and 7 give `enemyCount` {5: 2, 7:
	/// 1}.
	/// </summary>
	public void LoadStage(CTBLLoader loader)
	{
		for (int i = 0; i < loader.GetLineCount(); i++)
		{
			loader.GotoLineByIndex(i);
			ST_Stage stStage = new ST_Stage();
			stStage.nID = loader.GetIntByName("id");
			stStage.strStageRes = loader.GetStringByName("stageRes");
			stStage.strTerrainFile = loader.GetStringByName("terrainFile");
			stStage.strEnemyFile = loader.GetStringByName("enemyFile");
			stStage.nEnemyLimit = loader.GetIntByName("enemyLimit");
			// These calls must run after `strTerrainFile` and `strEnemyFile` are set, because they
			// read the files those fields name.
			stStage.arrStageTerrains = LoadStageTerrain(stStage);
			stStage.arrStageEnemy = LoadStageEnemy(stStage);
			stStage.nSteady = loader.GetIntByName("Steady");
			stStage.nBossNum = loader.GetIntByName("BossNum");
			for (int j = 0; j < stStage.arrStageEnemy.Length; ++j )
			{
				if (!stStage.enemyCount.ContainsKey(stStage.arrStageEnemy[j].nTankID))
				{
					stStage.enemyCount.Add(stStage.arrStageEnemy[j].nTankID, 1);
				}
				else
				{
					stStage.enemyCount[stStage.arrStageEnemy[j].nTankID]++;
				}
			}
			stStage.nChapter = loader.GetIntByName("Chapter");
            stStage.nStage = loader.GetIntByName("Stage");
            //关卡格子过关区域
			stStage.nProgress = loader.GetIntByName("Progress");
			stStage.emType = (EM_StageType)loader.GetIntByName("Type");
			stStage.nLev = loader.GetIntByName("Lev");
			// The `ICU` column is stored in `nAIRotate`.
			stStage.nAIRotate = loader.GetIntByName("ICU");
			stStage.nCombat = loader.GetIntByName("Combat");
			stStage.strIconName = loader.GetStringByName("iconName");
			stStage.strLockIconName = loader.GetStringByName("lockiconName");
			stStage.aryTarget[0] = loader.GetIntByName("Target1");
			stStage.aryTarget[1] = loader.GetIntByName("Target2");
			stStage.aryTarget[2] = loader.GetIntByName("Target3");
			// `nEndBorder` holds the finish area as [Xstart, Xend, Ystart, Yend].
			stStage.nEndBorder[0] = loader.GetIntByName("Xstart");
			stStage.nEndBorder[1] = loader.GetIntByName("Xend");
			stStage.nEndBorder[2] = loader.GetIntByName("Ystart");
			stStage.nEndBorder[3] = loader.GetIntByName("Yend");
            //关卡信息
            stStage.arrQuestInfo = new ST_QuestInfo[2];
			// Two quests per stage, read from `Quest1*` and `Quest2*` columns into indexes 0 and
			// 1.
			for (int j = 1; j <= 2; j++)
			{
				stStage.arrQuestInfo[j-1] = new CTBLInfo.ST_QuestInfo();				
				stStage.arrQuestInfo[j-1].szQuestDes = loader.GetStringByName(string.Format("Quest{0}Des", j));		
				stStage.arrQuestInfo[j-1].nMoney = loader.GetIntByName(string.Format("Quest{0}Money", j));
				stStage.arrQuestInfo[j-1].nGold = loader.GetIntByName(string.Format("Quest{0}Gold", j));
			}

			// IDs of 0 or more are normal stages, indexed by ID and appended to their chapter's
			// list. Negative IDs go only into the PVP pool.
			if (stStage.nID >= 0)
			{
				m_dicStages.Add(stStage.nID, stStage);
				List<ST_Stage> lstStages = null;
				if (m_dicChapterStage.TryGetValue(stStage.nChapter, out lstStages))
				{
					lstStages.Add(stStage);
				}
				else
				{
					lstStages = new List<ST_Stage>();
					lstStages.Add(stStage);
					m_dicChapterStage.Add(stStage.nChapter, lstStages);
				}
			}
			else
			{
				m_dicPVPStages.Add(stStage.nID, stStage);
			}
		}
	}
	/// <summary>
	/// Reads one stage's terrain file, one array slot per line. A null stage yields an empty array,
	/// and the file path is logged before loading.
	/// </summary>
	private ST_StageTerrain[] LoadStageTerrain(ST_Stage stage)
	{
		if (stage == null)
		{
			return new ST_StageTerrain[0];
		}
		CTBLLoader loader = new CTBLLoader();
		Debug.Log(stage.strTerrainFile);
		loader.LoadFromFile(stage.strTerrainFile);
		int nLineCount = loader.GetLineCount();
		ST_StageTerrain[] arrStageTerrain = new ST_StageTerrain[nLineCount];
		for (int i = 0; i < nLineCount; i++)
		{
			loader.GotoLineByIndex(i);
			arrStageTerrain[i] = new ST_StageTerrain();
			arrStageTerrain[i].nID = loader.GetIntByName("id");
			arrStageTerrain[i].nX = loader.GetIntByName("x");
			arrStageTerrain[i].nY = loader.GetIntByName("y");
			arrStageTerrain[i].nTerrainID = loader.GetIntByName("terrainID");
		}
		return arrStageTerrain;
	}
	/// <summary>
	/// Same pattern as the terrain reader, but over the stage's enemy file. A null stage yields an
	/// empty array.
	/// </summary>
	private ST_StageEnemy[] LoadStageEnemy(ST_Stage stage)
	{
		if (stage == null)
		{
			return new ST_StageEnemy[0];
		}
		CTBLLoader loader = new CTBLLoader();
		loader.LoadFromFile(stage.strEnemyFile);
		int nLineCount = loader.GetLineCount();
		ST_StageEnemy[] arrStageEnemy = new ST_StageEnemy[nLineCount];
		for (int i = 0; i < nLineCount; i++)
		{
			loader.GotoLineByIndex(i);
			arrStageEnemy[i] = new ST_StageEnemy();
			arrStageEnemy[i].nID = loader.GetIntByName("id");
			arrStageEnemy[i].nX = loader.GetIntByName("x");
			arrStageEnemy[i].nY = loader.GetIntByName("y");
			arrStageEnemy[i].nTankID = loader.GetIntByName("tankID");
			arrStageEnemy[i].nLevel = loader.GetIntByName("level");
			arrStageEnemy[i].nWaitMillisecond = loader.GetIntByName("waitMillisecond");
			arrStageEnemy[i].nDropPropID = loader.GetIntByName("dropPropID");
		}
		return arrStageEnemy;
	}
	/// <summary>
	/// Copies the PVP pool to a list and picks an index in [0, Count), since Unity's integer
	/// `Random.Range` excludes its upper bound.
	/// </summary>
	public ST_Stage GetPVPStage()
	{
		return m_dicPVPStages.ToList()[UnityEngine.Random.Range(0, m_dicPVPStages.Count)].Value;
	}
	/// <summary>
	/// Looks up only non-negative stage IDs; PVP stages are not in this dictionary.
	/// </summary>
	public ST_Stage GetStageByID(int nID)
	{
		ST_Stage stRetStage = null;
		if (m_dicStages.TryGetValue(nID, out stRetStage))
		{
		}
		return stRetStage;
	}
	public void GetStageTerrains(int nID)
	{
	}

	/// <summary>
	/// Returns the stored list itself, in file order, or null for a chapter with no stages.
	/// </summary>
	public List<ST_Stage> GetChapterStage(int nChapter)
	{
		List<ST_Stage> lstStages = null;
		if (m_dicChapterStage.TryGetValue(nChapter, out lstStages))
		{

		}
		return lstStages;
	}
	
	/// <summary>
	/// Player-tank rows are kept in a list in file order, so repeated IDs are allowed here.
	/// </summary>
	public void LoadPlayerTankInfo(CTBLLoader loader)
	{
		for (int i = 0; i < loader.GetLineCount(); i++)
		{
			loader.GotoLineByIndex(i);
			ST_PlayerTank stPlayerTank = new ST_PlayerTank();
			stPlayerTank.nID = loader.GetIntByName("id");
			stPlayerTank.nCost = loader.GetIntByName("cost");
			stPlayerTank.nCostDiamond = loader.GetIntByName("costDiamond");
			stPlayerTank.nCostCash = loader.GetIntByName("costCash");
			stPlayerTank.nMaxStar = loader.GetIntByName("MaxStar");
			stPlayerTank.nCostType = loader.GetIntByName("costtype");
			m_listPlayerTank.Add(stPlayerTank);
		}
		
	}
	
	public List<ST_PlayerTank> GetPlayerTankList()
	{
		return m_listPlayerTank;
	}
	
	/// <summary>
	/// Linear scan that returns the first row with a matching ID, or null.
	/// </summary>
	public ST_PlayerTank GetPlayerTank(int nID)
	{
		ST_PlayerTank stPlayerTank  = null;
		foreach (ST_PlayerTank st in m_listPlayerTank)
		{
			if (st.nID == nID)
			{
				stPlayerTank = st;
				break;
			}
		}
		
		return stPlayerTank;
	}
	
	/// <summary>
	/// Rows are keyed by combo count `num`, and the largest count is tracked for the fallback in
	/// `GetCombo`. A repeated `num` throws on `Add`.
	/// </summary>
	public void LoadCombo(CTBLLoader loader)
	{
		for (int i = 0; i < loader.GetLineCount(); i++)
		{
			loader.GotoLineByIndex(i);
			ST_Combo stCombo = new ST_Combo();
			stCombo.nNum = loader.GetIntByName("num");
			stCombo.nScore = loader.GetIntByName("score");
			//防止nNum乱改，取最大值
			m_nMaxCombo = System.Math.Max(m_nMaxCombo, stCombo.nNum);
			m_dicCombo.Add(stCombo.nNum, stCombo);
			
		}
		
	}
	
	/// <summary>
	/// Any count missing from the table, whether above the largest count or a gap, returns the row
	/// for the largest count. For example, with rows 1–10, `GetCombo(15)` returns row 10. An empty
	/// table gives null.
	/// </summary>
	public ST_Combo GetCombo(int nNum)
	{
		ST_Combo stCombo  = null;
		if (!m_dicCombo.TryGetValue(nNum, out stCombo))
		{
			//如果没有，则是超过最大值
			m_dicCombo.TryGetValue(m_nMaxCombo, out stCombo);
		}
		return stCombo;
	}
	
	public void LoadPlayerIcon(CTBLLoader loader)
	{
		for (int i = 0; i < loader.GetLineCount(); i++)
		{
			loader.GotoLineByIndex(i);
			ST_PlayerIcon stPlayerIcon = new ST_PlayerIcon();
			stPlayerIcon.nID = loader.GetIntByName("id");
			stPlayerIcon.szIcon = loader.GetStringByName("Icon");
			stPlayerIcon.nTank = loader.GetIntByName("LockTank");
			m_dicPlayerIcon.Add(stPlayerIcon.nID, stPlayerIcon);
		}
	}

	public ST_PlayerIcon GetPlayerIcon(int nID)
	{
		ST_PlayerIcon stPlayerIcon = null;
		if (!m_dicPlayerIcon.TryGetValue(nID, out stPlayerIcon))
		{
		}
		return stPlayerIcon;
	}

	/// <summary>
	/// Builds a new list of every icon whose `LockTank` column equals the given tank ID. The list
	/// is empty when none match.
	/// </summary>
	public List<ST_PlayerIcon> GetIconsByTank( int nTankID )
	{
		List<ST_PlayerIcon> lstIcons = new List<ST_PlayerIcon>();
		foreach (ST_PlayerIcon icon in m_dicPlayerIcon.Values)
		{
			if (icon.nTank == nTankID)
			{
				lstIcons.Add(icon);
			}
		}
		return lstIcons;
	}
	
	/// <summary>
	/// Name rows are keyed by `ID`, and each row holds both a family name and a given name.
	/// </summary>
	public void LoadRandomName(CTBLLoader loader)
	{
		for (int i = 0; i < loader.GetLineCount(); i++)
		{
			loader.GotoLineByIndex(i);
			ST_Name stPlayerName = new ST_Name();
			stPlayerName.nID = loader.GetIntByName("ID");
			stPlayerName.szSurName = loader.GetStringByName("FamilyName");
			stPlayerName.szName = loader.GetStringByName("Name");
			m_dicName.Add(stPlayerName.nID, stPlayerName);
			
		}
	}

	public ST_Name GetNameInfo(int nID)
	{
		ST_Name stPlayerName = null;
		if (!m_dicName.TryGetValue(nID, out stPlayerName))
		{
		}
		return stPlayerName;
	}

	/// <summary>
	/// The family name and the given name come from two separate random IDs, so a result usually
	/// mixes two rows. Each ID is drawn with Unity's integer `Random.Range(1, Count)`, whose upper
	/// bound is exclusive.
	/// </summary>
	public string GetRandomName()
	{
		string szFirstName = string.Empty;
		string szSecondName = string.Empty;
		int nValue = UnityEngine.Random.Range(1, m_dicName.Count);
		ST_Name stName = GetNameInfo(nValue);
		szFirstName = stName.szSurName;

		nValue = UnityEngine.Random.Range(1, m_dicName.Count);
		ST_Name stThirdName = GetNameInfo(nValue);
		szSecondName = stThirdName.szName;

		return szFirstName + szSecondName;
	}

	/// <summary>
	/// Rows with a weight of 0 or less are skipped. Each kept row stores the running total so far,
	/// so weights 3 then 5 are stored as 3 and 8. A repeated `EnemyID` throws on `Add`.
	/// </summary>
	private void LoadPVPEnemys(CTBLLoader loader)
	{
		int nTotalWeight = 0;
		for (int i = 0; i < loader.GetLineCount(); i++)
		{
			loader.GotoLineByIndex(i);
			ST_PVPEnemy stPVPEnemy = new ST_PVPEnemy();
			stPVPEnemy.nEnemyID = loader.GetIntByName("EnemyID");
			stPVPEnemy.nLevel = loader.GetIntByName("Level");
			stPVPEnemy.nDropPropID = loader.GetIntByName("DropPropID");
			int nWeight = loader.GetIntByName("Weight");
			if (nWeight <= 0)
			{
				continue;
			}
			nTotalWeight += nWeight;
			stPVPEnemy.nWeight = nTotalWeight;
			m_dicPvpEnemys.Add(stPVPEnemy.nEnemyID, stPVPEnemy);
		}
	}
	/// <summary>
	/// The draw is an integer in [0, nMax), and the first entry whose running total is above
	/// that draw is returned, so each entry wins as many draws as its weight. When the table is
	/// empty, this returns null.
	/// </summary>
	public ST_PVPEnemy GetPVPEnemy()
	{
		int nMax = 0;
		foreach (ST_PVPEnemy st in m_dicPvpEnemys.Values)
		{
			nMax = System.Math.Max(nMax, st.nWeight);
		}
		int nRound = UnityEngine.Random.Range(0, nMax);
		foreach (ST_PVPEnemy st in m_dicPvpEnemys.Values)
		{
			if(st.nWeight > nRound)
				return st;
		}
		return null;
	} 

	/// <summary>
	/// Wingman rows are keyed by `id`, and a repeated ID throws on `Add`.
	/// </summary>
	private void LoadWingman( CTBLLoader loader )
	{
		for (int i = 0; i < loader.GetLineCount(); i++)
		{
			loader.GotoLineByIndex(i);
			ST_Wingman stWingman = new ST_Wingman();
			stWingman.nId = loader.GetIntByName("id");
			stWingman.nBaseID = loader.GetIntByName("baseID");
			stWingman.nNextID = loader.GetIntByName("nextID");
			stWingman.nNextNeedExp = loader.GetIntByName("nextNeedExp");
			stWingman.nProvideExp = loader.GetIntByName("provideExp");
			stWingman.nMaxLevel = loader.GetIntByName("maxLevel");
			stWingman.nLevelUpNeedCoin = loader.GetIntByName("levelUpNeedCoin");
			stWingman.nLevelUpNeedCoinAdt = loader.GetIntByName("levelUpNeedCoinAdt");
			stWingman.nCombat = loader.GetIntByName("combat");
			stWingman.nCombatLvUp = loader.GetIntByName("combatLvUp");
			stWingman.strName = loader.GetStringByName("name");
			stWingman.nIconID = loader.GetIntByName("iconID");
			stWingman.nTankID = loader.GetIntByName("tankID");
			stWingman.nSellCoin = loader.GetIntByName("sellCoin");
			m_dicWingmanConfig.Add(stWingman.nId, stWingman);
		}
	}

	/// <summary>
	/// Returns null for an unknown wingman ID.
	/// </summary>
	public ST_Wingman GetWingman(int nID)
	{
		ST_Wingman stRet = null;
		if (m_dicWingmanConfig.TryGetValue(nID, out stRet))
		{

		}
		return stRet;
	}

	/// <summary>
	/// Equipment rows are keyed by `id`, with `type` cast to `EM_EquipType`. This table must load
	/// before `Chapter`, because `Expression` calls `GetEquip`.
	/// </summary>
	private void LoadEquip( CTBLLoader loader )
	{
		for (int i = 0; i < loader.GetLineCount(); i++)
		{
			loader.GotoLineByIndex(i);
			ST_Equip stEquip = new ST_Equip();
			stEquip.nId = loader.GetIntByName("id");
			stEquip.nBaseID = loader.GetIntByName("baseID");
			stEquip.nNextID = loader.GetIntByName("nextID");
			stEquip.nNextNeedExp = loader.GetIntByName("nextNeedExp");
			stEquip.nProvideExp = loader.GetIntByName("provideExp");
			stEquip.nMaxLevel = loader.GetIntByName("maxLevel");
			stEquip.nLevelUpNeedCoin = loader.GetIntByName("levelUpNeedCoin");
			stEquip.nLevelUpNeedCoinAdt = loader.GetIntByName("levelUpNeedCoinAdt");
			stEquip.nCombat = loader.GetIntByName("combat");
			stEquip.nCombatLvUp = loader.GetIntByName("combatLvUp");
			stEquip.strName = loader.GetStringByName("name");
			stEquip.nIcon = loader.GetIntByName("icon");
			stEquip.nQuality = loader.GetIntByName("quality");
			stEquip.emType = (EM_EquipType)loader.GetIntByName("type");
			stEquip.fAtk = loader.GetFloatByName("atk");
			stEquip.fHp = loader.GetFloatByName("hp");
			stEquip.fAtkSpeed = loader.GetFloatByName("atkSpeed");
			stEquip.fMoveSpeed = loader.GetFloatByName("moveSpeed");
			stEquip.fAtkAdt = loader.GetFloatByName("atkAdt");
			stEquip.fHpAdt = loader.GetFloatByName("hpAdt");
			stEquip.fAtkSpeedAdt = loader.GetFloatByName("atkSpeedAdt");
			stEquip.fMoveSpeedAdt = loader.GetFloatByName("moveSpeedAdt");
			stEquip.nSkillID = loader.GetIntByName("skillID");
			stEquip.strComment = loader.GetStringByName("comment");
			stEquip.strDescription = loader.GetStringByName("description");
			stEquip.strNextDescription = loader.GetStringByName("nextDescription");
			stEquip.nSortID = loader.GetIntByName("sortID");
			m_dicEquips.Add(stEquip.nId, stEquip);
		}
	}

	/// <summary>
	/// Returns null for an unknown equipment ID.
	/// </summary>
	public ST_Equip GetEquip(int nID)
	{
		ST_Equip stRet = null;
		if (!m_dicEquips.TryGetValue(nID, out stRet))
		{

		}
		return stRet;
	}

	/// <summary>
	/// Skill rows are keyed by `id`. `canTriggerNext` is true only for exactly 1, and both enum
	/// columns are cast from integers.
	/// </summary>
	void LoadSkill( CTBLLoader loader )
	{
		for (int i = 0; i < loader.GetLineCount(); i++)
		{
			loader.GotoLineByIndex(i);
			ST_Skill stSkill = new ST_Skill();
			stSkill.nId = loader.GetIntByName("id");
			stSkill.strName = loader.GetStringByName("name");
			stSkill.bCanTriggerNext = (loader.GetIntByName("canTriggerNext") == 1);
			stSkill.emTriggerType = (CSkillManager.EM_TriggerType)loader.GetIntByName("triggerType");
			stSkill.strTriggerParam = loader.GetStringByName("triggerParam");
			stSkill.emType = (CSkillManager.EM_SkillType)loader.GetIntByName("type");
			stSkill.fRate = loader.GetFloatByName("rate");
			stSkill.strParams = loader.GetStringByName("params");
			stSkill.nResources = loader.GetIntByName("resources");
			stSkill.nTextSide = loader.GetIntByName("textSide");
			stSkill.strComment = loader.GetStringByName("comment");
			m_dicSkills.Add(stSkill.nId, stSkill);
		}
	}

	public ST_Skill GetSkill( int nSkillID )
	{
		ST_Skill stRet = null;
		m_dicSkills.TryGetValue(nSkillID, out stRet);
		return stRet;
	}

	/// <summary>
	/// Builds a new list of every skill with the given trigger type. The list is empty when none
	/// match.
	/// </summary>
	public List<ST_Skill> GetSkillsByTriggerType( CSkillManager.EM_TriggerType emTriggerType )
	{
		List<ST_Skill> lstRet = new List<ST_Skill>();
		foreach ( ST_Skill stSkill in m_dicSkills.Values)
		{
			if (stSkill.emTriggerType == emTriggerType)
			{
				lstRet.Add(stSkill);
			}
		}
		return lstRet;
	}

	/// <summary>
	/// Unlike the file tables, this one is not loaded by `Init`. The dictionary is cleared first,
	/// so each call replaces the previous contents, and a repeated ID within one array throws on
	/// `Add`.
	/// </summary>
	public void LoadCrusadeFromJSON(JSONArray jArr)
	{
		m_dicCrusade.Clear();
		for (int i = 0; i < jArr.Count; ++i)
		{
			ST_Crusade CrusadeTemp = new ST_Crusade();
			CrusadeTemp.nId = jArr[i]["id"].AsInt;
			CrusadeTemp.nCoin = jArr[i]["coin"].AsInt;
			CrusadeTemp.nCash = jArr[i]["cash"].AsInt;
			CrusadeTemp.nStageMin = jArr[i]["stageMin"].AsInt;
			CrusadeTemp.nStageMax = jArr[i]["stageMax"].AsInt;
			CrusadeTemp.bIsChest = jArr[i]["isChest"].AsInt == 1;
			CrusadeTemp.strIncomeStr = jArr[i]["incomeStr"].Value;
			m_dicCrusade.Add(CrusadeTemp.nId, CrusadeTemp);
		}
	}

	/// <summary>
	/// Returns null when the crusade ID is absent or the JSON has not been loaded.
	/// </summary>
	public ST_Crusade GetCrusade( int nID )
	{
		ST_Crusade cRet = null;
		m_dicCrusade.TryGetValue(nID, out cRet);
		return cRet;
	}

	public void LoadCommonIcon( CTBLLoader loader )
	{
		for (int i = 0; i < loader.GetLineCount(); i++)
		{
			loader.GotoLineByIndex(i);
			ST_CommonIcon stIcon = new ST_CommonIcon();
			stIcon.nId = loader.GetIntByName("id");
			stIcon.szName = loader.GetStringByName("Name");
			stIcon.szIcon = loader.GetStringByName("Icon");
			stIcon.szAltas = loader.GetStringByName("Altas");
			stIcon.szTexture = loader.GetStringByName("Texture");
			m_dicCommonIcon.Add(stIcon.nId, stIcon);		
		}
	}
	public ST_CommonIcon GetCommonIcon(int nID)
	{
		ST_CommonIcon stRet = null;
		m_dicCommonIcon.TryGetValue(nID, out stRet);
		return stRet;
	}

	/// <summary>
	/// Bag-prop rows are keyed by `id`. This table must load before `Chapter`, because `Expression`
	/// calls `GetBagProp`.
	/// </summary>
	public void LoadBagProp( CTBLLoader loader )
	{
		for (int i = 0; i < loader.GetLineCount(); i++)
		{
			loader.GotoLineByIndex(i);
			ST_BagProp stBagProp = new ST_BagProp();
			stBagProp.nID = loader.GetIntByName("id");
			stBagProp.nType = loader.GetIntByName("type");
			stBagProp.strName = loader.GetStringByName("name");
			stBagProp.nIconID = loader.GetIntByName("iconID");
			m_dicBagProps.Add(stBagProp.nID, stBagProp);
		}
	}
	public ST_BagProp GetBagProp(int nID)
	{
		ST_BagProp stRet = null;
		m_dicBagProps.TryGetValue(nID, out stRet);
		return stRet;
	}

	/// <summary>
	/// `isCoin` is true only when the column is exactly 1. `applyBattleType` is kept as a raw
	/// integer for bit tests in `GetSupplysByType`.
	/// </summary>
	public void LoadSupply( CTBLLoader loader )
	{
		for (int i = 0; i < loader.GetLineCount(); i++)
		{
			loader.GotoLineByIndex(i);
			ST_Supply stSupply = new ST_Supply();
			stSupply.nID = loader.GetIntByName("id");
			stSupply.strName = loader.GetStringByName("name");
			stSupply.nIconID = loader.GetIntByName("iconID");
			stSupply.bIsCoin = loader.GetIntByName("isCoin") == 1;
			stSupply.nPrice = loader.GetIntByName("price");
			stSupply.nType = loader.GetIntByName("type");
			stSupply.fSupplyValue = loader.GetFloatByName("supplyValue");
			stSupply.nApplyBattleType = loader.GetIntByName("applyBattleType");
			stSupply.strComment = loader.GetStringByName("comment");
			m_dicSupplys.Add(stSupply.nID, stSupply);
		}
	}
	public ST_Supply GetSupply(int nID)
	{
		ST_Supply stRet = null;
		m_dicSupplys.TryGetValue(nID, out stRet);
		return stRet;
	}
	/// <summary>
	/// A supply matches when every bit of `type` is set in its `nApplyBattleType`. For example, 3
	/// &amp; 2 == 2, so a supply with 3 matches type 2. A type of 0 matches every supply.
	/// </summary>
	public List<ST_Supply> GetSupplysByType(CPlayerInfo.EM_SupplyBattleType type)
	{
		List<ST_Supply> lstRet = new List<ST_Supply>();
		foreach ( ST_Supply supply in m_dicSupplys.Values )
		{
			if ( ( supply.nApplyBattleType & (int)type ) == ( (int)type ) )
			{
				lstRet.Add(supply);
			}
		}
		return lstRet;
	}
}
