using System;
using System.Collections;
using UnityEngine;

/// <summary>
/// A sound effect placed on a view object: the AudioSource beside it holds the clip, and Play
/// sends it through SoundManager so the player's effect volume and mute apply. Play(true) loops
/// the clip until Stop (count-up sounds).
/// </summary>
[RequireComponent(typeof(AudioSource))]
public class AttachSound : MonoBehaviour
{
    private AudioSource _audioSource;

    private AudioSource Source
    {
        get
        {
            if (_audioSource == null)
            {
                _audioSource = GetComponent<AudioSource>();
                if (_audioSource == null)
                {
                    _audioSource = gameObject.AddComponent<AudioSource>();
                }
            }
            return _audioSource;
        }
    }

    public void Play()
    {
        Play(false);
    }

    public void Play(bool isLoop)
    {
        AudioSource source = Source;
        source.loop = isLoop;
        if (SoundManager._Instance != null)
        {
            SoundManager._Instance.PlayWithDucking(source, false, 1f);
        }
        else
        {
            source.Play();
        }
    }

    /// <summary>
    /// Plays the clip once and calls onEnd when it has finished.
    /// </summary>
    public void Play(Action onEnd)
    {
        Play(false);
        StartCoroutine(WaitEnd(onEnd));
    }

    /// <summary>
    /// Called by an animation event on the object's animation.
    /// </summary>
    public void PlayAnimationEvent()
    {
        Play(false);
    }

    public void Stop()
    {
        Source.loop = false;
        Source.Stop();
    }

    public bool IsPlaying()
    {
        return Source.isPlaying;
    }

    /// <summary>
    /// Plays the clip once, then calls onEnd and destroys this object when it has finished.
    /// </summary>
    public void PlayAndDestory(Action onEnd)
    {
        Play(false);
        StartCoroutine(WaitEndAndDestroy(onEnd));
    }

    private IEnumerator WaitEndAndDestroy(Action onEnd)
    {
        yield return WaitEnd(onEnd);
        Destroy(gameObject);
    }

    private IEnumerator WaitEnd(Action onEnd)
    {
        yield return null;
        while (Source.isPlaying)
        {
            yield return null;
        }
        if (onEnd != null)
        {
            onEnd();
        }
    }
}
