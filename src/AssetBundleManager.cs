/*
 * Loads game assets by resource id and caches them: prefabs, Spine skeleton data, gacha skeletons
 * and one TextMeshPro font. Each public Load method answers from its cache in the same call when
 * it can. Otherwise it starts a coroutine that looks the id up in the MasterResource table,
 * chooses a bundle download, the dependency loader or streaming assets, and then waits for the
 * completion or error delegate before calling back. Skeleton and gacha loads merge concurrent
 * requests for one id by chaining callbacks per id, so only the first request reaches the service.
 * Awake builds a map from material name to shader name out of two JSON text resources, and the
 * Destroy and Clear methods release cached objects with their materials, atlases and JSON.
 */
#define LOGGER
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.Events;
using Spine.Unity;
using Spine;
using Battle;
using AppData;

public class AssetBundleManager : BriteLix.Singleton<AssetBundleManager> {

	#region Field
	/// <summary>
	/// Set by the font load's completion delegate; once it is non-null, LoadTextMeshProFont hands
	/// it back for any resource id without loading.
	/// </summary>
	public TMPro.TMP_FontAsset tmpCache;

	/// <summary>
	/// Keyed by resource id. An entry whose object has been destroyed compares equal to null, and
	/// wLoadPrefab then reloads it instead of returning it.
	/// </summary>
	private Dictionary<string, GameObject> dictCachePrefab = new Dictionary<string, GameObject> ();
	/// <summary>
	/// Filled only by wLoadSkeleton, and only when isCache is true and the loaded data is non-null.
	/// </summary>
	private Dictionary<string, SkeletonDataAsset> dictCacheSkeleton = new Dictionary<string, SkeletonDataAsset> ();
	/// <summary>
	/// Materials registered through CacheMaterial, each held once, and destroyed together by
	/// ClearMaterial.
	/// </summary>
	private List<Material> listCacheMaterial = new List<Material> ();

	private bool _isLoading;

	/// <summary>
	/// Polled every frame by load(); this class only reads it, so waiters are released when other
	/// code sets it.
	/// </summary>
	public bool isLoadDone;
	#endregion

	/// <summary>
	/// Kept apart from dictCacheSkeleton, filled by the gacha load path and emptied only by the
	/// clearSkeletonGacha overloads.
	/// </summary>
	Dictionary<string, SkeletonDataAsset> dictGachaSkeleton = new Dictionary<string, SkeletonDataAsset> ();

	/// <summary>
	/// Maps a material name to a shader name for GetShaderName; filled once in Awake.
	/// </summary>
	Dictionary<string, string> dictShaderInfo = new Dictionary<string, string> ();

	private void Awake (){
		// Order matters: fixshader is read first, so an entry in fixshader3 with the same name
		// overwrites it.
		CreateDictShaderInfo (Resources.Load<TextAsset> ("fixshader").text);
		CreateDictShaderInfo (Resources.Load<TextAsset> ("fixshader3").text);
	}

	void CreateDictShaderInfo (string text){
		// Parses with JsonUtility. Each node maps its name to its shaderName, and the indexer
		// assignment makes a duplicate name overwrite the earlier entry instead of throwing.
		FixShaderInfo listInfo = JsonUtility.FromJson<FixShaderInfo> (text);
		foreach (FixShaderInfoElement node in listInfo.arrayNode) {
			string name = node.name;
			string shaderName = node.shaderName;
			dictShaderInfo [name] = shaderName;
		}
	}

	/// <summary>
	/// A name that no loaded file lists gets "Particles/Additive".
	/// </summary>
	public string GetShaderName (string matName) {
		if (dictShaderInfo.ContainsKey (matName))
			return dictShaderInfo [matName];
		return "Particles/Additive";
	}

	public void CacheMaterial (Material mat) {
		// The Contains check keeps a material from being listed twice, so ClearMaterial never
		// destroys the same one twice.
		if (!listCacheMaterial.Contains (mat))
			listCacheMaterial.Add (mat);
	}
	public void ClearMaterial () {
        foreach (Material m in listCacheMaterial) {
            // Every registered material is destroyed first, then the list is emptied, then Unity
            // is asked to unload assets nothing references any more.
            DestroyImmediate(m);
        }
        listCacheMaterial.Clear();
		Resources.UnloadUnusedAssets ();	
	}

	#region Property
	public static AssetBundleManager Instance {
		// Casts the base singleton's stored instance; the setter replaces that shared instance.
		get { return (AssetBundleManager)mInstance; }
		set { mInstance = value; }
	}
	#endregion

	/// <summary>
	/// Each running copy raises the shared waitFrame counter first and waits that many
	/// end-of-frames plus one. Example: with nothing else running, waitFrame goes from 0 to 1,
	/// frame starts at 1, and the loop waits twice (frame 1, then 0) before lowering the counter
	/// again.
	/// </summary>
	private IEnumerator RamdomWait () {
		waitFrame++;
		int frame = waitFrame;
		while (frame >= 0) {
			yield return new WaitForEndOfFrame ();
			frame--;
			_isLoading = true;
		}
		waitFrame--;
	}

