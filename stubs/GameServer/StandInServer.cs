// Stand-in for the game server: HTTP on a loopback prefix; a JSON array in, one JSON object out.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Text.Json;
using System.Text.Json.Nodes;
using System.Threading;

namespace GameServer
{
    public partial class StandInServer
    {
        public Store Store { get; } = new Store();
        HttpListener m_listener;
        readonly Dictionary<string, Func<PlayerRecord, JsonElement[], JsonObject>> m_handlers;
        readonly Tables m_tables;

        /// <summary>tableFolder is the game's TBL folder (Assets/Resources/TBL).</summary>
        public StandInServer(string tableFolder) { m_tables = new Tables(tableFolder); m_handlers = Handlers(); }

        /// <summary>Listens on the prefix (e.g. http://127.0.0.1:17300/) on a background thread.</summary>
        public void Start(string url)
        {
            var listener = m_listener = new HttpListener();
            listener.Prefixes.Add(url);
            listener.Start();
            new Thread(() =>
            {
                while (true)
                {
                    HttpListenerContext ctx;
                    try { ctx = listener.GetContext(); } catch (Exception) { return; }
                    ThreadPool.QueueUserWorkItem(_ => Serve(ctx));
                }
            }) { IsBackground = true }.Start();
        }

        public void Stop()
        {
            if (m_listener != null) m_listener.Close();
            m_listener = null;
        }

        void Serve(HttpListenerContext ctx)
        {
            string body;
            using (var r = new StreamReader(ctx.Request.InputStream, Encoding.UTF8)) body = r.ReadToEnd();
            byte[] bytes = Encoding.UTF8.GetBytes(Handle(body).ToJsonString());
            try
            {
                ctx.Response.StatusCode = 200;
                ctx.Response.ContentType = "application/json";
                ctx.Response.ContentLength64 = bytes.Length;
                ctx.Response.OutputStream.Write(bytes, 0, bytes.Length);
                ctx.Response.Close();
            }
            catch (Exception) { }
        }

        /// <summary>One request: [cmd, args…] for the login commands, [cmd, playerID, sessionID, args…] otherwise.</summary>
        JsonObject Handle(string body)
        {
            try
            {
                using (var doc = JsonDocument.Parse(body))
                {
                    JsonElement[] a = doc.RootElement.EnumerateArray().ToArray();
                    string cmd = S(a, 0);
                    lock (Store)
                    {
                        switch (cmd)
                        {
                            case "account_regist":
                                return Login(Store.Register(S(a, 1), S(a, 2)), 2);
                            case "account_login":
                                PlayerRecord p = Store.Find(S(a, 1));
                                return Login(p != null && p.Password == S(a, 2) ? p : null, 0);
                            case "account_fastRegist":
                                return Login(Store.Find(S(a, 1)) ?? Store.Register(S(a, 1), ""), 0);
                            case "zqlogin":
                                string key = S(a, 3) + "-" + S(a, 1);
                                return Login(Store.Find(key) ?? Store.Register(key, ""), 0);
                        }
                        PlayerRecord me = Store.ById(S(a, 1));
                        if (me == null || me.SessionID != S(a, 2)) return Code(-1);
                        Store.Touch(me);
                        Func<PlayerRecord, JsonElement[], JsonObject> h;
                        if (!m_handlers.TryGetValue(cmd, out h)) return Code(0);
                        return h(me, a.Skip(3).ToArray());
                    }
                }
            }
            catch (Exception e)
            {
                Console.Error.WriteLine("stand-in server: " + e.Message);
                return Code(0);
            }
        }

        JsonObject Login(PlayerRecord p, int failCode)
        {
            if (p == null) return Code(failCode);
            return new JsonObject { ["code"] = 1, ["playerID"] = p.PlayerID, ["sessionID"] = Store.Login(p) };
        }

        static string S(JsonElement[] a, int i)
        {
            if (i >= a.Length) return "";
            return a[i].ValueKind == JsonValueKind.String ? a[i].GetString() : a[i].ToString();
        }

        static double D(JsonElement[] a, int i)
        {
            return i < a.Length && a[i].ValueKind == JsonValueKind.Number ? a[i].GetDouble() : 0;
        }

        static int I(JsonElement[] a, int i) { return (int)D(a, i); }

        static JsonObject Code(int code, string key = "code") { return new JsonObject { [key] = code }; }

        static JsonArray Arr(IEnumerable<JsonNode> items) { return new JsonArray(items.ToArray()); }
    }
}
