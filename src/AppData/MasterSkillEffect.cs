/*
 * Holds one skill effect record read from a JSON dictionary and resolves the records it points to.
 * Deserialize fills the properties through ParseObject. The ListSkillCondition,
 * MasterAddStateEffect and KillerMonsterIds properties then build their values on first read from
 * those parsed ids and keep them in private fields. ParseObject does not clear those fields, so a
 * caller that deserializes new data into an existing instance must call ResetRef afterwards, or
 * the cached lookups keep reflecting the old ids. The nested Condition and EffectCycleNumber types
 * parse sub-objects and turn them back into dictionaries with the same keys.
 */
using System.Collections.Generic;
using System.Linq;

namespace AppData
{
    public class MasterSkillEffect : JsonSerializer

    {
        // Cache condition list
        private List<MasterSkillCondition> _listSkillCondition;
        /// <summary>
        /// Stays null while AddStateEffectId matches no record, so every read of
        /// MasterAddStateEffect repeats the lookup in that case.
        /// </summary>
        private MasterStateEffect          _masterAddStateEffect;
        /// <summary>
        /// Derived from KillerMonsterList on first read and cached until ResetRef.
        /// </summary>
        private List<string> _killerMonsterIds;

        public MasterSkillEffect() {}

        /// <summary>
        /// Sets only the effect and scope; every other property keeps its default, and
        /// ConditionList stays null until it is set or parsed, while ListSkillCondition needs it
        /// non-null.
        /// </summary>
        public MasterSkillEffect(EffectTypeEnum effectType, ScopeTypeEnum scopeType)
        {
            EffectType = effectType;
            ScopeType = scopeType;
        }

        #region Member Variable

        public string Id { get; set; }

        public string Title { get; private set; }

        public List<Condition> ConditionList { get; set; }

        public string AnimationId { get; private set; }

        public string OpponentAnimationId { get; private set; }

        public string SoundEffectId { get; private set; }

        public EffectTypeEnum EffectType { get; set; }

        public AttributeTypeEnum AttributeType { get; private set; }

        public ScopeTypeEnum ScopeType { get; set; }

        public int DamageValue { get; private set; }

        public int CriticalRank { get; private set; }

        public RecoveryTypeEnum RecoveryType { get; private set; }

        public ResetTypeEnum ResetType { get; private set; }

        public int Recovery { get; private set; }

        public int EffectValue { get; private set; }

        public EffectCycleNumber EffectCycleNumberObj { get; private set; }

        public ParameterTypeEnum EffectParamType { get; private set; }


        public List<CommonObj.Item> KillerMonsterList { get; private set; }

        public List<CommonObj.ItemType> KillerStateList { get; private set; }

        public string KillerClassId { get; private set; }

        public AttributeTypeEnum KillerAttributeType { get; private set; }

        public int KillerEffectRate { get; private set; }

        public string AddStateEffectId { get; private set; }

        public StatusTypeEnum RemoveStateEffectType { get; private set; }

        public ushort SuccessRate { get; set; }

        public ExtraEffectTypeEnum ExtraEffectType { get; private set; }

        public int SpendHp { get; private set; }

        public int DisableCycleNumber { get; private set; }

        #endregion

        #region JsonSerializer implement methods

        public string GetId()
        {
            // Id is already a string, so this returns it as is; a null Id throws
            // NullReferenceException here.
            return Id.ToString();
        }

        public string Serialize()
        {
            // The result comes from the stored record looked up by Id alone, so values changed
            // through the public setters (EffectType, ScopeType, SuccessRate, ConditionList) are
            // not part of it.
            return CRUDFactory.GetCRUDByModel<MasterSkillEffect>().GetSerializeFromDB(Id);
        }

        public void Deserialize(Dictionary<string, object> dict)
        {
            ParseObject(dict);
        }

        public void Deserialize(string json)
        {
            // The as cast yields null when the text parses to something other than an object, such
            // as an array or a number; the instance is then left unchanged rather than reset.
            Dictionary<string, object> dict = MiniJSON.Json.Deserialize(json) as Dictionary<string, object>;

            if (dict != null)
            {
                ParseObject(dict);
            }
        }

