/*
 * Holds one passive-effect master record parsed from a JSON dictionary, plus lazily resolved links
 * to other master tables. Either Deserialize overload feeds a raw JSON string or an already-parsed
 * dictionary into ParseObject, which fills every property. The extension properties then look up
 * MasterSkillCondition records, the MasterStateEffect and the relief ids on first read and cache
 * them in private fields. ResetRef clears two of those caches so the next read repeats the lookup,
 * and the display helpers turn SuccessRate and StatusType into label text. ParseObject must run
 * before the extension properties are read, because they walk lists it creates.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace AppData
{
    public class MasterPassiveEffect : JsonSerializer
    {
        public MasterPassiveEffect() { }

        /// <summary>
        /// Id is the only property with a public setter, so it can change after parsing; GetId and
        /// Serialize both use whatever value it holds at call time.
        /// </summary>
        public string Id { get; set; }
        public string Title { get; private set; }
        public PassiveEffectTypeEnum EffectType { get; private set; }
        public AttributeTypeEnum AttributeType { get; private set; }
        /// <summary>
        /// Filled from "monster_relief_list"; MonsterReliefIds projects it to its Id values.
        /// </summary>
        public List<CommonObj.Item> MonsterReliefList { get; private set; }
        public string ClassId { get; private set; }
        public ParameterTypeEnum ParameterType { get; private set; }
        public PassiveRewardTypeEnum RewardType { get; private set; }
        public ValueTypeEnum ValueType { get; private set; }
        public int ParameterValue { get; private set; }
        public string StateId { get; private set; }
        public StatusTypeEnum StatusType { get; private set; }
        public int SuccessRate { get; private set; }
        public int SkillDamage { get; private set; }
        public int CriticalValue { get; private set; }
        public byte EffectValue { get; private set; }
        public int RewardIncrease { get; private set; }
        public int MinRank { get; private set; }
        public int MaxRank { get; private set; }
        public int Recovery { get; private set; }
        public RecoveryTypeEnum RecoveryType { get; private set; }
        public ScopeTypeEnum ScopeType { get; private set; }
        /// <summary>
        /// Holds only the integer ids from "condition_list"; ListSkillCondition resolves them into
        /// MasterSkillCondition records.
        /// </summary>
        public List<Condition> ConditionList { get; private set; }
        public string AnimationId { get; private set; }

        #region EXTENSION VALUE FOR COMPLEX MAPPING

        private List<MasterSkillCondition> _listSkillCondition;

        /// <summary>
        /// Built on first read with one FindById per ConditionList entry, keyed by the condition's
        /// int Id turned into a string. Every lookup result is appended in ConditionList order, so
        /// the list has exactly as many entries as ConditionList. Example: conditions with ids 3
        /// and 7 give [FindById("3"), FindById("7")]. The cache lasts until ResetRef.
        /// </summary>
        public List<MasterSkillCondition> ListSkillCondition
        {
            get
            {
                if (_listSkillCondition == null)
                {
                    _listSkillCondition = new List<MasterSkillCondition>();
                    CRUD<MasterSkillCondition> crud = CRUDFactory.GetCRUDByModel<MasterSkillCondition>();
                    foreach (Condition condition in ConditionList)
                    {
                        _listSkillCondition.Add(crud.FindById(condition.Id.ToString()));
                    }
                }

                return _listSkillCondition;
            }
        }

        private MasterStateEffect _masterStateEffect;

        /// <summary>
        /// Looked up by StateId on first read and cached; if the lookup yields null, the field
        /// stays null and the next read queries again.
        /// </summary>
        public MasterStateEffect MasterStateEffect
        {
            get
            {
                if (_masterStateEffect == null)
                {
                    _masterStateEffect = CRUDFactory.GetCRUDByModel<MasterStateEffect>().FindById(StateId);
                }

                return _masterStateEffect;
            }
        }

        private List<string> _monsterReliefIds;

        /// <summary>
        /// Projects MonsterReliefList to ids once. ResetRef leaves this cache in place, so it keeps
        /// the ids from the first read even if Deserialize runs again.
        /// </summary>
        public List<string> MonsterReliefIds
        {
            get
            {
                if (_monsterReliefIds == null)
                {
                    _monsterReliefIds = MonsterReliefList.Select(s => s.Id).ToList();
                }

                return _monsterReliefIds;
            }
        }

        #endregion

        /// <summary>
        /// Wraps one condition entry and keeps only its integer "id"; ToDict and ToList produce the
        /// same dictionary shape that ParseList reads.
        /// </summary>
        public class Condition
        {
            public Condition()
            {
            }

            /// <summary>
            /// A null dictionary leaves Id at 0, and a missing "id" key also yields 0 through the
            /// GetInt default.
            /// </summary>
            public Condition(Dictionary<string, object> data)
            {
                if (data != null)
                {
                    Id = JsonParser.GetInt(data, "id", 0);
                }
            }

            public int Id { get; private set; }

            /// <summary>
            /// Each element must be a Dictionary&lt;string, object&gt;, because the explicit cast
            /// throws InvalidCastException otherwise; output order matches input order.
            /// </summary>
            public static List<Condition> ParseList(List<object> list)
            {
                List<Condition> result = new List<Condition>();
                foreach (var o in list)
                {
                    Dictionary<string, object> data = (Dictionary<string, object>)o;
                    Condition cond = new Condition(data);
                    result.Add(cond);
                }

                return result;
            }

            public Dictionary<string, object> ToDict()
            {
                Dictionary<string, object> dict = new Dictionary<string, object>();
                dict.Add("id", Id);

                return dict;
            }

            public static List<object> ToList(List<Condition> list)
            {
                List<object> result = new List<object>();
                foreach (Condition c in list)
                {
                    result.Add(c.ToDict());
                }

                return result;
            }
        }

        public string GetId()
        {
            return Id.ToString();
        }

        /// <summary>
        /// Returns the serialized form stored in the database under the current Id, not a rendering
        /// of this instance's in-memory values.
        /// </summary>
        public string Serialize()
        {
            return CRUDFactory.GetCRUDByModel<MasterPassiveEffect>().GetSerializeFromDB(Id);
        }

        public void Deserialize(Dictionary<string, object> dict)
        {
            ParseObject(dict);
        }

        /// <summary>
        /// If the text does not deserialize to a JSON object, the instance is left unchanged.
        /// </summary>
        public void Deserialize(string json)
        {
            Dictionary<string, object> data = MiniJSON.Json.Deserialize(json) as Dictionary<string, object>;
            if (data != null)
            {
                this.ParseObject(data);
            }
        }

        /// <summary>
        /// Enum fields go through ParseEnumDefault on their string value. ClassId falls back to
        /// "0", ScopeType to the name of ScopeTypeEnum.NONE, and numeric fields to 0. Cached
        /// extension values are not cleared here, so call ResetRef after re-parsing if they were
        /// already read.
        /// </summary>
        private void ParseObject(Dictionary<string, object> data)
        {
            if (data != null)
            {
                Id = JsonParser.GetString((IDictionary<string, object>)data, "id");
                Title = JsonParser.GetString((IDictionary<string, object>)data, "title");
                EffectType = JsonParser.ParseEnumDefault<PassiveEffectTypeEnum>(JsonParser.GetString((IDictionary<string, object>)data, "effect_type"));
                AttributeType = JsonParser.ParseEnumDefault<AttributeTypeEnum>(JsonParser.GetString((IDictionary<string, object>)data, "attribute_type"));
                ClassId = JsonParser.GetString((IDictionary<string, object>)data, "class_id", "0");
                MonsterReliefList = CommonObj.Item.ParseList(JsonParser.GetListDict(data, "monster_relief_list"));
                ParameterType = JsonParser.ParseEnumDefault<ParameterTypeEnum>(JsonParser.GetString((IDictionary<string, object>)data, "parameter_type"));
                RewardType = JsonParser.ParseEnumDefault<PassiveRewardTypeEnum>(JsonParser.GetString((IDictionary<string, object>)data, "reward_type"));
                ValueType = JsonParser.ParseEnumDefault<ValueTypeEnum>(JsonParser.GetString((IDictionary<string, object>)data, "value_type"));
                ParameterValue = JsonParser.GetInt(data, "parameter_value", 0);
                StateId = JsonParser.GetString((IDictionary<string, object>)data, "state_id");
                StatusType = JsonParser.ParseEnumDefault<StatusTypeEnum>(JsonParser.GetString((IDictionary<string, object>)data, "status_type"));
                SuccessRate = JsonParser.GetInt(data, "success_rate", 0);
                SkillDamage = JsonParser.GetInt(data, "skill_damage", 0);
                CriticalValue = JsonParser.GetInt(data, "critical_value", 0);
                EffectValue = JsonParser.GetByte(data, "effect_value", 0);
                RewardIncrease = JsonParser.GetInt(data, "reward_increase", 0);
                MinRank = JsonParser.GetInt(data, "min_rank", 0);
                MaxRank = JsonParser.GetInt(data, "max_rank", 0);
                Recovery = JsonParser.GetInt(data, "recovery", 0);
                RecoveryType = JsonParser.ParseEnumDefault<RecoveryTypeEnum>(JsonParser.GetString((IDictionary<string, object>)data, "recovery_type"));
                ScopeType = JsonParser.ParseEnumDefault<ScopeTypeEnum>(JsonParser.GetString((IDictionary<string, object>)data, "scope_type", ScopeTypeEnum.NONE.ToString()));
                ConditionList = Condition.ParseList(JsonParser.GetListDict(data, "condition_list"));
                AnimationId = JsonParser.GetString((IDictionary<string, object>)data, "animation_id");
            }
        }

        public bool IsReliefEffect
        {
            get
            {
                return EffectType == PassiveEffectTypeEnum.ATTRIBUTE_RELIEF
                    || EffectType == PassiveEffectTypeEnum.CLASS_RELIEF
                    || EffectType == PassiveEffectTypeEnum.MONSTER_RELIEF;
            }
        }

        /// <summary>
        /// Only ALL, ALL_ALLIES and ALL_ENEMIES count as area-wide; NONE and every other scope give
        /// false.
        /// </summary>
        public bool IsAoeEffect
        {
            get
            {
                return ScopeType == ScopeTypeEnum.ALL || ScopeType == ScopeTypeEnum.ALL_ALLIES || ScopeType == ScopeTypeEnum.ALL_ENEMIES;
            }
        }

        /// <summary>
        /// Success Rate
        /// </summary>
        public string GetSusscessRate
        {
            // Picks a label from SuccessRate bands checked top-down: exactly 100, then above 50
            // (which includes values over 100), then exactly 50, then everything else, including 0
            // and negatives. Example: 80 gives the second label, 50 the third and 49 the last.
            get
            {
                string result = string.Empty;

                if (SuccessRate == 100)
                    result = "無効";
                else if (SuccessRate > 50)
                    result = "激減";
                else if (SuccessRate == 50)
                    result = "半減";
                else
                    result = "軽減";

                return result;
            }
        }

        /// <summary>
        /// 状態異常
        /// </summary>
        public string StatusTypeName
        {
            // Maps StatusType to its GameDefine name; any value without a case falls to default
            // and returns an empty string.
            get
            {
                string name = string.Empty;
                switch (StatusType)
                {
                    case StatusTypeEnum.POISONED:
                        {
                            name = GameDefine.POISON;
                        }
                        break;
                    case StatusTypeEnum.PARALYSED:
                        {
                            name = GameDefine.PARALYSED;
                        }
                        break;
                    case StatusTypeEnum.FREEZED:
                        {
                            name = GameDefine.FREEZED;
                        }
                        break;

                    case StatusTypeEnum.BURNED:
                        {
                            name = GameDefine.BURNED;
                        }
                        break;
                    case StatusTypeEnum.SLEEP:
                        {
                            name = GameDefine.SLEEP;
                        }
                        break;
                    case StatusTypeEnum.DARKNESS:
                        {
                            name = GameDefine.DARKNESS;
                        }
                        break;
                    case StatusTypeEnum.MERO_MERO:
                        {
                            name = GameDefine.MEROMERO;
                        }
                        break;

                    case StatusTypeEnum.HASTE:
                        {
                            name = GameDefine.HASTE;
                        }
                        break;
                    case StatusTypeEnum.SLIP:
                        {
                            name = GameDefine.SLIP;
                        }
                        break;
                    case StatusTypeEnum.CHAOTIC:
                        {
                            name = GameDefine.CHAOTIC;
                        }
                        break;
                    case StatusTypeEnum.SEALED:
                        {
                            name = GameDefine.SEALED;
                        }
                        break;
                    default:
                        break;
                }

                return name;
            }
        }

        /// <summary>
        /// Clears the state-effect and skill-condition caches so the next reads repeat the lookups;
        /// MonsterReliefIds stays cached.
        /// </summary>
        public void ResetRef()
        {
            _masterStateEffect = null;
            _listSkillCondition = null;
        }
    }
}
