/*
 * Turns ActiveObj on once DelaysTime seconds have passed after this component starts, and never
 * turns it off again.
 */
using UnityEngine;
using System.Collections;

public class DelaysActiveGameObject : MonoBehaviour {

    public GameObject ActiveObj;
    public float DelaysTime;

    void Start()
    {
        StartCoroutine(DelayActive());
    }

    IEnumerator DelayActive()
    {
        yield return new WaitForSeconds(DelaysTime);        
        ActiveObj.SetActive(true);
    }
}
