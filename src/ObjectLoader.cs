/*
 * Loads GameObject prefabs from Resources, either at once or through a coroutine, and creates them
 * under a parent transform.
 */
using UnityEngine;
using System.Collections;

public class ObjectLoader : MonoBehaviour
{
  public GameObject prefab;

  public GameObject Create()
  {
    return Create(prefab, transform);
  }

  public GameObject Create(string path)
  {
    var prefab = Load(path);
    return Create(prefab, transform);
  }

  public void CreateAsync(string path, System.Action<GameObject> callback)
  {
    CreateAsync(this, path, transform, callback);
  }

  public static GameObject Create(GameObject prefab, Transform parent)
  {
    var go = Object.Instantiate<GameObject>(prefab);
    go.transform.SetParent(parent);
    // SetParent keeps the world transform by default. Copying the prefab's local scale and
    // position afterwards makes the object sit relative to its new parent.
    go.transform.localScale = prefab.transform.localScale;
    go.transform.localPosition = prefab.transform.localPosition;

    return go;
  }

  public static GameObject Create(string path, Transform parent)
  {
    var prefab = Load(path);
    return Create(prefab, parent);
  }

  static IEnumerator _LoadAsync(string path, System.Action<GameObject> callback)
  {
    // A missing asset, or one that is not a GameObject, reaches the callback as null.
    var request = Resources.LoadAsync(path);
    yield return request;
    var prefab = request.asset as GameObject;
    callback(prefab);
  }

  public static void LoadAsync(MonoBehaviour mono, string path, System.Action<GameObject> callback)
  {
    // The coroutine runs on the given MonoBehaviour, so it stops if that object is disabled or
    // destroyed.
    mono.StartCoroutine(_LoadAsync(path, callback));
  }

  public static GameObject Load(string path)
  {
    return Resources.Load<GameObject>(path);
  }

  public static void CreateAsync(MonoBehaviour mono, string path, Transform parent, System.Action<GameObject> callback)
  {
    LoadAsync(mono, path, (prefab) =>
    {
      var go = Create(prefab, parent);
      callback(go);
    });
  }
}
