using UnityEngine;
using System.Collections.Generic;
using System.Globalization;
using System.Text;

public delegate void OnData(JSONNode json);

/// <summary>
/// Link to the game server. Each request is POSTed as a JSON array to the address in
/// Resources/Config/Server; the reply, one JSON object, goes to the callback on the main thread in a
/// later frame. Failures show a message box and skip the callback. The loading screen is up while
/// any request is out.
/// </summary>
public class Server
{
    public static string VERSION = "1.0.0";

    /// <summary>
    /// Seconds of wall-clock time; engine time is simulated and may run ahead of the network.
    /// </summary>
    protected const double TIMEOUT = 8.0;

    protected class ST_Request
    {
        public WWW www;
        public OnData dlg;
        public System.DateTime tSend;
    }

    /// <summary>
    /// Polls the requests once a frame.
    /// </summary>
    protected class CServerPoller : MonoBehaviour
    {
        void Update()
        {
            Server.Instance.Poll();
        }
    }

    private static Server m_Instance = new Server();
    public static Server Instance
    {
        get { return m_Instance; }
    }

    private Server()
    {
    }

    protected string m_strUrl;
    protected GameObject m_objPoller;
    protected List<ST_Request> m_listRequest = new List<ST_Request>();

    /// <summary>
    /// args[0] is the command, the rest its arguments.
    /// </summary>
    public void Send(object[] args, OnData cb)
    {
        Post(args, cb);
    }

    /// <summary>
    /// Sends [cmd, playerID, sessionID, args...]; args may be null.
    /// </summary>
    public void SendToPlayer(string cmd, object[] args, OnData cb)
    {
        List<object> msg = new List<object>();
        msg.Add(cmd);
        msg.Add(CPlayerInfo.Instance.PlayerID);
        msg.Add(CPlayerInfo.Instance.SessionID);
        if (args != null)
        {
            msg.AddRange(args);
        }
        Post(msg.ToArray(), cb);
    }

    protected void Post(object[] msg, OnData cb)
    {
        if (m_strUrl == null)
        {
            m_strUrl = (Resources.Load("Config/Server") as TextAsset).text.Trim();
        }
        if (m_objPoller == null)
        {
            m_objPoller = new GameObject("ServerPoller");
            m_objPoller.AddComponent<CServerPoller>();
            Object.DontDestroyOnLoad(m_objPoller);
        }

        ST_Request req = new ST_Request();
        req.www = new WWW(m_strUrl, Encoding.UTF8.GetBytes(ToJSON(msg)));
        req.dlg = cb;
        req.tSend = System.DateTime.UtcNow;
        m_listRequest.Add(req);
        if (m_listRequest.Count == 1)
        {
            CUIManager.Inst.CreateUI(CUIManager.EM_UIList.EM_UIList_Loading, true);
        }
    }

    protected void Poll()
    {
        List<ST_Request> listDone = new List<ST_Request>();
        foreach (ST_Request req in m_listRequest)
        {
            if (req.www.isDone || (System.DateTime.UtcNow - req.tSend).TotalSeconds > TIMEOUT)
            {
                listDone.Add(req);
            }
        }
        if (listDone.Count == 0)
        {
            return;
        }

        // Taken off the list before any callback runs, since callbacks send new requests.
        foreach (ST_Request req in listDone)
        {
            m_listRequest.Remove(req);
        }
        if (m_listRequest.Count == 0)
        {
            CUIManager.Inst.SetUIVisible(CUIManager.EM_UIList.EM_UIList_Loading, false);
        }

        foreach (ST_Request req in listDone)
        {
            Finish(req);
        }
    }

    protected void Finish(ST_Request req)
    {
        if (!req.www.isDone)
        {
            req.www.Dispose();
            ShowError(CStringMgr.CONTENT.Common_ConnectTimeOut);
            return;
        }
        if (!string.IsNullOrEmpty(req.www.error))
        {
            Debug.LogWarning("Server error: " + req.www.error);
            ShowError(CStringMgr.CONTENT.Common_ServerDisconnect);
            return;
        }

        JSONNode json = null;
        try
        {
            json = JSONNode.Parse(req.www.text);
        }
        catch (System.Exception e)
        {
            Debug.LogWarning("Server reply: " + e.Message);
        }
        if (!(json is JSONClass))
        {
            ShowError(CStringMgr.CONTENT.Common_ServerDataErr);
            return;
        }

        if (req.dlg != null)
        {
            req.dlg(json);
        }
    }

    protected void ShowError(CStringMgr.CONTENT content)
    {
        CUIMsgBox.Show(CStringMgr.GetSString(content), true);
    }

    protected static string ToJSON(object[] msg)
    {
        StringBuilder sb = new StringBuilder("[");
        for (int i = 0; i < msg.Length; ++i)
        {
            if (i > 0)
            {
                sb.Append(',');
            }
            object o = msg[i];
            if (o == null)
            {
                sb.Append("null");
            }
            else if (o is int)
            {
                sb.Append(((int)o).ToString(CultureInfo.InvariantCulture));
            }
            else if (o is float)
            {
                sb.Append(((float)o).ToString("R", CultureInfo.InvariantCulture));
            }
            else
            {
                AppendString(sb, o.ToString());
            }
        }
        return sb.Append(']').ToString();
    }

    protected static void AppendString(StringBuilder sb, string s)
    {
        sb.Append('"');
        foreach (char c in s)
        {
            if (c == '"' || c == '\\')
            {
                sb.Append('\\').Append(c);
            }
            else if (c < ' ')
            {
                sb.Append("\\u").Append(((int)c).ToString("x4"));
            }
            else
            {
                sb.Append(c);
            }
        }
        sb.Append('"');
    }
}
