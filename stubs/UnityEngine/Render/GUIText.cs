// Stand-in for the Unity engine: GUIText keeping its text (nothing is drawn).
namespace UnityEngine
{
    public class GUIText : Behaviour
    {
        public string text { get; set; } = "";
    }
}
