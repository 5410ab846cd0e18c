/*
 * Persistent bootstrap component: on Awake it keeps the screen on, routes log messages to the game
 * data manager, survives scene loads and copies its paired scene-name and scene-script lists into
 * the scene manager's table. Start then sets up the UI and effect cameras and the data tables
 * before loading the main menu scene. Each frame it drives the scene, player and timer managers,
 * and on Android the back key opens an exit confirmation that hides and later restores tank views.
 */
using System.Collections.Generic;
using UnityEngine;

public class CMNGlobalUpdate : MonoBehaviour {
    public List<string> m_listSceneName = new List<string>();
    public List<string> m_listSceneScript = new List<string>();

    /// <summary>
    /// Inserts blank entries into both lists at the same index so that name i and script i stay
    /// paired.
    /// </summary>
    public void InsertSceneInfo(int nIdx) {
        if (m_listSceneName.Count == 0 || (nIdx < m_listSceneName.Count && nIdx >= 0)) {
            m_listSceneName.Insert(nIdx, string.Empty);
            m_listSceneScript.Insert(nIdx, string.Empty);
        } else {
            Debug.LogError("Insert SceneInfo Index is Error");
        }
    }

    public void DeleteSceneInfo(int nIdx) {
        m_listSceneName.RemoveAt(nIdx);
        m_listSceneScript.RemoveAt(nIdx);
    }
    
    public void InitSceneInfo() {
        CSceneMgr.Instance.m_dicSceneInfo.Clear();
        // Both lists must be the same length; otherwise the table is left empty after the Clear.
        // Dictionary.Add throws if two entries share a scene name.
        if (m_listSceneName.Count == m_listSceneScript.Count) {
            for (int i = 0; i < m_listSceneName.Count; i++) {
                CSceneMgr.ST_SceneInfo stSceneInfo = new CSceneMgr.ST_SceneInfo();
                stSceneInfo.szSceneName = m_listSceneName[i];
                stSceneInfo.szSceneScript = m_listSceneScript[i];
                CSceneMgr.Instance.m_dicSceneInfo.Add(stSceneInfo.szSceneName, stSceneInfo);
            }
        } else {
            Debug.LogError("Scene Info Init Error");
        }
    }

    void Awake() {
        Screen.sleepTimeout = SleepTimeout.NeverSleep;
        Application.RegisterLogCallback(CGameDataMgr.Instance.ProcessException);
        GameObject.DontDestroyOnLoad(this.gameObject);
        InitSceneInfo();
        foreach (CSceneMgr.ST_SceneInfo stSceneInfo in CSceneMgr.Instance.m_dicSceneInfo.Values) {
            Debug.Log(stSceneInfo.szSceneScript + stSceneInfo.szSceneName);
        }
    }
	
	// Use this for initialization
    void Start() {
		StartExtra ();
        // The UI managers and tables are set up before the first scene is loaded.
        CUIManager.Inst.Init(GameObject.Find("UICamera"));
        CUIManager.Inst.InitEff(GameObject.Find("EffectCamera"));
        CTBLInfo.Inst.Init();
        CSceneMgr.Instance.LoadScene("MainMenu");
    }
	
	void StartExtra () {
		string channel = SDKAdapter.GetMetadata("platform");
		TalkingDataGA.OnStart("YOUR_TALKINGDATA_APP_ID", channel);
	}
    
    // Update is called once per frame
    void Update() {
        CSceneMgr.Instance.Update();
        CPlayerInfo.Instance.Update();
        CTimeCtrlManager.Instance.Update();


        if (Application.platform == RuntimePlatform.Android && Input.GetKeyDown(KeyCode.Escape)) {
            // add exit process
            SDKAdapter.Instance.Exit(() => {
                // sdk pass.
                bool bShowTankBag = false;
                var uiTankBag = CUIManager.Inst.GetUIComponent<CUITankBag>(CUIManager.EM_UIList.EM_UIList_TankBag);
                if (uiTankBag != null && 
                    CUIManager.Inst.GetUIVisible(CUIManager.EM_UIList.EM_UIList_TankBag) && 
                    uiTankBag.m_uiGridTankSlots.gameObject.activeSelf) {
                    bShowTankBag = true;
                    NGUITools.SetActive(uiTankBag.m_uiGridTankSlots.gameObject, false);
                }
                bool bShowTankLvup = false;
                var uiTankLvUp = CUIManager.Inst.GetUIComponent<CUITankLvUp>(CUIManager.EM_UIList.EM_UIList_TankLvUp);
                if (uiTankLvUp != null &&
                    CUIManager.Inst.GetUIVisible(CUIManager.EM_UIList.EM_UIList_TankLvUp) &&
                    uiTankLvUp.m_uiSlotPre.m_uiObjTankSlot.gameObject.activeSelf) {
                    bShowTankLvup = true;
                    uiTankLvUp.ShowTank(false);
                }

                bool bOrigin = CUIBaseEventElements.bActive;
                // The event-element flag is forced on while the box is open, and the earlier value
                // is restored in the close callback.
                CUIBaseEventElements.bActive = true;
                
                CUIMsgBox.Show(CStringMgr.GetSString(CStringMgr.CONTENT.Common_ExitGame), true,
                    (isOK) => {
                        CUIBaseEventElements.bActive = bOrigin;
                        if (isOK) {
                            Application.Quit();
                        } else {
                            if (bShowTankBag) {
                                CUITankBag.ShowTank(true);
                            }
                            if (bShowTankLvup) {
                                uiTankLvUp.ShowTank(true);
                            }   
                        }
                    }   // end of close dlg delegate
                );  // end of msgbox
            });  // end of exit sdk     
        }   
    }
    public static void Exit() {
        // Releases assets that are no longer referenced, then quits.
        Resources.UnloadUnusedAssets();
        Application.Quit();
    }
}
