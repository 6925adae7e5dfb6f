// Stand-in for the Unity engine: GUIContent (the text of an IMGUI control).
namespace UnityEngine
{
    public class GUIContent
    {
        public string text { get; set; }

        public GUIContent(string text)
        {
            this.text = text;
        }
    }
}
