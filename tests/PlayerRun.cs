using System;
using System.Diagnostics;
using System.IO;
using GameServer;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Runs the built Player as a child process with a script of commands, against a game-server
/// stand-in that the test hosts itself, so the test can set up and read the server's records.
/// </summary>
public sealed class PlayerRun : IDisposable
{
    public static readonly string Root = FindRoot();
    public readonly StandInServer Server = new StandInServer(Path.Combine(Root, "Assets/Resources/TBL"));
    public readonly string PrefsDir = Directory.CreateTempSubdirectory("prefs").FullName;
    public string Output = "";
    public string Errors = "";

    public PlayerRun()
    {
        Server.Start(File.ReadAllText(Path.Combine(Root, "Assets/Resources/Config/Server.txt")).Trim());
    }

    /// <summary>Registers an account whose tutorial is done, so the game opens the main board.</summary>
    public PlayerRecord Veteran(string account, string nick = "Veteran")
    {
        PlayerRecord p = Server.Store.Register(account, "pass1234", nick, "Head01");
        Server.Store.FinishTutorial(account);
        return p;
    }

    /// <summary>Log-in lines for an account registered with the password pass1234.</summary>
    public static string Login(string account)
    {
        return "type m_uiNameInput " + account + "\ntype m_uiPwdInput pass1234\nclick m_uiLoginBtn\n";
    }

    /// <summary>Logs the account in, plays the script, and checks the game threw nothing.</summary>
    public string PlayAs(string account, string script)
    {
        string shown = Play(Login(account) + script);
        Assert.DoesNotContain("Exception", Errors);
        return shown;
    }

    /// <summary>Plays the script (one command a line) and returns what it printed.</summary>
    public string Play(string script, string platform = null)
    {
        string file = Path.Combine(PrefsDir, "script.txt");
        File.WriteAllText(file, script + "\nquit\n");
        string player = Path.Combine(AppContext.BaseDirectory, "Player.dll");
        ProcessStartInfo psi = new ProcessStartInfo("dotnet")
        {
            WorkingDirectory = Root,
            RedirectStandardOutput = true,
            RedirectStandardError = true,
        };
        psi.ArgumentList.Add(player);
        if (platform != null) { psi.ArgumentList.Add("--platform"); psi.ArgumentList.Add(platform); }
        psi.ArgumentList.Add(file);
        psi.Environment["PLAYERPREFS_DIR"] = PrefsDir;
        using (Process p = Process.Start(psi))
        {
            var err = p.StandardError.ReadToEndAsync();
            Output = p.StandardOutput.ReadToEnd();
            if (!p.WaitForExit(180000)) { p.Kill(true); throw new TimeoutException(Output); }
            Errors = err.Result;
            Assert.True(p.ExitCode == 0, "Player exited with " + p.ExitCode + "\n" + Errors);
        }
        return Output;
    }

    /// <summary>The game's text for a string id, from the tables.</summary>
    public static string Text(CStringMgr.CONTENT id)
    {
        CTBLInfo.Inst.Init();
        return CStringMgr.GetSString(id);
    }

    /// <summary>Checks that the parts appear in what was shown, in this order.</summary>
    public static void InOrder(string shown, params string[] parts)
    {
        int at = 0;
        foreach (string part in parts)
        {
            int i = shown.IndexOf(part, at, StringComparison.Ordinal);
            Assert.True(i >= 0, "missing after " + at + ": " + part + "\n" + shown);
            at = i + part.Length;
        }
    }

    public void Dispose()
    {
        Server.Stop();
        Directory.Delete(PrefsDir, true);
    }

    static string FindRoot()
    {
        string dir = AppContext.BaseDirectory;
        while (!File.Exists(Path.Combine(dir, "Game.sln"))) dir = Path.GetDirectoryName(dir);
        return dir;
    }
}
