// The host's part (what the Unity player does): starts the game-server stand-in, loads the boot scene, runs frames and plays commands.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Net.Sockets;
using UnityEngine;

static class Program
{
    const int MinFrames = 10;           // frames run after each command at least
    const int QuietFrames = 3;          // and this many in a row with no request out
    const int MaxFrames = 3000;         // a command never runs more than this (100 s of game time)

    // A mistake in a command line: reported, and the next command runs.
    class CommandError : Exception
    {
        public CommandError(string message) : base(message) { }
    }

    static int Main(string[] args)
    {
        string script = null;
        for (int i = 0; i < args.Length; i++)
        {
            if (args[i] == "--platform" && i + 1 < args.Length)
                Host.Platform = (RuntimePlatform)Enum.Parse(typeof(RuntimePlatform), args[++i], true);
            else
                script = args[i];
        }

        string url = File.ReadAllText(Path.Combine(Host.AssetsPath, "Resources", "Config", "Server.txt")).Trim();
        GameServer.StandInServer server = null;
        if (!Answers(url))
        {
            server = new GameServer.StandInServer(Path.Combine(Host.AssetsPath, "Resources", "TBL"));
            server.Start(url);
        }
        try
        {
            Application.LoadLevel("Boot");
            Settle();
            TextReader input = script != null ? new StreamReader(script) : Console.In;
            string line;
            while (!Host.QuitRequested && (line = input.ReadLine()) != null)
            {
                line = line.Trim();
                if (line.Length == 0 || line.StartsWith("#"))
                    continue;
                if (line == "quit")
                    break;
                try
                {
                    Run(line);
                }
                catch (CommandError e)
                {
                    Console.Error.WriteLine("command error: " + line + ": " + e.Message);
                }
                Settle();
            }
            return 0;
        }
        catch (Exception e)
        {
            Console.Error.WriteLine(e);
            return 1;
        }
        finally
        {
            if (server != null)
                server.Stop();
        }
    }

    // Something already listens on the address's port.
    static bool Answers(string url)
    {
        Uri uri = new Uri(url);
        try
        {
            using (TcpClient c = new TcpClient())
                return c.ConnectAsync(uri.Host, uri.Port).Wait(500) && c.Connected;
        }
        catch (Exception)
        {
            return false;
        }
    }

    // Runs frames until no server request has been out for a few frames.
    static void Settle()
    {
        int quiet = 0;
        for (int n = 0; (n < MinFrames || quiet < QuietFrames) && n < MaxFrames && !Host.QuitRequested; n++)
        {
            Step();
            quiet = Host.PendingRequests > 0 ? 0 : quiet + 1;
        }
    }

    static void Frames(int count)
    {
        for (int n = 0; n < count && !Host.QuitRequested; n++)
            Step();
    }

    // One frame, after the answers to the requests out: no game time passes during a round trip, so a script
    // plays the same every time.
    static void Step()
    {
        Host.WaitForRequests();
        Host.Frame();
    }

    static void Run(string line)
    {
        string[] w = line.Split(new char[] { ' ', '\t' }, StringSplitOptions.RemoveEmptyEntries);
        string cmd = w[0];
        GameObject go;
        switch (cmd)
        {
            case "click":
                go = Find(Arg(w, 1));
                if (!Clickable(go))
                    throw new CommandError("disabled");
                Touch(go);
                go.SendMessage("OnPress", true, SendMessageOptions.DontRequireReceiver);
                go.SendMessage("OnPress", false, SendMessageOptions.DontRequireReceiver);
                go.SendMessage("OnClick", null, SendMessageOptions.DontRequireReceiver);
                break;
            case "press":
            case "release":
                go = Find(Arg(w, 1));
                Touch(go);
                go.SendMessage("OnPress", cmd == "press", SendMessageOptions.DontRequireReceiver);
                break;
            case "drag":
                go = Find(Arg(w, 1));
                Vector2 delta = new Vector2(Number(Arg(w, 2)), Number(Arg(w, 3)));
                Touch(go);
                go.SendMessage("OnPress", true, SendMessageOptions.DontRequireReceiver);
                UICamera.currentTouch.pos = UICamera.currentTouch.pos + delta;
                Host.PointerPosition = UICamera.currentTouch.pos;
                go.SendMessage("OnDrag", delta, SendMessageOptions.DontRequireReceiver);
                go.SendMessage("OnPress", false, SendMessageOptions.DontRequireReceiver);
                break;
            case "type":
                go = Find(Arg(w, 1));
                UIInput input = go.GetComponent<UIInput>();
                if (input == null)
                    throw new CommandError("no UIInput on " + w[1]);
                int at = line.IndexOf(w[1], line.IndexOf(' ')) + w[1].Length;
                input.value = line.Substring(at).Trim();
                break;
            case "key":
                KeyCode key;
                if (!Enum.TryParse(Arg(w, 1), true, out key))
                    throw new CommandError("unknown key " + w[1]);
                Host.SetKey(key, Arg(w, 2) == "down");
                break;
            case "axis":
                Host.SetAxis(Arg(w, 1), Number(Arg(w, 2)));
                break;
            case "wait":
                Frames((int)Math.Ceiling(Number(Arg(w, 1)) * 30f));
                break;
            case "show":
                Show();
                break;
            default:
                throw new CommandError("unknown command");
        }
    }

