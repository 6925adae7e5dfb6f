// Stand-in for the Unity engine: Time, advanced by a fixed 1/60 s step per frame so runs are deterministic.
namespace UnityEngine
{
    public static class Time
    {
        internal const float Step = 1f / 60f;

        public static float time { get; internal set; }
        public static float deltaTime { get; internal set; }
        public static float smoothDeltaTime { get { return deltaTime; } }
        public static float unscaledDeltaTime { get; internal set; }
        public static float unscaledTime { get; internal set; }
        public static float realtimeSinceStartup { get { return unscaledTime; } }
        public static float timeSinceLevelLoad { get; internal set; }
        public static int frameCount { get; internal set; }
        public static float timeScale { get; set; } = 1f;
    }
}
