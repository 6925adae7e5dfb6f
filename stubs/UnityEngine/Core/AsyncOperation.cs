// Stand-in for the Unity engine: AsyncOperation of LoadLevelAsync; isDone once the level has loaded.
namespace UnityEngine
{
    public class AsyncOperation : YieldInstruction
    {
        public bool isDone { get; internal set; }
    }
}
