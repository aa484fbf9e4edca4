/*
 * Holds one custom tutorial entry, made of a title, content, an image id and a tutorial type,
 * filled in by ParseObject from a JSON object. Either Deserialize overload can be used, and a
 * string that does not parse to a JSON object leaves the entry unchanged.
 */
using System.Collections.Generic;
using MiniJSON;
using UnityEngine;

namespace AppData
{ 
    public class MasterCustomTutorial : JsonSerializer
    {
        public MasterCustomTutorial()
        { }

        public string Id { get; private set; }
        public string Title { get; private set; }
        public string Content { get; private set; }
        public string ImageId { get; private set; }
        /// <summary>
        /// TutorialType is parsed with ParseEnumDefault and no explicit fallback, unlike the
        /// ParseEnum calls in the CRM models.
        /// </summary>
        public CustomTutorialType TutorialType { get; private set; }

        public string GetId()
        {
            return Id.ToString();
        }

        public string Serialize()
        {
            // Serialize returns the stored serialized form looked up by Id, not the properties
            // held in memory.
            return CRUDFactory.GetCRUDByModel<MasterCustomTutorial>().GetSerializeFromDB(Id);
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
        /// A null dictionary is ignored. Otherwise all five properties are overwritten on every
        /// call.
        /// </summary>
        private void ParseObject(Dictionary<string, object> data)
        {
            if (data != null)
            {
                Id = JsonParser.GetString(data, "id", string.Empty);
                Title = JsonParser.GetString(data, "title", string.Empty);
                Content = JsonParser.GetString(data, "content", string.Empty);
                ImageId = JsonParser.GetString(data, "image_id", string.Empty);
                TutorialType = JsonParser.ParseEnumDefault<CustomTutorialType>(
                    JsonParser.GetString(data, "custom_tutorial_type", string.Empty));
            }
        }

        #region Manual Code

        /// <summary>
        /// ResetRef is empty because no references are cached here.
        /// </summary>
        public void ResetRef()
        { }

        #endregion
    } // class: MasterCustomTutorial

} // namespace: AppData
