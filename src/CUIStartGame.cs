using System;
using System.Collections.Generic;                      // 导入C#泛型集合的命名空间。
using UnityEngine;                                     // 导入Unity引擎的命名空间。

public class CUIStartGame : CUIBase

{
    public CUIAcToggle m_uiButtonMusic;
    public UIButton m_uiButtonHelp;
    public CUIAcToggle m_uiButtonAudio;

    public AudioClip m_pMainMusic = null;
	public bool bPlayingMusic;
    
    public UIButton m_uiRegistBtn;
    public UIButton m_uiLoginBtn;
    public UIButton m_uiQuickGameBtn;

    public UIInput m_uiNameInput;
    public UIInput m_uiPwdInput;

    public GameObject m_DefaultPanle;

    // 初始化本界面。
    private void Start()
    {
        m_uiButtonMusic.m_dlgActive = OnClickMusic;
        m_uiButtonAudio.m_dlgActive = OnClickAudio;
        UIEventListener.Get(m_uiButtonHelp.gameObject).onClick += this.OnClickHelp;

        UIEventListener.Get(m_uiRegistBtn.gameObject).onClick += this.OnClickRegist;
        UIEventListener.Get(m_uiLoginBtn.gameObject).onClick += this.OnClieckLogin;
		UIEventListener.Get(m_uiQuickGameBtn.gameObject).onClick += this.OnClickQuickGame;

        String strName,strPwd;

        // 读取玩家信息
        CGameDataMgr.Instance.LoadAccount(out strName,out strPwd);
        CGameDataMgr.Instance.LoadGameConfig();

        m_uiNameInput.value = strName;
        m_uiPwdInput.value = strPwd;

        m_DefaultPanle.SetActive(false);

		#if UNITY_ANDROID && !UNITY_EDITOR
		m_uiQuickGameBtn.gameObject.SetActive(false);
		#else
		m_uiQuickGameBtn.gameObject.SetActive(true);
		#endif
		
        CUIManager.Inst.CreateUI(CUIManager.EM_UIList.EM_UIList_StartHelp, false, OnLoadStartHelpComplete);
    }

    // 帧刷新本界面。
    private void Update()
    { }

    public void OnClickMusic(bool bActive)
    {
        CAudioManager.Inst.bOpenMusic = bActive;
		
		PlayMusic(bActive);
    }

    public void OnClickHelp(GameObject go)
    {
        CUIManager.Inst.CreateUI(CUIManager.EM_UIList.EM_UIList_Help, true);
    }

    public void OnClickAudio(bool bActive)
    {
        CAudioManager.Inst.bOpenSound = bActive;
    }

    public void StartGame()
    {
        // 关闭开始游戏的特效
        GameObject objDefault = GameObject.Find("UIDefault");
        if (objDefault != null)
        {
            CUIDefault uiDefault = objDefault.GetComponent<CUIDefault>();
            uiDefault.SetEffect(false);
        }
        // 加载玩家数据
        CPlayerInfo.Instance.Init(() =>
        {

            if (CPlayerInfo.Instance.Name.Equals(string.Empty) || CPlayerInfo.Instance.Icon.Equals(string.Empty))
            {
                CUIManager.Inst.CreateUI(CUIManager.EM_UIList.EM_UIList_CreateChar, true);
                CUIManager.Inst.SetUIVisible(CUIManager.EM_UIList.EM_UIList_Start, false);
            }
            else
            {
                CUIManager.Inst.SetUIVisible(CUIManager.EM_UIList.EM_UIList_Start, false);
                if (!CStartHelperMgr.Instance.CheckHelp(CStartHelperMgr.EMSTEP.ENTERPVE))
                {
                    CUIManager.Inst.CreateUI(CUIManager.EM_UIList.EM_UIList_MainBoard, true, null);
                }
            }
        });
    }

    public override void OnVisibleChange(bool visible)
    {
        if (visible)
        {
            m_uiButtonAudio.DoActive(CAudioManager.Inst.bOpenSound);
            m_uiButtonMusic.DoActive(CAudioManager.Inst.bOpenMusic);
        }
    }
	
