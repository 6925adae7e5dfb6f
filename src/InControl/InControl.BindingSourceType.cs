/*
 * Four binding source kinds 0 to 3; None is 0 and the default.
 */
namespace InControl {
    public enum BindingSourceType : int {
        None = 0,
        DeviceBindingSource = 1,
        KeyBindingSource = 2,
        MouseBindingSource = 3,
    }
}
