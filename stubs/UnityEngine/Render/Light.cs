// Stand-in for the Unity engine: Light, a data holder (nothing is lit).
namespace UnityEngine
{
    public class Light : Behaviour
    {
        public LightType type { get; set; } = LightType.Point;

        public Color color { get; set; } = Color.white;

        public float intensity { get; set; } = 1f;

        public float range { get; set; } = 10f;

        public LightShadows shadows { get; set; }
    }
}
