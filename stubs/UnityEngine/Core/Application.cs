// Stand-in for UnityEngine's Application and RuntimePlatform (the engine is not rebuilt): paths, platform and build id come from EngineLoop; Quit sets EngineLoop.QuitRequested.
using System;
using System.IO;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    public enum RuntimePlatform
    {
        OSXEditor = 0,
        OSXPlayer = 1,
        WindowsPlayer = 2,
        WindowsEditor = 7,
        IPhonePlayer = 8,
        Android = 11,
        LinuxPlayer = 13,
        LinuxEditor = 16
    }

    public static class Application
    {
        internal static string data = Path.Combine(Directory.GetCurrentDirectory(), "Assets");
        internal static string persistent = Path.Combine(Path.GetTempPath(), "standin-persistent");
        internal static RuntimePlatform runtimePlatform = RuntimePlatform.Android;
        internal static string guid = "00000000000000000000000000000000";
        internal static string appVersion = "1.0";

        public static string dataPath => data;

        public static string persistentDataPath => persistent;

        /// <summary>
        /// Always dataPath plus /StreamingAssets, even on Android, where Unity returns a jar:file
        /// URL inside the APK.
        /// </summary>
        public static string streamingAssetsPath => data + "/StreamingAssets";

        public static RuntimePlatform platform => runtimePlatform;

        public static bool isMobilePlatform => runtimePlatform == RuntimePlatform.Android || runtimePlatform == RuntimePlatform.IPhonePlayer;

        public static string buildGUID => guid;

        public static string version => appVersion;

        public static int targetFrameRate { get; set; } = -1;

        public static void Quit() => Engine.quit = true;

        /// <summary>
        /// Only prints the URL; Unity opens it.
        /// </summary>
        public static void OpenURL(string url) => Console.WriteLine("OpenURL: " + url);

        public static void LoadLevel(string name) => SceneManager.LoadScene(name);
    }
}
