/*
 * Assigns clips to serialized audio sources at start. A coroutine walks the bindings in order and
 * asks the sound manager to load each sound type's clip; when the callback arrives it sets the
 * clip and plays it if playOnAwake is on. Each item waits at most TIME_OUT seconds before the next
 * one starts.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

[ExecuteInEditMode]
public class AudioSourceBinding : MonoBehaviour
{
#pragma warning disable
    [SerializeField]
    AudioSourceBindingItem[] listBinding;
#pragma warning restore

    /// <summary>
    /// Per-item wait limit in unscaled real seconds. A callback that arrives later still sets the
    /// clip, since the lambda keeps its own audio source.
    /// </summary>
    private const float TIME_OUT = 0.5f;

    private void Start()
    {
        StartCoroutine(LoadAudioClip());
    }
    IEnumerator LoadAudioClip()
    {
        if (listBinding != null)
        {
            foreach (AudioSourceBindingItem bindingItem in listBinding)
            {
                AudioSource audioSource = bindingItem.audioSource;
                SoundTypeEnum soundType = bindingItem.soundType;
                if (audioSource != null &&
                    soundType != SoundTypeEnum.NONE)
                {
                    // Cleared by the callback. If the callback runs synchronously, the loop below
                    // never yields.
                    bool wait = true;
                    float time = Time.realtimeSinceStartup;
                    SoundManager._Instance.LoadAsyncAudioClip(soundType, (audioClip) =>
                    {
                        if (audioClip != null)
                        {
                            audioSource.clip = audioClip;
                            if (audioSource.playOnAwake)
                            {
                                audioSource.Play();
                            }
                        }
                        wait = false;
                    });
                    while (wait && (Time.realtimeSinceStartup - time) < TIME_OUT)
                    {
                        yield return null;
                    }
                }
            }
        }
    }
    void Awake()
    {}
}
