// Stand-in for the Unity engine (UnityEngine.Events.UnityEventBase, UnityEvent, UnityEvent<T0>, UnityEvent<T0,T1>,
// UnityEvent<T0,T1,T2>): a list of runtime listeners called in order by Invoke. Listeners are runtime-only, so an
// Instantiate'd copy starts with none, as in the engine.
using System;
using System.Collections.Generic;

namespace UnityEngine.Events
{
    public enum UnityEventCallState { Off = 0, EditorAndRuntime = 1, RuntimeOnly = 2 }
    public enum PersistentListenerMode { EventDefined, Void, Object, Int, Float, String, Bool }

    [Serializable]
    public abstract class UnityEventBase
    {
        internal readonly List<Delegate> m_Calls = new List<Delegate>();

        protected void AddCall(Delegate d) { if (d != null) m_Calls.Add(d); }
        protected void RemoveCall(Delegate d)
        {
            for (int i = m_Calls.Count - 1; i >= 0; i--)
                if (Equals(m_Calls[i], d)) m_Calls.RemoveAt(i);
        }
        protected Delegate[] Calls() { return m_Calls.ToArray(); }

        public void RemoveAllListeners() { m_Calls.Clear(); }
        public int GetPersistentEventCount() { return 0; }
        public string GetPersistentMethodName(int index) { return ""; }
        public Object GetPersistentTarget(int index) { return null; }
        public void SetPersistentListenerState(int index, UnityEventCallState state) { }
        internal int ListenerCount { get { return m_Calls.Count; } }
        public override string ToString() { return base.ToString() + " " + GetType().FullName; }
    }

    [Serializable]
    public class UnityEvent : UnityEventBase
    {
        public UnityEvent() { }
        public void AddListener(UnityAction call) { AddCall(call); }
        public void RemoveListener(UnityAction call) { RemoveCall(call); }
        public void Invoke() { foreach (Delegate d in Calls()) ((UnityAction)d)(); }
    }

    [Serializable]
    public class UnityEvent<T0> : UnityEventBase
    {
        public UnityEvent() { }
        public void AddListener(UnityAction<T0> call) { AddCall(call); }
        public void RemoveListener(UnityAction<T0> call) { RemoveCall(call); }
        public void Invoke(T0 arg0) { foreach (Delegate d in Calls()) ((UnityAction<T0>)d)(arg0); }
    }

    [Serializable]
    public class UnityEvent<T0, T1> : UnityEventBase
    {
        public UnityEvent() { }
        public void AddListener(UnityAction<T0, T1> call) { AddCall(call); }
        public void RemoveListener(UnityAction<T0, T1> call) { RemoveCall(call); }
        public void Invoke(T0 arg0, T1 arg1) { foreach (Delegate d in Calls()) ((UnityAction<T0, T1>)d)(arg0, arg1); }
    }

    [Serializable]
    public class UnityEvent<T0, T1, T2> : UnityEventBase
    {
        public UnityEvent() { }
        public void AddListener(UnityAction<T0, T1, T2> call) { AddCall(call); }
        public void RemoveListener(UnityAction<T0, T1, T2> call) { RemoveCall(call); }
        public void Invoke(T0 arg0, T1 arg1, T2 arg2) { foreach (Delegate d in Calls()) ((UnityAction<T0, T1, T2>)d)(arg0, arg1, arg2); }
    }
}
