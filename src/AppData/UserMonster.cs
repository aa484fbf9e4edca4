/*
 * Models one owned monster: its species id, level, experience, overlimit, effort, rebirth,
 * personality, items, awake state and flags, and converts it to and from MiniJSON dictionaries.
 * Display and battle values are worked out on demand from the MasterMonster row that CRUDFactory
 * finds by MonsterId. Several of those lookups are cached in private fields, which the MonsterId
 * and ItemId setters and ResetRef clear. Each of the four stats follows one path: a base
 * interpolated by level, an overlimit bonus capped by a configured budget, effort and rebirth
 * bonuses, then a personality multiplier and rounding. Rental, lease, team and material state is
 * read from services on each call.
 */
using System.Collections.Generic;
using System;
using MiniJSON;
using AppData;
using System.Linq;
using UnityEngine;

namespace AppData
{
    /// <summary>
    /// Every setter that feeds the stat formulas calls resetRecalculatorDame. MonsterPower
    /// therefore stays consistent as long as state changes go through the properties rather than
    /// the backing fields.
    /// </summary>
    public class UserMonster : BaseModel, JsonSerializer, UserModel ,ISort
    {
        /// <summary>
        /// SortData always returns the instance itself, and SortKey is a plain settable string with
        /// no logic of its own here.
        /// </summary>
        public string SortKey { get; set; }
        public object SortData { get { return this; } }
        public const int LIMIT_OVERLIMIT_VALUE = 10500;

        private string _monsterId;
        /// <summary>
        /// Filled lazily by the MasterMonster getter. A null lookup result is not remembered, so
        /// the next read queries again.
        /// </summary>
        private MasterMonster _masterMonster;
        private string _descriptionMonster;

        private ushort level;
        private ushort overLimitLevel;
        /// <summary>
        /// Null until it is set or first read. The ActiveSkillList getter then fills it from
        /// MonsterService.GetListSkill for the current MonsterId.
        /// </summary>
        private List<CommonObj.ItemNum> _activeSkillList;
        private PersonalityTypeEnum personalityType;

        private int effortHp;
        private int effortAtk;
        private int effortDef;
        private int effortSpeed;

        private ushort rebirthTime;
        private int rebirthHp;
        private int rebirthAtk;
        private int rebirthDef;
        private int rebirthSpeed;

        /// <summary>
        /// Cached sum of the four stats. The value -1 means not yet computed, and
        /// resetRecalculatorDame puts it back to -1.
        /// </summary>
        private int monsterPower = -1;
        private bool isFavourite;

        private MasterSkill _masterRebirthSkill;
        private List<MasterSkill> _masterActiveSkills;
        private List<MasterSkill> _masterUnlockSkills;
        private List<SkillForShow> _masterSkillForShow;
		private List<SkillForShow> _masterSkillTransformForShow;

        /// <summary>
        /// OverLimitCalculate writes this as a side effect of every stat computation, so it
        /// reflects whichever stat was computed last. IsMaxOverLimit clears it and recomputes ATK
        /// before reading it.
        /// </summary>
        private System.Nullable<bool> _isMaxOverlimit;

        private string _itemId;
        private string _itemId2;
        private string _itemIcon;

        private string _itemDescription;
        private string _itemName;
        private string _itemIcon2;
        private string _itemDescription2;
        private string _itemName2;

        private MasterMonster _monsterEvoReceive;
        private MasterMonster _monsterFusionReceive;
        private MasterMonster _monsterTransformEvoReceive;
        private MasterMonster _monsterTransformFusionReceive;
        private MasterMonster _monsterEvolutionOrTransform;
        private MasterMonster _monsterFusionOrTransform;
        private MasterMonsterItem _masterMonsterItem;
        private MasterMonsterItem _masterMonsterItem2;
        private MasterMonsterClass _masterMonsterClass;

        /// <summary>
        /// Awake level passed to the master row's Get*Max, GetPassiveSkill and GetSpecialSkill, so
        /// it changes both the stat maxima and the skills shown.
        /// </summary>
        private int awake = 0;
        /// <summary>
        /// Multiplier for the *_Arena stats. A fresh instance starts at 0, and both parse methods
        /// set it to 1.
        /// </summary>
        private float arenaLimitFactor;

        #region update 19.4

        public virtual string MonsterId
        {
            get
            {
                return _monsterId;
            }
            set
            {
                // Every cache derived from the master row is dropped when the species changes.
                // _masterSkillForShow is not dropped here.
                _masterMonster = null;
                _masterRebirthSkill = null;
                _monsterEvolutionOrTransform = null;
                _monsterFusionOrTransform = null;

                _monsterEvoReceive = null;
                _monsterFusionReceive = null;
                _monsterTransformEvoReceive = null;
                _monsterTransformFusionReceive = null;
                _masterMonsterClass = null;

                 // _activeSkillList itself is kept, so a loaded skill list survives a species
                 // change; only its resolved MasterSkill objects are dropped.
                 _masterActiveSkills = null;
                _monsterId = value;
				// Resetting the power cache here makes the next MonsterPower read recompute
				// against the new species' stat ranges.
				resetRecalculatorDame ();
            }
        }

        /// <summary>
        /// Level drives the base interpolation, the effort and rebirth bonuses and ExpNextLevel.
        /// The setter therefore resets the cached power.
        /// </summary>
        public ushort Level
        {
            get
            {
                return level;
            }
            set
            {
                level = value;
                resetRecalculatorDame();
            }
        }

        /// <summary>
        /// Plain auto-property. Changing Exp leaves the power cache alone because no stat reads it;
        /// ExpLeftForNextLevel compares it with ExpNextLevel.
        /// </summary>
        public Int64 Exp
        {
            get;
            set;
        }

        /// <summary>
        /// Drives the bonus tiers in OverLimitCalculate and the StateLimitMonster bands. Values at
        /// or above GameDefine.MAX_OVERLIMIT count as maxed in IsMaxLimit.
        /// </summary>
        public ushort OverLimitLevel
        {
            get
            {
                return overLimitLevel;
            }
            set
            {
                overLimitLevel = value;
                resetRecalculatorDame();
            }
        }

        /// <summary>
        /// The getter lazily pulls the list for the current species when none was set. The setter
        /// drops the resolved MasterActiveSkills so they are rebuilt from the new entries.
        /// </summary>
        public virtual List<CommonObj.ItemNum> ActiveSkillList
        {
            get
            {
                if (_activeSkillList == null)
                {
                    _activeSkillList = MonsterService.GetListSkill(MonsterId);
                }
                return _activeSkillList;
            }
            set
            {
                _masterActiveSkills = null;
                _activeSkillList = value;
            }
        }

        /// <summary>
        /// Skill ids that MasterUnlockSkill resolves on every read.
        /// </summary>
        public List<string> UnlockSkillList
        {
            get;
            set;
        }

        /// <summary>
        /// Selects the per-stat multiplier that PersonalityFactor applies at the end of each stat
        /// computation.
        /// </summary>
        public PersonalityTypeEnum PersonalityType
        {
            get
            {
                return personalityType;
            }
            set
            {
                personalityType = value;
                resetRecalculatorDame();
            }
        }

        /// <summary>
        /// Effort values feed EffortCalculate and IsMaxEffort. As with every stat input, each
        /// setter resets the cached power so MonsterPower is recomputed.
        /// </summary>
        public int EffortHp
        {
            get
            {
                return effortHp;
            }
            set
            {
                effortHp = value;
                resetRecalculatorDame();
            }
        }

        public int EffortAtk
        {
            get
            {
                return effortAtk;
            }
            set
            {
                effortAtk = value;
                resetRecalculatorDame();
            }
        }

        public int EffortDef
        {
            get
            {
                return effortDef;
            }
            set
            {
                effortDef = value;
                resetRecalculatorDame();
            }
        }

        public int EffortSpeed
        {
            get
            {
                return effortSpeed;
            }
            set
            {
                effortSpeed = value;
                resetRecalculatorDame();
            }
        }

        /// <summary>
        /// Used as an index into the rebirth skill list in MasterRebirthSkill. This setter does not
        /// clear that cached skill; only a MonsterId change or ResetRef does.
        /// </summary>
        public ushort RebirthTime
        {
            get
            {
                return rebirthTime;
            }
            set
            {
                rebirthTime = value;
                resetRecalculatorDame();
            }
        }

        /// <summary>
        /// RebirthCalculate scales rebirth values at ten points per unit at max level, four times
        /// the weight of effort.
        /// </summary>
        public int RebirthHp
        {
            get
            {
                return rebirthHp;
            }
            set
            {
                rebirthHp = value;
                resetRecalculatorDame();
            }
        }

        public int RebirthAtk
        {
            get
            {
                return rebirthAtk;
            }
            set
            {
                rebirthAtk = value;
                resetRecalculatorDame();
            }
        }

        public int RebirthDef
        {
            get
            {
                return rebirthDef;
            }
            set
            {
                rebirthDef = value;
                resetRecalculatorDame();
            }
        }

        public int RebirthSpeed
        {
            get
            {
                return rebirthSpeed;
            }
            set
            {
                rebirthSpeed = value;
                resetRecalculatorDame();
            }
        }

        /// <summary>
        /// Favourite monsters fail IsDeleteAble, which also keeps them out of the usable fusion
        /// material count.
        /// </summary>
        public bool IsFavourite
        {
            get
            {
                return isFavourite;
            }
            set
            {
                isFavourite = value;
                resetRecalculatorDame();
            }
        }

        public long ReceivedDate
        {
            get;
            set;
        }

        public bool IsNew
        {
            get;
            set;
        }

        public ushort RentalTimes
        {
            get;
            set;
        }

        // update 19.11
        public List<MonsterActionType> ActionHistoryList
        {
            get;
            set;
        }

        public bool IsLocked
        {
            get;
            set;
        }

        /// <summary>
        /// Exposed again, read-only, as IsShowLockEffort, and serialized under is_locked_effort.
        /// </summary>
        public bool IsLockedEffort
        {
            get;
            set;
        }
        /// <summary>
        /// Clears the cached flag first, then reads ATK only for its side effect:
        /// OverLimitCalculate stores whether the ATK overlimit bonus reached its cap. Without the
        /// clear, a value left by another stat's computation would be returned. Without the ATK
        /// read, .Value would throw InvalidOperationException on the null.
        /// </summary>
        public bool IsMaxOverLimit
        {
            get
            {
                _isMaxOverlimit = null;
                if (!_isMaxOverlimit.HasValue)
                {
                    _ = ATK;
                }
                return _isMaxOverlimit.Value;
            }
        }
        /// <summary>
        /// True once the four raw effort values together reach GameDefine.LIMIT_EFFORT_VALUE. The
        /// individual values are not capped here.
        /// </summary>
        public bool IsMaxEffort
        {
            get
            {
                return EffortHp + EffortDef + EffortAtk + EffortSpeed >= GameDefine.LIMIT_EFFORT_VALUE;
            }
        }

        /// <summary>
        /// The setter drops the cached MasterMonsterItem so the next read looks up the new item. It
        /// does not reset the power cache, since items do not enter the stat formulas here.
        /// </summary>
        public string ItemId
        {
			get
			{
				return _itemId;
			}
			set
			{
				_masterMonsterItem = null;
				_itemId = value;
			}
		}

		public string ItemId2
		{
			get
			{
				return _itemId2;
			}
			set
			{
				_masterMonsterItem2 = null;
				_itemId2 = value;
			}
		}


