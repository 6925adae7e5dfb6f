// Stand-in for InControl: InputDevice, the gamepad and its controls.
using System.Collections.Generic;

namespace InControl
{
    public class InputDevice
    {
        private readonly Dictionary<InputControlType, InputControl> m_controls = new Dictionary<InputControlType, InputControl>();

        /// <summary>
        /// Any control type gets a control here, made on its first request and then cached;
        /// InControl instead returns InputControl.Null for a control the device lacks.
        /// </summary>
        public InputControl GetControl(InputControlType controlType)
        {
            InputControl control;
            if (!m_controls.TryGetValue(controlType, out control))
            {
                switch (controlType)
                {
                    case InputControlType.DPadX:
                        control = new InputControl(controlType, InputControlType.DPadRight, InputControlType.DPadLeft);
                        break;
                    case InputControlType.DPadY:
                        control = new InputControl(controlType, InputControlType.DPadUp, InputControlType.DPadDown);
                        break;
                    default:
                        control = new InputControl(controlType);
                        break;
                }
                m_controls[controlType] = control;
            }
            return control;
        }

        public InputControl Action1
        {
            get { return GetControl(InputControlType.Action1); }
        }

        public InputControl Action2
        {
            get { return GetControl(InputControlType.Action2); }
        }

        public InputControl LeftTrigger
        {
            get { return GetControl(InputControlType.LeftTrigger); }
        }

        public InputControl RightTrigger
        {
            get { return GetControl(InputControlType.RightTrigger); }
        }

        public InputControl RightBumper
        {
            get { return GetControl(InputControlType.RightBumper); }
        }

        public InputControl LeftStickX
        {
            get { return GetControl(InputControlType.LeftStickX); }
        }

        public InputControl LeftStickY
        {
            get { return GetControl(InputControlType.LeftStickY); }
        }

        public InputControl RightStickX
        {
            get { return GetControl(InputControlType.RightStickX); }
        }

        public InputControl RightStickY
        {
            get { return GetControl(InputControlType.RightStickY); }
        }

        public InputControl DPadX
        {
            get { return GetControl(InputControlType.DPadX); }
        }

        public InputControl DPadY
        {
            get { return GetControl(InputControlType.DPadY); }
        }
    }
}
