// Stand-in for UnityEngine's Time (the engine is not rebuilt): game time advances by a fixed step each frame that EngineLoop runs.
namespace UnityEngine
{
    public static class Time
    {
        internal static float step = 1f / 30f;
        private static double now;
        private static double unscaledNow;

        public static float time => (float)now;

        public static float deltaTime { get; private set; }

        public static float unscaledDeltaTime { get; private set; }

        /// <summary>
        /// Unity reads the real clock here. This stub counts one fixed step per advanced frame.
        /// </summary>
        public static float realtimeSinceStartup => (float)unscaledNow;

        public static float timeScale { get; set; } = 1f;

        public static float fixedDeltaTime { get; set; } = 0.02f;

        public static int frameCount { get; private set; }

        internal static void Advance()
        {
            frameCount++;
            unscaledDeltaTime = step;
            deltaTime = step * timeScale;
            now += deltaTime;
            unscaledNow += step;
        }

        internal static void Reset()
        {
            now = 0;
            unscaledNow = 0;
            deltaTime = 0;
            unscaledDeltaTime = 0;
            timeScale = 1f;
            frameCount = 0;
        }
    }
}