        #endregion update 19.4

        #region update 19.5
        public bool IsUnlockSecondItem
        {
            get;
            set;
        }
        #endregion update 19.5

        #region Awake Version 0.0.1
        /// <summary>
        /// Selects the awake-dependent stat maxima and skills. It is also compared with family
        /// awake-skill levels in both skill display lists.
        /// </summary>
        public int Awake
		{
			get
			{
				return awake;
			}
			set
			{
				awake = value;
				resetRecalculatorDame();
			}
		}

		public float ArenaLimitFactor
		{
			get
			{
				return arenaLimitFactor;
			}
			set
			{
				arenaLimitFactor = value;
				resetRecalculatorDame();
			}
		}

		public List<string> UnlockSkillAwakeList
		{
			get
			{
				return unlockSkillAwakeList;
			}
			set
			{
				unlockSkillAwakeList = value;
			}
		}

		/// <summary>
		/// IsNewAwake compares this against the AwakeService show time for the family's awake type.
		/// </summary>
		public long NewAwakeTime
		{
			get
			{
				return newAwakeTime;
			}
			set
			{
				newAwakeTime = value;
			}
		}

		private List<string> unlockSkillAwakeList;
		private long newAwakeTime;
		#endregion

        /// <summary>
        /// Three checks run in order, and the first hit wins. RENTAL when the active rental names
        /// this Id as its UserMonsterId or its MonsterObj.Id. BE_RENTAL when MonsterService cannot
        /// find this Id. BE_RENTAL when an unrewarded lease names this Id. Otherwise NONE. Every
        /// read queries up to three services, so loops pay that cost each time.
        /// </summary>
        public virtual RentalStatusTypeEnum RentalStatusType
        {
            get
            {
                UserRental rental = SF.Get<RentalService>().GetUserRetalIsRental();
                if (rental != null)
                {
                    if (rental.UserMonsterId == Id || rental.MonsterObj.Id == Id)
                    {
                        return RentalStatusTypeEnum.RENTAL;
                    }
                }

                // Reached only when no active rental matches. An Id absent from MonsterService's
                // store is reported as BE_RENTAL.
                UserMonster userMonster = SF.Get<MonsterService>().FindById(Id);
                if (userMonster == null)
                {
                    return RentalStatusTypeEnum.BE_RENTAL;
                }

                List<UserLease> userLeaseList = SF.Get<UserLeaseService>().GetUserLeaseNotReward();
                if (userLeaseList != null && userLeaseList.Count > 0)
                {
                    for (int i = 0; i < userLeaseList.Count; i++)
                    {
                        if (userLeaseList[i].UserMonsterId == Id)
                        {
                            return RentalStatusTypeEnum.BE_RENTAL;
                        }
                    }
                }
                return RentalStatusTypeEnum.NONE;
            }
        }

        /// <summary>
        /// Overrides the base hook to answer true for this model.
        /// </summary>
        public override bool NeedLogTime()
        {
            return true;
        }


        public string GetId()
        {
            return Id;
        }

        /// <summary>
        /// Builds the full dictionary with ToDict and encodes it with MiniJSON.
        /// </summary>
        public string Serialize()
        {
            return Json.Serialize(ToDict());
        }

        /// <summary>
        /// Starts from the base default dictionary and adds each field under its wire key.
        /// Dictionary.Add throws ArgumentException if the base already holds one of these keys.
        /// Reading ActiveSkillList here may trigger its lazy load from MonsterService.
        /// ArenaLimitFactor and IsTransformMonster are not written, so a round trip does not carry
        /// them.
        /// </summary>
        public Dictionary<string, object> ToDict()
        {
            var serializeData = GetDefaultDict();
            serializeData.Add("id", Id);
            serializeData.Add("monster_id", MonsterId);
            serializeData.Add("level", Level);
            serializeData.Add("exp", Exp);
            serializeData.Add("over_limit_level", OverLimitLevel);
            serializeData.Add("active_skill_list",
                CommonObj.ItemNum.ToList(ActiveSkillList));
            serializeData.Add("unlock_skill_list", UnlockSkillList);
            // Stored as the enum member name and read back by ParseEnumDefault, so renaming an
            // enum member changes the stored format.
            serializeData.Add("personality_type", PersonalityType.ToString());
            serializeData.Add("effort_hp", EffortHp);
            serializeData.Add("effort_atk", EffortAtk);
            serializeData.Add("effort_def", EffortDef);
            serializeData.Add("effort_speed", EffortSpeed);
            serializeData.Add("rebirth_time", RebirthTime);
            serializeData.Add("rebirth_hp", RebirthHp);
            serializeData.Add("rebirth_atk", RebirthAtk);
            serializeData.Add("rebirth_def", RebirthDef);
            serializeData.Add("rebirth_speed", RebirthSpeed);
            serializeData.Add("is_favourite", IsFavourite);
            serializeData.Add("received_date", ReceivedDate);
            serializeData.Add("is_new", IsNew);
            serializeData.Add("item_id", ItemId);
            serializeData.Add("item_id_2", ItemId2);
            serializeData.Add("rental_times", RentalTimes);

            //updaee 19.11
            serializeData.Add("action_history_list", ActionHistoryList);
            serializeData.Add("is_locked", IsLocked);
            serializeData.Add("is_locked_effort", IsLockedEffort);
            serializeData.Add("is_unlock_second_item", IsUnlockSecondItem);

            // Awake
             serializeData.Add("awake", Awake);
             serializeData.Add("unlock_skill_awake_list", UnlockSkillAwakeList);
             serializeData.Add("new_awake_time", NewAwakeTime);

            return serializeData;
        }

        /// <summary>
        /// Adds only identity, species, level and overlimit on top of the default dictionary.
        /// </summary>
        public Dictionary<string, object> ToSimpleDict()
        {
            var serializeData = GetDefaultDict();
            serializeData.Add("id", Id);
            serializeData.Add("monster_id", MonsterId);
            serializeData.Add("level", Level);
            serializeData.Add("over_limit_level", OverLimitLevel);
            return serializeData;
        }

        /// <summary>
        /// Maps each monster through the full ToDict; a null list makes foreach throw.
        /// </summary>
        public static List<object> ToListDict(List<UserMonster> list)
        {
            List<object> listObj = new List<object>();
            foreach (var monsterUser in list)
            {
                listObj.Add(monsterUser.ToDict());
            }
            return listObj;
        }

        public void Deserialize(Dictionary<string, object> dict)
        {
            ParseObject(dict);
        }

        /// <summary>
        /// Input that does not decode to a JSON object leaves the instance unchanged and raises no
        /// error.
        /// </summary>
        public void Deserialize(string json)
        {
            var dict = Json.Deserialize(json) as Dictionary<string, object>;
            if (dict != null)
            {
                ParseObject(dict);
            }
        }

        /// <summary>
        /// Assigns through the public setters, so each assignment clears the caches its setter
        /// owns. MonsterId drops master-derived lookups, ActiveSkillList drops resolved skills,
        /// ItemId and ItemId2 drop item lookups, and stat inputs reset the power cache. Missing
        /// keys fall back to empty strings, 0 or false, and a null dictionary is ignored.
        /// </summary>
        public void ParseObject(Dictionary<string, object> data)
        {
            if (data != null)
            {
                ParseDefaultData(data);
                Id = JsonParser.GetString(data, "id", "");
                MonsterId = JsonParser.GetString(data, "monster_id", "");
                Level = JsonParser.GetUshort(data, "level" , 0);
                Exp = JsonParser.GetInt(data, "exp", 0);
                OverLimitLevel = JsonParser.GetUshort(data, "over_limit_level" , 0);
                ActiveSkillList = CommonObj.ItemNum.ParseList(JsonParser.GetListDict(data, "active_skill_list"));
                UnlockSkillList = JsonParser.GetListString(data, "unlock_skill_list");
                PersonalityType = JsonParser.ParseEnumDefault<PersonalityTypeEnum>(JsonParser.GetString(data, "personality_type", ""));
                EffortHp = JsonParser.GetInt(data, "effort_hp", 0);
                EffortAtk = JsonParser.GetInt(data, "effort_atk", 0);
                EffortDef = JsonParser.GetInt(data, "effort_def", 0);
                EffortSpeed = JsonParser.GetInt(data, "effort_speed", 0);
                RebirthTime = JsonParser.GetUshort(data, "rebirth_time" , 0);
                RebirthHp = JsonParser.GetInt(data, "rebirth_hp", 0);
                RebirthAtk = JsonParser.GetInt(data, "rebirth_atk", 0);
                RebirthDef = JsonParser.GetInt(data, "rebirth_def", 0);
                RebirthSpeed = JsonParser.GetInt(data, "rebirth_speed", 0);
                IsFavourite = JsonParser.GetBool(data, "is_favourite", false);
                ReceivedDate = JsonParser.GetLong(data, "received_date", 0L);
                IsNew = JsonParser.GetBool(data, "is_new", false);
                ItemId = JsonParser.GetString(data, "item_id", "");
                ItemId2 = JsonParser.GetString(data, "item_id_2", "");
                RentalTimes = JsonParser.GetUshort(data, "rental_times", 0);

                // update 19.11
                ActionHistoryList = JsonParser.GetListEnum<MonsterActionType>(data, "action_history_list");
                IsLocked = JsonParser.GetBool(data, "is_locked", false);
                IsLockedEffort = JsonParser.GetBool(data, "is_locked_effort", false);
                IsUnlockSecondItem = JsonParser.GetBool(data, "is_unlock_second_item", false);

                //Awake
                Awake = JsonParser.GetInt(data, "awake", 0);
                UnlockSkillAwakeList = JsonParser.GetListString(data, "unlock_skill_awake_list");
                NewAwakeTime = JsonParser.GetLong(data, "new_awake_time", 0L);

                // ArenaLimitFactor is not in the wire data. Parsing resets it to 1, so arena stats
                // equal the normal ones until a caller changes it.
                ArenaLimitFactor = 1f;// Info for arena
            }
        }

        /// <summary>
        /// Each element must be a Dictionary&lt;string, object&gt;; any other type throws
        /// InvalidCastException at the cast. A null element passes the cast and yields a monster
        /// with default values, because ParseObject ignores null.
        /// </summary>
        public static List<UserMonster> ParseList(List<object> list)
        {
            var monsterUserList = new List<UserMonster>();
            foreach (var obj in list)
            {
                var dictMonsterUser = (Dictionary<string, object>)obj;
                var monsterUser = new UserMonster();
                monsterUser.ParseObject(dictMonsterUser);
                monsterUserList.Add(monsterUser);
            }
            return monsterUserList;
        }

