// Stand-in for the Unity engine: the frame loop and object registry behind the engine stand-in, and the host-facing API (not Unity's).
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Reflection;

namespace UnityEngine
{
    public static class EngineHost
    {
        internal static List<GameObject> s_objects = new List<GameObject>();
        internal static List<Object> s_toDestroy = new List<Object>();
        internal static List<Coroutine> s_coroutines = new List<Coroutine>();
        internal static List<AsyncOperation> s_loadOps = new List<AsyncOperation>();
        internal static Dictionary<string, Object> s_resources = new Dictionary<string, Object>(StringComparer.OrdinalIgnoreCase);
        internal static string s_loadName;
        internal static bool s_quit;
        static readonly List<GameObject> s_pending = new List<GameObject>();
        static readonly HashSet<GameObject> s_pendingSet = new HashSet<GameObject>();
        static readonly List<string> s_sceneNames = new List<string>();
        static readonly List<Action> s_sceneBuilders = new List<Action>();
        static readonly Dictionary<Type, Dictionary<string, MethodInfo>> s_methods = new Dictionary<Type, Dictionary<string, MethodInfo>>();
        static bool s_immediate;

        /// <summary>Receives every Debug message as (kind, text); kind is Log, Warning, Error or Exception.</summary>
        public static Action<string, string> Log = WriteToConsole;
        public static string PersistentDataPath = Path.Combine(Path.GetTempPath(), "UnityEngineStandIn");
        public static bool QuitRequested { get; private set; }

        static void WriteToConsole(string kind, string text)
        {
            Console.WriteLine(kind == "Log" ? text : kind + ": " + text);
        }

        /// <summary>Registers the builder Application.LoadLevel(name) runs; scene index = registration order.</summary>
        public static void RegisterScene(string name, Action build)
        {
            int i = s_sceneNames.IndexOf(name);
            if (i >= 0)
            {
                s_sceneBuilders[i] = build;
                return;
            }
            s_sceneNames.Add(name);
            s_sceneBuilders.Add(build);
        }

        /// <summary>Makes template an asset (never active, no script calls) that Resources.Load(path) returns.</summary>
        public static void RegisterResource(string path, Object template)
        {
            MakeAsset(template);
            s_resources[path] = template;
        }

        /// <summary>Makes template a prefab asset (never active, no script calls), as scene fields reference them.</summary>
        public static T MakeAsset<T>(T template) where T : Object
        {
            GameObject go = template as GameObject ?? (template as Component)?.m_gameObject;
            if (go != null)
            {
                foreach (Component t in go.GetComponentsInChildren(typeof(Transform), true))
                {
                    t.m_gameObject.m_asset = true;
                    foreach (Component c in t.m_gameObject.m_components)
                    {
                        c.hideFlags = c.hideFlags == HideFlags.None ? HideFlags.HideInHierarchy : c.hideFlags;
                    }
                    t.m_gameObject.hideFlags = t.hideFlags;
                }
                s_objects.RemoveAll(o => o.m_asset);
            }
            return template;
        }

        /// <summary>Sends OnApplicationFocus(focused) and OnApplicationPause(!focused) to all scripts.</summary>
        public static void SetFocus(bool focused)
        {
            SendToAll("OnApplicationFocus", focused);
            SendToAll("OnApplicationPause", !focused);
        }

        public static int Run(int maxFrames)
        {
            int n = 0;
            while (n < maxFrames && !QuitRequested)
            {
                RunFrame();
                n++;
            }
            return n;
        }

        /// <summary>Destroys everything (without script calls) and clears scenes, resources, time and loop state.</summary>
        public static void Reset()
        {
            foreach (GameObject go in s_objects)
            {
                go.m_destroyed = true;
                go.m_components.ForEach(c => c.m_destroyed = true);
            }
            foreach (Object o in s_resources.Values)
            {
                o.m_destroyed = true;
            }
            s_objects.Clear();
            s_toDestroy.Clear();
            s_coroutines.Clear();
            s_loadOps.Clear();
            s_resources.Clear();
            s_pending.Clear();
            s_pendingSet.Clear();
            s_sceneNames.Clear();
            s_sceneBuilders.Clear();
            s_loadName = null;
            s_quit = QuitRequested = s_immediate = false;
            Log = WriteToConsole;
            Time.time = Time.deltaTime = Time.unscaledDeltaTime = Time.unscaledTime = Time.timeSinceLevelLoad = 0f;
            Time.frameCount = 0;
            Time.timeScale = 1f;
            Application.loadedLevelName = "";
            InputFeed.Reset();
            Physics.Reset();
        }

