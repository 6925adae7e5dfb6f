// Stand-in for the Unity engine: rendering, audio and animation enums (Unity's values).
namespace UnityEngine
{
    public enum AnimatorUpdateMode { Normal = 0, AnimatePhysics = 1, UnscaledTime = 2 }

    public enum AnisotropicFiltering { Disable = 0, Enable = 1, ForceEnable = 2 }

    public enum BlendWeights { OneBone = 1, TwoBones = 2, FourBones = 4 }

    public enum FilterMode { Point = 0, Bilinear = 1, Trilinear = 2 }

    public enum LightShadows { None = 0, Hard = 1, Soft = 2 }

    public enum LightType { Spot = 0, Directional = 1, Point = 2, Area = 3 }

    public enum PlayMode { StopSameLayer = 0, StopAll = 4 }

    public enum RenderTextureFormat { ARGB32 = 0, Depth = 1, Default = 7, DefaultHDR = 9, ARGBFloat = 11 }

    public enum RenderingPath { UsePlayerSettings = -1, VertexLit = 0, Forward = 1, DeferredLighting = 2, DeferredShading = 3 }

    public enum ShadowProjection { CloseFit = 0, StableFit = 1 }

    public enum TextureWrapMode { Repeat = 0, Clamp = 1 }
}
