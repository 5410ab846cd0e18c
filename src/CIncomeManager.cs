/*
 * Turns reward data into a CIncomeObj and, for JSON rewards, applies it to the player. Both
 * unpackIncome overloads only parse. The JSON form keeps currency totals and the raw equip, prop
 * and supply nodes, while the string form fills currency totals and an id-to-count table.
 * sendIncome unpacks first, then adds currencies, equipment, bag props and supplies to
 * CPlayerInfo, and returns the parsed object.
 */
using System;
using System.Collections.Generic;

using UnityEngine;

//战斗奖励和购买等获取物品的管理，物品的统一的分析
public class CIncomeManager
{
    private const string INCOME_TYPE_COIN = "coin";
    private const string INCOME_TYPE_CASH = "cash";
    private const string INCOME_TYPE_SP = "sp";

    //修改信息并且跳板类型.
    public static CIncomeObj sendIncome(JSONNode json)
    {
        CIncomeObj income = unpackIncome(json);

        // The balance-changed callback runs only when some currency actually changed, not for
        // item-only rewards.
        if (income.nSP != 0 || income.nCoin != 0 || income.nCash != 0)
        {
            CPlayerInfo.Instance.m_pBaseInfo.nMoney += income.nCoin;
            CPlayerInfo.Instance.m_pBaseInfo.nGold += income.nCash;
            CPlayerInfo.Instance.SP += income.nSP;
            //更新UI
            if (CPlayerInfo.Instance.m_dlgBaseInfo != null)
            {
                CPlayerInfo.Instance.m_dlgBaseInfo();
            }
        }
        if (income.listEquips.Count > 0)
        {
            for (int i = 0; i < income.listEquips.Count; ++i)
            {
                JSONNode node = income.listEquips[i];
                // Each equip node supplies its own tid, equipID, level, exp and isActive, and the
                // item counts as active only when isActive equals 1.
                CPlayerInfo.Instance.AddEquip(node["tid"].Value, node["equipID"].AsInt, node["level"].AsInt, node["exp"].AsInt, node["isActive"].AsInt == 1);
            }
        }

        if (income.listProps.Count > 0)
        {
            for (int i = 0; i < income.listProps.Count; ++i)
            {
                JSONNode node = income.listProps[i];
                CPlayerInfo.Instance.AddBagProp(node["propID"].AsInt, node["num"].AsInt);
            }
        }

        if (income.listSupplys.Count > 0)
        {
            for (int i = 0; i < income.listSupplys.Count; ++i)
            {
                JSONNode node = income.listSupplys[i];
                CPlayerInfo.Instance.AddSupply(node["supplyID"].AsInt, node["num"].AsInt);
            }
        }

        return income;
    }

    public static CIncomeObj unpackIncome(JSONNode json)
    {
        CIncomeObj income = new CIncomeObj();
        // Currency totals are read from the keys named by the three constants: coin, cash and sp.
        income.nCoin += json[INCOME_TYPE_COIN].AsInt;
        income.nCash += json[INCOME_TYPE_CASH].AsInt;
        income.nSP += json[INCOME_TYPE_SP].AsInt;

        // The three arrays are copied node by node without interpretation; sendIncome and ToString
        // read their fields later.
        JSONArray arrEquips = json["equips"].AsArray;
        for (int i = 0; i < arrEquips.Count; ++i)
        {
            income.listEquips.Add(arrEquips[i]);
        }

        JSONArray arrProps = json["props"].AsArray;
        for (int i = 0; i < arrProps.Count; ++i)
        {
            income.listProps.Add(arrProps[i]);
        }

        JSONArray arrSupplys = json["supplys"].AsArray;
        for (int i = 0; i < arrSupplys.Count; ++i)
        {
            income.listSupplys.Add(arrSupplys[i]);
        }
        return income;
    }

