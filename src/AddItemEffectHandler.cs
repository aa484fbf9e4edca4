/*
 * Slides the object 450 units right in local space over 3 seconds, then destroys it when the tween
 * finishes.
 */
using UnityEngine;

public class AddItemEffectHandler : MonoBehaviour
{

    // Use this for initialization
    void Start()
    {
        float localX = this.gameObject.transform.localPosition.x;
        LeanTween.moveLocalX(this.gameObject, localX + 450, 3.0f).setOnComplete(DestroyObj);
    }

    void DestroyObj()
    {
        Object.DestroyImmediate(this.gameObject);
    }
}