        private void ParseObject(Dictionary<string, object> data)
        {
            if (data == null)
                return;

            // Every property is overwritten from its snake_case key on each call, while the cached
            // reference fields are left as they are.
            Id = JsonParser.GetString(data, "id");
            Title = JsonParser.GetString(data, "title");
            ConditionList = Condition.ParseList(JsonParser.GetListDict(data, "condition_list"));
            AnimationId = JsonParser.GetString(data, "animation_id");
            OpponentAnimationId = JsonParser.GetString(data, "opponent_animation_id");
            SoundEffectId = JsonParser.GetString(data, "sound_effect_id");
            EffectType = JsonParser.ParseEnumDefault<EffectTypeEnum>(JsonParser.GetString(data, "effect_type"));
            AttributeType = JsonParser.ParseEnumDefault<AttributeTypeEnum>(JsonParser.GetString(data, "attribute_type"));
            ScopeType = JsonParser.ParseEnumDefault<ScopeTypeEnum>(JsonParser.GetString(data, "scope_type"));
            DamageValue = JsonParser.GetInt(data, "damage_value");
            CriticalRank = JsonParser.GetInt(data, "critical_rank");
            RecoveryType = JsonParser.ParseEnumDefault<RecoveryTypeEnum>(JsonParser.GetString(data, "recovery_type"));
            Recovery = JsonParser.GetInt(data, "recovery");
            EffectValue = JsonParser.GetInt(data, "effect_value");
            // A new EffectCycleNumber is built even when the sub-object is absent; if GetDict
            // gives null, its constructor returns early and From and To both stay 0.
            EffectCycleNumberObj = new EffectCycleNumber(JsonParser.GetDict(data, "effect_cycle_number_obj"));
            EffectParamType = JsonParser.ParseEnumDefault<ParameterTypeEnum>(JsonParser.GetString(data, "effect_param_type"));
            // KillerMonsterIds is derived from this list, so if a later parse replaces it,
            // ResetRef is needed before the ids are read again.
            KillerMonsterList = CommonObj.Item.ParseList(JsonParser.GetListDict(data, "killer_monster_list"));
            KillerStateList = CommonObj.ItemType.ParseList(JsonParser.GetListDict(data, "killer_state_list"));
            KillerClassId = JsonParser.GetString(data, "killer_class_id");
            KillerAttributeType = JsonParser.ParseEnumDefault<AttributeTypeEnum>(JsonParser.GetString(data, "killer_attribute_type"));
            KillerEffectRate = JsonParser.GetInt(data, "killer_effect_rate");
            AddStateEffectId = JsonParser.GetString(data, "add_state_effect_id");
            RemoveStateEffectType = JsonParser.ParseEnumDefault<StatusTypeEnum>(JsonParser.GetString(data, "remove_state_effect_type"));
            SuccessRate = JsonParser.GetUshort(data, "success_rate");
            ExtraEffectType = JsonParser.ParseEnumDefault<ExtraEffectTypeEnum>(JsonParser.GetString(data, "extra_effect_type"));
            SpendHp = JsonParser.GetInt(data, "spend_hp");
            DisableCycleNumber = JsonParser.GetInt(data, "disable_cycle_number");
            ResetType = JsonParser.ParseEnumDefault<ResetTypeEnum>(JsonParser.GetString(data, "reset_type"));
        }
        #endregion

        #region refs - Use to cache ref data - call resetRef when updating when updating database

        public List<MasterSkillCondition> ListSkillCondition
        {
            get
            {
                // The check is for null only, so a list that came out empty is kept and not
                // rebuilt until ResetRef.
                if (_listSkillCondition == null)
                {
                    _listSkillCondition = new List<MasterSkillCondition>();
                    CRUD<MasterSkillCondition> crud = CRUDFactory.GetCRUDByModel<MasterSkillCondition>();
                    // Throws if ConditionList is null, as it is after the two-argument constructor
                    // with no parse.
                    foreach (Condition condition in ConditionList)
                    {
                        // Ids with no matching record are skipped, so the result keeps
                        // ConditionList order but can be shorter; with conditions A, B, C where
                        // only B has no record, the list holds A and C.
                        MasterSkillCondition skillCondition = crud.FindById(condition.Id);
                        if (skillCondition != null)
                        {
                            _listSkillCondition.Add(skillCondition);
                        }
                    }
                }

                return _listSkillCondition;
            }
        }

        public MasterStateEffect MasterAddStateEffect
        {
            get
            {
                if (_masterAddStateEffect == null)
                {
                    // A null result is stored as null, so the next read calls FindById again.
                    _masterAddStateEffect = CRUDFactory.GetCRUDByModel<MasterStateEffect>().FindById(AddStateEffectId);
                }
                return _masterAddStateEffect;
            }
        }

        public List<string> KillerMonsterIds
        {
            get
            {
                if (_killerMonsterIds == null)
                {
                    // Maps each item to its Id in list order, keeping duplicates;
                    // KillerMonsterList must be non-null here.
                    _killerMonsterIds = KillerMonsterList.Select(s => s.Id).ToList();
                }

                return _killerMonsterIds;
            }
        }

