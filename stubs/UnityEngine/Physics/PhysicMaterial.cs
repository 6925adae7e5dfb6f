// Stand-in for the Unity engine: PhysicMaterial, known by its name.
namespace UnityEngine
{
    public class PhysicMaterial : Object
    {
        public PhysicMaterial(string name)
        {
            this.name = name;
        }
    }
}
