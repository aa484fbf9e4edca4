// Stand-in for EnhancedScroller (EnhancedUI.EnhancedScroller.IEnhancedScrollerDelegate): what the scroller asks its
// data source, as src's scroll lists (FlyChatScroll, ScrollGuildRanking, ScrollPersonalRanking, ScrollRewardPoint,
// ScrollGuildDetailRanking) implement it: the number of cells, each cell's size along the scroll axis, and the cell
// view for a data index.
namespace EnhancedUI.EnhancedScroller
{
    public interface IEnhancedScrollerDelegate
    {
        int GetNumberOfCells(EnhancedScroller scroller);

        float GetCellViewSize(EnhancedScroller scroller, int dataIndex);

        EnhancedScrollerCellView GetCellView(EnhancedScroller scroller, int dataIndex, int cellIndex);
    }
}
