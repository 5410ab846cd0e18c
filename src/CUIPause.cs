/*
 * Shows a pause dialog over the battle. Making it visible sets the static bPause flag and stops
 * game time with Time.timeScale = 0. It also refreshes the control-mode and shadow-quality labels
 * from CUISimRocker's static settings. Hiding it clears the flag and sets the time scale back to
 * 1. Start wires the buttons. Resume only hides the dialog. Restart and Exit stop the sim rocker's
 * music and start sound, hide the dialog, then load a scene. The view and control toggles change
 * the shared CUISimRocker statics and then save the game config.
 */
using UnityEngine;

public class CUIPause : CUIBase
{
    public UIButton m_uiReturn;
    public UIButton m_uiRestart;
    public UIButton m_uiView;
    public UIButton m_uiCtrl;
    public UIButton m_uiExit;

    public UILabel m_uiLabelView;
    public UILabel m_uiLabelCtrl; 

    /// <summary>
    /// Static, so other code can read the pause state without a reference to this dialog. Only
    /// OnVisibleChange writes it here.
    /// </summary>
    static public bool bPause = false;

    // Use this for initialization
    void Start()
    {
        UIEventListener.Get(m_uiReturn.gameObject).onClick = OnClickReturn;
        UIEventListener.Get(m_uiRestart.gameObject).onClick = OnClickRestart;
        UIEventListener.Get(m_uiCtrl.gameObject).onClick = OnClickCtrl;
        UIEventListener.Get(m_uiView.gameObject).onClick = OnClickView;
        UIEventListener.Get(m_uiExit.gameObject).onClick = OnClickExit;
    }

    // Update is called once per frame
    void Update()
    {
        // Restart is allowed only when the current stage id is above 0. Update keeps running at
        // timeScale 0, so this check still runs every frame while paused.
        m_uiRestart.enabled = (BattleScene.Instance.m_objCurStage.nID > 0) ? true : false;
        // The collider is switched off too, so the disabled button also stops getting touch
        // raycast hits.
        m_uiRestart.collider.enabled = m_uiRestart.enabled;
    }

    public override void OnVisibleChange(bool visible)
    {
        if (visible)
        {
            bPause = true;
            SetCtrlTypeLabel(CUISimRocker.emSimRockerType);
            SetView(CUISimRocker.bShadowOpen);
            // A time scale of 0 halts everything driven by scaled time until the dialog is hidden
            // again.
            Time.timeScale = 0.0f;
        }
        else
        {
            bPause = false;
            Time.timeScale = 1.0f;
        }
    }

    void OnClickReturn(GameObject go)
    {
        // The static CUIBaseEventElements flag is cleared before the dialog is hidden.
        CUIBaseEventElements.bActive = false;
        CUIManager.Inst.SetUIVisible(CUIManager.EM_UIList.EM_UIList_Pause, false);
    }

    void OnClickRestart(GameObject go)
    {
        // Needs an active object named "UISimRock" that carries a CUISimRocker; GameObject.Find
        // only returns active objects.
        GameObject objSimRock = GameObject.Find("UISimRock");

        CUISimRocker simRocker = objSimRock.GetComponent<CUISimRocker>();
        simRocker.PlayBgm(false);
        simRocker.PlayStart(false);

        // The dialog is hidden before the battle scene is reloaded.
        CUIManager.Inst.SetUIVisible(CUIManager.EM_UIList.EM_UIList_Pause, false);
        
        CSceneMgr.Instance.LoadScene("BattleScene");
    }

    void OnClickView(GameObject go)
    {
        // Flips the shared shadow flag, applies it to the light and label, then saves the config.
        CUISimRocker.bShadowOpen = !CUISimRocker.bShadowOpen;
        SetView(CUISimRocker.bShadowOpen);

        CGameDataMgr.Instance.SaveGameConfig();
    }

    void OnClickExit(GameObject go)
    {
        GameObject objSimRock = GameObject.Find("UISimRock");

        CUISimRocker simRocker = objSimRock.GetComponent<CUISimRocker>();
        simRocker.PlayBgm(false);
        simRocker.PlayStart(false);
        CUIManager.Inst.SetUIVisible(CUIManager.EM_UIList.EM_UIList_Pause, false);

        CSceneMgr.Instance.LoadScene("MainMenu");
    }

    void OnClickCtrl(GameObject go)
    {
        ChgCtrlType();
        CGameDataMgr.Instance.SaveGameConfig();
    }

    void SetView(bool show)
    {
        // If no active "GlobalLight" exists, neither the shadows nor the label change.
        GameObject lightObj = GameObject.Find("GlobalLight");
        if (lightObj != null)
        {
            Light light = lightObj.GetComponent<Light>();
            if (show)
            {
                light.shadows = LightShadows.Soft;
                m_uiLabelView.text = CStringMgr.GetSString(CStringMgr.CONTENT.UI_ViewHighQuality);
            }
            else
            {
                light.shadows = LightShadows.None;
                m_uiLabelView.text = CStringMgr.GetSString(CStringMgr.CONTENT.UI_ViewLowQuality);
            }
        }
    }

    void ChgCtrlType()
    {
        int nCurType = (int)CUISimRocker.emSimRockerType;

        // The new type is applied through the battle scene's rocker. The label is then set from
        // the local value rather than by reading the static back.
        CUISimRocker simRocker = BattleScene.Instance.m_uiFight;
        // Cycles through three modes: a current value of 2 gives (2 + 1) % 3 = 0. The enum values
        // must be 0 to 2 for this to land on real members.
        CUISimRocker.EM_SIMROCKER rockType = (CUISimRocker.EM_SIMROCKER)((nCurType + 1) % 3);
        simRocker.SetSimRockerType(rockType);

        SetCtrlTypeLabel(rockType);
    }

    void SetCtrlTypeLabel(CUISimRocker.EM_SIMROCKER rockerType)
    {
        // Any value other than these three leaves the label text unchanged.
        switch (rockerType)
        {
            case CUISimRocker.EM_SIMROCKER.FIXED: m_uiLabelCtrl.text = CStringMgr.GetSString(CStringMgr.CONTENT.UI_SimRockerFixed); break;
            case CUISimRocker.EM_SIMROCKER.FIXEDPOINT: m_uiLabelCtrl.text = CStringMgr.GetSString(CStringMgr.CONTENT.UI_SimRockerFixedPoint); break;
            case CUISimRocker.EM_SIMROCKER.FOLLOW: m_uiLabelCtrl.text = CStringMgr.GetSString(CStringMgr.CONTENT.UI_SimRockerFollow); break;
        }
    }
}