        /// <summary>
        /// Same mapping as ParseObject, except that Id comes from app_data_id and
        /// action_history_list is not read. ActionHistoryList therefore keeps its previous value,
        /// which is null on a new instance.
        /// </summary>
        public void ParseObjectFromRental(Dictionary<string, object> data)
        {
            if (data!= null)
            {
                ParseDefaultData(data);
                Id = JsonParser.GetString(data,"app_data_id","");
                MonsterId = JsonParser.GetString(data, "monster_id", "");
                Level = JsonParser.GetUshort(data,"level",0);
                Exp = JsonParser.GetInt(data, "exp",0);
                OverLimitLevel = JsonParser.GetUshort(data,"over_limit_level",0);
                ActiveSkillList = CommonObj.ItemNum.ParseList(JsonParser.GetListDict(data, "active_skill_list"));
                UnlockSkillList = JsonParser.GetListString(data, "unlock_skill_list");
                PersonalityType = JsonParser.ParseEnumDefault<PersonalityTypeEnum>(JsonParser.GetString(data, "personality_type", ""));
                EffortHp = JsonParser.GetInt(data, "effort_hp", 0);
                EffortAtk = JsonParser.GetInt(data, "effort_atk", 0);
                EffortDef = JsonParser.GetInt(data, "effort_def", 0);
                EffortSpeed = JsonParser.GetInt(data, "effort_speed", 0);
                RebirthTime = JsonParser.GetUshort(data, "rebirth_time", 0);
                RebirthHp = JsonParser.GetInt(data, "rebirth_hp", 0);
                RebirthAtk = JsonParser.GetInt(data, "rebirth_atk", 0);
                RebirthDef = JsonParser.GetInt(data, "rebirth_def", 0);
                RebirthSpeed = JsonParser.GetInt(data, "rebirth_speed", 0);
                IsFavourite = JsonParser.GetBool(data, "is_favourite",false);
                ReceivedDate = JsonParser.GetLong(data, "received_date",0L);
                IsNew = JsonParser.GetBool(data, "is_new", false);
                ItemId = JsonParser.GetString(data, "item_id", "");
                ItemId2 = JsonParser.GetString(data, "item_id_2", "");
                RentalTimes = JsonParser.GetUshort(data,"rental_times", 0);
                IsLocked = JsonParser.GetBool(data, "is_locked", false);
                IsLockedEffort = JsonParser.GetBool(data, "is_locked_effort", false);
                IsUnlockSecondItem = JsonParser.GetBool(data, "is_unlock_second_item", false);

                //Awake
                Awake = JsonParser.GetInt(data, "awake", 0);
                UnlockSkillAwakeList = JsonParser.GetListString(data, "unlock_skill_awake_list");
                NewAwakeTime = JsonParser.GetLong(data, "new_awake_time", 0L);

                ArenaLimitFactor = 1f;// Info for arena
            }
        }

        /// <summary>
        /// Starts from MemberClone and then gives the clone its own lists. ActionHistoryList is
        /// copied, or set empty when the source has none. ActiveSkillList gets per-entry copies,
        /// and UnlockSkillList a new list, so list edits on the clone do not reach the source.
        /// Reading ActiveSkillList may first load it for the source. UnlockSkillList must be
        /// non-null here, or the List constructor throws.
        /// </summary>
        public UserMonster MonsterClone
        {
            get
            {
                UserMonster clone = this.MemberClone() as UserMonster;
                if (clone != null)
                {
                    if (ActionHistoryList == null)
                    {
                        clone.ActionHistoryList = new List<MonsterActionType>();
                    }
                    else
                    {
                        clone.ActionHistoryList = new List<MonsterActionType>(ActionHistoryList);
                    }

                    // Assigning through the setter also clears the clone's resolved
                    // MasterActiveSkills, so they are rebuilt from the copied entries.
                    clone.ActiveSkillList = ActiveSkillList.Select( (s) => { return s.Copy(); }).ToList();
                    clone.UnlockSkillList = new List<string>(UnlockSkillList);
                }
                return clone;
            }
        }

        /// <summary>
        /// Looked up once by MonsterId and cached; a null result is retried on the next read. Many
        /// getters below dereference this without a null check, so they need MonsterId to resolve
        /// to a row.
        /// </summary>
        public virtual MasterMonster MasterMonster
        {
            get
            {
                if (_masterMonster == null)
                {
                    _masterMonster = CRUDFactory.GetCRUDByModel<MasterMonster>().FindById(MonsterId);
                }
                return _masterMonster;
            }
        }

        /// <summary>
        /// Falls back to a single space rather than an empty string when no master row exists. The
        /// backing field is overwritten on every read.
        /// </summary>
        public string DescriptionMonster
        {
            get
            {
                _descriptionMonster = " ";
                if (this.MasterMonster != null)
                {
                    _descriptionMonster = this.MasterMonster.Description;
                }
                return _descriptionMonster;
            }
        }


        /// <summary>
        /// Picks entry RebirthTime when the list has more than RebirthTime + 1 entries, otherwise
        /// the last one. With three skills, RebirthTime 0 gives index 0 and 1 gives index 1.
        /// RebirthTime 2 gives the last entry (index 2), and any higher value also gives the last.
        /// An empty list gives null. The choice stays cached until a MonsterId change or ResetRef.
        /// </summary>
        public MasterSkill MasterRebirthSkill
        {
            get
            {
                if (_masterRebirthSkill == null)
                {
                    var listSkillID = this.MasterMonster.MasterRebirth.MasterSkills;
                    if(listSkillID.Count()> RebirthTime +1)
                    {
                        _masterRebirthSkill = listSkillID.ElementAt(RebirthTime);
                    }
                    else
                    {
                        _masterRebirthSkill = listSkillID.LastOrDefault();
                    }
                }
                return _masterRebirthSkill;
            }
        }

        /// <summary>
        /// Resolves each ActiveSkillList entry's Id to a MasterSkill in list order. Unresolved ids
        /// add null entries, which keeps positions aligned. The result is cached until
        /// ActiveSkillList or MonsterId is set, or RefreshActiveSkills or ResetRef runs.
        /// </summary>
        public virtual List<MasterSkill> MasterActiveSkills
        {
            get
            {
                if (_masterActiveSkills == null)
                {
                    _masterActiveSkills = new List<MasterSkill>();
                    var masterSkillCRUD = CRUDFactory.GetCRUDByModel<MasterSkill>();
                    foreach (var item in ActiveSkillList)
                    {
                        _masterActiveSkills.Add(masterSkillCRUD.FindById(item.Id));
                    }
                }
                return _masterActiveSkills;
            }
        }

        /// <summary>
        /// Rebuilt on every read and never cached, so it always reflects the current
        /// UnlockSkillList. Unresolved ids appear as null entries.
        /// </summary>
        public List<MasterSkill> MasterUnlockSkill
        {
            get
            {
                _masterUnlockSkills = new List<MasterSkill>();
                var masterSkillCRUD = CRUDFactory.GetCRUDByModel<MasterSkill>();
                foreach (var item in UnlockSkillList)
                {
                    _masterUnlockSkills.Add(masterSkillCRUD.FindById(item));
                }
                return _masterUnlockSkills;
            }
        }

        /// <summary>
        /// Builds the display list in two parts. From the species' own skills it skips every
        /// leading entry whose required level is at or below Level, adds the first one above Level,
        /// then adds all later ones; levels 1, 10, 30 and 50 at Level 20 show 30 and 50. It then
        /// appends the family's awake skills sorted by level, each marked unlocked once Awake
        /// reaches its level.
        /// </summary>
        public List<SkillForShow> MasterSkillForShow
        {
            get
            {
                _masterSkillForShow = new List<SkillForShow>();
                var masterSkillCRUD = CRUDFactory.GetCRUDByModel<MasterSkill>();
                bool showMonsterLevel = true;
                foreach (var item in this.MasterMonster.ActiveSkillList)
                {
                    MasterSkill masterSkill = masterSkillCRUD.FindById(item.SkillId);
                    if(showMonsterLevel)
                    {
                        // The entry is built on every pass, but it is added only for the first
                        // item whose required level exceeds Level, and that same item flips the
                        // flag.
                        SkillForShow skillShow = new SkillForShow(masterSkill.Title, masterSkill.AttributeType, true);
                        if (item.Level > Level)
                        {
                            showMonsterLevel = false;
                            _masterSkillForShow.Add(skillShow);
                        }
                    }
                    else
                    {
                        _masterSkillForShow.Add(new SkillForShow(masterSkill.Title, masterSkill.AttributeType, true));
                    }
                }

                var activeSkillList = this.MasterMonster.MasterMonsterFamily.ActiveSkillList;
                if (activeSkillList != null && activeSkillList.Count > 0)
                {
                    activeSkillList = activeSkillList.OrderBy(ms => ms.Level).ToList();
                    for (int i = 0; i < activeSkillList.Count; i++)
                    {
                        MasterSkill masterSkill = CRUDFactory.GetCRUDByModel<MasterSkill>().FindById(activeSkillList[i].SkillId);
                        if (masterSkill != null)
                        {
                            _masterSkillForShow.Add(new SkillForShow(masterSkill.Title, masterSkill.AttributeType, (Awake >= activeSkillList[i].Level)));
                        }
                    }
                }

                // Pads with blank entries. An odd count gets one blank, and a count of exactly
                // four then gets two more. So 3 entries become 4 and then 6, and 5 become 6, while
                // 2 or 0 stay as they are.
                if(_masterSkillForShow != null && _masterSkillForShow.Count % 2 != 0)
                {
                    _masterSkillForShow.Add(new SkillForShow(" ", AttributeTypeEnum.NONE,true));
                }

                if (_masterSkillForShow != null && _masterSkillForShow.Count == 4)
                {
                    _masterSkillForShow.Add(new SkillForShow(" ", AttributeTypeEnum.NONE, true));
                    _masterSkillForShow.Add(new SkillForShow(" ", AttributeTypeEnum.NONE, true));
                }
                return _masterSkillForShow;
            }
        }

        /// <summary>
        /// True above five entries, so after padding, four real entries already become six and
        /// trigger it. Each access rebuilds the list twice through the getter.
        /// </summary>
        public bool ShowScollBarMasterSkillForShow
        {
            get
            {
                if (MasterSkillForShow != null && MasterSkillForShow.Count > 5)
                {
                    return true;
                }
                return false;
            }
        }

        public bool ShowScollBarMasterSkillTransformForShow
        {
            get
            {
                if (MasterSkillTransformForShow != null && MasterSkillTransformForShow.Count > 5)
                {
                    return true;
                }
                return false;
            }
        }

        /// <summary>
        /// Same layout and padding as MasterSkillForShow, except that every species skill is listed
        /// regardless of Level.
        /// </summary>
        public List<SkillForShow> MasterSkillTransformForShow
        {
            get
            {
                _masterSkillTransformForShow = new List<SkillForShow>();
                var masterSkillCRUD = CRUDFactory.GetCRUDByModel<MasterSkill>();
                foreach (var item in this.MasterMonster.ActiveSkillList)
                {
                    MasterSkill masterSkill = masterSkillCRUD.FindById(item.SkillId);                        
                    SkillForShow skillShow = new SkillForShow(masterSkill.Title, masterSkill.AttributeType, true);
                    _masterSkillTransformForShow.Add(skillShow);
                }

                var activeSkillList = this.MasterMonster.MasterMonsterFamily.ActiveSkillList;
                if (activeSkillList != null && activeSkillList.Count > 0)
                {
                    activeSkillList = activeSkillList.OrderBy(ms => ms.Level).ToList();
                    for (int i = 0; i < activeSkillList.Count; i++)
                    {
                        MasterSkill masterSkill = CRUDFactory.GetCRUDByModel<MasterSkill>().FindById(activeSkillList[i].SkillId);
                        if (masterSkill != null)
                        {
                            _masterSkillTransformForShow.Add(new SkillForShow(masterSkill.Title, masterSkill.AttributeType, (Awake >= activeSkillList[i].Level)));
                        }
                    }
                }

                if (_masterSkillTransformForShow != null && _masterSkillTransformForShow.Count % 2 != 0)
                {
                    _masterSkillTransformForShow.Add(new SkillForShow(" ", AttributeTypeEnum.NONE, true));
                }

                if (_masterSkillTransformForShow != null && _masterSkillTransformForShow.Count == 4)
                {
                    _masterSkillTransformForShow.Add(new SkillForShow(" ", AttributeTypeEnum.NONE, true));
                    _masterSkillTransformForShow.Add(new SkillForShow(" ", AttributeTypeEnum.NONE, true));
                }
                return _masterSkillTransformForShow;
            }
        }

