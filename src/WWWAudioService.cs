using System.Collections;
using UnityEngine;

/// <summary>
/// Loads an AudioClip through FetchResource; coroutines run on SoundManager, which must exist.
/// </summary>
public class WWWAudioService
{
    public static void GetAudioClip (AppData.MasterResource dlResource, System.Action<string, AudioClip> onComplete, System.Action<System.Action, Error, string> onErrorGUI, bool is3D = false, bool isStream = false)
    {
        System.Action<string, WWW> callback = (id, www) => {
            SoundManager._Instance.StartCoroutine (FetchAudioClipInternal (id, www, onComplete, is3D, isStream));
        };

        SoundManager._Instance.StartCoroutine (WWWService.FetchResource (dlResource, callback, onErrorGUI));
    }

    /// <summary>
    /// The clip is taken before the one-frame wait and before the WWW is disposed, so the WWW must
    /// still be alive here.
    /// </summary>
    static IEnumerator FetchAudioClipInternal (string id, WWW www, System.Action<string, AudioClip> onComplete, bool is3D, bool isStream)
    {
        var clip = www.GetAudioClip (is3D, isStream);

        yield return null;
        onComplete (id, clip);

        WWWService.RemoveCompletedWWW (www);
    }
}
