/*
 * Persists an earned title as an id, a state byte and a new flag. It lazily looks up the master
 * record by the same Id, so HeadTitle and TailTitle can read its before and after messages.
 * ResetRef drops the cached master, so the next read queries the store again.
 */
using MiniJSON;
using System.Collections.Generic;

namespace AppData
{
    /// <summary>
    /// A title the player has earned; Id is the master title id. The head and tail texts come from
    /// the master title.
    /// </summary>
    public class UserShougou : BaseModel, JsonSerializer, UserModel
    {
        private MasterShougou _masterShougou;

        public UserShougou()
        {
        }

        public byte State { get; set; }

        public bool IsNew { get; set; }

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
            dict.Add("state", State);
            dict.Add("is_new", IsNew);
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

        /// <summary>
        /// State is read as a byte with 0 as its default, and IsNew as false when absent, matching
        /// what ToDict writes.
        /// </summary>
        private void ParseObject(Dictionary<string, object> data)
        {
            if (data != null)
            {
                ParseDefaultData(data);
                Id = JsonParser.GetString(data, "id", string.Empty);
                State = JsonParser.GetByte(data, "state", 0);
                IsNew = JsonParser.GetBool(data, "is_new", false);
            }
        }

        public MasterShougou MasterShougou
        {
            get
            {
                // The cache only holds a record that was found. When FindById returns null, the
                // lookup repeats on every read until a record is found.
                if (_masterShougou == null && !string.IsNullOrEmpty(Id))
                {
                    _masterShougou = CRUDFactory.GetCRUDByModel<MasterShougou>().FindById(Id);
                }
                return _masterShougou;
            }
        }

        /// <summary>
        /// The text shown before the name.
        /// </summary>
        public string HeadTitle
        {
            // Returns an empty string when no master title is found for Id, so callers can show
            // the text without a null check. TailTitle behaves the same with AfterMessage.
            get { return MasterShougou != null ? MasterShougou.BeforeMessage : string.Empty; }
        }

        /// <summary>
        /// The text shown after the name.
        /// </summary>
        public string TailTitle
        {
            get { return MasterShougou != null ? MasterShougou.AfterMessage : string.Empty; }
        }

        public void ResetRef()
        {
            _masterShougou = null;
        }
    }
}
