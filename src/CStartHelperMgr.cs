/*
 * Drives the scripted first-play tutorial through one lazily created manager that keeps the
 * current step number in nStartHelpProgress. Screens call CheckHelp with the step they stand for,
 * and the step runs only when that number matches. Each step's start method shows the help overlay
 * through uiStartHelp, either as a text dialog or as a highlight around one widget, and registers
 * the next method as the tap callback, so a step is a chain of callbacks rather than a single
 * call. The last link hides the overlay, advances the counter, clears bStartHelping and usually
 * performs the click the player was shown. Several steps then report the counter to the server
 * through SaveStartHelpProgress.
 */
using UnityEngine;

//玩家开始游戏指引管理
public class CStartHelperMgr
{
    /// <summary>
    /// Step numbers that are compared against nStartHelpProgress; the values run from 1 to 15 with
    /// no gaps, so finishing a step moves the counter to the next member.
    /// </summary>
    public enum EMSTEP
    {
        ENTERPVE = 1,
        SELECTSTAGE = 2,
        ENTERSTAGE = 3,
        HELPBATTLE = 4,
        HELPBATTLE_2 = 5,
        ENTERSHOP = 6,
        HELPSHOP = 7,
        HELPSHOP_2 = 8,
        ENTERBAG = 9,
        ENTEREQUIP = 10,
        HELPEQUIPLVUP = 11,
        HELPEQUIPLVUP_2 = 12,
        HELPEQUIPCHG = 13,
        HELPEQUIPCLICKLVUP = 14,
        HELPSHOWNEWTANK_1 = 15,

        /// <summary>
        /// HELPEND has the same value, 15, as HELPSHOWNEWTANK_1, so passing it to CheckHelp starts
        /// the new-tank step.
        /// </summary>
        HELPEND = 15,
    };

    /// <summary>
    /// Built on first use by Instance and dropped by Destroy.
    /// </summary>
    private static CStartHelperMgr m_Instance = null;

	/// <summary>
	/// Number of the step that may run next. CheckHelp compares against it, and the final callback
	/// of each step increments it; the start value 1 is ENTERPVE.
	/// </summary>
	public int nStartHelpProgress = 1;			//指引执行次数
	
	
	
	/// <summary>
	/// Set by each start method and cleared in that step's final callback. Step 4 ends with it
	/// still set, and step 5 clears it when it finishes.
	/// </summary>
	public bool bStartHelping = false;
    /// <summary>
    /// Overlay component used by every step except the first. Nothing in this class assigns it, so
    /// it has to be set from outside before CheckHelp reaches any such step.
    /// </summary>
    public CUIStartHelp uiStartHelp = null;
	
    public CStartHelperMgr()
    { 
    }
    
    public static CStartHelperMgr Instance
    {
        get
        {
            // After Destroy, the next access builds a fresh manager with the counter back at 1 and
            // uiStartHelp null.
            if (m_Instance == null)
                m_Instance = new CStartHelperMgr();
            return m_Instance;
        }
    }

    public static void Destroy()
    {
        m_Instance = null;
    }
	
	public void SaveStartHelpProgress()
	{
		// Sends the counter to the server under role_guideStep. The lambda reads
		// nStartHelpProgress when the reply arrives, not when the request is sent. After step 5,
		// for example, the counter is already 6, so 6 is sent and help_6 is reported as completed.
		Server.Instance.SendToPlayer("role_guideStep", new object[] {
			nStartHelpProgress
		}, (JSONNode json) => {
			TDGAMission.OnCompleted("help_"+nStartHelpProgress);
			
		});				
	}
	
	public bool CheckHelp(EMSTEP nID)
    {
		Debug.Log(nStartHelpProgress+"  "+nID);
		// Gate: a screen that asks for any step other than the current one gets false and nothing
		// runs. With the counter at 6, CheckHelp(ENTERBAG) only logs this warning.
		if ( nStartHelpProgress != (int)nID )
		{
			Debug.LogWarning("StartHelp CurProgress: "+nStartHelpProgress +"  Check Progress:"+nID);
			return false;
		}
		
		bool bRes = false;
		// Each enum member maps to its own start method; bRes stays false only for a value outside
		// the enum.
		switch (nID)
		{
		case EMSTEP.ENTERPVE:
			OnHelp1_Start();
			bRes = true;
			break;
		case EMSTEP.SELECTSTAGE:
			OnHelp2_Start();
			bRes = true;
			break;
		case EMSTEP.ENTERSTAGE:
			OnHelp3_Start();
			bRes = true;
			break;
		case EMSTEP.HELPBATTLE:
			OnHelp4_Start();
			bRes = true;
			break;
		case EMSTEP.HELPBATTLE_2:
			OnHelp5_Start();
			bRes = true;
			break;
		case EMSTEP.ENTERSHOP:
			OnHelp6_Start();
			bRes = true;
			break;
		case EMSTEP.HELPSHOP:
			OnHelp7_Start();
			bRes = true; 
			break;
		case EMSTEP.HELPSHOP_2:
			OnHelp8_Start();
			bRes = true;
			break;
		case EMSTEP.ENTERBAG:
			OnHelp9_Start();
			bRes = true;
			break;
		case EMSTEP.ENTEREQUIP:
			OnHelp10_Start();
			bRes = true;
			break;
		case EMSTEP.HELPEQUIPLVUP:
			OnHelp11_Start();
			bRes = true;
			break;
		case EMSTEP.HELPEQUIPLVUP_2:
			OnHelp12_Start();
			bRes = true;
			break;
		case EMSTEP.HELPEQUIPCHG:
			OnHelp13_Start();
			bRes = true;
			break;
		case EMSTEP.HELPEQUIPCLICKLVUP:
			OnHelp14_Start();
			bRes = true;
			break;
		case EMSTEP.HELPSHOWNEWTANK_1:
			OnHelp15_Start();
			bRes = true;
			break;
		}
		
		// Reached only when the step matched, because a mismatch returned above; the begin event
		// uses the requested step number.
		TDGAMission.OnBegin("help_"+ (int)nID);

		return bRes;	
		
		
		
    }
	/////////////////////////////////////////////////////////////////////////////////
	
	////////////////////进入关卡
    private void OnHelp1_Start()
    {
		

		
		
		// Registers no callback and never touches uiStartHelp, so step 1 finishes within this
		// call: the overlay is shown and hidden again with no input in between.
		bStartHelping = true;
		CUIManager.Inst.SetUIVisible(CUIManager.EM_UIList.EM_UIList_StartHelp, true);

		// Jumping straight to HELPBATTLE (4) means CheckHelp for SELECTSTAGE (2) or ENTERSTAGE (3)
		// no longer matches, so those steps do not run after this one.
		nStartHelpProgress = (int)EMSTEP.HELPBATTLE;	
    
        bStartHelping = false;
        CUIManager.Inst.SetUIVisible(CUIManager.EM_UIList.EM_UIList_StartHelp, false);

        // Sets up a PVE fight on stage 1 and loads the battle scene directly instead of walking
        // the player through the menus.
        BattleScene.m_emBattleType = BattleScene.EM_BattleType.EM_BattleType_PVE;
        BattleScene.ReadyStageID = 1;
        CSceneMgr.Instance.LoadScene("BattleScene");
    }

