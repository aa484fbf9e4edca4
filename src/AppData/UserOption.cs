/*
 * Stores the player's settings, keyed by Id and round-tripped through MiniJSON. They cover alert
 * toggles, chart display, action notifications and two audio levels.
 */
using System.Collections.Generic;
using MiniJSON;
using UnityEngine;

namespace AppData
{
    public class UserOption : BaseModel, JsonSerializer, UserModel
    {
        /// <summary>
        /// A new instance has every flag false and both volumes at 0. The defaults of true and 8
        /// apply only when a record is deserialized with keys missing.
        /// </summary>
        public UserOption()
        {
        }

        
        public bool IsAlertFullStamina { get; set; }
        
        public bool IsAlertEvent { get; set; }
        
        public bool IsAlertInviteFriend { get; set; }

        public bool IsAlertRentalReturn { get; set; }

        public bool IsShowChart { get; set; }

        public bool IsAlertArenaStart { get; set; }
        
        public float MusicBackground { get; set; }

        public float SoundEffect { get; set; }

        public bool IsNotifyAction { get; set; }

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
            // Keys are written in a different order from ParseObject. Each key written here is
            // read there, so the order has no effect on the dictionary.
            Dictionary<string, object> dict = GetDefaultDict();
            dict.Add("id", Id);
            dict.Add("is_alert_full_stamina", IsAlertFullStamina);
            dict.Add("is_alert_event", IsAlertEvent);
            dict.Add("is_alert_invite_friend", IsAlertInviteFriend);
            dict.Add("is_alert_rental_return", IsAlertRentalReturn);
            dict.Add("music_background", MusicBackground);
            dict.Add("sound_effect", SoundEffect);
            dict.Add("is_show_chart", IsShowChart);
            dict.Add("is_alert_arena_start", IsAlertArenaStart);
            dict.Add("is_notify_action", IsNotifyAction);
            return dict;
        }

        public void Deserialize(Dictionary<string, object> dict)
        {
            ParseObject(dict);
        }

        public void Deserialize(string json)
        {
            // JSON that is not an object leaves all settings unchanged.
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
                Id = JsonParser.GetString(data, "id", string.Empty);
                // Each alert toggle defaults to true when its key is absent, so a record without a
                // given key reads that setting as enabled.
                IsAlertFullStamina = JsonParser.GetBool(data, "is_alert_full_stamina", true);
                IsAlertEvent = JsonParser.GetBool(data, "is_alert_event", true);
                IsAlertInviteFriend = JsonParser.GetBool(data, "is_alert_invite_friend", true);
                IsAlertRentalReturn = JsonParser.GetBool(data, "is_alert_rental_return", true);
                IsShowChart = JsonParser.GetBool(data, "is_show_chart", true);
                // Both audio levels default to 8 when absent, and the code sets no range for them.
                MusicBackground = JsonParser.GetFloat(data, "music_background", 8f);
                SoundEffect = JsonParser.GetFloat(data, "sound_effect", 8f);
                IsAlertArenaStart = JsonParser.GetBool(data, "is_alert_arena_start", true);
                IsNotifyAction = JsonParser.GetBool(data, "is_notify_action", true);
            }
        }
        public void ResetRef()
        {
        }
    }
}
