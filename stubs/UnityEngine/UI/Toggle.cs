// Stand-in for the Unity engine: UI Toggle; changing isOn calls the onValueChanged listeners.
using UnityEngine.Events;

namespace UnityEngine.UI
{
    public class Toggle : Selectable
    {
        public class ToggleEvent : UnityEvent<bool>
        {
        }

        private bool m_IsOn;

        public Graphic graphic;

        [System.NonSerialized]
        public ToggleEvent onValueChanged = new ToggleEvent();

        public bool isOn
        {
            get { return m_IsOn; }
            set
            {
                if (m_IsOn != value)
                {
                    m_IsOn = value;
                    onValueChanged.Invoke(value);
                }
            }
        }
    }
}
