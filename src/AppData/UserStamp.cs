/*
 * Stores one stamp the player owns: when it was received, its usage and expiry flags, and its
 * position. It serializes to and from a snake_case dictionary, and the master stamp is looked up
 * by Id and cached.
 */
#region

using System.Collections.Generic;
using MiniJSON;

#endregion

namespace AppData
{
    public class UserStamp : BaseModel, JsonSerializer, UserModel
    {
        public UserStamp()
        {
        }

        /// <summary>
        /// A new stamp gets the current time and position -1. ParseObject defaults a missing
        /// stamp_position to 0, so a loaded record without that key differs from a newly created
        /// one.
        /// </summary>
        public UserStamp(string stampId)
        {
            Id = stampId;
            ReceivedDate = TimeHelper.CurrentTimeStamp();
            StampPosition = -1;
        }

        public long ReceivedDate { get; set; }
        public bool IsUsing { get; set; }
        public bool IsExpired { get; set; }
        public int StampPosition { get; set; }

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
            var dict = GetDefaultDict();
            dict.Add("id", Id);
            dict.Add("received_date", ReceivedDate);
            dict.Add("is_using", IsUsing);
            dict.Add("is_expired", IsExpired);
            dict.Add("stamp_position", StampPosition);
            return dict;
        }

        public void Deserialize(Dictionary<string, object> dict)
        {
            ParseObject(dict);
        }

        public void Deserialize(string json)
        {
            var dict = Json.Deserialize(json) as Dictionary<string, object>;
            if (dict != null) ParseObject(dict);
        }

        private void ParseObject(Dictionary<string, object> data)
        {
            if (data == null) return;
            ParseDefaultData(data);
            Id = JsonParser.GetString(data, "id", string.Empty);
            ReceivedDate = JsonParser.GetLong(data, "received_date", 0L);
            IsUsing = JsonParser.GetBool(data, "is_using", false);
            IsExpired = JsonParser.GetBool(data, "is_expired", false);
            StampPosition = JsonParser.GetInt(data, "stamp_position", 0);
        }

        private MasterStamp _masterStamp;

        public MasterStamp MasterStamp
        {
            get
            {
                // Cached after the first lookup. A null result is looked up again on each access.
                if (_masterStamp == null)
                    _masterStamp = CRUDFactory.GetCRUDByModel<MasterStamp>().FindById(Id);
                return _masterStamp;
            }
        }

        /// <summary>
        /// Unlike the other models here, this leaves _masterStamp set, so the cached master stamp
        /// stays for the object's lifetime.
        /// </summary>
        public void ResetRef()
        {
        }
    }
}
