/*
 * Holds a passive-skill master record: an id, title, description and the list of passive-effect
 * ids it groups. ParseObject fills these from a JSON dictionary, reached through either
 * Deserialize overload. ListMasterPassiveEffect later resolves the ids into MasterPassiveEffect
 * records and caches them until ResetRef.
 */
using System.Collections.Generic;

namespace AppData
{
    public class MasterPassiveSkill : JsonSerializer
    {
        public MasterPassiveSkill() { }

        public string Id { get; private set; }
        public string Title { get; private set; }
        public string Description { get; private set; }
        public List<PassiveEffect> PassiveEffectList { get; private set; }
        /// <summary>
        /// Cache behind ListMasterPassiveEffect; null means the lookup has not run yet.
        /// </summary>
        private List<MasterPassiveEffect> _listMasterPassiveEffect;

        /// <summary>
        /// One entry of "passive_effect_list" that keeps only its string id; ToDict and ToList
        /// produce the dictionary shape ParseList reads.
        /// </summary>
        public class PassiveEffect
        {
            public PassiveEffect() { }

            public PassiveEffect(Dictionary<string, object> data)
            {
                if (data != null)
                {
                    Id = JsonParser.GetString((IDictionary<string, object>)data, "id");
                }
            }

            public string Id { get; private set; }

            /// <summary>
            /// Casts each element to Dictionary&lt;string, object&gt;, so a non-dictionary element
            /// throws; input order is kept.
            /// </summary>
            public static List<PassiveEffect> ParseList(List<object> list)
            {
                List<PassiveEffect> result = new List<PassiveEffect>();
                foreach (var o in list)
                {
                    Dictionary<string, object> data = (Dictionary<string, object>)o;
                    PassiveEffect obj = new PassiveEffect(data);
                    result.Add(obj);
                }

                return result;
            }

            public Dictionary<string, object> ToDict()
            {
                Dictionary<string, object> dict = new Dictionary<string, object>();
                dict.Add("id", Id);

                return dict;
            }

            public static List<object> ToList(List<PassiveEffect> list)
            {
                List<object> result = new List<object>();
                foreach (PassiveEffect o in list)
                {
                    result.Add(o.ToDict());
                }

                return result;
            }
        }

        public string GetId()
        {
            return Id.ToString();
        }

        /// <summary>
        /// Returns what the database stores under Id, not this instance's fields.
        /// </summary>
        public string Serialize()
        {
            return CRUDFactory.GetCRUDByModel<MasterPassiveSkill>().GetSerializeFromDB(Id);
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

        /// <summary>
        /// A null dictionary leaves the instance unchanged; the effect cache is not cleared here.
        /// </summary>
        private void ParseObject(Dictionary<string, object> data)
        {
            if (data != null)
            {
                Id = JsonParser.GetString((IDictionary<string, object>)data, "id");
                Title = JsonParser.GetString((IDictionary<string, object>)data, "title");
                Description = JsonParser.GetString((IDictionary<string, object>)data, "description");
                PassiveEffectList = PassiveEffect.ParseList(JsonParser.GetListDict(data, "passive_effect_list"));
            }
        }

        /// <summary>
        /// On first read, resolves each PassiveEffect id with FindById and skips ids that return
        /// null, so the list can be shorter than PassiveEffectList. Example: ids "a", "b", "c"
        /// where "b" is not found give two records, in the original order.
        /// </summary>
        public List<MasterPassiveEffect> ListMasterPassiveEffect
        {
            get
            {
                if(_listMasterPassiveEffect == null)
                {
                    _listMasterPassiveEffect = new List<MasterPassiveEffect>();
                    foreach (PassiveEffect passive in PassiveEffectList)
                    {
                        MasterPassiveEffect passiveEffect = CRUDFactory.GetCRUDByModel<MasterPassiveEffect>().FindById(passive.Id);
                        if(passiveEffect != null)
                        {
                            _listMasterPassiveEffect.Add(passiveEffect);
                        }
                    }
                }

                return _listMasterPassiveEffect;
            }
        }

        /// <summary>
        /// Drops the cached list so the next read looks the effects up again.
        /// </summary>
        public void ResetRef()
        {
            _listMasterPassiveEffect = null;
        }
    }
}