        /// <summary>
        /// Forces MasterActiveSkills to resolve again on its next read. The display list is rebuilt
        /// on each read regardless.
        /// </summary>
        public void RefreshActiveSkills()
        {
            _masterActiveSkills = null;
            _masterSkillForShow = null;
        }

        /// <summary>
        /// The numeric value of the master rarity enum, or 1 when the species row is missing.
        /// </summary>
        public int Rarity
        {
            get
            {
                if (this.MasterMonster != null)
                    return (int)this.MasterMonster.RarityType;
                return 1;
            }
        }

        //eposide22-4
        public bool IsTransformMonster { get; set; }

        //make list ngoi sao
        public List<int> RarityList
        {
            get {
                // One entry holding 1 per star. The list is empty when no master row exists, even
                // though Rarity then reports 1.
                List<int> stars = new List<int>();
                if (this.MasterMonster != null) {                    
                    for(int i = 0; i < Rarity;i++){
                        stars.Add(1);
                    }
                }
                return stars;
            }
        }

        /// <summary>
        /// Sums four parts, then applies personality and rounding. Worked case: AtkMin 100, awake
        /// ATK max 1000, MaxLevel 99 and Level 50 give a base of 100 + 900/98*49 = 550. Overlimit 0
        /// adds 0. EffortAtk 40 adds 40*2.5*49/98 = 50, and RebirthAtk 5 adds 5*10*49/98 = 25. The
        /// total of 625 times 1.05 for RECKLESSNESS is 656.25, rounded to 656. Reading it also
        /// overwrites the cached overlimit-cap flag.
        /// </summary>
        public long ATK
        {
            get
            {
                int ATK_MAX = this.MasterMonster.GetAtkMax(Awake);

                float currentAtk = CurrentParamCalculate(ATK_MAX, this.MasterMonster.AtkMin);
                float OLAtk = OverLimitCalculate(this.MasterMonster.OverLimitAtk, ATK_MAX, currentAtk);
                float EffortAtkResult = EffortCalculate(EffortAtk);
                float RebirthAtkResult = RebirthCalculate(RebirthAtk);
                return PersonalCaculate(currentAtk + OLAtk + EffortAtkResult + RebirthAtkResult,MonsterPropertyEnum.ATK);
            }
        }

        /// <summary>
        /// Same pipeline as ATK, using the HP minimum, the awake HP maximum, the HP overlimit
        /// weight and the HP effort and rebirth values.
        /// </summary>
        public long HP
        {
            get
            {
                int HP_MAX = this.MasterMonster.GetHPMax(Awake);

                float currentHp = CurrentParamCalculate(HP_MAX, this.MasterMonster.HpMin);
                float OLHp = OverLimitCalculate(this.MasterMonster.OverLimitHp, HP_MAX, currentHp);
                float EffortHpResult = EffortCalculate(EffortHp);
                float RebirthHpResult = RebirthCalculate(RebirthHp);
                return PersonalCaculate(currentHp + OLHp + EffortHpResult + RebirthHpResult, MonsterPropertyEnum.HP);
            }
        }

        /// <summary>
        /// Same pipeline as ATK for the defence values.
        /// </summary>
        public long DEF
        {
            get
            {
                int DEF_MAX = this.MasterMonster.GetDefMax(Awake);

                float currentDef = CurrentParamCalculate(DEF_MAX, this.MasterMonster.DefMin);
                float OLDef = OverLimitCalculate(this.MasterMonster.OverLimitDef, DEF_MAX, currentDef);
                float EffortDefResult = EffortCalculate(EffortDef);
                float RebirthDefResult = RebirthCalculate(RebirthDef);
                return PersonalCaculate(currentDef + OLDef + EffortDefResult + RebirthDefResult, MonsterPropertyEnum.DEF);
            }
        }

        /// <summary>
        /// Same pipeline as ATK for the speed values.
        /// </summary>
        public long SPEED
        {
            get
            {
                int SPEED_MAX = this.MasterMonster.GetSpeedMax(Awake);

                float currentSpeed = CurrentParamCalculate(SPEED_MAX, this.MasterMonster.SpeedMin);
                float OLSpeed = OverLimitCalculate(this.MasterMonster.OverLimitSpd, SPEED_MAX, currentSpeed);
                float EffortSpeedResult = EffortCalculate(EffortSpeed);
                float RebirthSpeedResult = RebirthCalculate(RebirthSpeed);
                return PersonalCaculate(currentSpeed + OLSpeed + EffortSpeedResult + RebirthSpeedResult, MonsterPropertyEnum.SPEED);
            }
        }

        /// <summary>
        /// Scales the full stat by ArenaLimitFactor and truncates toward zero: 656 at factor 0.8
        /// gives 524.
        /// </summary>
        public long ATK_Arena
        {
            get { return (long)(ATK * ArenaLimitFactor); }
        }

        public long HP_Arena
        {
            get { return (long)(HP * ArenaLimitFactor); }
        }

        public long DEF_Arena
        {
            get { return (long)(DEF * ArenaLimitFactor); }
        }

        public long SPEED_Arena
        {
            get { return (long)(SPEED * ArenaLimitFactor); }
        }

        public bool IsShowLockEffort
        {
            get
            {
                return IsLockedEffort;
            }
        }

        /// <summary>
        /// Headroom left in the configured MonsterConfig.MaxOverlimit total after subtracting the
        /// four awake-dependent stat maxima. A config of 5000 against maxima summing to 4600 leaves
        /// 400. Zero or negative means no room. Without a config the headroom is long.MaxValue,
        /// which in effect lifts both caps.
        /// </summary>
        public long MaxOverlimit
        {
            get
            {
                var config = SF.Get<MasterAppSettingService>().GetConfig<MonsterConfig>();
                if (config != null)
                {
                    var maxOverlimit = config.MaxOverlimit;
                    int maxMonsterStat = this.MasterMonster.GetAtkMax(Awake) + this.MasterMonster.GetSpeedMax(Awake) + this.MasterMonster.GetHPMax(Awake) + this.MasterMonster.GetDefMax(Awake);
                    return maxOverlimit - maxMonsterStat;
                }
                return long.MaxValue;
            }
        }

        /// <summary>
        /// Shares the headroom among the four stats in proportion to overlimit weight times stat
        /// maximum. With headroom 400, all weights 1 and every maximum 1000, the sum is 4000, so
        /// each stat may gain at most 400*1*1000/4000 = 100. When there is no headroom the cap is
        /// 0, and the overlimit bonus is clamped to 0.
        /// </summary>
        float MaxOverLimitParameter(long overlimitBase, long parameterMaxLevel)
        {
            if (MaxOverlimit <= 0)
            {
                return 0;
            }

            float sumStatType = (this.MasterMonster.OverLimitAtk * this.MasterMonster.GetAtkMax(Awake) + 
                this.MasterMonster.OverLimitHp * this.MasterMonster.GetHPMax(Awake) + 
                this.MasterMonster.OverLimitDef * this.MasterMonster.GetDefMax(Awake) + 
                this.MasterMonster.OverLimitSpd * this.MasterMonster.GetSpeedMax(Awake));

            return (float)MaxOverlimit * overlimitBase * parameterMaxLevel / sumStatType;
        }

        /// <summary>
        /// Limits anything only when the headroom is negative: the stat maximum is then scaled down
        /// by the fraction by which the total overshoots. Maxima summing to 4000 against a config
        /// of 3600 give -400, so a 1000 maximum caps at 1000*(1 - 400/4000) = 900. Otherwise it
        /// returns float.MaxValue, and Mathf.Min leaves the base untouched.
        /// </summary>
        float MaxParameter(long parameterMaxLevel)
        {
            if (MaxOverlimit < 0)
            {
                var maxMonsterStat = this.MasterMonster.GetAtkMax(Awake) + this.MasterMonster.GetSpeedMax(Awake) + this.MasterMonster.GetHPMax(Awake) + this.MasterMonster.GetDefMax(Awake);
                return parameterMaxLevel * (1 + (float)(MaxOverlimit) / maxMonsterStat);
            }

            return float.MaxValue;
        }

        /// <summary>
        /// The overlimit count as text, including 0; it becomes empty once the count reaches
        /// GameDefine.MAX_OVERLIMIT.
        /// </summary>
        public string OverLimitTime
        {
            get
            {
                string overLimitText = string.Empty;
                if (OverLimitLevel < GameDefine.MAX_OVERLIMIT)
                {
                    overLimitText = OverLimitLevel.ToString();
                }
                else
                {
                    overLimitText = string.Empty;
                }
                return overLimitText;
            }
        }


        /// <summary>
        /// Prefixed with a plus sign, so 7 shows as +7. It is empty both for 0 and for maxed
        /// values.
        /// </summary>
        public string OverLimitTimeExceptZero
        {
            get
            {
                string overLimitText = string.Empty;
                if (OverLimitLevel < GameDefine.MAX_OVERLIMIT && OverLimitLevel > 0)
                {
                    overLimitText = "+" + OverLimitLevel;
                }
                else
                {
                    overLimitText = string.Empty;
                }
                return overLimitText;
            }
        }

        /// <summary>
        /// Subtracts the raw effort bonus from the finished stat, which already had that bonus
        /// scaled by personality and rounded. With an effort bonus of 50 and a 1.05 factor, 2.5 of
        /// the scaled bonus stays in the result.
        /// </summary>
        public long HPWithOutEffort
        {
            get
            {
                return (HP - (long)(EffortCalculate(EffortHp)));
            }
        }

        public long ATKWithOutEffort
        {
            get
            {
                return (ATK - (long)(EffortCalculate(EffortAtk)));
            }
        }

        public long DEFWithOutEffort
        {
            get
            {
                return (DEF - (long)(EffortCalculate(EffortDef)));
            }
        }

        public long SPEEDWithOutEffort
        {
            get
            {
                return (SPEED - (long)(EffortCalculate(EffortSpeed)));
            }
        }

        /// <summary>
        /// Only the overlimit bonus, scaled by personality, rounded and narrowed to int. Like the
        /// full stat, it overwrites the cached cap flag.
        /// </summary>
        public int OverLimitATK
        {
            get
            {

                float currentAtk = CurrentParamCalculate(this.MasterMonster.GetAtkMax(Awake), this.MasterMonster.AtkMin);
                float OLAtk = OverLimitCalculate(this.MasterMonster.OverLimitAtk, this.MasterMonster.GetAtkMax(Awake), currentAtk);
                return (int)(PersonalCaculate(OLAtk, MonsterPropertyEnum.ATK));
            }
        }

        public int OverLimitHP
        {
            get
            {
                float currentHp = CurrentParamCalculate(this.MasterMonster.GetHPMax(Awake), this.MasterMonster.HpMin);
                float OLHp = OverLimitCalculate(this.MasterMonster.OverLimitHp, this.MasterMonster.GetHPMax(Awake), currentHp);
                return (int)(PersonalCaculate(OLHp, MonsterPropertyEnum.HP));
            }
        }

