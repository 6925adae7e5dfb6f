// Stand-in for the Unity engine: UI Slider; value is clamped to 0..maxValue and a change calls
// the onValueChanged listeners.
using UnityEngine.Events;

namespace UnityEngine.UI
{
    public class Slider : Selectable
    {
        public class SliderEvent : UnityEvent<float>
        {
        }

        private float m_MaxValue = 1f;
        private float m_Value;

        public RectTransform handleRect { get; set; }

        [field: System.NonSerialized]
        public SliderEvent onValueChanged { get; set; } = new SliderEvent();

        public float maxValue
        {
            get { return m_MaxValue; }
            set
            {
                m_MaxValue = value;
                this.value = m_Value;
            }
        }

        public float value
        {
            get { return m_Value; }
            set
            {
                // Lower bound fixed at 0, lacking Unity's minValue; a negative maxValue pins every
                // value at 0.
                float clamped = System.Math.Clamp(value, 0f, System.Math.Max(0f, m_MaxValue));
                if (clamped != m_Value)
                {
                    m_Value = clamped;
                    onValueChanged.Invoke(clamped);
                }
            }
        }
    }
}
