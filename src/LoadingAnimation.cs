/*
 * Animates a TextMeshPro label through "Loading", "Loading.", "Loading.." and "Loading..." in
 * 0.2-second steps. It repeats by starting a fresh coroutine at the end of each cycle. The
 * animation starts on enable, and StopAnimation halts the coroutine currently stored.
 */
using System.Collections;
using System.Collections.Generic;
using TMPro;
using UnityEngine;

public class LoadingAnimation : MonoBehaviour
{
    [SerializeField]
    TextMeshProUGUI text;

    Coroutine animationRoutine;

    private void OnEnable() {
        text = GetComponent<TextMeshProUGUI>();
        StartAnimation();
    }

    public void StartAnimation() {
        animationRoutine = StartCoroutine(PlayAnimation());
    }


    public void StopAnimation() {
        if (animationRoutine != null) {
            StopCoroutine(animationRoutine);
            animationRoutine = null;
        }
    }


    IEnumerator PlayAnimation() {
        text.text = "Loading";
        yield return new WaitForSeconds(0.2f);
        text.text += ".";
        yield return new WaitForSeconds(0.2f);
        text.text += ".";
        yield return new WaitForSeconds(0.2f);
        text.text += ".";
        yield return new WaitForSeconds(0.2f);
        // Each cycle stores its new coroutine handle in animationRoutine, so StopAnimation always
        // targets the latest one.
        StartAnimation();
    }
}
