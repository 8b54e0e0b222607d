// Stand-in for the Unity player's host side (the engine is not rebuilt): the public driver that the player and the tests use to run frames, register scenes, set paths and press input.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public static class EngineLoop
    {
        public static float FrameStep
        {
            get { return Time.step; }
            set { Time.step = value; }
        }

        public static string DataPath
        {
            get { return Application.data; }
            set { Application.data = value; }
        }

        public static string PersistentDataPath
        {
            get { return Application.persistent; }
            set { Application.persistent = value; }
        }

        public static RuntimePlatform Platform
        {
            get { return Application.runtimePlatform; }
            set { Application.runtimePlatform = value; }
        }

        public static string BuildGUID
        {
            get { return Application.guid; }
            set { Application.guid = value; }
        }

        public static string Version
        {
            get { return Application.appVersion; }
            set { Application.appVersion = value; }
        }

        public static bool QuitRequested => Engine.quit;

        public static IList<GameObject> RootObjects => Engine.roots.FindAll(go => go);

        public static void RegisterScene(string name, Action build) => Engine.scenes[name] = build;

        public static void LoadScene(string name) => Engine.LoadSceneNow(name);

        public static void Frame() => Engine.Frame();

        public static void Run(float seconds)
        {
            float end = Time.time + seconds;
            do
            {
                Engine.Frame();
                // Game time runs ahead of the clock; a short sleep a frame lets the app's own threads (file writes) keep up.
                System.Threading.Thread.Sleep(1);
            }
            while (Time.time < end - Time.step * 0.5f);
        }

        public static void PressKey(KeyCode key) => Input.queued.Add(key);

        public static void PressMouse(int button, Vector2 position)
        {
            Input.mousePosition = position;
            Input.queuedMouse.Add(button);
        }

        public static void SetTouches(params Touch[] touches) => Input.currentTouches = touches;

        public static void Reset()
        {
            Engine.Reset();
            Time.Reset();
            Input.Reset();
            PlayerPrefs.Reset();
            Resources.Reset();
            Prefabs.Reset();
            Debug.unityLogger.logEnabled = true;
        }
    }
}
