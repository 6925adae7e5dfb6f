// Stand-in for InControl: InputControl, one gamepad control read from the state fed to the engine stand-in (UnityEngine.InputFeed).
using UnityEngine;

namespace InControl
{
    public class InputControl : IInputControl
    {
        private readonly string m_name;
        private readonly string m_positive;
        private readonly string m_negative;

        // An axis may also be driven by a pair of buttons (DPadX by DPadRight minus DPadLeft).
        internal InputControl(InputControlType type, InputControlType positive = InputControlType.None, InputControlType negative = InputControlType.None)
        {
            m_name = type.ToString();
            m_positive = positive == InputControlType.None ? null : positive.ToString();
            m_negative = negative == InputControlType.None ? null : negative.ToString();
        }

        // This frame's value, from -1 to 1 (0 to 1 for buttons and triggers).
        public float RawValue
        {
            get { return Read(false); }
        }

        public float Value
        {
            get { return RawValue; }
        }

        // Pressed while the value is beyond 0.5 either way.
        public bool IsPressed
        {
            get { return Mathf.Abs(Read(false)) > 0.5f; }
        }

        public bool WasPressed
        {
            get { return IsPressed && !(Mathf.Abs(Read(true)) > 0.5f); }
        }

        public bool WasReleased
        {
            get { return !IsPressed && Mathf.Abs(Read(true)) > 0.5f; }
        }

        public bool HasChanged
        {
            get { return Read(false) != Read(true); }
        }

        float Read(bool lastFrame)
        {
            float value = Feed(m_name, lastFrame);
            if (m_positive != null)
            {
                value += Feed(m_positive, lastFrame) - Feed(m_negative, lastFrame);
            }
            return Mathf.Clamp(value, -1f, 1f);
        }

        static float Feed(string name, bool lastFrame)
        {
            return lastFrame ? InputFeed.GetGamepadControlLastFrame(name) : InputFeed.GetGamepadControl(name);
        }
    }
}
