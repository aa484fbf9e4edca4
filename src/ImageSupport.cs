/*
 * Runs every frame in edit mode over child Images. It finds each image's ancestor that sits
 * directly under this object, logs images with no sprite and gives them imageRepl, and logs images
 * whose sprite name equals that of image.
 */
using UnityEngine;
using UnityEngine.UI;


[ExecuteInEditMode]
public class ImageSupport : MonoBehaviour
{

    public Sprite image;
    public Sprite imageRepl;

    // Use this for initialization
    void Start()
    {

    }

    // Update is called once per frame
    void Update()
    {

        Image[] list = transform.GetComponentsInChildren<Image>(true);

        foreach (Image img in list)
        {
            Transform TT = img.transform.parent;
            // The climb stops at the ancestor whose parent is this transform; an image on a direct
            // child climbs past the root and ends at null, so only images two or more levels down
            // are handled.
            while (TT != null && TT.parent != this.transform)
            {
                TT = TT.parent;
            }

            // Assigning imageRepl here means a missing sprite is logged once and is filled on
            // later frames.
            if (img.sprite == null && TT != null)
            {
                Logger.Log("NULL" + img.name + " prefab: " + TT.gameObject.name, string.Empty, string.Empty);
                img.sprite = imageRepl;
            }

            if (img.sprite != null && imageRepl != null && img.sprite.name == image.name && TT != null)
            {
                Logger.Log(img.name + "  prefab: " + TT.gameObject.name, string.Empty, string.Empty);
            }
        }
    }
}
