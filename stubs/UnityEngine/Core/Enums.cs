// Stand-in for the Unity engine: the small core enums (HideFlags, SendMessageOptions, Space, SystemLanguage).
namespace UnityEngine
{
    public enum HideFlags
    {
        None = 0,
        HideInHierarchy = 1
    }

    public enum SendMessageOptions
    {
        RequireReceiver,
        DontRequireReceiver
    }

    public enum Space
    {
        World,
        Self
    }

    public enum SystemLanguage
    {
        English = 10,
        French = 14,
        German = 15,
        Italian = 21,
        Spanish = 34
    }
}
