using System;
using System.Collections;
using System.Collections.Generic;
using AppData;
using BriteLix;
using UnityEngine;

/// <summary>
/// Loads skill assets whose MasterResource lists dependencies (DependencyList): the dependency bundles
/// are loaded first and kept loaded, since the skill prefab uses assets from them, then the skill's own
/// bundle gives the prefab. DestroyAsset unloads everything kept, when the scenes' caches are cleared.
/// </summary>
public class DependenciesV3 : Singleton<DependenciesV3>
{
    /// <summary>Dependency bundles kept loaded, by resource id.</summary>
    private readonly Dictionary<string, AssetBundle> dictDependency = new Dictionary<string, AssetBundle>();

    /// <summary>Resource ids whose bundle is being fetched now, so a second request waits for the first.</summary>
    private readonly HashSet<string> loadingIds = new HashSet<string>();

    /// <summary>Skill prefabs already taken from their bundles, by resource id.</summary>
    private readonly Dictionary<string, GameObject> dictCachePrefab = new Dictionary<string, GameObject>();

    /// <summary>
    /// Loads the dependencies of the resource, then the resource's prefab, and hands the prefab to
    /// callBack (null when it cannot be loaded). The callback is not called when a download never ends.
    /// </summary>
    public void LoadSkillAsset(MasterResource resource, Action<GameObject> callBack)
    {
        if (resource == null)
        {
            Debug.LogError("DependenciesV3.LoadSkillAsset - MasterResource NULL");
            Battle.ActionUtils.Exec(callBack, null);
            return;
        }
        StartCoroutine(LoadSkillAssetRoutine(resource, callBack));
    }

    IEnumerator LoadSkillAssetRoutine(MasterResource resource, Action<GameObject> callBack)
    {
        GameObject prefab;
        if (dictCachePrefab.TryGetValue(resource.Id, out prefab) && prefab != null)
        {
            Battle.ActionUtils.Exec(callBack, prefab);
            yield break;
        }

        if (resource.DependencyList != null)
        {
            var crud = CRUDFactory.GetCRUDByModel<MasterResource>();
            foreach (var dependency in resource.DependencyList)
            {
                if (dependency == null || string.IsNullOrEmpty(dependency.Id))
                {
                    continue;
                }
                while (loadingIds.Contains(dependency.Id))
                {
                    yield return null;
                }
                AssetBundle kept;
                if (dictDependency.TryGetValue(dependency.Id, out kept) && kept != null)
                {
                    continue;
                }
                MasterResource dependencyResource = crud.FindById(dependency.Id);
                if (dependencyResource == null)
                {
                    Debug.LogError("DependenciesV3 - no master resource for dependency " + dependency.Id + " of " + resource.Id);
                    continue;
                }
                AssetBundle bundle = null;
                yield return StartCoroutine(LoadBundle(dependencyResource, b => bundle = b));
                if (bundle != null)
                {
                    dictDependency[dependency.Id] = bundle;
                }
            }
        }

        AssetBundle mainBundle = null;
        yield return StartCoroutine(LoadBundle(resource, b => mainBundle = b));
        prefab = null;
        if (mainBundle != null)
        {
            prefab = mainBundle.mainAsset as GameObject;
            // The prefab stays alive; only the bundle's compressed data is freed.
            mainBundle.Unload(false);
        }
        if (prefab != null)
        {
            dictCachePrefab[resource.Id] = prefab;
        }
        else
        {
            Debug.LogError("DependenciesV3 - no prefab in resource " + resource.Id);
        }
        Battle.ActionUtils.Exec(callBack, prefab);
    }

    /// <summary>Fetches one resource's bundle (from the device, else downloaded) and waits for it.</summary>
    IEnumerator LoadBundle(MasterResource resource, Action<AssetBundle> onLoaded)
    {
        bool isDone = false;
        AssetBundle bundle = null;
        loadingIds.Add(resource.Id);
        Action<string, WWW> onComplete = (id, www) =>
        {
            if (www != null)
            {
                bundle = www.assetBundle;
                WWWService.RemoveCompletedWWW(www);
            }
            isDone = true;
        };
        Action<Action, Error, string> onError = (retry, error, message) =>
        {
            Debug.LogError("DependenciesV3 - error load resource " + resource.Id + " -- " + message);
            isDone = true;
        };
        yield return StartCoroutine(WWWService.FetchResource(resource, onComplete, onError));
        while (!isDone)
        {
            yield return null;
        }
        loadingIds.Remove(resource.Id);
        onLoaded(bundle);
    }

    /// <summary>
    /// Stops the loads in progress, unloads the kept dependency bundles with their assets, forgets the
    /// cached prefabs and then calls callBack.
    /// </summary>
    public void DestroyAsset(Action callBack)
    {
        StopAllCoroutines();
        loadingIds.Clear();
        foreach (var bundle in dictDependency.Values)
        {
            if (bundle != null)
            {
                bundle.Unload(true);
            }
        }
        dictDependency.Clear();
        dictCachePrefab.Clear();
        if (callBack != null)
        {
            callBack();
        }
    }
}
