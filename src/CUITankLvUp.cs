/*
 * Shows a tank's star level-up screen. Two CUITankLvUpSlot panels compare a shown level with the
 * one above it, the left and right arrows step the shown level between 1 and the tank's nMaxStar,
 * and two buttons upgrade with parts or with diamonds. SetCurTank stores the owned level and
 * resets the shown level to it; ShowSlot redraws the panels, arrows, costs and button state from
 * those fields. DoLvUp checks the cost locally, sends the request, and on success re-enters
 * SetCurTank with the new level. Message boxes and the shop hide the panels' tank models, and
 * their close callbacks restore them.
 */
using UnityEngine; 

public class CUITankLvUp : CUIBase
{

    public UIButton m_uiButtonClose;
    public UIButton m_uiButtonRight;
    public UIButton m_uiButtonLeft;
    public UIButton m_uiButtonLvUp;
    public UIButton m_uiButtonLvUpDiamond;
    public UILabel m_uiLabelLvUp;
    public UILabel m_uiLabelSpecial;
    public UILabel m_uiLabelLvUpDiamond;
    public UILabel m_uiLabelSpecialDiamond;
    public UISprite m_uiIconSpecial;

    // 两个槽位
    public CUITankLvUpSlot m_uiSlotPre;
    public CUITankLvUpSlot m_uiSlotNext;
    // 之前激活的战车
    protected int nCurTankID;
    // 之前战车的等级
    protected int nCurTankLev;

    // 因为要可以左右查看，当前正在显示的战车等级
    protected int nShowTankPreLev;

	void Start () {
        UIEventListener.Get(m_uiButtonLeft.gameObject).onClick = OnClickLeft;
        UIEventListener.Get(m_uiButtonRight.gameObject).onClick = OnClickRight;
        UIEventListener.Get(m_uiButtonClose.gameObject).onClick = OnClickClose;
        UIEventListener.Get(m_uiButtonLvUp.gameObject).onClick = OnClickLvUp;
        UIEventListener.Get(m_uiButtonLvUpDiamond.gameObject).onClick = OnClickLvUpDiamond;
	}
	
    /// <summary>
    /// 设置正在打开战车的ID和当前等级
    /// </summary>
    /// <param name="nId"></param>
    /// <param name="nLev"></param>
    public void SetCurTank(int nId, int nLev)
    {
        // An ID without a player-tank row leaves all state and the display unchanged.
        CTBLInfo.ST_PlayerTank info = CTBLInfo.Inst.GetPlayerTank(nId);
        if(info == null)
        {
            return;
        }
        nCurTankID = nId;
        nCurTankLev = nLev;
        // The shown level starts at the current level each time, so a successful upgrade also
        // brings the view back to the new level.
        nShowTankPreLev = nLev;

        ShowSlot(nCurTankID, nShowTankPreLev);
    }

