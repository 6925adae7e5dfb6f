// Stand-in for the Unity engine: Input (keys, mouse buttons, axes, mouse position) fed by InputFeed, rolled each frame.
using System.Collections.Generic;

namespace UnityEngine
{
    public static class Input
    {
        internal static readonly HashSet<KeyCode> s_held = new HashSet<KeyCode>();
        internal static readonly HashSet<KeyCode> s_pressedSinceFrame = new HashSet<KeyCode>();
        internal static readonly Dictionary<string, float> s_fedAxes = new Dictionary<string, float>();
        internal static Vector3 s_fedMousePosition;
        static HashSet<KeyCode> s_current = new HashSet<KeyCode>();
        static HashSet<KeyCode> s_previous = new HashSet<KeyCode>();
        static Vector3 s_mousePosition;
        static Vector3 s_mouseDelta;

        // A desktop player without a touch screen.
        public static bool multiTouchEnabled
        {
            get { return false; }
        }

        public static Vector3 mousePosition
        {
            get { return s_mousePosition; }
        }

        public static bool anyKeyDown
        {
            get
            {
                foreach (KeyCode key in s_current)
                {
                    if (!s_previous.Contains(key))
                    {
                        return true;
                    }
                }
                return false;
            }
        }

        public static bool GetKey(KeyCode key)
        {
            return s_current.Contains(key);
        }

        public static bool GetKeyDown(KeyCode key)
        {
            return s_current.Contains(key) && !s_previous.Contains(key);
        }

        public static bool GetKeyUp(KeyCode key)
        {
            return !s_current.Contains(key) && s_previous.Contains(key);
        }

        public static bool GetMouseButton(int button)
        {
            return GetKey(KeyCode.Mouse0 + button);
        }

        public static bool GetMouseButtonDown(int button)
        {
            return GetKeyDown(KeyCode.Mouse0 + button);
        }

        public static bool GetMouseButtonUp(int button)
        {
            return GetKeyUp(KeyCode.Mouse0 + button);
        }

        // No smoothing: keys give -1/0/1, the mouse gives its frame delta at Unity's default sensitivity 0.1.
        // A value fed through InputFeed.SetAxis overrides the keys/mouse for that axis.
        public static float GetAxis(string axisName)
        {
            return GetAxisRaw(axisName);
        }

        public static float GetAxisRaw(string axisName)
        {
            float fed;
            if (s_fedAxes.TryGetValue(axisName, out fed))
            {
                return fed;
            }
            switch (axisName)
            {
                case "Horizontal":
                    return KeyAxis(KeyCode.D, KeyCode.RightArrow) - KeyAxis(KeyCode.A, KeyCode.LeftArrow);
                case "Vertical":
                    return KeyAxis(KeyCode.W, KeyCode.UpArrow) - KeyAxis(KeyCode.S, KeyCode.DownArrow);
                case "Mouse X":
                    return s_mouseDelta.x * 0.1f;
                case "Mouse Y":
                    return s_mouseDelta.y * 0.1f;
            }
            // Any other axis gives 0 here, whereas Unity reads its other default axes, such as
            // Jump or Mouse ScrollWheel, and throws an ArgumentException for a name not set up in
            // its Input Manager.
            return 0f;
        }

        static float KeyAxis(KeyCode a, KeyCode b)
        {
            return GetKey(a) || GetKey(b) ? 1f : 0f;
        }

        // Core frame loop, at each frame start: this frame's keys are those held now or pressed since the last frame.
        internal static void NewFrame()
        {
            HashSet<KeyCode> swap = s_previous;
            s_previous = s_current;
            s_current = swap;
            s_current.Clear();
            s_current.UnionWith(s_held);
            s_current.UnionWith(s_pressedSinceFrame);
            s_pressedSinceFrame.Clear();
            s_mouseDelta = s_fedMousePosition - s_mousePosition;
            s_mousePosition = s_fedMousePosition;
            InputFeed.NewGamepadFrame();
        }

        internal static void Reset()
        {
            s_held.Clear();
            s_pressedSinceFrame.Clear();
            s_fedAxes.Clear();
            s_current.Clear();
            s_previous.Clear();
            s_fedMousePosition = s_mousePosition = s_mouseDelta = Vector3.zero;
        }
    }
}
