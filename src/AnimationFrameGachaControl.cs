/*
 * Restarts or stops each active AnimationFrameGacha in listAnimationFrame. Entries whose own
 * GameObject is inactive are skipped. Each coroutine yields one frame after handling an active
 * entry, so three active frames are handled over three frames.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class AnimationFrameGachaControl : MonoBehaviour {

    public List<AnimationFrameGacha> listAnimationFrame = new List<AnimationFrameGacha>();

    public void ResetAll()
    {
        // The coroutine runs on this component, so it needs this GameObject to be active.
        StartCoroutine(ResetAllAction());
    }

    IEnumerator ResetAllAction()
    {
        if (listAnimationFrame != null)
        {
            for(int i = 0; i < listAnimationFrame.Count; i++)
            {
                if (listAnimationFrame[i].gameObject.activeSelf)
                {
                    listAnimationFrame[i].ResetAimation();
                    // The yield comes only after an active entry, so skipped entries cost no
                    // frame.
                    yield return null;
                }
            } 
        }
    }

    public void StopAll()
    {
        StartCoroutine(StopAllAction());
    }

    IEnumerator StopAllAction()
    {
        if (listAnimationFrame != null)
        {
            for(int i = 0; i < listAnimationFrame.Count; i++)
            {
                if (listAnimationFrame[i].gameObject.activeSelf)
                {
                    listAnimationFrame[i].StopAimation();
                    yield return null;
                }
            }
        }
    }
}
