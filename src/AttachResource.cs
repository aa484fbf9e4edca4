/*
 * Loads the prefab at resourcePath asynchronously from Resources and passes the asset, not an
 * instance, to the callback.
 */
using UnityEngine;
using System.Collections;
using System;

public class AttachResource : MonoBehaviour {
	public string resourcePath;

	public void CreateResource(Action<GameObject> callback)
	{
		StartCoroutine(LoadResourceCoroutine(callback));
	}

	IEnumerator LoadResourceCoroutine(Action<GameObject> callback)
	{
		var request = Resources.LoadAsync(resourcePath);
		yield return request;

		var go = request.asset as GameObject;

		callback(go);
	}

}