    /// <summary>
    /// Highlights the PVE button on the main board and passes the tap on to EventHelp1_Step2.
    /// </summary>
    private void DlgOverHelp1_Step1()
    {
        string strContent = CStringMgr.GetSString(CStringMgr.CONTENT.CStartHelpUI_2);
        CUIMainBoard uiMain = CUIManager.Inst.GetUIComponent<CUIMainBoard>(CUIManager.EM_UIList.EM_UIList_MainBoard);
        uiStartHelp.SwitchContentState(strContent,
            new Vector3(-440.0f, 310.0f, -6.0f),
            new Vector3(575.0f, 194.0f, 0.0f),
            CUIStartHelp.EM_TRANTYPE.UICAMERA,
            new GameObject[] { uiMain.m_pBoardList.m_uiButtonPVE.gameObject});
        uiStartHelp.RegColliderDlg(0, this.EventHelp1_Step2);
    }

    private void EventHelp1_Step2()
    {
        // Counter and flag change before the click is forwarded. Any CheckHelp made while that
        // click opens the next screen therefore already sees the next step. The other closing
        // callbacks keep the same order.
        ++nStartHelpProgress;
        bStartHelping = false;
        CUIManager.Inst.SetUIVisible(CUIManager.EM_UIList.EM_UIList_StartHelp, false);
        CUIMainBoard uiMain = CUIManager.Inst.GetUIComponent<CUIMainBoard>(CUIManager.EM_UIList.EM_UIList_MainBoard);
        uiMain.m_pBoardList.OnClickPVE(null);
    }


	/////////////////////////////////////////////////////////////////////////////////
	
	////////////////////关卡选择
    private void OnHelp2_Start()
    {
		// Step 2 reads item 0 of the stage grid, so the grid must already hold at least one entry
		// when this step starts.
		bStartHelping = true;
		CUIManager.Inst.SetUIVisible(CUIManager.EM_UIList.EM_UIList_StartHelp, true);
		
		string strContent = CStringMgr.GetSString(CStringMgr.CONTENT.CStartHelpUI_3);
		CUIPVEReady_New uiStageBoard = CUIManager.Inst.GetUIComponent<CUIPVEReady_New>(CUIManager.EM_UIList.EM_UIList_PVEReady);
		GameObject item = uiStageBoard.m_uiGridStageBoard.GetItemByIdx(0).ele;
		uiStartHelp.SwitchContentState(strContent,
			new Vector3(-558.0f, 254.0f, -6.0f),
			new Vector3(150.0f, 110.0f, 0.0f),
			CUIStartHelp.EM_TRANTYPE.UICAMERA,
			new GameObject[] { item});
        uiStartHelp.RegColliderDlg(0, this.EventHelp2_Step1);
    }

    private void EventHelp2_Step1()
    {
        // Hides the overlay, moves the counter to 3, then sends the click to the first stage
        // item's own handler, as if the player had tapped it.
        CUIManager.Inst.SetUIVisible(CUIManager.EM_UIList.EM_UIList_StartHelp, false);
        
		++nStartHelpProgress;
        bStartHelping = false;

        CUIPVEReady_New uiStageBoard = CUIManager.Inst.GetUIComponent<CUIPVEReady_New>(CUIManager.EM_UIList.EM_UIList_PVEReady);
        GameObject itemObj = uiStageBoard.m_uiGridStageBoard.GetItemByIdx(0).ele;
        CUIStageItem_New item = itemObj.GetComponent<CUIStageItem_New>();
        item.OnClickItem(null);
    }

	//////////////////////////////////////////////////////////////////////	
	/////////////////进入准备
    private void OnHelp3_Start()
    {
		// Step 3 highlights the start button of the ready panel. The tap moves the counter to 4
		// and then forwards to OnClickStart.
		bStartHelping = true;
		CUIManager.Inst.SetUIVisible(CUIManager.EM_UIList.EM_UIList_StartHelp, true);

		string strContent = CStringMgr.GetSString(CStringMgr.CONTENT.CStartHelpUI_4);
		CUIPVEReadyStart uiStageBoardBottom = CUIManager.Inst.GetUIComponent<CUIPVEReadyStart>(CUIManager.EM_UIList.EM_UIList_PVEReadyStart);
		GameObject btn = uiStageBoardBottom.m_uiButtonStart.gameObject;
		uiStartHelp.SwitchContentState(strContent,
			new Vector3(48.0f, -110.0f, -6.0f),
			new Vector3(225.0f, 80.0f, 0.0f),
			CUIStartHelp.EM_TRANTYPE.UICAMERA,
			new GameObject[] { btn });
		uiStartHelp.RegColliderDlg(0, this.EventHelp3_Step1);
		

    }

    private void EventHelp3_Step1()
    {
        CUIManager.Inst.SetUIVisible(CUIManager.EM_UIList.EM_UIList_StartHelp, false);        
		++nStartHelpProgress;
        bStartHelping = false;
		CUIPVEReadyStart uiStageBoardBottom = CUIManager.Inst.GetUIComponent<CUIPVEReadyStart>(CUIManager.EM_UIList.EM_UIList_PVEReadyStart);
		uiStageBoardBottom.OnClickStart(null);
		
    }
	///////////////////////////////////////////////////////////////////////////
    /////////////////开始关卡
    private void OnHelp4_Start()
    {
		// Step 4 is the in-battle lesson. It opens with a two-page dialog and then walks through
		// several highlights before it finishes.
		bStartHelping = true;
		CUIManager.Inst.SetUIVisible(CUIManager.EM_UIList.EM_UIList_StartHelp, true);
		string[] strContent = new string[2];
		strContent[0] = CStringMgr.GetSString(CStringMgr.CONTENT.CStartHelpUI_1);
		strContent[1] = CStringMgr.GetSString(CStringMgr.CONTENT.CStartHelpUI_5);
        // Set here and cleared only at the end of step 5, so it stays true across both battle
        // steps.
        CUIBaseEventElements.bActive = true;
		uiStartHelp.SwitchDialogState(strContent);
		// Dialog states pass control on through RegDlgOver, highlight states through
		// RegColliderDlg and sometimes RegBackBoard. Whichever method is registered becomes the
		// next link of the chain.
		uiStartHelp.RegDlgOver(this.EventHelp4_Step1);
    }
	
