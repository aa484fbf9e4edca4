using System.Collections.Generic;
using System.Linq;
using Foundation;
using MiniJSON;
using UnityEngine;
using StringTable = Master.StringTable;

namespace AppData
{
    /// <summary>
    /// Profile of another player, stored as LocalOnly data. ParseObject and ToDict read and write
    /// the same keys. The nested LeaderItem holds that player's leader monster, and FriendMonster
    /// turns it into a UserMonster.
    /// </summary>
    public class UserVenturer : BaseModel, JsonSerializer, UserModel
    {
        /// <summary>
        /// Cache filled on first read of FriendMonster. It is cleared only by ResetRef.
        /// </summary>
        private UserMonster _friendMonster;

        public UserVenturer() { }

        public string Nickname { get; internal set; }

        public int Rank { get; internal set; }

        public long LastPlayDate { get; internal set; }

        public LeaderItem Leader { get; internal set; }

        public string CustomerId { get; internal set; }

        public AttributeTypeEnum AttributeType { get; internal set; }

        public override StorageTypeEnum StorageType()
        {
            return StorageTypeEnum.LocalOnly;
        }

        public string GetId()
        {
            return this.Id;
        }

        public string Serialize()
        {
            return MiniJSON.Json.Serialize(this.ToDict());
        }

        /// <summary>
        /// Builds the dictionary that Serialize turns into JSON. It starts from BaseModel's default
        /// entries and adds the keys that ParseObject reads. Dictionary.Add throws on a duplicate
        /// key, so none of these keys may already come from GetDefaultDict. Leader must be set
        /// before this is called, because a new instance has a null Leader and Leader.ToDict()
        /// would fail.
        /// </summary>
        public Dictionary<string, object> ToDict()
        {
            var dict = this.GetDefaultDict();
            dict.Add("id", this.Id);
            dict.Add("nickname", this.Nickname);
            dict.Add("rank", this.Rank);
            dict.Add("last_play_date", this.LastPlayDate);
            dict.Add("leader_obj", this.Leader.ToDict());
            dict.Add("customer_id", this.CustomerId);
            dict.Add("attribute_type", this.AttributeType);

            return dict;
        }

        public void Deserialize(Dictionary<string, object> dict)
        {
            this.ParseObject(dict);
        }

        /// <summary>
        /// The `as` cast gives null when the JSON is invalid or is not an object. In that case the
        /// instance is left unchanged.
        /// </summary>
        public void Deserialize(string json)
        {
            var dict = Json.Deserialize(json) as Dictionary<string, object>;
            if (dict != null)
            {
                this.ParseObject(dict);
            }
        }


        /// <summary>
        /// A null dictionary changes nothing. Otherwise every property is overwritten, and a
        /// missing key gets whatever JsonParser returns for it. Leader is always replaced, even
        /// when "leader_obj" is absent, with a LeaderItem that holds default values. A cached
        /// FriendMonster is not rebuilt here, so call ResetRef after re-parsing to make it reflect
        /// the new Leader.
        /// </summary>
        public void ParseObject(Dictionary<string, object> data)
        {
            if (data != null)
            {
                this.ParseDefaultData(data);

                Id = JsonParser.GetString(data, "id");
                Nickname = JsonParser.GetString(data, "nickname");
                Rank = JsonParser.GetInt(data, "rank");
                LastPlayDate = JsonParser.GetLong(data, "last_play_date");
                Leader = new LeaderItem(JsonParser.GetDict(data, "leader_obj"));
                CustomerId = JsonParser.GetString(data, "customer_id");
                AttributeType = JsonParser.ParseEnumDefault<AttributeTypeEnum>(JsonParser.GetString(data, "attribute_type"));
            }
        }

        /// <summary>
        /// 最終プレイからの時間
        /// </summary>
        public string LastPlayDateTime
        {
            get
            {
                // Computed again from LastPlayDate on every read; the text is not cached.
                return (TimeHelper.AgoTime(this.LastPlayDate));
            }
        }