	#region Prefab

	/// <summary>
	/// Static, so it is shared by every running RamdomWait.
	/// </summary>
	private static int waitFrame = 0;

	/// <summary>
	/// just get info from Database 
	/// </summary>
	/// <param name="resourceId">Resource identifier.</param>
	/// <param name="callBack">Call back.</param>
	public void LoadPrefab (string resourceId, Action<GameObject> callBack = null,MonoBehaviour behaviour = null) {
        // An empty or null id never starts a coroutine; the callback gets null in the same call.
        if (string.IsNullOrEmpty (resourceId)) {
			if(callBack!=null)
				callBack (null);
			return;
		}

		GameObject gameObj;
		// A cache hit calls back in the same call, before LoadPrefab returns.
		if (dictCachePrefab.TryGetValue (resourceId, out gameObj)) {
			if(callBack!=null)
				callBack (gameObj);
			return;
		}

		try {
			
			// The coroutine runs on the given behaviour, so it stops with that object; without one
			// it runs on this manager.
			if(behaviour == null)
				behaviour = this;
			
			behaviour.StartCoroutine (wLoadPrefab (resourceId, callBack,null));
		} catch (Exception ex) {
			if (callBack != null) 
				callBack (null);
			
			throw new Exception ("Failed Load Prefab: Resource Id => " + resourceId,ex);
		}
	
	}

	/// <summary>
	/// Has two ways in: the id is not cached, or it is cached but its object was destroyed. Both
	/// issue the same request, then poll isDone once per frame until a delegate sets it.
	/// </summary>
	IEnumerator wLoadPrefab (string resourceId, Action<GameObject> callBack = null,MonoBehaviour behaviour = null) {
		float startTime = Time.realtimeSinceStartup;
		CRUD<MasterResource> crud = CRUDFactory.GetCRUDByModel<MasterResource> ();
		GameObject loadedPrefab = null;
		bool isDone = false;

		if (!dictCachePrefab.ContainsKey (resourceId)) {
			// The id "0" means no resource: the callback gets null with no error message.
			if (resourceId.Equals ("0")) {
				ActionUtils.Exec (callBack, null);
				yield break;
			}
			// The lookup picks the source: a record with no dependencies is fetched as a bundle,
			// one with dependencies goes through DependenciesV3, and an id with no record is read
			// from streaming assets.
			MasterResource masterRes = crud.FindById (resourceId);
			// Shaders are fixed before caching, so the cached prefab is stored with its materials
			// already fixed. isDone is set even when o is null, so the waiting loop still ends.
			Action <string, GameObject>  onComplete = delegate (string str, GameObject o) {
				if (o != null) {
					GameUtil.FixMaterialShader (o);
					loadedPrefab = o;
					
					// LoadPrefab does not merge concurrent requests, so another load for the same
					// id may already have cached it; the indexer branch overwrites instead of
					// letting Add throw.
					if (!dictCachePrefab.ContainsKey (resourceId)) {
						dictCachePrefab.Add (resourceId, o);
					} else {
						dictCachePrefab [resourceId] = o;
					}
				}
				isDone = true;
			};
			Action<Action, Error, string> onErrorGetResGui = delegate(Action a, Error e, string err) {
				// The error path leaves loadedPrefab null, so the player sees this message and then the
				// null-object message below.
				isDone = true;
				ShowMsgError (string.Format ("Error load resource {0} -- Err {1} -- {2}", resourceId, err, Battle.TeamExt.Detail (Ref.Battle ())));
			};
			if (masterRes != null) {
				if(masterRes.DependencyList.Count<=0)
					WWWAssetBundleService.GetAssetBundleObject (masterRes, onComplete, onErrorGetResGui,behaviour);
				else
					DependenciesV3.Instance.LoadSkillAsset(masterRes, (prefab) => {
						onComplete(masterRes.Id, prefab);
					});
			} else {
				WWWAssetBundleService.GetAssetBundleObjectStreamingAsset(resourceId, onComplete, onErrorGetResGui,behaviour); 
			}

		} else {
			//wait chỗ load cũ object bị destroy 
			// => cache lại object => thì complete
			if (dictCachePrefab [resourceId] != null) {
				// The cached object is still alive, so no request is made and the wait below ends
				// at once.
				loadedPrefab = dictCachePrefab [resourceId];
				isDone = true;
			} else {
				//loadedPrefab became destroy jump to here reload loadedPrefab
				if (resourceId.Equals ("0")) {
					ActionUtils.Exec (callBack, null);
					yield break;
				}
				// Same lookup and the same three sources as the uncached branch; only a destroyed
				// cache entry gets here.
				MasterResource masterRes = crud.FindById (resourceId);
				Action <string , GameObject>  onComplete = delegate (string str, GameObject o) {
					if (o != null) {
						GameUtil.FixMaterialShader (o);
						loadedPrefab = o;
						
						if (!dictCachePrefab.ContainsKey (resourceId)) {
							dictCachePrefab.Add (resourceId, o);
						} else {
							dictCachePrefab [resourceId] = o;
						}
					}
					isDone = true;
				};
				Action<Action, Error, string> onErrorGetResGui = delegate(Action a, Error e, string err) {
					isDone = true;
					ShowMsgError (string.Format ("Error load resource {0} -- Err {1} -- {2}", resourceId, err, Battle.TeamExt.Detail (Ref.Battle ())));
				};
				if (masterRes != null) {
					if (masterRes.DependencyList.Count <= 0)
						WWWAssetBundleService.GetAssetBundleObject (masterRes, onComplete, onErrorGetResGui,behaviour);
					else
						DependenciesV3.Instance.LoadSkillAsset(masterRes, (prefab) => {
							onComplete(masterRes.Id, prefab);
						});
				} else {
					WWWAssetBundleService.GetAssetBundleObjectStreamingAsset(resourceId, onComplete, onErrorGetResGui,behaviour); 
				}
			}
		}

		//wait chỗ load về object
		while (!isDone)
			yield return null;

		// A failed load reaches this point with loadedPrefab null; the error is shown and the
		// callback still runs, with null.
		if (loadedPrefab == null) {
			ShowMsgError (string.Format ("wLoadPrefab Null Obj : Resource Id => {0} -- {1}",resourceId,Battle.TeamExt.Detail(Ref.Battle()))); 
		}
		ActionUtils.Exec (callBack, loadedPrefab);
	}
	#endregion

