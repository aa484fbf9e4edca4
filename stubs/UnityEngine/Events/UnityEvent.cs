// Stand-in for the Unity engine (UnityEngine.Events.UnityEventBase, UnityEvent, UnityEvent<T0>, UnityEvent<T0,T1>,
// UnityEvent<T0,T1,T2>): a list of runtime listeners called in order by Invoke. Runtime listeners are not copied by
// Instantiate, as in the engine; persistent listeners (set in a prefab file: a target object and a method name) are
// serialized, so a copy keeps them, pointed at the copy's objects, and Invoke calls them first.
using System;
using System.Collections.Generic;

namespace UnityEngine.Events
{
    public enum UnityEventCallState { Off = 0, EditorAndRuntime = 1, RuntimeOnly = 2 }
    public enum PersistentListenerMode { EventDefined, Void, Object, Int, Float, String, Bool }

    /// <summary>A persistent listener: a method of the target, called with the event's arguments (or none).</summary>
    [Serializable]
    public class PersistentCall
    {
        [SerializeField] internal Object m_Target;
        [SerializeField] internal string m_MethodName;
        [SerializeField] internal UnityEventCallState m_CallState = UnityEventCallState.RuntimeOnly;
        [SerializeField] internal Object m_ObjectArgument;   // set: the method takes this object instead of the event's arguments
    }

    [Serializable]
    public abstract class UnityEventBase
    {
        internal readonly List<Delegate> m_Calls = new List<Delegate>();
        [SerializeField] internal List<PersistentCall> m_PersistentCalls = new List<PersistentCall>();

        internal void AddPersistentListener(Object target, string methodName, Object argument = null)
        {
            m_PersistentCalls.Add(new PersistentCall { m_Target = target, m_MethodName = methodName, m_ObjectArgument = argument });
        }

        // The persistent listeners, in order: the target's public or private instance method of that name whose
        // parameters take the event's arguments, else one without parameters.
        protected void InvokePersistent(params object[] args)
        {
            foreach (PersistentCall p in m_PersistentCalls.ToArray())
            {
                if (p == null || p.m_CallState == UnityEventCallState.Off || p.m_Target == null || string.IsNullOrEmpty(p.m_MethodName)) continue;
                object[] a = p.m_ObjectArgument != null ? new object[] { p.m_ObjectArgument } : args;
                // The method is picked from the arguments alone: one whose parameters take the
                // event's arguments wins over a parameterless one, because PersistentCall here
                // keeps no listener mode, whereas Unity stores a mode on each persistent call
                // (void, event-defined, object and so on) that fixes which method is called.
                System.Reflection.MethodInfo m = FindMethod(p.m_Target.GetType(), p.m_MethodName, a);
                if (m == null) { Debug.LogError("UnityEvent: no method " + p.m_MethodName + " on " + p.m_Target.GetType().Name); continue; }
                // A persistent listener that throws is logged and the later listeners still run,
                // unlike Unity, where the exception leaves Invoke and stops the rest; runtime
                // listeners in this stub throw straight through, as in Unity.
                try { m.Invoke(p.m_Target, m.GetParameters().Length == 0 ? null : a); }
                catch (System.Reflection.TargetInvocationException e) when (e.InnerException != null) { Debug.LogException(e.InnerException); }
            }
        }

        static System.Reflection.MethodInfo FindMethod(Type t, string name, object[] args)
        {
            System.Reflection.MethodInfo none = null;
            foreach (System.Reflection.MethodInfo m in t.GetMethods(System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.NonPublic))
            {
                if (m.Name != name || m.IsGenericMethodDefinition) continue;
                System.Reflection.ParameterInfo[] ps = m.GetParameters();
                if (ps.Length == 0) { none = none ?? m; continue; }
                if (ps.Length != args.Length) continue;
                bool fits = true;
                for (int i = 0; i < ps.Length && fits; i++)
                    fits = args[i] == null ? !ps[i].ParameterType.IsValueType : ps[i].ParameterType.IsInstanceOfType(args[i]);
                if (fits) return m;
            }
            return none;
        }

        protected void AddCall(Delegate d) { if (d != null) m_Calls.Add(d); }
        protected void RemoveCall(Delegate d)
        {
            for (int i = m_Calls.Count - 1; i >= 0; i--)
                if (Equals(m_Calls[i], d)) m_Calls.RemoveAt(i);
        }
        protected Delegate[] Calls() { return m_Calls.ToArray(); }

        public void RemoveAllListeners() { m_Calls.Clear(); }
        public int GetPersistentEventCount() { return m_PersistentCalls.Count; }
        public string GetPersistentMethodName(int index) { return m_PersistentCalls[index].m_MethodName; }
        public Object GetPersistentTarget(int index) { return m_PersistentCalls[index].m_Target; }
        public void SetPersistentListenerState(int index, UnityEventCallState state) { m_PersistentCalls[index].m_CallState = state; }
        internal int ListenerCount { get { return m_Calls.Count; } }
        public override string ToString() { return base.ToString() + " " + GetType().FullName; }
    }

    [Serializable]
    public class UnityEvent : UnityEventBase
    {
        public UnityEvent() { }
        public void AddListener(UnityAction call) { AddCall(call); }
        public void RemoveListener(UnityAction call) { RemoveCall(call); }
        public void Invoke() { InvokePersistent(); foreach (Delegate d in Calls()) ((UnityAction)d)(); }
    }

    [Serializable]
    public class UnityEvent<T0> : UnityEventBase
    {
        public UnityEvent() { }
        public void AddListener(UnityAction<T0> call) { AddCall(call); }
        public void RemoveListener(UnityAction<T0> call) { RemoveCall(call); }
        public void Invoke(T0 arg0) { InvokePersistent(arg0); foreach (Delegate d in Calls()) ((UnityAction<T0>)d)(arg0); }
    }

    [Serializable]
    public class UnityEvent<T0, T1> : UnityEventBase
    {
        public UnityEvent() { }
        public void AddListener(UnityAction<T0, T1> call) { AddCall(call); }
        public void RemoveListener(UnityAction<T0, T1> call) { RemoveCall(call); }
        public void Invoke(T0 arg0, T1 arg1) { InvokePersistent(arg0, arg1); foreach (Delegate d in Calls()) ((UnityAction<T0, T1>)d)(arg0, arg1); }
    }

    [Serializable]
    public class UnityEvent<T0, T1, T2> : UnityEventBase
    {
        public UnityEvent() { }
        public void AddListener(UnityAction<T0, T1, T2> call) { AddCall(call); }
        public void RemoveListener(UnityAction<T0, T1, T2> call) { RemoveCall(call); }
        public void Invoke(T0 arg0, T1 arg1, T2 arg2) { InvokePersistent(arg0, arg1, arg2); foreach (Delegate d in Calls()) ((UnityAction<T0, T1, T2>)d)(arg0, arg1, arg2); }
    }
}
