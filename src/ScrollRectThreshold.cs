using System;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.UI;

/// <summary>
/// A ScrollRect that only starts scrolling once the pointer has moved past a small threshold, so
/// a tap on a button inside the list is not taken for a drag. When the pointer is let go after a
/// drag, onPointerUpContent reports the normalized position the content was left at (LoopScroll
/// snaps its panels from there).
/// </summary>
public class ScrollRectThreshold : ScrollRect
{
    [Serializable]
    public class PointerUpContentEvent : UnityEvent<Vector2>
    {
    }

    /// <summary>
    /// Distance in pixels the pointer must travel before the content follows it.
    /// </summary>
    private const float DRAG_THRESHOLD = 10f;

    public PointerUpContentEvent onPointerUpContent = new PointerUpContentEvent();

    private bool _isPressing;
    private bool _isScrolling;
    private Vector2 _pressPosition;

    public override void OnBeginDrag(PointerEventData eventData)
    {
        if (eventData.button != PointerEventData.InputButton.Left)
        {
            return;
        }
        _isPressing = true;
        _isScrolling = false;
        _pressPosition = eventData.position;
    }

    public override void OnDrag(PointerEventData eventData)
    {
        if (!_isPressing)
        {
            return;
        }
        if (!_isScrolling)
        {
            if ((eventData.position - _pressPosition).magnitude < DRAG_THRESHOLD)
            {
                return;
            }
            // The drag starts where the threshold was passed, so the content does not jump.
            _isScrolling = true;
            base.OnBeginDrag(eventData);
        }
        base.OnDrag(eventData);
    }

    public override void OnEndDrag(PointerEventData eventData)
    {
        if (!_isPressing)
        {
            return;
        }
        _isPressing = false;
        if (_isScrolling)
        {
            _isScrolling = false;
            base.OnEndDrag(eventData);
        }
        onPointerUpContent.Invoke(normalizedPosition);
    }
}