        /// <summary>
        /// Có phải là skill tác động lên đối phương
        /// </summary>
        public bool IsAtkEffect
        {
            get
            {
                // True for exactly these six effect types and false for any other value of
                // EffectType.
                return EffectType == EffectTypeEnum.ATTACK_ATTRIBUTE ||
                       EffectType == EffectTypeEnum.KILLER_MONSTER ||
                       EffectType == EffectTypeEnum.KILLER_STATE ||
                       EffectType == EffectTypeEnum.KILLER_ATTRIBUTE ||
                       EffectType == EffectTypeEnum.KILLER_CLASS ||
                       EffectType == EffectTypeEnum.FIXATION_DAMAGE;
            }
        }

        /// <summary>
        /// Có phải skill tác động lên nhiều
        /// </summary>
        public bool IsAoeEffect
        {
            // Only these three all-target scopes count; any other scope gives false.
            get { return ScopeType == ScopeTypeEnum.ALL || ScopeType == ScopeTypeEnum.ALL_ALLIES || ScopeType == ScopeTypeEnum.ALL_ENEMIES; }
        }

        /// <summary>
        /// Clears the three caches so each is recomputed from the current ids on its next read; the
        /// parsed properties are untouched.
        /// </summary>
        public void ResetRef()
        {
            _killerMonsterIds = null;
            _masterAddStateEffect = null;
            _listSkillCondition = null;
        }
        #endregion

        /// <summary>
        /// Carries only the id of a skill condition record, which ListSkillCondition resolves.
        /// </summary>
        public class Condition
        {
            #region Constructors

            public Condition()
            {
            }

            public Condition(Dictionary<string, object> data)
            {
                if (data == null)
                    return;
                
                // With null data the constructor returns before this line and Id stays null.
                Id = JsonParser.GetString(data, "id");
            }

            #endregion

            #region Member Variable

            public string Id { get; private set; }
            #endregion

            #region For Parser

            public static List<Condition> ParseList(List<object> list)
            {
                List<Condition> resultList = new List<Condition>();
                // Each element must be a Dictionary<string, object> or the cast throws
                // InvalidCastException; a null element casts to null and yields a Condition whose
                // Id is null. The list itself must be non-null for foreach.
                foreach (object item in list)
                {
                    Dictionary<string, object> itemDict = (Dictionary<string, object>) item;
                    Condition model = new Condition(itemDict);
                    resultList.Add(model);
                }
                return resultList;
            }
            #endregion
            /// <summary>
            /// Uses the same "id" key the constructor reads, so ToDict output can be fed back to
            /// new Condition(dict).
            /// </summary>
            public Dictionary<string, object> ToDict()
            {
                return new Dictionary<string, object>()
                {
                    { "id", Id },
                };
            }
            /// <summary>
            /// Output elements are dictionaries in input order, the shape ParseList takes back.
            /// </summary>
            public static List<object> ToList(List<Condition> list)
            {
                List<object> resultList = new List<object>();
                foreach (Condition item in  list)
                {
                    resultList.Add(item.ToDict());
                }
                return resultList;
            }
        }

        public class EffectCycleNumber
        {
            #region Constructors

            public EffectCycleNumber()
            {
            }

            /// <summary>
            /// A null dictionary returns early and leaves From and To at 0, which is what
            /// ParseObject gets if GetDict returns null.
            /// </summary>
            public EffectCycleNumber(Dictionary<string, object> data)
            {
                if (data == null)
                    return;
                
                From = JsonParser.GetInt(data, "from");
                To = JsonParser.GetInt(data, "to");
            }

            #endregion

            #region Member Variable

            public int From { get; private set; }

            public int To { get; private set; }

            #endregion

            #region For Parser

            /// <summary>
            /// Same element rules as Condition.ParseList: each element is cast to a dictionary, and
            /// the list must be non-null.
            /// </summary>
            public static List<EffectCycleNumber> ParseList(List<object> list)
            {
                List<EffectCycleNumber> resultList = new List<EffectCycleNumber>();
                foreach (object item in list)
                {
                    Dictionary<string, object> itemDict = (Dictionary<string, object>)item;
                    EffectCycleNumber model = new EffectCycleNumber(itemDict);
                    resultList.Add(model);
                }
                return resultList;
            }

            #endregion
            /// <summary>
            /// Keys match the constructor, so a round trip keeps both values; {from: 2, to: 5}
            /// comes back as From 2 and To 5.
            /// </summary>
            public Dictionary<string, object> ToDict()
            {
                return new Dictionary<string, object>()
                {
                    { "from", From },
                    { "to",   To },
                };
            }
            public static List<object> ToList(List<EffectCycleNumber> list)
            {
                List<object> resultList = new List<object>();
                foreach (EffectCycleNumber item in list)
                {
                    resultList.Add(item.ToDict());
                }
                return resultList;
            }
        }

    }
}
