// Stand-in for the Unity engine's Transform: parent/children, local and world position, rotation and scale.
using System.Collections.Generic;

namespace UnityEngine
{
    public enum Space { World, Self }

    public class Transform : Component
    {
        internal Vector3 m_localPosition;
        internal Quaternion m_localRotation = Quaternion.identity;
        internal Vector3 m_localScale = Vector3.one;
        internal Transform m_parent;
        internal List<Transform> m_children = new List<Transform>();

        // Links into the hierarchy without touching local values; a parentless object is a root.
        internal void SetParentRaw(Transform p)
        {
            if (m_parent != null)
                m_parent.m_children.Remove(this);
            else
                Host.s_roots.Remove(m_gameObject);
            m_parent = p;
            if (p != null)
                p.m_children.Add(this);
            else
                Host.s_roots.Add(m_gameObject);
        }

        // Setting the parent keeps the world position, rotation and (as far as axis scales allow) scale.
        public Transform parent
        {
            get { return m_parent; }
            set
            {
                if (value == m_parent)
                    return;
                Vector3 pos = position, scale = lossyScale;
                Quaternion rot = rotation;
                bool wasActive = m_gameObject.activeInHierarchy;
                SetParentRaw(value);
                position = pos;
                rotation = rot;
                Vector3 ps = value != null ? value.lossyScale : Vector3.one;
                m_localScale = new Vector3(Div(scale.x, ps.x), Div(scale.y, ps.y), Div(scale.z, ps.z));
                if (!wasActive && m_gameObject.activeInHierarchy)
                    Host.AwakeTree(m_gameObject);
            }
        }

        private static float Div(float a, float b) { return b == 0f ? 0f : a / b; }

        public int childCount { get { return m_children.Count; } }
        public Transform GetChild(int index) { return m_children[index]; }

        // A direct child by name.
        public Transform FindChild(string name)
        {
            foreach (Transform c in m_children)
                if (c.name == name)
                    return c;
            return null;
        }

        public Vector3 localPosition { get { return m_localPosition; } set { m_localPosition = value; } }
        public Quaternion localRotation { get { return m_localRotation; } set { m_localRotation = value; } }
        public Vector3 localScale { get { return m_localScale; } set { m_localScale = value; } }
        /// <summary>
        /// Unlike Unity's Transform, this stub has no getter for localEulerAngles, so reading it
        /// does not compile here.
        /// </summary>
        public Vector3 localEulerAngles { set { m_localRotation = Quaternion.Euler(value); } }

        public Vector3 lossyScale
        {
            get { return m_parent == null ? m_localScale : Vector3.Scale(m_parent.lossyScale, m_localScale); }
        }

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

        public Vector3 forward { get { return rotation * Vector3.forward; } set { rotation = Quaternion.LookRotation(value); } }
        public Vector3 right { get { return rotation * Vector3.right; } set { rotation = Quaternion.FromToRotation(Vector3.right, value); } }
        public Vector3 up { get { return rotation * Vector3.up; } set { rotation = Quaternion.FromToRotation(Vector3.up, value); } }

        // world = parent world * (position + rotation * (scale * p))
        public Vector3 TransformPoint(Vector3 p)
        {
            Vector3 q = m_localPosition + m_localRotation * Vector3.Scale(m_localScale, p);
            return m_parent == null ? q : m_parent.TransformPoint(q);
        }

        public Vector3 InverseTransformPoint(Vector3 p)
        {
            Vector3 q = (m_parent == null ? p : m_parent.InverseTransformPoint(p)) - m_localPosition;
            q = Quaternion.Inverse(m_localRotation) * q;
            return new Vector3(Div(q.x, m_localScale.x), Div(q.y, m_localScale.y), Div(q.z, m_localScale.z));
        }

        /// <summary>
        /// Unity also offers Rotate(eulerAngles) with relativeTo defaulting to Space.Self; this
        /// stub has only the two-argument form.
        /// </summary>
        public void Rotate(Vector3 eulerAngles, Space relativeTo)
        {
            Quaternion q = Quaternion.Euler(eulerAngles);
            if (relativeTo == Space.Self)
                m_localRotation = m_localRotation * q;
            else
                rotation = q * rotation;
        }
    }
}
