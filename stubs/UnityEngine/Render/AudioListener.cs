// Stand-in for the Unity engine: AudioListener (pause kept).
namespace UnityEngine
{
    public class AudioListener : Behaviour
    {
        public static bool pause { get; set; }
    }
}
