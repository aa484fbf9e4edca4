/*
 * Draws one chat message row as either a text bubble or an emoticon stamp, with the timestamp
 * placed beside it. CreateChatLog stores the info and switches between the text and emoticon
 * containers. For text rows it sets the text color and sizes the bubble from the measuring Text
 * copies through DelayShowText. It then calls LoadIcon, which requests sprites asynchronously.
 * OnSpriteLoaded drops any sprite whose id no longer matches the current ChatInfo, because
 * scroller cells can be reassigned before a load finishes.
 */
using UnityEngine;
using UnityEngine.UI;
using UI;

public class ChatContentController : ChatCellView {
    public bool IsLeft;
    public Image Avatar;
    public Image Stamp;
    public Text ChatLog;
    public Text ChatTime;
    public Text Name;
    public Text TempChatWidth;
    public Text TempChatHeight;
    public GameObject ChatContent;
    public GameObject EmoContent;
    public RectTransform Text_time;
    public LayoutElement Bg_chat;
    /// <summary>
    /// Emoticon rows always put the timestamp at y 85; DelayShowText overwrites the text-row value
    /// with 88 or 75 for each row.
    /// </summary>
    float _emoTimeChatPos = 85f;
    float _textTimeChatPos = 70f;

    public void CreateChatLog(ChatRoomInfo chatLog) {
        ChatInfo = chatLog;

        Name.text = chatLog.UserName;
        if(!chatLog.IsEmoChat) {
            ChatContent.SetActive(true);
            EmoContent.SetActive(false);
            ChatLog.text = chatLog.TextChat;
            // The same string goes into two measuring Text components so DelayShowText can read
            // preferred width and preferred height separately.
            TempChatWidth.text = chatLog.TextChat;
            TempChatHeight.text = chatLog.TextChat;
            // Hidden messages keep their text but get alpha 0. The left and right colors here must
            // match HideChat.
            if(chatLog.IsHide) {
                ChatLog.color = new Color32(255, 255, 255, 0);
            } else {
                if(IsLeft) {
                    ChatLog.color = new Color32(6, 32, 54, 255);
                } else {
                    ChatLog.color = new Color32(40, 60, 28, 255);
                }
            }
            DelayShowText();
        } else {
            if(!IsLeft) {
                // Emoticon rows use a fixed timestamp x of 285, negative on right-side rows.
                Text_time.anchoredPosition = new Vector3(-285, _emoTimeChatPos);
            } else {
                Text_time.anchoredPosition = new Vector3(285, _emoTimeChatPos);
            }
            EmoContent.SetActive(true);
            ChatContent.SetActive(false);
        }
        ChatTime.text = chatLog.TimeSendMessage;

        LoadIcon();
    }

    /// <summary>
    /// Writes IsHide back into the shared ChatInfo so later re-renders of that info keep the state.
    /// Only the color changes; the bubble size is kept.
    /// </summary>
    public override void HideChat(bool isHide) {
        ChatInfo.IsHide = isHide;
        if(isHide) {
            ChatLog.color = new Color32(255, 255, 255, 0);
        } else {
            if(IsLeft) {
                ChatLog.color = new Color32(6, 32, 54, 255);
            } else {
                ChatLog.color = new Color32(40, 60, 28, 255);
            }
        }
    }

    private void DelayShowText() {
        var widthText = TempChatWidth.preferredWidth;
        var heightText = TempChatHeight.preferredHeight;
        // Counts whole 18-unit steps of measured height. A height of 40 gives 2 steps and
        // 2*17.25+50 = 84.5, which is raised to the 87.25 minimum. A height of 60 gives 3 steps
        // and 101.75.
        int extraLines = (int)(heightText / 18f);
        // Adds 70 of padding, then clamps to 90..375: a preferred width of 10 becomes 80, then 90;
        // a width of 400 becomes 470, then 375.
        widthText += 70f;

        // bg
        Bg_chat.minWidth = widthText;
        if(widthText > 375) {
            Bg_chat.minWidth = 375;
        } else if(widthText < 90) {
            Bg_chat.minWidth = 90;
        }
        Bg_chat.minHeight = (extraLines * 17.25f + 50f) > 87.25f ? (extraLines * 17.25f + 50f) : 87.25f;

        // A single line (extraLines 0) places the time label higher, at 88 instead of 75.
        if(extraLines == 0) {
            _textTimeChatPos = 88;
        } else {
            _textTimeChatPos = 75f;
        }

        // The timestamp sits 105 beyond the bubble width. On right rows x is negative: a minWidth
        // of 200 gives x -305.
        if(!IsLeft) {
            Text_time.anchoredPosition = new Vector3(-(Bg_chat.minWidth + 105f), _textTimeChatPos);
        } else {
            Text_time.anchoredPosition = new Vector3(Bg_chat.minWidth + 105f, _textTimeChatPos);
        }
    }

    public override void LoadIcon() {
        if(ChatInfo == null)
            return;

        // The stamp sprite is keyed by the EmoId string, and the avatar is requested separately
        // when ImageId is non-empty, so one row can trigger both loads. Each callback captures the
        // id as it was at request time.
        if(ChatInfo.IsEmoChat) {
            var tempId = ChatInfo.EmoId.ToString();
            TextureManager.Instance.LoadResourceToSprite(ChatInfo.EmoId.ToString(), (sprite) => {
                OnSpriteLoaded(Stamp, sprite, tempId);
            });
        }
        
        if(!string.IsNullOrEmpty(ChatInfo.ImageId)) {
            var tempId = ChatInfo.ImageId;
            TextureManager.Instance.LoadResourceToSprite(ChatInfo.ImageId, (sprite) => {
                OnSpriteLoaded(Avatar, sprite, tempId);
            });
        }
    }

    private void OnSpriteLoaded(Image target, Sprite sprite, string resourceId = "") {
        // A sprite is accepted if its request id equals the current EmoId (emoticon rows) or
        // ImageId. Otherwise the cell was given different data before loading finished, and the
        // sprite is discarded.
        var isRightSprite = ChatInfo != null ? ((ChatInfo.IsEmoChat && ChatInfo.EmoId.ToString() == resourceId) || ChatInfo.ImageId == resourceId) : false;
        if(target != null && isRightSprite) {
            // The previous color is saved first. The tween then runs over 0.01 s from that color
            // at alpha 0 back to the saved color.
            var _color = target.color;
            target.color = Color.white;
            target.sprite = sprite;
            LeanTween.value(gameObject, new Color(_color.r, _color.g, _color.b, 0f), _color, 0.01f);
        }
    }

    public override void SetData(bool isFriend, ChatRoomInfo chatLog) {
        CreateChatLog(chatLog);
    }
}