        /// <summary>
        /// リーダーのデータを一部引き継いでUserMonsterを作成
        /// </summary>
        public UserMonster FriendMonster
        {
            get
            {
                // Built once from the current Leader, so Leader must be non-null on first access.
                // Exp is narrowed from long to int, and a value above int.MaxValue wraps.
                // ActiveSkillList is a reference assignment, so the UserMonster and the LeaderItem
                // share one list. Rarity and IsFavourite are not copied.
                if (_friendMonster == null)
                {
                    _friendMonster = new UserMonster
                    {
                        Id = "-1"
                        , MonsterId = this.Leader.MonsterId.ToString()
                        , Level = this.Leader.Level
                        , Exp = (int)this.Leader.Exp
                        , OverLimitLevel = this.Leader.OverLimitLevel
                        , ActiveSkillList = this.Leader.ActiveSkillList
                        , PersonalityType = this.Leader.PersonalityType
                        , EffortHp = this.Leader.EffortHp
                        , EffortAtk = this.Leader.EffortAtk
                        , EffortDef = this.Leader.EffortDef
                        , EffortSpeed = this.Leader.EffortSpeed
                        , RebirthHp = this.Leader.RebirthHp
                        , RebirthAtk = this.Leader.RebirthAtk
                        , RebirthDef = this.Leader.RebirthDef
                        , RebirthSpeed = this.Leader.RebirthSpeed
                        , ItemId = this.Leader.ItemId
                        , ItemId2 = this.Leader.ItemId2
                        , Awake = this.Leader.Awake
                    };
                }
                return _friendMonster;
            }
        }

        /// <summary>
        /// Clears only the FriendMonster cache. Leader's master and friend lookups have their own
        /// ResetRef.
        /// </summary>
        public void ResetRef()
        {
            _friendMonster = null;
        }

        //転送されてくるリーダーモンスターの情報
        public class LeaderItem
        {
            /// <summary>
            /// These three fields are lazy caches for MasterMonster, UserFriend and
            /// MasterActiveSkills. LeaderItem.ResetRef clears them.
            /// </summary>
            MasterMonster _masterMonster;
            UserFriend _userFriend;
            List<MasterSkill> _masterActiveSkills;

            /// <summary>
            /// With null data every property keeps its default: null strings and list, zero
            /// numbers, false, and the enum's default value.
            /// </summary>
            public LeaderItem(Dictionary<string, object> data)
            {
                if (data != null)
                {
                    Id = JsonParser.GetString(data, "id");
                    MonsterId = JsonParser.GetLong(data, "monster_id");
                    Rarity = JsonParser.GetInt(data, "rarity");
                    Level = JsonParser.GetUshort(data, "level");
                    Exp = JsonParser.GetLong(data, "exp");
                    OverLimitLevel = JsonParser.GetUshort(data, "over_limit_level");
                    ActiveSkillList = CommonObj.ItemNum.ParseList(JsonParser.GetListDict(data, "active_skill_list"));
                    PersonalityType = JsonParser.ParseEnumDefault<PersonalityTypeEnum>(JsonParser.GetString(data, "personality_type"));
                    EffortHp = JsonParser.GetInt(data, "effort_hp");
                    EffortAtk = JsonParser.GetInt(data, "effort_atk");
                    EffortDef = JsonParser.GetInt(data, "effort_def");
                    EffortSpeed = JsonParser.GetInt(data, "effort_speed");
                    RebirthHp = JsonParser.GetInt(data, "rebirth_hp");
                    RebirthAtk = JsonParser.GetInt(data, "rebirth_atk");
                    RebirthDef = JsonParser.GetInt(data, "rebirth_def");
                    RebirthSpeed = JsonParser.GetInt(data, "rebirth_speed");
                    IsFavourite = JsonParser.GetBool(data, "is_favourite");
                    ItemId = JsonParser.GetString(data, "item_id");
                    ItemId2 = JsonParser.GetString(data, "item_id_2");
                    Awake = JsonParser.GetInt(data, "awake");
                }
            }

            public string Id { get; private set; }

