// Stand-in for the Unity engine (UnityEngine.Resources): loads from a folder on disk (Resources.RootFolder).
// Prefabs are JSON views (<root>/<path>.json, see PrefabLoader) and load as inactive templates for Instantiate; text
// assets are <path>.txt/.bytes/.json/.sql/no extension; art types (Sprite, Texture2D, AudioClip, Material, Font...)
// load as blank placeholders of the asked type.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace UnityEngine
{
    /// <summary>
    /// Maps Resources paths to files under RootFolder and caches each result by type name and path,
    /// skipping destroyed entries on lookup. LoadUncached tries a prefab JSON file first, then text
    /// files in TextExtensions order, then a blank art placeholder. LoadAll, LoadAsync and
    /// FindObjectsOfTypeAll all go through Load or its cache.
    /// </summary>
    public static class Resources
    {
        static string s_Root;
        static readonly Dictionary<string, Object> s_Cache = new Dictionary<string, Object>();
        static readonly string[] TextExtensions = { ".txt", ".bytes", ".json", ".sql", ".xml", ".csv", ".html", ".htm", ".yaml", "" };

        /// <summary>The folder that stands for the game's Resources folders. Default: the first folder named
        /// src/Resources found upward from the current directory or from the program's base directory (or the folder
        /// GAME_RESOURCES names, for a build kept outside the source tree).</summary>
        public static string RootFolder
        {
            get { if (s_Root == null) s_Root = FindDefaultRoot(); return s_Root; }
            set { s_Root = value; ClearCache(); }
        }

        static string FindDefaultRoot()
        {
            string set = Environment.GetEnvironmentVariable("GAME_RESOURCES");
            if (!string.IsNullOrEmpty(set)) return set;
            foreach (string start in new[] { Directory.GetCurrentDirectory(), AppContext.BaseDirectory })
            {
                for (DirectoryInfo d = new DirectoryInfo(start); d != null; d = d.Parent)
                {
                    string c = Path.Combine(d.FullName, "src", "Resources");
                    if (Directory.Exists(c)) return c;
                    if (d.Name == "src" && Directory.Exists(Path.Combine(d.FullName, "Resources"))) return Path.Combine(d.FullName, "Resources");
                }
            }
            return Path.Combine(Directory.GetCurrentDirectory(), "Resources");
        }

        internal static void ClearCache() { lock (s_Cache) s_Cache.Clear(); }

        public static Object Load(string path) { return Load(path, typeof(Object)); }
        public static T Load<T>(string path) where T : Object { return Load(path, typeof(T)) as T; }

        public static Object Load(string path, Type systemTypeInstance)
        {
            if (path == null) return null;
            if (systemTypeInstance == null) systemTypeInstance = typeof(Object);
            path = path.Replace('\\', '/').Trim('/');
            string key = systemTypeInstance.FullName + "|" + path;
            lock (s_Cache)
            {
                Object cached;
                if (s_Cache.TryGetValue(key, out cached) && cached) return cached;
            }
            Object r = LoadUncached(path, systemTypeInstance);
            if (r != null) lock (s_Cache) s_Cache[key] = r;
            return r;
        }

        static Object LoadUncached(string path, Type type)
        {
            string root = RootFolder;
            string baseName = path.Split('/').Last();
            string prefabFile = Path.Combine(root, path + ".json");
            bool wantsPrefab = type == typeof(Object) || type == typeof(GameObject) || typeof(Component).IsAssignableFrom(type);
            if (wantsPrefab && File.Exists(prefabFile))
            {
                GameObject go = PrefabLoader.Load(prefabFile, baseName);
                if (go == null) return null;
                if (type == typeof(Object) || type == typeof(GameObject)) return go;
                return go.GetComponent(type);
            }
            if (type == typeof(Object) || typeof(TextAsset).IsAssignableFrom(type))
            {
                foreach (string ext in TextExtensions)
                {
                    string f = Path.Combine(root, path + ext);
                    if (File.Exists(f)) return new TextAsset(baseName, File.ReadAllBytes(f));
                }
                if (type != typeof(Object)) return null;
            }
            if (type == typeof(GameObject) || type == typeof(Object) || typeof(Component).IsAssignableFrom(type))
            {
                Debug.LogWarning("Resources.Load: no prefab file for '" + path + "' (" + prefabFile + ")");
                return null;
            }
            return ArtPlaceholder(type, baseName);
        }

        /// <summary>A blank object of an art type (Sprite, Texture2D, AudioClip, Material, Font...).</summary>
        internal static Object ArtPlaceholder(Type type, string name)
        {
            if (type == typeof(Sprite)) return Sprite.Placeholder(name);
            if (type == typeof(Texture2D) || type == typeof(Texture)) return Texture2D.Placeholder(name);
            if (type == typeof(Material)) return Material.Placeholder(name);
            if (type.IsAbstract) return null;
            try
            {
                Object o = (Object)Activator.CreateInstance(type, true);
                o.m_Name = name;
                return o;
            }
            catch (Exception)
            {
                return null;
            }
        }

        public static ResourceRequest LoadAsync(string path) { return LoadAsync(path, typeof(Object)); }
        public static ResourceRequest LoadAsync<T>(string path) where T : Object { return LoadAsync(path, typeof(T)); }
        /// <summary>
        /// Loads at once and returns a request that is already complete with progress 1, unlike
        /// Unity, which loads in the background over later frames.
        /// </summary>
        public static ResourceRequest LoadAsync(string path, Type type)
        {
            ResourceRequest r = new ResourceRequest();
            r.m_Asset = Load(path, type);
            r.m_Progress = 1f;
            r.Complete();
            return r;
        }

        public static Object[] LoadAll(string path) { return LoadAll(path, typeof(Object)); }
        public static T[] LoadAll<T>(string path) where T : Object { return LoadAll(path, typeof(T)).Cast<T>().ToArray(); }
        public static Object[] LoadAll(string path, Type systemTypeInstance)
        {
            List<Object> r = new List<Object>();
            string dir = Path.Combine(RootFolder, (path ?? "").Replace('\\', '/').Trim('/'));
            if (Directory.Exists(dir))
            {
                foreach (string f in Directory.GetFiles(dir, "*", SearchOption.AllDirectories).OrderBy(x => x, StringComparer.Ordinal))
                {
                    string rel = Path.GetRelativePath(RootFolder, f).Replace('\\', '/');
                    string ext = Path.GetExtension(rel);
                    if (ext.Length > 0) rel = rel.Substring(0, rel.Length - ext.Length);
                    Object o = Load(rel, systemTypeInstance);
                    if (o != null && systemTypeInstance.IsInstanceOfType(o)) r.Add(o);
                }
            }
            else
            {
                Object single = Load(path, systemTypeInstance);
                if (single != null && systemTypeInstance.IsInstanceOfType(single)) r.Add(single);
            }
            return r.ToArray();
        }

        public static Object[] FindObjectsOfTypeAll(Type type)
        {
            List<Object> r = new List<Object>(EngineLoop.FindLive(type, true));
            lock (s_Cache)
                foreach (Object o in s_Cache.Values)
                    if (o && type.IsInstanceOfType(o) && !r.Contains(o)) r.Add(o);
            return r.ToArray();
        }
        public static T[] FindObjectsOfTypeAll<T>() where T : Object { return FindObjectsOfTypeAll(typeof(T)).Cast<T>().ToArray(); }

        /// <summary>
        /// Completes at once and releases nothing, unlike Unity, which unloads assets that are no
        /// longer referenced.
        /// </summary>
        public static AsyncOperation UnloadUnusedAssets()
        {
            AsyncOperation op = new AsyncOperation();
            op.Complete();
            return op;
        }
        public static void UnloadAsset(Object assetToUnload)
        {
            if (assetToUnload is GameObject || assetToUnload is Component)
            {
                Debug.LogError("UnloadAsset may only be used on individual assets and can not be used on GameObject's / Components or AssetBundles");
                return;
            }
            lock (s_Cache)
                foreach (var k in s_Cache.Where(p => ReferenceEquals(p.Value, assetToUnload)).Select(p => p.Key).ToList()) s_Cache.Remove(k);
        }
        /// <summary>
        /// Returns a blank placeholder named after the path, not one of Unity's built-in assets.
        /// </summary>
        public static T GetBuiltinResource<T>(string path) where T : Object { return ArtPlaceholder(typeof(T), path) as T; }
        public static Object GetBuiltinResource(Type type, string path) { return ArtPlaceholder(type, path); }
    }
}