	#region Skeleton
	/// <summary>
	/// just get info from Database 
	/// </summary>
	/// <param name="resourceId">Resource identifier.</param>
	/// <param name="callBack">Call back.</param>
	public void LoadSkeleton (string resourceId, Action<SkeletonDataAsset> callBack = null, bool isCache = true, MonoBehaviour behaviour = null, bool iAsync = false) {
		if (string.IsNullOrEmpty (resourceId)) {
			if(callBack!=null)callBack (null);
			// Empty ids are rejected before any coroutine starts, and the callback gets null in
			// the same call.
			Debug.LogError ("NUll resource id");
			return;
		}

		SkeletonDataAsset skeletonDataAsset;
		if (dictCacheSkeleton.TryGetValue (resourceId, out skeletonDataAsset)) {
			// A cached asset that has since been destroyed compares equal to null; it is still
			// handed back, with an error logged.
			if (skeletonDataAsset == null) {
				Debug.LogError ("NUll resource id");
			}
			if(callBack!=null)callBack (skeletonDataAsset);
			return;
		}

		try {
			if(behaviour == null)
				behaviour = this;
			// Unlike LoadPrefab, behaviour is also passed into the coroutine, so the service
			// request runs on it.
			behaviour.StartCoroutine(wLoadSkeleton(resourceId, callBack, isCache, behaviour, iAsync));
		} catch (Exception ex) {
			if (callBack != null) 
				callBack (null);
			throw new Exception ("Failed Load Skeleton: " + resourceId,ex);
		}
	}

