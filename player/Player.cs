// The start: what the Unity player does for this app. It sets the paths, holds the build's two scenes,
// runs the frame loop and, between frames, takes the lines typed on standard input.
using System;
using System.Collections.Concurrent;
using System.Globalization;
using System.IO;
using System.Threading;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using UnityEngine.Video;

public static class Player
{
    /// <summary>
    /// The scene Boot loads first, and the key under which BuildStartScene is registered.
    /// </summary>
    public const string FirstScene = "StartScene";

    // Usage: Player [persistentDataPath] [--no-server]
    public static void Main(string[] args)
    {
        // Any argument other than --no-server replaces this default, and with several such
        // arguments the last one wins.
        string persistent = Path.Combine(Path.GetTempPath(), "mira-player");
        bool withServer = true;
        foreach (string arg in args)
        {
            if (arg == "--no-server")
            {
                withServer = false;
            }
            else
            {
                persistent = arg;
            }
        }
        // FindAssets throws when no Config.json is found, so nothing starts without the assets
        // folder.
        string assets = FindAssets();
        GameServerStandIn.GameServer server = null;
        if (withServer)
        {
            // The server listens on the port named in Config and is started before Boot, so it is
            // already up when the first scene loads.
            server = new GameServerStandIn.GameServer(Path.Combine(AppContext.BaseDirectory, "Data"));
            server.Start(ServerPort(assets));
        }
        Boot(assets, persistent);
        BlockingCollection<string> lines = new BlockingCollection<string>();
        // Lines are read on their own thread so the loop below can keep stepping frames while no
        // input arrives.
        Thread reader = new Thread(() =>
        {
            string line;
            while ((line = Console.In.ReadLine()) != null)
            {
                lines.Add(line);
            }
            // At end of input, IsCompleted turns true once the queued lines have been taken, and
            // that ends the loop.
            lines.CompleteAdding();
        });
        // As a background thread it does not keep the process alive if ReadLine is still blocked
        // after the loop ends through QuitRequested.
        reader.IsBackground = true;
        reader.Start();
        while (!lines.IsCompleted && !EngineLoop.QuitRequested)
        {
            // Waits at most one frame step for a line; for example, a FrameStep of 0.02 gives a 20
            // ms timeout. A line that arrives runs in place of that iteration's frame, so only the
            // commands themselves advance frames then.
            if (lines.TryTake(out string line, (int)(EngineLoop.FrameStep * 1000)))
            {
                Execute(line, Console.Out);
            }
            else
            {
                EngineLoop.Frame();
            }
        }
        // Null with --no-server, so only a started server is stopped.
        server?.Stop();
    }

    // Sets the paths as a phone has them and loads the first scene.
    public static void Boot(string assets, string persistent)
    {
        EngineLoop.Reset();
        Directory.CreateDirectory(persistent);
        EngineLoop.DataPath = assets;
        EngineLoop.PersistentDataPath = persistent;
        EngineLoop.Platform = RuntimePlatform.Android;
        EngineLoop.RegisterScene(FirstScene, BuildStartScene);
        EngineLoop.RegisterScene("MainScene", BuildMainScene);
        // Both scenes are registered before the first load, so either can later be loaded by name.
        EngineLoop.LoadScene(FirstScene);
    }

    // The intro scene: StartScript with the ServerInterface it looks up, and two blank video clips.
    private static void BuildStartScene()
    {
        GameObject go = new GameObject("StartScript");
        go.AddComponent<ServerInterface>();
        StartScript start = go.AddComponent<StartScript>();
        start.videoClips = new VideoClip[] { new VideoClip(), new VideoClip() };
    }

    private static void BuildMainScene()
    {
        new GameObject("AppStart").AddComponent<AppStart>();
    }

