// Stand-in for the Unity engine: AudioClip, silent, with a length (set by whoever builds the scene).
namespace UnityEngine
{
    public class AudioClip : Object
    {
        public float length { get; set; }

        // Samples per second.
        internal const int Frequency = 44100;

        public int samples
        {
            get { return (int)(length * Frequency); }
        }
    }
}
