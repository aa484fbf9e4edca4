// Stand-in for the Unity engine (UnityEngine.Audio.AudioMixerGroup): a group of an audio mixer asset that an AudioSource
// can send to; a named placeholder (no audio is mixed).
namespace UnityEngine.Audio
{
    public class AudioMixerGroup : Object
    {
    }
}
