// Stand-in for Edelweiss Decal System: DecalsMesh, the decal geometry gathered from meshes under the projectors.
using System.Collections.Generic;
using UnityEngine;

namespace Edelweiss.DecalSystem
{
    /// <summary>
    /// Add keeps, in world space, the triangles of a mesh whose centres lie inside the active
    /// (last added) projector's box; they are kept whole (see DecalsMeshCutter).
    /// </summary>
    public class DecalsMesh
    {
        internal DS_Decals m_decals;
        internal readonly List<DecalProjector> m_projectors = new List<DecalProjector>();
        internal readonly List<Vector3> m_vertices = new List<Vector3>();
        internal readonly List<int> m_triangles = new List<int>();
        private int m_activeFirstVertex;

        public void Initialize(DS_Decals a_Decals)
        {
            m_decals = a_Decals;
            m_projectors.Clear();
            m_vertices.Clear();
            m_triangles.Clear();
            m_activeFirstVertex = 0;
        }

        public void AddProjector(DecalProjector a_Projector)
        {
            m_projectors.Add(a_Projector);
            m_activeFirstVertex = m_vertices.Count;
        }

        public void Add(Mesh a_Mesh, Matrix4x4 a_WorldToMeshMatrix, Matrix4x4 a_MeshToWorldMatrix)
        {
            DecalProjector projector = m_projectors.Count > 0 ? m_projectors[m_projectors.Count - 1] : null;
            Vector3[] vertices = a_Mesh.vertices;
            int[] triangles = a_Mesh.triangles;
            for (int i = 0; projector != null && i + 2 < triangles.Length; i += 3)
            {
                Vector3 a = a_MeshToWorldMatrix.MultiplyPoint(vertices[triangles[i]]);
                Vector3 b = a_MeshToWorldMatrix.MultiplyPoint(vertices[triangles[i + 1]]);
                Vector3 c = a_MeshToWorldMatrix.MultiplyPoint(vertices[triangles[i + 2]]);
                if (projector.Contains((a + b + c) / 3f))
                {
                    m_triangles.Add(m_vertices.Count);
                    m_triangles.Add(m_vertices.Count + 1);
                    m_triangles.Add(m_vertices.Count + 2);
                    m_vertices.Add(a);
                    m_vertices.Add(b);
                    m_vertices.Add(c);
                }
            }
        }

        // Lifts the active projector's vertices by its MeshOffset along the projector's up axis.
        public void OffsetActiveProjectorVertices()
        {
            if (m_projectors.Count == 0)
            {
                return;
            }
            DecalProjector projector = m_projectors[m_projectors.Count - 1];
            Vector3 offset = projector.Rotation * Vector3.up * projector.MeshOffset;
            for (int i = m_activeFirstVertex; i < m_vertices.Count; ++i)
            {
                m_vertices[i] += offset;
            }
        }
    }
}
