// Stand-in for the Unity engine: Object with Unity's fake-null, Instantiate (hierarchy copy with reference remapping), Destroy and object searches.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    public partial class Object
    {
        static int s_nextId;
        internal int m_id = ++s_nextId;
        internal bool m_destroyed;
        internal string m_name = "";

        public string name
        {
            get { Component c = this as Component; return c != null && c.m_gameObject != null ? c.m_gameObject.m_name : m_name; }
            set { Component c = this as Component; if (c != null && c.m_gameObject != null) c.m_gameObject.m_name = value; else m_name = value; }
        }

        public HideFlags hideFlags { get; set; }

        public int GetInstanceID() { return m_id; }

        internal static bool IsNull(Object o) { return ReferenceEquals(o, null) || o.m_destroyed; }

        public static bool operator ==(Object a, Object b) { return IsNull(a) || IsNull(b) ? IsNull(a) && IsNull(b) : ReferenceEquals(a, b); }
        public static bool operator !=(Object a, Object b) { return !(a == b); }
        public static implicit operator bool(Object o) { return !IsNull(o); }
        public override bool Equals(object other) { return other is Object o ? this == o : other == null && m_destroyed; }
        public override int GetHashCode() { return m_id; }
        public override string ToString() { return name + " (" + GetType().FullName + ")"; }

        public static Object Instantiate(Object original)
        {
            return Clone(original, false, Vector3.zero, Quaternion.identity);
        }

        public static Object Instantiate(Object original, Vector3 position, Quaternion rotation)
        {
            return Clone(original, true, position, rotation);
        }

        // Copies original (a GameObject's whole hierarchy for a GameObject or Component); the copy's
        // scripts get Awake/OnEnable once it is placed and its fields are copied.
        static Object Clone(Object original, bool place, Vector3 position, Quaternion rotation)
        {
            if (IsNull(original))
            {
                throw new ArgumentException("The Object you want to instantiate is null.");
            }
            GameObject go = original as GameObject ?? (original as Component)?.m_gameObject;
            if (go == null)
            {
                // A ScriptableObject or other Object outside a GameObject is copied shallowly
                // here, so its lists, arrays and serializable class fields stay shared with the
                // original. Unity's Instantiate gives the copy its own copies of that serialized
                // data.
                Object copy = (Object)original.MemberwiseClone();
                copy.m_id = ++s_nextId;
                copy.m_name = original.m_name + "(Clone)";
                return copy;
            }
            var map = new Dictionary<Object, Object>();
            var pairs = new List<Component>();
            GameObject clone = CloneTree(go, null, map, pairs, go.m_asset);
            clone.m_name = go.m_name + "(Clone)";
            clone.m_transform.m_localPosition = place ? position : go.m_transform.position;
            clone.m_transform.m_localRotation = place ? rotation : go.m_transform.rotation;
            foreach (Component c in pairs)
            {
                CopyFields(c, map[c], map);
            }
            EngineHost.Changed(clone, true);
            return map[original];
        }

        static GameObject CloneTree(GameObject src, Transform parent, Dictionary<Object, Object> map, List<Component> pairs, bool fromAsset)
        {
            GameObject go = new GameObject(src.m_name, src.m_transform.GetType());
            go.m_activeSelf = src.m_activeSelf;
            go.tag = src.tag;
            go.layer = src.layer;
            go.hideFlags = fromAsset ? HideFlags.None : src.hideFlags;
            Transform t = go.m_transform, st = src.m_transform;
            t.m_localPosition = st.m_localPosition;
            t.m_localRotation = st.m_localRotation;
            t.m_localScale = st.m_localScale;
            t.hideFlags = go.hideFlags;
            if (parent != null)
            {
                t.m_parent = parent;
                parent.m_children.Add(t);
            }
            map[src] = go;
            map[st] = t;
            pairs.Add(st);
            foreach (Component c in src.m_components)
            {
                if (c is Transform)
                {
                    continue;
                }
                Component n = GameObject.NewComponent(c.GetType());
                n.m_gameObject = go;
                n.hideFlags = go.hideFlags;
                if (n is Behaviour b)
                {
                    b.m_enabled = ((Behaviour)c).m_enabled;
                }
                go.m_components.Add(n);
                map[c] = n;
                pairs.Add(c);
            }
            foreach (Transform child in st.m_children)
            {
                CloneTree(child.m_gameObject, t, map, pairs, fromAsset);
            }
            return go;
        }

        static readonly object s_keepFresh = new object();

        // Copies the fields a script declares (below the engine's own base classes) from src to dst.
        static void CopyFields(object src, object dst, Dictionary<Object, Object> map, int depth = 0)
        {
            for (Type t = src.GetType(); t != null && t != typeof(Object) && t != typeof(Component) && t != typeof(Behaviour)
                && t != typeof(MonoBehaviour) && t != typeof(Transform) && t != typeof(object) && t != typeof(ValueType); t = t.BaseType)
            {
                foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    // Private fields are copied here even without SerializeField, for example an
                    // int or an Object reference. In a Unity copy, such fields keep the values the
                    // script's own initialisers give them.
                    if (f.IsNotSerialized || f.IsInitOnly)
                    {
                        continue;
                    }
                    object v = CopyValue(f.GetValue(src), map, depth);
                    if (v != s_keepFresh)
                    {
                        f.SetValue(dst, v);
                    }
                }
            }
        }

        // As Unity's serialiser leaves a new script: serialized lists, arrays and [Serializable] classes are never null.
        internal static void InitSerialized(object o, int depth)
        {
            for (Type t = o.GetType(); t != null && t.Assembly != typeof(Object).Assembly; t = t.BaseType)
            {
                foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    Type ft = f.FieldType;
                    if (f.IsNotSerialized || f.IsInitOnly || (!f.IsPublic && f.GetCustomAttribute<SerializeField>() == null))
                    {
                        continue;
                    }
                    object current = f.GetValue(o);
                    if (current != null)
                    {
                        if (depth < 4 && ft.IsClass && ft.IsSerializable && !(current is Object) && ft.Assembly != typeof(object).Assembly)
                        {
                            InitSerialized(current, depth + 1);
                        }
                    }
                    else if (ft.IsArray)
                    {
                        f.SetValue(o, Array.CreateInstance(ft.GetElementType(), 0));
                    }
                    else if (ft.IsGenericType && ft.GetGenericTypeDefinition() == typeof(List<>))
                    {
                        f.SetValue(o, Activator.CreateInstance(ft));
                    }
                    else if (depth < 4 && ft.IsClass && ft.IsSerializable && !typeof(Object).IsAssignableFrom(ft) && ft != typeof(string)
                        && !typeof(Delegate).IsAssignableFrom(ft) && ft.Assembly != typeof(object).Assembly && ft.GetConstructor(Type.EmptyTypes) != null)
                    {
                        object value = Activator.CreateInstance(ft);
                        f.SetValue(o, value);
                        InitSerialized(value, depth + 1);
                    }
                }
            }
        }

        // Copies one value as Unity's serialisation would: Object references remapped into the copy,
        // arrays and lists copied, [Serializable] classes deep-copied; other classes (and containers
        // of them) are not copied: s_keepFresh leaves the copy's own initial value.
        static object CopyValue(object v, Dictionary<Object, Object> map, int depth)
        {
            if (v == null || v is string || v.GetType().IsPrimitive || v.GetType().IsEnum)
            {
                return v;
            }
            if (v is Object o)
            {
                return map.TryGetValue(o, out Object m) ? m : o;
            }
            Type t = v.GetType();
            if (depth > 8)
            {
                return s_keepFresh;
            }
            if (v is Array a)
            {
                Array n = (Array)a.Clone();
                for (int i = 0; i < n.Length; i++)
                {
                    object e = CopyValue(n.GetValue(i), map, depth + 1);
                    if (e == s_keepFresh)
                    {
                        return e;
                    }
                    n.SetValue(e, i);
                }
                return n;
            }
            if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))
            {
                IList n = (IList)Activator.CreateInstance(t);
                foreach (object e in (IList)v)
                {
                    object c = CopyValue(e, map, depth + 1);
                    if (c == s_keepFresh)
                    {
                        return c;
                    }
                    n.Add(c);
                }
                return n;
            }
            if (t.Assembly == typeof(Object).Assembly)
            {
                // Engine classes held in a field, such as an AnimationCurve, are shared with the
                // original here. Unity's copy gets its own instance of serialized engine classes
                // like AnimationCurve and Gradient.
                return v;
            }
            if (t.IsSerializable && !(v is Delegate) && t.Namespace != "System" && t.Namespace?.StartsWith("System.") != true)
            {
                // A fresh instance as the serialiser makes it (its initialisers run), so fields that are
                // not copied get their own values instead of sharing the original's.
                object copy = t.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) != null
                    ? Activator.CreateInstance(t, true)
                    : typeof(object).GetMethod("MemberwiseClone", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(v, null);
                CopyFields(v, copy, map, depth + 1);
                return copy;
            }
            return t.IsValueType ? v : s_keepFresh;
        }

        public static void Destroy(Object obj)
        {
            if (!IsNull(obj))
            {
                EngineHost.s_toDestroy.Add(obj);
            }
        }

        public static void DontDestroyOnLoad(Object target)
        {
            GameObject go = target as GameObject ?? (target as Component)?.m_gameObject;
            if (go != null)
            {
                go.m_transform.root.m_gameObject.m_dontDestroy = true;
            }
        }

        public static Object FindObjectOfType(Type type)
        {
            Object[] all = FindObjectsOfType(type);
            return all.Length > 0 ? all[0] : null;
        }

        public static T FindObjectOfType<T>() where T : Object
        {
            return (T)FindObjectOfType(typeof(T));
        }

        public static T[] FindObjectsOfType<T>() where T : Object
        {
            return (T[])FindObjectsOfType(typeof(T));
        }

        public static Object[] FindObjectsOfType(Type type)
        {
            return EngineHost.Collect(type, EngineHost.s_objects, false);
        }
    }
}
