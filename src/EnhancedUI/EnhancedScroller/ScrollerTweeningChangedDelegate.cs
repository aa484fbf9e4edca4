namespace EnhancedUI.EnhancedScroller
{
    /// <summary>
    /// スクローラーがトゥイーンの開始と終了の通知を受けるためのデリゲートコールバック
    /// </summary>
    public delegate void ScrollerTweeningChangedDelegate(EnhancedScroller scroller, bool tweening);
}
