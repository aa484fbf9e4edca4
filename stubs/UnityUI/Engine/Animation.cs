// Stand-in for the Unity engine (UnityEngine.Animation): the legacy animation component. Keeps its default clip; nothing
// plays, so isPlaying stays false.
namespace UnityEngine
{
    public sealed class Animation : Behaviour
    {
        [SerializeField] AnimationClip m_Clip;

        public AnimationClip clip
        {
            get { return m_Clip; }
            set { m_Clip = value; }
        }

        public bool isPlaying
        {
            get { return false; }
        }

        // Returns whether there was a clip to play.
        public bool Play()
        {
            return m_Clip != null;
        }

        public void Stop()
        {
        }
    }
}
