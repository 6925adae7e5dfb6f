/*
 * Listener contract with Reset, and Listen, which takes listen options and a device.
 */
namespace InControl {
    public interface BindingSourceListener {
        void Reset();
        BindingSource Listen(BindingListenOptions listenOptions, InputDevice device);
    }
}