	private void EventHelp4_Step1()
	{
			string strContent = CStringMgr.GetSString(CStringMgr.CONTENT.CStartHelpUI_6);
			// The battle HUD is found by object name each time rather than through CUIManager, so
			// an object called UISimRock must exist in the loaded scene.
			GameObject obj = GameObject.Find("UISimRock");
			CUISimRocker uiRock = obj.GetComponent<CUISimRocker>();
			uiStartHelp.SwitchContentState(strContent,
				new Vector3(-260.0f, -30.0f, -6.0f),
				new Vector3(244.0f, 244.0f, 0.0f),
				CUIStartHelp.EM_TRANTYPE.UICAMERA,
				new GameObject[] { uiRock.m_uiArrowBoard.m_tranCenter.gameObject});
	        // The highlighted target and the back board both lead to EventHelp4_Step2, so a tap on
	        // either one advances the lesson.
	        uiStartHelp.RegColliderDlg(0, this.EventHelp4_Step2);
            uiStartHelp.RegBackBoard(this.EventHelp4_Step2);
	}
	
	private void EventHelp4_Step2()
	{
		string strContent = CStringMgr.GetSString(CStringMgr.CONTENT.CStartHelpUI_7);
			GameObject obj = GameObject.Find("UISimRock");
			CUISimRocker uiRock = obj.GetComponent<CUISimRocker>();
			uiStartHelp.SwitchContentState(strContent,
				new Vector3(-110.0f, -30.0f, -6.0f),
				new Vector3(194.0f, 194.0f, 0.0f),
				CUIStartHelp.EM_TRANTYPE.UICAMERA,
				new GameObject[] { uiRock.m_objMainWeapon});
			 // Step2 and Step2_2 highlight the same weapon object with identical vectors and
			 // differ only in their text.
			 uiStartHelp.RegColliderDlg(0, this.EventHelp4_Step2_2);
            uiStartHelp.RegBackBoard(this.EventHelp4_Step2_2);
	}
	
	private void EventHelp4_Step2_2()
	{
		string strContent = CStringMgr.GetSString(CStringMgr.CONTENT.CStartHelpUI_8);
		GameObject obj = GameObject.Find("UISimRock");
		CUISimRocker uiRock = obj.GetComponent<CUISimRocker>();
		uiStartHelp.SwitchContentState(strContent,
			new Vector3(-110.0f, -30.0f, -6.0f),
			new Vector3(194.0f, 194.0f, 0.0f),
			CUIStartHelp.EM_TRANTYPE.UICAMERA,
			new GameObject[] { uiRock.m_objMainWeapon});
		uiStartHelp.RegColliderDlg(0, this.EventHelp4_Step2_3);
        uiStartHelp.RegBackBoard(this.EventHelp4_Step2_3);
	}
	
	private void EventHelp4_Step2_3()
	{
		string strContent = string.Empty;
		GameObject obj = GameObject.Find("UISimRock");
		// Clears the highlight by passing empty text and an empty target array, with both vectors
		// at x -1000 instead of on a widget.
		uiStartHelp.SwitchContentState(strContent,
			new Vector3(-1000.0f, -30.0f, -6.0f),
			new Vector3(-1000.0f, -30.0f, -6.0f),
			CUIStartHelp.EM_TRANTYPE.UICAMERA,
			new GameObject[] { });
		
		
		CTBLInfo.ST_Tank shipInfo = CTBLInfo.Inst.GetTank(CPlayerInfo.Instance.CurTank, 1);
		// Opens the special board for the player's current tank. Closing that board, tapping the
		// overlay target or tapping the back board all lead to EventHelp4_Step3.
		CUIManager.Inst.CreateUI(CUIManager.EM_UIList.EM_UIList_TankSpecial, true, null, CPlayerInfo.Instance.CurTank);
		CUITankSpecial uiSpecialBoard = CUIManager.Inst.GetUIComponent<CUITankSpecial>(CUIManager.EM_UIList.EM_UIList_TankSpecial);
		
		uiSpecialBoard.SetTag(string.Empty);
		uiSpecialBoard.RegisterCloseDlg(this.EventHelp4_Step3, true);
		
		uiStartHelp.RegColliderDlg(0, this.EventHelp4_Step3);
		uiStartHelp.RegBackBoard(this.EventHelp4_Step3);

	}
	
	private void EventHelp4_Step3()
	{
		string strContent = CStringMgr.GetSString(CStringMgr.CONTENT.CStartHelpUI_9);
		// The only step that highlights a scene object, found by name under ObjParent, and the
		// only one that passes MAINCAMERA instead of UICAMERA.
		GameObject obj = GameObject.Find("ObjParent");
		Transform tran = obj.transform.FindChild("Terrain05(Clone)");
		uiStartHelp.SwitchContentState(strContent,
			new Vector3(-170.0f, 180.0f, -6.0f),
			new Vector3(100.0f, 100.0f, 0.0f),
			CUIStartHelp.EM_TRANTYPE.MAINCAMERA,
			new GameObject[] { tran.gameObject});
		uiStartHelp.RegColliderDlg(0, this.EventHelp4_Step4);
        uiStartHelp.RegBackBoard(this.EventHelp4_Step4);
	}
	
	private void EventHelp4_Step4()
	{
		// Two single-page dialogs in a row close the lesson, each one chained to the next through
		// RegDlgOver.
		string[] strContent = new string[1];
		strContent[0] = CStringMgr.GetSString(CStringMgr.CONTENT.CStartHelpUI_10);
		CUIManager.Inst.SetUIVisible(CUIManager.EM_UIList.EM_UIList_StartHelp, true);
		
		uiStartHelp.SwitchDialogState(strContent);
		uiStartHelp.RegDlgOver(this.EventHelp4_Step5);
	}
	
	private void EventHelp4_Step5()
	{
		string[] strContent = new string[1];
		strContent[0] = CStringMgr.GetSString(CStringMgr.CONTENT.CStartHelpUI_11);
		CUIManager.Inst.SetUIVisible(CUIManager.EM_UIList.EM_UIList_StartHelp, true);
		
		uiStartHelp.SwitchDialogState(strContent);
		uiStartHelp.RegDlgOver(this.EventHelp4_Step6);
	}

	private void EventHelp4_Step6()
	{
		// Hides the overlay and advances the counter to 5. bStartHelping stays set and nothing is
		// saved, because step 5 continues from here in the same battle.
		CUIManager.Inst.SetUIVisible(CUIManager.EM_UIList.EM_UIList_StartHelp, false);
		
		++nStartHelpProgress;
		GameObject obj = GameObject.Find("UISimRock");
		CUISimRocker uiRock = obj.GetComponent<CUISimRocker>();
		// The rocker's board is shown only once the lesson is over.
		uiRock.ShowProBoard(true);
			
	}

	
	/////////////////////////////////////////////////////////////
	