	/// <summary>
	/// Loads the skeleton.
	/// </summary>
	/// <returns>The skeleton.</returns>
	/// <param name="resourceId">Resource identifier.</param>
	/// <param name="callBack">loadCallBack.</param>
	/// <param name="behaviour">Behaviour.</param>
	IEnumerator wLoadSkeleton (string resourceId, Action<SkeletonDataAsset> callBack = null, bool isCache = true, MonoBehaviour behaviour = null, bool iAsync = false) {
		CRUD<MasterResource> crud = CRUDFactory.GetCRUDByModel<MasterResource> ();

		// A cache hit here calls back at once and the coroutine ends without waiting.
		if (dictCacheSkeleton.ContainsKey (resourceId)) {
			var cache = dictCacheSkeleton [resourceId];
			if (cache == null) {
				Debug.LogError ("NUll resource id");
			}
			ActionUtils.Exec (callBack, cache);

		}
		else if (string.IsNullOrEmpty (resourceId) || resourceId.Equals ("0")) {
			ActionUtils.Exec (callBack, null);
			Logger.LogErrorFormat (this, "Null get info resource");
		}else {
			//check dict loading
			if (dictSkeletonLoading.ContainsKey (resourceId)) {
				// Merges requests. Example: if A and B both ask for "12", A's coroutine makes the
				// request, B's callback is chained onto A's delegate and B's coroutine ends here,
				// and both receive the same asset when A's load finishes.
				dictSkeletonLoading [resourceId] += callBack;
			} else {

				dictSkeletonLoading.Add (resourceId, callBack);
				
				bool isDone = false;

				// On failure every chained callback gets null and the id's entry is removed, so a
				// later request starts a fresh load.
				Action<Action, Error, string> onErrorSpine = delegate(Action a, Error e, string err) { 
					Run.ShowMsgError ("Load Ab", "Failed Load Skeleton: " + resourceId);
					if (dictSkeletonLoading.ContainsKey (resourceId)) {
						ActionUtils.Exec (dictSkeletonLoading [resourceId], null);

						dictSkeletonLoading.Remove (resourceId);
					}
					isDone = true;
				};
				Action<string ,SkeletonDataAsset> skeletonComplete = delegate(string str, SkeletonDataAsset skeletonData) { 
					float time = Time.time;
					// With iAsync, ThreadUtil.Run gets the parse step and a follow-up delegate;
					// caching and notifying happen only in the follow-up.
					if (iAsync) {
						ThreadUtil.Run (() => { if (skeletonData != null) skeletonData.LoadSkeleton (); }, delegate {
							// With isCache false the asset still goes to the callbacks but is not
							// kept, so the next LoadSkeleton for this id loads it again.
							if (isCache && !dictCacheSkeleton.ContainsKey (resourceId)) {
								if (skeletonData != null)
									dictCacheSkeleton.Add (resourceId, skeletonData);
							}

							if (dictSkeletonLoading.ContainsKey (resourceId)) {
								ActionUtils.Exec (dictSkeletonLoading [resourceId], skeletonData);

								dictSkeletonLoading.Remove (resourceId);
							}
							isDone = true;
						});
					} else {
						Action afterLoad = delegate() {
							if (dictSkeletonLoading.ContainsKey (resourceId)) {
								ActionUtils.Exec (dictSkeletonLoading [resourceId], skeletonData);
								dictSkeletonLoading.Remove (resourceId);
							}
							isDone = true;
						};
						// The sync path waits 0.05 s, parses and caches, then waits another 0.05 s
						// before notifying, so callbacks come at least about 0.1 s after the data
						// arrives. A request made during the second wait finds the asset already
						// cached.
						LeanTween.delayedCall (0.05f, () => {
							if (skeletonData != null)
								skeletonData.LoadSkeleton ();
							if (isCache && !dictCacheSkeleton.ContainsKey (resourceId)) {
								if (skeletonData != null)
									dictCacheSkeleton.Add (resourceId, skeletonData);
							}
							LeanTween.delayedCall (0.05f, afterLoad);
						});
					}

				};
				// A MasterResource record means a bundle download; without one the id is read from
				// streaming assets.
				MasterResource masterRes = crud.FindById (resourceId);
				if (masterRes != null) {
					WWWAssetBundleService.GetSkeletonDataAsset (masterRes, skeletonComplete, onErrorSpine, behaviour);
				} else {
					WWWAssetBundleService.GetSkeletonStreamingAsset (resourceId, skeletonComplete, onErrorSpine, behaviour); 
				}

				// Only the first requester's coroutine waits here; chained requesters have already
				// returned.
				while (!isDone) {
					yield return null;
				}
			}
		}
	}

	#region Load Resources
	/// <summary>
	/// Load List Object Config have list id asset remove from list after done and Call CallBack when empty all
	/// </summary>
	/// <param name="prefabResourceIds">List Id Prefabs </param>
	/// <param name="skeletonResourceIds">List Id Skeletons</param>
	/// <param name="callBack">Call back.</param>
	public void LoadResources(List<string> prefabResourceIds, List<string> skeletonResourceIds, Action callBack = null) {
		// Already cached and repeated ids are dropped first; callBack runs once every remaining
		// id's load has called back, including loads that failed with null.
		List<string> prefabResourcesToLoad = PrepareListFrefabResources (prefabResourceIds);
		List<string> skeletonResourcesToLoad = PrepareListSkeletonResources (skeletonResourceIds);
		StartCoroutine (wLoadResourcesConcurrently (prefabResourcesToLoad, skeletonResourcesToLoad, callBack));
	}

    public void LoadSkill(List<string> prefabResourcesToLoad, Action callBack = null) {
        // Loads one id at a time: the first id is taken from the caller's list, which is changed
        // in place, and the rest load after it. Example: ["a","b"] loads "a", the list becomes
        // ["b"], "b" loads, and the empty list fires callBack.
        if (prefabResourcesToLoad.Count == 0) {
            ActionUtils.Exec(callBack);
            return;
        }
        string first = prefabResourcesToLoad[0];
        prefabResourcesToLoad.RemoveAt(0);
        StartCoroutine(wLoadResourcesConcurrently(new List<string>() { first }, new List<string>(), () => {
            LoadSkill(prefabResourcesToLoad, callBack);
        }
        ));
    }

