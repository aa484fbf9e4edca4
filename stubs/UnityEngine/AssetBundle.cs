// Stand-in for the Unity engine (UnityEngine.AssetBundle, Caching, Hash128): asset bundles are not rebuilt, so every
// load gives null and logs so, but for a blank placeholder of missing art in the prefab format (its template is the
// main asset); the download cache keeps nothing.
using System;
using System.Linq;

namespace UnityEngine
{
    public class AssetBundle : Object
    {
        AssetBundle() { }

        GameObject m_MainAsset;

        /// <summary>A bundle whose main asset is the prefab these bytes hold; null when they hold none.</summary>
        internal static AssetBundle FromPrefabFile(byte[] bytes, string name)
        {
            if (bytes == null || bytes.Length == 0) return null;
            try { return new AssetBundle { m_Name = name, m_MainAsset = PrefabLoader.FromJsonText(System.Text.Encoding.UTF8.GetString(bytes), name) }; }
            catch (Exception) { return null; }
        }

        static AssetBundle Fail(string what)
        {
            Debug.LogWarning("AssetBundle." + what + ": asset bundles are not available in this engine stand-in");
            return null;
        }

        public static AssetBundle LoadFromFile(string path) { return Fail("LoadFromFile(" + path + ")"); }
        public static AssetBundle LoadFromFile(string path, uint crc) { return Fail("LoadFromFile(" + path + ")"); }
        public static AssetBundle LoadFromFile(string path, uint crc, ulong offset) { return Fail("LoadFromFile(" + path + ")"); }
        public static AssetBundle LoadFromMemory(byte[] binary) { return Fail("LoadFromMemory"); }
        public static AssetBundle LoadFromMemory(byte[] binary, uint crc) { return Fail("LoadFromMemory"); }
        public static AssetBundle CreateFromMemoryImmediate(byte[] binary) { return Fail("CreateFromMemoryImmediate"); }
        public static AssetBundle CreateFromFile(string path) { return Fail("CreateFromFile(" + path + ")"); }
        public static AssetBundleCreateRequest LoadFromFileAsync(string path) { Fail("LoadFromFileAsync(" + path + ")"); return AssetBundleCreateRequest.Empty(); }
        public static AssetBundleCreateRequest LoadFromMemoryAsync(byte[] binary) { Fail("LoadFromMemoryAsync"); return AssetBundleCreateRequest.Empty(); }
        public static AssetBundleCreateRequest CreateFromMemory(byte[] binary) { Fail("CreateFromMemory"); return AssetBundleCreateRequest.Empty(); }
        /// <summary>
        /// Empty body, so nothing is unloaded. Unity unloads every loaded bundle and, when given
        /// true, also the objects loaded from them.
        /// </summary>
        public static void UnloadAllAssetBundles(bool unloadAllObjects) { }

        public Object mainAsset { get { return m_MainAsset; } }
        public bool isStreamedSceneAssetBundle { get { return false; } }
        /// <summary>
        /// Always false here, even for the main asset's name. Unity reports whether the bundle
        /// holds an asset of that name.
        /// </summary>
        public bool Contains(string name) { return false; }
        /// <summary>
        /// Always empty, even when the bundle has a main asset. Unity lists every asset the bundle
        /// holds.
        /// </summary>
        public string[] GetAllAssetNames() { return new string[0]; }
        public string[] GetAllScenePaths() { return new string[0]; }
        /// <summary>
        /// Every LoadAsset and Load overload gives null here, the main asset included. Unity
        /// returns the named asset from the bundle.
        /// </summary>
        public Object LoadAsset(string name) { return null; }
        public Object LoadAsset(string name, Type type) { return null; }
        public T LoadAsset<T>(string name) where T : Object { return null; }
        public Object[] LoadAllAssets() { return new Object[0]; }
        public Object[] LoadAllAssets(Type type) { return new Object[0]; }
        public T[] LoadAllAssets<T>() where T : Object { return new T[0]; }
        public AssetBundleRequest LoadAssetAsync(string name) { return AssetBundleRequest.Empty(); }
        public AssetBundleRequest LoadAssetAsync(string name, Type type) { return AssetBundleRequest.Empty(); }
        public AssetBundleRequest LoadAssetAsync<T>(string name) { return AssetBundleRequest.Empty(); }
        public Object Load(string name) { return null; }
        public Object Load(string name, Type type) { return null; }
        /// <summary>
        /// The argument is ignored, and only this bundle is marked destroyed. In Unity, true also
        /// destroys every object loaded from the bundle.
        /// </summary>
        public void Unload(bool unloadAllLoadedObjects) { m_Destroyed = true; }
    }

    public class AssetBundleCreateRequest : AsyncOperation
    {
        public AssetBundle assetBundle { get { return null; } }
        internal static AssetBundleCreateRequest Empty() { AssetBundleCreateRequest r = new AssetBundleCreateRequest(); r.Complete(); return r; }
    }

    public class AssetBundleRequest : AsyncOperation
    {
        public Object asset { get { return null; } }
        public Object[] allAssets { get { return new Object[0]; } }
        internal static AssetBundleRequest Empty() { AssetBundleRequest r = new AssetBundleRequest(); r.Complete(); return r; }
    }

    public static class Caching
    {
        public static bool ClearCache() { return true; }
        public static bool CleanCache() { return true; }
        public static bool IsVersionCached(string url, int version) { return false; }
        public static bool IsVersionCached(string url, Hash128 hash) { return false; }
        public static bool MarkAsUsed(string url, int version) { return false; }
        public static bool enabled { get; set; } = true;
        public static bool ready { get { return true; } }
        public static int expirationDelay { get; set; } = 12960000;
        public static long maximumAvailableDiskSpace { get; set; } = long.MaxValue;
        public static long spaceFree { get { return maximumAvailableDiskSpace; } }
        public static long spaceOccupied { get { return 0; } }
    }

    [Serializable]
    public struct Hash128 : IEquatable<Hash128>
    {
        public uint u0, u1, u2, u3;
        public Hash128(uint u32_0, uint u32_1, uint u32_2, uint u32_3) { u0 = u32_0; u1 = u32_1; u2 = u32_2; u3 = u32_3; }
        public bool isValid { get { return u0 != 0 || u1 != 0 || u2 != 0 || u3 != 0; } }
        public static Hash128 Parse(string hashString)
        {
            string h = (hashString ?? "").PadRight(32, '0');
            uint P(int i) { return Convert.ToUInt32(h.Substring(i * 8, 8), 16); }
            try { return new Hash128(P(0), P(1), P(2), P(3)); } catch (FormatException) { return new Hash128(); }
        }
        public override string ToString() { return u0.ToString("x8") + u1.ToString("x8") + u2.ToString("x8") + u3.ToString("x8"); }
        public bool Equals(Hash128 o) { return u0 == o.u0 && u1 == o.u1 && u2 == o.u2 && u3 == o.u3; }
        public override bool Equals(object obj) { return obj is Hash128 h && Equals(h); }
        public override int GetHashCode() { return (int)(u0 ^ u1 ^ u2 ^ u3); }
        public static bool operator ==(Hash128 a, Hash128 b) { return a.Equals(b); }
        public static bool operator !=(Hash128 a, Hash128 b) { return !a.Equals(b); }
    }
}
