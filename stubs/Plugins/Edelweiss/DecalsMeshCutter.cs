// Stand-in for Edelweiss Decal System: DecalsMeshCutter, which would clip decal triangles to the projector planes.
namespace Edelweiss.DecalSystem
{
    public class DecalsMeshCutter
    {
        // Triangles are kept whole here (DecalsMesh only gathers those centred in the box), so there is nothing to clip.
        public void CutDecalsPlanes(DecalsMesh a_DecalsMesh)
        {
        }
    }
}
