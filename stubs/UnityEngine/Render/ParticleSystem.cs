// Stand-in for the Unity engine: ParticleSystem keeping its settings; no particles are made.
namespace UnityEngine
{
    public class ParticleSystem : Component
    {
        public float duration { get; set; } = 5f;
        public float startLifetime { get; set; } = 5f;
        public bool loop { get; set; } = true;
        public bool enableEmission { get; set; } = true;

        public void Play()
        {
        }

        public void Pause()
        {
        }

        public void Stop(bool withChildren = true)
        {
        }

        public void Emit(int count)
        {
        }
    }
}
