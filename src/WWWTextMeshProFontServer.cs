/*
 * Loads a TextMeshPro font asset from an asset bundle, fetched either as a server resource or as a
 * local streaming-asset file, and passes it to a callback along with the resource id. Both entry
 * points run the fetch as a coroutine on the AssetBundleManager instance. Each routes the finished
 * WWW into a second coroutine that extracts the font, calls back and releases the bundle.
 */
using UnityEngine;
using System.Collections;
using AppData;
using System;

public class WWWTextMeshProFontServer
{
    public WWWTextMeshProFontServer()
    {

    }

    public static void GetTextMeshProFont(
        MasterResource dlResource,
        Action<string, TMPro.TMP_FontAsset> onComplete,
        Action<Action, Error, string> onErrorGUI)
    {
        // Adapts the fetch callback so the finished WWW reaches the font extraction along with the
        // caller's onComplete.
        var callback = new Action<string, WWW>((fn, www) => OnDownloadTextMeshProFontComplete(fn, www, onComplete));
        AssetBundleManager.Instance.StartCoroutine(WWWService.FetchResource(dlResource, callback, onErrorGUI));
    }

    public static void GetTextMeshProFontStreamingAsset(
        string fileName,
        Action<string, TMPro.TMP_FontAsset> onComplete,
        Action<Action, Error, string> onErrorGUI)
    {
        // With an empty file name nothing is fetched, and onComplete is called with an empty id
        // and a null font.
        if (string.IsNullOrEmpty(fileName))
        {
            Debug.LogError("FileName NULL ");
            if (onComplete != null)
                onComplete(string.Empty, null);
            return;
        }

        var callback = new Action<string, WWW>((fn, www) => OnDownloadTextMeshProFontComplete(fn, www, onComplete));
        AssetBundleManager.Instance.StartCoroutine(WWWService.FetchLocalResource(fileName, callback, onErrorGUI, true));
    }

    private static void OnDownloadTextMeshProFontComplete(string id, WWW www, Action<string, TMPro.TMP_FontAsset> callback)
    {
        AssetBundleManager.Instance.StartCoroutine(OnDownloadTextMeshProFontCompleteInternal(id, www, callback));
    }

    private static IEnumerator OnDownloadTextMeshProFontCompleteInternal(string id, WWW www, Action<string, TMPro.TMP_FontAsset> callback)
    {
        AssetBundle bundle = www.assetBundle;
        TMPro.TMP_FontAsset fontAsset = null;

        // Font chosen in order: the bundle's main asset, then the first named asset in the bundle,
        // then the TMP default font.
        if (bundle.mainAsset != null)
        {
            fontAsset = bundle.mainAsset as TMPro.TMP_FontAsset;
        }

        if (fontAsset == null)
        {
            string[] assets = bundle.GetAllAssetNames();
            if (assets.Length > 0)
                fontAsset = bundle.LoadAsset<TMPro.TMP_FontAsset>(assets[0]);
        }

        if (fontAsset == null)
        {
            fontAsset = TMPro.TMP_Settings.defaultFontAsset;
        }

        // Waits one frame before calling back.
        yield return null;

        if (callback != null)
            callback(id, fontAsset);

        // Unload(false) frees the bundle but keeps loaded assets, so the font passed to the
        // callback stays usable; the WWW is then passed to WWWService.RemoveCompletedWWW.
        bundle.Unload(false);
        WWWService.RemoveCompletedWWW(www);
    }
}