		////////////////////介绍暂停
    private void OnHelp5_Start()
    {
		// Step 5 teaches the pause board: a dialog, a highlight on the pause button, a highlight
		// inside the board, a closing dialog, then a tank respawn.
		bStartHelping = true;
		CUIManager.Inst.SetUIVisible(CUIManager.EM_UIList.EM_UIList_StartHelp, true);
		string[] strContent = new string[1];
		strContent[0] = CStringMgr.GetSString(CStringMgr.CONTENT.CStartHelpUI_39);
		CUIManager.Inst.SetUIVisible(CUIManager.EM_UIList.EM_UIList_StartHelp, true);
		
		uiStartHelp.SwitchDialogState(strContent);
		uiStartHelp.RegDlgOver(this.EventHelp5_Step1);
    }
	
	private void EventHelp5_Step1()
	{
		// The tap on the pause button goes to EventHelp5_Step2, which opens the pause board
		// itself.
		string strContent = CStringMgr.GetSString(CStringMgr.CONTENT.CStartHelpUI_40);
		
		GameObject obj = GameObject.Find("UISimRock");
		CUISimRocker uiRock = obj.GetComponent<CUISimRocker>();		
		uiStartHelp.SwitchContentState(strContent,
			new Vector3(42.0f, 348.0f, -6.0f),
			new Vector3(194.0f, 194.0f, 0.0f),
			CUIStartHelp.EM_TRANTYPE.UICAMERA,
			new GameObject[] { uiRock.m_objPause});
		uiStartHelp.RegColliderDlg(0, this.EventHelp5_Step2);
		
	}
	
	private void EventHelp5_Step2()
	{
		GameObject obj = GameObject.Find("UISimRock");
		CUISimRocker uiRock = obj.GetComponent<CUISimRocker>();
		// Opens the pause board through the HUD's own handler first; the highlight below then
		// points at a widget inside that board.
		uiRock.OnClickPause(null);
		
    	CUIManager.Inst.SetUIVisible(CUIManager.EM_UIList.EM_UIList_StartHelp, false);
		CUIManager.Inst.SetUIVisible(CUIManager.EM_UIList.EM_UIList_StartHelp, true);
		string strContent = CStringMgr.GetSString(CStringMgr.CONTENT.CStartHelpUI_41);		
		CUIPause uiPause = CUIManager.Inst.GetUIComponent<CUIPause>(CUIManager.EM_UIList.EM_UIList_Pause);
		// The pause board's exit button stays disabled while the tutorial points at its control
		// widget.
		uiPause.m_uiExit.isEnabled =false;
		uiStartHelp.SwitchContentState(strContent,
			new Vector3(-542.0f, -4.0f, -6.0f),
			new Vector3(194.0f, 194.0f, 0.0f),
			CUIStartHelp.EM_TRANTYPE.UICAMERA,
			new GameObject[] { uiPause.m_uiCtrl.gameObject});
		uiStartHelp.RegColliderDlg(0, this.EventHelp5_Step3);

		uiStartHelp.RegBackBoard(this.EventHelp5_Step3);
	}
	
	
	private void EventHelp5_Step3()
	{
		CUIPause uiPause = CUIManager.Inst.GetUIComponent<CUIPause>(CUIManager.EM_UIList.EM_UIList_Pause);
		// Closes the pause board directly through CUIManager rather than through a pause handler.
		CUIManager.Inst.SetUIVisible(CUIManager.EM_UIList.EM_UIList_Pause, false);
		CUIManager.Inst.SetUIVisible(CUIManager.EM_UIList.EM_UIList_StartHelp, false);
		CUIManager.Inst.SetUIVisible(CUIManager.EM_UIList.EM_UIList_StartHelp, true);
		
		string[] strContent = new string[1];
		strContent[0] = CStringMgr.GetSString(CStringMgr.CONTENT.CStartHelpUI_42);
		CUIManager.Inst.SetUIVisible(CUIManager.EM_UIList.EM_UIList_StartHelp, true);
		
		uiStartHelp.SwitchDialogState(strContent);
		uiStartHelp.RegDlgOver(this.EventHelp5_Step4);
	}
	private void EventHelp5_Step4()
	{
		CUIManager.Inst.SetUIVisible(CUIManager.EM_UIList.EM_UIList_StartHelp, false);
		// Kills the player's tank and spawns a new self tank from fixed arguments before the step
		// closes.
		CTankManager.Instance.Self.Dead(false);
		CTankManager.Instance.InitSelfTank(4, 1, new Vector3(0.0f, 0.0f, -4.0f), -1, 1f,null);
		// The closing method is called directly, without waiting for another tap.
		EventHelp5_Step5();
		
	}
	
	private void EventHelp5_Step5()
	{
		CUIManager.Inst.SetUIVisible(CUIManager.EM_UIList.EM_UIList_StartHelp, false);
		bStartHelping = false;
		++nStartHelpProgress;
        // Ends the state set at the start of step 4. This is the first save of the tutorial, and
        // it sends 6.
        CUIBaseEventElements.bActive = false;
		SaveStartHelpProgress();
	}

	/////////////////////////////////////////////////////////////
	
	////////////////////进入商店指引
    private void OnHelp6_Start()
    {
		// Step 6 shows a dialog, then highlights the shop button; the tap moves the counter to 7
		// and opens the shop through OnShop.
		bStartHelping = true;
		CUIManager.Inst.SetUIVisible(CUIManager.EM_UIList.EM_UIList_StartHelp, true);
		string[] strContent = new string[1];
		strContent[0] = CStringMgr.GetSString(CStringMgr.CONTENT.CStartHelpUI_13);
		uiStartHelp.SwitchDialogState(strContent);
		uiStartHelp.RegDlgOver(this.EventHelp6_Step1);
    }
	
	private void EventHelp6_Step1()
	{
		string strContent = CStringMgr.GetSString(CStringMgr.CONTENT.CStartHelpUI_14);
		CUIMainBoard uiMain = CUIManager.Inst.GetUIComponent<CUIMainBoard>(CUIManager.EM_UIList.EM_UIList_MainBoard);
		uiStartHelp.SwitchContentState(strContent,
			new Vector3(-202.0f, -80.0f, -6.0f),
			new Vector3(160.0f, 70.0f, 0.0f),
			CUIStartHelp.EM_TRANTYPE.UICAMERA,
			new GameObject[] { uiMain.m_pBoardList.m_uiButtonShop.gameObject});
		uiStartHelp.RegColliderDlg(0, this.EventHelp6_Step2);
	}
	
	private void EventHelp6_Step2()
	{
		CUIManager.Inst.SetUIVisible(CUIManager.EM_UIList.EM_UIList_StartHelp, false);
		
		++nStartHelpProgress;
        bStartHelping = false;
	
		CUIMainBoard uiMain = CUIManager.Inst.GetUIComponent<CUIMainBoard>(CUIManager.EM_UIList.EM_UIList_MainBoard);
		uiMain.m_pBoardList.OnShop(null);
	}

	
		/////////////////////////////////////////////////////////////
	
