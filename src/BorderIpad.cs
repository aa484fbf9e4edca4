/*
 * On wake, applies the saved frame-rate option to Application.targetFrameRate, then removes its
 * game object on narrow screens.
 */
using UnityEngine;

public class BorderIpad : MonoBehaviour
{
    public BorderIpad()
    {
    }

    // Use this for initialization
    void Start()
    {

    }

    void Awake()
    {
        // Options 0 to 2 map to 24, 30 and 48; 3, a missing key (default 3) and any other value
        // give 60.
        int optionFrameRate = PlayerPrefs.GetInt("DefaultFPS", 3);
        int targetFrameRate = 60;
        if (optionFrameRate == 0)
        {
            targetFrameRate = 24;
        }
        else if (optionFrameRate == 1)
        {
            targetFrameRate = 30;
        }
        else if (optionFrameRate == 2)
        {
            targetFrameRate = 48;
        }
        else if (optionFrameRate == 3)
        {
            targetFrameRate = 60;
        }

        Application.targetFrameRate = targetFrameRate;

        float aspect = (float)Screen.width / (float)Screen.height;

        // Example: 1080x1920 gives 0.5625, below 0.57, so the object is destroyed; 1536x2048 gives
        // 0.75 and keeps it.
        if (aspect < 0.57f)
            Destroy(gameObject);
    }
}
