/*
 * Holds the display data for one chat row: the value that OnCreateMessage returns and that cell
 * views receive. IsEmoChat chooses between stamp and text layout, HideChat writes IsHide back
 * here, and IsMine and IsNotify choose the row template.
 */
namespace UI {
    public class ChatRoomInfo {
        public string IdChat {
            get;
            set;
        }

        public string UserName {
            get;
            set;
        }

        public string ImageId {
            get;
            set;
        }

        public string TextChat {
            get;
            set;
        }

        public string TimeSendMessage {
            get;
            set;
        }

        public int EmoId {
            get;
            set;
        }

        public bool IsMine {
            get;
            set;
        }

        public bool IsEmoChat {
            get;
            set;
        }

        public bool IsHide {
            get;
            set;
        }

        public bool IsNotify {
            get;
            set;
        }

        public string NotifyType {
            get;
            set;
        }
    }
}
