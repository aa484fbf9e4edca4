/*
 * Abstract base for chat row cells in the scroller; subclasses fill row data, hide message text
 * and load icons.
 */
using EnhancedUI.EnhancedScroller;
using UI;

public abstract class ChatCellView : EnhancedUI.EnhancedScroller.EnhancedScrollerCellView {
    public ChatRoomInfo ChatInfo;
    // xử lý hiển thị dữ liệu
    public abstract void SetData(bool isFriend, ChatRoomInfo chatLog);
    public abstract void HideChat(bool isHide);
    public abstract void LoadIcon();
}