        public static void RunFrame()
        {
            Time.frameCount++;
            Time.unscaledDeltaTime = Time.Step;
            Time.unscaledTime += Time.Step;
            Time.deltaTime = Time.Step * Time.timeScale;
            Time.time += Time.deltaTime;
            Time.timeSinceLevelLoad += Time.deltaTime;
            Input.NewFrame();
            if (s_loadName != null)
            {
                LoadPendingLevel();
            }
            ProcessPending();
            ForLive(null);
            // FixedUpdate runs at most once per frame and only when scaled time moves, unlike
            // Unity, which runs it zero or more times per frame at its fixed timestep.
            if (Time.deltaTime > 0f)
            {
                ForLive("FixedUpdate");
                // Trigger messages come from the physics step, which runs with the fixed updates.
                Physics.UpdateTriggers();
            }
            ForLive("Update");
            StepCoroutines(false);
            ForLive("LateUpdate");
            foreach (Event e in Event.TakeFrameEvents())
            {
                Event.current = e;
                ForLive("OnGUI");
            }
            StepCoroutines(true);
            while (s_toDestroy.Count > 0)
            {
                Object[] doomed = s_toDestroy.ToArray();
                s_toDestroy.Clear();
                Array.ForEach(doomed, Kill);
            }
            s_objects.RemoveAll(go => go.m_destroyed);
            s_coroutines.RemoveAll(co => co.m_done);
            s_immediate = false;
            if (s_quit && !QuitRequested)
            {
                // Only OnApplicationQuit is sent; scripts get no OnDisable or OnDestroy, which
                // Unity sends as it tears the scene down on quitting.
                SendToAll("OnApplicationQuit", null);
                QuitRequested = true;
            }
        }

        // Calls the method on every live (active and enabled) script, Start first where still due; null runs only the Starts.
        static void ForLive(string method)
        {
            foreach (GameObject go in s_objects.ToArray())
            {
                foreach (Component c in go.m_components.ToArray())
                {
                    MonoBehaviour mb = c as MonoBehaviour;
                    if (mb == null || !mb.m_live || mb.m_destroyed)
                    {
                        continue;
                    }
                    if (!mb.m_started)
                    {
                        mb.m_started = true;
                        Call(mb, "Start", null);
                    }
                    if (method != null && mb.m_live && !mb.m_destroyed)
                    {
                        Call(mb, method, null);
                    }
                }
            }
        }

        static void StepCoroutines(bool endOfFrame)
        {
            foreach (Coroutine co in s_coroutines.ToArray())
            {
                if (!co.m_done && (co.m_owner.m_destroyed || !co.m_owner.m_gameObject.activeInHierarchy))
                {
                    co.m_done = true;
                }
                if (!co.m_done && co.Ready(endOfFrame))
                {
                    co.Step();
                }
            }
        }

        static void LoadPendingLevel()
        {
            string name = s_loadName;
            int index = s_sceneNames.IndexOf(name);
            foreach (GameObject go in s_objects.ToArray())
            {
                if (go.m_transform.m_parent == null && !go.m_dontDestroy)
                {
                    Kill(go);
                }
            }
            s_objects.RemoveAll(go => go.m_destroyed);
            s_loadName = null;
            Application.loadedLevelName = name;
            Time.timeSinceLevelLoad = 0f;
            s_immediate = false;
            // A name that was never registered still empties the scene and sends OnLevelWasLoaded
            // with index -1, whereas Unity refuses to load a level missing from the build
            // settings.
            if (index >= 0)
            {
                try
                {
                    s_sceneBuilders[index]();
                }
                catch (Exception e)
                {
                    Debug.LogException(e);
                }
            }
            ProcessPending();
            SendToAll("OnLevelWasLoaded", index);
            s_loadOps.ForEach(op => op.isDone = true);
            s_loadOps.Clear();
        }

        internal static void Created(GameObject go)
        {
            s_objects.Add(go);
        }

        // Brings the scripts of go (and its children) in line with its active/enabled state: Awake, OnEnable, OnDisable.
        // Between frames and while a scene is built this waits for the next ProcessPending, as Unity loads a scene whole.
        internal static void Changed(GameObject go, bool recurse)
        {
            if (go == null || go.m_asset)
            {
                return;
            }
            if (!s_immediate)
            {
                if (s_pendingSet.Add(go))
                {
                    s_pending.Add(go);
                }
                return;
            }
            bool active = go.activeInHierarchy;
            foreach (Component c in go.m_components.ToArray())
            {
                MonoBehaviour mb = c as MonoBehaviour;
                if (mb == null || mb.m_destroyed)
                {
                    continue;
                }
                if (active && !mb.m_awoken)
                {
                    mb.m_awoken = true;
                    Call(mb, "Awake", null);
                }
                active = go.activeInHierarchy;
                bool live = active && mb.m_enabled && !mb.m_destroyed;
                if (live != mb.m_live)
                {
                    mb.m_live = live;
                    Call(mb, live ? "OnEnable" : "OnDisable", null);
                }
                if (!active)
                {
                    mb.StopAllCoroutines();
                }
            }
            if (recurse)
            {
                foreach (Transform t in go.m_transform.m_children.ToArray())
                {
                    Changed(t.m_gameObject, true);
                }
            }
        }