    /// <summary>
    /// check if has no need load remove from resources load
    /// </summary>
    /// <returns>The filtered resources.</returns>
    /// <param name="resourcesToLoad">List resources to load.</param>
    List<string> PrepareListSkeletonResources (List<string> skeletonResourcesToLoad) {
		// The HashSet drops both cached ids and repeats; null or empty input gives an empty list.
		// Order follows the HashSet, not the input.
		HashSet<string> hashSkeResourcesToLoad = new HashSet<string> ();
		if (skeletonResourcesToLoad != null && skeletonResourcesToLoad.Count > 0) {
			foreach (string id in skeletonResourcesToLoad) {
				if (dictCacheSkeleton.ContainsKey (id) || hashSkeResourcesToLoad.Contains(id))
					continue;
				hashSkeResourcesToLoad.Add (id);
			}
		}
		return new List<string>(hashSkeResourcesToLoad);
	}

	/// <summary>
	/// check if has no need load remove from resources load
	/// </summary>
	/// <returns>The filtered resources.</returns>
	/// <param name="resourcesToLoad">List resources to load.</param>
	List<string> PrepareListFrefabResources (List<string> prefabResourcesToLoad) {
		// Same filtering as the skeleton list, checked against the prefab cache.
		HashSet<string> hashResourcesToLoad = new HashSet<string> ();
		if (prefabResourcesToLoad != null && prefabResourcesToLoad.Count > 0) {
			foreach (string id in prefabResourcesToLoad) {
				if (dictCachePrefab.ContainsKey (id) || hashResourcesToLoad.Contains(id))
					continue;
				hashResourcesToLoad.Add (id);
			}
		}
		return new List<string>(hashResourcesToLoad);
	}

	IEnumerator wLoadResourcesConcurrently(List<string> prefabResourceIds, List<string> skeletonResourceIds, Action callBack = null) {
		string res = "ResourceIds ";
		prefabResourceIds.ForEach (i => {
			res+=  "" + i + ",";
		});
		string ske = "SkeletonIds ";
		skeletonResourceIds.ForEach (i => {
			ske += "" + i + ",";
		});

		// Each id's own callback removes it from these copies, and the loop below ends when both
		// copies are empty. Callbacks that fire at once, such as cache hits, remove their ids
		// before the loop starts.
		List<string> prefabResourceIdsClone = new List<string> (prefabResourceIds);
		prefabResourceIds.ForEach (r => {
			LoadPrefab (r, obj => {
				// RemoveAll clears every equal entry, so a repeated id counts as done after one
				// callback; a null result also counts as done.
				prefabResourceIdsClone.RemoveAll(s => s.Equals(r));
			});
		});
		List<string> skeletonResourceIdsClone = new List<string>(skeletonResourceIds);
		skeletonResourceIds.ForEach (r => {
				LoadSkeleton (r, obj => {
				skeletonResourceIdsClone.RemoveAll(s => s.Equals(r));
			});
		});
		var startTime = Time.time;
		// Polled once per frame; with two empty lists the callback runs at once, without yielding.
		while (prefabResourceIdsClone.Count > 0 || skeletonResourceIdsClone.Count > 0) {
			var now = Time.time;
			if(now - startTime > 30f){
				string resClone = "ResourceIds ";
				prefabResourceIdsClone.ForEach (i => {
					resClone+=  "" + i + ",";
				});
				string skeClone = "SkeletonIds ";
				skeletonResourceIdsClone.ForEach (i => {
					skeClone += "" + i + ",";
				});
			}
			yield return null;
		}
		ActionUtils.Exec (callBack);
	}
	#endregion

	public bool ContainsKey (string key) {
		// True if the id is cached as a prefab or as a skeleton; gacha skeletons are not checked.
		return dictCachePrefab.ContainsKey (key) || dictCacheSkeleton.ContainsKey (key);
	}

	public void ClearCacheById(string key)
	{
		if (dictCachePrefab.ContainsKey (key)) {
			// The second argument lets DestroyImmediate destroy the asset itself, not just a scene
			// instance.
			DestroyImmediate (dictCachePrefab [key],true);
			dictCachePrefab.Remove (key);
		}
		if (dictCacheSkeleton.ContainsKey (key)) {
			// Goes through DestroySkeleton so the atlases and JSON are released along with the
			// cache entry.
			DestroySkeleton (key);

		}
	}

	public void DestroySkeleton(string skeletonId) {
		if (dictCacheSkeleton.ContainsKey (skeletonId)) {
			// destroySkeletonByAsset releases the asset's parts; this method then removes the
			// entry.
			SkeletonDataAsset dataAsset = dictCacheSkeleton [skeletonId];
			destroySkeletonByAsset (dataAsset);
			dictCacheSkeleton.Remove (skeletonId);
		}
	}

