using Foundation.Databinding.Model;
using UnityEngine;
using UnityEngine.UI;

public class ScrollViewHandler : MonoBehaviour
{
    public GameObject[] itemType;

    public int ItemCount = 5;
    public float HeightTemp = 25;

    void Awake()
    {
    }


    // Use this for initialization
    void Start()
    {
    }

    // Update is called once per frame
    void Update()
    {
    }

    /// <summary>
    /// Fills the prefab name into the GameDefine.PREFAB_PATH format.
    /// </summary>
    public string GetPrefabPath(string prefabName)
    {
        return string.Format(GameDefine.PREFAB_PATH, prefabName);
    }
}