	////////////////////商店指引
    private void OnHelp7_Start()
    {
		bStartHelping = true;
		CUIManager.Inst.SetUIVisible(CUIManager.EM_UIList.EM_UIList_StartHelp, true);
		string strContent = CStringMgr.GetSString(CStringMgr.CONTENT.CStartHelpUI_15);
		CUIShop uiShop = CUIManager.Inst.GetUIComponent<CUIShop>(CUIManager.EM_UIList.EM_UIList_Shop);
		// Step 7 targets the buy button of item 0 in the shop's first grid, and step 8 targets
		// item 1 of the same grid, so both items must exist.
		UIGrid.ST_GridItem sItem = uiShop.m_uiGrid[0].GetItemByIdx(0);
		CUIShopItem item = sItem.ele.GetComponent<CUIShopItem>();
		uiStartHelp.SwitchContentState(strContent,
			new Vector3(-440.0f, 20.0f, -6.0f),
			new Vector3(160.0f, 70.0f, 0.0f),
			CUIStartHelp.EM_TRANTYPE.UICAMERA,
			new GameObject[] { item.m_uiBuyBtn.gameObject});
		uiStartHelp.RegColliderDlg(0, this.EventHelp7_Step1);
    }
	
	private void EventHelp7_Step1()
	{
        CUIManager.Inst.SetUIVisible(CUIManager.EM_UIList.EM_UIList_StartHelp, false);
		
		// The counter moves to 8 before the purchase click is forwarded to item 0.
		++nStartHelpProgress;
        bStartHelping = false;

		CUIShop uiShop = CUIManager.Inst.GetUIComponent<CUIShop>(CUIManager.EM_UIList.EM_UIList_Shop);
		UIGrid.ST_GridItem sItem = uiShop.m_uiGrid[0].GetItemByIdx(0);
		CUIShopItem item = sItem.ele.GetComponent<CUIShopItem>();
		item.OnBuyBtn(null);
		
	}

	/////////////////////////////////////////////////////////////
	
	////////////////////商店指引2
    private void OnHelp8_Start()
    {
		bStartHelping = true;
		CUIManager.Inst.SetUIVisible(CUIManager.EM_UIList.EM_UIList_StartHelp, true);
		string strContent = CStringMgr.GetSString(CStringMgr.CONTENT.CStartHelpUI_16);
		CUIShop uiShop = CUIManager.Inst.GetUIComponent<CUIShop>(CUIManager.EM_UIList.EM_UIList_Shop);
		UIGrid.ST_GridItem sItem = uiShop.m_uiGrid[0].GetItemByIdx(1);
		CUIShopItem item = sItem.ele.GetComponent<CUIShopItem>();

		uiStartHelp.SwitchContentState(strContent,
			new Vector3(-40.0f, 20.0f, -6.0f),
			new Vector3(160.0f, 70.0f, 0.0f),
			CUIStartHelp.EM_TRANTYPE.UICAMERA,
			new GameObject[] { item.m_uiBuyBtn.gameObject});
		uiStartHelp.RegColliderDlg(0, this.EventHelp8_Step1);
    }
	
	private void EventHelp8_Step1()
	{
		CUIManager.Inst.SetUIVisible(CUIManager.EM_UIList.EM_UIList_StartHelp, false);
		++nStartHelpProgress;
        bStartHelping = false;
		// The save, at 9, happens before the purchase click on item 1 is forwarded.
		SaveStartHelpProgress();
		
		CUIShop uiShop = CUIManager.Inst.GetUIComponent<CUIShop>(CUIManager.EM_UIList.EM_UIList_Shop);
		UIGrid.ST_GridItem sItem = uiShop.m_uiGrid[0].GetItemByIdx(1);
		CUIShopItem item = sItem.ele.GetComponent<CUIShopItem>();
		item.OnBuyBtn(null);
		
	}

	///////////////////////////////////////////////////////////////
	
	////////////////背包指引
    private void OnHelp9_Start()
    {
		// Step 9 shows a dialog, highlights the tank icon on the player info board, then moves the
		// counter to 10 and forwards the icon click.
		bStartHelping = true;
		CUIManager.Inst.SetUIVisible(CUIManager.EM_UIList.EM_UIList_StartHelp, true);
		string[] strContent = new string[1];
		strContent[0] = CStringMgr.GetSString(CStringMgr.CONTENT.CStartHelpUI_17);
		uiStartHelp.SwitchDialogState(strContent);
		uiStartHelp.RegDlgOver(this.EventHelp9_Step1);
    }
	
	private void EventHelp9_Step1()
	{
		string strContent = CStringMgr.GetSString(CStringMgr.CONTENT.CStartHelpUI_18);
		CUIMainBoard uiMain = CUIManager.Inst.GetUIComponent<CUIMainBoard>(CUIManager.EM_UIList.EM_UIList_MainBoard);
		uiStartHelp.SwitchContentState(strContent,
			new Vector3(-245.0f, 251.0f, -6.0f),
			new Vector3(120.0f, 120.0f, 0.0f),
			CUIStartHelp.EM_TRANTYPE.UICAMERA,
			new GameObject[] { uiMain.m_pBoardPlayerInfo.m_uiSpriteTankIcon.gameObject});
		uiStartHelp.RegColliderDlg(0, this.EventHelp9_Step2);
	}
	
	private void EventHelp9_Step2()
	{
		CUIManager.Inst.SetUIVisible(CUIManager.EM_UIList.EM_UIList_StartHelp, false);
		++nStartHelpProgress;
        bStartHelping = false;
		
		CUIMainBoard uiMain = CUIManager.Inst.GetUIComponent<CUIMainBoard>(CUIManager.EM_UIList.EM_UIList_MainBoard);
		uiMain.m_pBoardPlayerInfo.OnClickTankIcon(null);
	}
	
		/////////////////////////////////////////////////////////////
	
	////////////////////进入装备指引
    private void OnHelp10_Start()
    {
		bStartHelping = true;
		CUIManager.Inst.SetUIVisible(CUIManager.EM_UIList.EM_UIList_StartHelp, true);
		string[] strContent = new string[1];
		strContent[0] = CStringMgr.GetSString(CStringMgr.CONTENT.CStartHelpUI_19);
		uiStartHelp.SwitchDialogState(strContent);
		uiStartHelp.RegDlgOver(this.EventHelp10_Step1);
    }
	
