// Stand-in for Edelweiss Decal System: DecalsMeshRenderer, a child object drawing a DS_Decals' mesh.
using UnityEngine;

namespace Edelweiss.DecalSystem
{
    public class DecalsMeshRenderer : MonoBehaviour
    {
        public MeshFilter MeshFilter;
        public MeshRenderer MeshRenderer;
    }
}
