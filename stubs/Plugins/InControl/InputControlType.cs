// Stand-in for InControl: InputControlType, the gamepad controls by InControl's names (those src/ and InputDevice use), numbered from 0 without gaps.
namespace InControl
{
    public enum InputControlType
    {
        None,
        LeftStickButton,
        RightStickButton,
        DPadUp,
        DPadDown,
        DPadLeft,
        DPadRight,
        LeftTrigger,
        RightTrigger,
        LeftBumper,
        RightBumper,
        Action1,
        Action2,
        Action3,
        Action4,
        Back,
        Start,
        Select,
        Options,
        Pause,
        Menu,
        Share,
        LeftStickX,
        LeftStickY,
        RightStickX,
        RightStickY,
        DPadX,
        DPadY,
    }
}
