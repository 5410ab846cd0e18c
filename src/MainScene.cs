/*
 * Sets up the main menu scene on every entry and picks which UI to open from static flags that
 * earlier scenes leave behind. On the first entry it opens the start screen. On later entries it
 * hides leftover battle panels, then opens either the guide's tank screens or the ready screen for
 * the last battle type, and starts the start screen's music. After a lost battle it may open a
 * tank offer or a strengthen screen, and FilterTank picks the tank. Leaving the scene stops that
 * music.
 */
using UnityEngine;
using System.Collections.Generic;

public class MainScene : CSceneBase
{
    /// <summary>
    /// Static, so it keeps its value across scene loads. It is cleared on the first entry so that
    /// every later entry takes the return path.
    /// </summary>
    public static bool bFirstEnter = true;
    public override void OnSceneStart()
    {
        UICamera uiCamera = CUIManager.Inst.GetUICamera().GetComponent<UICamera>();
        uiCamera.allowMultiTouch = false;

        CUIBaseEventElements.bActive = true;

        if (bFirstEnter)
        {
            bFirstEnter = false;
            // The music is started by passing OnLoadStartComplete as the callback here. Later
            // entries call it directly, which relies on the start UI still existing from this
            // first entry.
            CUIManager.Inst.CreateUI(CUIManager.EM_UIList.EM_UIList_Start, true, OnLoadStartComplete);
        }
        else
        {
            // Find returns null when no object has that name, so the effect is only switched off
            // when the object exists.
            GameObject objBackGround = GameObject.Find("UIDefault");
            if (objBackGround != null)
            {
                CUIDefault uiDef = objBackGround.GetComponent<CUIDefault>();
                uiDef.SetEffect(false);
            }

            CUIManager.Inst.SetUIVisible(CUIManager.EM_UIList.EM_UIList_BattleResult, false);
            CUIManager.Inst.SetUIVisible(CUIManager.EM_UIList.EM_UIList_MsgBoxForCharge, false);

            // 兵库军武全都看不到就让引导结束
            if (CStartHelperMgr.Instance.nStartHelpProgress == (int)CStartHelperMgr.EMSTEP.HELPSHOWNEWTANK_1)
            {
                CUIManager.Inst.CreateUI(CUIManager.EM_UIList.EM_UIList_MainBoard);
                CUIManager.Inst.CreateUI(CUIManager.EM_UIList.EM_UIList_TankBag);
                CStartHelperMgr.Instance.CheckHelp(CStartHelperMgr.EMSTEP.HELPSHOWNEWTANK_1);
                // Returning here also skips the battle result check below for this guide step.
                OnLoadStartComplete(null);
                return;
            }

            // Any battle type other than PVE, TopBoard or Random opens the endless-mode
            // screen.
            if (BattleScene.m_emBattleType == BattleScene.EM_BattleType.EM_BattleType_PVE)
            {
                CUIManager.Inst.CreateUI(CUIManager.EM_UIList.EM_UIList_PVEReady);
            }
            else if (BattleScene.m_emBattleType == BattleScene.EM_BattleType.EM_BattleType_TopBoard)
            {
                CUIManager.Inst.CreateUI(CUIManager.EM_UIList.EM_UIList_PVPModle);
            }
            else if (BattleScene.m_emBattleType == BattleScene.EM_BattleType.EM_BattleType_Random)
            { 
                CUIManager.Inst.CreateUI(CUIManager.EM_UIList.EM_UIList_RandomReady);
            }
            else
            {
                CUIManager.Inst.CreateUI(CUIManager.EM_UIList.EM_UIList_EndlessReady);
            }
            OnLoadStartComplete(null);                                
        }

        //判断胜负提示
        if (!CUIBattleResult.bWin)
        {
            // Resetting the flag first means each loss is handled once, even when the guide check
            // below returns early.
            CUIBattleResult.bWin = true;
            Debug.LogWarning("HelpProgress" + CStartHelperMgr.Instance.nStartHelpProgress);
            // 引导时不弹升级界面
            if (CStartHelperMgr.Instance.nStartHelpProgress <= (int)CStartHelperMgr.EMSTEP.HELPEND)
            {
                // While guide progress is at or below HELPEND, a loss opens no extra screen.
                return;
            }
            // FilterTank returns -1 when it finds no candidate, which leads to the strengthen
            // screen.
            CUITankBag.nShowTankID = FilterTank();
            if (CUITankBag.nShowTankID > 0)
            {
                CUIManager.Inst.CreateUI(CUIManager.EM_UIList.EM_UIList_RechargeTank);
            } 
            else
            {
                CUIManager.Inst.CreateUI(CUIManager.EM_UIList.EM_UIList_LoseStrengthen);
            }
        }
    }

