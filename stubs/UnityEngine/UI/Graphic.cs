// Stand-in for the Unity engine: Graphic, keeping its colour and material (nothing is drawn).
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    public abstract class Graphic : UIBehaviour
    {
        private static Material s_DefaultMaterial;
        private Material m_Material;
        private Color m_Color = Color.white;

        public Color color
        {
            get { return m_Color; }
            set { m_Color = value; }
        }

        /// <summary>
        /// Unset, all Graphics share one default material, made on the first read.
        /// </summary>
        public Material material
        {
            get
            {
                if (m_Material != null)
                {
                    return m_Material;
                }
                if (s_DefaultMaterial == null)
                {
                    s_DefaultMaterial = new Material(Shader.Find("UI/Default"));
                }
                return s_DefaultMaterial;
            }
            set { m_Material = value; }
        }
    }
}
