// Stand-in for the Unity engine: text anchoring and alignment enums (Unity's values).
namespace UnityEngine
{
    public enum TextAnchor
    {
        UpperLeft = 0, MiddleLeft = 3, MiddleCenter = 4, LowerLeft = 6, LowerRight = 8
    }

    public enum TextAlignment
    {
        Left, Center
    }
}
