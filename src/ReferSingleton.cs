/*
 * Exposes the first awakened component of type T as Instance; later copies only log and leave it
 * unchanged, and OnDestroy clears Instance only when the stored one is destroyed.
 */
using UnityEngine;

public class ReferSingleton<T> : MonoBehaviour where T : MonoBehaviour {

    private static T instance;

    public static T Instance
    {
        get
        {
            return instance;
        }
    }

    /// <summary>
    /// Overrides must call base.Awake, or Instance is never set.
    /// </summary>
    public virtual void Awake()
    {
        if(instance == null)
        {
            instance = this.gameObject.GetComponent<T>();
        }
        else
        {
            Logger.Log("Instance existed " + typeof(T), string.Empty, string.Empty);
        }
    }

    public virtual void OnDestroy()
    {
        // Only the stored instance clears the reference when destroyed.
        if(instance == this)
        {
            instance = null;
        }
    }

}
