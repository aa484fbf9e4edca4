/*
 * Every 15 seconds, while a scene state exists and it is not the battle scene, starts a server
 * sync. The loop begins in Awake and runs for the life of the object. A tick that finds no state,
 * or the battle scene, is skipped, and the next check comes 15 seconds later.
 */
using System;
using UnityEngine;
using System.Collections;

public class SyncDataInterval : MonoBehaviour
{
    private void Awake()
    {
        StartCoroutine(SyncData());
    }

    IEnumerator SyncData()
    {
        while (true)
        {
            yield return new WaitForSeconds(15f);

            if(SceneManager.Instance.CurrentState != null && SceneManager.Instance.CurrentState.ContextEnum != ContextEnum.SCENE_BATTLE)
            {
                Logger.Log("SyncServerData");
                StopCoroutine("SyncServerData");
                StartCoroutine(SyncServerData());
            }
        }
    }

    IEnumerator SyncServerData()
    {
        // The completion, error and progress callbacks do nothing, so this sync ignores the
        // results, failures and progress reported by ServerDataService.Sync.
        Action onComplete = () => { };
        Action<Action, Error> onError = (res, er) => { };
        Action<long, long, int, int> onUpdate = (currentItem, totalItem, currentSegment, totalSegment) => { };
        yield return StartCoroutine(ServerDataService.Sync(onComplete, onError, onUpdate));
    }

}
