// Stand-in for the Unity engine: Font (an asset reference; no glyphs).
namespace UnityEngine
{
    public class Font : Object
    {
    }
}
