// Stand-in for the Unity engine (UnityEngine.AnimatorStateInfo): the state an Animator reports: its name, normalized
// time and length.
namespace UnityEngine
{
    public struct AnimatorStateInfo
    {
        readonly string m_Name;
        readonly float m_NormalizedTime;
        readonly float m_Length;

        internal AnimatorStateInfo(string name, float normalizedTime, float length)
        {
            m_Name = name ?? string.Empty;
            m_NormalizedTime = normalizedTime;
            m_Length = length;
        }

        public float normalizedTime { get { return m_NormalizedTime; } }

        public float length { get { return m_Length; } }

        public bool IsName(string name)
        {
            return (m_Name ?? string.Empty) == name;
        }
    }
}
