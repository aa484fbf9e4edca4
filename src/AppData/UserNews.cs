/*
 * Keeps a per-item read count and list view count keyed by Id. StorageType reports it as stored
 * locally only, and it round-trips through MiniJSON with the same keys in ToDict and ParseObject.
 */
using System.Collections.Generic;
using MiniJSON;

namespace AppData
{
    public class UserNews : BaseModel, JsonSerializer, UserModel
    {
        /// <summary>
        /// A new instance starts with an empty Id and both counters at zero.
        /// </summary>
        public UserNews()
        {
            Id = string.Empty;
            ReadCount = 0;
            ViewInList = 0;
        }

        /// <summary>
        /// The counters are ushort, so they hold 0 to 65535, and their setters are internal to the
        /// assembly.
        /// </summary>
        public ushort ReadCount { get; internal set;}

        public ushort ViewInList { get; internal set; }
        
        /// <summary>
        /// Reports LocalOnly to the base model's storage query.
        /// </summary>
        public override StorageTypeEnum StorageType()
        {
            return StorageTypeEnum.LocalOnly;
        }

        public string GetId()
        {
            return Id;
        }

        public string Serialize()
        {
            return Json.Serialize(ToDict());
        }

        public Dictionary<string, object> ToDict()
        {
            Dictionary<string, object> dict = GetDefaultDict();
            dict.Add("id", Id);
            dict.Add("read_count", ReadCount);
            dict.Add("view_in_list", ViewInList);
            return dict;
        }

        public void Deserialize(Dictionary<string, object> dict)
        {
            ParseObject(dict);
        }

        public void Deserialize(string json)
        {
            Dictionary<string, object> dict = Json.Deserialize(json) as Dictionary<string, object>;
            if (dict != null)
            {
                ParseObject(dict);
            }
        }

        private void ParseObject(Dictionary<string, object> data)
        {
            if (data != null)
            {
                ParseDefaultData(data);
                // A missing id is read as the empty string rather than null.
                Id = JsonParser.GetString(data, "id", string.Empty);
                ReadCount = JsonParser.GetUshort(data, "read_count");
                ViewInList = JsonParser.GetUshort(data, "view_in_list");
            }
        }

        public void ResetRef()
        {
        }
    }
}
