// Stand-in for the Unity engine: GameObject with components, activation, tags, searches and SendMessage by reflection.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public partial class GameObject : Object
    {
        internal List<Component> m_components = new List<Component>();
        internal Transform m_transform;
        internal bool m_activeSelf = true;
        internal bool m_asset;
        internal bool m_dontDestroy;

        public GameObject() : this("New Game Object")
        {
        }

        public GameObject(string name) : this(name, typeof(Transform))
        {
        }

        internal GameObject(string name, Type transformType)
        {
            m_name = name;
            m_transform = (Transform)Activator.CreateInstance(transformType, true);
            m_transform.m_gameObject = this;
            m_components.Add(m_transform);
            EngineHost.Created(this);
        }

        public Transform transform { get { return m_transform; } }
        public GameObject gameObject { get { return this; } }
        /// <summary>
        /// Any string is accepted as a tag here. Unity throws a UnityException when a tag that is
        /// not defined in its tag manager is assigned.
        /// </summary>
        public string tag { get; set; } = "Untagged";
        public int layer { get; set; }
        public bool isStatic { get; set; }
        public bool activeSelf { get { return m_activeSelf; } }
        public bool activeInHierarchy { get { return !m_asset && !m_destroyed && ActiveChain; } }

        internal bool ActiveChain
        {
            get { return m_activeSelf && (m_transform.m_parent == null || m_transform.m_parent.m_gameObject.ActiveChain); }
        }

        public Renderer renderer { get { return GetComponent<Renderer>(); } }
        public Collider collider { get { return GetComponent<Collider>(); } }
        public Camera camera { get { return GetComponent<Camera>(); } }
        public Light light { get { return GetComponent<Light>(); } }
        public Animation animation { get { return GetComponent<Animation>(); } }
        public Rigidbody rigidbody { get { return GetComponent<Rigidbody>(); } }
        public AudioSource audio { get { return GetComponent<AudioSource>(); } }
        public ParticleSystem particleSystem { get { return GetComponent<ParticleSystem>(); } }

        public void SetActive(bool value)
        {
            if (m_activeSelf != value)
            {
                m_activeSelf = value;
                EngineHost.Changed(this, true);
            }
        }

        public void SetActiveRecursively(bool state)
        {
            foreach (Component t in GetComponentsInChildren(typeof(Transform), true))
            {
                t.m_gameObject.m_activeSelf = state;
            }
            EngineHost.Changed(this, true);
        }

        public bool CompareTag(string tag) { return this.tag == tag; }

        // A script without a parameterless constructor is still created, its field initializers run
        // (through its first constructor, given default arguments); the scene or prefab sets its fields.
        internal static Component NewComponent(Type componentType)
        {
            System.Reflection.ConstructorInfo[] ctors = componentType.GetConstructors(System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.NonPublic);
            if (ctors.Length == 0 || Array.Exists(ctors, c => c.GetParameters().Length == 0))
            {
                return (Component)Activator.CreateInstance(componentType, true);
            }
            System.Reflection.ParameterInfo[] ps = ctors[0].GetParameters();
            return (Component)ctors[0].Invoke(Array.ConvertAll(ps, p => p.ParameterType.IsValueType ? Activator.CreateInstance(p.ParameterType) : null));
        }

        public T AddComponent<T>() where T : Component
        {
            return (T)AddComponent(typeof(T));
        }

        public Component AddComponent(Type componentType)
        {
            foreach (RequireComponent r in componentType.GetCustomAttributes(typeof(RequireComponent), true))
            {
                if (GetComponent(r.m_Type0) == null)
                {
                    AddComponent(r.m_Type0);
                }
            }
            Component c = NewComponent(componentType);
            c.m_gameObject = this;
            if (c is Transform t)
            {
                Transform old = m_transform;
                t.m_localPosition = old.m_localPosition;
                t.m_localRotation = old.m_localRotation;
                t.m_localScale = old.m_localScale;
                t.m_parent = old.m_parent;
                t.m_children = old.m_children;
                t.m_parent?.m_children.Insert(t.m_parent.m_children.IndexOf(old), t);
                t.m_parent?.m_children.Remove(old);
                t.m_children.ForEach(ch => ch.m_parent = t);
                old.m_destroyed = true;
                m_components[0] = m_transform = t;
                return t;
            }
            Object.InitSerialized(c, 0);
            m_components.Add(c);
            // As in Unity, a box collider added next to a renderer fits the renderer's own bounds.
            Renderer renderer = c is BoxCollider ? GetComponent<Renderer>() : null;
            if (renderer != null)
            {
                ((BoxCollider)c).center = renderer.LocalBounds.center;
                ((BoxCollider)c).size = renderer.LocalBounds.size;
            }
            EngineHost.Changed(this, false);
            return c;
        }

        /// <summary>
        /// Any T is accepted here, and one that matches no component gives default. Unity's
        /// GetComponent&lt;T&gt; throws an ArgumentException when T is neither a Component type nor
        /// an interface.
        /// </summary>
        public T GetComponent<T>()
        {
            foreach (Component c in m_components)
            {
                if (c is T r)
                {
                    return r;
                }
            }
            return default(T);
        }

        public Component GetComponent(Type type)
        {
            return m_components.Find(c => type.IsInstanceOfType(c));
        }

        public Component GetComponent(string type)
        {
            return m_components.Find(c => c.GetType().Name == type);
        }

        public T[] GetComponents<T>()
        {
            List<T> r = new List<T>();
            foreach (Component c in m_components)
            {
                if (c is T t)
                {
                    r.Add(t);
                }
            }
            return r.ToArray();
        }

        public Component[] GetComponents(Type type)
        {
            return m_components.FindAll(c => type.IsInstanceOfType(c)).ToArray();
        }

        public T GetComponentInChildren<T>()
        {
            T[] all = GetComponentsInChildren<T>();
            return all.Length > 0 ? all[0] : default(T);
        }

        public T[] GetComponentsInChildren<T>(bool includeInactive = false)
        {
            List<T> r = new List<T>();
            foreach (Component c in GetComponentsInChildren(typeof(Component), includeInactive))
            {
                if (c is T t)
                {
                    r.Add(t);
                }
            }
            return r.ToArray();
        }

        public Component[] GetComponentsInChildren(Type type, bool includeInactive = false)
        {
            List<Component> r = new List<Component>();
            if (includeInactive || ActiveChain)
            {
                Collect(type, includeInactive, r);
            }
            return r.ToArray();
        }

        void Collect(Type type, bool includeInactive, List<Component> r)
        {
            r.AddRange(m_components.FindAll(c => type.IsInstanceOfType(c)));
            foreach (Transform t in m_transform.m_children)
            {
                if (includeInactive || t.m_gameObject.m_activeSelf)
                {
                    t.m_gameObject.Collect(type, includeInactive, r);
                }
            }
        }


        public void SendMessage(string methodName, object value = null, SendMessageOptions options = SendMessageOptions.RequireReceiver)
        {
            if (!EngineHost.Send(this, methodName, value) && options == SendMessageOptions.RequireReceiver)
            {
                Debug.LogError("SendMessage " + methodName + " has no receiver!");
            }
        }

        public static GameObject Find(string name)
        {
            string[] path = name.Split('/');
            foreach (GameObject go in EngineHost.s_objects)
            {
                if (!go.activeInHierarchy || go.m_name != path[path.Length - 1])
                {
                    continue;
                }
                Transform t = go.m_transform;
                int i = path.Length - 2;
                for (; i >= 0 && path[i].Length > 0 && t.m_parent != null && t.m_parent.name == path[i]; i--)
                {
                    t = t.m_parent;
                }
                if (i < 0 || (i == 0 && path[0].Length == 0 && t.m_parent == null))
                {
                    return go;
                }
            }
            return null;
        }

        public static GameObject FindWithTag(string tag)
        {
            return FindGameObjectWithTag(tag);
        }

        public static GameObject FindGameObjectWithTag(string tag)
        {
            // An undefined tag just gives null in this stub. Unity's FindGameObjectWithTag throws
            // a UnityException for a tag that is not defined.
            return EngineHost.s_objects.Find(go => go.activeInHierarchy && go.tag == tag);
        }
    }
}
