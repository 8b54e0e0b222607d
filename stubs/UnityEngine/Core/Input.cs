// Stand-in for UnityEngine's Input, Touch, TouchPhase and KeyCode (the engine is not rebuilt): keys, mouse and touches are pressed by the player through EngineLoop.
using System.Collections.Generic;

namespace UnityEngine
{
    public enum KeyCode
    {
        None = 0,
        Return = 13,
        Escape = 27
    }

    public enum TouchPhase
    {
        Began,
        Moved,
        Stationary,
        Ended,
        Canceled
    }

    public struct Touch
    {
        public int fingerId { get; set; }
        public Vector2 position { get; set; }
        public Vector2 deltaPosition { get; set; }
        public TouchPhase phase { get; set; }
    }

    public static class Input
    {
        internal static readonly HashSet<KeyCode> queued = new HashSet<KeyCode>();
        private static readonly HashSet<KeyCode> down = new HashSet<KeyCode>();
        private static readonly HashSet<KeyCode> up = new HashSet<KeyCode>();
        internal static readonly HashSet<int> queuedMouse = new HashSet<int>();
        private static readonly HashSet<int> mouseDown = new HashSet<int>();
        private static readonly HashSet<int> mouseUp = new HashSet<int>();
        internal static Touch[] currentTouches = new Touch[0];
        private static LocationService locationService;

        public static Vector3 mousePosition { get; internal set; }

        public static bool GetKeyDown(KeyCode key) => down.Contains(key);

        /// <summary>
        /// This stays true only for the frame the key arrives, unlike Unity, where it holds while
        /// the key is down.
        /// </summary>
        public static bool GetKey(KeyCode key) => down.Contains(key);

        public static bool GetKeyUp(KeyCode key) => up.Contains(key);

        public static bool GetMouseButtonDown(int button) => mouseDown.Contains(button);

        /// <summary>
        /// This matches only the press frame, like GetKey above.
        /// </summary>
        public static bool GetMouseButton(int button) => mouseDown.Contains(button);

        public static bool GetMouseButtonUp(int button) => mouseUp.Contains(button);

        public static int touchCount => currentTouches.Length;

        public static Touch[] touches => (Touch[])currentTouches.Clone();

        public static Touch GetTouch(int index) => currentTouches[index];

        public static LocationService location => locationService ?? (locationService = new LocationService());

        internal static void NextFrame()
        {
            up.Clear();
            up.UnionWith(down);
            down.Clear();
            down.UnionWith(queued);
            up.ExceptWith(down);
            queued.Clear();
            mouseUp.Clear();
            mouseUp.UnionWith(mouseDown);
            mouseDown.Clear();
            mouseDown.UnionWith(queuedMouse);
            mouseUp.ExceptWith(mouseDown);
            queuedMouse.Clear();
        }

        internal static void Reset()
        {
            queued.Clear();
            down.Clear();
            up.Clear();
            queuedMouse.Clear();
            mouseDown.Clear();
            mouseUp.Clear();
            currentTouches = new Touch[0];
            locationService = null;
        }
    }
}