    /// <summary>
    /// Returns a random tank ID among those of the highest quality found. Owned tanks are rated by
    /// the quality of their next level, and owned tanks with no next level are skipped. Unowned
    /// tanks are rated by their minimum quality. A higher quality clears the list and a tie is
    /// added to it. Example: owned A next 3, owned B next 5, unowned C min 5 gives [B, C].
    /// </summary>
    private int FilterTank()
    {
        int nMaxQuality = 0;
        List<int> listQuality = new List<int>();
        Dictionary<int, CPlayerInfo.CTankInfo> dicHaveTank = CPlayerInfo.Instance.GetAllTank();
        //已拥有坦克
        foreach (CPlayerInfo.CTankInfo info in dicHaveTank.Values)
        {
            CTBLInfo.ST_Tank nextTankInfo = CTBLInfo.Inst.GetTank(info.nID, info.nLev + 1);
            if (nextTankInfo != null)
            {
                // nMaxQuality starts at 0, so only tanks with a negative quality are left out when
                // nothing has been found yet.
                if (nextTankInfo.nQuality < nMaxQuality)
                {
                    continue;
                }
                else if (nextTankInfo.nQuality > nMaxQuality)
                {
                    listQuality.Clear();
                    nMaxQuality = nextTankInfo.nQuality;
                }
                listQuality.Add(info.nID);
            }
        }
        //未拥有坦克
        Dictionary<int, Dictionary<int, CTBLInfo.ST_Tank>> dicAllTankInfo = CTBLInfo.Inst.GetAllTankInfo();
        foreach (int nTankID in dicAllTankInfo.Keys)
        {
            if (CPlayerInfo.Instance.HasTank(nTankID))
            {
                continue;
            }
            int nQuality = CTBLInfo.Inst.GetTankMinQuality(nTankID);
            if (nQuality < nMaxQuality)
            {
                continue;
            }
            else if(nQuality > nMaxQuality)
            {
                listQuality.Clear();
                nMaxQuality = nQuality;
            }
            listQuality.Add(nTankID);
        }

        if (listQuality.Count == 0)
        {
            return -1;
        }
        // The integer Range excludes its upper bound, so the index falls in 0 to Count-1.
        return listQuality[UnityEngine.Random.Range(0, listQuality.Count)];
    }

    void OnLoadStartComplete(object obj)
    {
        CUIStartGame uiStart = CUIManager.Inst.GetUIComponent<CUIStartGame>(CUIManager.EM_UIList.EM_UIList_Start);
        // There is no null check, so the start UI must already exist.
        uiStart.PlayMusic(true);
    }

    public override void OnSceneLeave()
    {
        CUIStartGame uiStart = CUIManager.Inst.GetUIComponent<CUIStartGame>(CUIManager.EM_UIList.EM_UIList_Start);
        uiStart.PlayMusic(false);
        base.OnSceneLeave();
    }

    public override void OnSceneUpdate()
    {
        
    }

    protected void OnLoadGameMain(object obj)
    {
        CUIGameMainMenu uiSelect = CUIManager.Inst.GetUIComponent<CUIGameMainMenu>(CUIManager.EM_UIList.EM_UIList_GameMainMenu);
        // A PVP stage board opens PVP select, and any other board type opens the shop.
        if (uiSelect.m_pStageBoard.emCurType == CUIGameMainMenu_StageBoard.EM_Type.EM_Type_PVP)
        {
            uiSelect.SetType(CUIGameMainMenu.EM_Type.EM_Type_PVPSelect);
        }
        else
        {
            uiSelect.SetType(CUIGameMainMenu.EM_Type.EM_Type_Shop);
        }
    }
}