	public void DestroyUnusedSkeleton(List<string> listUsedSkeletons){
		// Keys are gathered first because removing from a Dictionary while enumerating it throws
		// InvalidOperationException.
		List<string> listCacheUnused = new List<string> ();
		foreach (var cacheEntry in dictCacheSkeleton) {
			if (!listUsedSkeletons.Contains(cacheEntry.Key)) {
				listCacheUnused.Add (cacheEntry.Key);
			}
		}
		foreach (var resourceId in listCacheUnused) {
			DestroySkeleton (resourceId);
		}
	}

	/// <summary>
	/// Destroy cache objects immediate data.
	/// </summary>
	public void ClearImmediateCache () {
		// Empties both the prefab and skeleton caches; materials and gacha skeletons are left
		// alone.
		DestroyImmediateCachePrefab ();
		DestroyImmediateCacheSkeleton ();
	}
	/// <summary>
	/// Destroy cache objects .
	/// </summary>
	public void DestroyImmediateCachePrefab () {
		
		foreach (KeyValuePair<string, GameObject> item in dictCachePrefab) {
			GameObject prefab = item.Value;
			if (prefab != null) {
                DestroyImmediate (prefab,true);
				prefab = null;
			}
		}

		// Cleared after the loop; removing entries inside the foreach would throw.
		dictCachePrefab.Clear ();
	}
	/// <summary>
	/// Destroy skeleton cache.
	/// </summary>
	public void DestroyImmediateCacheSkeleton () {
		
		foreach (KeyValuePair<string, SkeletonDataAsset> item in dictCacheSkeleton) {
			SkeletonDataAsset dataAsset = item.Value;
			// Destroys each atlas's materials, then the data asset itself. Atlases are not
			// disposed and the JSON is not destroyed here.
			AtlasAsset[] atlasAsset = dataAsset.atlasAssets;

			//destroy material
			for (int i = 0; i < atlasAsset.Length; i++) {
				for (int j = 0; j < atlasAsset [i].materials.Length; j++) {
					DestroyImmediate (atlasAsset [i].materials [j],true);
				}
			}

			if (dataAsset != null) {
				DestroyImmediate (dataAsset,true);
				dataAsset = null;
			}
		}

		dictCacheSkeleton.Clear ();
	}
	/// <summary>
	/// Clears the texture skeleton.
	/// </summary>
	/// <param name="go">Go.</param>
	public void ClearTextureSkeleton (GameObject go,bool isDestroy = true) {
		if (go == null) return;
		// Unloads the main texture of every material on the object's MeshRenderer, then destroys
		// the object unless isDestroy is false.
		for (int i = 0; i < go.GetComponent<MeshRenderer> ().materials.Length; i++) {
			Resources.UnloadAsset (go.GetComponent<MeshRenderer> ().materials [i].mainTexture);
		}
		if (isDestroy)
        {
            GameUtil.DestroyObj(go, false);
		}
    }

	public void destroySkeletonByAsset (SkeletonDataAsset dataAsset) {
		// For each atlas it destroys the materials, disposes the loaded atlas and destroys the
		// atlas file, then it destroys the skeleton JSON and the asset itself. The cache entry is
		// left for the caller to remove.
		AtlasAsset[] atlasAssets = dataAsset.atlasAssets;
		for (int i = 0; i < atlasAssets.Length; i++) {
			for (int j = 0; j < atlasAssets [i].materials.Length; j++) {
				DestroyImmediate (atlasAssets [i].materials [j],true);
			}
			atlasAssets [i].GetAtlas ().Dispose ();
			DestroyImmediate (atlasAssets [i].atlasFile,true);
		}

		if (dataAsset != null) {
			DestroyImmediate (dataAsset.skeletonJSON,true);
			DestroyImmediate (dataAsset,true);
			dataAsset = null;
		}
	}

	#endregion

	/// <summary>
	/// Inspector menu test: shows a sample error message and writes a log line.
	/// </summary>
	[ContextMenu("AA")]
	public void CheckShowMsg()
	{
		ShowMsgError ("AAAA");
		Debug.Log ("BBBBBB");
	}

	[ContextMenu("AAA")]
	public void TestA()
	{
		// After 5 s the timeout reports and runs loadComplete, then nulls the captured variable;
		// if load() finishes later, it passes null to ActionUtils.Exec, so the completion does not
		// run a second time.
		Action loadComplete = () => {
			Debug.LogError("Complete");
		};
		Run timeout = Run.After(5, () => {
			Run.ShowMsgError("Battle", "ShowSkillEffect LoadResources TimeOut");
			ActionUtils.Exec(loadComplete);
			loadComplete = null;
		});
		StartCoroutine(load(()=>{
			RunUtils.AbortSafe(timeout);
			ActionUtils.Exec(loadComplete);
		}));
	}

