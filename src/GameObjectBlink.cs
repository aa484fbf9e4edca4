/*
 * Cycles through the active CanvasGroups in BlinkObjects one at a time: it fades each in, holds
 * it, then fades it out, while every other group stays at alpha 0. OnEnable starts Delayall, which
 * hides all groups and waits 0.15 s. It then keeps only the groups active at that moment and
 * starts Blink. OnDisable stops both coroutines and the tweens.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using TMPro;

public class GameObjectBlink : MonoBehaviour
{
   
    public List<CanvasGroup> BlinkObjects;
    private List<CanvasGroup> preGameObjects = new List<CanvasGroup>();
    private int currentObj = 0;

    private float fadeOut = 0.25f;
    private float fadeIn = 0.25f;
    private float delay = 1.25f;

    private float _alpha = 0f;

    IEnumerator Delayall()
    {
        foreach (var child in BlinkObjects) 
        {
            child.alpha = 0f;
        }
        yield return new WaitForSeconds(0.15f);
        _alpha = 0f;
        currentObj = 0;
        preGameObjects.Clear();
        foreach (var child in BlinkObjects)
        {
            if (child.gameObject.activeInHierarchy)
            {
                preGameObjects.Add(child);
            }
        }
        if (preGameObjects.Count > 0)
        {
            StartCoroutine(Blink());
        }
    }

    void OnEnable()
    {
        // Started by name so that OnDisable can stop it by the same name.
        StartCoroutine("Delayall");
    }

    void OnDisable()
    {
        StopCoroutine("Delayall");
        // Blink is started by reference, so every coroutine and tween on this object is stopped too.
        StopAllCoroutines();
        LeanTween.cancel(gameObject);
    }

    IEnumerator Blink()
    {
        LeanTween.value(gameObject, 0, 1, fadeOut).setOnUpdate(UpdateAlpha);
        // Waits for the 0.25 s fade-in plus the 1.25 s hold, so with the fade-out each group takes
        // 1.75 s per turn.
        yield return new WaitForSeconds(fadeOut + delay);
        LeanTween.value(gameObject, 1, 0, fadeIn).setOnUpdate(UpdateAlpha);
        yield return new WaitForSeconds(fadeIn);
        currentObj++;
        // Wraps to the first group after the last; with three groups the index runs 0, 1, 2, 0.
        if (currentObj > preGameObjects.Count - 1) currentObj = 0;

        StartCoroutine(Blink());
    }

    private void UpdateAlphaUp(float alpha)
    {
        _alpha = alpha;
        for (int i = 0; i < preGameObjects.Count; i++)
        {
            if (i == currentObj)
            {
                preGameObjects[currentObj].alpha = 1 - _alpha;
            }
            else
            {
                preGameObjects[i].alpha = 0;
            }
        }
    }

    private void UpdateAlpha(float alpha)
    {
        _alpha = alpha;
        for (int i = 0; i < preGameObjects.Count; i++)
        {
            if (i == currentObj)
            {
                preGameObjects[currentObj].alpha = _alpha;
            }
            else
            {
                preGameObjects[i].alpha = 0;
            }
        }
    }
}
