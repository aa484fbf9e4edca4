/*
 * Keeps a horizontal ScrollRect looping over a fixed set of content children. Init records the
 * active children as the pool, and each Update compares the content's x offset with the view
 * width. When the offset passes a threshold, Update moves one child to the other end and shifts
 * the content by that child's width, so the visible items stay in place. That shift is also added
 * to dragOffset, which OnDrag uses to restart the drag. The button handlers tween
 * horizontalNormalizedPosition with LeanTween and switch the layout components off while the tween
 * runs.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

[SerializeField]
public class LoopScrollRectGachaChoice : ScrollRect
{
    /// <summary>
    /// Holds the cached RectTransform behind t.
    /// </summary>
    private RectTransform _t;
    /// <summary>
    /// Index into prefabItems of the item that is currently the first sibling.
    /// </summary>
    private int itemTypeStart = 0;
    private int itemTypeEnd = 0;
    private bool init = false;
    private List<RectTransform> prefabItems = new List<RectTransform>();
    /// <summary>
    /// Total content shift made by looping since the last drag restart, with x negative for items
    /// added at the start.
    /// </summary>
    private Vector2 dragOffset = Vector2.zero;

    /// <summary>
    /// Looks up the RectTransform once and reuses it after that.
    /// </summary>
    protected new RectTransform t
    {
        get
        {
            if (_t == null)
            {
                _t = GetComponent<RectTransform>();
            }
            return _t;
        }
    }

    /// <summary>
    /// Only children that are active at the time of this call become loop items. Update does
    /// nothing until this has run.
    /// </summary>
    public void Init()
    {
        init = true;
        foreach (RectTransform child in content)
        {
            if (child.gameObject.activeSelf)
            {
                prefabItems.Add(child);
            }
        }
    }

    private void Update()
    {
        if (!Application.isPlaying || !init)
        {
            return;
        }

        // With OneOrMinusOne being -1 this reads -content.x; for a width of 800, x = -300 gives
        // 300 < 400 and adds at the start, while x = -900 gives 900 > 800 and adds at the end.
        if (GetDimension(content.localPosition) * OneOrMinusOne() < GetDimension(t.sizeDelta) * 0.5f)
        {
            NewItemAtStart();
        }
        else if (GetDimension(content.localPosition) * OneOrMinusOne() > GetDimension(t.sizeDelta))
        {
            NewItemAtEnd();
        }
    }

    private RectTransform NewItemAtStart()
    {
        // Steps back with wraparound, so the item before the current first becomes first.
        Subtract(ref itemTypeStart);

        RectTransform newItem = InstantiateNextItem(itemTypeStart);
        newItem.SetAsFirstSibling();
        // Moves the content left by the item's size (GetVector negates it); with minWidth 200 and
        // spacing 20, x drops by 220.
        content.localPosition += (Vector3)GetVector(GetSize(newItem));
        dragOffset += GetVector(GetSize(newItem));
        return newItem;
    }

    private RectTransform NewItemAtEnd()
    {
        // The current first sibling moves to the end, and the item after it becomes the first.
        itemTypeEnd = itemTypeStart;
        Add(ref itemTypeStart);

        // Passes the old first index, so that child moves to the end.
        RectTransform newItem = InstantiateNextItem(itemTypeEnd);
        newItem.SetAsLastSibling();
        content.localPosition -= (Vector3)GetVector(GetSize(newItem));
        dragOffset -= GetVector(GetSize(newItem));
        return newItem;
    }

    /// <summary>
    /// Returns the existing pooled child at that index, which is then reordered.
    /// </summary>
    private RectTransform InstantiateNextItem(int itemType)
    {
        RectTransform nextItem = prefabItems[itemType];
         
        return nextItem;
    }

    public override void OnBeginDrag(UnityEngine.EventSystems.PointerEventData eventData)
    {
        dragOffset = Vector2.zero;
        base.OnBeginDrag(eventData);
    }
    // Called when the current drag is changed
    public override void OnDrag(UnityEngine.EventSystems.PointerEventData eventData)
    {
        // Ending and starting the drag again makes the base ScrollRect take the shifted content
        // position as the new drag start, so the drag does not undo the loop shift.
        if (dragOffset != Vector2.zero)
        {
            this.OnEndDrag(eventData);
            this.OnBeginDrag(eventData);
            dragOffset = Vector2.zero;
        }
        base.OnDrag(eventData);
    }

    /// <summary>
    /// Wraps below zero; with three items, 0 becomes 2.
    /// </summary>
    private void Subtract(ref int i)
    {
        i--;
        if (i == -1)
            i = prefabItems.Count - 1;
    }

    /// <summary>
    /// Wraps at the count; with three items, 2 becomes 0.
    /// </summary>
    private void Add(ref int i)
    {
        i++;
        if (i == prefabItems.Count)
            i = 0;
    }

    public void MoveTo(float item)
    {
        MoveScroolTo(item);
    }

    protected float GetSize(RectTransform item)
    {
        // Needs a HorizontalLayoutGroup on content and a LayoutElement on each item; the size is
        // minWidth plus spacing.
        float contentSpacing = ((HorizontalLayoutGroup)content.GetComponent<HorizontalLayoutGroup>()).spacing;
        return item.GetComponent<LayoutElement>().minWidth + contentSpacing;
    }
    protected float GetDimension(Vector2 vector)
    {
        return vector.x;

    }
    protected Vector2 GetVector(float value)
    {
        return new Vector2(-value, 0);
    }

    protected float GetPos(RectTransform item)
    {
        return -item.localPosition.x - content.localPosition.x;
    }

    protected int OneOrMinusOne()
    {
        return -1;
    }


    public void OnClickLeft()
    {
        MoveScroolTo(0);
    }

    public void OnClickRight()
    {
        MoveScroolTo(1);
    }

    private void MoveScroolTo(float index)
    {
        // Layout and size fitting are turned off during the 0.2-second tween and turned back on in
        // CompleteMoveScroll.
        content.GetComponent<HorizontalLayoutGroup>().enabled = false;
        content.GetComponent<ContentSizeFitter>().enabled = false;
        LeanTween.value(gameObject, horizontalNormalizedPosition, index, 0.2f).setOnUpdate(TweenedSomeValue).setOnComplete(CompleteMoveScroll);
    }
    private void CompleteMoveScroll()
    {
        content.GetComponent<HorizontalLayoutGroup>().enabled = true;
        content.GetComponent<ContentSizeFitter>().enabled = true;
    }
    private void TweenedSomeValue(float val)
    {
        horizontalNormalizedPosition = val;
    }
}
