// Stand-in for the Unity engine: Ray (the direction is kept normalized, as in Unity).
namespace UnityEngine
{
    public struct Ray
    {
        private Vector3 m_origin;
        private Vector3 m_direction;

        public Ray(Vector3 origin, Vector3 direction)
        {
            m_origin = origin;
            m_direction = direction.normalized;
        }

        public Vector3 origin { get { return m_origin; } set { m_origin = value; } }
        public Vector3 direction { get { return m_direction; } set { m_direction = value.normalized; } }
    }
}
