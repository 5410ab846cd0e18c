/*
 * Shows the endless-mode ready panel: it unlocks starting-floor toggles from the player's best
 * endless level, shows that best level, and on Start asks the server to spend SP before it loads
 * the battle scene. LoadComplete registers the base-info refresh once, then runs Init, which puts
 * the toggles back on the first entry. OnVisibleChange refreshes base info and endless supplies
 * each time the panel is shown. If the server reports that SP could not be paid, the player is
 * offered a purchase. A successful purchase only updates the stored currencies and SP and does not
 * start the battle, so Start must be pressed again.
 */
using UnityEngine;
using System.Collections.Generic;
// 无尽关卡界面
public class CUIEndlessReady_New : CUIBase
{
    /// <summary>
    /// Guards the base-info delegate registration so that repeated LoadComplete calls register it
    /// only once.
    /// </summary>
    protected bool bInited = false;
    public CUIMainBoard_BaseInfo m_uiBaseInfo;
    public CUISupplyBoards m_uiSupplyBoards;


    public List<UIToggle> m_uiToggles = new List<UIToggle>();
    public UILabel m_uiMax;
    public UIButton m_uiStartBtn;
    public UIButton m_uiCloseBtn;
    public UIImageButton m_uiRankBtn;
    /// <summary>
    /// Format string for the best-floor label; it is filled in Awake and used by Init with the best
    /// level as its argument.
    /// </summary>
    string m_strMaxBaseStr;

    public override void LoadComplete(object obj)
    {
        if (!bInited)
        {
            CPlayerInfo.Instance.RegisterBaseInfoDlg(new CPlayerInfo.DlgBaseInfoChg(m_uiBaseInfo.InitBaseInfo), true);
            bInited = true;
        }
        Init();
    }

    public override void OnVisibleChange(bool visible)
    {
        if (visible)
        {
            m_uiBaseInfo.InitBaseInfo();

            m_uiSupplyBoards.InitSupplys(CPlayerInfo.EM_SupplyBattleType.EM_SupplyBattleType_Endless);
        }
    }

    protected void Init()
    {
        // Unlock thresholds: index 1 needs a best level of at least 5, index 2 at least 10, and
        // index 3 at least 15. For example, a best level of 12 enables indexes 0 to 2. The list
        // must hold at least four toggles or this indexing throws.
        int nMax = CPlayerInfo.Instance.m_pBaseInfo.nEndlessMaxLevel;
        m_uiToggles[0].enabled = true;
        m_uiToggles[1].enabled = nMax >= 5;
        m_uiToggles[2].enabled = nMax >= 10;
        m_uiToggles[3].enabled = nMax >= 15;

        // Every open starts from the first toggle, so a higher floor picked earlier is not
        // remembered.
        m_uiToggles[0].value = true;
        m_uiToggles[1].value = false;
        m_uiToggles[2].value = false;
        m_uiToggles[3].value = false;

        m_uiMax.text = string.Format(m_strMaxBaseStr, nMax);
    }

	private void Awake()
	{
		m_strMaxBaseStr = CStringMgr.GetSString(CStringMgr.CONTENT.UI_HighestFloor);
	}

    // Use this for initialization
    void Start()
    {
        m_uiBaseInfo.InitBaseInfo();

        UIEventListener.Get(m_uiStartBtn.gameObject).onClick += OnClickStart;
        UIEventListener.Get(m_uiCloseBtn.gameObject).onClick += OnClose;
        UIEventListener.Get(m_uiRankBtn.gameObject).onClick += OnRank;
        for (int i = 0; i < m_uiToggles.Count; ++i)
        {
            // The listener still fires on disabled toggles, which lets OnClickTogle explain how to
            // unlock them.
            UIEventListener.Get(m_uiToggles[i].gameObject).onClick += OnClickTogle; 
        }
    }

