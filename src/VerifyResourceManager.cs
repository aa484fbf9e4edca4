/*
 * Makes sure a monster's resource files are present, downloading missing ones before continuing.
 * VerifyMonster collects the monster's resources with the animation first and passes them to
 * Verify. Verify drops those already present and, if any remain, runs FetchResource as a coroutine
 * on Loom. FetchResource repeats the fetch until onDone fires, pausing after each error until the
 * error dialog's callback or a queued Loom action releases it. It then calls onComplete.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using AppData;
using BriteLix;
using UnityEngine;

public class VerifyResourceManager
{
    public static List<MasterResource> ListDownloadAsyncResource = null;
	public static List<MasterResource> ListMissResource;
	private static VerifyResourceManager _instance;

	protected VerifyResourceManager() { }

	public static VerifyResourceManager Instance {
		get {
			if (_instance == null)
				_instance = new VerifyResourceManager();
			return _instance;
		}
	}

	private void Verify(List<MasterResource> resourcesNeedToVerify, Action onComplete)
	{
		// Until the tutorial is finished nothing is checked, and onComplete runs at once.
		if (!TutorialManager.IsFinishTutorial) {
			if (onComplete != null)
				onComplete();
			return;
		}
		// Iterates backward so that RemoveAt does not shift entries still to be visited. This
		// changes the caller's list.
		for (var i = resourcesNeedToVerify.Count - 1; i >= 0; --i) {
			var resource = resourcesNeedToVerify[i];
			if (PathHelper.MasterResourceExists(resource))
				resourcesNeedToVerify.RemoveAt(i);
		}

		//check empty
		if (resourcesNeedToVerify.Count == 0) {
			if (onComplete != null)
				onComplete();
			return;
		}

		//Trigger update
		Loom.Current.StartCoroutine(FetchResource(resourcesNeedToVerify, onComplete));
    }
    private IEnumerator FetchResource(List<MasterResource> resourcesNeedToVerify, Action onComplete)
    {
        // A null onComplete means no loading or error UI, so errors wait on Loom.QueueOnMainThread
        // instead of a dialog.
        var canShowUI = onComplete != null;
        var didDone = false;
        do
        {
            // Set before each fetch and cleared by onDone, the dialog callback or the queued
            // action, which releases the wait loop below.
            var waiteUserClick = false;
            Action onErrorFetch = () =>
            {
                waiteUserClick = true;
                if (canShowUI)
                {
                    SceneManager.Instance.HideLoading();
                    SceneManager.Instance.ShowApiError((int)Error.CONNECTION, (args) =>
                    {
                        waiteUserClick = false;
                    });
                }
                else
                {
                    Loom.QueueOnMainThread(() =>
                    {
                        waiteUserClick = false;
                    }, 10f);
                }
            };
            Action onDone = () =>
            {
                SceneManager.Instance.HideLoading();
                Logger.Log("Fetch Done");
                didDone = true;
                waiteUserClick = false;
            };
            if (canShowUI)
                SceneManager.Instance.ShowLoading();


            waiteUserClick = true;
            yield return ResourceService.FetchResourceWithoutWaite(resourcesNeedToVerify, onDone, onErrorFetch);

            // Checks once per frame until a callback clears the flag.
            while (waiteUserClick)
                yield return null;
        }
        while (!didDone);
        if (onComplete != null)
            onComplete();
    }

    public void VerifyMonster(UserMonster monster, Action onComplete)
    {
        var monsterCRUD = CRUDFactory.GetCRUDByModel<MasterMonster>();
        // The result is used without a check, so a null from FindById throws at
        // theMonster.AnimationId.
        var theMonster = monsterCRUD.FindById(monster.MonsterId);
        var listResourceId = new ResourceMission1To5().FromMonster(theMonster, false);
        // Moves the animation id to index 0; Remove does nothing if the id was not in the list.
        if (!string.IsNullOrEmpty(theMonster.AnimationId))
        {
            listResourceId.Remove(theMonster.AnimationId);
            listResourceId.Insert(0, theMonster.AnimationId);
        }
        var listResource = SyncViewModel.GetListResourceFromIds(listResourceId);
        Verify(listResource, onComplete);
    }
}
