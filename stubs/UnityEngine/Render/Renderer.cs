// Stand-in for the Unity engine: Renderer, a data holder (no drawing) with real bounds and visibility.
namespace UnityEngine
{
    public class Renderer : Component
    {
        private Material[] m_materials = new Material[0];

        // Which slots hold this renderer's own copies (not kept by Instantiate, so a copy makes its own).
        [System.NonSerialized]
        private bool[] m_owned;

        public bool enabled { get; set; } = true;

        public bool castShadows { get; set; } = true;

        public int lightmapIndex { get; set; } = -1;

        public Vector4 lightmapTilingOffset { get; set; }

        private void Assign(Material[] materials, bool owned)
        {
            m_materials = materials;
            m_owned = new bool[materials.Length];
            for (int i = 0; i < m_owned.Length; i++)
            {
                m_owned[i] = owned;
            }
        }

        public Material sharedMaterial
        {
            get { return m_materials.Length > 0 ? m_materials[0] : null; }
            set { Material[] m = sharedMaterials; Assign(m.Length > 0 ? m : new Material[1], false); m_materials[0] = value; }
        }

        public Material[] sharedMaterials
        {
            get { return (Material[])m_materials.Clone(); }
            set { Assign(value != null ? (Material[])value.Clone() : new Material[0], false); }
        }

        // The first read gives this renderer its own copy of the shared material, as in Unity.
        public Material material
        {
            get { return m_materials.Length > 0 ? Own(0) : null; }
            set { sharedMaterial = value; m_owned[0] = true; }
        }

        public Material[] materials
        {
            get { for (int i = 0; i < m_materials.Length; i++) { Own(i); } return sharedMaterials; }
            set { Assign(value != null ? (Material[])value.Clone() : new Material[0], true); }
        }

        private Material Own(int i)
        {
            if (m_owned == null || m_owned.Length != m_materials.Length)
            {
                m_owned = new bool[m_materials.Length];
            }
            if (m_materials[i] != null && !m_owned[i])
            {
                m_materials[i] = new Material(m_materials[i]);
                m_materials[i].name += " (Instance)";
                m_owned[i] = true;
            }
            return m_materials[i];
        }

        internal virtual Mesh BoundsMesh
        {
            get { MeshFilter f = GetComponent<MeshFilter>(); return f != null ? f.sharedMesh : null; }
        }

        // The box in the object's own space: the mesh's bounds, else its TextMesh's, else a unit box.
        internal Bounds LocalBounds
        {
            get
            {
                Mesh mesh = BoundsMesh;
                TextMesh text = mesh != null ? null : GetComponent<TextMesh>();
                return mesh != null ? mesh.bounds : text != null ? text.LocalBounds : new Bounds(Vector3.zero, Vector3.one);
            }
        }

        // The world box around LocalBounds moved by the transform.
        public Bounds bounds
        {
            get
            {
                Bounds local = LocalBounds;
                Vector3 c = local.center, e = local.extents;
                Bounds b = new Bounds(transform.TransformPoint(c - e), Vector3.zero);
                for (int i = 1; i < 8; i++)
                {
                    b.Encapsulate(transform.TransformPoint(c + new Vector3((i & 1) != 0 ? e.x : -e.x, (i & 2) != 0 ? e.y : -e.y, (i & 4) != 0 ? e.z : -e.z)));
                }
                return b;
            }
        }

        // True when enabled, active and inside the view of an enabled camera.
        public bool isVisible
        {
            get
            {
                if (!enabled || !gameObject.activeInHierarchy)
                {
                    return false;
                }
                Bounds b = bounds;
                foreach (Camera cam in Object.FindObjectsOfType<Camera>())
                {
                    if (cam.enabled && cam.Sees(b))
                    {
                        return true;
                    }
                }
                return false;
            }
        }
    }
}