    /// <summary>
    /// 显示槽位信息
    /// </summary>
    /// <param name="nLev"></param>
    protected void ShowSlot(int nID, int nLev)
    {
        // 读取战车信息
        CTBLInfo.ST_PlayerTank player_tank = CTBLInfo.Inst.GetPlayerTank(nID);

        // 显示第一个slot
        m_uiSlotPre.SetTankInfo(nCurTankID, nShowTankPreLev);
        // 显示第二个slot
        if (nShowTankPreLev < player_tank.nMaxStar)
        {
            // The right panel shows the next level; at nMaxStar it gets ID 0, which makes
            // CUITankLvUpSlot hide that panel.
            m_uiSlotNext.SetTankInfo(nCurTankID, nShowTankPreLev + 1);
        }
        else
        {
            m_uiSlotNext.SetTankInfo(0, 0);
        }

        // 左右按钮显示
        if(nLev <= 1)
        {
            // At level 1 only the right arrow shows, and at nMaxStar only the left one does. A
            // tank with nMaxStar 1 falls into the first case, where OnClickRight then does
            // nothing.
            NGUITools.SetActive(m_uiButtonLeft.gameObject, false);
            NGUITools.SetActive(m_uiButtonRight.gameObject, true);
        }
        else if(nLev >= player_tank.nMaxStar)
        {
            NGUITools.SetActive(m_uiButtonLeft.gameObject, true);
            NGUITools.SetActive(m_uiButtonRight.gameObject, false);
        }
        else
        {
            NGUITools.SetActive(m_uiButtonLeft.gameObject, true);
            NGUITools.SetActive(m_uiButtonRight.gameObject, true);
        }

        // The cost shown comes from the shown level's row: nDebrisNum parts of nDebrisType,
        // displayed as owned/needed such as "3/10", and nLvUpCostDiamond diamonds. A zero cost
        // hides its label.
        CTBLInfo.ST_Tank info = CTBLInfo.Inst.GetTank(nID, nLev);
        CTBLInfo.ST_BagProp propInfo = CTBLInfo.Inst.GetBagProp(info.nDebrisType);
        CTBLInfo.ST_CommonIcon iconData = CTBLInfo.Inst.GetCommonIcon(propInfo.nIconID);
        CUIManager.Inst.SetSprite(ref m_uiIconSpecial, iconData.szAltas, iconData.szIcon);

        // 设置消耗部分
        if (info.nDebrisNum > 0)
        {
            NGUITools.SetActive(m_uiLabelSpecial.gameObject, true);
            NGUITools.SetActive(m_uiIconSpecial.gameObject, true);
            m_uiLabelSpecial.text = CPlayerInfo.Instance.GetBagPropNum(info.nDebrisType) + "/" + info.nDebrisNum;
        }
        else
        {
            NGUITools.SetActive(m_uiLabelSpecial.gameObject, false);
            NGUITools.SetActive(m_uiIconSpecial.gameObject, false);
        }

        if (info.nLvUpCostDiamond > 0)
        {
            NGUITools.SetActive(m_uiLabelSpecialDiamond.gameObject, true);
            m_uiLabelSpecialDiamond.text = "" + info.nLvUpCostDiamond;
        }
        else
        {
            NGUITools.SetActive(m_uiLabelSpecialDiamond.gameObject, false);
        }

        // 升级按钮
        if (CPlayerInfo.Instance.HasTank(nCurTankID))
        {
            // Only an owned tank shown at exactly its current level, below nMaxStar, can be
            // upgraded. With current level 2 and nMaxStar 5, viewing level 1 shows the "over" text
            // with both buttons disabled, viewing 2 enables both, and viewing 3 to 5 shows the
            // upgrade text with both disabled.
            if (nLev < nCurTankLev)
            {
                m_uiButtonLvUp.isEnabled = false;
                m_uiButtonLvUpDiamond.isEnabled = false;
                m_uiLabelLvUp.text = CStringMgr.GetSString(CStringMgr.CONTENT.Common_FloorUpOver);
                m_uiLabelLvUpDiamond.text = CStringMgr.GetSString(CStringMgr.CONTENT.Common_FloorUpOver);
            }
            else if (nLev >= player_tank.nMaxStar)
            {
                m_uiButtonLvUp.isEnabled = false;
                m_uiButtonLvUpDiamond.isEnabled = false;
                m_uiLabelLvUp.text = CStringMgr.GetSString(CStringMgr.CONTENT.Common_FloorUp);
                m_uiLabelLvUpDiamond.text = CStringMgr.GetSString(CStringMgr.CONTENT.Common_FloorUp);
            }
            else if (nLev == nCurTankLev)
            {
                m_uiButtonLvUp.isEnabled = true;
                m_uiButtonLvUpDiamond.isEnabled = true;
                m_uiLabelLvUp.text = CStringMgr.GetSString(CStringMgr.CONTENT.Common_FloorUp);
                m_uiLabelLvUpDiamond.text = CStringMgr.GetSString(CStringMgr.CONTENT.Common_FloorUp);
            }
            else
            {
                m_uiButtonLvUp.isEnabled = false;
                m_uiButtonLvUpDiamond.isEnabled = false;
                m_uiLabelLvUp.text = CStringMgr.GetSString(CStringMgr.CONTENT.Common_FloorUp);
                m_uiLabelLvUpDiamond.text = CStringMgr.GetSString(CStringMgr.CONTENT.Common_FloorUp);
            }
        }
        else
        {
            m_uiButtonLvUp.isEnabled = false;
            m_uiButtonLvUpDiamond.isEnabled = false;
            m_uiLabelLvUp.text = CStringMgr.GetSString(CStringMgr.CONTENT.Common_FloorUp);
            m_uiLabelLvUpDiamond.text = CStringMgr.GetSString(CStringMgr.CONTENT.Common_FloorUp);
        }
    }

    void OnClickClose(GameObject go)
    {
        // Sets CUITankBag.bOpenByOrigin before showing the bag again, as the equipment screen's
        // close callback in CUITankBagEquipSlot also does.
        CUITankBag.bOpenByOrigin = true;

        CUIManager.Inst.SetUIVisible(CUIManager.EM_UIList.EM_UIList_TankLvUp, false);
        CUIManager.Inst.SetUIVisible(CUIManager.EM_UIList.EM_UIList_TankBag, true);
    }

    void OnClickRight(GameObject go)
    {
        CTBLInfo.ST_PlayerTank player_tank = CTBLInfo.Inst.GetPlayerTank(nCurTankID);
        if (player_tank == null)
        {
            return;
        }

        // The shown level never passes nMaxStar, and OnClickLeft keeps it at 1 or above.
        if (nShowTankPreLev < player_tank.nMaxStar)
        {
            ++nShowTankPreLev;
            ShowSlot(nCurTankID, nShowTankPreLev);
        }
    }

    void OnClickLeft(GameObject go)
    {
        CTBLInfo.ST_PlayerTank player_tank = CTBLInfo.Inst.GetPlayerTank(nCurTankID);
        if (player_tank == null)
        {
            return;
        }

        if (nShowTankPreLev > 1)
        {
            --nShowTankPreLev;
            ShowSlot(nCurTankID, nShowTankPreLev);
        }
    }