        public int OverLimitDEF
        {
            get
            {
                float currentDef = CurrentParamCalculate(this.MasterMonster.GetDefMax(Awake), this.MasterMonster.DefMin);
                float OLDef = OverLimitCalculate(this.MasterMonster.OverLimitDef, this.MasterMonster.GetDefMax(Awake), currentDef);
                return (int)(PersonalCaculate(OLDef, MonsterPropertyEnum.DEF));
            }
        }

        public int OverLimitSPEED
        {
            get
            {
                float currentSpeed = CurrentParamCalculate(this.MasterMonster.GetSpeedMax(Awake), this.MasterMonster.SpeedMin);
                float OLSpeed = OverLimitCalculate(this.MasterMonster.OverLimitSpd, this.MasterMonster.GetSpeedMax(Awake), currentSpeed);
                return (int)(PersonalCaculate(OLSpeed, MonsterPropertyEnum.SPEED));
            }
        }

        /// <summary>
        /// The level-interpolated base on its own, truncated rather than rounded. It leaves out
        /// personality, overlimit, effort and rebirth.
        /// </summary>
        public long BaseAtk
        {
            get
            {
                return (long)CurrentParamCalculate(this.MasterMonster.GetAtkMax(Awake), this.MasterMonster.AtkMin);
            }
        }

        public long BaseDef
        {
            get
            {
                return (long)CurrentParamCalculate(this.MasterMonster.GetDefMax(Awake), this.MasterMonster.DefMin);
            }
        }

        public long BaseSpeed
        {
            get
            {
                return (long)CurrentParamCalculate(this.MasterMonster.GetSpeedMax(Awake), this.MasterMonster.SpeedMin);
            }
        }
        /// <summary>
        /// ExpNextLevel minus Exp, clamped at 0. It is also 0 when ExpNextLevel is 0 or the monster
        /// is at its max level.
        /// </summary>
        public long ExpLeftForNextLevel
        {
            get
            {
                long remain = 0;
                if (ExpNextLevel > 0 && this.Level < this.MasterMonster.MaxLevel)
                {
                    remain = ExpNextLevel - Exp;
                }
                return remain > 0 ? remain : 0;
            }
        }

        #region function

        /// <summary>
        /// Assigns through the MonsterId setter, so all species-derived caches and the power cache
        /// are dropped. It then nulls the master and receive caches directly as well. Inside this
        /// method the parameter name shadows the inherited Id property.
        /// </summary>
        public void ChangeMasterMonsterId(string Id)
        {
            this.MonsterId = Id;
			_masterMonster = null;
			_monsterEvoReceive = null;
			_monsterFusionReceive = null;
			_monsterTransformEvoReceive = null;
			_monsterTransformFusionReceive = null;
        }

        /// <summary>
        /// These species lookups return null (or 0 for MaxLevel) when the master row is missing.
        /// </summary>
        public string ThumbnailImageId
        {
            get
            {
				return (this.MasterMonster != null) ? this.MasterMonster.ThumbnailImageId : null;
            }
        }

		public string LargeImageId
		{
			get
			{
				return (this.MasterMonster != null) ? this.MasterMonster.LargeImageId : null;
			}
		}


        public string MonsterName
        {
            get
            {
				return (this.MasterMonster != null) ? this.MasterMonster.Title : null;
            }
        }

        public ushort MaxLevel
        {
            get
            {
				return (this.MasterMonster != null) ? this.MasterMonster.MaxLevel : (ushort)0;
            }
        }

        public string ClassName
        {
            get
            {
				return (this.MasterMonster != null) ? this.MasterMonster.MonsterClass.Title : null;
            }
        }

        /// <summary>
        /// Asks the TeamService registered under the name TeamService whether this Id is in a team,
        /// on every read.
        /// </summary>
        public virtual bool IsInTeam//#56
        {
            get
            {
                var teamService = SF.Get<TeamService>("TeamService");
                return teamService.isUserMonsterInTeam(this.Id);
            }
        }

        /// <summary>
        /// All four conditions must hold: not locked, not in a team, not favourite, and
        /// RentalStatusType NONE. The service-heavy rental check comes last, so the cheap flags
        /// short-circuit first.
        /// </summary>
        public bool IsDeleteAble
        {
            get
            {
                return !IsLocked && !IsInTeam && this.IsFavourite == false && RentalStatusType == RentalStatusTypeEnum.NONE;
            }
        }

        /// <summary>
        /// False when the master row is missing, so LevelForBinder then still shows the level.
        /// </summary>
        public bool IsMaxLevel
        {
            get
            {
                if (this.MasterMonster != null)
                {
                    return Level >= this.MasterMonster.MaxLevel;
                }
                return false;
            }
        }

        public bool IsMaxLimit
        {
            get
            {
                // True once OverLimitLevel reaches GameDefine.MAX_OVERLIMIT. Any exception is
                // reported through Run.ShowMsgError and treated as maxed.
                try
                {
                    //0 là cho phép lên overLimit
                    //MAX_OVERLIMIT - 1 : Số overlimit được phép lên
                    if (OverLimitLevel < GameDefine.MAX_OVERLIMIT)
                    {
                        return false;
                    }
                    return true;
                }
                catch (Exception ex)
                {

                    Run.ShowMsgError("Exp controller: ", ex.ToString());
                    return true;
                }
            }
        }

        /// <summary>
        /// Empty text at max level, otherwise the level as a string.
        /// </summary>
        public string LevelForBinder
        {
            get
            {
                if (IsMaxLevel)
                {
                    return string.Empty;
                }
                return "" + Level;
            }
        }

        public bool CanRebirth
        {
            get
            {
				// An empty RebirthId and the literal 0 both mean the species has no rebirth.
				if ((this.MasterMonster != null) && (!string.IsNullOrEmpty(this.MasterMonster.RebirthId) && this.MasterMonster.RebirthId != "0"))
                {
                    return true;
                }
                return false;
            }
        }

        // Fix lỗi binder dạng text
        public string ItemIcon
        {
            // Icons fall back to an empty string, while names and descriptions fall back to a
            // single space. Each getter rewrites its backing field on every read.
            get { _itemIcon = string.Empty; if (this.MasterMonsterItem != null) { _itemIcon = this.MasterMonsterItem.IconId; } return _itemIcon; }
           
        }

        public string ItemDescription
        {
            get { _itemDescription = " ";if(this.MasterMonsterItem != null) { _itemDescription = this.MasterMonsterItem.Description; } return _itemDescription; }          
        }

        public string ItemName
        {
            get {_itemName = " ";if (this.MasterMonsterItem != null) { _itemName = this.MasterMonsterItem.Title;} return _itemName; }
        }

        public string ItemIcon2
        {
            get{ _itemIcon2 = string.Empty; if (MasterMonsterItem2 != null) { _itemIcon2 = MasterMonsterItem2.IconId; } return _itemIcon2; }
        }

        public string ItemName2
        {
            get{ _itemName2 = " "; if (MasterMonsterItem2 != null) { _itemName2 = MasterMonsterItem2.Title; } return _itemName2; }
        }

        public string ItemDescription2
        {
            get{ _itemDescription2 = " "; if (MasterMonsterItem2 != null) { _itemDescription2 = MasterMonsterItem2.Description; } return _itemDescription2; }
        }

        /// <summary>
        /// The difference of a power curve between Level and Level - 1, rounded up: factor *
        /// (Level/rate)^pow minus factor * ((Level-1)/rate)^pow. Rarity NONE through THREE uses
        /// LEVEL_FACTOR_1; FOUR through SIX and any other value use LEVEL_FACTOR_2. The result is 0
        /// with no master row or at max level, which ExpLeftForNextLevel relies on.
        /// </summary>
        public long ExpNextLevel
        {
            get
            {
                double expNextLevel = 0;
                if (this.MasterMonster != null && Level < this.MasterMonster.MaxLevel)
                {
                    switch (this.MasterMonster.RarityType)
                    {
                        case RarityTypeEnum.NONE:
                        case RarityTypeEnum.ONE:
                        case RarityTypeEnum.TWO:
                        case RarityTypeEnum.THREE:
                            expNextLevel = GameDefine.LEVEL_FACTOR_1 * Math.Pow(Level / GameDefine.LEVEL_FACTOR_RATE, GameDefine.LEVEL_FACTOR_POW) - GameDefine.LEVEL_FACTOR_1 * Math.Pow((Level - 1) / GameDefine.LEVEL_FACTOR_RATE, GameDefine.LEVEL_FACTOR_POW);
                            break;
                        case RarityTypeEnum.FOUR:
                        case RarityTypeEnum.FIVE:
                        case RarityTypeEnum.SIX:
                            expNextLevel = GameDefine.LEVEL_FACTOR_2 * Math.Pow(Level / GameDefine.LEVEL_FACTOR_RATE, GameDefine.LEVEL_FACTOR_POW) - GameDefine.LEVEL_FACTOR_2 * Math.Pow((Level - 1) / GameDefine.LEVEL_FACTOR_RATE, GameDefine.LEVEL_FACTOR_POW);
                            break;
                        default:
                            expNextLevel = GameDefine.LEVEL_FACTOR_2 * Math.Pow(Level / GameDefine.LEVEL_FACTOR_RATE, GameDefine.LEVEL_FACTOR_POW) - GameDefine.LEVEL_FACTOR_2 * Math.Pow((Level - 1) / GameDefine.LEVEL_FACTOR_RATE, GameDefine.LEVEL_FACTOR_POW);
                            break;
                    }

                }
                return (long) Math.Ceiling(expNextLevel);
            }
        }

        /// <summary>
        /// True when there is neither an evolution target nor a fusion target; a missing object, an
        /// empty MonsterId or 0 all count as none. Transform targets are not consulted, and a
        /// master row is required.
        /// </summary>
        public bool IsMaxEvoAndFusion
        {
            get
            {
                var master = this.MasterMonster;
                if ((master.EvolutionObj == null || string.IsNullOrEmpty(master.EvolutionObj.MonsterId) || master.EvolutionObj.MonsterId == "0") &&
                    (master.FusionObj == null || string.IsNullOrEmpty(master.FusionObj.MonsterId) || master.FusionObj.MonsterId == "0"))
                    return true;
                return false;
            }
        }

        public bool IsInMonsterBox
        {
            get
            {
                if (this.MasterMonster != null)
                {
                    return this.MasterMonster.isExistInMonsterBox;
                }
                return false;
            }
        }

        /// <summary>
        /// Four stars already qualify, since the test is Rarity &gt;= 4.
        /// </summary>
        public bool IsOver4Star
        {
            get
            {
                if ((this.MasterMonster != null) && Rarity >= 4)
                {
                    return true;
                }
                return false;
            }
        }

        public bool IsStrengthen
        {
            get
            {
                // Any level above 1 counts.
                return this.MasterMonster != null && Level > 1;
            }
        }

        public bool IsShowBlinkSell
        {
            get
            {
                return IsOver4Star || IsStrengthen;
            }
        }

        public bool IsShowOverLimit
        {
            get
            {
                return OverLimitLevel > 0;
            }
        }

