/*
 * In the editor, when not playing, collects the child Images and SpriteRenderers every frame,
 * including inactive ones. At runtime, destroying the object sets all their sprites to null.
 * ClearAll is also reachable from the component context menu.
 */
using UnityEngine;
using UnityEngine.UI;

[ExecuteInEditMode]
public class ImageClearCache : MonoBehaviour
{
    public Image[] listImg;
    public SpriteRenderer[] listSpriteRenderer;

    // Use this for initialization
    void Start()
    {
    }

    // Update is called once per frame
    void Update()
    {
        // Collecting only in edit mode means play mode uses the arrays saved with the scene or
        // prefab.
        if (!Application.isPlaying)
        {
            listImg = this.GetComponentsInChildren<Image>(true);
            listSpriteRenderer = this.GetComponentsInChildren<SpriteRenderer>(true);
        }
    }

    void OnDestroy()
    {
        if (Application.isPlaying)
        {
            ClearAll();
        }
    }

    [ContextMenu("ClearAll")]
    public void ClearAll()
    {
        // Null entries, such as destroyed children, are skipped.
        for (int i = 0; i < listImg.Length; i++)
        {
            if (listImg[i] != null)
            {
                listImg[i].sprite = null;
            }
        }
        for (int i = 0; i < listSpriteRenderer.Length; i++)
        {
            if (listSpriteRenderer[i] != null)
            {
                listSpriteRenderer[i].sprite = null;
            }
        }
    }
}
