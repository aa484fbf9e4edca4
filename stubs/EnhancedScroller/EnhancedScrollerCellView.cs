// Stand-in for EnhancedScroller (EnhancedUI.EnhancedScroller.EnhancedScrollerCellView): the base script of a list
// row (src's GuildRankingView, RewardPointView, ChatCellView, ...). The scroller keeps which data index a view shows.
using UnityEngine;

namespace EnhancedUI.EnhancedScroller
{
    public class EnhancedScrollerCellView : MonoBehaviour
    {
        internal int dataIndex = -1;
        internal int cellIndex = -1;
    }
}
