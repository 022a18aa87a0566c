// Stand-in for UnityEngine.Time (Unity engine): simulated clock that EngineHost advances by a fixed step each frame.
namespace UnityEngine
{
    public static class Time
    {
        /// <summary>
        /// Each frame lasts exactly 1/60 s; Unity instead measures real elapsed time for deltaTime
        /// and realtimeSinceStartup.
        /// </summary>
        internal const float Step = 1f / 60f;
        static double scaled, unscaled;

        public static float timeScale { get; set; } = 1f;
        public static float deltaTime { get; private set; } = Step;
        public static float unscaledDeltaTime => Step;
        public static float fixedDeltaTime { get; set; } = 0.02f;
        public static float time => (float)scaled;
        public static float unscaledTime => (float)unscaled;
        public static float realtimeSinceStartup => (float)unscaled;
        public static int frameCount { get; private set; }

        internal static void Advance()
        {
            deltaTime = Step * timeScale;
            scaled += deltaTime;
            unscaled += Step;
            frameCount++;
        }

        internal static void Reset()
        {
            scaled = unscaled = 0;
            timeScale = 1f;
            deltaTime = Step;
            fixedDeltaTime = 0.02f;
            frameCount = 0;
        }
    }
}
