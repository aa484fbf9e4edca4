using UnityEngine;

namespace EnhancedUI.EnhancedScroller
{
    /// <summary>
    /// scrollerがScrolledしたときに通知を受ける
    /// </summary>
    public delegate void ScrollerScrolledDelegate(EnhancedScroller scroller, Vector2 val, float scrollPosition);
}
