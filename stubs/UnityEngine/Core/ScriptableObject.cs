// Stand-in for the Unity engine: ScriptableObject.
namespace UnityEngine
{
    public partial class ScriptableObject : Object
    {
    }
}
