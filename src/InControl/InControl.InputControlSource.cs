/*
 * Reads a float value and a boolean state from a given input device.
 */
namespace InControl {
    public interface InputControlSource {
        float GetValue(InputDevice inputDevice);
        bool GetState(InputDevice inputDevice);
    }
}
