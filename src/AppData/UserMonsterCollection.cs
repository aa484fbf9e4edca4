/*
 * Stores a player's collection record for one monster, keyed by Id, with state, use counts,
 * over-limit records and two timestamps. ToDict and ParseObject use the same snake_case keys, so a
 * record round-trips through MiniJSON. The matching master monster is looked up lazily by the same
 * Id and cached until ResetRef.
 */
using MiniJSON;
using System.Collections.Generic;

namespace AppData
{
    public class UserMonsterCollection : BaseModel, JsonSerializer, UserModel
    {
        private MasterMonster _masterMonster;
        public UserMonsterCollection()
        {
        }

        public byte State { get; set; }

        public int UsedTimes { get; set; }

        public byte OverLimitMaxTimes { get; set; }

        public byte HighestOverLimit { get; set; }

        public long FirstTimeCollected { get; set; }

        public long FirstTimeLimit { get; set; }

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
            // GetDefaultDict supplies the base model's fields first. The keys added after it must
            // stay in step with the keys read in ParseObject.
            Dictionary<string, object> dict = GetDefaultDict();
            dict.Add("id", Id);
            dict.Add("state", State);
            dict.Add("used_times", UsedTimes);
            dict.Add("over_limit_max_times", OverLimitMaxTimes);
            dict.Add("highest_over_limit", HighestOverLimit);
            dict.Add("first_time_collected", FirstTimeCollected);
            dict.Add("first_time_limit", FirstTimeLimit);
            return dict;
        }

        public void Deserialize(Dictionary<string, object> dict)
        {
            ParseObject(dict);
        }

        public void Deserialize(string json)
        {
            // Input that does not parse to a JSON object is ignored, and every field stays
            // unchanged.
            Dictionary<string, object> dict = Json.Deserialize(json) as Dictionary<string, object>;
            if (dict != null)
            {
                ParseObject(dict);
            }
        }

        private void ParseObject(Dictionary<string, object> data)
        {
            // A null dictionary leaves the object as it is.
            if (data != null)
            {
                ParseDefaultData(data);
                Id = JsonParser.GetString(data, "id", string.Empty);
                State = JsonParser.GetByte(data, "state");
                UsedTimes = JsonParser.GetInt(data, "used_times");
                OverLimitMaxTimes = JsonParser.GetByte(data, "over_limit_max_times");
                HighestOverLimit = JsonParser.GetByte(data, "highest_over_limit");
                FirstTimeCollected = JsonParser.GetLong(data, "first_time_collected");
                FirstTimeLimit = JsonParser.GetLong(data, "first_time_limit");
            }
        }

        public MasterMonster MasterMonsterObj
        {
            get
            {
                if(_masterMonster == null)
                {
                    // The record's own Id doubles as the master monster id. A found master is
                    // cached, while a null result is retried on the next read.
                    _masterMonster = CRUDFactory.GetCRUDByModel<MasterMonster>().FindById((Id).ToString());
                }
                return _masterMonster;
            }
        }
        public void ResetRef()
        {
            this._masterMonster = null;
        }
    }
}