        #region EVOLUTION
        /// <summary>
        /// Lists each material of the evolution pattern with its required count and the quantity
        /// held. The pattern id is read from EvolutionObj first; when no pattern matches it, the
        /// TransformEvolutionObj pattern is tried. The result is an empty list when no pattern
        /// resolves.
        /// </summary>
        public virtual List<DataMaterial> DataMaterialEvolutions
        {
            get
            {
                List<DataMaterial> result = new List<DataMaterial>();
                if (this.MasterMonster.EvolutionObj != null || this.MasterMonster.TransformFusionObj != null)
                {
                    var masterMaterialPattern = CRUDFactory.GetCRUDByModel<MasterMaterialPattern>().FindById(this.MasterMonster.EvolutionObj.MaterialPatternId);
                    if (masterMaterialPattern == null)
                    {
                        var evo = CRUDFactory.GetCRUDByModel<MasterMaterialPattern>().FindById(this.MasterMonster.TransformEvolutionObj.MaterialPatternId);
                        if (evo != null)
                        {
                            masterMaterialPattern = evo;
                        }
                    }
                    if (masterMaterialPattern != null)
                    {
                        result = new List<DataMaterial>();
                        var crudMM = CRUDFactory.GetCRUDByModel<MasterMaterial>();
                        var crudUM = CRUDFactory.GetCRUDByModel<UserMaterial>();
                        foreach (var item in masterMaterialPattern.MaterialList)
                        {
                            MasterMaterial master = crudMM.FindById(item.Id);
                            // Scans every stored user material for a matching Id on each loop
                            // pass. The quantity is 0 when the lookup yields null.
                            var userMaterial = crudUM.GetAll().Where(o=>o.Value.Id == item.Id).FirstOrDefault().Value;
                            int quantity = userMaterial == null ? 0 : userMaterial.Quantity;
                            DataMaterial dm = new DataMaterial(master.Id, master.IconId, item.Num, quantity);
                            result.Add(dm);
                        }
                    }
                }
                return result;
            }
        }

        #endregion EVOLUTION

        #region FUSION

        /// <summary>
        /// For each monster in the fusion pattern, counts owned monsters of that species that pass
        /// IsDeleteAble and have at least the required overlimit. With 3 owned, one locked and one
        /// below the required overlimit, the count is 1. The pattern comes from FusionObj, falling
        /// back to TransformFusionObj.
        /// </summary>
        public virtual List<DataMonsterMaterial> DataMaterialFusions
        {
            get
            {
                List<DataMonsterMaterial> result = new List<DataMonsterMaterial>();
                if (this.MasterMonster.FusionObj != null || this.MasterMonster.TransformFusionObj != null)
                {
                    MasterMonsterPattern masterMatterPattern = CRUDFactory.GetCRUDByModel<MasterMonsterPattern>().FindById(this.MasterMonster.FusionObj.MonsterPatternId);
                    if (masterMatterPattern == null)
                    {
                        var fus = CRUDFactory.GetCRUDByModel<MasterMonsterPattern>().FindById(this.MasterMonster.TransformFusionObj.MonsterPatternId);
                        if (fus != null)
                        {
                            masterMatterPattern = fus;
                        }
                    }
                    if (masterMatterPattern != null)
                    {
                        result = new List<DataMonsterMaterial>();
                        var mm = CRUDFactory.GetCRUDByModel<MasterMonster>();
                        var crudUM = CRUDFactory.GetCRUDByModel<UserMonster>();
                        foreach (var item in masterMatterPattern.MonsterList)
                        {
                            MasterMonster master = mm.FindById(item.Id);
                            // IsDeleteAble queries team, rental and lease services for each
                            // candidate, so the cost grows with the size of the owned monster
                            // list.
                            var usableCount = crudUM.GetListAll().Where(m => m.MonsterId == item.Id && m.IsDeleteAble && m.OverLimitLevel >= item.OverLimit).Count();
                            DataMonsterMaterial dm = new DataMonsterMaterial(master.Id, master.ThumbnailImageId, item.OverLimit, item.Num, usableCount);
                            result.Add(dm);
                        }
                    }
                }
                return result;
            }

        }
        #endregion FUSION

        #region REBIRTH

        /// <summary>
        /// Reads the material pattern named by the species' MasterRebirth. Each entry starts at
        /// held quantity 0 and is rebuilt with the stored quantity when the player holds that
        /// material.
        /// </summary>
        public virtual List<DataMaterial> DataMaterialRebirths
        {
            get
            {
                List<DataMaterial> result = new List<DataMaterial>();
                if (this.MasterMonster.RebirthId != null && !string.IsNullOrEmpty(this.MasterMonster.MasterRebirth.MaterialId))
                {
                    MasterMaterialPattern masterMaterialPattern = CRUDFactory.GetCRUDByModel<MasterMaterialPattern>().FindById(this.MasterMonster.MasterRebirth.MaterialId);
                    if (masterMaterialPattern != null)
                    {
                        var crudMM = CRUDFactory.GetCRUDByModel<MasterMaterial>();
                        var crudUM = CRUDFactory.GetCRUDByModel<UserMaterial>();
                        foreach (var item in masterMaterialPattern.MaterialList)
                        {
                            MasterMaterial master = crudMM.FindById(item.Id);
                            var userMaterial = crudUM.GetAll().Where(o=>o.Value.Id == item.Id).FirstOrDefault().Value;
                            var dm = new DataMaterial(master.Id, master.IconId, item.Num, 0);
                            if (userMaterial != null)
                            {
                                 dm = new DataMaterial(master.Id, master.IconId, item.Num, userMaterial.Quantity);
                            }
                            
                            result.Add(dm);
                        }
                    }
                }
                return result;
            }
        }

        #endregion REBIRTH


        /// <summary>
        /// Resolved only when EvolutionObj has a material pattern id, then looked up by its
        /// MonsterId. It is cached once found, and a null result is retried on the next read.
        /// MonsterId changes, ChangeMasterMonsterId and ResetRef clear it.
        /// </summary>
        public MasterMonster MonsterEvoReceive
        {
            get
            {
                if(_monsterEvoReceive == null
                   && this.MasterMonster.EvolutionObj != null
                   && !string.IsNullOrEmpty(this.MasterMonster.EvolutionObj.MaterialPatternId))
                {
                    _monsterEvoReceive = CRUDFactory.GetCRUDByModel<MasterMonster>().FindById(this.MasterMonster.EvolutionObj.MonsterId);
                }
                return _monsterEvoReceive;
            }
        }

        /// <summary>
        /// Same rule as MonsterEvoReceive, gated on the fusion monster pattern id.
        /// </summary>
        public MasterMonster MonsterFusionReceive
        {
            get
            {
                if(_monsterFusionReceive == null
                   && this.MasterMonster.FusionObj != null
                   && !string.IsNullOrEmpty(this.MasterMonster.FusionObj.MonsterPatternId))
                {
                    _monsterFusionReceive = CRUDFactory.GetCRUDByModel<MasterMonster>().FindById(this.MasterMonster.FusionObj.MonsterId);
                }
                return _monsterFusionReceive;
            }
        }

        /// <summary>
        /// Transform counterpart, gated on TransformEvolutionObj's material pattern id.
        /// </summary>
        public MasterMonster MonsterTransformEvoReceive
        {
            get
            {
                if (_monsterTransformEvoReceive == null
                   && this.MasterMonster.TransformEvolutionObj != null
                   && !string.IsNullOrEmpty(this.MasterMonster.TransformEvolutionObj.MaterialPatternId))
                {
                    _monsterTransformEvoReceive = CRUDFactory.GetCRUDByModel<MasterMonster>().FindById(this.MasterMonster.TransformEvolutionObj.MonsterId);
                }
                return _monsterTransformEvoReceive;
            }
        }

        /// <summary>
        /// Transform counterpart, gated on TransformFusionObj's monster pattern id.
        /// </summary>
        public MasterMonster MonsterTransformFusionReceive
        {
            get
            {
                if (_monsterTransformFusionReceive == null
                   && this.MasterMonster.TransformFusionObj != null
                   && !string.IsNullOrEmpty(this.MasterMonster.TransformFusionObj.MonsterPatternId))
                {
                    _monsterTransformFusionReceive = CRUDFactory.GetCRUDByModel<MasterMonster>().FindById(this.MasterMonster.TransformFusionObj.MonsterId);
                }
                return _monsterTransformFusionReceive;
            }
        }

        public MasterMonster MonsterEvolutionOrTransform
        {
            get
            {
                // After the first non-null result is cached, this value is cleared only by a
                // MonsterId change or by ResetRef.
                if (this.MasterMonster != null && _monsterEvolutionOrTransform == null)
                {
                    // The normal evolution target wins when both exist; the transform target is
                    // used only when no normal one resolves.
                    if (MonsterEvoReceive != null || MonsterTransformEvoReceive != null)
                    {
                        if (MonsterEvoReceive != null)
                            _monsterEvolutionOrTransform = MonsterEvoReceive;
                        else
                            _monsterEvolutionOrTransform = MonsterTransformEvoReceive;
                    }
                }
                return _monsterEvolutionOrTransform;
            }
        }

        /// <summary>
        /// Same precedence as MonsterEvolutionOrTransform: normal fusion first, transform fusion
        /// second. The result is cached until MonsterId changes or ResetRef runs.
        /// </summary>
        public MasterMonster MonsterFusionOrTransform
        {
            get
            {
                if (this.MasterMonster != null && _monsterFusionOrTransform == null)
                {
                    if (MonsterFusionReceive != null || MonsterTransformFusionReceive != null)
                    {
                        if (MonsterFusionReceive != null)
                            _monsterFusionOrTransform = MonsterFusionReceive;
                        else
                            _monsterFusionOrTransform = MonsterTransformFusionReceive;
                    }
                }
                return _monsterFusionOrTransform;
            }
        }

        /// <summary>
        /// Price of the species' MasterMaterialPattern, or 0 when the row or pattern is missing.
        /// TransformEvolutionCost reads the same price.
        /// </summary>
        public virtual int EvolutionCost
        {
            get
            {
				return (this.MasterMonster != null && this.MasterMonster.MasterMaterialPattern != null) ?
                       this.MasterMonster.MasterMaterialPattern.Price : 0;
            }
        }

        /// <summary>
        /// Price of the species' MasterMonsterPattern, or 0 when the row or pattern is missing.
        /// TransformFusionCost reads the same price.
        /// </summary>
        public virtual int FusionCost
        {
            get
            {
				return (this.MasterMonster != null && this.MasterMonster.MasterMonsterPattern != null) ?
                       this.MasterMonster.MasterMonsterPattern.Price : 0;
            }
        }

        public int TransformEvolutionCost
        {
            get
            {
                return (this.MasterMonster != null && this.MasterMonster.MasterMaterialPattern != null) ?
                       this.MasterMonster.MasterMaterialPattern.Price : 0;
            }
        }

        public int TransformFusionCost
        {
            get
            {
                return (this.MasterMonster != null && this.MasterMonster.MasterMonsterPattern != null) ?
                       this.MasterMonster.MasterMonsterPattern.Price : 0;
            }
        }

        /// <summary>
        /// The passive skill for the current awake level. It is null without a master row, which
        /// makes the name and description getters return empty strings; SpecialSkill follows the
        /// same rule.
        /// </summary>
        public MasterPassiveSkill PassiveSkill
        {
            get {
                return this.MasterMonster != null ? this.MasterMonster.GetPassiveSkill(Awake) : null;
            }
        }

