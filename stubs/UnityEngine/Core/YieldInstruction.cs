// Stand-in for the Unity engine: YieldInstruction, the base of what a coroutine may yield.
namespace UnityEngine
{
    public class YieldInstruction
    {
    }
}