        static void ProcessPending()
        {
            s_immediate = true;
            for (int i = 0; i < s_pending.Count; i++)
            {
                Changed(s_pending[i], true);
            }
            s_pending.Clear();
            s_pendingSet.Clear();
        }

        // Destroys now: OnDisable and OnDestroy for the scripts that had OnEnable and Awake.
        internal static void Kill(Object obj)
        {
            if (Object.IsNull(obj))
            {
                return;
            }
            GameObject go = obj as GameObject;
            if (go == null)
            {
                Component c = obj as Component;
                // Destroying a Transform here destroys its whole GameObject, whereas Unity refuses
                // and logs an error.
                if (c is Transform)
                {
                    Kill(c.m_gameObject);
                    return;
                }
                if (c is MonoBehaviour mb)
                {
                    mb.StopAllCoroutines();
                    if (mb.m_live)
                    {
                        mb.m_live = false;
                        Call(mb, "OnDisable", null);
                    }
                    if (mb.m_awoken)
                    {
                        Call(mb, "OnDestroy", null);
                    }
                }
                c?.m_gameObject.m_components.Remove(c);
                obj.m_destroyed = true;
                return;
            }
            foreach (Component c in go.m_components.ToArray())
            {
                if (!(c is Transform))
                {
                    Kill(c);
                }
            }
            foreach (Transform t in go.m_transform.m_children.ToArray())
            {
                Kill(t.m_gameObject);
            }
            go.m_destroyed = go.m_transform.m_destroyed = true;
            go.m_transform.m_parent?.m_children.Remove(go.m_transform);
        }

        internal static Object[] Collect(Type type, List<GameObject> objects, bool all)
        {
            List<Object> found = new List<Object>();
            List<GameObject> gos = new List<GameObject>(objects);
            if (all)
            {
                foreach (Object o in s_resources.Values)
                {
                    GameObject go = o as GameObject ?? (o as Component)?.m_gameObject;
                    if (go == null && type.IsInstanceOfType(o))
                    {
                        found.Add(o);
                    }
                    foreach (Component t in go != null ? go.GetComponentsInChildren(typeof(Transform), true) : new Component[0])
                    {
                        gos.Add(t.m_gameObject);
                    }
                }
            }
            foreach (GameObject go in gos)
            {
                if (go.m_destroyed || !all && !go.activeInHierarchy)
                {
                    continue;
                }
                if (type.IsInstanceOfType(go))
                {
                    found.Add(go);
                }
                found.AddRange(go.m_components.FindAll(c => type.IsInstanceOfType(c)));
            }
            Object[] result = (Object[])Array.CreateInstance(typeof(Object).IsAssignableFrom(type) ? type : typeof(Object), found.Count);
            found.CopyTo(result);
            return result;
        }

        internal static MethodInfo FindMethod(Type type, string name)
        {
            Dictionary<string, MethodInfo> cache;
            if (!s_methods.TryGetValue(type, out cache))
            {
                s_methods[type] = cache = new Dictionary<string, MethodInfo>();
            }
            MethodInfo m;
            if (!cache.TryGetValue(name, out m))
            {
                for (Type t = type; m == null && t != null && t != typeof(MonoBehaviour); t = t.BaseType)
                {
                    foreach (MethodInfo mi in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    {
                        if (mi.Name == name && mi.GetParameters().Length <= 1 && !mi.IsGenericMethodDefinition)
                        {
                            m = mi;
                            break;
                        }
                    }
                }
                cache[name] = m;
            }
            return m;
        }

        // Calls a script method by name (no or one argument), as Unity's messages do; returns whether it exists.
        internal static bool Call(MonoBehaviour mb, string name, object arg)
        {
            MethodInfo m = FindMethod(mb.GetType(), name);
            if (m == null)
            {
                return false;
            }
            try
            {
                object r = m.Invoke(mb, m.GetParameters().Length == 0 ? null : new object[] { arg });
                // Any message whose method returns IEnumerator starts a coroutine here; Unity
                // allows this for Start and event messages but not for Awake, Update, LateUpdate
                // or FixedUpdate.
                if (r is IEnumerator e && mb.m_gameObject.activeInHierarchy)
                {
                    mb.StartCoroutine(e);
                }
            }
            catch (TargetInvocationException e)
            {
                Debug.LogException(e.InnerException, mb);
            }
            catch (ArgumentException e)
            {
                Debug.LogException(e, mb);
            }
            return true;
        }

        internal static bool Send(GameObject go, string name, object arg)
        {
            bool any = false;
            foreach (Component c in go.m_components.ToArray())
            {
                if (c is MonoBehaviour mb && !mb.m_destroyed)
                {
                    any |= Call(mb, name, arg);
                }
            }
            return any;
        }

        static void SendToAll(string name, object arg)
        {
            foreach (GameObject go in s_objects.ToArray())
            {
                if (go.activeInHierarchy)
                {
                    Send(go, name, arg);
                }
            }
        }
    }
}
