/*
 * Read-only view of an input control: four boolean getters for change, held state, press and
 * release.
 */
namespace InControl {
    public interface IInputControl {
        bool HasChanged {
            get;
        }
        bool IsPressed {
            get;
        }
        bool WasPressed {
            get;
        }
        bool WasReleased {
            get;
        }

    }
}