            public long MonsterId { get; private set; }

            public int Rarity { get; private set; }

            public ushort Level { get; private set; }

            public long Exp { get; private set; }

            public ushort OverLimitLevel { get; private set; }

            public PersonalityTypeEnum PersonalityType { get; private set; }

            public int EffortHp { get; private set; }

            public int EffortAtk { get; private set; }

            public int EffortDef { get; private set; }

            public int EffortSpeed { get; private set; }

            public int RebirthHp { get; private set; }

            public int RebirthAtk { get; private set; }

            public int RebirthDef { get; private set; }

            public int RebirthSpeed { get; private set; }

            public bool IsFavourite { get; private set; }

            /// <summary>
            /// Unlike the stats above, these four properties can be set from outside. A new
            /// ActiveSkillList does not reach an already built MasterActiveSkills until ResetRef is
            /// called.
            /// </summary>
            public List<CommonObj.ItemNum> ActiveSkillList { get; set; }

            public string ItemId { get; set; }

            public string ItemId2 { get; set; }

            public int Awake { get; set; }

            /// <summary>
            /// Each element is cast directly to a dictionary, so an element of another type throws
            /// InvalidCastException. A null element passes the cast as null and yields a LeaderItem
            /// with default values.
            /// </summary>
            public static List<LeaderItem> ParseList(List<object> list)
            {
                var result = new List<LeaderItem>();
                foreach (var item in list)
                {
                    var data = (Dictionary<string, object>)item;
                    var obj = new LeaderItem(data);
                    result.Add(obj);
                }
                return result;
            }

            /// <summary>
            /// Uses the same key names the constructor reads. The active skills go through
            /// CommonObj.ItemNum.ToList, mirroring ItemNum.ParseList.
            /// </summary>
            public Dictionary<string, object> ToDict()
            {
                var dict = new Dictionary<string, object>
                {
                    { "id", this.Id },
                    { "monster_id", this.MonsterId },
                    { "rarity", this.Rarity },
                    { "level", this.Level },
                    { "exp", this.Exp },
                    { "over_limit_level", this.OverLimitLevel },
                    { "active_skill_list", CommonObj.ItemNum.ToList(this.ActiveSkillList) },
                    { "personality_type", this.PersonalityType },
                    { "effort_hp", this.EffortHp },
                    { "effort_atk", this.EffortAtk },
                    { "effort_def", this.EffortDef },
                    { "effort_speed", this.EffortSpeed },
                    { "rebirth_hp", this.RebirthHp },
                    { "rebirth_atk", this.RebirthAtk },
                    { "rebirth_def", this.RebirthDef },
                    { "rebirth_speed", this.RebirthSpeed },
                    { "is_favourite", this.IsFavourite },
                    { "item_id", this.ItemId },
                    { "item_id_2", this.ItemId2 },
                    { "awake", this.Awake },
                };
                return dict;
            }

            /// <summary>
            /// Produces a list of dictionaries, the same shape ParseList accepts, in the same
            /// order.
            /// </summary>
            public static List<object> ToList(List<LeaderItem> list)
            {
                var _list = new List<object>();
                foreach (var item in list)
                {
                    _list.Add(item.ToDict());
                }
                return _list;
            }


            /// <summary>
            /// Looks up the master record by MonsterId converted to a string. If FindById returns
            /// null, the null check fails again, so the lookup repeats on every access.
            /// </summary>
            public MasterMonster MasterMonster
            {
                get
                {
                    if (_masterMonster == null)
                    {
                        _masterMonster = CRUDFactory.GetCRUDByModel<MasterMonster>().FindById(MonsterId.ToString());
                    }
                    return _masterMonster;
                }
            }

