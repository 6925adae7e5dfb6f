// Stand-in for the Unity engine: IMGUI GUILayout; nothing is laid out, so buttons and toggles cannot be hit by a click.
namespace UnityEngine
{
    public static class GUILayout
    {
        public static void BeginArea(Rect screenRect)
        {
        }

        public static void EndArea()
        {
        }

        public static void BeginHorizontal()
        {
        }

        public static void EndHorizontal()
        {
        }

        public static void Label(string text)
        {
        }

        public static bool Button(string text)
        {
            return false;
        }

        public static bool Toggle(bool value, string text)
        {
            return value;
        }

        public static string TextField(string text)
        {
            return GUI.EditText(text ?? string.Empty);
        }
    }
}
