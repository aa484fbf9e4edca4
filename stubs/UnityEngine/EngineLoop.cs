// Stand-in for the Unity engine's player loop: the frame loop that the host and the tests drive. One Step runs one
// frame: Start for new scripts, FixedUpdate, Update, Invoke calls, coroutines, LateUpdate, delayed Destroy, end-of-frame
// coroutines and a requested scene load. Also keeps the live objects and runs the MonoBehaviour life cycle
// (Awake/OnEnable/OnDisable/OnDestroy) when components are added, objects (de)activated or destroyed.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.ExceptionServices;
using System.Threading.Tasks;

namespace UnityEngine
{
    public static class EngineLoop
    {
        internal static bool s_CreatingTemplate;
        static readonly List<GameObject> s_GameObjects = new List<GameObject>();
        static readonly List<MonoBehaviour> s_Behaviours = new List<MonoBehaviour>();
        static readonly List<KeyValuePair<Object, float>> s_PendingDestroy = new List<KeyValuePair<Object, float>>();
        static readonly List<InvokeEntry> s_Invokes = new List<InvokeEntry>();
        static readonly List<Task> s_PendingNetwork = new List<Task>();
        static readonly List<Exception> s_Errors = new List<Exception>();
        static bool s_InStep;

        sealed class InvokeEntry
        {
            public MonoBehaviour Target;
            public string Method;
            public float Time;
            public float Rate;
        }

        /// <summary>Length of one frame in seconds (unscaled); default 1/30 s.</summary>
        public static float FrameStep { get; set; } = 1f / 30f;

        /// <summary>How long (real milliseconds) a frame waits for web requests in flight before going on; 0 = never.
        /// With a wait, a request normally finishes by the next frame, so tests do not depend on wall-clock speed.</summary>
        public static int NetworkWaitMilliseconds { get; set; } = 10000;

        /// <summary>When true an exception thrown by a script stops the frame and is rethrown; otherwise it is logged
        /// (as the engine does) and kept in Errors.</summary>
        public static bool RethrowExceptions { get; set; }

        /// <summary>Exceptions thrown by scripts and logged so far.</summary>
        public static IReadOnlyList<Exception> Errors { get { lock (s_Errors) return s_Errors.ToArray(); } }

        public static bool InFrame { get { return s_InStep; } }

        /// <summary>Runs one frame.</summary>
        public static void Step()
        {
            if (s_InStep) throw new InvalidOperationException("EngineLoop.Step called from inside a frame");
            s_InStep = true;
            try
            {
                WaitForNetwork();
                // Time moves by exactly FrameStep on each Step, whatever real time has passed, so
                // frame-timed waits repeat the same way on every run. Unity's player advances Time
                // by the measured length of each frame.
                Time.Advance(FrameStep);
                RunStarts();
                // FixedUpdate runs exactly once per Step, so its interval is FrameStep. Unity
                // calls it on Time.fixedDeltaTime steps, which can mean zero, one or several calls
                // in one frame.
                CallAll("FixedUpdate");
                Coroutines.Run(Coroutines.PhaseFixed);
                CallAll("Update");
                RunInvokes();
                Coroutines.Run(Coroutines.PhaseUpdate);
                CallAll("LateUpdate");
                RunStarts(); // Start of scripts made during this frame runs before its end (Unity's delayed start calls)
                ProcessDestroys();
                Coroutines.Run(Coroutines.PhaseEndOfFrame);
                ProcessDestroys();
                SceneRegistry.ProcessPending();
            }
            finally { s_InStep = false; }
        }

        public static void RunFrames(int n) { for (int i = 0; i < n; i++) Step(); }

        /// <summary>Runs frames until cond() is true (checked before each frame); false if maxFrames ran out.</summary>
        public static bool RunUntil(Func<bool> cond, int maxFrames)
        {
            for (int i = 0; i < maxFrames; i++)
            {
                if (cond()) return true;
                Step();
            }
            return cond();
        }

