// Stand-in for the Unity engine: LineRenderer keeping its points, widths and colours (nothing is drawn).
namespace UnityEngine
{
    public class LineRenderer : Renderer
    {
        private Vector3[] m_positions = new Vector3[2];
        private float m_startWidth = 1f, m_endWidth = 1f;
        private Color m_startColor = Color.white, m_endColor = Color.white;

        public void SetVertexCount(int count)
        {
            System.Array.Resize(ref m_positions, Mathf.Max(0, count));
        }

        // Like Unity, an index outside the vertex count is refused.
        public void SetPosition(int index, Vector3 position)
        {
            if (index >= 0 && index < m_positions.Length)
            {
                m_positions[index] = position;
            }
        }

        public void SetWidth(float start, float end)
        {
            m_startWidth = start;
            m_endWidth = end;
        }

        public void SetColors(Color start, Color end)
        {
            m_startColor = start;
            m_endColor = end;
        }
    }
}