    void OnClickStart(GameObject go)
    {
        Server.Instance.SendToPlayer("role_costSP", null, (JSONNode json) =>
        {
            // Code 0 means the SP cost could not be paid and offers to buy SP. Code 1 means SP was
            // spent and the battle starts. Any other code does nothing.
            int nCode = json["code"].AsInt;
            if (nCode == 0)
            {
                CUIMsgBox.Show(CStringMgr.GetSString(CStringMgr.CONTENT.UI_NoSpBuySp), true, (bool isOK) =>
                {
                    if (isOK)
                    {
                        Server.Instance.SendToPlayer("role_buySP", null, (JSONNode json2) =>
                        {
                            if (json2["isSuccess"].AsInt == 1)
                            {

                                CPlayerInfo.Instance.m_pBaseInfo.nMoney = json2["nowCoin"].AsInt;
                                CPlayerInfo.Instance.m_pBaseInfo.nGold = json2["nowCash"].AsInt;
                                // Read as a double and cast to long, like the cost-SP path, so a
                                // value beyond int range is kept.
                                CPlayerInfo.Instance.m_pBaseInfo.lLastSpRecover = (long)json2["lastSpRecover"].AsDouble;
                                CPlayerInfo.Instance.SP = json2["sp"].AsInt;
                                // Invokes the base-info delegate so that views showing money and
                                // SP redraw with the new values.
                                CPlayerInfo.Instance.m_dlgBaseInfo();
                            }
                            else
                            {
                                CUIMsgBox.Show(CStringMgr.GetSString(CStringMgr.CONTENT.Common_NoDiamond), 0);
                            }

                        }
                        );
                    }
                }
                );
            }
            else if (nCode == 1)
            {
                CPlayerInfo.Instance.m_pBaseInfo.lLastSpRecover = (long)json["lastSpRecover"].AsDouble;
                CPlayerInfo.Instance.SP = json["sp"].AsInt;
                // FindIndex returns -1 if no toggle is on, and that falls through to stage 0, the
                // same as the first toggle.
                int nTogValue = m_uiToggles.FindIndex((UIToggle toggle) =>
                {
                    return toggle.value == true;
                }
                );
                // Maps the toggle index to a stage ID: 1 to 5, 2 to 9, 3 to 14, and anything else
                // to 0. The endless level is then 10 more, so toggle 2 gives stage 9 and endless
                // level 19.
                int nStageID = nTogValue == 1 ? 5 : 0;
                nStageID = nTogValue == 2 ? 9 : nStageID;
                nStageID = nTogValue == 3 ? 14 : nStageID;


                // These static fields carry the battle setup across the scene load, so they must
                // be set before LoadScene; nBuyLifeCount starts at 3 and IsReward is cleared.
                BattleScene.ReadyStageID = nStageID;
                BattleScene.EndlessLevel = 10 + nStageID;
                BattleScene.m_emBattleType = BattleScene.EM_BattleType.EM_BattleType_Endless;
                BattleScene.nBuyLifeCount = 3;
                BattleScene.IsReward = false;

                CUIManager.Inst.SetUIVisible(CUIManager.EM_UIList.EM_UIList_EndlessReady, false);

                CSceneMgr.Instance.LoadScene("BattleScene");
            }

        }
            );
    }

    void OnClose(GameObject go)
    {
        CUIManager.Inst.SetUIVisible(CUIManager.EM_UIList.EM_UIList_EndlessReady, false);
        CUIManager.Inst.SetUIVisible(CUIManager.EM_UIList.EM_UIList_MainBoard, true);
    }

    void OnRank(GameObject go)
    {
        CUIManager.Inst.CreateUI(CUIManager.EM_UIList.EM_UIList_EndlessRank, true);
    }

    void OnClickTogle(GameObject go)
    {
        UIToggle tog = go.GetComponent<UIToggle>();
        // Only a locked toggle reacts here. Its CUIHelpUIVar value is inserted into the unlock
        // message, so each toggle object needs that component.
        if(!tog.enabled)
        {
            CUIHelpUIVar huiVar = tog.GetComponent<CUIHelpUIVar>();
            CUIMsgBox.Show(string.Format(CStringMgr.GetSString(CStringMgr.CONTENT.UI_PassStageUnlock), huiVar.nValue), false);
        }
    }

    // Update is called once per frame
    void Update()
    {

    }
}
