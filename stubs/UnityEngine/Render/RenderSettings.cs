// Stand-in for the Unity engine: RenderSettings, values stored.
namespace UnityEngine
{
    public static class RenderSettings
    {
        public static bool fog { get; set; }

        public static float fogDensity { get; set; } = 0.01f;
    }
}
