using System.Collections;
using UnityEngine;
using TMPro;

/// <summary>
/// Scrolls a TextMesh Pro label right to left in a loop. The first pass is 3 s longer so it can be
/// read.
/// </summary>
public class MarqueeText : MonoBehaviour
{
    private RectTransform text;
    private TextMeshProUGUI textPro;

    private float timer;
    public float scrollSpeed = 0.01f;

    void OnEnable()
    {
        // A tween already running means the marquee is active, so re-enabling does not restart it.
        if (!LeanTween.isTweening(this.gameObject))
        {
            text = GetComponent<RectTransform>();
            textPro = GetComponent<TextMeshProUGUI>();
            StopCoroutine("MarqueeFirstTime");
            LeanTween.cancel(gameObject);
            StartCoroutine("MarqueeFirstTime");
        }
    }

    IEnumerator MarqueeFirstTime()
    {
        text.localPosition = new Vector3(180, 0, 0);

        yield return new WaitForSeconds(0.25f);

        // Caculate time on first turn (slow)
        timer = scrollSpeed * textPro.textInfo.characterCount + 3f;

        // Update position of text
        var pos = -text.sizeDelta.x - 80f;

        // Move text using LeanTween
        LeanTween.moveLocalX(this.gameObject, pos, timer).setEase(LeanTweenType.linear).setOnComplete(Marquee);
    }

    void Marquee()
    {
        // Duration scales with character count: at 0.01 the speed for 200 characters takes 2 s per
        // pass.
        timer = scrollSpeed * textPro.textInfo.characterCount;

        // Set the pos of text back to default
        text.localPosition = new Vector3(-60, 0, 0);

        // Update position of text - in comparison with the size of text
        var pos = -text.sizeDelta.x - 80f;

        // Move text using LeanTween
        LeanTween.moveLocalX(this.gameObject, pos, timer).setEase(LeanTweenType.linear).setOnComplete(Marquee);
    }
}