	public void PlayMusic(bool bPlay)
	{
		if (bPlay)
		{
			if (!bPlayingMusic)
			{
				CAudioManager.Inst.PlayMusic(m_pMainMusic, true);
				bPlayingMusic = true;
			}
		}
		else
		{
			CAudioManager.Inst.StopMusic(m_pMainMusic);
			bPlayingMusic = false;
		}
	}
	
	private void OnClickQuickGame(GameObject go)
	{
		SDKAdapter.Instance.SetLoginCallback(SDKLoginCallback);
		SDKAdapter.Instance.Login();
	}
	
	private void SDKLoginCallback(bool isSuccess)
	{
		Debug.Log("SDKLoginCallback: " + isSuccess);
		if (isSuccess)
		{
			Debug.Log(SDKAdapter.Instance.user.getChannelId() + " - " + SDKAdapter.Instance.user.getChannelUserId());
			
			Server.Instance.Send(new object[]{"account_fastRegist", SDKAdapter.Instance.user.getChannelId() + "-" + SDKAdapter.Instance.user.getChannelUserId(), SDKAdapter.Instance.user.getPlatform()}, (JSONNode json)=>
			{
				int code = json["code"].AsInt;
				
	            switch (code)
	            {
	                case 1:
	                    CPlayerInfo.Instance.PlayerID = json["playerID"].Value;
	                    CPlayerInfo.Instance.SessionID = json["sessionID"].Value;
	                    CGameDataMgr.Instance.SaveAccount(m_uiNameInput.value, m_uiPwdInput.value);
	                    StartGame();
	
	                    TDGAAccount.SetAccount(CPlayerInfo.Instance.PlayerID);
	                    TDGAAccount.Instance.SetAccountName(m_uiNameInput.value);
	                    TDGAAccount.Instance.SetAccountType(AccountType.REGISTERED);
	                    break;
	
	                default:    // 登录失败时密码错误
	                    CUIMsgBox.Show("登陆失败，用户名或密码错误", 0, string.Empty, string.Empty, null);
	                    break;
	            }
				
			});
		}
	}

    private void LoginResult(string param)
    {
        JSONNode json = JSONNode.Parse(param);

        string id = json["id"].Value;
        string name = json["name"].Value;
        string token = json["token"].Value;

        Server.Instance.Send(new object[]{"zqlogin", id, token, "wp8", name}, (JSONNode json_) =>
        {
            int code = json_["code"].AsInt;
            if (code != 1)
            {
                CUIMsgBox.Show(CStringMgr.GetSString(CStringMgr.CONTENT.UI_RegisterFailed3), 0, string.Empty, string.Empty, null);
                return;
            }
            else
            {
                String playerID = json_["playerID"].Value;
                String session = json_["sessionID"].Value;
                CPlayerInfo.Instance.PlayerID = playerID;
                CPlayerInfo.Instance.SessionID = session;
                CGameDataMgr.Instance.SaveAccount(m_uiNameInput.value, m_uiPwdInput.value);
                StartGame();

                TDGAAccount.SetAccount(CPlayerInfo.Instance.PlayerID);
                TDGAAccount.Instance.SetAccountName(m_uiNameInput.value);
                TDGAAccount.Instance.SetAccountType(AccountType.REGISTERED);
            }
        });
    }

    #region 登录、注册
    private void OnClieckLogin(GameObject go)
    {
        if (!CheckText())   // 检测规则
        {
            return;
        }

        Server.Instance.Send(
            new object[] { "account_login", m_uiNameInput.value, m_uiPwdInput.value, Server.VERSION},
            (JSONNode res) =>
            {
                int code = res["code"].AsInt;

                switch (code)
                {
                    case 1:
                        CPlayerInfo.Instance.PlayerID = res["playerID"].Value;
                        CPlayerInfo.Instance.SessionID = res["sessionID"].Value;
                        CGameDataMgr.Instance.SaveAccount(m_uiNameInput.value, m_uiPwdInput.value);
                        StartGame();

                        TDGAAccount.SetAccount(CPlayerInfo.Instance.PlayerID);
                        TDGAAccount.Instance.SetAccountName(m_uiNameInput.value);
                        TDGAAccount.Instance.SetAccountType(AccountType.REGISTERED);
                        break;
                    
                    default:    // 登录失败时密码错误
                        CUIMsgBox.Show(CStringMgr.GetSString(CStringMgr.CONTENT.UI_LoginFailed), 0, string.Empty, string.Empty, null);
                        break;
                }
            });
    }

