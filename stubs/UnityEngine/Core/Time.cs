// Stand-in for Unity's UnityEngine.Time: simulated time that advances with the engine stand-in's frames, never with the clock.
namespace UnityEngine
{
    public static class Time
    {
        static float scaledDelta, unscaledDelta;
        internal static bool inFixedStep;

        public static float deltaTime { get { return inFixedStep ? fixedDeltaTime : scaledDelta; } }
        public static float unscaledDeltaTime { get { return unscaledDelta; } }
        public static float fixedDeltaTime { get; set; } = 0.02f;
        public static float time { get; private set; }
        public static float unscaledTime { get; private set; }
        public static float realtimeSinceStartup { get; private set; }
        public static float timeScale { get; set; } = 1f;
        public static int frameCount { get; internal set; }

        internal static void Advance(float dt)
        {
            unscaledDelta = dt;
            // Unlike Unity, deltaTime is not capped at maximumDeltaTime.
            scaledDelta = dt * timeScale;
            time += scaledDelta;
            unscaledTime += dt;
            realtimeSinceStartup += dt;
        }
    }
}
