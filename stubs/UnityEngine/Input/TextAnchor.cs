// Stand-in for the Unity engine: text anchoring and alignment enums.
namespace UnityEngine
{
    public enum TextAnchor
    {
        UpperLeft, UpperCenter, UpperRight, MiddleLeft, MiddleCenter, MiddleRight, LowerLeft, LowerCenter, LowerRight
    }

    public enum TextAlignment
    {
        Left, Center, Right
    }
}