    // One typed line: wait S, click NAME, type NAME TEXT, key NAME, show.
    public static void Execute(string line, TextWriter output)
    {
        // Splits into at most three parts, and the third keeps its inner spaces. "type Name hello
        // world" gives the TEXT "hello world", while "click Play Now" gives "Play" and "Now",
        // which Rest joins again.
        string[] parts = line.Trim().Split(' ', 3, StringSplitOptions.RemoveEmptyEntries);
        if (parts.Length == 0)
        {
            return;
        }
        switch (parts[0])
        {
            case "wait":
                // Without seconds it runs one second. InvariantCulture reads "0.5" the same in
                // every locale, and a malformed number throws out of Execute.
                EngineLoop.Run(parts.Length > 1 ? float.Parse(parts[1], CultureInfo.InvariantCulture) : 1f);
                break;
            case "click":
                // Buttons are tried before toggles, and the name is everything after the verb, so
                // names with spaces work.
                Selectable target = parts.Length > 1 ? (Selectable)UiDriver.FindActive<Button>(Rest(parts)) ?? UiDriver.FindActive<Toggle>(Rest(parts)) : null;
                if (target == null)
                {
                    output.WriteLine("no active button or toggle named " + Rest(parts));
                    break;
                }
                if (!UiDriver.Click(target.gameObject))
                {
                    output.WriteLine(Rest(parts) + " takes no touch");
                }
                // A frame is stepped even when the click was not taken.
                EngineLoop.Frame();
                break;
            case "type":
                // No TEXT types an empty field.
                string text = parts.Length > 2 ? parts[2] : "";
                InputField field = parts.Length > 1 ? UiDriver.FindActive<InputField>(parts[1]) : null;
                // A Text that a script reads as typed input is the text component of the prefab's InputField.
                Text typed = field == null && parts.Length > 1 ? UiDriver.FindActive<Text>(parts[1]) : null;
                if (typed != null)
                {
                    typed.text = text;
                }
                else if (field != null)
                {
                    UiDriver.Type(field, text);
                }
                else
                {
                    output.WriteLine("no active input field named " + (parts.Length > 1 ? parts[1] : ""));
                    break;
                }
                EngineLoop.Frame();
                break;
            case "slide":
                // Needs both a name and a value; a missing or non-numeric value gives the same
                // message as a missing slider.
                Slider slider = parts.Length > 2 ? UiDriver.FindActive<Slider>(parts[1]) : null;
                if (slider == null || !float.TryParse(parts[2], NumberStyles.Float, CultureInfo.InvariantCulture, out float to))
                {
                    output.WriteLine("no active slider named " + (parts.Length > 1 ? parts[1] : ""));
                    break;
                }
                UiDriver.Slide(slider, to);
                EngineLoop.Frame();
                break;
            case "tap":
                // A finger on the screen away from any button, which scripts read as the mouse's first button.
                EngineLoop.PressMouse(0, Vector2.zero);
                EngineLoop.Frame();
                break;
            case "drag":
                Transform held = parts.Length > 2 ? UiDriver.FindActive<Transform>(parts[1]) : null;
                // The place is looked up only after the held object is found, so a null here
                // covers both misses, and the message tells which one it was.
                Transform onto = held != null ? UiDriver.FindPlace(parts[2]) : null;
                if (onto == null)
                {
                    output.WriteLine(held == null ? "no active object named " + (parts.Length > 1 ? parts[1] : "") : "no place named " + parts[2]);
                    break;
                }
                // Drags by the offset from the object to the place; an object at (1,2,0) and a
                // place at (4,6,0) give (3,4,0).
                UiDriver.Drag(held.gameObject, onto.position - held.position);
                EngineLoop.Frame();
                break;
            case "key":
                // Matching ignores case, so "key escape" finds KeyCode.Escape.
                if (parts.Length < 2 || !Enum.TryParse(parts[1], true, out KeyCode key))
                {
                    output.WriteLine("no key named " + (parts.Length > 1 ? parts[1] : ""));
                    break;
                }
                EngineLoop.PressKey(key);
                EngineLoop.Frame();
                break;
            case "show":
                foreach (string shown in UiDriver.DumpScreen())
                {
                    output.WriteLine(shown);
                }
                // Marks the end of a dump, so a reader of the output knows where the screen stops.
                output.WriteLine("--");
                break;
            default:
                output.WriteLine("verbs: wait S, click NAME, type NAME TEXT, slide NAME VALUE, drag NAME TARGET, tap, key NAME, show");
                break;
        }
        // Flushed after every line so the reply is visible before the next input is read.
        output.Flush();
    }

    private static string Rest(string[] parts)
    {
        // Rejoins a name that the three-way split cut at its first space.
        return parts.Length > 2 ? parts[1] + " " + parts[2] : parts[1];
    }

    // The project's Assets folder: beside the working directory or above the program.
    public static string FindAssets()
    {
        // The working directory is searched first, then the program's directory. Each is walked up
        // to the root, and the first ancestor holding Assets/Resources/Config.json wins.
        foreach (string start in new[] { Directory.GetCurrentDirectory(), AppContext.BaseDirectory })
        {
            for (DirectoryInfo dir = new DirectoryInfo(start); dir != null; dir = dir.Parent)
            {
                if (File.Exists(Path.Combine(dir.FullName, "Assets", "Resources", "Config.json")))
                {
                    return Path.Combine(dir.FullName, "Assets");
                }
            }
        }
        throw new DirectoryNotFoundException("Assets/Resources/Config.json not found");
    }

    // The port of the game server that Config names.
    public static int ServerPort(string assets)
    {
        SimpleJson.JsonNode config = SimpleJson.JsonNode.Parse(File.ReadAllText(Path.Combine(assets, "Resources", "Config.json")));
        // Config's "Server" value names another of its keys, whose "GameServer" entry is a URL;
        // "Server": "dev" reads config["dev"]["GameServer"]. A URL without a port gives its
        // scheme's default, such as 80 for http.
        return new Uri((string)config[(string)config["Server"]]["GameServer"]).Port;
    }
}
