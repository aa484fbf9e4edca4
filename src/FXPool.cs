using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class FXPool : MonoBehaviour
{
    static FXPool _instance = null;

    /// <summary>
    /// Lazily creates a host GameObject the first time it is accessed.
    /// </summary>
    public static FXPool Instance
    {
        get
        {
            if (_instance == null)
            {
                GameObject go = new GameObject("FXPool", typeof(FXPool));
                _instance = go.GetComponent<FXPool>();
            }

            return _instance;
        }
    }

    
    /// <summary>
    /// Use to store pools of gameobject
    /// </summary>
    Dictionary<string, Stack<GameObject>> pools = new Dictionary<string, Stack<GameObject>>();

    /// <summary>
    /// Init pool of certain gameobject
    /// </summary>
    /// <param name="id">object pool's identifies</param>
    /// <param name="obj">object that need to pooled</param>
    /// <param name="capacity">number of copies need to create</param>
    public void Init(string id, GameObject obj, int capacity)
    {
        Logger.Log("Init pool: " + id, string.Empty);
        
        // Each copy is instantiated on a staggered coroutine 0.02 s apart, so copy 5 appears after
        // 0.1 s. The pool is empty until those coroutines run.
        for (int i = 0; i < capacity; i++)
        {
            // The stack is created before the coroutine releases into it, because Release ignores
            // ids that have no stack.
            if (!pools.ContainsKey(id))
                pools.Add(id, new Stack<GameObject>());
            StartCoroutine(LazyInit(id, obj, i));
        }
    }

    /// <summary>
    /// Pooled objects are parked at this off-screen position while idle.
    /// </summary>
    Vector3 HIDDEN_POS = new Vector3(2000, 2000, 0);

    IEnumerator LazyInit(string id, GameObject obj, float delay)
    {
        yield return new WaitForSeconds(delay * 0.02f);
        GameObject fx = Instantiate(obj, HIDDEN_POS, Quaternion.Euler(Vector3.zero)) as GameObject;
        Release(id, fx);
    }

    /// <summary>
    /// return object from pool
    /// </summary>
    /// <param name="id">object pool's identifies</param>
    public GameObject Get(string id)
    {
        // Returns null when the id has no stack or the stack is currently empty. It never
        // instantiates a new object.
        if (pools.ContainsKey(id) && pools[id].Count > 0)
        {
            Logger.Log("Get from pool: " + id, string.Empty);
            try
            {
                GameObject fx = pools[id].Pop();
                // The effect is replayed before it is handed out.
                NsEffectManager.RunReplayEffect(fx, true);
                return fx;
            }
            catch (UnityException e)
            {
                Logger.Log("Unhandled ex: " + e, string.Empty);
                return null;
            }
        }
        else
        {
            Logger.Log(id + ": is not pooled", string.Empty);
            return null;
        }
    }

    /// <summary>
    /// release object from pool, set almost variable to initial status
    /// </summary>
    /// <param name="id">object pool's identifies</param>
    /// <param name="obj">object that need to release</param>
    public void Release(string id, GameObject obj)
    {
        // Objects released under an unknown id are neither pooled nor destroyed.
        if (pools.ContainsKey(id))
        {
            try
            {
                NsEffectManager.SetReplayEffect(obj);
                Logger.Log("Release: " + id, string.Empty);
                pools[id].Push(obj);
                obj.transform.position = HIDDEN_POS;
            }
            catch
            {
            }

        }
    }

    /// <summary>
    /// release after a certain time
    /// </summary>
    /// <param name="id">object pool's identifies</param>
    /// <param name="obj">object that need to pooled</param>
    /// <param name="delay">time in second</param>
	public void DelayRelease(string id, GameObject obj, float delay)
	{
		StartCoroutine(this.SilentDelayRelease(id, obj, delay));
	}

	private IEnumerator SilentDelayRelease(string id, GameObject obj, float delay)
    {
        yield return new WaitForSeconds(delay);
        this.Release(id, obj);
    }

    /// <summary>
    /// destroy all pooled objects
    /// </summary>
    public void CleanUp()
    {
        int counter = 0;
        // Each pool is destroyed 0.1 s after the previous one, and one object is destroyed per
        // frame. The dictionary keys remain afterwards.
        foreach (var item in pools)
        {
            StartCoroutine(LazyCleanUp(item.Value, counter));
            ++counter;
        }
    }

    IEnumerator LazyCleanUp(Stack<GameObject> pool, float delay)
    {
        yield return new WaitForSeconds(0.1f * delay);

        while (pool.Count > 0)
        {
            try
            {
                var obj = pool.Pop();
                DestroyImmediate(obj, true);
            }
            catch
            {

            }
            yield return null;
        }
    }
}
