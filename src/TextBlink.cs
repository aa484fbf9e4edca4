/*
 * Shows the strings in texts one after another on this TextMeshPro label. For each it fades out,
 * swaps the string, fades back in and holds for 1.25 s, so each string takes 1.75 s.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using TMPro;

public class TextBlink : MonoBehaviour
{
    public string[] texts;
    private TextMeshProUGUI text;
    private int currentText = 0;

    public SceneRoomListViewModel controller;

    private float fadeOut = 0.25f;
    private float fadeIn = 0.25f;
    private float delay = 1.25f;

    void Start()
    {
        if (controller != null)
        {
            for (int i = 0; i < texts.Length; i++)
            {
                // Only the first string containing this sprite tag is replaced by the controller's
                // title, and only when a controller is assigned.
                if (texts[i].Contains("<sprite=22>"))
                {
                    texts[i] = controller.HelperPointTitle;
                    break;
                }
            }
        }
    }

    void OnEnable()
    {
        text = GetComponent<TextMeshProUGUI>();
        text.text = string.Empty;
        // Starts fully opaque with empty text, so the first fade-out shows nothing before the
        // first string appears.
        this.UpdateAlpha(1);
        currentText = 0;
        StartCoroutine(Blink());
    }

    IEnumerator Blink()
    {
        LeanTween.value(gameObject, 1, 0, fadeOut).setOnUpdate(UpdateAlpha);
        yield return new WaitForSeconds(fadeOut);
        text.text = texts[currentText];
        currentText++;
        // Wraps back to the first string after the last.
        if (currentText > texts.Length - 1) currentText = 0;

        LeanTween.value(gameObject, 0, 1, fadeIn).setOnUpdate(UpdateAlpha);
        yield return new WaitForSeconds(fadeIn + delay);
        StartCoroutine(Blink());
    }

    private void UpdateAlpha(float alpha)
    {
        var c = text.color;
        c.a = alpha;
        text.color = c;
    }

}
