// Stand-in for the Unity engine: RectTransform with centred anchors and pivot; its size is sizeDelta.
namespace UnityEngine
{
    public sealed class RectTransform : Transform
    {
        public enum Axis
        {
            Horizontal,
            Vertical
        }

        private Vector2 m_SizeDelta;

        public Vector2 anchoredPosition
        {
            get { return new Vector2(localPosition.x, localPosition.y); }
            set { localPosition = new Vector3(value.x, value.y, localPosition.z); }
        }

        public Rect rect
        {
            // Pivot fixed at the centre: a 100 by 40 size gives x -50, y -20.
            get { return new Rect(-m_SizeDelta.x * 0.5f, -m_SizeDelta.y * 0.5f, m_SizeDelta.x, m_SizeDelta.y); }
        }

        public void SetSizeWithCurrentAnchors(Axis axis, float size)
        {
            if (axis == Axis.Horizontal)
            {
                m_SizeDelta.x = size;
            }
            else
            {
                m_SizeDelta.y = size;
            }
        }
    }
}
