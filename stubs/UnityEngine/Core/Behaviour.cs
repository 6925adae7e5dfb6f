// Stand-in for the Unity engine: Behaviour, whose enabled flag drives OnEnable/OnDisable.
namespace UnityEngine
{
    public partial class Behaviour : Component
    {
        internal bool m_enabled = true;

        public bool enabled
        {
            get { return m_enabled; }
            set
            {
                if (m_enabled != value)
                {
                    m_enabled = value;
                    EngineHost.Changed(m_gameObject, false);
                }
            }
        }
    }
}