	private void EventHelp10_Step1()
	{
		string strContent = CStringMgr.GetSString(CStringMgr.CONTENT.CStartHelpUI_20);
		CUITankBag uiBag = CUIManager.Inst.GetUIComponent<CUITankBag>(CUIManager.EM_UIList.EM_UIList_TankBag);
		// Equipment slot index 3 is both the highlight and, in the closing callback, the slot that
		// gets clicked, so m_pEquipPos needs at least four entries.
		uiStartHelp.SwitchContentState(strContent,
			new Vector3(118.0f, 232.0f, -6.0f),
			new Vector3(150.0f, 150.0f, 0.0f),
			CUIStartHelp.EM_TRANTYPE.UICAMERA,
			new GameObject[] { uiBag.m_pEquipPos[3].gameObject});
		uiStartHelp.RegColliderDlg(0, this.EventHelp10_Step2);
	}
	
	private void EventHelp10_Step2()
	{
        CUIManager.Inst.SetUIVisible(CUIManager.EM_UIList.EM_UIList_StartHelp, false);
		
		// Counter to 11, then the slot click opens the next screen.
		++nStartHelpProgress;
        bStartHelping = false;
		
		CUITankBag uiBag = CUIManager.Inst.GetUIComponent<CUITankBag>(CUIManager.EM_UIList.EM_UIList_TankBag);
		uiBag.m_pEquipPos[3].OnClickSlot(null);
	}

	/////////////////////////////////////////////////////////////
	
	////////////////////装备升级指引
    private void OnHelp11_Start()
    {
		// Step 11 shows a dialog, highlights the compose button in the equipment panel, and
		// forwards OnComposeBtn after the counter reaches 12.
		bStartHelping = true;
		CUIManager.Inst.SetUIVisible(CUIManager.EM_UIList.EM_UIList_StartHelp, true);
		string[] strContent = new string[1];
		strContent[0] = CStringMgr.GetSString(CStringMgr.CONTENT.CStartHelpUI_21);
		uiStartHelp.SwitchDialogState(strContent);
		uiStartHelp.RegDlgOver(this.EventHelp11_Step1);
    }
	
	private void EventHelp11_Step1()
	{
		string strContent = CStringMgr.GetSString(CStringMgr.CONTENT.CStartHelpUI_22);
		CUIEquip uiEquip = CUIManager.Inst.GetUIComponent<CUIEquip>(CUIManager.EM_UIList.EM_UIList_Equip);
		uiStartHelp.SwitchContentState(strContent,
			new Vector3(159.0f, -22.0f, -6.0f),
			new Vector3(200.0f, 80.0f, 0.0f),
			CUIStartHelp.EM_TRANTYPE.UICAMERA,
			new GameObject[] { uiEquip.m_pEquipData.m_uiButtonCompose.gameObject});
			uiStartHelp.RegColliderDlg(0, this.EventHelp11_Step2);
	}
	
	private void EventHelp11_Step2()
	{
		CUIManager.Inst.SetUIVisible(CUIManager.EM_UIList.EM_UIList_StartHelp, false);
		
		++nStartHelpProgress;
        bStartHelping = false;
		
		CUIEquip uiEquip = CUIManager.Inst.GetUIComponent<CUIEquip>(CUIManager.EM_UIList.EM_UIList_Equip);
		uiEquip.m_pEquipData.OnComposeBtn(null);
	}

		/////////////////////////////////////////////////////////////
	
	////////////////////装备升级指引2
    private void OnHelp12_Start()
    {
		bStartHelping = true;
		CUIManager.Inst.SetUIVisible(CUIManager.EM_UIList.EM_UIList_StartHelp, true);
		string strContent = CStringMgr.GetSString(CStringMgr.CONTENT.CStartHelpUI_23);
		CUIEquipCompose uiEquipCompose = CUIManager.Inst.GetUIComponent<CUIEquipCompose>(CUIManager.EM_UIList.EM_UIList_EquipCompose);
		// Step 12 works on the first row of the compose list. Its toggle is highlighted first,
		// then selected in code, before the OK button is highlighted.
		UIGrid.ST_GridItem sItem = uiEquipCompose.m_uiGrid.GetItemByIdx(0);
		CUIEquipComposeItem uiItem = sItem.ele.GetComponent<CUIEquipComposeItem>();

		uiStartHelp.SwitchContentState(strContent,
			new Vector3(-223.0f, 326.0f, -6.0f),
			new Vector3(100.0f, 100.0f, 0.0f),
			CUIStartHelp.EM_TRANTYPE.UICAMERA,
			new GameObject[] { uiItem.m_uiToggleBtn.gameObject});
		
		uiStartHelp.RegColliderDlg(0, this.EventHelp12_Step1);
    }
	
	private void EventHelp12_Step1()
	{
		string strContent = CStringMgr.GetSString(CStringMgr.CONTENT.CStartHelpUI_24);
		CUIEquipCompose uiEquipCompose = CUIManager.Inst.GetUIComponent<CUIEquipCompose>(CUIManager.EM_UIList.EM_UIList_EquipCompose);
		UIGrid.ST_GridItem sItem = uiEquipCompose.m_uiGrid.GetItemByIdx(0);
		CUIEquipComposeItem uiItem = sItem.ele.GetComponent<CUIEquipComposeItem>();

		// The row is selected here in code; tapping the highlighted toggle only advances the
		// chain.
		uiItem.SetSelect(true);

		uiStartHelp.SwitchContentState(strContent,
			new Vector3(-235.0f, -90.0f, -6.0f),
			new Vector3(180.0f, 80.0f, 0.0f),
			CUIStartHelp.EM_TRANTYPE.UICAMERA,
			new GameObject[] { uiEquipCompose.m_uiOKBtn.gameObject});
		uiStartHelp.RegColliderDlg(0, this.EventHelp12_Step2);
	}
	
	private void EventHelp12_Step2()
	{
		CUIEquipCompose uiEquipCompose = CUIManager.Inst.GetUIComponent<CUIEquipCompose>(CUIManager.EM_UIList.EM_UIList_EquipCompose);
		// Confirms the compose through the board's own handler, then shows a closing dialog. The
		// counter advances to 13, and is saved, only after that dialog ends.
		uiEquipCompose.OnOKBtn(null);
		
		string[] strContent = new string[1];
		strContent[0] = CStringMgr.GetSString(CStringMgr.CONTENT.CStartHelpUI_25);
		uiStartHelp.SwitchDialogState(strContent);
		uiStartHelp.RegDlgOver(this.EventHelp12_Step3);
		
	}
	
	private void EventHelp12_Step3()
	{
		CUIManager.Inst.SetUIVisible(CUIManager.EM_UIList.EM_UIList_StartHelp, false);
		++nStartHelpProgress;
        bStartHelping = false;
		SaveStartHelpProgress();
	}

	/////////////////////////////////////////////////////////////
	
