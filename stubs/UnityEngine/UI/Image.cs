// Stand-in for the Unity engine: UI Image, keeping its fill amount (0 to 1).
namespace UnityEngine.UI
{
    public class Image : MaskableGraphic
    {
        private float m_FillAmount = 1f;

        public float fillAmount
        {
            get { return m_FillAmount; }
            set { m_FillAmount = System.Math.Clamp(value, 0f, 1f); }
        }
    }
}
