/*
 * Holds one skill jewel record parsed from a JSON dictionary. Its acceptance conditions are stored
 * as lists of rarity and attribute enums and as lists of nested class and monster id objects. The
 * jewel refers to a skill through SkillId. The MasterSkill property looks that skill up on first
 * read and caches it, and AttributeType, RarityType, SkillScope, Image and Rarity read through it,
 * each with a fixed fallback when no skill is found. ResetRef drops the cached skill, which a
 * caller needs after re-deserializing so the derived properties follow the new SkillId.
 */
using System.Collections.Generic;

namespace AppData
{
    public class MasterSkillJewel : JsonSerializer

    {
        // Cache master skill
        private MasterSkill _masterSkill;

        #region Constructors

        public MasterSkillJewel() { }

        #endregion

        #region Member Variable

        public string Id { get; private set; }

        public string Title { get; private set; }

        public string Description { get; private set; }

        public string SkillId { get; private set; }

        public bool IsAcceptMiss { get; private set; }

        public int GoldPrice { get; private set; }

        public int MedalPrice { get; private set; }

        public List<RarityTypeEnum> ConditionAcceptRarityTypeList { get; private set; }

        public List<AttributeTypeEnum> ConditionAcceptAttributeTypeList { get; private set; }

        public List<ConditionAcceptClass> ConditionAcceptClassList { get; private set; }

        public List<ConditionAcceptMonster> ConditionAcceptMonsterList { get; private set; }

        #endregion

        #region JsonSerializer implement methods

        public string GetId()
        {
            // Returns the string Id as is; throws NullReferenceException when Id is null.
            return Id.ToString();
        }

        public string Serialize()
        {
            // Looks up the stored form by Id only; it is not built from the properties of this
            // instance.
            return CRUDFactory.GetCRUDByModel<MasterSkillJewel>().GetSerializeFromDB(Id);
        }

        public void Deserialize(Dictionary<string, object> dict)
        {
            ParseObject(dict);
        }
        public void Deserialize(string json)
        {
            // JSON that is not an object leaves every property as it was.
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
            
            Id = JsonParser.GetString(data, "id");
            Title = JsonParser.GetString(data, "title");
            Description = JsonParser.GetString(data, "description");
            SkillId = JsonParser.GetString(data, "skill_id");
            IsAcceptMiss = JsonParser.GetBool(data, "is_accept_miss");
            GoldPrice = JsonParser.GetInt(data, "gold_price");
            MedalPrice = JsonParser.GetInt(data, "medal_price");
            // Rarity and attribute conditions come as enum lists, while the class and monster
            // conditions below come as lists of objects holding an int id.
            ConditionAcceptRarityTypeList = JsonParser.GetListEnum<RarityTypeEnum>(data, "condition_accept_rarity_type_list");
            ConditionAcceptAttributeTypeList = JsonParser.GetListEnum<AttributeTypeEnum>(data, "condition_accept_attribute_type_list");
            ConditionAcceptClassList = ConditionAcceptClass.ParseList(JsonParser.GetListDict(data, "condition_accept_class_list"));
            ConditionAcceptMonsterList = ConditionAcceptMonster.ParseList(JsonParser.GetListDict(data, "condition_accept_monster_list"));
        }
        #endregion

        #region refs - Use to cache ref data - call resetRef when updating when updating database

        public MasterSkill MasterSkill
        {
            get
            {
                // Only a non-null result is kept; when SkillId matches no record, each read of
                // MasterSkill and of the properties below repeats the lookup.
                if (_masterSkill == null)
                {
                    _masterSkill = CRUDFactory.GetCRUDByModel<MasterSkill>().FindById(SkillId);
                }
                return _masterSkill;
            }
        }

        public AttributeTypeEnum AttributeType
        {
            get
            {
                // Reads MasterSkill twice, but the first read fills the cache, so only one lookup
                // runs when the skill exists.
                if (MasterSkill != null) return MasterSkill.AttributeType;
                // Fallback used when no skill is found for SkillId.
                return AttributeTypeEnum.ALMIGHTY;
            }
        }

