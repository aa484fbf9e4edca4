/*
 * Holds one CRM configuration record made of image identifiers and two note texts, filled in from
 * a JSON object. Both Deserialize overloads end in ParseObject, which assigns every property from
 * a fixed key, so the object has no values until one of them has run. Serialize does not read the
 * properties back. It returns the stored form for the current Id from the CRUD object for this
 * type, and ResetRef has nothing cached to clear.
 */
using System.Collections.Generic;
using MiniJSON;
using UnityEngine;

namespace AppData
{ 
    public class MasterCRMConfig : JsonSerializer
    {
        /// <summary>
        /// The parameterless constructor leaves every property null until a Deserialize overload
        /// has run.
        /// </summary>
        public MasterCRMConfig()
        { }

        /// <summary>
        /// Id is the key that Serialize uses for its lookup and that GetId returns; ParseObject
        /// passes the empty string as its fallback when reading it.
        /// </summary>
        public string Id { get; private set; }
        public string ImageTop { get; private set; }
        public string ImageEventAttracingA { get; private set; }
        public string ImageEventAttracingA2 { get; private set; }
        public string ImageEventAttracingBackGroundA { get; private set; }
        public string ImageEventAttracingB { get; private set; }
        public string ImageEventAttracingBot { get; private set; }
        public string ImageEventReceptionA { get; private set; }
        public string ImageEventReceptionA2 { get; private set; }
        public string ImageEventReceptionBackGroundA { get; private set; }
        public string ImageEventReceptionB { get; private set; }
        public string ImageEventReceptionBackGroundB { get; private set; }
        public string ImageEventReceptionC { get; private set; }
        public string ImageEventReceptionBot { get; private set; }
        public string AttacingNote { get; private set; }
        public string ReceptionNote { get; private set; }

        public string GetId()
        {
            return Id.ToString();
        }

        /// <summary>
        /// Serialize builds no JSON from the properties in memory; it asks the CRUD object for this
        /// model type for the stored serialized form keyed by Id, so changes made only in memory do
        /// not appear in the result.
        /// </summary>
        public string Serialize()
        {
            return CRUDFactory.GetCRUDByModel<MasterCRMConfig>().GetSerializeFromDB(Id);
        }

        public void Deserialize(Dictionary<string, object> dict)
        {
            ParseObject(dict);
        }

        /// <summary>
        /// If the text does not deserialize to a JSON object, the cast yields null and every
        /// property keeps its earlier value, with no error raised here.
        /// </summary>
        public void Deserialize(string json)
        {
            Dictionary<string, object> jsonDict = Json.Deserialize(json) as Dictionary<string, object>;
            if (jsonDict != null)
            {
                ParseObject(jsonDict);
            }
        }

        /// <summary>
        /// A null dictionary is ignored. Otherwise every property is overwritten, each with the
        /// empty string passed as fallback, so a second call replaces the earlier values instead of
        /// merging with them.
        /// </summary>
        private void ParseObject(Dictionary<string, object> data)
        {
            if (data != null)
            {
                Id = JsonParser.GetString(data, "id", string.Empty);
                ImageTop = JsonParser.GetString(data, "image_top", string.Empty);
                ImageEventAttracingA = JsonParser.GetString(data, "image_event_reception_a", string.Empty); 
                ImageEventAttracingA2 = JsonParser.GetString(data, "image_event_reception_a2", string.Empty);
                ImageEventAttracingBackGroundA = JsonParser.GetString(data, "image_event_reception_background_a", string.Empty);
                ImageEventAttracingB = JsonParser.GetString(data, "image_event_reception_b", string.Empty);
                ImageEventAttracingBot = JsonParser.GetString(data, "image_event_reception_bot", string.Empty);
                ImageEventReceptionA = JsonParser.GetString(data, "image_event_attacing_a", string.Empty);
                ImageEventReceptionA2 = JsonParser.GetString(data, "image_event_attacing_a2", string.Empty);
                ImageEventReceptionBackGroundA = JsonParser.GetString(data, "image_event_attacing_background_a", string.Empty); 
                ImageEventReceptionB = JsonParser.GetString(data, "image_event_attacing_b", string.Empty);
                ImageEventReceptionBackGroundB = JsonParser.GetString(data, "image_event_attacing_background_b", string.Empty);
                ImageEventReceptionC = JsonParser.GetString(data, "image_event_attacing_c", string.Empty);
                ImageEventReceptionBot = JsonParser.GetString(data, "image_event_attacing_bot", string.Empty);
                // The two note texts are read the same way as the image identifiers, with an
                // empty-string fallback.
                AttacingNote = JsonParser.GetString(data, "attacing_note", string.Empty);
                ReceptionNote = JsonParser.GetString(data, "reception_note", string.Empty); 
            }
        }

        #region Manual Code

        /// <summary>
        /// ResetRef is empty because this model keeps no lazily resolved references, unlike
        /// MasterCRMEvent.
        /// </summary>
        public void ResetRef()
        { }

        #endregion
    } // class: MasterCRMConfig

} // namespace: AppData
