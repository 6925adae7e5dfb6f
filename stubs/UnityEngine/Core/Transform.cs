// Stand-in for the Unity engine: Transform with real parent/child maths (local and world position, rotation and scale).
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public partial class Transform : Component, IEnumerable
    {
        internal Transform m_parent;
        internal List<Transform> m_children = new List<Transform>();
        internal Vector3 m_localPosition;
        internal Quaternion m_localRotation = Quaternion.identity;
        internal Vector3 m_localScale = Vector3.one;

        public Vector3 localPosition { get { return m_localPosition; } set { m_localPosition = value; } }
        public Quaternion localRotation { get { return m_localRotation; } set { m_localRotation = value; } }
        public Vector3 localScale { get { return m_localScale; } set { m_localScale = value; } }
        public Vector3 localEulerAngles { get { return m_localRotation.eulerAngles; } set { m_localRotation = Quaternion.Euler(value); } }
        public Transform parent { get { return m_parent; } set { SetParent(value, true); } }
        public Transform root { get { return m_parent == null ? this : m_parent.root; } }
        public int childCount { get { return m_children.Count; } }

        public Vector3 position
        {
            get { return m_parent == null ? m_localPosition : m_parent.TransformPoint(m_localPosition); }
            set { m_localPosition = m_parent == null ? value : m_parent.InverseTransformPoint(value); }
        }

        public Quaternion rotation
        {
            get { return m_parent == null ? m_localRotation : m_parent.rotation * m_localRotation; }
            set { m_localRotation = m_parent == null ? value : Quaternion.Inverse(m_parent.rotation) * value; }
        }

        /// <summary>
        /// eulerAngles is read-only in this stub, while Unity's Transform.eulerAngles can also be
        /// set.
        /// </summary>
        public Vector3 eulerAngles { get { return rotation.eulerAngles; } }
        public Vector3 lossyScale { get { return m_parent == null ? m_localScale : Mul(m_parent.lossyScale, m_localScale); } }
        public Vector3 forward { get { return rotation * Vector3.forward; } set { rotation = Quaternion.LookRotation(value); } }
        /// <summary>
        /// Unlike Unity, right and up have no setters here; only forward can be assigned.
        /// </summary>
        public Vector3 right { get { return rotation * Vector3.right; } }
        public Vector3 up { get { return rotation * Vector3.up; } }

        public Matrix4x4 localToWorldMatrix
        {
            get
            {
                Matrix4x4 local = Matrix4x4.TRS(m_localPosition, m_localRotation, m_localScale);
                return m_parent == null ? local : m_parent.localToWorldMatrix * local;
            }
        }

        public Matrix4x4 worldToLocalMatrix { get { return localToWorldMatrix.inverse; } }

        static Vector3 Mul(Vector3 a, Vector3 b) { return new Vector3(a.x * b.x, a.y * b.y, a.z * b.z); }
        static float Div(float a, float b) { return b == 0f ? 0f : a / b; }

        public Vector3 TransformPoint(Vector3 p)
        {
            Vector3 v = m_localPosition + m_localRotation * Mul(m_localScale, p);
            return m_parent == null ? v : m_parent.TransformPoint(v);
        }

        public Vector3 InverseTransformPoint(Vector3 p)
        {
            Vector3 v = Quaternion.Inverse(m_localRotation) * ((m_parent == null ? p : m_parent.InverseTransformPoint(p)) - m_localPosition);
            return new Vector3(Div(v.x, m_localScale.x), Div(v.y, m_localScale.y), Div(v.z, m_localScale.z));
        }

        public Vector3 TransformDirection(Vector3 d) { return rotation * d; }
        public Vector3 TransformDirection(float x, float y, float z) { return rotation * new Vector3(x, y, z); }
        public Vector3 InverseTransformDirection(Vector3 d) { return Quaternion.Inverse(rotation) * d; }

        public void Rotate(float xAngle, float yAngle, float zAngle, Space relativeTo = Space.Self)
        {
            Quaternion q = Quaternion.Euler(xAngle, yAngle, zAngle);
            if (relativeTo == Space.Self)
            {
                m_localRotation = m_localRotation * q;
            }
            else
            {
                rotation = q * rotation;
            }
        }

        public void RotateAround(Vector3 point, Vector3 axis, float angle)
        {
            Quaternion q = Quaternion.AngleAxis(angle, axis);
            position = point + q * (position - point);
            rotation = q * rotation;
        }

        public void Translate(Vector3 translation, Space relativeTo = Space.Self)
        {
            position += relativeTo == Space.Self ? TransformDirection(translation) : translation;
        }

        public void SetParent(Transform parent)
        {
            SetParent(parent, true);
        }

        public void SetParent(Transform parent, bool worldPositionStays)
        {
            if (ReferenceEquals(parent, m_parent))
            {
                return;
            }
            if (parent != null && parent.IsChildOf(this))
            {
                Debug.LogError("SetParent would make " + name + " a child of itself.");
                return;
            }
            Vector3 pos = position, scale = lossyScale;
            Quaternion rot = rotation;
            m_parent?.m_children.Remove(this);
            m_parent = parent;
            parent?.m_children.Add(this);
            if (worldPositionStays)
            {
                position = pos;
                rotation = rot;
                m_localScale = parent == null ? scale : new Vector3(Div(scale.x, parent.lossyScale.x), Div(scale.y, parent.lossyScale.y), Div(scale.z, parent.lossyScale.z));
            }
            EngineHost.Changed(m_gameObject, true);
        }

        public Transform Find(string name)
        {
            Transform t = this;
            foreach (string part in name.Split('/'))
            {
                t = t.m_children.Find(c => c.name == part);
                if (t == null)
                {
                    return null;
                }
            }
            return t;
        }

        public Transform FindChild(string name) { return Find(name); }
        /// <summary>
        /// An index out of range throws the List's ArgumentOutOfRangeException here. Unity throws a
        /// UnityException ("Transform child out of bounds") instead.
        /// </summary>
        public Transform GetChild(int index) { return m_children[index]; }

        public bool IsChildOf(Transform parent)
        {
            for (Transform t = this; t != null; t = t.m_parent)
            {
                if (ReferenceEquals(t, parent))
                {
                    return true;
                }
            }
            return false;
        }

        public IEnumerator GetEnumerator() { return m_children.ToArray().GetEnumerator(); }
    }
}
