// Stand-in for the Unity engine: WaitForSeconds; the coroutine resumes once Time.time has advanced by the seconds.
namespace UnityEngine
{
    public sealed class WaitForSeconds : YieldInstruction
    {
        internal float m_seconds;

        public WaitForSeconds(float seconds)
        {
            m_seconds = seconds;
        }
    }
}
