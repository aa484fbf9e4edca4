namespace EnhancedUI.EnhancedScroller
{
    /// <summary>
    /// スナップ情報のデリゲートコールバック用（スクローラーがセルにスナップされる（つまり位置ぴったりで止まる場合））
    /// </summary>
    public delegate void ScrollerSnappedDelegate(EnhancedScroller scroller, int cellIndex, int dataIndex);
}
