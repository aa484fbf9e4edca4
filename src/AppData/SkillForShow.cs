/*
 * Holds a skill title and attribute type for display. Its unlock flag defaults to true when the
 * constructor's last argument is omitted.
 */
using MiniJSON;

namespace AppData
{
    public class SkillForShow
    {
        public SkillForShow()
        {

        }

        public SkillForShow(string title, AttributeTypeEnum type, bool isUnlock = true)
        {
            this.Title = title;
            this.Type = type;
            this.IsUnLock = isUnlock;
        }
        public string Title { get; set; }

        public AttributeTypeEnum Type { get; set; }

        public bool IsUnLock { get; set; }
    }
}
