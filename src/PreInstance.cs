/*
 * Keeps one inactive child built from prefab: each Load destroys the previous copy and adds a
 * fresh hidden one, which Active then shows.
 */
using System;
using UnityEngine;

public class PreInstance : MonoBehaviour
{
    public GameObject prefab;           //コントローラー
    GameObject goInstance;

    public void Load()
    {
        if (this.goInstance != null)
        {
            UnityEngine.Object.Destroy(this.goInstance);
        }
        this.goInstance = Battle.Utils.AddChild(this.prefab, this.transform);
        Battle.Utils.ActiveObject(this.goInstance, false);
    }

    public void Active()
    {
        Battle.Utils.ActiveObject(this.goInstance, true);
    }

    void OnDestroy()
    {
        prefab = null;
    }
}