	////////////////////装备变更指引
    private void OnHelp13_Start()
    {
		// Step 13 shows a dialog, then highlights the button of equipment slot 0 in the tank bag.
		bStartHelping = true;
		CUIManager.Inst.SetUIVisible(CUIManager.EM_UIList.EM_UIList_StartHelp, true);
		string[] strContent = new string[1];
		strContent[0] = CStringMgr.GetSString(CStringMgr.CONTENT.CStartHelpUI_26);
		uiStartHelp.SwitchDialogState(strContent);
		uiStartHelp.RegDlgOver(this.EventHelp13_Step1);

    }
	
	private void EventHelp13_Step1()
	{
		CUITankBag uiBag = CUIManager.Inst.GetUIComponent<CUITankBag>(CUIManager.EM_UIList.EM_UIList_TankBag);

		string strContent = CStringMgr.GetSString(CStringMgr.CONTENT.CStartHelpUI_27);
		uiStartHelp.SwitchContentState(strContent,
			new Vector3(-305.0f, 300.0f, -6.0f),
			new Vector3(120.0f, 120.0f, 0.0f),
			CUIStartHelp.EM_TRANTYPE.UICAMERA,
			new GameObject[] { uiBag.m_pEquipPos[0].m_uiButtonSlot.gameObject});
			
			uiStartHelp.RegColliderDlg(0, this.EventHelp13_Step2);
	}
	
	
	private void EventHelp13_Step2()
	{
		CUIManager.Inst.SetUIVisible(CUIManager.EM_UIList.EM_UIList_StartHelp, false);
		
		CUITankBag uiBag = CUIManager.Inst.GetUIComponent<CUITankBag>(CUIManager.EM_UIList.EM_UIList_TankBag);
		// The slot click is forwarded while the overlay is hidden, and the overlay is shown again
		// afterwards for the next highlight.
		uiBag.m_pEquipPos[0].OnClickSlot(null);
		
		CUIManager.Inst.SetUIVisible(CUIManager.EM_UIList.EM_UIList_StartHelp, true);
		CUIEquip uiEquip = CUIManager.Inst.GetUIComponent<CUIEquip>(CUIManager.EM_UIList.EM_UIList_Equip);
		// Row index 1 is highlighted, so the equipment list needs at least two rows. With fewer
		// rows the step jumps to EventHelp13_Step4 and ends without equipping anything: a one-row
		// list goes straight to the close, saves 14 and skips OnEquipBtn.
		if (uiEquip.m_pEquipList.m_uiGrid.GetItemCount() >= 2)
		{
			CUIEquipListItem item = uiEquip.m_pEquipList.m_uiGrid.GetItemByIdx(1).ele.GetComponent<CUIEquipListItem>();

			string strContent = CStringMgr.GetSString(CStringMgr.CONTENT.CStartHelpUI_28);
			uiStartHelp.SwitchContentState(strContent,
				new Vector3(-188.0f, 300.0f, -6.0f),
				new Vector3(200.0f, 100.0f, 0.0f),
				CUIStartHelp.EM_TRANTYPE.UICAMERA,
				new GameObject[] { item.m_uiIcon.gameObject});
			uiStartHelp.RegColliderDlg(0, this.EventHelp13_Step3);
		}
		else
			EventHelp13_Step4();
	}
	private void EventHelp13_Step3()
	{
		CUIEquip uiEquip = CUIManager.Inst.GetUIComponent<CUIEquip>(CUIManager.EM_UIList.EM_UIList_Equip);
		// Checks the row count again before touching row 1, with the same fallback to the close.
		if (uiEquip.m_pEquipList.m_uiGrid.GetItemCount() >= 2)
		{
			CUIEquipListItem item = uiEquip.m_pEquipList.m_uiGrid.GetItemByIdx(1).ele.GetComponent<CUIEquipListItem>();
			
			// Selects row 1 through its own handler, so the equip button highlighted next acts on
			// that row.
			item.OnClickThis(null);

			string strContent = CStringMgr.GetSString(CStringMgr.CONTENT.CStartHelpUI_29);
			uiStartHelp.SwitchContentState(strContent,
				new Vector3(100.0f, -110.0f, -6.0f),
				new Vector3(200.0f, 100.0f, 0.0f),
				CUIStartHelp.EM_TRANTYPE.UICAMERA,
				new GameObject[] { uiEquip.m_pEquipData.m_uiButtonEquip.gameObject});
			uiStartHelp.RegColliderDlg(0, this.EventHelp13_Step4);
		}
		else
			EventHelp13_Step4();
	}
	
	
	private void EventHelp13_Step4()
	{
		CUIManager.Inst.SetUIVisible(CUIManager.EM_UIList.EM_UIList_StartHelp, false);
		++nStartHelpProgress;
        bStartHelping = false;
		
		// Saves 14 before the equip click, which is forwarded only when the two-row condition
		// still holds.
		SaveStartHelpProgress();
		
		CUIEquip uiEquip = CUIManager.Inst.GetUIComponent<CUIEquip>(CUIManager.EM_UIList.EM_UIList_Equip);
		if (uiEquip.m_pEquipList.m_uiGrid.GetItemCount() >= 2)
		{
			uiEquip.m_pEquipData.OnEquipBtn(null);
		}
	}	
	/////////////////////////////////////////////////////////////
	
	////////////////////装备变更指引2
    private void OnHelp14_Start()
    {
		// Step 14 shows a dialog, then highlights the level-up button of equipment slot 0.
		bStartHelping = true;
		CUIManager.Inst.SetUIVisible(CUIManager.EM_UIList.EM_UIList_StartHelp, true);
		string[] strContent = new string[1];
		strContent[0] = CStringMgr.GetSString(CStringMgr.CONTENT.CStartHelpUI_30);
		uiStartHelp.SwitchDialogState(strContent);
		uiStartHelp.RegDlgOver(this.EventHelp14_Step1);

    }
	
	private void EventHelp14_Step1()
	{
		CUITankBag uiBag = CUIManager.Inst.GetUIComponent<CUITankBag>(CUIManager.EM_UIList.EM_UIList_TankBag);

		string strContent = CStringMgr.GetSString(CStringMgr.CONTENT.CStartHelpUI_31);
		uiStartHelp.SwitchContentState(strContent,
			new Vector3(-305.0f, 300.0f, -6.0f),
			new Vector3(120.0f, 120.0f, 0.0f),
			CUIStartHelp.EM_TRANTYPE.UICAMERA,
			new GameObject[] { uiBag.m_pEquipPos[0].m_uiButtonLvUp.gameObject});
			
			uiStartHelp.RegColliderDlg(0, this.EventHelp14_Step2);
	}
	