        /// <summary>
        /// Delegates to UserMonsterService.isExistInUserMonster with the master species id, and is
        /// false without a master row.
        /// </summary>
        public bool IsExistInCollection
        {
            get
            {
                if (this.MasterMonster != null)
                {
                    var userMonsterService = SF.Get<UserMonsterService>();
                    if (userMonsterService.isExistInUserMonster(this.MasterMonster.Id))
                    {
                        return true;
                    }
                }
                return false;
            }
        }

        public string PassiveSkillName
        {
            get
            {
                if (PassiveSkill != null)
                    return PassiveSkill.Title;
                return string.Empty;
            }
        }

        public string PassiveSkillDescription
        {
            get
            {
                if (PassiveSkill != null)
                    return PassiveSkill.Description;
                return string.Empty;
            }
        }

        public MasterSkill SpecialSkill
        {
            get
            {
                return this.MasterMonster != null ? this.MasterMonster.GetSpecialSkill(Awake) : null;
            }
        }

        public string SpecialSkillName
        {
            get
            {
                if (SpecialSkill != null)
                    return SpecialSkill.Title;
                return string.Empty;
            }
        }

        public string SpecialSkillDescription
        {
            get
            {
                if (SpecialSkill != null)
                    return SpecialSkill.Description;
                return string.Empty;
            }
        }

        /// <summary>
        /// Looked up only for a non-empty ItemId, and cached until ItemId is set or ResetRef runs;
        /// a null result is retried. MasterMonsterItem2 follows the same rule, but ResetRef leaves
        /// it alone.
        /// </summary>
        public MasterMonsterItem MasterMonsterItem
        {
            get
            {
                if (_masterMonsterItem == null && !string.IsNullOrEmpty(ItemId))
                    _masterMonsterItem = CRUDFactory.GetCRUDByModel<MasterMonsterItem>().FindById(ItemId);
                return _masterMonsterItem;
            }
        }

        public MasterMonsterItem MasterMonsterItem2
        {
            get
            {
                if (_masterMonsterItem2 == null && !string.IsNullOrEmpty(ItemId2))
                    _masterMonsterItem2 = CRUDFactory.GetCRUDByModel<MasterMonsterItem>().FindById(ItemId2);
                return _masterMonsterItem2;
            }
        }

        public bool IsHaveItem
        {
            get
            {
                return this.MasterMonsterItem != null ? true : false;
            }
        }

        public bool IsHaveItem2
        {
            get
            {
                return this.MasterMonsterItem2 != null ? true : false;
            }
        }

        /// <summary>
        /// Cached class row for the species' ClassId. MonsterId changes and ResetRef clear it.
        /// </summary>
        public MasterMonsterClass MasterMonsterClass
        {
            get
            {
                if (_masterMonsterClass == null && !string.IsNullOrEmpty(this.MasterMonster.ClassId))
                    _masterMonsterClass = CRUDFactory.GetCRUDByModel<MasterMonsterClass>().FindById(this.MasterMonster.ClassId);
                return _masterMonsterClass;
            }
        }

        /// <summary>
        /// Creates a RentalService instance directly and returns the date of the active rental, or
        /// 0 if there is none. The rental's monster is not compared with this one here.
        /// </summary>
        public long RentalDate
        {
            get
            {
                UserRental retal = new RentalService().GetUserRetalIsRental();
                if (retal != null)
                    return retal.RentalDate;
                return 0;
            }
        }

        /// <summary>
        /// Date of the first unrewarded lease that names this Id, or 0 when none does.
        /// </summary>
        public long BeRentalDate
        {
            get
            {
                List<UserLease> lstUserLease = new List<UserLease>();
                lstUserLease = CRUDFactory.GetCRUDByModel<UserLease>().GetListAll();
                for (int i = 0; i < lstUserLease.Count; i++)
                {
                    if (lstUserLease[i].UserMonsterId.Equals(this.Id) && lstUserLease[i].IsReward == false)
                    {
                        return lstUserLease[i].RentalDate;
                    }
                }
                return 0;
            }
        }

        /// <summary>
        /// Expiry time is RentalDate plus the app setting RentalExpireTime times 1000. The rental
        /// counts as expired once TimeHelper reports no full minutes left and the monster is
        /// currently RENTAL.
        /// </summary>
        public bool IsRentalExpire
        {
            get
            {
                var mas = CRUDFactory.GetCRUDByModel<MasterAppSetting>().FindOne();
                var expireTime = this.RentalDate + (mas.RentalExpireTime * 1000);
                return TimeHelper.RemainFullMinutesRental(expireTime) <= 0 && RentalStatusType == RentalStatusTypeEnum.RENTAL;
            }
        }

        public virtual int RebirthCost
        {
            get
            {
                return (this.MasterMonster != null && this.MasterMonster.MasterRebirth.MasterMaterialPattern != null) ? this.MasterMonster.MasterRebirth.MasterMaterialPattern.Price : 0;
            }
        }

        /// <summary>
        /// Adds 0.5 and truncates toward zero, so 656.25 gives 656 and 656.5 gives 657. For
        /// negative inputs the truncation moves toward zero: -2.7 gives -2.
        /// </summary>
        long PropertyRound(float val)
        {
            return (long)(val + 0.5f);
        }

        /// <summary>
        /// Scales linearly with level: 0 at level 1 and 2.5 per point at max level. Effort 40 at
        /// Level 50 of 99 gives 40*2.5*49/98 = 50. It returns 0 when MaxLevel is 0 or 1, which also
        /// avoids dividing by zero.
        /// </summary>
        float EffortCalculate(long propertyValue)
        {
            if (this.MaxLevel <= 1)
            {
                return 0f;
            }
            return propertyValue * 2.5f * (Level - 1) / ((float)MaxLevel - 1);
        }

        /// <summary>
        /// Linear interpolation from minValue at level 1 to maxValue at the master's max level,
        /// then capped by MaxParameter. The divisor is at least 1, so a species with max level 0 or
        /// 1 does not divide by zero; there Level 1 gives minValue.
        /// </summary>
        float CurrentParamCalculate(long maxValue, long minValue)
        {
            var ret = minValue + (((float)(maxValue - minValue)) / (Math.Max(this.MasterMonster.MaxLevel - 1, 1))) * (Level - 1);
            ret = Mathf.Min(MaxParameter(maxValue), ret);
            return ret;
        }

        /// <summary>
        /// Like EffortCalculate but at 10 per point: RebirthAtk 5 at Level 50 of 99 gives
        /// 5*10*49/98 = 25.
        /// </summary>
        float RebirthCalculate(long propertyValue)
        {
            if (MaxLevel <= 1)
            {
                return 0f;
            }
            return propertyValue * 10 * (Level - 1) / (((float)MaxLevel) - 1);
        }

        /// <summary>
        /// Single-stat personalities give 1.05 to their stat, two-stat ones give 1.025 to each of
        /// their stats, and OBEDIENT gives 1.0125 to all four. Every other case gives 1.0, so
        /// personality values not listed leave stats unscaled.
        /// </summary>
        public float PersonalityFactor(MonsterPropertyEnum monsterProperty)
        {
            float personalityFactor = 1.0f;
            switch (PersonalityType)
            {
                case PersonalityTypeEnum.CAREFREE:
                    if (monsterProperty == MonsterPropertyEnum.HP)
                        personalityFactor *= 1.05f;
                    break;
                case PersonalityTypeEnum.RECKLESSNESS:
                    if (monsterProperty == MonsterPropertyEnum.ATK)
                        personalityFactor *= 1.05f;
                    break;
                case PersonalityTypeEnum.STUBBORNNESS:
                    if (monsterProperty == MonsterPropertyEnum.DEF)
                        personalityFactor *= 1.05f;
                    break;
                case PersonalityTypeEnum.AWATENVOU:
                    if (monsterProperty == MonsterPropertyEnum.SPEED)
                        personalityFactor *= 1.05f;
                    break;
                case PersonalityTypeEnum.BRAVERY:
                    if (monsterProperty == MonsterPropertyEnum.HP || monsterProperty == MonsterPropertyEnum.ATK)
                        personalityFactor *= 1.025f;
                    break;
                case PersonalityTypeEnum.GENTLE:
                    if (monsterProperty == MonsterPropertyEnum.HP || monsterProperty == MonsterPropertyEnum.DEF)
                        personalityFactor *= 1.025f;
                    break;
                case PersonalityTypeEnum.SLY:
                    if (monsterProperty == MonsterPropertyEnum.HP || monsterProperty == MonsterPropertyEnum.SPEED)
                        personalityFactor *= 1.025f;
                    break;
                case PersonalityTypeEnum.CALM:
                    if (monsterProperty == MonsterPropertyEnum.ATK || monsterProperty == MonsterPropertyEnum.DEF)
                        personalityFactor *= 1.025f;
                    break;
                case PersonalityTypeEnum.IMPATIENT:
                    if (monsterProperty == MonsterPropertyEnum.ATK || monsterProperty == MonsterPropertyEnum.SPEED)
                        personalityFactor *= 1.025f;
                    break;
                case PersonalityTypeEnum.TIMIDITY:
                    if (monsterProperty == MonsterPropertyEnum.DEF || monsterProperty == MonsterPropertyEnum.SPEED)
                        personalityFactor *= 1.025f;
                    break;
                case PersonalityTypeEnum.OBEDIENT:
                    personalityFactor *= 1.0125f;
                    break;
            }
            return personalityFactor;
        }

        /// <summary>
        /// Applies the personality factor, then PropertyRound; this is the last step of every stat.
        /// </summary>
        long PersonalCaculate(float val, MonsterPropertyEnum monsterProperty)
        {
            return PropertyRound(val * PersonalityFactor(monsterProperty));
        }

        /// <summary>
        /// Builds a bonus rate from cumulative tiers: 3% at level 1, another 2% at 2 and 1% at 3.
        /// From level 4 a linear 4% is spread over levels 3 to 99, plus 0.5% each at 10, 30 and 60
        /// and 1.5% at 99. Level 3 gives 6%, level 10 gives 6% + 4%*7/96 + 0.5% ≈ 6.79%, and level
        /// 99 gives 13%. The bonus is the rate times the current base times the stat's overlimit
        /// weight.
        /// </summary>
        float OverLimitCalculate(long currentOverLimitType, long parameterMaxLevel, float currentParam)
        {
            float temp = 0f;
            if (OverLimitLevel >= 1)
            {
                temp += 0.03f;
            }
            if (OverLimitLevel >= 2)
            {
                temp += 0.02f;
            }
            if (OverLimitLevel >= 3)
            {
                temp += 0.01f;
            }
            if (OverLimitLevel >= 4)
            {
                temp += 0.04f * ((OverLimitLevel - 3f) / (99f - 3));
            }
            if (OverLimitLevel >= 10)
            {
                temp += 0.005f;
            }
            if (OverLimitLevel >= 30)
            {
                temp += 0.005f;
            }
            if (OverLimitLevel >= 60)
            {
                temp += 0.005f;
            }
            if (OverLimitLevel >= 99)
            {
                temp += 0.015f;
            }
            temp = temp * currentParam * currentOverLimitType;

            // overlimit gioi han max cua monster.
            float maxOverlimitParameter = MaxOverLimitParameter(currentOverLimitType, parameterMaxLevel);
            // Records whether this stat's bonus reached its cap, and clamps it to the cap.
            // Equality counts as capped, so a zero cap with a zero bonus also sets the flag.
            _isMaxOverlimit = temp >= maxOverlimitParameter;
            if (_isMaxOverlimit.Value)
            {
                temp = maxOverlimitParameter;
            }

            return temp;
        }

