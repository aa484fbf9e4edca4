/*
 * Carries one guild notification message and its type as a sync-only model with a GUID id assigned
 * at construction. ToDict writes three keys on top of the base-model fields, and ParseObject reads
 * the same keys back after ParseDefaultData.
 */
using UnityEngine;
using MiniJSON;
using System.Collections.Generic;


namespace AppData
{
    public class UserGuildNotify : BaseModel, JsonSerializer, UserModel
    {
        public UserGuildNotify()
        {
            Id = GuidService.GetGUID();
        }

        public GuildMessageTypeEnum MessageType { set; get; }
        public string Message { set; get; }
        public override bool NeedLogTime()
        {
            return true;
        }

        public override StorageTypeEnum StorageType()
        {
            return StorageTypeEnum.SyncOnly;
        }

        public string GetId()
        {
            return Id;
        }

        public string Serialize()
        {
            return Json.Serialize(ToDict());
        }

        /// <summary>
        /// Replaces the constructor's GUID; ParseObject also overwrites Id from the id key.
        /// </summary>
        public void setID(string Id)
        {
            this.Id = Id;
        }

        public Dictionary<string, object> ToDict()
        {
            var dictionary = GetDefaultDict();
            dictionary.Add("id", Id);
            dictionary.Add("message", Message);
            dictionary.Add("message_type", MessageType);
            return dictionary;
        }

        public void Deserialize(Dictionary<string, object> dict)
        {
            ParseObject(dict);
        }

        public void Deserialize(string json)
        {
            // JSON that is not an object leaves the message and its type unchanged.
            var dict = Json.Deserialize(json) as Dictionary<string, object>;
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
                Message = JsonParser.GetString(data, "message", string.Empty);
                // message_type is read as a string and converted by ParseEnumDefault, matching the
                // enum value ToDict writes.
                MessageType = JsonParser.ParseEnumDefault<GuildMessageTypeEnum>(JsonParser.GetString(data, "message_type", string.Empty));
            }
        }

        public void ResetRef()
        {
        }
    }
}
