using System.Collections;
using UnityEngine;

/// <summary>
/// The loading of one asset from an asset bundle, to be yielded in a coroutine
/// (StartCoroutine(operation)): it runs until the bundle's request is done, then GetAsset gives the
/// asset (null when the bundle held none of that type).
/// </summary>
public class AssetBundleLoadAssetOperation : IEnumerator
{
    private readonly AssetBundleRequest request;

    public AssetBundleLoadAssetOperation(AssetBundleRequest request)
    {
        this.request = request;
    }

    public object Current
    {
        get { return null; }
    }

    public bool MoveNext()
    {
        return !IsDone();
    }

    public void Reset()
    {
    }

    public bool IsDone()
    {
        return request == null || request.isDone;
    }

    public T GetAsset<T>() where T : Object
    {
        if (request != null && request.isDone)
        {
            return request.asset as T;
        }
        return null;
    }
}
