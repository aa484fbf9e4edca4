// Stand-in for the Unity engine (UnityEngine.Coroutine): a running coroutine started by MonoBehaviour.StartCoroutine;
// yield it from another coroutine to wait until it has finished.
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public sealed class Coroutine : YieldInstruction
    {
        internal MonoBehaviour m_Owner;
        internal IEnumerator m_Root;
        internal string m_MethodName;
        internal readonly Stack<IEnumerator> m_Stack = new Stack<IEnumerator>();
        internal object m_Wait;            // what the coroutine waits for now
        internal float m_WaitUntil;        // for WaitForSeconds
        internal int m_YieldFrame;         // frame in which the wait began
        internal int m_YieldPhase;         // phase in which the wait began
        internal bool m_Done;
        internal bool m_Running;           // being advanced right now (re-entrancy guard)

        internal Coroutine() { }
    }
}
