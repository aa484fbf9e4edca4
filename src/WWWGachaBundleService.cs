using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

public class WWWGachaBundleService
{
    public static void GetSkeletonDataAsset(AppData.MasterResource dlResource, Action<string, SkeletonDataAsset> onComplete, Action<Action, Error, string> onErrorGUI)
    {
        Action<string, WWW> completeCallback = delegate (string fileName, WWW www)
        {
            OnDownloadSkeletonComplete(fileName, www, onComplete);
        };

        AssetBundleManager.Instance.StartCoroutine(WWWService.FetchResource(dlResource, completeCallback, onErrorGUI));
    }

    public static void GetSkeletonStreamingAsset(string fileName, Action<string, SkeletonDataAsset> onComplete, Action<Action, Error, string> onErrorGUI)
    {
        if (string.IsNullOrEmpty(fileName))
        {
            Debug.LogError("FileName NULL ");

            // An empty name completes at once with an empty id and a null asset, instead of going
            // through the error callback.
            if (onComplete != null) onComplete(string.Empty, null);
            return;
        }
        Action<string, WWW> completeCallback = delegate (string fn, WWW www)
        {
            OnDownloadSkeletonComplete(fn, www, onComplete);
        };

        AssetBundleManager.Instance.StartCoroutine(WWWService.FetchLocalResource(fileName, completeCallback, onErrorGUI, true));
    }

    private static void OnDownloadSkeletonComplete(string id, WWW www, Action<string, SkeletonDataAsset> callback)
    {
        AssetBundleManager.Instance.StartCoroutine(OnDownloadSkeletonCompleteInternal(id, www, callback));
    }

    private static IEnumerator OnDownloadSkeletonCompleteInternal(string id, WWW www, Action<string, SkeletonDataAsset> callback)
    {
        AssetBundle bundle = www.assetBundle;
        // A missing bundle, or a main asset of another type, yields null, which is still passed to
        // the callback.
        SkeletonDataAsset skeletonData = bundle != null ? bundle.mainAsset as SkeletonDataAsset : null;
        if (skeletonData != null)
        {
            skeletonData.Preload();
        }

        // Unload(false) frees the bundle but keeps objects already loaded from it, so the
        // preloaded asset survives.
        if (bundle != null)
            bundle.Unload(false);
        yield return null;

        if (callback != null) callback(id, skeletonData);

        // Runs after the callback, so the caller receives the asset before the WWW is removed.
        WWWService.RemoveCompletedWWW(www);
    }
}
