// Stand-in for InControl: InputManager, whose ActiveDevice is the one gamepad fed to the engine stand-in.
namespace InControl
{
    public static class InputManager
    {
        private static readonly InputDevice s_device = new InputDevice();

        public static InputDevice ActiveDevice
        {
            get { return s_device; }
        }
    }
}
