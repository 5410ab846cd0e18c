using UnityEngine;

/// <summary>
/// Local saves in PlayerPrefs: the last account and the game settings (shadow, stick type, music,
/// sound). Also the engine's log hook.
/// </summary>
public class CGameDataMgr
{
    protected const string KEY_ACCOUNT = "Account";
    protected const string KEY_PASSWORD = "Password";
    protected const string KEY_SHADOW = "ShadowOpen";
    protected const string KEY_ROCKER = "SimRockerType";
    public const string KEY_MUSIC = "OpenMusic";
    public const string KEY_SOUND = "OpenSound";

    private static CGameDataMgr m_Instance = new CGameDataMgr();
    public static CGameDataMgr Instance
    {
        get { return m_Instance; }
    }

    private CGameDataMgr()
    {
    }

    public void LoadAccount(out string strName, out string strPwd)
    {
        strName = PlayerPrefs.GetString(KEY_ACCOUNT, string.Empty);
        strPwd = PlayerPrefs.GetString(KEY_PASSWORD, string.Empty);
    }

    public void SaveAccount(string strName, string strPwd)
    {
        PlayerPrefs.SetString(KEY_ACCOUNT, strName);
        PlayerPrefs.SetString(KEY_PASSWORD, strPwd);
        PlayerPrefs.Save();
    }

    /// <summary>
    /// Unsaved settings keep their current values. The audio switches are read by CAudioManager itself.
    /// </summary>
    public void LoadGameConfig()
    {
        CUISimRocker.bShadowOpen = PlayerPrefs.GetInt(KEY_SHADOW, CUISimRocker.bShadowOpen ? 1 : 0) == 1;
        CUISimRocker.emSimRockerType = (CUISimRocker.EM_SIMROCKER)PlayerPrefs.GetInt(KEY_ROCKER, (int)CUISimRocker.emSimRockerType);
    }

    public void SaveGameConfig()
    {
        PlayerPrefs.SetInt(KEY_SHADOW, CUISimRocker.bShadowOpen ? 1 : 0);
        PlayerPrefs.SetInt(KEY_ROCKER, (int)CUISimRocker.emSimRockerType);
        PlayerPrefs.SetInt(KEY_MUSIC, CAudioManager.Inst.bOpenMusic ? 1 : 0);
        PlayerPrefs.SetInt(KEY_SOUND, CAudioManager.Inst.bOpenSound ? 1 : 0);
        PlayerPrefs.Save();
    }

    /// <summary>
    /// Hooked to Application.RegisterLogCallback. Nothing to add: the engine already writes every log
    /// line, exceptions with their stack, to standard error.
    /// </summary>
    public void ProcessException(string condition, string stackTrace, LogType type)
    {
    }
}
