namespace EnhancedUI.EnhancedScroller
{
    /// <summary>
    /// スクローラーがスクロールの開始と終了の通知を受けます
    /// </summary>
    public delegate void ScrollerScrollingChangedDelegate(EnhancedScroller scroller, bool scrolling);
}
