/*
 * Pre-battle panel for endless mode. Init runs on each LoadComplete; it enables start-tier toggles
 * by the player's best endless level and checks the first. Starting sends "role_costSP". On code 1
 * it stores the new SP, picks a stage from the checked toggle, sets BattleScene for an endless
 * battle and loads BattleScene.
 */
using UnityEngine;
using System.Collections.Generic;

public class CUIEndlessReady : CUIBase
{
    protected bool bInited = false;
    public CUIMainBoard_BaseInfo m_uiBaseInfo;
    public CUICommonTankInfo m_uiTankInfo;
    public List<UIToggle> m_uiToggles = new List<UIToggle>();
    public UIButton m_uiCloseBtn;

    public override void LoadComplete(object obj)
    {
        // The tank board delegates are registered only on the first load, while the board itself
        // is redrawn each time.
        if (!bInited)
        {
            m_uiTankInfo.RegisterDlg();
            bInited = true;
        }
        m_uiTankInfo.InitTankBoard();
        Init();
    }

    protected void Init()
    {
        int lv =  CPlayerInfo.Instance.m_pBaseInfo.nEndlessMaxLevel;       
        m_uiToggles[0].enabled = true;
        // Tiers unlock at best levels 5, 10 and 15. For example, level 12 enables toggles 0 to 2
        // and leaves toggle 3 disabled.
        m_uiToggles[1].enabled = lv >= 5 ? true : false;
        m_uiToggles[2].enabled = lv >= 10 ? true : false;
        m_uiToggles[3].enabled = lv >= 15 ? true : false;
      
        // Every load goes back to the first tier.
        m_uiToggles[0].value =true;
        m_uiToggles[1].value =false;
        m_uiToggles[2].value = false;
        m_uiToggles[3].value = false;
    }

    // Use this for initialization
    void Start()
    {
        m_uiBaseInfo.InitBaseInfo();
        UIEventListener.Get(m_uiCloseBtn.gameObject).onClick += OnClose;
        UIEventListener.Get(m_uiTankInfo.m_uiButtonStart.gameObject).onClick = OnClickStart;
    }

    private void OnClickStart(GameObject go)
    {
        Server.Instance.SendToPlayer("role_costSP", null, (JSONNode json) =>
        {
            int code = json["code"].AsInt;
            
            if (code == 0)
            {
                // Code 0 only shows the no-SP message; codes other than 0 and 1 do nothing.
                CUIMsgBox.Show(CStringMgr.GetSString(CStringMgr.CONTENT.Common_NoSp));
            }
            else if (code == 1)
            {
                CPlayerInfo.Instance.m_pBaseInfo.lLastSpRecover = (long)json["lastSpRecover"].AsDouble;
                CPlayerInfo.Instance.SP = json["sp"].AsInt;

                // FindIndex gives -1 when no toggle is checked, which maps to stage 0 like tier 0.
                // Tiers 1, 2 and 3 map to stages 5, 9 and 14.
                int tier = m_uiToggles.FindIndex((UIToggle toggle) => toggle.value);
                int sceneId = tier == 1 ? 5 : 0;
                sceneId = tier == 2 ? 9 : sceneId;
                sceneId = tier == 3 ? 14 : sceneId;
                BattleScene.ReadyStageID = sceneId;
                // EndlessLevel is the stage plus 10, so tier 2 gives ReadyStageID 9 and
                // EndlessLevel 19.
                BattleScene.EndlessLevel = 10 + sceneId;
                BattleScene.m_emBattleType = BattleScene.EM_BattleType.EM_BattleType_Endless;

                CUIManager.Inst.SetUIVisible(CUIManager.EM_UIList.EM_UIList_EndlessReady, false);
                CSceneMgr.Instance.LoadScene("BattleScene");

            }

        });
    }

    private void OnClose(GameObject go)
    {
        CUIManager.Inst.SetUIVisible(CUIManager.EM_UIList.EM_UIList_EndlessReady, false);
        CUIManager.Inst.SetUIVisible(CUIManager.EM_UIList.EM_UIList_MainBoard, true);
    }
    // Update is called once per frame
    void Update()
    {

    }
}
