// Stand-in for the Unity engine's scene files: there are no scene files, so the host registers each scene by name with
// a function that builds its root objects. Loading a scene destroys the root objects not kept by DontDestroyOnLoad,
// then builds the new ones (their Awake/OnEnable run; Start on the next frame).
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public static class SceneRegistry
    {
        static readonly List<KeyValuePair<string, Action>> s_Scenes = new List<KeyValuePair<string, Action>>();
        static string s_Pending;
        static AsyncOperation s_PendingOp;
        static string s_Loaded = "";
        static int s_LoadedIndex = -1;

        /// <summary>Registers (or replaces) a scene: build creates its root GameObjects.</summary>
        public static void Register(string sceneName, Action build)
        {
            s_Scenes.RemoveAll(p => p.Key == sceneName);
            s_Scenes.Add(new KeyValuePair<string, Action>(sceneName, build));
        }

        public static bool IsRegistered(string sceneName) { return s_Scenes.Any(p => p.Key == sceneName); }
        public static IEnumerable<string> Names { get { return s_Scenes.Select(p => p.Key).ToArray(); } }
        public static int Count { get { return s_Scenes.Count; } }
        public static string LoadedSceneName { get { return s_Loaded; } }
        public static int LoadedSceneIndex { get { return s_LoadedIndex; } }
        public static bool IsLoading { get { return s_Pending != null; } }
        internal static string NameAt(int index) { return index >= 0 && index < s_Scenes.Count ? s_Scenes[index].Key : null; }

        /// <summary>Asks for a scene load at the end of the current (or next) frame, as Application.LoadLevel does.</summary>
        internal static void Request(string name, AsyncOperation op)
        {
            if (name == null || !IsRegistered(name))
            {
                Debug.LogError("Scene '" + name + "' couldn't be loaded because it has not been added to the build settings (SceneRegistry.Register).");
                if (op != null) op.Complete();
                return;
            }
            if (s_PendingOp != null && s_PendingOp != op) s_PendingOp.Complete();
            s_Pending = name;
            s_PendingOp = op;
        }

        internal static void ProcessPending()
        {
            if (s_Pending == null) return;
            if (s_PendingOp != null && !s_PendingOp.allowSceneActivation)
            {
                s_PendingOp.m_Progress = 0.9f;
                return;
            }
            string name = s_Pending;
            AsyncOperation op = s_PendingOp;
            s_Pending = null;
            s_PendingOp = null;
            LoadNow(name);
            if (op != null) op.Complete();
        }

        /// <summary>Loads a scene at once (for the host and tests).</summary>
        public static void LoadNow(string sceneName)
        {
            int index = s_Scenes.FindIndex(p => p.Key == sceneName);
            if (index < 0) { Debug.LogError("Scene '" + sceneName + "' is not registered."); return; }
            foreach (GameObject root in EngineLoop.SceneRoots())
                if (!root.m_DontDestroyOnLoad) EngineLoop.DestroyNow(root);
            s_Loaded = sceneName;
            s_LoadedIndex = index;
            Time.s_LevelLoadTime = Time.time;
            try { s_Scenes[index].Value?.Invoke(); }
            catch (Exception e) { EngineLoop.Report(e); }
        }

        internal static void ResetState()
        {
            s_Pending = null;
            s_PendingOp = null;
            s_Loaded = "";
            s_LoadedIndex = -1;
        }
    }
}
