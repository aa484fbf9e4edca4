/*
 * Wraps one news record as a bindable list item that controls whether its title, banner or detail
 * is shown. The constructor copies content, title, message type and the update-date flag from the
 * record, and it turns the banner on only when the record has a banner resource id. OnExpandDetail
 * and OnCollapseDetail switch between the detail view and the title-and-banner view. Most setters
 * raise a property notification so bound views refresh. The title setter reflows the text before
 * storing it.
 */
using AppData;
using Foundation.Databinding.Model;
using System.Text.RegularExpressions;
using UnityEngine;
using UnityEngine.UI;

namespace AppData
{
    public class NewsItemController : ObservableObject
    {
        private MasterNews masterNews;
        private MessageTypeEnum messageType;
        private bool isShowBanner;
        private bool isShowNew = true;
        private bool isShowUpdateDate = true;
        private bool isShowTitle = true;
        private bool isShowDetail;
        private string detailContent = string.Empty;
        private string title = string.Empty;

        /// <summary>
        /// Public flag kept in step by the expand and collapse methods; unlike the Show properties,
        /// it raises no notification when it changes.
        /// </summary>
        public bool isExpand;
        private int index;

        public NewsItemController(MasterNews masterNews)
        {
            this.MasterNews = masterNews;

            // The record passed in must be non-null, because these reads dereference it right
            // after it is stored.
            DetailContent = MasterNews.Content;
            TitleNews = MasterNews.Title;
            MessageType = MasterNews.MessageType;
            IsShowUpdateDate = MasterNews.IsShowUpdateDate;

            if (!string.IsNullOrEmpty(MasterNews.BannerResourceId))
            {
                IsShowBanner = true;
            }
            else
            {
                IsShowBanner = false;
            }
        }

        public void OnExpandDetail()
        {
            IsShowDetail = true;
            // Expanding hides the banner and the title, so only the detail stays visible.
            IsShowBanner = false;
            IsShowTitle = false;
            isExpand = true;
        }
        public void OnCollapseDetail()
        {
            IsShowDetail = false;

            // Collapsing turns the banner back on only when the record has one, the same check the
            // constructor makes. Items without a banner therefore stay bannerless.
            if(!string.IsNullOrEmpty(MasterNews.BannerResourceId))
            {
                IsShowBanner = true;
            }
            IsShowTitle = true;
            isExpand = false;
        }

        public MasterNews MasterNews
        {
            get { return masterNews; }
            set
            {
                masterNews = value;
                NotifyProperty("MasterNews", masterNews);
            }
        }

        public MessageTypeEnum MessageType
        {
            get { return messageType; }
            set
            {
                // Unlike most setters in this class, this one and the DetailContent setter raise
                // no notification.
                messageType = value;
            }
        }

        public int Index
        {
            get { return index; }
            set
            {
                index = value;
                NotifyProperty("Index", index);
            }
        }

        public bool IsShowBanner
        {
            get { return isShowBanner; }
            set
            {
                isShowBanner = value;
                NotifyProperty("IsShowBanner", isShowBanner);
            }
        }

        public bool IsShowTitle
        {
            get { return isShowTitle; }
            set
            {
                isShowTitle = value;
                NotifyProperty("IsShowTitle", isShowTitle);
            }
        }
        public bool IsShowDetail
        {
            get { return isShowDetail; }
            set
            {
                isShowDetail = value;
                NotifyProperty("IsShowDetail", isShowDetail);
            }
        }

        public string DetailContent
        {
            get { return detailContent; }
            set
            {
                detailContent = value;
            }
        }
        public string TitleNews
        {
            get { return title; }
            set
            {
                title = value;
                // Splits the title on any line-break style. The title must be non-null, or
                // Regex.Split throws.
                string[] wordsInput = Regex.Split(title, "\r\n|\r|\n");
                string str = string.Empty;
                if(wordsInput.Length > 1)
                {
                    // With two or more lines, only the first two are kept, each followed by a
                    // newline. For example, "A\nB\nC" becomes "A\nB\n".
                    for (int i = 0; i < 2; i++)
                    {
                        str += wordsInput[i] + "\n";
                    }
                }
                else
                {
                    string line = wordsInput[0];
                    // A single line longer than 20 characters is broken after the 20th character,
                    // so a 25-character line becomes 20 characters, a newline, then 5 characters.
                    // A line of 20 characters or fewer is kept unchanged.
                    if (line.Length > 20)
                    {
                        str += line.Substring(0, 20) + "\n" + line.Substring(20, line.Length - 20);
                    }
                    else
                    {
                        str = line;
                    }
                }
                // The reflowed text replaces the raw value, so the getter returns the reflowed
                // form and not the string that was assigned.
                title = str;

                NotifyProperty("TitleNews", title);
            }
        }

        public bool IsShowNew
        {
            get { return isShowNew; }
            set
            {
                isShowNew = value;
                NotifyProperty("IsShowNew", isShowNew);
            }
        }

        public bool IsShowUpdateDate
        {
            get { return isShowUpdateDate; }
            set
            {
                isShowUpdateDate = value;
                NotifyProperty("IsShowUpdateDate", isShowUpdateDate);
            }
        }
    }
}
