// Stand-in for the Unity engine's Resources: prefabs from plain-text views, text assets, blank art placeholders.
using System;
using System.Collections.Generic;
using System.IO;

namespace UnityEngine
{
    public static class Resources
    {
        private static Dictionary<string, Object> s_cache = new Dictionary<string, Object>(StringComparer.OrdinalIgnoreCase);
        private static GameObject s_holder;

        // Loaded prefabs live under this inactive object outside the scene: never updated, found or awoken.
        internal static GameObject Holder
        {
            get
            {
                if (s_holder == null)
                {
                    s_holder = new GameObject("Resources");
                    s_holder.m_isAsset = true;
                    s_holder.m_activeSelf = false;
                }
                return s_holder;
            }
        }

        // Assets/Resources/<path>.prefab gives a prefab, <path>.txt a TextAsset, other files a placeholder; else null.
        public static Object Load(string path)
        {
            Object o;
            if (s_cache.TryGetValue(path, out o) && o != null)
                return o;
            string file = FindFile(Path.Combine(Host.AssetsPath, "Resources"), path.Replace('\\', '/'));
            if (file == null)
                return null;
            string name = Path.GetFileNameWithoutExtension(file);
            switch (Path.GetExtension(file).ToLowerInvariant())
            {
                case ".prefab":
                    o = ViewLoader.LoadPrefab(file);
                    break;
                case ".txt":
                    return new TextAsset { name = name, text = File.ReadAllText(file) };
                case ".png": case ".jpg": case ".jpeg": case ".tga": case ".psd":
                    o = new Texture2D();
                    break;
                case ".wav": case ".mp3": case ".ogg":
                    o = new AudioClip();
                    break;
                case ".mat":
                    o = new Material();
                    break;
                default:
                    o = new Mesh();
                    break;
            }
            o.name = name;
            s_cache[path] = o;
            return o;
        }

        public static void UnloadUnusedAssets() { }   // nothing is kept beyond the cache of loaded assets

        // The file for a path without extension; names compare case-insensitively, as in the engine. A prefab wins.
        private static string FindFile(string dir, string path)
        {
            string[] parts = path.Split(new[] { '/' }, StringSplitOptions.RemoveEmptyEntries);
            for (int i = 0; i < parts.Length - 1 && dir != null; i++)
            {
                string next = null;
                foreach (string d in Directory.GetDirectories(dir))
                    if (string.Equals(Path.GetFileName(d), parts[i], StringComparison.OrdinalIgnoreCase))
                        next = d;
                dir = next;
            }
            if (dir == null || parts.Length == 0)
                return null;
            string found = null;
            foreach (string f in Directory.GetFiles(dir))
                if (string.Equals(Path.GetFileNameWithoutExtension(f), parts[parts.Length - 1], StringComparison.OrdinalIgnoreCase)
                    && (found == null || f.EndsWith(".prefab")))
                    found = f;
            return found;
        }
    }
}
