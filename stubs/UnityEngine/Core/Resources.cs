// Stand-in for the Unity engine: Resources over the templates host/ registers with EngineHost.RegisterResource.
using System;

namespace UnityEngine
{
    /// <summary>
    /// Load finds only templates registered with EngineHost, looked up by exact path.
    /// </summary>
    public static class Resources
    {
        public static Object Load(string path)
        {
            Object o;
            return EngineHost.s_resources.TryGetValue(path, out o) ? o : null;
        }

        public static Object Load(string path, Type systemTypeInstance)
        {
            Object o = Load(path);
            return systemTypeInstance.IsInstanceOfType(o) ? o : null;
        }

        public static Object[] FindObjectsOfTypeAll(Type type)
        {
            return EngineHost.Collect(type, EngineHost.s_objects, true);
        }
    }
}
