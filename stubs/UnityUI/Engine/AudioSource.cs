// Stand-in for the Unity engine (UnityEngine.AudioSource): keeps its clip, volume, pitch, loop, mute, playOnAwake and
// mixer group, and records Play/Stop/Pause/PlayOneShot in playLog. No sound is played, so isPlaying stays false.
using System.Collections.Generic;
using UnityEngine.Audio;

namespace UnityEngine
{
    public sealed class AudioSource : Behaviour
    {
        [SerializeField] AudioClip m_Clip;
        [SerializeField] float m_Volume = 1f;
        [SerializeField] float m_Pitch = 1f;
        [SerializeField] bool m_Loop;
        [SerializeField] bool m_Mute;
        [SerializeField] bool m_PlayOnAwake = true;
        [SerializeField] AudioMixerGroup m_OutputAudioMixerGroup;

        // What was asked of this source, oldest first: "Play <clip>", "PlayOneShot <clip>", "Stop", "Pause".
        public readonly List<string> playLog = new List<string>();

        public AudioClip clip { get { return m_Clip; } set { m_Clip = value; } }
        public float volume { get { return m_Volume; } set { m_Volume = Mathf.Clamp01(value); } }
        public float pitch { get { return m_Pitch; } set { m_Pitch = value; } }
        public bool loop { get { return m_Loop; } set { m_Loop = value; } }
        public bool mute { get { return m_Mute; } set { m_Mute = value; } }
        public bool playOnAwake { get { return m_PlayOnAwake; } set { m_PlayOnAwake = value; } }
        public AudioMixerGroup outputAudioMixerGroup { get { return m_OutputAudioMixerGroup; } set { m_OutputAudioMixerGroup = value; } }

        public bool isPlaying { get { return false; } }

        static string ClipName(AudioClip c) { return c == null ? "(none)" : c.name; }

        public void Play()
        {
            playLog.Add("Play " + ClipName(m_Clip));
        }

        public void PlayOneShot(AudioClip clip)
        {
            PlayOneShot(clip, 1f);
        }

        public void PlayOneShot(AudioClip clip, float volumeScale)
        {
            playLog.Add("PlayOneShot " + ClipName(clip));
        }

        public void Stop()
        {
            playLog.Add("Stop");
        }

        public void Pause()
        {
            playLog.Add("Pause");
        }
    }
}
