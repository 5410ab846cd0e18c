// Stand-in for the Unity engine's GameObject: components, active flags, layer/tag, component lookup, SendMessage and Find.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public enum SendMessageOptions { RequireReceiver, DontRequireReceiver }

    public sealed class GameObject : Object
    {
        internal List<Component> m_components = new List<Component>();
        internal Transform m_transform;
        internal bool m_activeSelf = true;
        internal bool m_keepOnLoad;     // DontDestroyOnLoad (on roots)
        internal bool m_isAsset;        // the holder of loaded prefabs: outside the scene
        public int layer;
        public string tag = "Untagged";

        public GameObject() : this("New Game Object") { }

        public GameObject(string name)
        {
            this.name = name;
            m_transform = new Transform();
            m_transform.m_gameObject = this;
            m_components.Add(m_transform);
            m_transform.SetParentRaw(null);
        }

        public Transform transform { get { return m_transform; } }
        public GameObject gameObject { get { return this; } }
        public Renderer renderer { get { return GetComponent<Renderer>(); } }

        public bool activeSelf { get { return m_activeSelf; } }

        public bool activeInHierarchy
        {
            get
            {
                for (Transform t = m_transform; t != null; t = t.m_parent)
                    if (!t.m_gameObject.m_activeSelf || t.m_gameObject.m_isAsset)
                        return false;
                return !m_destroyed;
            }
        }

        public void SetActive(bool value)
        {
            if (m_activeSelf == value)
                return;
            // Only activation does anything here, and only Awake. Unity also calls OnEnable on
            // activation and OnDisable on deactivation, which this method does not send.
            m_activeSelf = value;
            if (value)
                Host.AwakeTree(this);
        }

        public Component GetComponent(Type type)
        {
            foreach (Component c in m_components)
                if (type.IsInstanceOfType(c))
                    return c;
            return null;
        }

        public T GetComponent<T>() where T : Component { return (T)GetComponent(typeof(T)); }

        public T GetComponentInChildren<T>() where T : Component
        {
            List<Component> list = new List<Component>();
            if (activeInHierarchy)
                Collect(typeof(T), false, list, true);
            return list.Count > 0 ? (T)list[0] : null;
        }

        public T[] GetComponentsInChildren<T>() where T : Component { return GetComponentsInChildren<T>(false); }

        // This object and its descendants, depth first; inactive ones only with includeInactive.
        public T[] GetComponentsInChildren<T>(bool includeInactive) where T : Component
        {
            List<Component> list = new List<Component>();
            if (includeInactive || activeInHierarchy)
                Collect(typeof(T), includeInactive, list, false);
            return list.ConvertAll(c => (T)c).ToArray();
        }

        // Below an object that counts: its children that are active, or all with includeInactive.
        private void Collect(Type type, bool includeInactive, List<Component> list, bool firstOnly)
        {
            foreach (Component c in m_components)
            {
                if (!type.IsInstanceOfType(c))
                    continue;
                list.Add(c);
                if (firstOnly)
                    return;
            }
            foreach (Transform child in m_transform.m_children)
            {
                if (!includeInactive && !child.m_gameObject.m_activeSelf)
                    continue;
                child.m_gameObject.Collect(type, includeInactive, list, firstOnly);
                if (firstOnly && list.Count > 0)
                    return;
            }
        }

        public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }

        public Component AddComponent(Type componentType)
        {
            Component c = Component.Create(componentType);
            c.m_gameObject = this;
            m_components.Add(c);
            if (c is MonoBehaviour && activeInHierarchy)
                Host.AwakeOne((MonoBehaviour)c);
            return c;
        }

        public void SendMessage(string methodName) { SendMessage(methodName, null, SendMessageOptions.RequireReceiver); }

        // Calls the method (0 or 1 parameter, private too) on every component of this object, disabled ones too.
        public void SendMessage(string methodName, object value, SendMessageOptions options)
        {
            if (!activeInHierarchy)
                return;
            // The options argument is ignored. With RequireReceiver, Unity logs an error when no
            // component has the method, while this stub stays silent.
            foreach (Component c in m_components.ToArray())
                Host.Call(c, methodName, value);
        }

        // An active object by name, or by a slash path ending in it.
        public static GameObject Find(string name)
        {
            // A leading slash is trimmed off, so /Name matches any active object of that name. In
            // Unity, a leading slash limits the search to objects without a parent.
            List<GameObject> found = Host.FindAll(name);
            return found.Count > 0 ? found[0] : null;
        }
    }
}
