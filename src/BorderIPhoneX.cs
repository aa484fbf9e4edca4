/*
 * Removes its own game object on wake unless GameUtil.bIsIphoneX_Resolution is set.
 */
using UnityEngine;

public class BorderIPhoneX : MonoBehaviour
{
    public BorderIPhoneX()
    {
    }

    // Use this for initialization
    void Start()
    {

    }

    void Awake()
    {
        if (!GameUtil.bIsIphoneX_Resolution)
            Destroy(gameObject);
    }
}