        /// <summary>Destroys every object and clears the engine's state (time, coroutines, invokes, errors, loaded
        /// scene, resource cache). Registered scenes stay registered.</summary>
        public static void Reset()
        {
            foreach (GameObject g in s_GameObjects.Where(g => g.m_Transform.m_Parent == null).ToArray())
            {
                try { DestroyNow(g); } catch (Exception) { }
            }
            s_GameObjects.Clear();
            s_Behaviours.Clear();
            s_PendingDestroy.Clear();
            s_Invokes.Clear();
            lock (s_PendingNetwork) s_PendingNetwork.Clear();
            lock (s_Errors) s_Errors.Clear();
            Coroutines.Clear();
            Time.ResetClock();
            SceneRegistry.ResetState();
            Resources.ClearCache();
            Application.ResetState();
            Input.ResetState();
            s_InStep = false;
        }

        /// <summary>Sends OnApplicationPause(paused) to every active behaviour.</summary>
        public static void Pause(bool paused) { CallAll("OnApplicationPause", paused); }
        /// <summary>Sends OnApplicationFocus(focus) to every active behaviour.</summary>
        public static void Focus(bool focus) { CallAll("OnApplicationFocus", focus); }
        /// <summary>Sends OnApplicationQuit to every active behaviour and records the quit (Application.HasQuit).</summary>
        public static void Quit()
        {
            Application.s_Quit = true;
            CallAll("OnApplicationQuit");
            PlayerPrefs.SaveIfDirty();
        }

        /// <summary>Lets another stand-in make frames wait for its background work (like web requests).</summary>
        public static void RegisterPending(Task task)
        {
            if (task == null) return;
            lock (s_PendingNetwork) s_PendingNetwork.Add(task);
        }

        static void WaitForNetwork()
        {
            Task[] tasks;
            lock (s_PendingNetwork)
            {
                s_PendingNetwork.RemoveAll(t => t.IsCompleted);
                tasks = s_PendingNetwork.ToArray();
            }
            if (tasks.Length == 0 || NetworkWaitMilliseconds <= 0) return;
            bool done = true;
            try { done = Task.WaitAll(tasks, NetworkWaitMilliseconds); } catch (Exception) { }
            // Work still running after a full wait is long-lived (a repeating worker's loop): frames no longer wait for it.
            if (!done) lock (s_PendingNetwork) s_PendingNetwork.RemoveAll(t => !t.IsCompleted);
        }

        // ------------------------------------------------------------------ errors
        internal static void Report(Exception e)
        {
            while (e is TargetInvocationException && e.InnerException != null) e = e.InnerException;
            lock (s_Errors) s_Errors.Add(e);
            Debug.LogException(e);
            if (RethrowExceptions) ExceptionDispatchInfo.Capture(e).Throw();
        }

        // ------------------------------------------------------------------ reflection
        static readonly Dictionary<Type, Dictionary<string, MethodInfo[]>> s_Methods = new Dictionary<Type, Dictionary<string, MethodInfo[]>>();
        static readonly Dictionary<string, Type> s_TypeCache = new Dictionary<string, Type>();

