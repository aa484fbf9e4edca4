// Stand-in for the Unity engine (UnityEngine.MonoBehaviour): the base of the game's scripts. Its private Awake/OnEnable/
// Start/Update/LateUpdate/OnDisable/OnDestroy... are found by reflection and called by EngineLoop; coroutines and
// Invoke run on EngineLoop's frames.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public class MonoBehaviour : Behaviour
    {
        internal bool m_Awoken;
        internal bool m_Started;
        internal bool m_EnableCalled;   // OnEnable called and OnDisable not yet
        internal readonly List<Coroutine> m_Coroutines = new List<Coroutine>();

        public bool useGUILayout { get; set; } = true;
        public bool runInEditMode { get; set; }

        public static void print(object message) { Debug.Log(message); }

        // ---- coroutines ----
        public Coroutine StartCoroutine(IEnumerator routine) { return Coroutines.Start(this, routine, null); }
        public Coroutine StartCoroutine(string methodName) { return StartCoroutine(methodName, null); }
        public Coroutine StartCoroutine(string methodName, object value)
        {
            object r = EngineLoop.CallByName(this, methodName, value);
            IEnumerator e = r as IEnumerator;
            if (e == null)
            {
                Debug.LogError("Coroutine '" + methodName + "' couldn't be started!");
                return null;
            }
            return Coroutines.Start(this, e, methodName);
        }
        public Coroutine StartCoroutine_Auto(IEnumerator routine) { return StartCoroutine(routine); }

        public void StopCoroutine(IEnumerator routine) { Coroutines.Stop(this, routine); }
        public void StopCoroutine(Coroutine routine) { Coroutines.Stop(this, routine); }
        public void StopCoroutine(string methodName) { Coroutines.Stop(this, methodName); }
        public void StopAllCoroutines() { Coroutines.StopAll(this); }

        // ---- Invoke ----
        public void Invoke(string methodName, float time) { EngineLoop.AddInvoke(this, methodName, time, -1f); }
        public void InvokeRepeating(string methodName, float time, float repeatRate) { EngineLoop.AddInvoke(this, methodName, time, repeatRate); }
        public void CancelInvoke() { EngineLoop.CancelInvoke(this, null); }
        public void CancelInvoke(string methodName) { EngineLoop.CancelInvoke(this, methodName); }
        public bool IsInvoking() { return EngineLoop.IsInvoking(this, null); }
        public bool IsInvoking(string methodName) { return EngineLoop.IsInvoking(this, methodName); }
    }
}
