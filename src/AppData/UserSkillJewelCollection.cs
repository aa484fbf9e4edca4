/*
 * Records one skill jewel collection entry as an Id and a state byte, read and written as flat
 * dictionaries through MiniJSON.
 */
using MiniJSON;
using System.Collections.Generic;

namespace AppData
{
    /// <summary>
    /// Whether the player has ever owned a skill jewel; Id is the master jewel id.
    /// </summary>
    public class UserSkillJewelCollection : BaseModel, JsonSerializer, UserModel
    {
        /// <summary>
        /// State is stored as a byte, not as this enum. Compare it with a cast such as
        /// (byte)StateType.POSSESSION, which is 1.
        /// </summary>
        public enum StateType
        {
            NONE = 0,
            POSSESSION = 1
        }

        public UserSkillJewelCollection()
        {
        }

        public byte State { get; set; }

        public string GetId()
        {
            return Id;
        }

        public string Serialize()
        {
            return Json.Serialize(ToDict());
        }

        /// <summary>
        /// Writes the state as its raw byte, the form ParseObject reads back with GetByte.
        /// </summary>
        public Dictionary<string, object> ToDict()
        {
            Dictionary<string, object> dict = GetDefaultDict();
            dict.Add("id", Id);
            dict.Add("state", State);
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
        /// A null dictionary changes nothing. A missing "state" reads as 0, the NONE value.
        /// </summary>
        private void ParseObject(Dictionary<string, object> data)
        {
            if (data != null)
            {
                ParseDefaultData(data);
                Id = JsonParser.GetString(data, "id", string.Empty);
                State = JsonParser.GetByte(data, "state", 0);
            }
        }

        public void ResetRef()
        {
        }
    }
}
