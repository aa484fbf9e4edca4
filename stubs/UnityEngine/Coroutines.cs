// Stand-in for the Unity engine: the coroutine scheduler behind MonoBehaviour.StartCoroutine. A coroutine runs to its
// first yield at once, then resumes on EngineLoop's frames according to what it yielded.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    internal static class Coroutines
    {
        internal const int PhaseFixed = 0, PhaseUpdate = 1, PhaseEndOfFrame = 2;
        internal static readonly List<Coroutine> s_All = new List<Coroutine>();
        internal static int s_CurrentPhase = PhaseUpdate;

        internal static Coroutine Start(MonoBehaviour owner, IEnumerator routine, string methodName)
        {
            // A null routine is logged as an error and gives null here, where Unity's
            // StartCoroutine throws a NullReferenceException.
            if (routine == null) { Debug.LogError("StartCoroutine: routine is null"); return null; }
            if (owner.m_Destroyed) return null;
            if (owner.m_GameObject == null || owner.m_GameObject.m_IsTemplate || !owner.m_GameObject.activeInHierarchy)
            {
                Debug.LogWarning("Coroutine couldn't be started because the the game object '" + owner.name + "' is inactive!");
                return null;
            }
            Coroutine c = new Coroutine { m_Owner = owner, m_Root = routine, m_MethodName = methodName };
            c.m_Stack.Push(routine);
            owner.m_Coroutines.Add(c);
            s_All.Add(c);
            Advance(c);
            return c;
        }

        internal static void Finish(Coroutine c)
        {
            c.m_Done = true;
            c.m_Stack.Clear();
            c.m_Wait = null;
            if (c.m_Owner != null) c.m_Owner.m_Coroutines.Remove(c);
            s_All.Remove(c);
        }

        internal static void Stop(MonoBehaviour owner, IEnumerator routine)
        {
            foreach (Coroutine c in owner.m_Coroutines.ToArray())
                if (ReferenceEquals(c.m_Root, routine)) Finish(c);
        }
        internal static void Stop(MonoBehaviour owner, Coroutine routine)
        {
            if (routine != null && routine.m_Owner == owner) Finish(routine);
            else if (routine != null && !routine.m_Done) Finish(routine);
        }
        internal static void Stop(MonoBehaviour owner, string methodName)
        {
            foreach (Coroutine c in owner.m_Coroutines.ToArray())
                if (c.m_MethodName == methodName) Finish(c);
        }
        internal static void StopAll(MonoBehaviour owner)
        {
            foreach (Coroutine c in owner.m_Coroutines.ToArray()) Finish(c);
        }

        /// <summary>Runs the coroutine until it yields something to wait for, or ends.</summary>
        internal static void Advance(Coroutine c)
        {
            if (c.m_Running || c.m_Done) return;
            c.m_Running = true;
            try
            {
                int guard = 0;
                while (!c.m_Done && c.m_Stack.Count > 0)
                {
                    IEnumerator top = c.m_Stack.Peek();
                    bool moved;
                    try { moved = top.MoveNext(); }
                    catch (Exception e)
                    {
                        EngineLoop.Report(e);
                        Finish(c);
                        return;
                    }
                    if (c.m_Done) return;   // stopped from inside
                    if (!moved)
                    {
                        c.m_Stack.Pop();
                        if (c.m_Stack.Count == 0) { Finish(c); return; }
                        continue;
                    }
                    object v = top.Current;
                    if (v is IEnumerator nested && !(v is CustomYieldInstruction))
                    {
                        // After 10000 nested enumerators or at-once finished custom instructions
                        // in one advance, this stub parks the coroutine as if it yielded null, so
                        // it resumes on a later Update; Unity sets no such limit.
                        if (++guard > 10000) { SetWait(c, null); return; }
                        c.m_Stack.Push(nested);
                        continue;
                    }
                    if (v is CustomYieldInstruction cy)
                    {
                        bool keep;
                        try { keep = cy.keepWaiting; }
                        catch (Exception e) { EngineLoop.Report(e); Finish(c); return; }
                        if (!keep && ++guard <= 10000) continue;
                    }
                    SetWait(c, v);
                    return;
                }
            }
            finally { c.m_Running = false; }
        }

        static void SetWait(Coroutine c, object v)
        {
            c.m_Wait = v;
            c.m_YieldFrame = Time.frameCount;
            c.m_YieldPhase = s_CurrentPhase;
            if (v is WaitForSeconds w) c.m_WaitUntil = Time.time + w.m_Seconds;
        }

        static bool Ready(Coroutine c, int phase)
        {
            object w = c.m_Wait;
            int frame = Time.frameCount;
            if (w is WaitForEndOfFrame)
                return phase == PhaseEndOfFrame && (frame > c.m_YieldFrame || c.m_YieldPhase < PhaseEndOfFrame);
            if (w is WaitForFixedUpdate)
                return phase == PhaseFixed && frame > c.m_YieldFrame;
            if (phase != PhaseUpdate) return false;
            if (w is WaitForSeconds) return frame > c.m_YieldFrame && Time.time >= c.m_WaitUntil;
            if (w is Coroutine other) return other.m_Done;
            if (w is AsyncOperation op) return op.isDone;
            if (w is CustomYieldInstruction cy) return !cy.keepWaiting;
            return frame > c.m_YieldFrame || c.m_YieldPhase > PhaseUpdate;
        }

        internal static void Run(int phase)
        {
            s_CurrentPhase = phase;
            foreach (Coroutine c in s_All.ToArray())
            {
                if (c.m_Done || c.m_Running) continue;
                MonoBehaviour o = c.m_Owner;
                if (o == null || o.m_Destroyed || o.m_GameObject == null || !o.m_GameObject.activeInHierarchy) { Finish(c); continue; }
                bool ready;
                try { ready = Ready(c, phase); }
                catch (Exception e) { EngineLoop.Report(e); Finish(c); continue; }
                if (ready) Advance(c);
            }
            s_CurrentPhase = PhaseUpdate;
        }

        internal static void Clear()
        {
            foreach (Coroutine c in s_All.ToArray()) Finish(c);
            s_All.Clear();
        }
    }
}
