// Stand-in for the Unity engine: Material keeping its shader and properties in a dictionary.
using System.Collections.Generic;

namespace UnityEngine
{
    /// <summary>
    /// Compiles no shader and keeps every property in a dictionary by name, whatever the shader
    /// declares; a get that finds no value of that type gives the type's default.
    /// </summary>
    public class Material : Object
    {
        private Dictionary<string, object> m_props = new Dictionary<string, object>();

        public Material(Shader shader)
        {
            this.shader = shader;
            name = shader != null ? shader.name : "";
        }

        public Material(Material source)
        {
            name = source.name;
            CopyPropertiesFromMaterial(source);
        }

        public Shader shader { get; set; }

        private T Get<T>(string name)
        {
            object value;
            return m_props.TryGetValue(name, out value) && value is T ? (T)value : default(T);
        }

        public void SetFloat(string name, float value) { m_props[name] = value; }
        public void SetFloat(int id, float value) { SetFloat(Shader.PropertyName(id), value); }
        public float GetFloat(string name) { return Get<float>(name); }
        public float GetFloat(int id) { return GetFloat(Shader.PropertyName(id)); }
        public void SetColor(string name, Color value) { m_props[name] = value; }
        public Color GetColor(string name) { return Get<Color>(name); }
        public void SetVector(string name, Vector4 value) { m_props[name] = value; }
        public void SetVector(int id, Vector4 value) { SetVector(Shader.PropertyName(id), value); }
        public void SetTexture(string name, Texture value) { m_props[name] = value; }
        public void SetMatrix(string name, Matrix4x4 value) { m_props[name] = value; }
        public void SetTextureScale(string name, Vector2 value) { m_props[name + "_ST.scale"] = value; }

        // Shader tags come from shader source, which is absent: the default is returned.
        public string GetTag(string tag, bool searchFallbacks, string defaultValue)
        {
            return defaultValue;
        }

        public void CopyPropertiesFromMaterial(Material source)
        {
            shader = source.shader;
            m_props = new Dictionary<string, object>(source.m_props);
        }
    }
}
