// Stand-in for the Unity engine: IMGUI GUI; nothing is drawn, the state set is kept, named-control focus is real.
namespace UnityEngine
{
    public static class GUI
    {
        static string s_nextControlName;
        static string s_focusedControl;

        public static Color color { get; set; } = Color.white;
        public static Color backgroundColor { get; set; } = Color.white;

        public static void Label(Rect position, string text)
        {
        }

        public static void Label(Rect position, string text, GUIStyle style)
        {
        }

        public static void Box(Rect position, string text)
        {
        }

        public static void Box(Rect position, string text, GUIStyle style)
        {
        }

        public static void SetNextControlName(string name)
        {
            s_nextControlName = name;
        }

        public static void FocusControl(string name)
        {
            s_focusedControl = name;
        }

        // A text control: with keyboard focus, a KeyDown Event types its character (Backspace deletes the last one).
        internal static string EditText(string text)
        {
            bool focused = s_nextControlName != null && s_nextControlName == s_focusedControl;
            s_nextControlName = null;
            Event e = Event.current;
            if (!focused || e == null || e.type != EventType.KeyDown)
            {
                return text;
            }
            if (e.keyCode == KeyCode.Backspace)
            {
                return text.Length > 0 ? text.Substring(0, text.Length - 1) : text;
            }
            return e.character >= ' ' ? text + e.character : text;
        }

        internal static void Reset()
        {
            s_nextControlName = s_focusedControl = null;
            color = backgroundColor = Color.white;
        }
    }
}
