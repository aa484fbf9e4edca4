/*
 * Loads Unity asset bundles and hands the caller the bundle's main asset, either as a GameObject
 * or as a preloaded Spine SkeletonDataAsset. The source is either a master resource fetched by
 * WWWService.FetchResource or a local file read by FetchLocalResource. Each public method starts
 * the fetch coroutine on the given MonoBehaviour, falling back to AssetBundleManager.Instance. The
 * fetch's completion callback starts a second coroutine that extracts the main asset and unloads
 * the bundle but keeps the loaded objects. That coroutine then waits one frame, calls back and
 * releases the WWW through WWWService.RemoveCompletedWWW.
 */
using System.Collections;
using UnityEngine;

public class WWWAssetBundleService
{
    public static void GetAssetBundleObject (AppData.MasterResource dlResource, System.Action<string, GameObject> onComplete, System.Action<System.Action, Error, string> onErrorGUI, MonoBehaviour behaviour = null)
    {
        // A null resource ends here with an empty id and a null object rather than an error
        // callback, so the caller sees a finished load that produced nothing.
        if (dlResource == null) {
            Debug.LogError ("GetAssetBundleObject - MasterResource NULL ");
            onComplete (string.Empty, null);
            return;
        }

        // Coroutines need a live MonoBehaviour host; without one the shared AssetBundleManager
        // instance runs them.
        if (behaviour == null)
            behaviour = AssetBundleManager.Instance;

        System.Action<string, WWW> callback = (id, www) => {
            OnDownloadObjectComplete (id, www, onComplete, behaviour);
        };

        behaviour.StartCoroutine (WWWService.FetchResource (dlResource, callback, onErrorGUI));
    }

    public static void GetAssetBundleObjectStreamingAsset (string fileName, System.Action<string, GameObject> onComplete, System.Action<System.Action, Error, string> onErrorGUI, MonoBehaviour behaviour = null)
    {
        if (string.IsNullOrEmpty (fileName)) {
            Debug.LogError ("FileName NULL ");
            onComplete (string.Empty, null);
            return;
        }

        if (behaviour == null)
            behaviour = AssetBundleManager.Instance;

        System.Action<string, WWW> callback = (id, www) => {
            OnDownloadObjectComplete (id, www, onComplete, behaviour);
        };

        behaviour.StartCoroutine (WWWService.FetchLocalResource (fileName, callback, onErrorGUI));
    }

    static void OnDownloadObjectComplete (string id, WWW www, System.Action<string, GameObject> callback, MonoBehaviour behaviour)
    {
        // The host is checked again because a behaviour captured when the request started may have
        // been destroyed by the time the download finishes, and Unity's == reports destroyed
        // objects as null.
        if (behaviour == null)
            behaviour = AssetBundleManager.Instance;
        behaviour.StartCoroutine (OnDownloadObjectCompleteInternal (id, www, callback));
    }

    static IEnumerator OnDownloadObjectCompleteInternal (string id, WWW www, System.Action<string, GameObject> callback)
    {
        var bundle = www.assetBundle;
        GameObject go = null;
        if (bundle != null) {
            go = bundle.mainAsset as GameObject;
            // Unload(false) releases the bundle itself but keeps objects already loaded from it,
            // so go stays usable after this line.
            bundle.Unload (false);
        }

        yield return null;

        if (callback != null) {
            callback (id, go);
        }

        // Disposes the WWW and lowers WWWService's in-flight counter; this runs after the
        // callback, so the WWW stays alive while the asset is handed over.
        WWWService.RemoveCompletedWWW (www);
    }

    //==================GET SPINE OBJECT - SPINE.SkeletonData==========================
    public static void GetSkeletonDataAsset (AppData.MasterResource dlResource, System.Action<string, SkeletonDataAsset> onComplete, System.Action<System.Action, Error, string> onErrorGUI, MonoBehaviour behaviour = null)
    {
        // Unlike GetAssetBundleObject, there is no null check on dlResource here; FetchResource
        // reports a null resource through onErrorGUI as Error.INVALID_DATA.
        if (behaviour == null)
            behaviour = AssetBundleManager.Instance;


        System.Action<string, WWW> callback = (fn, www) => {
            OnDownloadSkeletonComplete (fn, www, onComplete, behaviour);
        };

        behaviour.StartCoroutine (WWWService.FetchResource (dlResource, callback, onErrorGUI));
    }

    public static void GetSkeletonStreamingAsset (string fileName, System.Action<string, SkeletonDataAsset> onComplete, System.Action<System.Action, Error, string> onErrorGUI, MonoBehaviour behaviour = null)
    {
        if (string.IsNullOrEmpty (fileName)) {
            Debug.LogError ("FileName NULL ");
            // Here onComplete is checked for null before the empty-name result is reported.
            if (onComplete != null) {
                onComplete (string.Empty, null);
            }
            return;
        }

        if (behaviour == null)
            behaviour = AssetBundleManager.Instance;


        System.Action<string, WWW> callback = (fn, www) => {
            OnDownloadSkeletonComplete (fn, www, onComplete, behaviour);
        };

        behaviour.StartCoroutine (WWWService.FetchLocalResource (fileName, callback, onErrorGUI));
    }

    static void OnDownloadSkeletonComplete (string id, WWW www, System.Action<string, SkeletonDataAsset> callback, MonoBehaviour behaviour)
    {
        if (behaviour == null)
            behaviour = AssetBundleManager.Instance;
        behaviour.StartCoroutine (OnDownloadSkeletonCompleteInternal (id, www, callback));
    }

    /// <summary>
    /// A WWW without a valid asset bundle hands the callback a null skeleton.
    /// </summary>
    static IEnumerator OnDownloadSkeletonCompleteInternal (string id, WWW www, System.Action<string, SkeletonDataAsset> callback)
    {
        var bundle = www.assetBundle;
        var skeletonDataAsset = bundle != null ? bundle.mainAsset as SkeletonDataAsset : null;
        if (skeletonDataAsset != null) {
            // Preload runs while the bundle is still loaded, before Unload(false) below.
            skeletonDataAsset.Preload ();
        }

        if (bundle != null)
            bundle.Unload (false);

        yield return null;

        if (callback != null) {
            callback (id, skeletonDataAsset);
        }


        WWWService.RemoveCompletedWWW (www);
    }

}
