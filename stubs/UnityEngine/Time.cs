// Stand-in for UnityEngine.Time: the clock EngineLoop.Step advances; deltaTime is the frame's step times timeScale.
namespace UnityEngine {
    public static class Time {
        internal static double timeDouble, unscaledTimeDouble;

        public static float deltaTime { get; internal set; }
        public static float unscaledDeltaTime { get; internal set; }
        public static float time => (float)timeDouble;
        public static float unscaledTime => (float)unscaledTimeDouble;
        /// The host's frames, not the wall clock, so that runs repeat.
        public static float realtimeSinceStartup => (float)unscaledTimeDouble;
        public static float timeScale { get; set; } = 1f;
        public static int frameCount { get; internal set; }
    }
}
