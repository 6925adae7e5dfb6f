// Stand-in for the Unity engine: Debug, whose messages go to EngineHost.Log (the console by default).
using System;

namespace UnityEngine
{
    public static class Debug
    {
        /// <summary>
        /// Always false here; Unity gives true in the editor and in development builds.
        /// </summary>
        public static bool isDebugBuild { get { return false; } }

        public static void Log(object message, Object context = null) { EngineHost.Log("Log", message?.ToString() ?? "Null"); }
        public static void LogWarning(object message, Object context = null) { EngineHost.Log("Warning", message?.ToString() ?? "Null"); }
        public static void LogError(object message, Object context = null) { EngineHost.Log("Error", message?.ToString() ?? "Null"); }
        public static void LogException(Exception exception, Object context = null) { EngineHost.Log("Exception", exception.ToString()); }

        public static void DrawLine(Vector3 start, Vector3 end, Color color, float duration = 0f)
        {
        }
    }
}
