/*
 * Fetches a master resource through WWWService.FetchResource on TextureManager.Instance and hands
 * the caller the WWW's texture. The WWW is released through RemoveCompletedWWW one frame after the
 * callback, so the texture is read while the WWW is still alive.
 */
using System.Collections;
using UnityEngine;

public class WWWTexture2DService
{
    public static void GetTexture2D (AppData.MasterResource dlResource, System.Action<string, Texture2D> onComplete, System.Action<System.Action, Error, string> onErrorGUI)
    {
        System.Action<string, WWW> callback = (id, www) => {
            TextureManager.Instance.StartCoroutine (FetchTexture2DInternal (id, www, onComplete));
        };

        TextureManager.Instance.StartCoroutine (WWWService.FetchResource (dlResource, callback, onErrorGUI));
    }

    static IEnumerator FetchTexture2DInternal (string id, WWW www, System.Action<string, Texture2D> onComplete)
    {
        onComplete (id, www.texture);
        yield return null;
        WWWService.RemoveCompletedWWW (www);
    }
}
