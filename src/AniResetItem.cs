/*
 * Shows a short reset effect that removes itself: Awake starts a self-destruct timer and a text
 * show-then-hide sequence, and every frame the listed icons are pinned to the object's starting
 * world rotation.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class AniResetItem : MonoBehaviour
{
    public GameObject[] ListIcon;
    public Animator animResetText;
    private Quaternion defaultRotateTarget;
    public float lifeTime = 5.0f;

    void Awake()
    {
        defaultRotateTarget = gameObject.transform.rotation;
        StartCoroutine(DestroySelf());
        StartCoroutine(DelayShowText());
    }

    private IEnumerator DelayShowText()
    {
        yield return new WaitForSeconds(1);
        if(animResetText != null)
        {
            animResetText.SetTrigger("SHOW");
        }
        yield return new WaitForSeconds(1.2f);
        if (animResetText != null)
        {
            animResetText.SetTrigger("HIDE");
        }
    }

    /// <summary>
    /// Running in LateUpdate overrides rotation applied earlier in the frame, so icons keep their
    /// starting orientation while the object rotates.
    /// </summary>
    void LateUpdate()
    {
        for(int i = 0; i < ListIcon.Length; i++)
        {
            GameObject go = ListIcon[i];
            if(go != null)
            {
                go.transform.rotation = defaultRotateTarget;
            }
        }
    }

    IEnumerator DestroySelf()
    {
        yield return new WaitForSeconds(lifeTime);
        // If lifeTime is under 2.2 seconds the HIDE trigger never fires, since its coroutine is
        // stopped here.
        StopAllCoroutines();
        DestroyImmediate(gameObject);
    }
}