        static MethodInfo[] Methods(Type type, string name)
        {
            Dictionary<string, MethodInfo[]> d;
            lock (s_Methods)
            {
                if (!s_Methods.TryGetValue(type, out d)) s_Methods[type] = d = new Dictionary<string, MethodInfo[]>();
                MethodInfo[] r;
                if (d.TryGetValue(name, out r)) return r;
                List<MethodInfo> list = new List<MethodInfo>();
                HashSet<string> seen = new HashSet<string>();
                for (Type t = type; t != null && t != typeof(MonoBehaviour); t = t.BaseType)
                    foreach (MethodInfo m in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    {
                        if (m.Name != name || m.IsGenericMethodDefinition) continue;
                        string sig = string.Join(",", m.GetParameters().Select(p => p.ParameterType.FullName));
                        if (seen.Add(sig)) list.Add(m);   // most derived first
                    }
                r = list.ToArray();
                d[name] = r;
                return r;
            }
        }

        static MethodInfo Find(Type type, string name, int argCount)
        {
            foreach (MethodInfo m in Methods(type, name))
                if (m.GetParameters().Length == argCount) return m;
            return null;
        }

        static object Call(MonoBehaviour mb, string name, object[] args)
        {
            MethodInfo m = Find(mb.GetType(), name, args == null ? 0 : args.Length);
            if (m == null) return null;
            try { return m.Invoke(mb, args); }
            catch (Exception e) { Report(e); return null; }
        }

        /// <summary>Calls a method by name (0 or 1 argument) as StartCoroutine(string)/Invoke do; returns its result.</summary>
        internal static object CallByName(MonoBehaviour mb, string name, object arg)
        {
            MethodInfo[] ms = Methods(mb.GetType(), name);
            MethodInfo m = null;
            if (arg != null) m = ms.FirstOrDefault(x => x.GetParameters().Length == 1);
            if (m == null) m = ms.FirstOrDefault(x => x.GetParameters().Length == 0);
            // With these fallbacks, a method whose only overload takes one parameter is still
            // called through Invoke, with a null argument, because RunInvokes passes null. Unity's
            // Invoke calls only parameterless methods.
            if (m == null) m = ms.FirstOrDefault(x => x.GetParameters().Length == 1);
            if (m == null)
            {
                Debug.LogError("Trying to call method " + mb.GetType().Name + "." + name + " which does not exist");
                return null;
            }
            try { return m.Invoke(mb, m.GetParameters().Length == 1 ? new[] { arg } : null); }
            catch (Exception e) { Report(e); return null; }
        }

        /// <summary>SendMessage: calls the method if the behaviour has it; true when found.</summary>
        internal static bool InvokeByName(MonoBehaviour mb, string name, object arg, bool forMessage)
        {
            MethodInfo[] ms = Methods(mb.GetType(), name);
            MethodInfo m = ms.FirstOrDefault(x => x.GetParameters().Length == 1 && arg != null && x.GetParameters()[0].ParameterType.IsInstanceOfType(arg))
                ?? ms.FirstOrDefault(x => x.GetParameters().Length == 0)
                ?? ms.FirstOrDefault(x => x.GetParameters().Length == 1);
            if (m == null) return false;
            object[] args = m.GetParameters().Length == 1 ? new[] { arg } : null;
            try { m.Invoke(mb, args); }
            catch (Exception e) { Report(e); }
            return true;
        }

        /// <summary>Finds a type by full or simple name across the loaded assemblies (components preferred).</summary>
        public static Type ResolveType(string name)
        {
            if (string.IsNullOrEmpty(name)) return null;
            lock (s_TypeCache)
            {
                Type t;
                if (s_TypeCache.TryGetValue(name, out t) && t != null) return t;
                Type best = null;
                foreach (Assembly a in AppDomain.CurrentDomain.GetAssemblies())
                {
                    Type[] types;
                    try { types = a.GetTypes(); }
                    catch (ReflectionTypeLoadException e) { types = e.Types.Where(x => x != null).ToArray(); }
                    catch (Exception) { continue; }
                    foreach (Type x in types)
                    {
                        if (x.FullName != name && x.Name != name && (x.FullName == null || x.FullName.Replace('+', '.') != name)) continue;
                        bool comp = typeof(Component).IsAssignableFrom(x);
                        if (best == null || (comp && !typeof(Component).IsAssignableFrom(best)) || (x.FullName == name && best.FullName != name && comp)) best = x;
                    }
                }
                if (best != null) s_TypeCache[name] = best;
                return best;
            }
        }

        // ------------------------------------------------------------------ objects
        internal static void RegisterGameObject(GameObject g) { s_GameObjects.Add(g); }

        internal static IEnumerable<GameObject> LiveGameObjects() { return s_GameObjects.Where(g => !g.m_Destroyed).ToArray(); }

        internal static IEnumerable<GameObject> SceneRoots() { return s_GameObjects.Where(g => !g.m_Destroyed && g.m_Transform.m_Parent == null).ToArray(); }

        /// <summary>The root objects of the running game (the loaded scene and DontDestroyOnLoad ones).</summary>
        public static GameObject[] GetRootGameObjects() { return SceneRoots().ToArray(); }

        internal static int RootIndex(GameObject g) { return SceneRoots().ToList().IndexOf(g); }

        internal static IEnumerable<GameObject> Walk(GameObject root, bool includeInactive)
        {
            List<GameObject> r = new List<GameObject>();
            WalkInto(root, includeInactive, r);
            return r;
        }

        static void WalkInto(GameObject g, bool includeInactive, List<GameObject> r)
        {
            if (g.m_Destroyed) return;
            if (!includeInactive && !g.activeInHierarchy) return;
            r.Add(g);
            foreach (Transform c in g.m_Transform.m_Children.ToArray()) WalkInto(c.m_GameObject, includeInactive, r);
        }

        internal static IEnumerable<Object> FindLive(Type type, bool includeInactive)
        {
            List<Object> r = new List<Object>();
            foreach (GameObject g in s_GameObjects.ToArray())
            {
                if (g.m_Destroyed || (!includeInactive && !g.activeInHierarchy)) continue;
                if (type.IsInstanceOfType(g)) r.Add(g);
                foreach (Component c in g.m_Components)
                    if (!c.m_Destroyed && type.IsInstanceOfType(c)) r.Add(c);
            }
            return r;
        }

        internal static Component CreateComponent(Type type, GameObject owner)
        {
            Component c;
            try { c = (Component)Activator.CreateInstance(type, true); }
            catch (TargetInvocationException e) when (e.InnerException != null) { ExceptionDispatchInfo.Capture(e.InnerException).Throw(); throw; }
            c.m_GameObject = owner;
            SerializedFields.InitDefaults(c);
            return c;
        }

        // ------------------------------------------------------------------ life cycle
        internal static void ComponentAdded(Component c)
        {
            if (c is MonoBehaviour mb && c.m_GameObject.activeInHierarchy) Activate(mb);
        }

        static void Activate(MonoBehaviour mb)
        {
            if (mb.m_Destroyed) return;
            if (!mb.m_Awoken)
            {
                mb.m_Awoken = true;
                Call(mb, "Awake", null);
            }
            if (mb.m_Enabled && !mb.m_EnableCalled && !mb.m_Destroyed && mb.m_GameObject.activeInHierarchy)
            {
                mb.m_EnableCalled = true;
                s_Behaviours.Add(mb);
                Call(mb, "OnEnable", null);
            }
        }

        static void Deactivate(MonoBehaviour mb)
        {
            if (!mb.m_EnableCalled) return;
            mb.m_EnableCalled = false;
            s_Behaviours.Remove(mb);
            Call(mb, "OnDisable", null);
        }

        internal static void EnabledChanged(Behaviour b)
        {
            if (!(b is MonoBehaviour mb) || !b.m_GameObject.activeInHierarchy) return;
            if (b.m_Enabled) Activate(mb); else Deactivate(mb);
        }

        internal static void HierarchyActiveChanged(GameObject g, bool nowActive)
        {
            if (g.m_IsTemplate) return;
            if (nowActive) ActivateTree(g);
            else DeactivateTree(g);
        }

        static void ActivateTree(GameObject g)
        {
            if (g.m_Destroyed || !g.activeInHierarchy) return;
            foreach (Component c in g.m_Components.ToArray())
            {
                if (!g.activeInHierarchy) return;
                if (c is MonoBehaviour mb && !c.m_Destroyed) Activate(mb);
            }
            foreach (Transform t in g.m_Transform.m_Children.ToArray()) ActivateTree(t.m_GameObject);
        }

        static void DeactivateTree(GameObject g)
        {
            if (g.m_Destroyed) return;
            foreach (Component c in g.m_Components.ToArray())
                if (c is MonoBehaviour mb)
                {
                    Deactivate(mb);
                    Coroutines.StopAll(mb);
                }
            foreach (Transform t in g.m_Transform.m_Children.ToArray())
                if (t.m_GameObject.m_ActiveSelf) DeactivateTree(t.m_GameObject);
        }

        internal static void SetTemplateState(GameObject root, bool template)
        {
            foreach (GameObject g in Walk(root, true))
            {
                if (g.m_IsTemplate == template) continue;
                g.m_IsTemplate = template;
                if (template) s_GameObjects.Remove(g);
                else s_GameObjects.Add(g);
            }
        }

        static void RunStarts()
        {
            foreach (MonoBehaviour mb in s_Behaviours.ToArray())
            {
                if (!mb.m_EnableCalled || mb.m_Started || mb.m_Destroyed) continue;
                mb.m_Started = true;
                MethodInfo m = Find(mb.GetType(), "Start", 0);
                if (m == null) continue;
                object r;
                try { r = m.Invoke(mb, null); }
                catch (Exception e) { Report(e); continue; }
                if (r is IEnumerator e2 && !mb.m_Destroyed) mb.StartCoroutine(e2);
            }
        }

        static void CallAll(string name, params object[] args)
        {
            int n = args == null ? 0 : args.Length;
            foreach (MonoBehaviour mb in s_Behaviours.ToArray())
            {
                if (!mb.m_EnableCalled || mb.m_Destroyed) continue;
                if (n == 0 && !mb.m_Started && name != "OnApplicationQuit") continue;
                MethodInfo m = Find(mb.GetType(), name, n);
                if (m == null) continue;
                try { m.Invoke(mb, n == 0 ? null : args); }
                catch (Exception e) { Report(e); }
            }
        }

        // ------------------------------------------------------------------ invoke
        internal static void AddInvoke(MonoBehaviour mb, string method, float time, float rate)
        {
            if (rate == 0f) { Debug.LogError("Invoke repeat rate has to be larger than 0"); return; }
            s_Invokes.Add(new InvokeEntry { Target = mb, Method = method, Time = UnityEngine.Time.time + Math.Max(0f, time), Rate = rate });
        }

        internal static void CancelInvoke(MonoBehaviour mb, string method)
        {
            s_Invokes.RemoveAll(e => e.Target == (object)mb && (method == null || e.Method == method));
        }

        internal static bool IsInvoking(MonoBehaviour mb, string method)
        {
            return s_Invokes.Any(e => e.Target == (object)mb && (method == null || e.Method == method));
        }

        static void RunInvokes()
        {
            float now = UnityEngine.Time.time;
            foreach (InvokeEntry e in s_Invokes.ToArray())
            {
                if (!s_Invokes.Contains(e)) continue;
                if (e.Target.m_Destroyed) { s_Invokes.Remove(e); continue; }
                if (e.Time > now) continue;
                if (e.Rate > 0f) e.Time += e.Rate; else s_Invokes.Remove(e);
                if (!e.Target.m_GameObject.activeInHierarchy) continue;
                CallByName(e.Target, e.Method, null);
            }
        }

        // ------------------------------------------------------------------ destroy
        internal static void ScheduleDestroy(Object obj, float delay)
        {
            s_PendingDestroy.Add(new KeyValuePair<Object, float>(obj, UnityEngine.Time.time + Math.Max(0f, delay)));
            if (obj is GameObject g && g.m_IsTemplate) { } // templates are removed at the end of the frame too
        }

        static void ProcessDestroys()
        {
            float now = UnityEngine.Time.time;
            for (int guard = 0; guard < 100; guard++)
            {
                var due = s_PendingDestroy.Where(p => p.Value <= now).ToList();
                if (due.Count == 0) return;
                foreach (var p in due) s_PendingDestroy.Remove(p);
                foreach (var p in due) if (!p.Key.m_Destroyed) DestroyNow(p.Key);
            }
        }

        internal static void DestroyNow(Object obj)
        {
            if (obj is null || obj.m_Destroyed) return;
            if (obj is GameObject g) { DestroyGameObject(g); return; }
            if (obj is Transform)
            {
                Debug.LogError("Destroying the transform component is not permitted. Destroy the GameObject instead.");
                return;
            }
            if (obj is Component c)
            {
                DestroyComponent(c, true);
                return;
            }
            obj.m_Destroyed = true;
            obj.OnDestroyInternal();
        }

        static void DestroyComponent(Component c, bool detach)
        {
            if (c.m_Destroyed) return;
            if (c is MonoBehaviour mb)
            {
                bool live = c.m_GameObject != null && !c.m_GameObject.m_IsTemplate;
                if (live) Deactivate(mb);
                Coroutines.StopAll(mb);
                CancelInvoke(mb, null);
                if (live && mb.m_Awoken) Call(mb, "OnDestroy", null);
                s_Behaviours.Remove(mb);
            }
            c.m_Destroyed = true;
            c.OnDestroyInternal();
            if (detach && c.m_GameObject != null) c.m_GameObject.m_Components.Remove(c);
        }

        static void DestroyGameObject(GameObject root)
        {
            List<GameObject> tree = Walk(root, true).ToList();
            if (!root.m_IsTemplate)
            {
                foreach (GameObject g in tree)
                    if (g.activeInHierarchy)
                        foreach (Component c in g.m_Components.ToArray())
                            if (c is MonoBehaviour mb) Deactivate(mb);
            }
            foreach (GameObject g in tree)
                foreach (Component c in g.m_Components.ToArray())
                    if (!(c is Transform)) DestroyComponent(c, false);
            foreach (GameObject g in tree)
            {
                g.m_Transform.m_Destroyed = true;
                g.m_Destroyed = true;
                s_GameObjects.Remove(g);
            }
            Transform p = root.m_Transform.m_Parent;
            if (p != null) p.m_Children.Remove(root.m_Transform);
        }
    }
}
