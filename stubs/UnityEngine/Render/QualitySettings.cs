// Stand-in for the Unity engine: QualitySettings, values stored.
namespace UnityEngine
{
    /// <summary>
    /// Settings are only stored; SetQualityLevel records just the index, unlike Unity, which also
    /// switches these settings to that level's preset.
    /// </summary>
    public static class QualitySettings
    {
        private static int s_level;

        public static void SetQualityLevel(int index, bool applyExpensiveChanges)
        {
            s_level = index;
        }

        public static AnisotropicFiltering anisotropicFiltering { get; set; } = AnisotropicFiltering.Enable;
        public static int antiAliasing { get; set; }
        public static BlendWeights blendWeights { get; set; } = BlendWeights.TwoBones;
        public static float lodBias { get; set; } = 1f;
        public static int masterTextureLimit { get; set; }
        public static int maxQueuedFrames { get; set; } = -1;
        public static int maximumLODLevel { get; set; }
        public static int particleRaycastBudget { get; set; } = 256;
        public static int pixelLightCount { get; set; } = 4;
        public static int shadowCascades { get; set; } = 4;
        public static float shadowDistance { get; set; } = 150f;
        public static ShadowProjection shadowProjection { get; set; } = ShadowProjection.StableFit;
        public static bool softVegetation { get; set; } = true;
        public static int vSyncCount { get; set; } = 1;
    }
}
