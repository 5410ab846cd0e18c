/*
 * Static checks that decide whether a hint should show. Three synchronous checks compare the
 * player's equipment, tanks, bag items and money in CPlayerInfo against table rows from CTBLInfo.
 * Three other methods query the server and show or hide the given tip object only when the reply
 * arrives.
 */
using System.Collections.Generic;

public class CGlobalTools
{
    /// <summary>
    /// Loops over equip types from 1 up to EM_EquipType_Max, excluding both 0 and the max value. It
    /// returns true on the first active equip that is below its table max level and whose level-up
    /// cost at its current level the player's money covers.
    /// </summary>
    public static bool AnyEquipCanLvUp()
    {
        for (int i = 1; i < (int)CTBLInfo.EM_EquipType.EM_EquipType_Max; ++i )
        {
            CTBLInfo.EM_EquipType type = (CTBLInfo.EM_EquipType)i;
            CPlayerInfo.ST_EquipInfo info = CPlayerInfo.Instance.GetActiveEquipByType(type);
            if (null != info)
            {
                CTBLInfo.ST_Equip tblInfo = CTBLInfo.Inst.GetEquip(info.nEquipID);
                if (info.nLevel < tblInfo.nMaxLevel && CPlayerInfo.Instance.Money >= tblInfo.GetLvUpCost(info.nLevel))
                {
                    return true;
                }
            }
        }

        return false;
    }

    public static bool AnyTankCanBuyOrLvUp()
    {
        // Each tank table row is checked at the player's current level if the tank is owned,
        // otherwise at level 1.
        List<CTBLInfo.ST_PlayerTank> lstDatas = CTBLInfo.Inst.GetPlayerTankList();
        foreach (CTBLInfo.ST_PlayerTank pTankInfo in lstDatas)
        {
            int nLev = 1;
            bool bHas = CPlayerInfo.Instance.HasTank(pTankInfo.nID);
            if (true == bHas)
            {
                nLev = CPlayerInfo.Instance.GetTankInfo(pTankInfo.nID).nLev;
            }

            CTBLInfo.ST_Tank pCurTank = CTBLInfo.Inst.GetTank(pTankInfo.nID, nLev);
            if (null != pCurTank)
            {
                if (true == bHas)
                {
                    // For an owned tank, the result is true when the bag holds at least nDebrisNum
                    // of that level's debris type.
                    if (pCurTank.nDebrisNum <= CPlayerInfo.Instance.GetBagPropNum(pCurTank.nDebrisType))
                    {
                        return true;
                    }
                }
                else
                {
                    // For an unowned tank, the row's nCost is compared against the bag count of
                    // the level-1 tank's debris type.
                    CTBLInfo.ST_PlayerTank pData = CTBLInfo.Inst.GetPlayerTank(pTankInfo.nID);

                    if (pData.nCost <= CPlayerInfo.Instance.GetBagPropNum(pCurTank.nDebrisType))
                    {
                        return true;
                    }
                }
            }
        }
        
        return false;
    }

    /// <summary>
    /// Only an owned tank can pass. nDebrisNum must also be above zero, so a level row that asks
    /// for 0 debris never reports true. For example, nDebrisNum 30 with 30 in the bag gives true.
    /// </summary>
    public static bool TankCanLvUp(int nID)
    {
        int nLev = 1;
        bool bHas = CPlayerInfo.Instance.HasTank(nID);
        if (true == bHas)
        {
            nLev = CPlayerInfo.Instance.GetTankInfo(nID).nLev;
            CTBLInfo.ST_Tank pCurTank = CTBLInfo.Inst.GetTank(nID, nLev);
            if (pCurTank != null && pCurTank.nDebrisNum > 0 && bHas && pCurTank.nDebrisNum <= CPlayerInfo.Instance.GetBagPropNum(pCurTank.nDebrisType))
            {
                return true;
            }
        }

        return false;
    }

    /// <summary>
    /// Returns true only when three things hold: the active equip of this type has a positive
    /// nNextID, it has reached its table max level, and GetEquipByType returns at least one entry
    /// for its emType and strTID.
    /// </summary>
    public static bool EquipCanCompose(CTBLInfo.EM_EquipType eleType)
    {
        CPlayerInfo.ST_EquipInfo _AcEquip = CPlayerInfo.Instance.GetActiveEquipByType(eleType);
        CTBLInfo.ST_Equip tbl = CTBLInfo.Inst.GetEquip(_AcEquip.nEquipID);
        if (tbl.nNextID <= 0)
        {
            return false;
        }

        if (_AcEquip.nLevel < tbl.nMaxLevel)
        {
            return false;
        }
        
        List<CPlayerInfo.ST_EquipInfo> lstEquip = CPlayerInfo.Instance.GetEquipByType(tbl.emType, _AcEquip.strTID);
        if (lstEquip.Count > 0)
        {
            return true;
        }

        return false;
    }

    /// <summary>
    /// Scans mail groups "1" to "3". Any mail whose state is not 1 shows objTip and stops the scan;
    /// if none is found, the tip is hidden.
    /// </summary>
    public static void MainCanReceive(UnityEngine.GameObject objTip)
    {
        Server.Instance.SendToPlayer("mail_list", null,
       delegate(JSONNode json)
       {
           JSONNode _mails = json["mailList"];
           for (int j = 1; j <= 3; j++)
           {
               JSONArray _tmplist = _mails[j.ToString()].AsArray;
               for (int i = 0; i < _tmplist.Count; i++)
               {
                   int _read = _tmplist[i]["state"].AsInt;
                   if (_read != 1)
                   {
                       NGUITools.SetActive(objTip, true);
                       return;                       
                   }
               }
           }
           NGUITools.SetActive(objTip, false);
       });
    }

    public static void HasFriendRequest( UnityEngine.GameObject objTip )
    {
        Server.Instance.SendToPlayer("friend_list", null,
           delegate(JSONNode json)
           {
               // The tip is shown exactly when requestList is non-empty.
               JSONArray _array = json["requestList"].AsArray;

               NGUITools.SetActive(objTip, _array.Count > 0);               
           });
    }

    public static void HasFreeDraw( UnityEngine.GameObject objTip )
    {
        Server.Instance.SendToPlayer("shop_getInfo", null,
       delegate(JSONNode json)
       {
           // Only entries with pageNum 1 are checked. The tip shows as soon as one of them has cd
           // of 0 or less.
           JSONArray _packs = json["shopItems"].AsArray;
           for (int i = 0; i < _packs.Count; i++)
           {
               JSONNode _pack = _packs[i];
               int _draw_id = _pack["pageNum"].AsInt;
               if (_draw_id == 1)
               {
                   int _cd = _pack["cd"].AsInt;
                   UnityEngine.Debug.Log(_cd);
                   if (_cd <= 0)
                   {
                       NGUITools.SetActive(objTip, true);
                       return;
                   }
               }
           }
           NGUITools.SetActive(objTip, false);
       });
    }
}
