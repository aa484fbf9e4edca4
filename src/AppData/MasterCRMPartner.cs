/*
 * Holds one CRM partner record: app ids, name, register link, signature and token keys, campaign
 * code and device type. ParseObject assigns all of these from a JSON object that either
 * Deserialize overload can supply. MasterCRMEvent.Partner finds instances by Id through
 * CRUDFactory. Serialize returns the stored form for Id, and ResetRef has no cached references to
 * clear.
 */
using System.Collections.Generic;
using MiniJSON;
using UnityEngine;

namespace AppData
{
    public class MasterCRMPartner : JsonSerializer
    {
        public MasterCRMPartner()
        { }

        public string Id { get; private set; }
        public string AppId { get; private set; }
        public string Name { get; private set; }
        public string RegisterLink { get; private set; }
        public string SignatureKey { get; private set; }
        public string CampaignCode { get; private set; }
        public string TokenKey { get; private set; }
        /// <summary>
        /// ParseObject passes IOS as the fallback enum value for device_type.
        /// </summary>
        public DeviceTypeEnum DeviceType { get; private set; }
        public string MondraAppId { get; private set; }

        public string GetId()
        {
            return Id;
        }

        public string Serialize()
        {
            // Serialize returns the stored serialized form for Id from the CRUD object for this
            // type, not JSON built from the properties in memory.
            return CRUDFactory.GetCRUDByModel<MasterCRMPartner>().GetSerializeFromDB(Id);
        }

        public void Deserialize(Dictionary<string, object> dict)
        {
            ParseObject(dict);
        }

        public void Deserialize(string json)
        {
            Dictionary<string, object> jsonDict = Json.Deserialize(json) as Dictionary<string, object>;
            if (jsonDict != null)
            {
                ParseObject(jsonDict);
            }
        }

        /// <summary>
        /// A null dictionary is ignored. Otherwise every property is overwritten, with the empty
        /// string passed as the fallback for each text key.
        /// </summary>
        private void ParseObject(Dictionary<string, object> data)
        {
            if (data != null)
            {
                Id = JsonParser.GetString(data, "id", string.Empty);
                AppId = JsonParser.GetString(data, "app_id", string.Empty);
                Name = JsonParser.GetString(data, "name", string.Empty);
                RegisterLink = JsonParser.GetString(data, "register_link", string.Empty);
                SignatureKey = JsonParser.GetString(data, "signature_key", string.Empty);
                CampaignCode = JsonParser.GetString(data, "campaign_code", string.Empty);
                TokenKey = JsonParser.GetString(data, "token_key", string.Empty);
                DeviceType = JsonParser.ParseEnum(JsonParser.GetString(data, "device_type", string.Empty),DeviceTypeEnum.IOS);
                MondraAppId = JsonParser.GetString(data, "mondra_app_id", string.Empty);
            }
        }

        #region Manual code

        public void ResetRef()
        { }

        #endregion
    } // class: MasterCRMPartner

} // namespace: AppData
