using System;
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

    public App(string persistent = null, GameServer server = null)
    {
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
        return app;
    }

    /// <summary>A first start on the guitar, signed in as a guest, on the top panel.</summary>
    public static App SignedIn()
    {
        App app = Started();
        app.Do("click Guitar", "wait 10", "click LoginPanel/toggle", "click button_visitorLogin", "wait 10");
        return app;
    }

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

    public string Screen()
    {
        return Do("show");
    }

    public MiraApplication Mira => MiraApplication.getInstance();

    public void Dispose()
    {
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
