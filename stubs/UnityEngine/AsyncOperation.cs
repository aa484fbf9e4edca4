// Stand-in for the Unity engine (UnityEngine.AsyncOperation, ResourceRequest): an operation finished over frames by
// EngineLoop; a coroutine yielding it resumes once isDone.
using System;

namespace UnityEngine
{
    public class AsyncOperation : YieldInstruction
    {
        internal bool m_IsDone;
        internal float m_Progress;
        internal Action m_OnActivate;   // run when the operation may complete (scene loads)
        bool m_AllowSceneActivation = true;

        public bool isDone { get { return m_IsDone; } }
        public float progress { get { return m_IsDone ? 1f : m_Progress; } }
        public int priority { get; set; }
        public bool allowSceneActivation
        {
            get { return m_AllowSceneActivation; }
            set { m_AllowSceneActivation = value; }
        }

        public event Action<AsyncOperation> completed
        {
            add { if (m_IsDone) value(this); else m_Completed += value; }
            remove { m_Completed -= value; }
        }
        Action<AsyncOperation> m_Completed;

        internal void Complete()
        {
            if (m_IsDone) return;
            m_Progress = 1f;
            m_IsDone = true;
            Action<AsyncOperation> c = m_Completed;
            m_Completed = null;
            if (c != null) c(this);
        }
    }

    public class ResourceRequest : AsyncOperation
    {
        internal Object m_Asset;
        public Object asset { get { return m_Asset; } }
    }
}
