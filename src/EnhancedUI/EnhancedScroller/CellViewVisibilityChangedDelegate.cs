namespace EnhancedUI.EnhancedScroller
{
    /// <summary>
    /// セルがスクロールで表示/非表示になった時に通知を受けます。跳ね返りに驚かないでください。
    /// </summary>
    public delegate void CellViewVisibilityChangedDelegate(EnhancedScrollerCellView cellView);
}