    static string Arg(string[] w, int i)
    {
        if (i >= w.Length)
            throw new CommandError("missing argument");
        return w[i];
    }

    static float Number(string s)
    {
        float f;
        if (!float.TryParse(s, NumberStyles.Float, CultureInfo.InvariantCulture, out f))
            throw new CommandError("not a number: " + s);
        return f;
    }

    // The pointer is put on the object, as the touch that hits it would be.
    static void Touch(GameObject go)
    {
        Camera cam = UICamera.mainCamera;
        Vector3 p = cam != null ? cam.WorldToScreenPoint(go.transform.position) : Vector3.zero;
        UICamera.currentTouch = new UICamera.MouseOrTouch();
        UICamera.currentTouch.pos = p;
        Host.PointerPosition = p;
    }

    // A pointer ray misses a disabled collider, so a disabled button cannot be clicked.
    static bool Clickable(GameObject go)
    {
        UIButton b = go.GetComponent<UIButton>();
        Collider c = go.GetComponent<Collider>();
        return (b == null || b.isEnabled) && (c == null || c.enabled);
    }

    // The active object with that name whose parents end with the path's other names; the newest
    // (last-made) one when several match.
    static GameObject Find(string path)
    {
        List<GameObject> found = Host.FindAll(path);
        if (found.Count == 0)
            throw new CommandError("no active object " + path);
        if (found.Count > 1)
            Console.Error.WriteLine("note: " + found.Count + " objects match " + path + "; using the last");
        return found[found.Count - 1];
    }

    // Each active screen (a root with UIRoot) and its active widgets; in a battle, the score and the tanks on the ground (x,z).
    static void Show()
    {
        foreach (GameObject root in Host.Roots)
        {
            if (!root.activeSelf || root.GetComponent<UIRoot>() == null)
                continue;
            Console.WriteLine("screen " + root.name);
            ShowTree(root, Part(root));
        }
        if (BattleScene.Instance != null)
        {
            Console.WriteLine("battle score " + BattleScene.Instance.Score);
            foreach (GameObject root in Host.Roots)
                if (root.activeSelf)
                    foreach (CTankBase tank in root.GetComponentsInChildren<CTankBase>(false))
                        Console.WriteLine("  tank " + tank.name + " " + tank.m_emType + " hp " + Num(tank.m_fHP) + "/" + Num(tank.m_fMaxHP)
                            + " at " + Num(tank.transform.position.x) + "," + Num(tank.transform.position.z));
        }
        Console.Out.Flush();
    }

    static void ShowTree(GameObject go, string path)
    {
        UILabel label = go.GetComponent<UILabel>();
        UIInput input = go.GetComponent<UIInput>();
        UIToggle toggle = go.GetComponent<UIToggle>();
        UISprite sprite = go.GetComponent<UISprite>();
        UIButton button = go.GetComponent<UIButton>();
        if (input != null)
            Console.WriteLine("  input " + path + " " + Quote(input.value));
        else if (label != null)
            Console.WriteLine("  label " + path + " " + Quote(label.text));
        if (toggle != null)
            Console.WriteLine("  toggle " + path + " " + (toggle.value ? "on" : "off"));
        if (sprite != null && !string.IsNullOrEmpty(sprite.spriteName))
            Console.WriteLine("  sprite " + path + " " + sprite.spriteName + Tint(sprite.color));
        if ((button != null && button.isEnabled) || go.GetComponent<UIImageButton>() != null)
            Console.WriteLine("  button " + path);
        for (int c = 0; c < go.transform.childCount; c++)
        {
            GameObject child = go.transform.GetChild(c).gameObject;
            if (child.activeSelf)
                ShowTree(child, path + "/" + Part(child));
        }
    }

    // An object's path part: its name, with its place NAME[N] when active siblings share the name.
    static string Part(GameObject go)
    {
        List<GameObject> same = Host.SameNamed(go);
        return same.Count > 1 ? go.name + "[" + (same.IndexOf(go) + 1) + "]" : go.name;
    }

    // A widget tinted other than white (a switched-off toggle, say) shows its colour.
    static string Tint(Color c)
    {
        return c == Color.white ? "" : " color " + Num(c.r) + "," + Num(c.g) + "," + Num(c.b) + (c.a == 1f ? "" : "," + Num(c.a));
    }

    static string Quote(string s)
    {
        return "\"" + (s ?? "").Replace("\\", "\\\\").Replace("\"", "\\\"").Replace("\n", "\\n") + "\"";
    }

    static string Num(float f)
    {
        return f.ToString("0.##", CultureInfo.InvariantCulture);
    }
}
