// Stand-in for the Unity player loop: the host API the Player and tests drive (frames, input, roots), plus message dispatch.
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;

namespace UnityEngine
{
    public static class Host
    {
        public const float FrameDelta = 1f / 30f;

        internal static List<GameObject> s_roots = new List<GameObject>();
        private static bool s_inFrame;
        private static List<Object> s_destroyQueue = new List<Object>();
        private static string s_pendingLevel;
        private static string s_assetsPath;

        private class Timer
        {
            public float due;
            public MonoBehaviour owner;
            public string method;
        }
        private static List<Timer> s_timers = new List<Timer>();

        public static RuntimePlatform Platform { get; set; } = RuntimePlatform.WindowsPlayer;
        public static bool QuitRequested { get; set; }
        public static Vector3 PointerPosition { get; set; }

        // Layer names by index, read from Assets/Layers.txt (`index name` a line).
        internal static string[] LayerNames { get { if (s_layers == null) s_layers = LoadLayers(); return s_layers; } }
        private static string[] s_layers;

        // Folder holding Resources/ and Scenes/: from the current directory, then the program's folder, upwards.
        public static string AssetsPath
        {
            get
            {
                if (s_assetsPath == null)
                    s_assetsPath = FindAssets(Directory.GetCurrentDirectory()) ?? FindAssets(AppContext.BaseDirectory);
                return s_assetsPath;
            }
        }

        private static string FindAssets(string dir)
        {
            for (; dir != null; dir = Path.GetDirectoryName(dir))
                if (Directory.Exists(Path.Combine(dir, "Assets")))
                    return Path.Combine(dir, "Assets");
            return null;
        }

        private static string[] LoadLayers()
        {
            string[] names = new string[32];
            foreach (string line in File.ReadAllLines(Path.Combine(AssetsPath, "Layers.txt")))
            {
                string[] p = line.Split(' ');
                names[int.Parse(p[0])] = p[1];
            }
            return names;
        }

        // Live roots (scene and DontDestroyOnLoad), in creation order.
        public static List<GameObject> Roots { get { return s_roots.FindAll(g => !g.m_isAsset && !g.m_destroyed); } }

        public static void SetKey(KeyCode k, bool down) { Input.SetKey(k, down); }
        public static void SetAxis(string name, float v) { Input.SetAxis(name, v); }

        // Server requests (WWW) not yet seen done by the game.
        public static int PendingRequests { get { return WWW.Pending; } }
        public static void WaitForRequests() { WWW.WaitAll(); }

        // The active objects, in tree order, named like the path, or whose own and parents' names match its slash parts (NAME[N] too).
        public static List<GameObject> FindAll(string path)
        {
            string[] parts = path.Trim('/').Split('/');
            List<GameObject> found = new List<GameObject>();
            foreach (GameObject root in Roots)
                Collect(root, parts, found);
            return found;
        }

        private static void Collect(GameObject go, string[] parts, List<GameObject> found)
        {
            if (!go.activeSelf)
                return;
            Transform t = go.transform;
            int i = parts.Length - 1;
            for (; i >= 0 && t != null && Matches(t, parts[i]); i--)
                t = t.parent;
            if (i < 0)
                found.Add(go);
            foreach (Transform c in go.transform.m_children)
                Collect(c.gameObject, parts, found);
        }

        // A path part is the name, or NAME[N] for the N-th active object of that name among its siblings.
        private static bool Matches(Transform t, string part)
        {
            return t.name == part || (part.EndsWith("]", StringComparison.Ordinal)
                && part == t.name + "[" + (SameNamed(t.gameObject).IndexOf(t.gameObject) + 1) + "]");
        }

        // The active siblings (the roots, for a root) named like the object, itself too, in child order.
        public static List<GameObject> SameNamed(GameObject go)
        {
            Transform p = go.transform.parent;
            List<GameObject> all = p == null ? Roots : p.m_children.ConvertAll(c => c.gameObject);
            return all.FindAll(g => g.activeSelf && g.name == go.name);
        }

        // One frame: Start for new behaviours, Update, Invoke timers, physics, LateUpdate, then destroys and a level load.
        public static void Frame()
        {
            s_inFrame = true;
            try
            {
                Time.Advance(FrameDelta);
                Input.NextFrame();
                foreach (MonoBehaviour b in LiveBehaviours())
                {
                    if (!b.m_started && b.m_awoken && b.isActiveAndEnabled)
                    {
                        b.m_started = true;
                        Call(b, "Start", null);
                    }
                }
                RunPhase("Update");
                RunTimers();
                Physics.Simulate(Time.deltaTime);
                RunPhase("LateUpdate");
                while (s_destroyQueue.Count > 0)
                {
                    Object o = s_destroyQueue[0];
                    s_destroyQueue.RemoveAt(0);
                    DestroyNow(o);
                }
            }
            finally
            {
                s_inFrame = false;
            }
            if (s_pendingLevel != null)
            {
                string level = s_pendingLevel;
                s_pendingLevel = null;
                LoadLevelNow(level);
            }
        }

