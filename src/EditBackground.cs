using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Runs in edit mode, so the alpha follows the height while editing.
/// </summary>
[ExecuteInEditMode]
public class EditBackground : MonoBehaviour
{
    // Start is called before the first frame update
    void Start()
    {
     
    }

    // Update is called once per frame
    void Update()
    {
        Image mimg = GetComponent<Image>();

        RectTransform ms = GetComponent<RectTransform>();
        // sizeDelta.y is a float, so this is float division. A height of 255 gives 0.4, and a
        // height of 637.5 or more gives full opacity.
        var amountAlpha = ms.sizeDelta.y / 100 * 40 / 255;

        mimg.color = new Color(1, 1, 1, amountAlpha); 
    }
}
