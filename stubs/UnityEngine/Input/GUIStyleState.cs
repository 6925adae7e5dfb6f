// Stand-in for the Unity engine: GUIStyleState (text colour and background of a GUIStyle state).
namespace UnityEngine
{
    public class GUIStyleState
    {
        public Color textColor { get; set; } = Color.black;
        public Texture2D background { get; set; }
    }
}
