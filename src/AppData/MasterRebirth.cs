/*
 * Holds a rebirth master record: a material id and a list of skill ids read from "skill_list".
 * ParseObject fills it through either Deserialize overload. MasterMaterialPattern and MasterSkills
 * then resolve those ids on first read and cache the results until ResetRef clears both.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace AppData
{
    public class MasterRebirth : JsonSerializer
    {
        public MasterRebirth() { }

        public string Id { get; private set; }
        public string Title { get; private set; }
        public string MaterialId { get; private set; }
        /// <summary>
        /// Parsed from the "skill_list" key; each entry carries an id that MasterSkills matches
        /// against MasterSkill ids.
        /// </summary>
        public List<Rebirth> RebirthList { get; private set; }

        /// <summary>
        /// Has no parameterless constructor; a null dictionary leaves Id null.
        /// </summary>
        public class Rebirth
        {
            public Rebirth(Dictionary<string, object> data)
            {
                if (data != null)
                {
                    Id = JsonParser.GetString((IDictionary<string, object>)data, "id");
                }
            }

            public string Id { get; private set; }

            /// <summary>
            /// Each element is cast to Dictionary&lt;string, object&gt;, so a non-dictionary
            /// element throws; order is kept.
            /// </summary>
            public static List<Rebirth> ParseList(List<object> list)
            {
                List<Rebirth> result = new List<Rebirth>();
                foreach (var o in list)
                {
                    Dictionary<string, object> data = (Dictionary<string, object>)o;
                    Rebirth ship = new Rebirth(data);
                    result.Add(ship);
                }

                return result;
            }

            public Dictionary<string, object> ToDict()
            {
                Dictionary<string, object> dict = new Dictionary<string, object>();
                dict.Add("id", Id);

                return dict;
            }

            public static List<object> ToList(List<Rebirth> list)
            {
                List<object> result = new List<object>();
                foreach (var o in list)
                {
                    result.Add(o.ToDict());
                }

                return result;
            }
        }

        #region EXTENSION VALUE FOR COMPLEX MAPPING
        private MasterMaterialPattern _masterMaterialPattern;

        /// <summary>
        /// Looks up the material pattern by MaterialId on first read; a null result is not cached,
        /// so the next read tries again.
        /// </summary>
        public MasterMaterialPattern MasterMaterialPattern
        {
            get
            {
                if (_masterMaterialPattern == null)
                {
                    _masterMaterialPattern = CRUDFactory.GetCRUDByModel<MasterMaterialPattern>().FindById(MaterialId.ToString());
                }

                return _masterMaterialPattern;
            }
        }

        private List<MasterSkill> _masterSkills;

        /// <summary>
        /// Filters every MasterSkill from GetListAll and keeps those whose Id equals some
        /// RebirthList id. The result follows GetListAll order, not RebirthList order, and repeated
        /// ids do not repeat a skill. Example: RebirthList ids "9", "5", "9" over skills "1" to
        /// "10" give skills 5 and 9 once each, in table order. The id array is rebuilt for every
        /// skill tested.
        /// </summary>
        public List<MasterSkill> MasterSkills
        {
            get
            {
                if (_masterSkills == null)
                {
                    Predicate<MasterSkill> pred = o => Array.Exists(RebirthList.Select(m => m.Id).ToArray(), r => r == o.Id);
                    IEnumerable<MasterSkill> masterSkills = CRUDFactory.GetCRUDByModel<MasterSkill>().GetListAll().Where(o => pred(o));
                    _masterSkills = masterSkills.ToList();
                }

                return _masterSkills;
            }
        }
        #endregion

        public string GetId()
        {
            return Id.ToString();
        }

        public string Serialize()
        {
            return CRUDFactory.GetCRUDByModel<MasterRebirth>().GetSerializeFromDB(Id);
        }

        public void Deserialize(Dictionary<string, object> dict)
        {
            ParseObject(dict);
        }

        public void Deserialize(string json)
        {
            Dictionary<string, object> data = MiniJSON.Json.Deserialize(json) as Dictionary<string, object>;
            if (data != null)
            {
                this.ParseObject(data);
            }
        }

        private void ParseObject(Dictionary<string, object> data)
        {
            if (data != null)
            {
                Id = JsonParser.GetString((IDictionary<string, object>)data, "id");
                Title = JsonParser.GetString((IDictionary<string, object>)data, "title");
                MaterialId = JsonParser.GetString((IDictionary<string, object>)data, "material_id");
                RebirthList = Rebirth.ParseList(JsonParser.GetListDict(data, "skill_list"));
            }
        }

        /// <summary>
        /// Clears both caches so the next reads repeat their lookups.
        /// </summary>
        public void ResetRef()
        {
            _masterSkills = null;
            _masterMaterialPattern = null;
        }
    }
}
