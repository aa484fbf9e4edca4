/*
 * Loops a pulse on a UI object. The PlayAnimation coroutine scales the object up to 1.1 over
 * timeZoom, then back to 1 over timeIn, then waits timeWaite, and then starts itself again while
 * the object stays active. When the object is enabled, Reset restarts its own pulse. A main
 * instance also resets two badges on the main menu view model and every entry in list.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class AnimationBage5StarGacha : MonoBehaviour
{
    /// <summary>
    /// A main instance starts from zero scale, so it grows in. It also resets the other badges when
    /// it is enabled.
    /// </summary>
    public bool isMain;
    public List<AnimationBage5StarGacha> list;
    public float timeZoom = 0.25f;
    public float timeIn = 0.25f;
    public float timeWaite = 0.25f;
    public LeanTweenType zoomObject = LeanTweenType.easeInOutBack;
    public LeanTweenType inOject = LeanTweenType.easeInElastic;


    private void OnEnable()
    {
        Reset();
        if (isMain)
        {
            SceneManager.Instance.MainMenuViewModel.Bage5StarGacha.Reset();
            SceneManager.Instance.MainMenuViewModel.BadgeGachaFree.Reset();
        }
        if(list != null && list.Count > 0)
        {
            for (int i = 0; i < list.Count; i++)
            {
                list[i].Reset();
            }
        }
    }

    /// <summary>
    /// Restarts the pulse from its first step. Nothing happens when the object is inactive or its
    /// direct parent is inactive.
    /// </summary>
    public void Reset()
    {
        if (!isMain)
        {
            var parent = transform.parent;
            if (parent != null && !parent.gameObject.activeSelf)
            {
                return;
            }
        }

        if (gameObject.activeSelf)
        {
            var parent = transform.parent;
            if (parent != null && !parent.gameObject.activeSelf)
            {
                return;
            }
            // Stopping by name only affects coroutines that were started by name, so every
            // StartCoroutine here also passes the string.
            StopCoroutine("PlayAnimation");
            LeanTween.cancel(gameObject);
            if (isMain)
            {
                gameObject.transform.localScale = Vector3.zero;
            }
            else
            {
                gameObject.transform.localScale = Vector3.one;
            }            
            StartCoroutine("PlayAnimation");
        }
    }

    IEnumerator PlayAnimation()
    {
        LeanTween.scale(gameObject, new Vector3(1.1f, 1.1f, 1f), timeZoom).setEase(zoomObject);
        yield return new WaitForSeconds(timeZoom);
        LeanTween.scale(gameObject, new Vector3(1f, 1f, 1f), timeIn).setEase(inOject);
        // One cycle lasts timeZoom + timeIn + timeWaite. With the defaults that is 0.25 + 0.25 +
        // 0.25 = 0.75 s.
        yield return new WaitForSeconds(timeIn + timeWaite);
        if (gameObject.activeSelf)
        {
            // Each cycle starts a new named coroutine instead of looping. That keeps the pulse
            // stoppable through StopCoroutine("PlayAnimation").
            StartCoroutine("PlayAnimation");
        }
    }

    private void OnDisable()
    {
        StopCoroutine("PlayAnimation");
    }
}