    private void OnClickRegist(GameObject go)
    { 
        if (!CheckText())   // 检测规则
        {
            return;
        }

        Server.Instance.Send(
            new object[] { "account_regist", m_uiNameInput.value, m_uiPwdInput.value, 0, Server.VERSION },     // 提交用户名、密码并且请求注册次序号
            (JSONNode res) =>
            {
                int code = res["code"].AsInt;

                switch (code)
                {
                    case 1:     // 注册成功
                        CPlayerInfo.Instance.PlayerID = res["playerID"].Value;
                        CPlayerInfo.Instance.SessionID = res["sessionID"].Value;
                        CGameDataMgr.Instance.SaveAccount(m_uiNameInput.value, m_uiPwdInput.value);
                        StartGame();

                        TDGAAccount.SetAccount(CPlayerInfo.Instance.PlayerID);
                        TDGAAccount.Instance.SetAccountName(m_uiNameInput.value);
                        TDGAAccount.Instance.SetAccountType(AccountType.REGISTERED);
                        break;
                    
                    case 2:
                        CUIMsgBox.Show(CStringMgr.GetSString(CStringMgr.CONTENT.UI_RegisterFailed), 0, string.Empty, string.Empty, null);
                        break;
                    
                    case 3:
                    case 4:
                        CUIMsgBox.Show(CStringMgr.GetSString(CStringMgr.CONTENT.UI_RegisterFailed2), 0, string.Empty, string.Empty, null);
                        break;
                    

                    default:
                        CUIMsgBox.Show(CStringMgr.GetSString(CStringMgr.CONTENT.UI_RegisterFailed3), 0, string.Empty, string.Empty, null);
                        break;
                }
            }
        );
    }
    #endregion

    private void SDKLogin(string param)
    {
        string[] strs = param.Split('|');
        bool bSuccess = strs[0].Equals("1");
        string id = strs[1];
        string email = strs[2];
        string token = strs[3];

        if (bSuccess)
        {
            Server.Instance.Send(new object[] { "zqlogin", id, token, "thailand" }, (JSONNode json) =>
            {
                if (json["code"].AsInt != 1)
                {
                    CUIMsgBox.Show(CStringMgr.GetSString(CStringMgr.CONTENT.UI_RegisterFailed3), 0, string.Empty, string.Empty, null);
                }
                else
                {
                    String playerID = json["playerID"].Value;
                    String session = json["sessionID"].Value;
                    CPlayerInfo.Instance.PlayerID = playerID;
                    CPlayerInfo.Instance.SessionID = session;
                    CGameDataMgr.Instance.SaveAccount(m_uiNameInput.value, m_uiPwdInput.value);
                    StartGame();

                    TDGAAccount.SetAccount(CPlayerInfo.Instance.PlayerID);
                    TDGAAccount.Instance.SetAccountName(m_uiNameInput.value);
                    TDGAAccount.Instance.SetAccountType(AccountType.REGISTERED);
                }

            });
        }
    }

    #region  Private Function
    private bool CheckText()
    {
        // 检测规则
        if (m_uiNameInput.value.Length <= 0 && m_uiPwdInput.value.Length <= 0)
        {
            CUIMsgBox.Show(CStringMgr.GetSString(CStringMgr.CONTENT.UI_InputUserPwdRegister), 0, string.Empty, string.Empty, null);
            return false;
        }

        if (m_uiNameInput.value.Length >= 4 && m_uiPwdInput.value.Length >= 4)
        {
            return true;
        }

        CUIMsgBox.Show(CStringMgr.GetSString(CStringMgr.CONTENT.UI_UserPwdErr), 0, string.Empty, string.Empty, null);
        return false;
    }
    #endregion

    #region  CallBack
    private void OnLoadStartHelpComplete(object obj)
    {
        CUIStartHelp uiStartHelp = CUIManager.Inst.GetUIComponent<CUIStartHelp>(CUIManager.EM_UIList.EM_UIList_StartHelp);
        CStartHelperMgr.Instance.uiStartHelp = uiStartHelp;
    }
    #endregion
}
