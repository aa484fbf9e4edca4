/*
 * Holds one user's public profile as a locally stored model, built from a JSON dictionary by
 * ParseObject and turned back into one by ToDict, with Serialize and Deserialize wrapping those in
 * MiniJSON text. Many getters combine the stored fields with service and master-data lookups at
 * read time. Some getters cache their result in private fields, and ResetRef clears two of those
 * caches. The nested LeaderItem holds the user's leader monster, parsed from the "leader_obj"
 * sub-dictionary, and works out its stats, skills and item from master records found by MonsterId
 * and ItemId. FriendMonster turns that leader into a UserMonster once the tutorial is finished.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using MiniJSON;

namespace AppData
{
	public class UserInfoCommon : BaseModel, JsonSerializer, UserModel
	{
		/// <summary>
		/// Backing value for GachiRank; its getter can overwrite this with -1, and that -1 then
		/// sticks until the internal setter runs again.
		/// </summary>
		int _gachiRank;
		ArenaClassType _arenaClass;
		string _classIconId;
		UserMonster _friendMonster;
		UserFriend _userFriend;
		/// <summary>
		/// Nullable so that "not yet computed" can be told apart from a computed
		/// AttributeTypeEnum.NONE; ResetRef sets it back to null.
		/// </summary>
		AttributeTypeEnum? _leaderAttribute;
		/// <summary>
		/// Starts true, which matches the default ParseObject uses when "is_scout_setting" is
		/// missing.
		/// </summary>
		bool _enableScout = true;

		public UserInfoCommon(){}

		public string Nickname{ set; get;}
		public string IconId{ set; get;}
		public int Rank{ set; get;}
		public long LastPlayDate{ set; get;}
		public LeaderItem Leader{ set; get;}
		public string CustomerId{ set; get;}
		public int GoodJob{ set; get;}
		public string HeadTitle{ set; get;}
		public string TailTitle{ set; get;}
		public long LastPlayQuest{ set; get;}
		public int CountGoodJob{ set; get;}
		public int GachiStar{ internal set; get;}
		/// <summary>
		/// GachiStar, GachiRank and LegendRank are set only through internal setters and are
		/// neither read by ParseObject nor written by ToDict.
		/// </summary>
		public int GachiRank
		{
			get
			{
				// When LegendRank, the stored rank and GachiStar are all zero, -1 is stored and
				// returned. A fresh object therefore reports -1. After that the stored value is no
				// longer zero, so later reads keep returning -1 even if GachiStar changes.
				if (LegendRank == 0 && _gachiRank == 0 && GachiStar == 0)
				{
					_gachiRank = -1;
				}
				return _gachiRank;
			}
			internal set
			{
				_gachiRank = value;
			}
		}
		public int LegendRank{ internal set; get;}
		public int ArenaRank{ set; get;}
		public int ArenaPoint{ set; get;}
		public string SeasonId{ set; get;}
		public ArenaClassType ArenaClass
		{
			get
			{
				// With no season the class is NONE and ArenaService is never asked. ParseObject
				// defaults SeasonId to "0", so a parsed object with the key missing still takes
				// the season path below.
				if (string.IsNullOrEmpty(SeasonId))
				{
					return ArenaClassType.NONE;
				}
				var lastSeason = SF.Get<ArenaService>().GetLastEndSeason();
				// When a last ended season exists and its Id differs from this profile's SeasonId,
				// the stored class is overwritten with NONE for good. For example, SeasonId "5"
				// against last season "6" gives NONE from then on. When no ended season is found,
				// the stored class is kept.
				if (lastSeason != null && lastSeason.Id != SeasonId)
				{
					_arenaClass = ArenaClassType.NONE;
				}
				return _arenaClass;
			}
			set
			{
				_arenaClass = value;
			}
		}
		public string ClassIconId
		{
			get
			{
				// Without a season the stored icon is returned as is, which may be null or empty.
				if (string.IsNullOrEmpty(SeasonId))
				{
					return _classIconId;
				}
				// The icon is worked out from SeasonId and the season-checked ArenaClass only
				// while none is stored. It is then cached, and ResetRef does not clear it.
				if (string.IsNullOrEmpty(_classIconId))
				{
					_classIconId = SF.Get<ArenaService>().GetIconClass(SeasonId, ArenaClass);
				}
				return _classIconId;
			}
			set
			{
				_classIconId = value;
			}
		}
		public string GuildName{ set; get;}
		public string GuildIcon{ set; get;}
		public string GuildId{ set; get;}
		public int GuildMemberCount{ set; get;}
		public bool GuildNewbie{ set; get;}
		public bool EnableScout
		{
			get { return _enableScout; }
			set { _enableScout = value; }
		}
		public GuildMemberRoleEnum GuildRole{ set; get;}
		public bool IsGuildManager
		{
			get
			{
				// Only the MASTER and SUBMASTER roles count as managers; NONE and every other role
				// give false.
				return GuildRole == GuildMemberRoleEnum.MASTER || GuildRole == GuildMemberRoleEnum.SUBMASTER;
			}
		}
		public bool CanViewCollection{ set; get;}

		public override StorageTypeEnum StorageType()
		{
			// Marks this model for local storage only.
			return StorageTypeEnum.LocalOnly;
		}

		public string GetId ()
		{
			return Id;
		}

		public string Serialize ()
		{
			return Json.Serialize(ToDict ());
		}
		/// <summary>
		/// Starts from the base class's default entries. Dictionary.Add throws if any key below is
		/// already present. Leader must be non-null because its ToDict is called; ParseObject
		/// always sets it.
		/// </summary>
		public Dictionary<string, object> ToDict ()
		{
			var dict = GetDefaultDict();
			dict.Add ("id", Id);
			dict.Add ("nickname", Nickname);
			dict.Add ("rank", Rank);
			dict.Add ("last_play_date", LastPlayDate);
			dict.Add ("leader_obj", Leader.ToDict());
			dict.Add ("customer_id", CustomerId);
			dict.Add ("good_job", GoodJob);
			dict.Add ("head_title", HeadTitle);
			dict.Add ("tail_title", TailTitle);
			dict.Add ("last_play_quest", LastPlayQuest);
			dict.Add ("count_good_job", CountGoodJob);
			dict.Add ("arena_rank", ArenaRank);
			// Written through the getter, so a class from a season that has ended is saved as
			// NONE.
			dict.Add ("arena_class", ArenaClass);
			dict.Add ("arena_point", ArenaPoint);
			dict.Add ("season_id", SeasonId);
			// Written through the getter as well, so an icon computed on demand is included in the
			// output.
			dict.Add ("class_icon_id", ClassIconId);
			dict.Add ("guild_name", GuildName);
			dict.Add ("guild_icon", GuildIcon);
			dict.Add ("guild_id", GuildId);
			dict.Add ("guild_member_count", GuildMemberCount);
			dict.Add ("guild_newbie", GuildNewbie);
			dict.Add ("can_view_collection", CanViewCollection);
			dict.Add ("guild_role", GuildRole);
			dict.Add ("is_scout_setting", EnableScout);
			return dict;
		}
		public void Deserialize (Dictionary<string, object> dict)
		{
			ParseObject (dict);
		}
		/// <summary>
		/// If the text does not decode to a JSON object, the call does nothing and leaves every
		/// field unchanged.
		/// </summary>
		public void Deserialize (string json)
		{
			var data = Json.Deserialize(json) as Dictionary<string, object>;
			if (data != null) {
				ParseObject(data);
			}
		}
		/// <summary>
		/// A null dictionary is ignored. Otherwise every field listed is overwritten, and missing
		/// keys take the defaults shown. The titles default to "1", SeasonId and GuildIcon to "0",
		/// and scout to true. The cached LeaderAttribute and FriendMonster are not cleared here;
		/// ResetRef does that.
		/// </summary>
		public void ParseObject (Dictionary<string, object> data)
		{
			if (data != null) {
				ParseDefaultData(data);
				Id                   = JsonParser.GetString(data, "id", string.Empty);
				Nickname             = JsonParser.GetString(data, "nickname", string.Empty);
				Rank                 = JsonParser.GetInt(data, "rank", 0);
				LastPlayDate         = JsonParser.GetLong(data, "last_play_date", 0);
				// A new LeaderItem is always built, even when "leader_obj" is missing, in which
				// case all of its fields keep their type defaults.
				Leader               = new LeaderItem(JsonParser.GetDict(data, "leader_obj", null));
				CustomerId           = JsonParser.GetString(data, "customer_id", string.Empty);
				GoodJob              = JsonParser.GetInt(data, "good_job", 0);
				HeadTitle            = JsonParser.GetString(data, "head_title", "1");
				TailTitle            = JsonParser.GetString(data, "tail_title", "1");
				LastPlayQuest        = JsonParser.GetLong(data, "last_play_quest", 0);
				CountGoodJob         = JsonParser.GetInt(data, "count_good_job", 0);
				// The value is read as text and parsed into the enum; a missing or unknown name
				// gives NONE.
				ArenaClass           = JsonParser.ParseEnum<ArenaClassType>(JsonParser.GetString(data, "arena_class", string.Empty), ArenaClassType.NONE);
				ArenaPoint           = JsonParser.GetInt(data, "arena_point", 0);
				ArenaRank            = JsonParser.GetInt(data, "arena_rank", 0);
				SeasonId             = JsonParser.GetString(data, "season_id", "0");
				GuildName            = JsonParser.GetString(data, "guild_name", string.Empty);
				GuildIcon            = JsonParser.GetString(data, "guild_icon", "0");
				GuildId              = JsonParser.GetString(data, "guild_id", string.Empty);
				GuildMemberCount     = JsonParser.GetInt(data, "guild_member_count", 0);
				GuildNewbie          = JsonParser.GetBool(data, "guild_newbie", false);
				CanViewCollection    = JsonParser.GetBool(data, "can_view_collection", false);
				// A missing or unknown role name gives NONE, so IsGuildManager is false.
				GuildRole            = JsonParser.ParseEnum<GuildMemberRoleEnum>(JsonParser.GetString(data, "guild_role", string.Empty), GuildMemberRoleEnum.NONE);
				EnableScout          = JsonParser.GetBool(data, "is_scout_setting", true);
			}
		}

		/// <summary>
		/// リストで戻す
		/// </summary>
		public static List<UserInfoCommon> ParseList(List<object> list)
		{
			var retList = new List<UserInfoCommon>();
			// A null or empty input gives an empty list, never null.
			if (list != null && list.Count > 0)
			{
				foreach (object dataOfUser in list)
				{
					// Each element must be a dictionary; any other element throws
					// InvalidCastException.
					var viewData = (Dictionary<string, object>)dataOfUser;
					var item = new UserInfoCommon();
					item.ParseObject(viewData);
					retList.Add(item);
				}
			}
			return retList;
		}

		public string GuildIconId
		{
			get
			{
				// For a newbie guild the raw GuildIcon is returned; otherwise GuildService maps it
				// to a mark through GetGuildMark.
				if (GuildNewbie)
				{
					return GuildIcon;
				}
				return SF.Get<GuildService>().GetGuildMark(GuildIcon);
			}
		}

		public bool SameGuild
		{
			get
			{
				// The current user is never counted as being in the same guild as themselves.
				if (Id == SF.Get<UserInfoService>().FindOne().Id)
				{
					return false;
				}
				// When the current user has no guild data this gives false. Otherwise only the two
				// guild ids are compared.
				var myGuild = SF.Get<GuildService>().GetMyGuildInData();
				if (myGuild != null)
				{
					return myGuild.GuildId == GuildId;
				}
				return false;
			}
		}

		public bool IsGuildMember
		{
			get
			{
				// Guild membership is judged only by whether GuildId is non-empty, not by
				// GuildRole.
				return !string.IsNullOrEmpty(GuildId);
			}
		}

		public string LastPlayDateTime
		{
			get
			{
				return TimeHelper.AgoTime(LastPlayDate);
			}
		}

		public string CustommerIdFormat
		{
			get
			{
				// Starts from the raw id, so it is returned unchanged if formatting cannot apply.
				string formatted = CustomerId;
				try
				{
					double number = double.Parse(CustomerId);
					// The custom pattern pads to nine digits in groups of three. For example,
					// "12345" becomes "000 012 345", and any tenth or later digits go to the
					// front, so "1234567890" becomes "1234 567 890".
					formatted = string.Format("{0:000 000 000}", number);
				}
				catch
				{
					// Reached when CustomerId is not numeric or is null. A string argument ignores
					// the numeric pattern, so the text comes back unchanged, or empty for null.
					formatted = string.Format("{0:000 000 000}", CustomerId);
				}
				return formatted;
			}
		}

		public string GetHeadTitle()
		{
			string title = string.Empty;
			// HeadTitle is used as a MasterShougou id; only that record's BeforeMessage is used.
			var shougou = CRUDFactory.GetCRUDByModel<MasterShougou>().FindById(HeadTitle);
			if (shougou != null)
			{
				title += shougou.BeforeMessage;
			}
			// Empty when no record matches the id.
			return title;
		}

		public string GetTailTitle()
		{
			string title = string.Empty;
			// TailTitle is looked up the same way, but AfterMessage is used instead.
			var shougou = CRUDFactory.GetCRUDByModel<MasterShougou>().FindById(TailTitle);
			if (shougou != null)
			{
				title += shougou.AfterMessage;
			}
			return title;
		}

		public string Shougo
		{
			get
			{
				// The space is always present, so two missing titles give " ".
				return GetHeadTitle() + " " + GetTailTitle();
			}
		}

		public string ClassIcon
		{
			get
			{
				return ClassIconId;
			}
		}

		public bool IsMe
		{
			get
			{
				// False when no current user info is found.
				var userInfo = SF.Get<UserInfoService>().FindOne();
				if (userInfo != null)
				{
					return userInfo.Id == Id;
				}
				return false;
			}
		}

		public UserMonster FriendMonster
		{
			get
			{
				// Built on first read and then cached until the setter or ResetRef replaces it, so
				// a later change to Leader or to tutorial state is not seen.
				if (_friendMonster == null)
				{
					if (TutorialManager.IsFinishTutorial)
					{
						// After the tutorial, the leader's fields are copied into a UserMonster
						// with Id "-1". This needs Leader to be non-null. MonsterId becomes text,
						// and Exp is narrowed from long to int. The skill list is shared by
						// reference.
						var monster = new UserMonster()
						{
							Id = "-1",
							MonsterId = Leader.MonsterId.ToString(),
							Level = Leader.Level,
							Exp = (int)Leader.Exp,
							OverLimitLevel = Leader.OverLimitLevel,
							ActiveSkillList = Leader.ActiveSkillList,
							PersonalityType = Leader.PersonalityType,
							EffortHp = Leader.EffortHp,
							EffortAtk = Leader.EffortAtk,
							EffortDef = Leader.EffortDef,
							EffortSpeed = Leader.EffortSpeed,
							RebirthTime = Leader.RebirthTime,
							RebirthHp = Leader.RebirthHp,
							RebirthAtk = Leader.RebirthAtk,
							RebirthDef = Leader.RebirthDef,
							RebirthSpeed = Leader.RebirthSpeed,
							ItemId = Leader.ItemId,
							ItemId2 = Leader.ItemId2,
							Awake = Leader.Awake
						};
						_friendMonster = monster;
					}
					else
					{
						// Before the tutorial is finished, a new user monster is built from master
						// monster "308" instead of the leader.
						_friendMonster = MonsterService.CreateNewUserMonster(SF.Get<MonsterService>().FindMasterMonsterById("308"));
					}
				}
				return _friendMonster;
			}
			set
			{
				_friendMonster = value;
			}
		}

		public UserFriend UserFriend
		{
			get
			{
				// Looked up again on every read, so each access sees current storage; the field is
				// overwritten each time, not reused.
				_userFriend = CRUDFactory.GetCRUDByModel<UserFriend>().FindById(Id, true);
				return _userFriend;
			}
		}

		public bool IsFriend
		{
			get
			{
				// Each reference to UserFriend here runs its own lookup.
				return UserFriend != null && UserFriend.FriendStatusType == FriendStatusTypeEnum.FRIEND;
			}
		}

		public int ReceiveFriendPoint
		{
			get
			{
				return GetReceiveFriendPoint(Id);
			}
		}

		/// <summary>
		/// If the current user's ReceiveFriendPointList already contains the id, this returns 0.
		/// Otherwise it returns 20 when the stored profile for that id is a friend, and 10 when the
		/// profile is missing or not a friend. The current UserInfo record must exist.
		/// </summary>
		public static int GetReceiveFriendPoint(string id)
		{
			var userInfo = CRUDFactory.GetCRUDByModel<UserInfo>().FindOne();
			// A count below 1 means the id does not appear in the list at all.
			if (userInfo.ReceiveFriendPointList.Count(s => s == id) < 1)
			{
				var userInfoCommon = CRUDFactory.GetCRUDByModel<UserInfoCommon>().FindById(id);
				if (userInfoCommon != null && userInfoCommon.IsFriend)
				{
					return 20;
				}
				return 10;
			}
			return 0;
		}

		public bool IsRequestOrFriend
		{
			get
			{
				return UserFriend != null && (UserFriend.FriendStatusType == FriendStatusTypeEnum.FRIEND || UserFriend.FriendStatusType == FriendStatusTypeEnum.REQUEST);
			}
		}

		public AttributeTypeEnum LeaderAttribute
		{
			get
			{
				// Computed once and cached. A NONE result is cached too, so a Leader whose master
				// record is found later still gives NONE until ResetRef.
				if (!_leaderAttribute.HasValue)
				{
					_leaderAttribute = AttributeTypeEnum.NONE;
					if (Leader != null && Leader.MasterMonster != null)
					{
						_leaderAttribute = Leader.MasterMonster.AttributeType;
					}
				}
				return _leaderAttribute.GetValueOrDefault();
			}
		}

		public void ResetRef ()
		{
			// Only these two caches are cleared. The ClassIconId cache and the LeaderItem's own
			// caches are left alone.
			_leaderAttribute = null;
			_friendMonster = null;
		}

        /// <summary>
        /// Holds the leader monster's stored numbers; the stats and names are worked out from
        /// master data on each read or on first read.
        /// </summary>
        public class LeaderItem
        {
            public LeaderItem(){}
            public LeaderItem(Dictionary<string, object> data)
            {
                // A null dictionary leaves every property at its type default, including a null
                // ActiveSkillList.
                if (data != null)
                {
                    Id = JsonParser.GetString(data, "id", string.Empty);
                    MonsterId = JsonParser.GetLong(data, "monster_id", 0);
                    Rarity = JsonParser.GetInt(data, "rarity", 0);
                    Level = JsonParser.GetUshort(data, "level", 0);
                    Exp = JsonParser.GetLong(data, "exp", 0);
                    OverLimitLevel = JsonParser.GetUshort(data, "over_limit_level", 0);
                    ActiveSkillList = CommonObj.ItemNum.ParseList(JsonParser.GetListDict(data, "active_skill_list", null));
                    // A missing or unknown personality name falls back to the enum's default.
                    PersonalityType = JsonParser.ParseEnumDefault<PersonalityTypeEnum>(JsonParser.GetString(data, "personality_type", string.Empty));
                    EffortHp = JsonParser.GetInt(data, "effort_hp", 0);
                    EffortAtk = JsonParser.GetInt(data, "effort_atk", 0);
                    EffortDef = JsonParser.GetInt(data, "effort_def", 0);
                    EffortSpeed = JsonParser.GetInt(data, "effort_speed", 0);
                    RebirthHp = JsonParser.GetInt(data, "rebirth_hp", 0);
                    RebirthAtk = JsonParser.GetInt(data, "rebirth_atk", 0);
                    RebirthDef = JsonParser.GetInt(data, "rebirth_def", 0);
                    RebirthSpeed = JsonParser.GetInt(data, "rebirth_speed", 0);
                    IsFavourite = JsonParser.GetBool(data, "is_favourite", false);
                    ItemId = JsonParser.GetString(data, "item_id", string.Empty);
                    RebirthTime = JsonParser.GetUshort(data, "rebirth_time", 0);
                    ItemId2 = JsonParser.GetString(data, "item_id_2", string.Empty);
                    Awake = JsonParser.GetInt(data, "awake", 0);
                }
            }

            public string Id { set; get; }
            public long MonsterId { set; get; }
            public int Rarity { set; get; }
            public ushort Level { set; get; }
            public long Exp { set; get; }
            public ushort OverLimitLevel { set; get; }
            public ushort RebirthTime { set; get; }
            public PersonalityTypeEnum PersonalityType { set; get; }
            //性格ID
            public int EffortHp { set; get; }
            //HP努力値
            public int EffortAtk { set; get; }
            //こうげき努力値
            public int EffortDef { set; get; }
            //防御努力値
            public int EffortSpeed { set; get; }
            //スピード努力値
            public int RebirthHp { set; get; }
            public int RebirthAtk { set; get; }
            public int RebirthDef { set; get; }
            public int RebirthSpeed { set; get; }
            public bool IsFavourite { set; get; }
            public string ItemId { set; get; }
            public List<CommonObj.ItemNum> ActiveSkillList { set; get; }
            public string ItemId2 { set; get; }
            public int Awake { get; set; }

            /// <summary>
            /// リストで戻す
            /// </summary>
            /// <param name="list"></param>
            /// <returns></returns>
            public static List<LeaderItem> ParseList(List<object> list)
            {
                var retList = new List<LeaderItem>();
                // Each element is cast to a dictionary and given to the constructor, in order.
                foreach (object dataOfMonster in list)
                {
                    var viewData = (Dictionary<string, object>)dataOfMonster;
                    var item = new LeaderItem(viewData);
                    retList.Add(item);
                }
                return retList;
            }

            /// <summary>
            /// 辞書に変換する
            /// </summary>
            /// <returns>The dict.</returns>
            public Dictionary<string, object> ToDict()
            {
                // The keys match those the constructor reads, so a dictionary from here can
                // rebuild an equal LeaderItem.
                return new Dictionary<string, object>()
                {
                    {"id", Id},
                    {"monster_id", MonsterId},
                    {"rarity", Rarity},
                    {"level", Level},
                    {"exp", Exp},
                    {"over_limit_level", OverLimitLevel},
                    {"active_skill_list", CommonObj.ItemNum.ToList(ActiveSkillList)},
                    {"personality_type", PersonalityType},
                    {"effort_hp", EffortHp},
                    {"effort_atk", EffortAtk},
                    {"effort_def", EffortDef},
                    {"effort_speed", EffortSpeed},
                    {"rebirth_hp", RebirthHp},
                    {"rebirth_atk", RebirthAtk},
                    {"rebirth_def", RebirthDef},
                    {"rebirth_speed", RebirthSpeed},
                    {"is_favourite", IsFavourite},
                    {"item_id", ItemId},
                    {"rebirth_time",RebirthTime},
                    {"item_id_2",ItemId2},
                    {"awake",Awake},
                };
            }
            /// <summary>
            /// リストの状態で辞書を返す
            /// </summary>
            /// <returns>The list.</returns>
            /// <param name="list">List.</param>
            public static List<object> ToList(List<LeaderItem> list)
            {
                // Gives one ToDict dictionary for each item, in order.
                var retList = new List<object>();
                foreach (var item in list)
                {
                    retList.Add(item.ToDict());
                }
                return retList;
            }

            public MasterMonster MasterMonster{
                get{
                    // Looked up anew on every read and not cached, so the stat getters run several
                    // lookups each.
                    var crudms = CRUDFactory.GetCRUDByModel<MasterMonster>();
                    return crudms.FindById(MonsterId.ToString());
                }
            }

            #region ステータス
            /// <summary>
            /// 攻撃力計算
            /// </summary>
            public long ATK
            {
                get
                {
                    // Attack rises linearly from AtkMin at level 0 to the awake-dependent maximum
                    // at MaxLevel, then rebirth and effort are added. For example, min 100, max
                    // 300, MaxLevel 50 and Level 25 give 25 × 200 / 50 = 100, so the total is 200
                    // plus bonuses. The float is truncated to int, and the value is 0 without a
                    // master record.
                    return (MasterMonster != null) ? MasterMonster.AtkMin + (int)(Level * 1.0f * (MasterMonster.GetAtkMax(Awake) - MasterMonster.AtkMin) / MasterMonster.MaxLevel) + RebirthAtk + EffortAtk : 0;
                }
            }
            /// <summary>
            /// HP計算
            /// </summary>
            public long HP
            {
                get
                {
                    // HP uses the same linear formula with the HP minimum, the awake-dependent HP
                    // maximum and the HP bonuses.
                    return (MasterMonster != null) ? MasterMonster.HpMin + (int)(Level * 1.0f * (MasterMonster.GetHPMax(Awake) - MasterMonster.HpMin) / MasterMonster.MaxLevel) + RebirthHp + EffortHp : 0;
                }
            }
            /// <summary>
            /// DEF計算
            /// </summary>
            public long DEF
            {
                get
                {
                    // Defence uses the same formula with the defence values.
                    return (MasterMonster != null) ? MasterMonster.DefMin + (int)(Level * 1.0f * (MasterMonster.GetDefMax(Awake) - MasterMonster.DefMin) / MasterMonster.MaxLevel) + RebirthDef + EffortDef : 0;
                }
            }
            /// <summary>
            /// SPEED計算
            /// </summary>
            public long SPEED
            {
                get
                {
                    // Speed uses the same formula with the speed values.
                    return (MasterMonster != null) ? MasterMonster.SpeedMin + (int)(Level * 1.0f * (MasterMonster.GetSpeedMax(Awake) - MasterMonster.SpeedMin) / MasterMonster.MaxLevel) + RebirthSpeed + EffortSpeed : 0;
                }
            }
            #endregion

            #region サムネイル
            /// <summary>
            /// サムネイル画像ID
            /// </summary>
            public string  ThumbnailImageId
            {
                get
                {
                    // Null when no master monster matches MonsterId.
                    return (MasterMonster != null) ? MasterMonster.ThumbnailImageId : null;
                }
            }
            #endregion

            #region アクティブスキル
            /// <summary>
            /// アクティブスキル
            /// </summary>
            List<MasterSkill> _masterActiveSkills;
            public List<MasterSkill> MasterActiveSkills
            {
                get
                {
                    // Filled once, with one lookup per ActiveSkillList entry in the same order. It
                    // stays cached until ResetRef, so a changed ActiveSkillList is not seen until
                    // then.
                    if (_masterActiveSkills == null)
                    {
                        _masterActiveSkills = new List<MasterSkill>();
                        var crudskill = CRUDFactory.GetCRUDByModel<MasterSkill>();
                        foreach (CommonObj.ItemNum itemNum in ActiveSkillList)
                        {
                            _masterActiveSkills.Add(crudskill.FindById(itemNum.Id));
                        }
                    }
                    return _masterActiveSkills;
                }
            }
            #endregion

            #region パッシブ
            /// <summary>
            /// パッシブスキル
            /// </summary>
            public MasterPassiveSkill MasterPassiveSkill
            {
                get
                {
                    // The passive skill depends on the Awake level and is null without a master
                    // record.
                    return (MasterMonster != null) ? MasterMonster.GetPassiveSkill(Awake) : null;
                }
            }
            #endregion

            #region 覚醒スキル
            /// <summary>
            /// モンスター情報から取得
            /// </summary>
            public MasterSkill MasterSkillSpecial
            {
                get
                {
                    // The special skill depends on the Awake level and is null without a master
                    // record.
                    return (MasterMonster != null) ? MasterMonster.GetSpecialSkill(Awake) : null;
                }
            }
            #endregion

            #region モンスターアイテム名
            /// <summary>
            /// このユーザーモンスターが持つ種族値補正アイテムを取得する
            /// </summary>
            /// <returns></returns>
            MasterMonsterItem _masterMonsterItem = null;
            public MasterMonsterItem MasterMonsterItem
            {
                get
                {
                    // An empty ItemId returns null without a lookup. Only a found item is cached;
                    // a miss is looked up again on the next read.
                    if (_masterMonsterItem == null && !string.IsNullOrEmpty(ItemId))
                    {
                        var crudms = CRUDFactory.GetCRUDByModel<MasterMonsterItem>();
                        _masterMonsterItem = crudms.FindById(ItemId);
                    }
                    return _masterMonsterItem;
                }
            }

            string _itemName;
            public string ItemName
            {
                get
                {
                    // Recomputed on every read; it is a single space when no item is found.
                    _itemName = " ";
                    if (MasterMonsterItem != null)
                    {
                        _itemName = MasterMonsterItem.Title;
                    }
                    return _itemName;
                }
            }
            #endregion

            #region モンスタークラス

            public string ClassID
            {
                get{
                    // Empty when no master monster is found.
                    string ClassID = string.Empty;

                    if (MasterMonster != null)
                    {
                        ClassID = MasterMonster.MonsterClass.Id;
                    }

                    return ClassID;
                }
            }
            #endregion
            /// <summary>
            /// モンスターがMAXレベルかどうかを判別する
            /// </summary>
            public bool IsMaxLevel
            {
                get{
                    // True once Level reaches or passes the master record's MaxLevel.
                    return Level >= MasterMonster.MaxLevel;
                }
            }
            /// <summary>
            /// Clears the item and skill caches so that the next reads look them up again;
            /// MasterMonster has no cache to clear.
            /// </summary>
            public void ResetRef()
            {
                _masterMonsterItem = null;
                _masterActiveSkills = null;
            }
        }
	}
}
