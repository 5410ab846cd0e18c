// Stand-in for the Unity engine's Object: names, Unity's destroyed-object null semantics, Destroy, DontDestroyOnLoad and Instantiate.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    public class Object
    {
        private string m_name = "";
        internal bool m_destroyed;

        public virtual string name { get { return m_name; } set { m_name = value ?? ""; } }

        public override bool Equals(object o) { return o is Object ? this == (Object)o : (o == null && IsNull(this)); }
        public override int GetHashCode() { return base.GetHashCode(); }

        private static bool IsNull(Object o) { return ReferenceEquals(o, null) || o.m_destroyed; }

        public static bool operator ==(Object a, Object b)
        {
            bool an = IsNull(a), bn = IsNull(b);
            return an || bn ? an && bn : ReferenceEquals(a, b);
        }
        public static bool operator !=(Object a, Object b) { return !(a == b); }
        public static implicit operator bool(Object exists) { return !IsNull(exists); }

        // Destroyed at the end of the frame (at once outside a frame); a GameObject takes its children along.
        public static void Destroy(Object obj)
        {
            if (!IsNull(obj))
                Host.QueueDestroy(obj);
        }

        public static void DontDestroyOnLoad(Object target)
        {
            GameObject go = target as GameObject ?? ((Component)target).gameObject;
            Transform t = go.transform;
            while (t.m_parent != null)
                t = t.m_parent;
            t.m_gameObject.m_keepOnLoad = true;
        }

        public static Object Instantiate(Object original) { return Clone(original, false, Vector3.zero, Quaternion.identity); }

        public static Object Instantiate(Object original, Vector3 position, Quaternion rotation)
        {
            return Clone(original, true, position, rotation);
        }

        // A GameObject or component: the whole object with its children and components, awoken when active;
        // for a component the copy's matching component is returned.
        private static Object Clone(Object original, bool place, Vector3 position, Quaternion rotation)
        {
            if (IsNull(original))
                throw new ArgumentException("The Object you want to instantiate is null.");
            Component comp = original as Component;
            GameObject src = comp != null ? comp.gameObject : (GameObject)original;
            Dictionary<Object, Object> map = new Dictionary<Object, Object>(ReferenceEqualityComparer.Instance);
            GameObject copy = CloneTree(src, map);
            copy.name = src.name + "(Clone)";
            if (place)
            {
                copy.transform.position = position;
                copy.transform.rotation = rotation;
            }
            Host.AwakeTree(copy);
            return comp != null ? map[comp] : copy;
        }

        // Builds the copy's objects and components (not awoken yet), then copies and remaps the fields.
        private static GameObject CloneTree(GameObject src, Dictionary<Object, Object> map)
        {
            List<KeyValuePair<Component, Component>> made = new List<KeyValuePair<Component, Component>>();
            GameObject root = CopyObjects(src, null, map, made);
            foreach (KeyValuePair<Component, Component> p in made)
                CopyFields(p.Key, p.Value, map);
            return root;
        }

        private static GameObject CopyObjects(GameObject src, Transform parent, Dictionary<Object, Object> map, List<KeyValuePair<Component, Component>> made)
        {
            GameObject go = new GameObject(src.name);
            go.m_activeSelf = src.m_activeSelf;
            go.layer = src.layer;
            go.tag = src.tag;
            map[src] = go;
            Transform t = go.transform, st = src.transform;
            map[st] = t;
            t.SetParentRaw(parent);
            t.m_localPosition = st.m_localPosition;
            t.m_localRotation = st.m_localRotation;
            t.m_localScale = st.m_localScale;
            foreach (Component c in src.m_components)
            {
                if (c is Transform)
                    continue;
                Component n = Component.Create(c.GetType());
                n.m_gameObject = go;
                go.m_components.Add(n);
                map[c] = n;
                made.Add(new KeyValuePair<Component, Component>(c, n));
            }
            foreach (Transform child in st.m_children)
                CopyObjects(child.gameObject, t, map, made);
            return go;
        }

        // Field copy through the base classes (engine bookkeeping excluded). Engine objects inside the copied
        // tree are remapped; arrays and lists get their own copy; delegates are not copied; other reference
        // fields keep what the new component's initializer made, else share the original's.
        private static void CopyFields(Component from, Component to, Dictionary<Object, Object> map)
        {
            for (Type type = from.GetType(); type != typeof(Component) && type != null; type = type.BaseType)
            {
                // Private fields without a serialization attribute are copied here as well, unlike
                // Unity, whose Instantiate copies only serialized fields and leaves the others at
                // the new component's initial values. A field holding a serializable class
                // instance that the new component's initializer left null ends up sharing the
                // original's instance here, while Unity's copy gets an instance of its own.
                foreach (FieldInfo f in type.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    object v = f.GetValue(from);
                    Type ft = f.FieldType;
                    if (typeof(Delegate).IsAssignableFrom(ft) || ft == typeof(Guid))    // a Guid is not serialized: the copy keeps its own
                        continue;
                    if (v is Object)
                        v = Remap((Object)v, map);
                    else if (v is Array)
                    {
                        Array a = (Array)((Array)v).Clone();
                        for (int i = 0; i < a.Length; i++)
                            if (a.GetValue(i) is Object)
                                a.SetValue(Remap((Object)a.GetValue(i), map), i);
                        v = a;
                    }
                    else if (v != null && ft.IsGenericType && ft.GetGenericTypeDefinition() == typeof(List<>))
                    {
                        IList l = (IList)Activator.CreateInstance(ft);
                        foreach (object e in (IList)v)
                            l.Add(e is Object ? Remap((Object)e, map) : e);
                        v = l;
                    }
                    else if (v != null && !ft.IsValueType && !(v is string) && f.GetValue(to) != null)
                        continue;
                    f.SetValue(to, v);
                }
            }
        }

        private static Object Remap(Object o, Dictionary<Object, Object> map)
        {
            Object n;
            return !ReferenceEquals(o, null) && map.TryGetValue(o, out n) ? n : o;
        }
    }
}