    static public CIncomeObj unpackIncome(string incomeStr)
    {
        CIncomeObj income = new CIncomeObj();

        // The input is a ';'-separated list of key#value fields. For example,
        // 'coin#100;12#3;cash#5;12#2' gives nCoin 100, nCash 5 and dicObjs[12] = 5, because
        // repeated ids and repeated currency fields add up.
        string[] totalFields = incomeStr.Split(new char[] { ';' }, System.StringSplitOptions.RemoveEmptyEntries);
        foreach (string field in totalFields)
        {
            if (field.StartsWith("coin#"))
            {
                // Replace strips the prefix, so what remains must be an integer or Parse throws.
                int nCoin = int.Parse(field.Replace("coin#", string.Empty));
                income.nCoin += nCoin;
            }
            else if (field.StartsWith("cash#"))
            {
                int nCash = int.Parse(field.Replace("cash#", string.Empty));
                income.nCash += nCash;
            }
            else if (field.StartsWith("sp#"))
            {
                int nSP = int.Parse(field.Replace("sp#", string.Empty));
                income.nSP += nSP;
            }
            else
            {
                // Any other field must be "id#count" with whole numbers, or Parse throws; empty
                // fields, as from a trailing ';', are dropped by the split.
                string[] content = field.Split('#');
                // An id seen for the first time gets a zero entry, so the += below can add to it.
                if(!income.dicObjs.ContainsKey(int.Parse(content[0])))
                {
                    income.dicObjs.Add(int.Parse(content[0]), 0);
                }
                income.dicObjs[int.Parse(content[0])] += int.Parse(content[1]);
            }
        }

        return income;
    }
}

/// <summary>
/// Parsed reward totals: currency amounts plus either raw JSON item nodes or an id-to-count table,
/// depending on which unpack overload built the object.
/// </summary>
public class CIncomeObj
{
    public int nSP;
    public int nCoin;
    public int nCash;

    public List<JSONNode> listEquips = new List<JSONNode>();
    public List<JSONNode> listProps = new List<JSONNode>();
    public List<JSONNode> listSupplys = new List<JSONNode>();

    public Dictionary<int, int> dicObjs = new Dictionary<int,int>();

    public override string ToString()
    {
        string ret = string.Empty;
        // Lines are built in the order SP, coins, cash, props, supplies, equipment. Zero
        // currencies are skipped, and a newline is added only when text already exists, so there
        // is never a leading or trailing break.
        ret += nSP != 0 ? CStringMgr.GetSString(CStringMgr.CONTENT.Common_Sp)+":" + nSP : string.Empty;
        ret += nCoin != 0 ? (ret.Length > 0 ? "\n" : string.Empty) + CStringMgr.GetSString(CStringMgr.CONTENT.Common_Money)+":" + nCoin : string.Empty;
        ret += nCash != 0 ? (ret.Length > 0 ? "\n" : string.Empty) + CStringMgr.GetSString(CStringMgr.CONTENT.Common_Diamond)+":" + nCash : string.Empty;

        foreach (JSONNode json in listProps)
        {
            var pProp = CTBLInfo.Inst.GetBagProp(json["propID"].AsInt);
            // Props and supplies show name×count, with the count taken as the raw JSON text, while
            // equipment shows the name alone; dicObjs is not included.
            ret += (ret.Length > 0 ? "\n" : string.Empty) + pProp.strName + "×" + json["num"].Value;
        }
        foreach (JSONNode json in listSupplys)
        {
            var pSupply = CTBLInfo.Inst.GetSupply(json["supplyID"].AsInt);
            ret += (ret.Length > 0 ? "\n" : string.Empty) + pSupply.strName + "×" + json["num"].Value;
        }
        foreach (JSONNode json in listEquips)
        {
            var pEquip = CTBLInfo.Inst.GetEquip(json["equipID"].AsInt);
            ret += (ret.Length > 0 ? "\n" : string.Empty) + pEquip.strName;
        }

        return ret;
    }
}
