/*
 * Turns off scrolling and hides the scrollbar when the content fits inside the scroll view.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class HideScrollRectComponent : MonoBehaviour
{
    public ScrollRect scrollRect;
    public GameObject scrollbar;
    public float gapOffet = 5f;

    // Use this for initialization
    void Start()
    {
        StartCoroutine(Init());

    }


    IEnumerator Init()
    {
        // Waits for the end of the first frame before checking, so that layout has already given
        // the content its height.
        yield return new WaitForEndOfFrame();
        CheckForHideContent();
    }

    public void CheckForHideContent()
    {
        // Content shorter than the view's height plus gapOffet counts as fitting. For example,
        // with a view of 300 and a gap of 5, content of 304 disables scrolling. Nothing here turns
        // scrolling back on.
        if (scrollRect.content.rect.height < scrollRect.gameObject.GetComponent<RectTransform>().rect.height + gapOffet)
        {
            scrollRect.enabled = false;
            scrollbar.SetActive(false);
        }
    }
}
