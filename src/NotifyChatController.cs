using UI;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// A notice row in the guild chat (member joined, battle result ...): one centred text line,
/// with no name, icon or time. The chat scroller also uses its ChatLog text to measure a notice
/// row's height.
/// </summary>
public class NotifyChatController : ChatCellView
{
    public Text ChatLog;

    public override void SetData(bool isFriend, ChatRoomInfo chatLog)
    {
        ChatInfo = chatLog;
        ChatLog.text = chatLog.TextChat;
        HideChat(chatLog.IsHide);
    }

    /// <summary>
    /// Hidden notices keep their text but get alpha 0, so the row keeps its size.
    /// </summary>
    public override void HideChat(bool isHide)
    {
        if (ChatInfo != null)
        {
            ChatInfo.IsHide = isHide;
        }
        Color color = ChatLog.color;
        color.a = isHide ? 0f : 1f;
        ChatLog.color = color;
    }

    /// <summary>
    /// Notices have no icon.
    /// </summary>
    public override void LoadIcon()
    {
    }
}
