// Stand-in for the Unity engine's Component, Behaviour and MonoBehaviour: the object a component sits on, lookups, Invoke.
using System;

namespace UnityEngine
{
    public class Component : Object
    {
        internal GameObject m_gameObject;

        internal static Component Create(Type type)
        {
            return (Component)Activator.CreateInstance(type, true);
        }

        public GameObject gameObject { get { return m_gameObject; } }
        public Transform transform { get { return m_gameObject.m_transform; } }
        public override string name { get { return m_gameObject.name; } set { m_gameObject.name = value; } }
        public string tag { get { return m_gameObject.tag; } set { m_gameObject.tag = value; } }

        // Unity 4 shortcuts.
        public Camera camera { get { return GetComponent<Camera>(); } }
        public Collider collider { get { return GetComponent<Collider>(); } }
        public Rigidbody rigidbody { get { return GetComponent<Rigidbody>(); } }
        public Renderer renderer { get { return GetComponent<Renderer>(); } }

        public T GetComponent<T>() where T : Component { return m_gameObject.GetComponent<T>(); }
        public T GetComponentInChildren<T>() where T : Component { return m_gameObject.GetComponentInChildren<T>(); }
        public T[] GetComponentsInChildren<T>() where T : Component { return m_gameObject.GetComponentsInChildren<T>(false); }
        public T[] GetComponentsInChildren<T>(bool includeInactive) where T : Component { return m_gameObject.GetComponentsInChildren<T>(includeInactive); }
    }

    public class Behaviour : Component
    {
        private bool m_enabled = true;

        /// <summary>
        /// Setting enabled only changes the flag here; Unity also calls OnEnable or OnDisable on a
        /// behaviour of an active object when the flag changes.
        /// </summary>
        public bool enabled { get { return m_enabled; } set { m_enabled = value; } }
        public bool isActiveAndEnabled { get { return m_enabled && m_gameObject.activeInHierarchy; } }
    }

    public class MonoBehaviour : Behaviour
    {
        internal bool m_awoken, m_started;

        // Calls the named method (private too) after time seconds of game time.
        public void Invoke(string methodName, float time) { Host.AddInvoke(this, methodName, time); }
    }
}