        private static void RunPhase(string message)
        {
            foreach (MonoBehaviour b in LiveBehaviours())
                if (b.m_started && b.isActiveAndEnabled)
                    Call(b, message, null);
        }

        // Behaviours on active objects, depth first from the roots.
        private static List<MonoBehaviour> LiveBehaviours()
        {
            List<MonoBehaviour> list = new List<MonoBehaviour>();
            foreach (GameObject root in Roots)
                list.AddRange(root.GetComponentsInChildren<MonoBehaviour>());
            return list;
        }

        // Awake for behaviours of an object that is (now) active, and of its active children.
        internal static void AwakeTree(GameObject go)
        {
            foreach (MonoBehaviour b in go.GetComponentsInChildren<MonoBehaviour>())
                if (b.gameObject.activeInHierarchy)
                    AwakeOne(b);
        }

        internal static void AwakeOne(MonoBehaviour b)
        {
            if (b.m_awoken)
                return;
            b.m_awoken = true;
            Call(b, "Awake", null);
        }

        internal static void LoadLevel(string name)
        {
            if (s_inFrame)
                s_pendingLevel = name;
            else
                LoadLevelNow(name);
        }

        private static void LoadLevelNow(string name)
        {
            foreach (GameObject root in Roots)
                if (!root.m_keepOnLoad)
                    DestroyNow(root);
            Application.s_loadedLevelName = name;
            ViewLoader.LoadScene(name);
        }

        internal static void QueueDestroy(Object o)
        {
            if (!s_inFrame)
                DestroyNow(o);
            else if (!s_destroyQueue.Contains(o))
                s_destroyQueue.Add(o);
        }

        // OnDestroy for behaviours that had their Awake, then the object is gone (a GameObject with its children).
        internal static void DestroyNow(Object o)
        {
            if (o.m_destroyed)
                return;
            GameObject go = o as GameObject;
            if (go != null)
            {
                Transform[] all = go.GetComponentsInChildren<Transform>(true);
                foreach (Transform t in all)
                    foreach (Component c in t.m_gameObject.m_components.ToArray())
                        if (c is MonoBehaviour && ((MonoBehaviour)c).m_awoken && !c.m_destroyed)
                            Call(c, "OnDestroy", null);
                go.transform.SetParentRaw(null);
                s_roots.Remove(go);
                foreach (Transform t in all)
                {
                    foreach (Component c in t.m_gameObject.m_components)
                        c.m_destroyed = true;
                    t.m_gameObject.m_destroyed = true;
                }
                return;
            }
            Component comp = o as Component;
            if (comp is Transform)
                return;
            if (comp != null)
            {
                if (comp is MonoBehaviour && ((MonoBehaviour)comp).m_awoken)
                    Call(comp, "OnDestroy", null);
                comp.m_gameObject.m_components.Remove(comp);
            }
            o.m_destroyed = true;
        }

        internal static void AddInvoke(MonoBehaviour b, string method, float t)
        {
            s_timers.Add(new Timer { due = Time.time + t, owner = b, method = method });
        }

        private static void RunTimers()
        {
            List<Timer> due = s_timers.FindAll(x => x.due <= Time.time);
            s_timers.RemoveAll(due.Contains);
            due.Sort((a, b) => a.due.CompareTo(b.due));
            foreach (Timer t in due)
            {
                if (!t.owner.m_destroyed)
                    Call(t.owner, t.method, null);
            }
        }

        private static Dictionary<(Type, string), MethodInfo> s_methods = new Dictionary<(Type, string), MethodInfo>();

        // The most-derived declaration of a method by name (private too) with at most one parameter.
        private static MethodInfo FindMethod(Type type, string name)
        {
            MethodInfo m;
            if (s_methods.TryGetValue((type, name), out m))
                return m;
            for (Type t = type; t != null && m == null; t = t.BaseType)
                foreach (MethodInfo mi in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    if (mi.Name == name && mi.GetParameters().Length <= 1 && !mi.IsGenericMethodDefinition)
                    {
                        m = mi;
                        break;
                    }
            s_methods[(type, name)] = m;
            return m;
        }

        // Calls a message on a component if it has one; an exception is logged and the frame goes on.
        internal static void Call(Component c, string name, object arg)
        {
            MethodInfo m = FindMethod(c.GetType(), name);
            if (m == null)
                return;
            try
            {
                m.Invoke(c, m.GetParameters().Length == 1 ? new[] { arg } : null);
            }
            catch (TargetInvocationException e)
            {
                Debug.LogException(e.InnerException ?? e);
            }
            catch (ArgumentException e)
            {
                Debug.LogError(c.GetType().Name + "." + name + ": " + e.Message);
            }
        }
    }
}
