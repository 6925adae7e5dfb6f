// Stand-in for Edelweiss Decal System: DS_Decals, a decals object whose renderer children show its decals mesh.
using Edelweiss.DecalSystem;
using UnityEngine;

public class DS_Decals : MonoBehaviour
{
    public Rect[] uvRectangles = new Rect[0];
    public DecalsMeshRenderer[] DecalsMeshRenderers = new DecalsMeshRenderer[0];

    // Puts the decals mesh into the first renderer child (made if there is none), in that child's space.
    public void UpdateDecalsMeshes(DecalsMesh a_DecalsMesh)
    {
        if (DecalsMeshRenderers.Length == 0)
        {
            GameObject child = new GameObject("Decals Mesh Renderer");
            child.transform.parent = transform;
            DecalsMeshRenderer meshRenderer = child.AddComponent<DecalsMeshRenderer>();
            meshRenderer.MeshFilter = child.AddComponent<MeshFilter>();
            meshRenderer.MeshRenderer = child.AddComponent<MeshRenderer>();
            DecalsMeshRenderers = new DecalsMeshRenderer[] { meshRenderer };
        }
        Transform space = DecalsMeshRenderers[0].transform;
        Vector3[] vertices = new Vector3[a_DecalsMesh.m_vertices.Count];
        for (int i = 0; i < vertices.Length; ++i)
        {
            vertices[i] = space.InverseTransformPoint(a_DecalsMesh.m_vertices[i]);
        }
        Mesh mesh = new Mesh();
        mesh.vertices = vertices;
        mesh.triangles = a_DecalsMesh.m_triangles.ToArray();
        DecalsMeshRenderers[0].MeshFilter.mesh = mesh;
    }
}
