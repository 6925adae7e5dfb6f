// Stand-in for the Unity engine: LODGroup keeping the forced level (-1: none).
namespace UnityEngine
{
    public class LODGroup : Component
    {
        private int m_forcedLevel = -1;

        public void ForceLOD(int index)
        {
            m_forcedLevel = index;
        }
    }
}
