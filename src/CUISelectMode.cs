/*
 * Handles the mode selection menu. Each button hides this menu and asks CUIManager to create the
 * next screen; PVE sets the static battle type first. The base-info panel refreshes each time the
 * menu is shown. LoadComplete also registers that refresh with CPlayerInfo.
 */
using UnityEngine;

public class CUISelectMode : CUIBase {

    public UIButton m_uiButtonPVE;
    public UIButton m_uiButtonRandomPVP;
    public UIButton m_uiButtonPVP;
    public UIButton m_uiButtonEndless;
    public UIButton m_uiButtonReturn;

    public CUIMainBoard_BaseInfo m_uiBaseInfo;

    protected bool m_bInited = false;

	// Use this for initialization
    void Start()
    {
        UIEventListener.Get(m_uiButtonPVE.gameObject).onClick = OnClickPVE;
        UIEventListener.Get(m_uiButtonRandomPVP.gameObject).onClick = OnClickRandomPVP;
        UIEventListener.Get(m_uiButtonPVP.gameObject).onClick = OnClickPVP;
        UIEventListener.Get(m_uiButtonEndless.gameObject).onClick = OnClickEndLess;
        UIEventListener.Get(m_uiButtonReturn.gameObject).onClick = OnClickReturn;
    }
	
	// Update is called once per frame
	void Update () {
	
	}

    public void OnClickPVE(GameObject go)
    {
        // The battle type is set before this menu is hidden and the ready screen is created.
        BattleScene.m_emBattleType = BattleScene.EM_BattleType.EM_BattleType_PVE;

        CUIManager.Inst.SetUIVisible(CUIManager.EM_UIList.EM_UIList_SelectMode, false);
        CUIManager.Inst.CreateUI(CUIManager.EM_UIList.EM_UIList_PVEReady, true, OnLoadGameMainOverByPVE);
    }

    void OnClickRandomPVP(GameObject go)
    {
        CUIManager.Inst.SetUIVisible(CUIManager.EM_UIList.EM_UIList_SelectMode, false);
        // A null callback means nothing runs after the screen is created.
        CUIManager.Inst.CreateUI(CUIManager.EM_UIList.EM_UIList_RandomReady, true, null);
    }

    void OnLoadGameMainOverByPVE(object obj)
    {
    }

    void OnClickPVP(GameObject go)
    {
        CUIManager.Inst.SetUIVisible(CUIManager.EM_UIList.EM_UIList_SelectMode, false);
        CUIManager.Inst.CreateUI(CUIManager.EM_UIList.EM_UIList_PVPModle, true, OnLoadGameMainOverByPVP);
    }

    void OnLoadGameMainOverByPVP(object obj)
    {
    }

    void OnClickEndLess(GameObject go)
    {
        CUIManager.Inst.SetUIVisible(CUIManager.EM_UIList.EM_UIList_SelectMode, false);
        CUIManager.Inst.CreateUI(CUIManager.EM_UIList.EM_UIList_EndlessReady, true, null);
    }

    void OnClickReturn(GameObject go)
    {
        CUIManager.Inst.SetUIVisible(CUIManager.EM_UIList.EM_UIList_SelectMode, false);
        // Return creates the main board rather than only making it visible.
        CUIManager.Inst.CreateUI(CUIManager.EM_UIList.EM_UIList_MainBoard, true, null);
    }

    void OnLoadGameMainOverByEndLess(object obj)
    {
        // Resets the ready stage to 0, sets the endless battle type and switches the game main
        // menu to its shop type. The game main menu UI must exist, because uiMenu is used without
        // a check.
        BattleScene.ReadyStageID = 0;
        BattleScene.m_emBattleType = BattleScene.EM_BattleType.EM_BattleType_Endless;
        CUIGameMainMenu uiMenu = CUIManager.Inst.GetUIComponent<CUIGameMainMenu>(CUIManager.EM_UIList.EM_UIList_GameMainMenu);
        uiMenu.SetType(CUIGameMainMenu.EM_Type.EM_Type_Shop);
    }

    public override void OnVisibleChange(bool visible)
    {
        if (visible)
        {
            m_uiBaseInfo.InitBaseInfo();
        }
    }

    public override void LoadComplete(object obj)
    {
        // The m_bInited guard means repeated loads register the refresh delegate only once.
        if (!m_bInited)
        {
            CPlayerInfo.Instance.RegisterBaseInfoDlg(m_uiBaseInfo.InitBaseInfo, true);
            m_bInited = true;
        }
    }
}