	/// <summary>
	/// Logs every cached skeleton; for destroyed ones it also logs whether a MasterResource record
	/// still exists.
	/// </summary>
	[ContextMenu("check SkeLeton status")]
	public void checkSkeLetonSTT()
	{
		CRUD<MasterResource> crud = CRUDFactory.GetCRUDByModel<MasterResource> ();
		foreach (var spine in dictCacheSkeleton) {
			SkeletonDataAsset skeletonData = spine.Value;
			if (skeletonData != null)
				Debug.LogWarning ("ok rs " + spine.Key);
			else {
				Debug.LogError ("null rs " + spine.Key);
				MasterResource masterRes = crud.FindById (spine.Key);
				if (masterRes != null) 
					Debug.LogWarning ("have MasterResource " + spine.Key);
				else
					Debug.LogError ("null MasterResource " + spine.Key);
			}
		}
	}

	IEnumerator load(Action onLoaded)
	{
		// Waits one frame at a time until isLoadDone turns true.
		while(!isLoadDone)
		{
			yield return null;
		}
		ActionUtils.Exec(onLoaded);
	}


	public static void ShowMsgError (string msg) {
		// Every error from this manager goes through Run.ShowMsgError with this fixed title.
		Run.ShowMsgError ("ABManager Error :", msg);
	}

	#region Load Gacha
	public void LoadSkeletonGacha(string resourceId, Action<SkeletonDataAsset> callBack = null,bool iAsync=false )
	{
		if(dictGachaSkeleton.ContainsKey(resourceId))
		{
			SkeletonDataAsset cached;
			// Only a live cached entry answers synchronously; a null or destroyed one falls
			// through and is loaded again.
			if(dictGachaSkeleton.TryGetValue(resourceId,out cached) && cached != null)
			{
				ActionUtils.Exec(callBack, dictGachaSkeleton[resourceId]);
				return;
			}
		}

		StartCoroutine(wLoadSkeletonGacha(resourceId,callBack,iAsync));
	}

	/// <summary>
	/// Callbacks waiting on an in-flight skeleton load, per id; an entry exists only between the
	/// first request and completion or failure.
	/// </summary>
	private readonly Dictionary<string,Action<SkeletonDataAsset>> dictSkeletonLoading =  new Dictionary<string, Action<SkeletonDataAsset>>();
    private readonly Dictionary<string, Action<SkeletonDataAsset>> dictSkeletonGachaLoading = new Dictionary<string, Action<SkeletonDataAsset>>();

	/// <summary>
	/// Merges requests like wLoadSkeleton, but never polls: after one frame the coroutine ends, and
	/// completion runs entirely inside the delegates.
	/// </summary>
	IEnumerator wLoadSkeletonGacha(string resourceId, Action<SkeletonDataAsset> callBack = null,bool iAsync=false)
    {
		if (dictSkeletonGachaLoading.ContainsKey(resourceId))
        {
			dictSkeletonGachaLoading[resourceId] += callBack;
			yield break;
        }
        else
        {
			dictSkeletonGachaLoading.Add(resourceId, callBack);
			//load
			Action<Action, Error, string> onErrorSpine = delegate (Action a, Error e, string err)
				{
					if (dictSkeletonGachaLoading.ContainsKey(resourceId))
                    {
						// The chained callbacks are invoked directly here, without
						// ActionUtils.Exec.
						dictSkeletonGachaLoading[resourceId](null);
						dictSkeletonGachaLoading.Remove(resourceId);
                    }
				};
			Action<string, SkeletonDataAsset> skeletonComplete = delegate(string str, SkeletonDataAsset skeletonData)
				{
					if (iAsync)
					{
						ThreadUtil.Run (() => { if (skeletonData != null) skeletonData.LoadSkeleton (); }, delegate {

							if (!dictGachaSkeleton.ContainsKey(resourceId))
                            {
								// Stored once per key, even when skeletonData is null; a later
								// load for the same key keeps the value stored first.
								dictGachaSkeleton.Add(resourceId, skeletonData);
                            }
                            if (dictSkeletonGachaLoading.ContainsKey(resourceId))
                            {
								dictSkeletonGachaLoading[resourceId](skeletonData);
								dictSkeletonGachaLoading.Remove(resourceId);
                            }
						});
					}
					else
					{
						// The sync path caches under the id the service passes back, while the
						// async path uses the requested resourceId.
						if (!dictGachaSkeleton.ContainsKey(str))
						{
							dictGachaSkeleton.Add (str, skeletonData);
						}
                        if (dictSkeletonGachaLoading.ContainsKey(resourceId))
						{
							dictSkeletonGachaLoading[resourceId](skeletonData);
							dictSkeletonGachaLoading.Remove(resourceId);
                        }
					}

				};
			CRUD<MasterResource> crud = CRUDFactory.GetCRUDByModel<MasterResource> ();
			MasterResource masterRes = crud.FindById (resourceId);
			if (masterRes != null) {
				// Uses the gacha bundle service, with no behaviour argument.
				WWWGachaBundleService.GetSkeletonDataAsset (masterRes, skeletonComplete, onErrorSpine); 
			} else {

				WWWGachaBundleService.GetSkeletonStreamingAsset (resourceId, skeletonComplete, onErrorSpine); 
			}
		}
        yield return null;
    }

