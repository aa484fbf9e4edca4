using UnityEngine;
using System.Collections;
using UnityEngine.UI;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using System.Collections.Generic;
using Foundation.Databinding.View;

/// <summary>
/// Endless horizontal page carousel (the banner strip). Init builds one page a list item, twice
/// over when there are two or more items, so the strip can go on past either end: once curIndex
/// leaves the first or second copy, the content jumps by one whole copy, which looks the same. A
/// page shows its item through the BindingContext of the page prefab. The strip snaps to the
/// nearest page after a drag, can slide on by itself every timeAutoSlide seconds, and raises
/// onPageChanged each time curIndex changes (the banner's dots follow it). Nothing moves while
/// IsInit is false.
/// </summary>
public class ScrollRectSnapLoop : MonoBehaviour, IBeginDragHandler, IEndDragHandler
{
    public ScrollRect scrollRect;
    public RectTransform content;
    public GameObject pagePrefab;
    /// <summary>
    /// Width of one page; 0 takes the width of the scroll view.
    /// </summary>
    public float pageWidth = 0f;
    public float snapSpeed = 15.0f;

    public bool IsInit = false;
    public bool isAutoSlide = true;
    public float timeAutoSlide = 5.0f;
    public bool isInteraction = true;

    /// <summary>
    /// Index of the page shown, 0 to twice the item count minus one; the item is
    /// curIndex modulo the item count.
    /// </summary>
    public int curIndex = 0;

    public UnityEvent onPageChanged = new UnityEvent();

    private List<GameObject> pages = new List<GameObject>();
    private int itemCount = 0;
    private bool isDragging = false;
    private float timeCount = 0f;

    private float PageWidth
    {
        get
        {
            if (pageWidth > 0f)
            {
                return pageWidth;
            }
            RectTransform rect = scrollRect != null && scrollRect.viewport != null ? scrollRect.viewport : transform as RectTransform;
            return rect != null && rect.rect.width > 0f ? rect.rect.width : 1f;
        }
    }

    /// <summary>
    /// Rebuilds the pages from items and shows the first one.
    /// </summary>
    public void Init(IEnumerable items)
    {
        ClearPages();
        List<object> list = new List<object>();
        if (items != null)
        {
            foreach (object item in items)
            {
                list.Add(item);
            }
        }
        itemCount = list.Count;

        if (scrollRect != null)
        {
            scrollRect.horizontal = isInteraction;
            scrollRect.vertical = false;
            if (content == null)
            {
                content = scrollRect.content;
            }
        }

        // A single page has nothing to loop to, so it is built once.
        int copies = itemCount > 1 ? 2 : 1;
        if (content != null && pagePrefab != null)
        {
            for (int i = 0; i < itemCount * copies; i++)
            {
                GameObject page = Instantiate(pagePrefab) as GameObject;
                page.transform.SetParent(content, false);
                page.transform.localScale = Vector3.one;
                page.SetActive(true);
                RectTransform pageRect = page.GetComponent<RectTransform>();
                if (pageRect != null)
                {
                    pageRect.anchoredPosition = new Vector2(i * PageWidth, pageRect.anchoredPosition.y);
                }
                BindingContext context = page.GetComponent<BindingContext>();
                if (context != null)
                {
                    context.DataInstance = list[i % itemCount];
                }
                pages.Add(page);
            }
            content.sizeDelta = new Vector2(itemCount * copies * PageWidth, content.sizeDelta.y);
        }

        timeCount = 0f;
        SetIndex(0);
        SetContentX(TargetX(curIndex));
    }

    public void OnNextPageH()
    {
        if (itemCount < 2)
        {
            return;
        }
        timeCount = 0f;
        // Past the last page of the second copy: jump back one copy first, so the move goes on
        // the same way without running out of pages.
        if (curIndex + 1 >= itemCount * 2)
        {
            JumpCopy(-itemCount);
        }
        SetIndex(curIndex + 1);
    }

    public void OnPrevPageH()
    {
        if (itemCount < 2)
        {
            return;
        }
        timeCount = 0f;
        if (curIndex - 1 < 0)
        {
            JumpCopy(itemCount);
        }
        SetIndex(curIndex - 1);
    }

    public void OnBeginDrag(PointerEventData eventData)
    {
        if (!isInteraction)
        {
            return;
        }
        isDragging = true;
    }

    /// <summary>
    /// Picks the page nearest to where the drag left the content and snaps to it.
    /// </summary>
    public void OnEndDrag(PointerEventData eventData)
    {
        isDragging = false;
        if (!isInteraction || content == null || itemCount == 0)
        {
            return;
        }
        if (scrollRect != null)
        {
            scrollRect.StopMovement();
        }
        timeCount = 0f;
        int index = Mathf.RoundToInt(-content.anchoredPosition.x / PageWidth);
        SetIndex(Mathf.Clamp(index, 0, pages.Count - 1));
    }

    void Update()
    {
        if (!IsInit || content == null || itemCount == 0)
        {
            return;
        }

        if (isAutoSlide && !isDragging && itemCount > 1)
        {
            timeCount += Time.deltaTime;
            if (timeCount >= timeAutoSlide)
            {
                OnNextPageH();
            }
        }

        if (!isDragging)
        {
            // Eases toward the page: each frame covers snapSpeed * deltaTime of the gap.
            float target = TargetX(curIndex);
            float x = Mathf.Lerp(content.anchoredPosition.x, target, Mathf.Clamp01(snapSpeed * Time.deltaTime));
            if (Mathf.Abs(x - target) < 0.5f)
            {
                x = target;
            }
            SetContentX(x);
        }
    }

    private void SetIndex(int index)
    {
        curIndex = index;
        if (onPageChanged != null)
        {
            onPageChanged.Invoke();
        }
    }

    /// <summary>
    /// Moves the index and the content by a whole copy of the items; the same item stays in view.
    /// </summary>
    private void JumpCopy(int offset)
    {
        curIndex += offset;
        if (content != null)
        {
            SetContentX(content.anchoredPosition.x - offset * PageWidth);
        }
    }

    private float TargetX(int index)
    {
        return -index * PageWidth;
    }

    private void SetContentX(float x)
    {
        if (content != null)
        {
            content.anchoredPosition = new Vector2(x, content.anchoredPosition.y);
        }
    }

    private void ClearPages()
    {
        foreach (GameObject page in pages)
        {
            if (page != null)
            {
                Destroy(page);
            }
        }
        pages.Clear();
        curIndex = 0;
        itemCount = 0;
    }
}
