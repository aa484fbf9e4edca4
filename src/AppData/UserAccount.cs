/*
 * Holds the local user's account record (id, user code, push device token and two flags) and
 * converts it to and from MiniJSON data. Base-model fields come first through GetDefaultDict and
 * ParseDefaultData, then this class adds its own keys. StorageType marks the record as kept
 * locally only.
 */
using System.Collections.Generic;

using System.Text;
using UnityEngine;

namespace AppData
{
	public class UserAccount : BaseModel , JsonSerializer, UserModel
	{
		public UserAccount()
		{

        }

        public string Id { get; internal set; }

		public string UserCode { get; internal set; }

        public bool IsUserAlpha { get; set; }

        public string DeviceToken { get; set; }
        public bool DidSendToken { get; set; }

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
            return MiniJSON.Json.Serialize(ToDict());
        }

        public Dictionary<string, object> ToDict()
        {
            // Must stay in step with ParseObject: every key added here is read back there under
            // the same name.
            Dictionary<string, object> dict = GetDefaultDict();
            dict.Add("id", Id);
            dict.Add("user_code", UserCode);
            dict.Add("device_token", DeviceToken);
            dict.Add("did_send_token", DidSendToken);
            dict.Add("is_user_alpha", IsUserAlpha);

            return dict;
        }
        public void Deserialize(Dictionary<string, object> dict)
        {
            ParseObject(dict);
        }

        public void Deserialize(string json)
        {
            if (MiniJSON.Json.Deserialize(json) is Dictionary<string, object> data)
            {
                ParseObject(data);
            }
        }

        private void ParseObject(Dictionary<string, object> data)
        {
            if (data != null)
            {
                ParseDefaultData(data);
                Id = data.GetString("id", string.Empty);
                UserCode = data.GetString("user_code", string.Empty);
                DeviceToken = data.GetString("device_token", string.Empty);
                // Missing flags read as false and missing strings as empty, so a stored record
                // without did_send_token counts as not sent.
                DidSendToken = data.GetBool("did_send_token", false);
                IsUserAlpha = data.GetBool("is_user_alpha", false);
            }
        }

        public void ResetRef()
        {

        }
    }

}
