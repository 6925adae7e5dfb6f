// Stand-in for the Unity engine: WaitForEndOfFrame; the coroutine resumes after OnGUI, before end-of-frame destruction.
namespace UnityEngine
{
    public sealed class WaitForEndOfFrame : YieldInstruction
    {
    }
}
