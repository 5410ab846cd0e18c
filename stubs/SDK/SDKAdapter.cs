// Stand-in for the channel SDK: signs in one local channel user and calls back; Exit calls back at once.
using System;

public class SDKAdapter
{
    public class SDKUser
    {
        public string getChannelId() { return "local"; }
        public string getChannelUserId() { return Environment.UserName; }
        public string getPlatform() { return "local"; }
    }

    private static SDKAdapter m_Instance = new SDKAdapter();
    public static SDKAdapter Instance { get { return m_Instance; } }

    public SDKUser user;
    private Action<bool> m_dlgLogin;

    public static string GetMetadata(string key) { return "local"; }

    public void SetLoginCallback(Action<bool> cb) { m_dlgLogin = cb; }

    public void Login()
    {
        user = new SDKUser();
        if (m_dlgLogin != null) m_dlgLogin(true);
    }

    public void Exit(Action onExit) { onExit(); }
}