	public void clearSkeletonGacha()
	{
		// For every gacha entry it destroys textures and materials, disposes atlases and destroys
		// atlas files and JSON; the data asset itself is not destroyed.
		foreach (KeyValuePair<string, SkeletonDataAsset> item in dictGachaSkeleton) {
			foreach (var atlasAssets in item.Value.atlasAssets) {
				foreach (var mate in atlasAssets.materials) {
					if (mate.mainTexture != null) {
						DestroyImmediate (mate.mainTexture,true);
					}
					DestroyImmediate (mate,true);
				}
				atlasAssets.GetAtlas ().Dispose ();
				DestroyImmediate (atlasAssets.atlasFile,true);
			}
			DestroyImmediate (item.Value.skeletonJSON,true);
		}
		dictGachaSkeleton.Clear ();
	}

	public void clearSkeletonGacha(string animationID)
	{
		if (!dictGachaSkeleton.ContainsKey (animationID))
			return;

		SkeletonDataAsset spineSke;	
		if (dictGachaSkeleton.TryGetValue (animationID, out spineSke)) {
			// The entry is removed before its parts are destroyed, and a null value is only
			// removed.
			dictGachaSkeleton.Remove (animationID);
			if (spineSke != null) {
				foreach (var atlasAssets in spineSke.atlasAssets) {
					foreach (var mate in atlasAssets.materials) {
						if (mate.mainTexture != null) {
							DestroyImmediate (mate.mainTexture,true);
						}
						DestroyImmediate (mate,true);
					}
                    atlasAssets.GetAtlas ().Dispose ();
					DestroyImmediate (atlasAssets.atlasFile,true);
				}
				DestroyImmediate (spineSke.skeletonJSON,true);
			}

		}
		spineSke = null;
	}

    IEnumerator clearSkeletonGachaActon(SkeletonDataAsset skeletonDataAsset)
    {
        // Spreads the teardown across frames by yielding after each destroy, then resets each
        // atlas and finally the data asset.
        foreach (var atlasAssets in skeletonDataAsset.atlasAssets)
        {
            atlasAssets.atlasFile = null;
            foreach (var mat in atlasAssets.materials)
            {
                if (mat.mainTexture != null) {
                    DestroyImmediate(mat.mainTexture, true);
                    yield return null;
                }
                DestroyImmediate(mat, true);
                yield return null;
            }
            atlasAssets.Reset();
            yield return null;
        }
        skeletonDataAsset.Reset();
        yield return null;
    }
    #endregion

    public void LoadTextMeshProFont(string resourceId, Action<TMPro.TMP_FontAsset> callBack = null){
		// There is only one font slot, so whichever font loads first is returned for every later
		// resourceId.
		if (Instance.tmpCache != null) {
			ActionUtils.Exec (callBack, Instance.tmpCache);
		} else {
			StartCoroutine (wLoadTextMeshProFont (resourceId, callBack));
		}
	}

	private IEnumerator wLoadTextMeshProFont(string resourceId, Action<TMPro.TMP_FontAsset> callBack = null) {
		var crud = CRUDFactory.GetCRUDByModel<MasterResource> ();
		Action<Action, Error, string> onErrorGui = delegate(Action a, Error e, string err) {
			ActionUtils.Exec (callBack, null);
		};

		// The result is stored even when it is null, so a later call tries to load again.
		Action<string, TMPro.TMP_FontAsset> onComplete = delegate(string id, TMPro.TMP_FontAsset obj) {
			tmpCache = obj;
			ActionUtils.Exec (callBack, obj);
		};
		MasterResource masterRes = crud.FindById (resourceId);
		if (masterRes != null) {
			WWWTextMeshProFontServer.GetTextMeshProFont (masterRes, onComplete, onErrorGui);
		} else {
			ActionUtils.Exec (callBack, null);
		}
		yield return null;
	}

	public void clearSkeletonMonster(string animationID)
	{
		if (!dictCacheSkeleton.ContainsKey (animationID))
			return;

		SkeletonDataAsset spineSke;	
		if (dictCacheSkeleton.TryGetValue (animationID, out spineSke)) {
			dictCacheSkeleton.Remove (animationID);
			if (spineSke != null) {
				foreach (var atlasAssets in spineSke.atlasAssets) {
					foreach (var mate in atlasAssets.materials) {
						if (mate.mainTexture != null) {
							DestroyImmediate (mate.mainTexture,true);
						}
						DestroyImmediate (mate,true);
					}
					atlasAssets.GetAtlas ().Dispose ();
					DestroyImmediate (atlasAssets.atlasFile,true);
				}
				DestroyImmediate (spineSke.skeletonJSON,true);
			}
		}
		spineSke = null;
	}
}
