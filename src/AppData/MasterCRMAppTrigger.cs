/*
 * Represents one app trigger master record with an id, a trigger id, a name, a description and a
 * trigger condition enum. It is filled either from an already parsed dictionary or from a JSON
 * string, and both paths end in ParseObject. Serialize fetches the stored JSON for this Id from
 * the CRUD layer rather than encoding the current field values.
 */
using System.Collections.Generic;
using MiniJSON;

namespace AppData
{
    public class MasterCRMAppTrigger: JsonSerializer
    {
        /// <summary>
        /// ID
        /// </summary>
        public string Id { get; private set; }

        /// <summary>
        /// トリガーID（システム側で固定）
        /// </summary>
        public string TriggerId { get; private set; }

        /// <summary>
        /// トリガー名
        /// </summary>
        public string Name { get; private set; }

        /// <summary>
        /// 説明
        /// </summary>
        public string Description { get; private set; }

        /// <summary>
        /// トリガータイプ
        /// </summary>
        public AppTriggerType TriggerCondition { get; private set; }

        public string GetId()
        {
            return this.Id;
        }

        public string Serialize()
        {
            // Depends on Id, so it must follow a Deserialize that set Id; an instance that was
            // never parsed passes a null Id.
            return CRUDFactory.GetCRUDByModel<MasterCRMAppTrigger>().GetSerializeFromDB(this.Id);
        }

        public void Deserialize(Dictionary<string, object> dict)
        {
            ParseObject(dict);
        }

        public void Deserialize(string json)
        {
            // The as cast yields null when the JSON is not an object, such as an array, and the
            // record is then left unchanged.
            Dictionary<string, object> data = Json.Deserialize(json) as Dictionary<string, object>;
            if (data != null)
                ParseObject(data);
        }

        private void ParseObject(Dictionary<string, object> data)
        {
            if (data != null)
            {
                this.Id = JsonParser.GetString(data, "id", string.Empty);
                this.TriggerId = JsonParser.GetString(data, "trigger_id", string.Empty);
                this.Name = JsonParser.GetString(data, "name", string.Empty);
                this.Description = JsonParser.GetString(data, "description", string.Empty);
                // A missing key passes string.Empty to ParseEnum, with AppTriggerType.NONE as the
                // fallback.
                this.TriggerCondition = JsonParser.ParseEnum(JsonParser.GetString(data, "trigger_condition", string.Empty), AppTriggerType.NONE);
            }
        }

        public void ResetRef()
        {
        }
    }
}
