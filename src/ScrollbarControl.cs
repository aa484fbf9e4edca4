/*
 * Shows a ScrollRect's vertical scrollbar only when its content is taller than this RectTransform.
 * Awake hides both scrollbars and listens to scroll changes. Each change then compares the two
 * heights. The horizontal scrollbar stays hidden, and visibility is re-evaluated only when the
 * scroll value changes.
 */
using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof(ScrollRect))]
public class ScrollbarControl : MonoBehaviour
{
    private ScrollRect _scrollRect;
    private RectTransform _rectTransform;

    private RectTransform _content;

    private void Awake()
    {
        _scrollRect = GetComponent<ScrollRect>();
        _rectTransform = GetComponent<RectTransform>();
        if (_scrollRect)
        {
            if (_scrollRect.verticalScrollbar != null)
            {
                _scrollRect.verticalScrollbar.gameObject.SetActive(false);
            }
            if (_scrollRect.horizontalScrollbar != null)
            {
                _scrollRect.horizontalScrollbar.gameObject.SetActive(false);
            }
            _content = _scrollRect.content;
            _scrollRect.onValueChanged.AddListener(OnValudeChange);
        }
    }

    private void OnValudeChange(Vector2 val)
    {
        if (_scrollRect.vertical && _scrollRect.verticalScrollbar != null)
        {
            // Equal heights count as fitting, so content exactly as tall as the view keeps the bar
            // hidden.
            if (_rectTransform.rect.height >= _content.rect.height)
            {
                if (_scrollRect.verticalScrollbar.gameObject.activeSelf)
                {
                    _scrollRect.verticalScrollbar.gameObject.SetActive(false);
                }
            }
            else
            {
                if (!_scrollRect.verticalScrollbar.gameObject.activeSelf)
                {
                    _scrollRect.verticalScrollbar.gameObject.SetActive(true);
                }
            }
        }
    }
}
