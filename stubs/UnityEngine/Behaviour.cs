// Stand-in for the Unity engine (UnityEngine.Behaviour): a component that can be enabled or disabled; switching a
// MonoBehaviour on or off calls its OnEnable/OnDisable through EngineLoop.
namespace UnityEngine
{
    public class Behaviour : Component
    {
        internal bool m_Enabled = true;

        public bool enabled
        {
            get { return m_Enabled; }
            set
            {
                if (m_Enabled == value) return;
                m_Enabled = value;
                if (!m_Destroyed && m_GameObject != null && !m_GameObject.m_IsTemplate) EngineLoop.EnabledChanged(this);
            }
        }

        public bool isActiveAndEnabled { get { return m_Enabled && m_GameObject != null && m_GameObject.activeInHierarchy; } }
    }
}
