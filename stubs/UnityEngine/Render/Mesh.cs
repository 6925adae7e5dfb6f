// Stand-in for the Unity engine: Mesh holding its arrays, with real bounds, normals and combining.
using System.Collections.Generic;

namespace UnityEngine
{
    /// <summary>
    /// Holds at most one sub-mesh, and CombineMeshes puts every instance into it whatever
    /// mergeSubMeshes says, where Unity keeps one sub-mesh per instance when it is false.
    /// </summary>
    public class Mesh : Object
    {
        private Vector3[] m_vertices = new Vector3[0];
        private Vector3[] m_normals = new Vector3[0];
        private Vector2[] m_uv = new Vector2[0];
        private Vector2[] m_uv2 = new Vector2[0];
        private Color[] m_colors = new Color[0];
        private int[] m_triangles = new int[0];

        // Like Unity, the array properties hand out and take in copies.
        private static T[] Copy<T>(T[] array)
        {
            return array == null ? new T[0] : (T[])array.Clone();
        }

        public Vector3[] vertices { get { return Copy(m_vertices); } set { m_vertices = Copy(value); } }
        public Vector3[] normals { get { return Copy(m_normals); } set { m_normals = Copy(value); } }
        public Vector2[] uv { get { return Copy(m_uv); } set { m_uv = Copy(value); } }
        public Vector2[] uv2 { get { return Copy(m_uv2); } set { m_uv2 = Copy(value); } }
        public Color[] colors { get { return Copy(m_colors); } set { m_colors = Copy(value); } }

        // Assigning triangles recalculates the bounds, as in Unity.
        public int[] triangles
        {
            get { return Copy(m_triangles); }
            // Indices are not checked against the vertex count, where Unity refuses triangles that
            // point past the vertices.
            set { m_triangles = Copy(value); RecalculateBounds(); }
        }

        public int subMeshCount
        {
            get { return m_triangles.Length > 0 ? 1 : 0; }
        }

        public Bounds bounds { get; set; }

        public void Clear()
        {
            m_vertices = new Vector3[0];
            m_normals = new Vector3[0];
            m_uv = new Vector2[0];
            m_uv2 = new Vector2[0];
            m_colors = new Color[0];
            m_triangles = new int[0];
            bounds = new Bounds();
        }

        public void RecalculateBounds()
        {
            Bounds b = new Bounds(m_vertices.Length > 0 ? m_vertices[0] : Vector3.zero, Vector3.zero);
            foreach (Vector3 v in m_vertices)
            {
                b.Encapsulate(v);
            }
            bounds = b;
        }

        // Smooth normals: each vertex gets the normalized sum of its triangles' face normals.
        public void RecalculateNormals()
        {
            Vector3[] n = new Vector3[m_vertices.Length];
            for (int i = 0; i + 2 < m_triangles.Length; i += 3)
            {
                int a = m_triangles[i], b = m_triangles[i + 1], c = m_triangles[i + 2];
                Vector3 face = Vector3.Cross(m_vertices[b] - m_vertices[a], m_vertices[c] - m_vertices[a]);
                n[a] += face;
                n[b] += face;
                n[c] += face;
            }
            for (int i = 0; i < n.Length; i++)
            {
                n[i] = n[i].normalized;
            }
            m_normals = n;
        }

        // All instances go into one sub-mesh, their vertices moved by each instance's matrix.
        public void CombineMeshes(CombineInstance[] combine, bool mergeSubMeshes)
        {
            List<Vector3> verts = new List<Vector3>(), norms = new List<Vector3>();
            List<Vector2> uvs = new List<Vector2>(), uvs2 = new List<Vector2>();
            List<Color> cols = new List<Color>();
            List<int> tris = new List<int>();
            // ci.subMeshIndex is not read: every triangle of each mesh is taken, where Unity takes
            // only the given sub-mesh.
            foreach (CombineInstance ci in combine)
            {
                Mesh m = ci.mesh;
                if (m == null)
                {
                    continue;
                }
                int offset = verts.Count;
                for (int i = 0; i < m.m_vertices.Length; i++)
                {
                    verts.Add(ci.transform.MultiplyPoint(m.m_vertices[i]));
                    norms.Add(i < m.m_normals.Length ? ci.transform.MultiplyVector(m.m_normals[i]).normalized : Vector3.zero);
                    uvs.Add(i < m.m_uv.Length ? m.m_uv[i] : Vector2.zero);
                    uvs2.Add(i < m.m_uv2.Length ? m.m_uv2[i] : Vector2.zero);
                    cols.Add(i < m.m_colors.Length ? m.m_colors[i] : Color.white);
                }
                foreach (int t in m.m_triangles)
                {
                    tris.Add(t + offset);
                }
            }
            Clear();
            m_vertices = verts.ToArray();
            m_normals = norms.ToArray();
            m_uv = uvs.ToArray();
            m_uv2 = uvs2.ToArray();
            m_colors = cols.ToArray();
            triangles = tris.ToArray();
        }

        internal Mesh Clone(string suffix)
        {
            Mesh m = new Mesh();
            m.name = name + suffix;
            m.m_vertices = Copy(m_vertices);
            m.m_normals = Copy(m_normals);
            m.m_uv = Copy(m_uv);
            m.m_uv2 = Copy(m_uv2);
            m.m_colors = Copy(m_colors);
            m.m_triangles = Copy(m_triangles);
            m.bounds = bounds;
            return m;
        }
    }
}
