/*
 * Starts a server data sync from a MonoBehaviour and keeps a second sync from starting while one
 * is running. `IsSyncing` is set before `ServerDataService.Sync` starts and is cleared again by
 * either its completion callback or its error callback.
 */
using UnityEngine;
using System.Collections;
using System;

public class RootSceneContext : MonoBehaviour
{
    /// <summary>
    /// While this is true, new `SyncServerData` calls do nothing. It only goes back to false
    /// through the sync's completion or error callback.
    /// </summary>
    private bool IsSyncing = false;
    public RootSceneContext()
    {
    }

    public void ClearCache()
    {
        SceneManager.Instance.ShowMessageDialog("Error!", "ClearAllResource In RootSceneContext.ClearCache() !!");
        SceneManager.Instance.ClearCache();
    }

    public void SyncServerData()
    {
        StartCoroutine(SyncServerDataInternal());
    }

    private IEnumerator SyncServerDataInternal()
    {
        if (!IsSyncing)
        {
            IsSyncing = true;
            Action onComplete = () =>
            {
                Logger.LogMe(string.Empty);
                IsSyncing = false;
            };

            Action<Action, Error> onError = (res, er) =>
            {
                Logger.LogMe(string.Empty);
                IsSyncing = false;
            };

            // Logs progress only. For example, item 3 of 10 in segment 1 logs "3/10,
            // currentSegment: 1".
            Action<long, long, int, int> onUpdate = (currentItem, totalItem, currentSegment, totalSegment) =>
            {
                Logger.LogMe(string.Format("{0}/{1}, currentSegment: {2}", currentItem, totalItem, currentSegment));
            };

            yield return StartCoroutine(ServerDataService.Sync(onComplete, onError, onUpdate));
        }
    }
}