    void OnClickLvUp(GameObject go)
    {
        DoLvUp(false);
    }

    void OnClickLvUpDiamond(GameObject go)
    {
        DoLvUp(true);
    }

    void DoLvUp(bool bDiamond)
    {
        // The cost row is read at the shown level, which equals the current level whenever the
        // buttons are enabled.
        CTBLInfo.ST_Tank info = CTBLInfo.Inst.GetTank(nCurTankID, nShowTankPreLev);

        if (!bDiamond)
        {
            if(CPlayerInfo.Instance.GetBagPropNum(info.nDebrisType) < info.nDebrisNum)
            {
                // A local shortage stops before any request: parts are checked against the bag and
                // diamonds against nGold. The message box offers the shop through OnCloseShowShop.
                ShowTank(false);
                CUIMsgBox.Show(CStringMgr.GetSString(CStringMgr.CONTENT.UI_PartsNoEnough), true, OnCloseShowShop);
                return;
            }
        }
        else
        {
            if(CPlayerInfo.Instance.m_pBaseInfo.nGold < info.nLvUpCostDiamond)
            {
                ShowTank(false);
                CUIMsgBox.Show(CStringMgr.GetSString(CStringMgr.CONTENT.UI_TankLvupDiamondErr), true, OnCloseShowShop);
                return;
            }
        }
        
        string cmd = bDiamond ? "tank_lvupByCash" : "tank_lvup";
        // 发送升级协议
        Server.Instance.SendToPlayer(cmd, new object[] { nCurTankID }, (json) =>
        {
            if (json["isSuccess"].AsInt == 1)
            {
                ShowTank(false);
                // isSuccess 1 means upgraded: the level rises by one locally, the returned item
                // count and diamond total are written back, and SetCurTank redraws at the new
                // level. A value of 4 is reported as a diamond shortage, and any other value as
                // failure.
                CUIMsgBox.Show(CStringMgr.GetSString(CStringMgr.CONTENT.Common_FloorUpSuc), true, OnCloseShowTank);
                
                CPlayerInfo.Instance.TankLvUp(nCurTankID, 1);
                CPlayerInfo.CTankInfo pTankInfo = CPlayerInfo.Instance.GetTankInfo(nCurTankID);
                int nPropId = json["propID"].AsInt;
                int nPropNum = json["propNum"].AsInt;
                int nCash = json["nowCash"].AsInt;
                CPlayerInfo.Instance.SetBagProp(nPropId, nPropNum);
                CPlayerInfo.Instance.Gold = nCash;
                if (pTankInfo != null)
                {
                    SetCurTank(nCurTankID, pTankInfo.nLev);
                }
            }
            else if(json["isSuccess"].AsInt == 4)
            {
                ShowTank(false);
                CUIMsgBox.Show(CStringMgr.GetSString(CStringMgr.CONTENT.UI_TankLvupDiamondErr), true, OnCloseShowShop);
            }
            else
            {
                ShowTank(false);
                CUIMsgBox.Show(CStringMgr.GetSString(CStringMgr.CONTENT.Common_FloorUpFailed), false, OnCloseShowTank);
            }
        });
    }

    /// <summary>
    /// Either answer restores the tank models that were hidden before the message box.
    /// </summary>
    void OnCloseShowTank(bool isOK)
    {
        if(isOK)
        {
            ShowTank(true);
        }
        else
        {
            ShowTank(true);
        }
    }
    
    void OnCloseShowShop(bool isOK)
    {
        if(isOK)
        {
            ShowTank(true);
            // Choosing the shop hides this screen and opens the shop. OnLoadShopOver hooks the
            // shop's close to OnCloseShopUI, which shows this screen again and re-reads the tank's
            // level from the player data.
            CUIManager.Inst.SetUIVisible(CUIManager.EM_UIList.EM_UIList_TankLvUp, false);
            CUIManager.Inst.CreateUI(CUIManager.EM_UIList.EM_UIList_Shop, true, OnLoadShopOver, null);
        }
        else
        {
            ShowTank(true);
        }
    }
    
    void OnCloseShopUI()
    {
        CPlayerInfo.CTankInfo info = CPlayerInfo.Instance.GetTankInfo(nCurTankID);
        CUIManager.Inst.SetUIVisible(CUIManager.EM_UIList.EM_UIList_TankLvUp, true);
        SetCurTank(nCurTankID, info.nLev);
    }

    void OnLoadShopOver(object go)
    {
        CUIShop ui = CUIManager.Inst.GetUIComponent<CUIShop>(CUIManager.EM_UIList.EM_UIList_Shop);
        ui.RegisterCloseDlg(OnCloseShopUI, true);
    }
    
    /// <summary>
    /// Hides or shows only the tank model of each panel, not the panels themselves.
    /// </summary>
    public void ShowTank(bool show)
    {
        m_uiSlotPre.ShowTank(show);
        m_uiSlotNext.ShowTank(show);
    }
}
