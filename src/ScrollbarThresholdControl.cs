/*
 * Applies the same scrollbar visibility rule to a ScrollRectThreshold. Both bars are hidden in
 * Awake, and on every scroll change the vertical bar is shown only while the content is taller
 * than this RectTransform.
 */
using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof(ScrollRectThreshold))]
public class ScrollbarThresholdControl : MonoBehaviour
{
    private ScrollRectThreshold _scrollRect;
    private RectTransform _rectTransform;

    private RectTransform _content;

    private void Awake()
    {
        _scrollRect = GetComponent<ScrollRectThreshold>();
        _rectTransform = GetComponent<RectTransform>();
        // If the component is missing, this check fails and no listener is registered, so the bars
        // are never touched.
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
            // Equal heights count as fitting, so the bar stays hidden.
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
