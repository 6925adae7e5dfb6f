// Stand-in for the Unity engine: AudioReverbZone (no members are used).
namespace UnityEngine
{
    public class AudioReverbZone : Behaviour
    {
    }
}
