// Stand-in for the Unity engine (UnityEngine.AnimationClip): an animation clip asset; a placeholder that keeps its length
// in seconds (0 unless set).
namespace UnityEngine
{
    public sealed class AnimationClip : Object
    {
        float m_Length;

        public float length
        {
            get { return m_Length; }
            set { m_Length = value; }
        }
    }
}
