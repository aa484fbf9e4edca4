/*
 * Blinks an Image by tweening its alpha in an endless loop, with a frame variant and a plain
 * variant. The BlinkImage coroutine drives LeanTween value tweens and restarts itself at the end
 * of each cycle. Enabling the object asks the linked AnimationFrameGachaControl to restart its
 * active frames. Disabling it cancels the tweens and the coroutine.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

public class AnimationFrameGacha : MonoBehaviour
{
    public AnimationFrameGachaControl animationFrameGachaControl;
    public bool isFrameGacha;
    private Image _image;

    /// <summary>
    /// Looks up the Image component once, on first use, and caches it.
    /// </summary>
    public Image Image
    {
        get
        {
            if (_image == null)
            {
                _image = GetComponent<Image>();
            }
            return _image;
        }
    }

    public void StartAimation()
    {
        StartCoroutine("BlinkImage");
    }

    public void StopAimation()
    {
        LeanTween.cancel(gameObject);
        StopCoroutine("BlinkImage");
    }

    public void ResetAimation()
    {
        StopAimation();
        StartAimation();
    }
    IEnumerator BlinkImage()
    {
        // The frame variant holds full alpha for 0.3 s, fades to 0.5 over 0.9 s, then returns to 1
        // over 0.2 s, for a 1.4 s cycle. The plain variant fades to 0 over 0.35 s and back over
        // 0.35 s. It then waits out the rest of 1.5 s, giving a 1.85 s cycle.
        if (isFrameGacha)
        {
            UpdateAlpha(1);
            yield return new WaitForSeconds(0.3f);

            LeanTween.value(gameObject, 1f, 0.5f, 0.9f).setOnUpdate(UpdateAlpha);
            yield return new WaitForSeconds(0.9f);
            LeanTween.value(gameObject, 0.5f, 1f, 0.2f).setOnUpdate(UpdateAlpha);
            yield return new WaitForSeconds(0.2f);
            StartAimation();
        }
        else
        {
            LeanTween.value(gameObject, 1f, 0, 0.35f).setOnUpdate(UpdateAlpha);
            yield return new WaitForSeconds(0.35f);
            LeanTween.value(gameObject, 0f, 1f, 0.35f).setOnUpdate(UpdateAlpha);
            yield return new WaitForSeconds(1.5f);
            StartAimation();
        }
    }

    private void UpdateAlpha(float val)
    {
        // The colour is rebuilt as white each time, so only alpha varies and any tint set on the
        // Image is replaced.
        Image.color = new Color(1, 1, 1, val);
    }

    private void OnDisable()
    {
        StopAimation();
    }

    private void OnEnable()
    {
        if (animationFrameGachaControl != null)
        {
            animationFrameGachaControl.ResetAll();
        }
    }
}