        /// <summary>
        /// Falls back to ALMIGHTY when the species row is missing.
        /// </summary>
        public  AttributeTypeEnum AttributeType
        {
            get
            {
                if (this.MasterMonster != null)
                    return this.MasterMonster.AttributeType;
                return AttributeTypeEnum.ALMIGHTY;
            }
        }

        /// <summary>
        /// Prefers the thumbnail of the normal fusion target and tries the transform fusion target
        /// next. It returns empty when neither resolves to a non-empty image id.
        /// </summary>
        public string ImageIdFusionMonster
        {
            get
            {
                if (this.MasterMonster != null && this.MasterMonster.FusionObj != null)
                {
                    var target = CRUDFactory.GetCRUDByModel<MasterMonster>().FindById(this.MasterMonster.FusionObj.MonsterId);
                    if (target != null && !string.IsNullOrEmpty(target.ThumbnailImageId))
                        return target.ThumbnailImageId;
                }
                if (this.MasterMonster != null && this.MasterMonster.TransformFusionObj != null)
                {
                    var target = CRUDFactory.GetCRUDByModel<MasterMonster>().FindById(this.MasterMonster.TransformFusionObj.MonsterId);
                    if (target != null && !string.IsNullOrEmpty(target.ThumbnailImageId))
                        return target.ThumbnailImageId;
                }
                return string.Empty;
            }
        }

        /// <summary>
        /// Resets only the power sentinel. The individual stats are never cached, so nothing else
        /// needs clearing.
        /// </summary>
        void resetRecalculatorDame()
        {
            this.monsterPower = -1;
        }

        /// <summary>
        /// Sums the four stats once and caches the result until a stat input changes, narrowing the
        /// long sum to int. Computing it leaves the overlimit flag from the last stat evaluated,
        /// HP.
        /// </summary>
        public int MonsterPower
        {
            get
            {
                if (monsterPower == -1)
                {
                    monsterPower = (int)(ATK + DEF + SPEED + HP);
                }
                return monsterPower;
            }


        }

        /// <summary>
        /// Attacker-side multiplier against the target's attribute. FIRE scores 2 against TREE,
        /// TREE 2 against WATER and WATER 2 against FIRE, and each reverse pairing gives 0.5. LIGHT
        /// and DARK each score 2 against the other. Every other pair, including same-attribute
        /// ones, gives 1.
        /// </summary>
        public float ExclusiveFactor(AttributeTypeEnum beAttackedType)
        {
            var masterMonster = MasterMonster;
            if (masterMonster.AttributeType == AttributeTypeEnum.FIRE)
            {
                if (beAttackedType == AttributeTypeEnum.WATER)
                {
                    return 0.5f;
                }
                else if (beAttackedType == AttributeTypeEnum.TREE)
                {
                    return 2f;
                }
            }
            else if (masterMonster.AttributeType == AttributeTypeEnum.WATER)
            {
                if (beAttackedType == AttributeTypeEnum.FIRE)
                {
                    return 2f;
                }
                else if (beAttackedType == AttributeTypeEnum.TREE)
                {
                    return 0.5f;
                }
            }
            else if (masterMonster.AttributeType == AttributeTypeEnum.TREE)
            {
                if (beAttackedType == AttributeTypeEnum.FIRE)
                {
                    return 0.5f;
                }
                else if (beAttackedType == AttributeTypeEnum.WATER)
                {
                    return 2f;
                }
            }
            else if (masterMonster.AttributeType == AttributeTypeEnum.LIGHT)
            {
                if (beAttackedType == AttributeTypeEnum.DARK)
                {
                    return 2f;
                }
            }
            else if (masterMonster.AttributeType == AttributeTypeEnum.DARK)
            {
                if (beAttackedType == AttributeTypeEnum.LIGHT)
                {
                    return 2f;
                }
            }
            return 1.0f;
        }


        public enum StateOverLimit
        {
            NONE = 0,
            BRONZE =1,
            SILVER=2,
            GOLD=3
        }

        /// <summary>
        /// The bands follow the bonus steps in OverLimitCalculate: 10 to 29 is BRONZE, 30 to 59 is
        /// SILVER, and 60 to 98 is GOLD. Below 10, and at 99 or more, the result is NONE.
        /// </summary>
        public StateOverLimit StateLimitMonster
        {
            
            get
            {
                if( OverLimitLevel >= 10 && OverLimitLevel < 30 )
                {
                    return StateOverLimit.BRONZE;
                }
                else if(OverLimitLevel >=30 && OverLimitLevel < 60)
                {
                    return StateOverLimit.SILVER;
                }
                else if(OverLimitLevel >=60 && OverLimitLevel < 99)
                {
                    return StateOverLimit.GOLD;
                }
                return StateOverLimit.NONE;

                
            }
        }

		private UserArea _areaRecommend = null;
		/// <summary>
		/// Finds the first master stage whose reward ids contain this species and returns the
		/// player's area for that stage's map. It is cached once found and is not cleared by
		/// MonsterId changes or ResetRef. A failed lookup is retried on each read.
		/// </summary>
		public UserArea AreaRecommend
		{
			get
			{
				if(_areaRecommend == null)
				{
					var stage = CRUDFactory.GetCRUDByModel<MasterStage>().GetListAll().FirstOrDefault(s=> s.MonsterRewardIds.Contains(MonsterId));
					if(stage != null)
					{
						var map = SF.Get<StageService>().GetArea(stage.Id);
						if(map != null)
						{
							_areaRecommend = SF.Get<AreaService>().GetUserArea(map.Id);
						}
					}
				}
				return _areaRecommend;
			}
		}

		private List<string> _listStageKiller = null;
		/// <summary>
		/// Ids of every master stage whose reward ids contain this species. It is computed once and
		/// kept for the life of the instance, even if MonsterId changes; an empty result is cached
		/// too.
		/// </summary>
		public List<string> ListStageKiller
		{
			get 
			{
				if(_listStageKiller == null)
				{
					_listStageKiller = CRUDFactory.GetCRUDByModel<MasterStage>().GetListAll()
						.Where(s => s.MonsterRewardIds.Contains(MonsterId))
						.Select(m => m.Id)
						.ToList();
				}
				return _listStageKiller; 
			}
		}

        #region Awake

		/// <summary>
		/// With no master row or family, MaxAwake is 0, so any non-negative Awake counts as max.
		/// </summary>
		public bool IsMaxAwake()
		{
			return MaxAwake () <= Awake;
		}

		public int MaxAwake()
		{
            var maxAwake = 0;
            if (this.MasterMonster != null && this.MasterMonster.MasterMonsterFamily != null)
                maxAwake = this.MasterMonster.MasterMonsterFamily.MaxAwake;
			return maxAwake;
		}

		/// <summary>
		/// True while NewAwakeTime is later than the show time AwakeService gives for the family's
		/// awake type. It requires a master row with a family.
		/// </summary>
		public bool IsNewAwake()
		{
			return NewAwakeTime > SF.Get<AwakeService>().GetTimeShowByType (this.MasterMonster.MasterMonsterFamily.AwakeType);
		}

		/// <summary>
		/// Same pipeline as ATK, but the stat maximum is taken for the given awake level. The caps
		/// inside CurrentParamCalculate and OverLimitCalculate still use the Awake property, and
		/// the call overwrites the cached cap flag. GetHP, GetDEF and GetSPEED work the same way.
		/// </summary>
		public long GetATK(int awake)
		{
			int ATK_MAX = this.MasterMonster.GetAtkMax(awake);

			float currentAtk = CurrentParamCalculate(ATK_MAX, this.MasterMonster.AtkMin);
			float OLAtk = OverLimitCalculate(this.MasterMonster.OverLimitAtk, ATK_MAX, currentAtk);
			float EffortAtkResult = EffortCalculate(EffortAtk);
			float RebirthAtkResult = RebirthCalculate(RebirthAtk);
			return PersonalCaculate(currentAtk + OLAtk + EffortAtkResult + RebirthAtkResult,MonsterPropertyEnum.ATK);
		}

		public long GetHP(int awake)
		{
			int HP_MAX = this.MasterMonster.GetHPMax(awake);

			float currentHp = CurrentParamCalculate(HP_MAX, this.MasterMonster.HpMin);
			float OLHp = OverLimitCalculate(this.MasterMonster.OverLimitHp, HP_MAX, currentHp);
			float EffortHpResult = EffortCalculate(EffortHp);
			float RebirthHpResult = RebirthCalculate(RebirthHp);
			return PersonalCaculate(currentHp + OLHp + EffortHpResult + RebirthHpResult, MonsterPropertyEnum.HP);
		}

		public long GetDEF(int awake)
		{
			int DEF_MAX = this.MasterMonster.GetDefMax(awake);

			float currentDef = CurrentParamCalculate(DEF_MAX, this.MasterMonster.DefMin);
			float OLDef = OverLimitCalculate(this.MasterMonster.OverLimitDef, DEF_MAX, currentDef);
			float EffortDefResult = EffortCalculate(EffortDef);
			float RebirthDefResult = RebirthCalculate(RebirthDef);
			return PersonalCaculate(currentDef + OLDef + EffortDefResult + RebirthDefResult, MonsterPropertyEnum.DEF);
		}

		public long GetSPEED(int awake)
		{
			int SPEED_MAX = this.MasterMonster.GetSpeedMax(awake);

			float currentSpeed = CurrentParamCalculate(SPEED_MAX, this.MasterMonster.SpeedMin);
			float OLSpeed = OverLimitCalculate(this.MasterMonster.OverLimitSpd, SPEED_MAX, currentSpeed);
			float EffortSpeedResult = EffortCalculate(EffortSpeed);
			float RebirthSpeedResult = RebirthCalculate(RebirthSpeed);
			return PersonalCaculate(currentSpeed + OLSpeed + EffortSpeedResult + RebirthSpeedResult, MonsterPropertyEnum.SPEED);
		}

		/// <summary>
		/// Counterparts of PassiveSkill and SpecialSkill that take an awake level, returning null
		/// without a master row.
		/// </summary>
		public MasterPassiveSkill GetPassiveSkill(int awake)
		{
            return this.MasterMonster != null ? this.MasterMonster.GetPassiveSkill(awake) : null;
		}

		public MasterSkill GetSpecialSkill(int awake)
		{
            return this.MasterMonster != null ? this.MasterMonster.GetSpecialSkill(awake) : null;
		}

        /// <summary>
        /// Drops the master row, every lookup cached from it, the first item and the power cache,
        /// so the next reads fetch fresh master data. It keeps the second item, the loaded
        /// ActiveSkillList, AreaRecommend and ListStageKiller.
        /// </summary>
        public void ResetRef()
        {
            _masterMonsterClass = null;
			_masterMonsterItem = null;
			_monsterFusionOrTransform = null;
			_monsterEvolutionOrTransform = null;
			_monsterTransformFusionReceive = null;
			_monsterTransformEvoReceive = null;
			_monsterFusionReceive = null;
			_monsterEvoReceive = null;
			_masterActiveSkills = null;
			_masterRebirthSkill = null;

			_masterMonster = null;
			resetRecalculatorDame ();
        }
		#endregion
        #endregion function
    }
}
