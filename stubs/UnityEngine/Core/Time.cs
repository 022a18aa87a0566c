// Stand-in for UnityEngine.Time (Unity engine): simulated clock that EngineHost advances by a fixed step each frame.
namespace UnityEngine
{
    public static class Time
    {
        internal const float Step = 1f / 60f;
        static double scaled, unscaled, levelLoad;

        public static float timeScale { get; set; } = 1f;
        public static float deltaTime { get; private set; } = Step;
        public static float unscaledDeltaTime => Step;
        public static float smoothDeltaTime => deltaTime;
        public static float fixedDeltaTime { get; set; } = 0.02f;
        public static float time => (float)scaled;
        public static float unscaledTime => (float)unscaled;
        public static float realtimeSinceStartup => (float)unscaled;
        public static float timeSinceLevelLoad => (float)(scaled - levelLoad);
        public static int frameCount { get; private set; }

        internal static void Advance()
        {
            deltaTime = Step * timeScale;
            scaled += deltaTime;
            unscaled += Step;
            frameCount++;
        }

        internal static void LevelLoaded() => levelLoad = scaled;

        internal static void Reset()
        {
            scaled = unscaled = levelLoad = 0;
            timeScale = 1f;
            deltaTime = Step;
            fixedDeltaTime = 0.02f;
            frameCount = 0;
        }
    }
}
