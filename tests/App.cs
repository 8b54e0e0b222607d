using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using GameServerStandIn;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// The app started as player/ starts it, against the game server stand-in on a free loopback port,
/// driven by the player's typed verbs.
/// </summary>
public sealed class App : IDisposable
{
    public readonly GameServer Server;
    public readonly string Persistent;
    public readonly string Assets;
    private readonly bool ownsServer;
    // One port for the whole run, since the app keeps the server address in statics as a process would.
    private static readonly int Port = FreePort();
    // The app still running: a test that failed before disposing its app must not hold the port for the next.
    private static App live;
    private bool disposed;

    public App(string persistent = null, GameServer server = null)
    {
        if (live != null && live.Server != server)
        {
            live.Dispose();
        }
        live = this;
        Persistent = persistent ?? Path.Combine(Path.GetTempPath(), "mira-test-" + Guid.NewGuid().ToString("N"));
        Assets = Path.Combine(Path.GetTempPath(), "mira-assets-" + Guid.NewGuid().ToString("N"));
        CopyFolder(Path.GetFullPath(Path.Combine(SourceFolder(), "..", "Assets")), Assets);
        int port = Port;
        string config = Path.Combine(Assets, "Resources", "Config.json");
        File.WriteAllText(config, File.ReadAllText(config).Replace(":7071", ":" + port));
        ownsServer = server == null;
        Server = server ?? new GameServer(Path.Combine(AppContext.BaseDirectory, "Data"));
        if (ownsServer)
        {
            Server.Start(port);
        }
        // What a new process would start with: the app's statics that outlive a scene.
        UConfig.BundlesFolder = Persistent;
        GlobalData.installedModules.Clear();
        Player.Boot(Assets, Persistent);
    }

    public static App Started()
    {
        App app = new App();
        app.Do("wait 10");
        app.Until(() => app.Screen().Contains("_instruments/Guitar [button]"));
        return app;
    }

    /// <summary>A first start on the guitar, signed in as a guest, on the top panel.</summary>
    public static App SignedIn()
    {
        App app = Started();
        app.Do("click Guitar", "wait 10");
        app.Until(() => app.Screen().Contains("loginBoard/button_visitorLogin [button]"));
        app.Do("click LoginPanel/toggle", "click button_visitorLogin", "wait 10");
        app.Until(() => app.Mira.canvasManager.CheckTopPanel(MiraPanel.TopPanel));
        return app;
    }

    /// <summary>
    /// A first start on the instrument (the guitar unless named), signed in by phone (not a guest, so coins show and guide
    /// progress is kept), after setUp has prepared the account on the server.
    /// </summary>
    public static App ByPhone(Action<User> setUp = null, string instrument = "Guitar")
    {
        App app = Started();
        setUp?.Invoke(app.Server.State.Login("phone:+8613800000000", null));
        app.Do("click " + instrument, "wait 10", "click LoginPanel/toggle", "type input_phoneNum 13800000000", "click button_getSMSCode", "wait 3",
            "type input_smsCode 2468", "click button_phoneLogin", "wait 10");
        return app;
    }

    /// <summary>From the top panel through the study plan's "go" button to the course of today's lesson.</summary>
    public void ToTodaysCourse()
    {
        Do("click MyPlanButton", "wait 3", "click StudyPlanPanel/entryItem/button", "wait 5");
    }

    /// <summary>The signed-in user as the server holds it.</summary>
    public User Me => Server.State.UserById(Mira.userManager.me.id);

    /// <summary>Runs typed lines through the player and returns what it printed.</summary>
    public string Do(params string[] lines)
    {
        StringWriter output = new StringWriter();
        foreach (string line in lines)
        {
            Player.Execute(line, output);
        }
        return output.ToString();
    }

    /// <summary>
    /// Runs game time until the condition holds (the app's own threads, such as the hot update's file
    /// writes, take real time), for at most a minute of game time.
    /// </summary>
    public void Until(Func<bool> condition)
    {
        for (int i = 0; i < 120 && !condition(); i++)
        {
            Do("wait 0.5");
            System.Threading.Thread.Sleep(10);
        }
        Assert.True(condition());
    }

    public string Screen()
    {
        return Do("show");
    }

    public MiraApplication Mira => MiraApplication.getInstance();

    public void Dispose()
    {
        if (disposed)
        {
            return;
        }
        disposed = true;
        EngineLoop.Reset();
        if (ownsServer)
        {
            Server.Stop();
        }
        Directory.Delete(Assets, true);
    }

    private static string SourceFolder([System.Runtime.CompilerServices.CallerFilePath] string file = "")
    {
        return Path.GetDirectoryName(file);
    }

    private static int FreePort()
    {
        TcpListener listener = new TcpListener(IPAddress.Loopback, 0);
        listener.Start();
        int port = ((IPEndPoint)listener.LocalEndpoint).Port;
        listener.Stop();
        return port;
    }

    private static void CopyFolder(string from, string to)
    {
        foreach (string dir in Directory.GetDirectories(from, "*", SearchOption.AllDirectories))
        {
            Directory.CreateDirectory(dir.Replace(from, to));
        }
        Directory.CreateDirectory(to);
        foreach (string file in Directory.GetFiles(from, "*", SearchOption.AllDirectories))
        {
            File.Copy(file, file.Replace(from, to));
        }
    }
}

// Sets environment variables for one test and puts the old values back.
public sealed class Env : IDisposable
{
    private readonly Dictionary<string, string> old = new Dictionary<string, string>();

    public Env(params string[] pairs)
    {
        for (int i = 0; i < pairs.Length; i += 2)
        {
            old[pairs[i]] = Environment.GetEnvironmentVariable(pairs[i]);
            Environment.SetEnvironmentVariable(pairs[i], pairs[i + 1]);
        }
    }

    public void Dispose()
    {
        foreach (KeyValuePair<string, string> kv in old)
        {
            Environment.SetEnvironmentVariable(kv.Key, kv.Value);
        }
    }
}