        public RarityTypeEnum RarityType
        {
            get
            {
                // With no skill the rarity falls back to ONE.
                if (MasterSkill != null) return MasterSkill.RarityType;
                return RarityTypeEnum.ONE;
            }
        }

        public AnimationTypeEnum SkillScope
        {
            get
            {
                // With no skill the scope falls back to UNIT.
                if (MasterSkill != null) return MasterSkill.SkillScope;
                return AnimationTypeEnum.UNIT;
            }
        }
        public string Image
        {
            get
            {
                if (MasterSkill != null) return MasterSkill.ImageId;
                // Empty string rather than null, so callers still get a string when there is no
                // skill.
                return string.Empty;
            }
        }
        
        public int Rarity
        {
            get
            {
                // Casts the skill's rarity enum to its underlying int; with no skill the result is
                // the literal 1.
                if (MasterSkill != null) return (int) MasterSkill.RarityType;
                return 1;
            }
        }

        public void ResetRef()
        {
            // The skill is the only cached reference, so this is the one field to clear.
            _masterSkill = null;
        }
        #endregion

        public class ConditionAcceptClass
        {
            #region Constructors

            /// <summary>
            /// The only constructor takes a dictionary; a null one leaves Id at 0.
            /// </summary>
            public ConditionAcceptClass(Dictionary<string, object> data)
            {
                if (data == null)
                    return;
                
                // Read as an int, unlike the string ids used elsewhere in this file.
                Id = JsonParser.GetInt(data, "id");
            }

            #endregion

            #region Member Variable

            public int Id { get; private set; }

            #endregion

            #region For Parser

            public static List<ConditionAcceptClass> ParseList(List<object> list)
            {
                List<ConditionAcceptClass> resultList = new List<ConditionAcceptClass>();
                foreach (object item in list)
                {
                    // Each element must be a Dictionary<string, object> or the cast throws; a null
                    // element gives an instance with Id 0.
                    Dictionary<string, object> itemDict = (Dictionary<string, object>) item;
                    ConditionAcceptClass model = new ConditionAcceptClass(itemDict);
                    resultList.Add(model);
                }
                return resultList;
            }
            #endregion
            /// <summary>
            /// Writes the same "id" key the constructor reads, so output from ToList can be parsed
            /// back by ParseList.
            /// </summary>
            public Dictionary<string, object> ToDict()
            {
                return new Dictionary<string, object>()
                {
                    { "id", Id },
                };
            }
            public static List<object> ToList(List<ConditionAcceptClass> list)
            {
                List<object> resultList = new List<object>();
                foreach (ConditionAcceptClass item in  list)
                {
                    resultList.Add(item.ToDict());
                }
                return resultList;
            }
        }

        public class ConditionAcceptMonster
        {
            #region Constructors

            /// <summary>
            /// Same shape as ConditionAcceptClass: one int id, which is 0 when the dictionary is
            /// null.
            /// </summary>
            public ConditionAcceptMonster(Dictionary<string, object> data)
            {
                if (data == null)
                    return;
                
                Id = JsonParser.GetInt(data, "id");
            }

            #endregion

            #region Member Variable

            public int Id { get; private set; }

            #endregion

            #region For Parser

            public static List<ConditionAcceptMonster> ParseList(List<object> list)
            {
                List<ConditionAcceptMonster> resultList = new List<ConditionAcceptMonster>();
                foreach (object item in list)
                {
                    // Same element rules as ConditionAcceptClass.ParseList.
                    Dictionary<string, object> itemDict = (Dictionary<string, object>) item;
                    ConditionAcceptMonster model = new ConditionAcceptMonster(itemDict);
                    resultList.Add(model);
                }
                return resultList;
            }

            #endregion
            /// <summary>
            /// Round-trips with the constructor through the "id" key; an Id of 7 becomes {"id": 7}.
            /// </summary>
            public Dictionary<string, object> ToDict()
            {
                return new Dictionary<string, object>()
                {
                    { "id", Id },
                };
            }
            public static List<object> ToList(List<ConditionAcceptMonster> list)
            {
                List<object> resultList = new List<object>();
                foreach (ConditionAcceptMonster item in  list)
                {
                    resultList.Add(item.ToDict());
                }
                return resultList;
            }
        }
    }
}