	private void EventHelp14_Step2()
	{
		CUIManager.Inst.SetUIVisible(CUIManager.EM_UIList.EM_UIList_StartHelp, false);
        ++nStartHelpProgress;
        bStartHelping = false;
		// Saves 15, then forwards the level-up click for slot 0.
		SaveStartHelpProgress();

		CUITankBag uiBag = CUIManager.Inst.GetUIComponent<CUITankBag>(CUIManager.EM_UIList.EM_UIList_TankBag);
		uiBag.m_pEquipPos[0].OnClickLvUp(null);
	}
	/////////////////////////////////////////////////////////////
	
	////////////////////新坦克登场指引
    private void OnHelp15_Start()
    {
		// Step 15, the last one, leads through the tank bag's right button, buy and level-up
		// buttons, the level-up board and its special button.
		bStartHelping = true;
		CUIManager.Inst.SetUIVisible(CUIManager.EM_UIList.EM_UIList_StartHelp, true);
		string[] strContent = new string[1];
		strContent[0] = CStringMgr.GetSString(CStringMgr.CONTENT.CStartHelpUI_32);
		uiStartHelp.SwitchDialogState(strContent);
		uiStartHelp.RegDlgOver(this.EventHelp15_Step0);
    }
	
	private void EventHelp15_Step0()
	{
		string strContent = CStringMgr.GetSString(CStringMgr.CONTENT.CStartHelpUI_33);
		CUITankBag uiBag = CUIManager.Inst.GetUIComponent<CUITankBag>(CUIManager.EM_UIList.EM_UIList_TankBag);
		uiStartHelp.SwitchContentState(strContent,
			new Vector3(130.0f, 10.0f, -6.0f),
			new Vector3(100.0f, 100.0f, 0.0f),
			CUIStartHelp.EM_TRANTYPE.UICAMERA,
			new GameObject[] { uiBag.m_uiButtonRight.gameObject});
		uiStartHelp.RegColliderDlg(0, this.EventHelp15_Step1);
	}
	private void EventHelp15_Step1()
	{
		CUITankBag uiBag = CUIManager.Inst.GetUIComponent<CUITankBag>(CUIManager.EM_UIList.EM_UIList_TankBag);
		// Runs the bag's right-button handler before the next dialog is shown.
		uiBag.OnClickRight(null);
		string[] strContent = new string[1];
		strContent[0] = CStringMgr.GetSString(CStringMgr.CONTENT.CStartHelpUI_34);
		uiStartHelp.SwitchDialogState(strContent);
		uiStartHelp.RegDlgOver(this.EventHelp15_Step1_2);
	}
	
	private void EventHelp15_Step1_2()
	{
		string strContent = CStringMgr.GetSString(CStringMgr.CONTENT.CStartHelpUI_35);
		CUITankBag uiBag = CUIManager.Inst.GetUIComponent<CUITankBag>(CUIManager.EM_UIList.EM_UIList_TankBag);
		uiStartHelp.SwitchContentState(strContent,
			new Vector3(115.0f, 5.0f, -6.0f),
			new Vector3(150.0f, 100.0f, 0.0f),
			CUIStartHelp.EM_TRANTYPE.UICAMERA,
			new GameObject[] { uiBag.m_uiButtonBuy.gameObject});
		// The buy button is only pointed at. Tapping it leads to EventHelp15_Step2, which
		// highlights the level-up button with the same vectors and calls no buy handler.
		uiStartHelp.RegColliderDlg(0, this.EventHelp15_Step2);
		
	}
	
	
	private void EventHelp15_Step2()
	{
		string strContent = CStringMgr.GetSString(CStringMgr.CONTENT.CStartHelpUI_36);
		CUITankBag uiBag = CUIManager.Inst.GetUIComponent<CUITankBag>(CUIManager.EM_UIList.EM_UIList_TankBag);
		uiStartHelp.SwitchContentState(strContent,
			new Vector3(115.0f, 5.0f, -6.0f),
			new Vector3(150.0f, 100.0f, 0.0f),
			CUIStartHelp.EM_TRANTYPE.UICAMERA,
			new GameObject[] { uiBag.m_uiButtonLvUp.gameObject});
		uiStartHelp.RegColliderDlg(0, this.EventHelp15_Step3);
	}
	
	
	private void EventHelp15_Step3()
	{
		CUIManager.Inst.SetUIVisible(CUIManager.EM_UIList.EM_UIList_StartHelp, false);
		
		CUITankBag uiBag = CUIManager.Inst.GetUIComponent<CUITankBag>(CUIManager.EM_UIList.EM_UIList_TankBag);
		// Opens the tank level-up board through the bag's handler while the overlay is hidden,
		// then brings the overlay back for a dialog.
		uiBag.OnClickLvUp(null);
		
		CUIManager.Inst.SetUIVisible(CUIManager.EM_UIList.EM_UIList_StartHelp, true);
		string[] strContent = new string[1];
		strContent[0] = CStringMgr.GetSString(CStringMgr.CONTENT.CStartHelpUI_37);
		CUITankLvUp uiTankLvUp = CUIManager.Inst.GetUIComponent<CUITankLvUp>(CUIManager.EM_UIList.EM_UIList_TankLvUp);
		// The tank is hidden during this dialog; EventHelp15_Step4 shows it again once the dialog
		// is done.
		uiTankLvUp.ShowTank(false);
		uiStartHelp.SwitchDialogState(strContent);
		uiStartHelp.RegDlgOver(this.EventHelp15_Step4);
	}
	
	private void EventHelp15_Step4()
	{
		string strContent = CStringMgr.GetSString(CStringMgr.CONTENT.CStartHelpUI_38);
		CUITankLvUp uiTankLvUp = CUIManager.Inst.GetUIComponent<CUITankLvUp>(CUIManager.EM_UIList.EM_UIList_TankLvUp);
		uiTankLvUp.ShowTank(true);
		uiStartHelp.SwitchContentState(strContent,
			new Vector3(-230.0f, 120.0f, -6.0f),
			new Vector3(100.0f, 100.0f, 0.0f),
			CUIStartHelp.EM_TRANTYPE.UICAMERA,
			new GameObject[] { uiTankLvUp.m_uiSlotPre.m_uiButtonSpecial.gameObject});
		uiStartHelp.RegColliderDlg(0, this.EventHelp15_Step5);
	}
	
	private void EventHelp15_Step5()
	{
		CUITankLvUp uiTankLvUp = CUIManager.Inst.GetUIComponent<CUITankLvUp>(CUIManager.EM_UIList.EM_UIList_TankLvUp);
		// The special click is forwarded before the overlay is hidden.
		uiTankLvUp.m_uiSlotPre.OnClickSpecial(null);
		
		CUIManager.Inst.SetUIVisible(CUIManager.EM_UIList.EM_UIList_StartHelp, false);
		
		// The counter reaches 16 and is saved. No EMSTEP value is 16, so from then on CheckHelp
		// returns false for every step.
		++nStartHelpProgress;
        bStartHelping = false;
		SaveStartHelpProgress();
	}
}