            /// <summary>
            /// Scales linearly from AtkMin at level 0 to GetAtkMax(Awake) at MaxLevel, truncates to
            /// int, then adds the rebirth and effort bonuses. Multiplying by 1f makes the division
            /// floating point. Example: AtkMin 100, AtkMax 600, MaxLevel 50 and Level 20 give
            /// 20*500/50 = 200, so 300 plus bonuses. A missing MasterMonster is not checked here,
            /// unlike MasterPassiveSkill.
            /// </summary>
            public long ATK
            {
                get
                {
                    return MasterMonster.AtkMin + (int)(Level * 1f * (MasterMonster.GetAtkMax(Awake) - MasterMonster.AtkMin) / MasterMonster.MaxLevel) + RebirthAtk + EffortAtk;
                }
            }

            /// <summary>
            /// Same level interpolation as ATK, using the HP minimum, GetHPMax(Awake), RebirthHp
            /// and EffortHp.
            /// </summary>
            public long HP
            {
                get
                {
                    return MasterMonster.HpMin + (int)(Level * 1f * (MasterMonster.GetHPMax(Awake) - MasterMonster.HpMin) / MasterMonster.MaxLevel) + RebirthHp + EffortHp;
                }
            }

            /// <summary>
            /// Same level interpolation as ATK, using the DEF minimum, GetDefMax(Awake), RebirthDef
            /// and EffortDef.
            /// </summary>
            public long DEF
            {
                get
                {
                    return MasterMonster.DefMin + (int)(Level * 1f * (MasterMonster.GetDefMax(Awake) - MasterMonster.DefMin) / MasterMonster.MaxLevel) + RebirthDef + EffortDef;
                }
            }

            /// <summary>
            /// Same level interpolation as ATK, using the speed minimum, GetSpeedMax(Awake),
            /// RebirthSpeed and EffortSpeed.
            /// </summary>
            public long SPEED
            {
                get
                {
                    return MasterMonster.SpeedMin + (int)(Level * 1f * (MasterMonster.GetSpeedMax(Awake) - MasterMonster.SpeedMin) / MasterMonster.MaxLevel) + RebirthSpeed + EffortSpeed;
                }
            }

            // レアリティとレベルから画像情報が得られるが
            // 仲間の時はMonsterIDで決まっている
            public string ThumbnailImageId
            {
                get
                {
                    // Reads straight through the MasterMonster lookup, so it requires that record
                    // to exist.
                    return MasterMonster.ThumbnailImageId;
                }
            }

            /// <summary>
            /// Looked up by this item's Id, not by MonsterId, and cached once found.
            /// </summary>
            public UserFriend UserFriend
            {
                get
                {
                    if (_userFriend == null)
                    {
                        _userFriend = CRUDFactory.GetCRUDByModel<UserFriend>().FindById(Id);
                    }
                    return _userFriend;
                }
            }

            /// <summary>
            /// Built once, with one entry per ActiveSkillList item in the same order. An entry can
            /// be null when FindById finds no matching skill. A null ActiveSkillList makes the loop
            /// throw.
            /// </summary>
            public List<MasterSkill> MasterActiveSkills
            {
                get
                {
                    if (_masterActiveSkills == null)
                    {
                        _masterActiveSkills = new List<MasterSkill>();
                        var crud = CRUDFactory.GetCRUDByModel<MasterSkill>();
                        foreach (var item in ActiveSkillList)
                        {
                            _masterActiveSkills.Add(crud.FindById(item.Id));
                        }
                    }
                    return _masterActiveSkills;
                }
            }

            public MasterPassiveSkill MasterPassiveSkill
            {
                get
                {
                    // Returns null when no master record is found. Otherwise the passive skill
                    // depends on the Awake value.
                    return MasterMonster != null ? MasterMonster.GetPassiveSkill(Awake) : null;
                }
            }

            public MasterSkill MasterSkillSpecial
            {
                get
                {
                    // Like MasterPassiveSkill, the special skill is chosen by Awake and is null
                    // when no master record exists.
                    return MasterMonster != null ? MasterMonster.GetSpecialSkill(Awake) : null;
                }
            }

            /// <summary>
            /// After this, the next read of each cached property performs its lookup again.
            /// </summary>
            public void ResetRef()
            {
                _masterActiveSkills = null;
                _userFriend = null;
                _masterMonster = null;
            }

        }
    }
}
