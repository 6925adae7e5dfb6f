// Stand-in for the Unity engine: Shader found by name; global properties and keywords stored.
using System.Collections.Generic;

namespace UnityEngine
{
    public class Shader : Object
    {
        private static readonly Dictionary<string, Shader> s_shaders = new Dictionary<string, Shader>();
        private static readonly List<string> s_propertyNames = new List<string>();
        internal static readonly Dictionary<string, object> s_globals = new Dictionary<string, object>();
        internal static readonly HashSet<string> s_keywords = new HashSet<string>();

        /// <summary>
        /// Any name yields a shader, cached on first request; Unity returns null for a name it
        /// cannot find.
        /// </summary>
        public static Shader Find(string name)
        {
            Shader shader;
            if (!s_shaders.TryGetValue(name, out shader))
            {
                shader = new Shader();
                shader.name = name;
                s_shaders[name] = shader;
            }
            return shader;
        }

        public static int PropertyToID(string name)
        {
            int id = s_propertyNames.IndexOf(name);
            if (id < 0)
            {
                s_propertyNames.Add(name);
                id = s_propertyNames.Count - 1;
            }
            return id;
        }

        internal static string PropertyName(int id)
        {
            return s_propertyNames[id];
        }

        public static void SetGlobalFloat(string name, float value)
        {
            s_globals[name] = value;
        }

        public static void SetGlobalVector(string name, Vector4 value)
        {
            s_globals[name] = value;
        }

        public static void SetGlobalTexture(string name, Texture value)
        {
            s_globals[name] = value;
        }

        public static void EnableKeyword(string keyword)
        {
            s_keywords.Add(keyword);
        }

        public static void DisableKeyword(string keyword)
        {
            s_keywords.Remove(keyword);
        }
    }
}
