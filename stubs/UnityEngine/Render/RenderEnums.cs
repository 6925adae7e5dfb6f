// Stand-in for the Unity engine: rendering, audio and animation enums (Unity's values).
namespace UnityEngine
{
    /// <summary>
    /// Each enum here lists only some of Unity's members; the others are absent.
    /// </summary>
    public enum AnimatorUpdateMode { Normal = 0, UnscaledTime = 2 }

    public enum AnisotropicFiltering { Disable = 0, Enable = 1 }

    public enum BlendWeights { OneBone = 1, TwoBones = 2 }

    public enum FilterMode { Point = 0, Bilinear = 1 }

    public enum LightShadows { None = 0, Soft = 2 }

    public enum LightType { Directional = 1, Point = 2 }

    public enum PlayMode { StopSameLayer = 0, StopAll = 4 }

    public enum RenderTextureFormat { ARGB32 = 0, Depth = 1, Default = 7, DefaultHDR = 9, ARGBFloat = 11 }

    public enum RenderingPath { UsePlayerSettings = -1, DeferredLighting = 2 }

    public enum ShadowProjection { CloseFit = 0, StableFit = 1 }

    public enum TextureWrapMode { Clamp = 1 }
}
