/*
 * Holds one guerrilla quest record read from a JSON object: its texts, its group type, a list of
 * weekdays, start and end time strings, and the id of its area. Both Deserialize overloads fill
 * the properties through ParseObject. Afterwards, the MasterArea property resolves AreaId through
 * the CRUD store and caches the result until ResetRef clears it.
 */
using System;
using System.Collections.Generic;
using MiniJSON;

namespace AppData
{
    public class MasterGuerrillaQuest : JsonSerializer
    {
        /// <summary>
        /// Cache behind MasterArea; null means it has not been looked up yet or was cleared by
        /// ResetRef.
        /// </summary>
        MasterArea _masterArea;

        public MasterGuerrillaQuest()
        {
        }

        public string Id { get; private set; }
        public string Title { get; private set; }
        public string Description { get; private set; }
        public GroupTypeEnum GroupType { get; private set; }
        public List<DayOfWeekTypeEnum> DayOfWeekTypeList { get; private set; }
        public string StartTime { get; private set; }
        public string EndTime { get; private set; }
        public string AreaId { get; private set; }

        public string GetId()
        {
            return Id.ToString();
        }

        public string Serialize()
        {
            // Returns the stored serialized form for this Id from the CRUD layer, not JSON built
            // from the current properties.
            return CRUDFactory.GetCRUDByModel<MasterGuerrillaQuest>().GetSerializeFromDB(Id);
        }

        public void Deserialize(Dictionary<string, object> dict)
        {
            ParseObject(dict);
        }

        public void Deserialize(string json)
        {
            var dict = Json.Deserialize(json) as Dictionary<string, object>;
            // Input that does not parse to a JSON object is ignored, and the properties keep their
            // earlier values.
            if (dict != null) ParseObject(dict);
        }

        void ParseObject(Dictionary<string, object> data)
        {
            if (data != null)
            {
                Id = JsonParser.GetString(data, "id");
                Title = JsonParser.GetString(data, "title");
                Description = JsonParser.GetString(data, "description");
                GroupType = JsonParser.ParseEnumDefault<GroupTypeEnum>(JsonParser.GetString(data, "group_type"));
                DayOfWeekTypeList = JsonParser.GetListEnum<DayOfWeekTypeEnum>(data, "day_of_week_type_list", null);
                StartTime = JsonParser.GetString(data, "start_time");
                EndTime = JsonParser.GetString(data, "end_time");
                AreaId = JsonParser.GetString(data, "area_id");
            }
        }

        #region REFERENCE

        public MasterArea MasterArea
        {
            get
            {
                // A failed lookup leaves the field null, so the lookup runs again on the next
                // access.
                if (_masterArea == null)
                {
                    _masterArea = CRUDFactory.GetCRUDByModel<MasterArea>().FindById(AreaId);
                }
                return _masterArea;
            }
        }

        #endregion

        #region Action

        /// <summary>
        ///     Reset All Ref
        /// </summary>
        public void ResetRef()
        {
            // Call this after re-parsing that may change AreaId, because ParseObject does not
            // clear this cache.
            _masterArea = null;

        }

        #endregion
    }
}
