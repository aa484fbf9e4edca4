/*
 * Holds one player's profile (currencies, counters, ids, flags and lists) and turns it to and from
 * a string-keyed dictionary or JSON text. ParseObject fills every field from a dictionary, using a
 * default for each missing key, and ToDict writes the fields back in a short or full form. Some
 * values are derived on read rather than stored: friend cap, stamina cap and next-level exp come
 * from Rank, VIP state from diamond purchase records, and team, monster and rating data from
 * service or CRUD lookups. Setting Rank refreshes the cached friend cap, and setting AppVersion
 * also updates VersionControl. Diamond spending draws from bought diamonds before free ones.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using System.Linq;
using System.Text;

namespace AppData
{
    public class UserInfo : BaseModel, JsonSerializer, UserModel
    {
        /// <summary>
        /// IsNewbie compares the stored UserMulti record count with this value, so a user with 99
        /// such records is a newbie and one with 100 is not.
        /// </summary>
        public const int LIMIT_FIRST_MEET = 100;

        public string Nickname { get; internal set; }
        /// <summary>
        /// Backing field for Rank, so that its setter can recompute the cached base friend cap.
        /// </summary>
        private int _rank;

        public int Rank
        {
            get
            {
                return _rank;
            }
            internal set
            {
                _rank = value;
                // Keeps _friendMax in step with the new rank, including the assignment made in
                // ParseObject. For example, rank 10 gives 10 / 2 + 31 = 36.
                _friendMax = CalculatorMaxFriend();
            }
        }
        /// <summary>
        /// The obscured wrappers are cast to int or long wherever the class does arithmetic or
        /// comparison with them.
        /// </summary>
        public CodeStage.AntiCheat.ObscuredTypes.ObscuredInt Exp { get; internal set; }
        public CodeStage.AntiCheat.ObscuredTypes.ObscuredInt TotalLogin { get; internal set; }
        public CodeStage.AntiCheat.ObscuredTypes.ObscuredInt Stamina { get; internal set; }

        public CodeStage.AntiCheat.ObscuredTypes.ObscuredInt Friend { get; internal set; }
        public CodeStage.AntiCheat.ObscuredTypes.ObscuredInt ExtraFriendMax { get; internal set; }
        public CodeStage.AntiCheat.ObscuredTypes.ObscuredInt FriendPoint { get; internal set; }
        public CodeStage.AntiCheat.ObscuredTypes.ObscuredInt MonterBox { get; internal set; }
        /// <summary>
        /// Gold and GoldBought are public fields that any code can write, while the diamond
        /// balances are reached only through the checked methods below.
        /// </summary>
        public CodeStage.AntiCheat.ObscuredTypes.ObscuredLong Gold;
        public CodeStage.AntiCheat.ObscuredTypes.ObscuredLong GoldBought;
        /// <summary>
        /// Other classes cannot assign these two balances directly. They change through
        /// SetDiamondFree, AddDiamondFree, SetDiamondBought and SpendDiamond, which reject negative
        /// results, and through ParseObject, which assigns them without a check.
        /// </summary>
        public CodeStage.AntiCheat.ObscuredTypes.ObscuredLong DiamondFree { get; private set; }
        public CodeStage.AntiCheat.ObscuredTypes.ObscuredLong DiamondBought { get; private set; }
        public CodeStage.AntiCheat.ObscuredTypes.ObscuredInt RareMedal { get; internal set; }

        public CodeStage.AntiCheat.ObscuredTypes.ObscuredInt ArenaMedal { get; internal set; }
        public CodeStage.AntiCheat.ObscuredTypes.ObscuredInt ArenaBoostItem { get; internal set; }

        public CodeStage.AntiCheat.ObscuredTypes.ObscuredInt HeroesChallengeMedal { get; internal set; }
        public CodeStage.AntiCheat.ObscuredTypes.ObscuredInt HeroesChallengeResetMedicine { get; internal set; }

        public CodeStage.AntiCheat.ObscuredTypes.ObscuredInt GachaMonsterGuaranteePoint { get; internal set; }
        public CodeStage.AntiCheat.ObscuredTypes.ObscuredInt GachaSkillGuaranteePoint { get; internal set; }

        public long StaminaUpdateDate { get; internal set; }
        public long LastPlayDate { get; internal set; }
        public string MonsterLeaderId { get; internal set; }
        public CodeStage.AntiCheat.ObscuredTypes.ObscuredInt SkillBox { get; internal set; }
        public string CurrentTeamId { get; internal set; }
        public long RegisterDate { get; internal set; }
        public string CustomerId { get; internal set; }
        public bool BuyedOneTimePackage { get; internal set; }
        public bool IsReceivedGachaMonster { get; internal set; }
        public bool IsReceivedKillerReward { get; internal set; }
        public bool IsReceivedSpecialReward { get; internal set; }
        /// <summary>
        /// ParseObject replaces a loaded list whose length is not three with the list built by
        /// GenGuerrilaGroup.
        /// </summary>
        public List<GroupTypeEnum> GroupTypeList { get; internal set; }
        public List<string> FriendHelpedList { get; internal set; }
        public List<string> ReceiveFriendPointList { get; internal set; }
        public long LastPlayQuest { get; internal set; }
        public long LastEndGame { get; set; }
        public int CurrentRental { get; set; }

        public CodeStage.AntiCheat.ObscuredTypes.ObscuredInt EvraRioPoint { get; set; }

        public string HeadTitle { get; internal set; }
        public string TailTitle { get; internal set; }
        private string _appVersion;

        public int RankPvP { get; internal set; }
        public int InvitedCount { get; set; }
        public int BuyDiamondCount { get; set; }
        public int HelperPoint { get; set; }
        public string InitMonsterId { get; set; }
        public ArenaClassType ArenaClass { get; set; }
        public string SeasonId { get; set; }
        public string ClassIconId { get; set; }
        public string MediaSource { get; set; }
        public string Campaign { get; set; }
        public bool CanViewCollection { get; set; }

        public string AppVersion
        {
            get
            {
                return _appVersion;
            }
            set
            {
                _appVersion = value;
                // Each assignment, including the default "1.0.0" set in ParseObject, is also
                // copied to VersionControl.UserVersion, so VersionControl holds the version most
                // recently assigned to any instance.
                VersionControl.UserVersion = _appVersion;
            }
        }

        /// <summary>
        /// Recomputed on every read by loading all UserBoughtDiamondHistory records and taking the
        /// earliest one. The version check picks which field is used, and the result is 0 when
        /// there are no records.
        /// </summary>
        public long FirstTimeBuyDiamond
        {
            get
            {

                if (VersionControl.IsBetweenVersion(VersionControl.VERSION_2_0_0, string.Empty))
                {
                    var Firstrecord = CRUDFactory.GetCRUDByModel<UserBoughtDiamondHistory>()
                        .GetListAll().OrderBy(s => s.FirstBuyDate).FirstOrDefault();
                    if (Firstrecord != null)
                    {
                        return Firstrecord.FirstBuyDate;
                    }
                }
                else
                {
                    var record = CRUDFactory.GetCRUDByModel<UserBoughtDiamondHistory>()
                        .GetListAll().OrderBy(s => s.BuyTime).FirstOrDefault();
                    if (record != null)
                    {
                        // Math.Min limits this branch to at most 1: a BuyTime of 1500 yields 1,
                        // which is enough for IsVip's positive test.
                        return Math.Min(record.BuyTime, 1);
                    }
                }
                return 0;
            }
        }
        public bool IsVip
        {
            get
            {
                // VIP only when FirstTimeBuyDiamond returned a positive value. A result of zero,
                // including the no-record case, means not VIP.
                return FirstTimeBuyDiamond > 0;
            }
        }
        /// <summary>
        /// -1 marks the friend cap as not yet computed. FriendMax fills it on first read, and the
        /// Rank setter refreshes it.
        /// </summary>
        private int _friendMax = -1;

        public int FriendMax
        {
            get
            {
                // CalculatorMaxFriend never returns less than 30, so after the first computation
                // this branch does not run again until Rank changes the value.
                if (_friendMax <= 0)
                {
                    _friendMax = CalculatorMaxFriend();
                }
                // ExtraFriendMax is added on each read and never cached, so changes to it show at
                // once. For example, a base of 36 plus an extra of 5 gives 41.
                return _friendMax + (int)ExtraFriendMax;
            }
        }
        /// <summary>
        /// FRIEND_FACTOR is the cap for ranks up to 2 and the base for ranks 3 to 7. FRIEND_MAX is
        /// the fixed cap from rank 157 up.
        /// </summary>
        private const int FRIEND_FACTOR = 30;
        private const int FRIEND_BONUS_STEP = 20;
        private const int FRIEND_BONUS_VALUE = 2;
        private const int FRIEND_MAX = 120;
        /// <summary>
        /// Obtained when the instance is constructed, then reused by GoodJob, CountGoodJob and the
        /// UserInfoCommon property.
        /// </summary>
        private UserInfoCommonService userInfoCommonService = SF.Get<UserInfoCommonService>();

        public int StaminaMax
        {
            get
            {
                // The table is indexed by Rank, and ranks past its end use its last entry. Rank
                // must not be negative here, because a negative rank passes the length test and is
                // then used as an index.
                if (GameDefine.STAMINA_MAX.Length > Rank)
                    return GameDefine.STAMINA_MAX[Rank];
                else
                    return GameDefine.STAMINA_MAX.Last();
            }
        }

        public int NextExp
        {
            get
            {
                // Returns 0 once Rank reaches the table length. With a 100-entry table, rank 99
                // reads the last entry and rank 100 gets 0.
                if (GameDefine.LEVEL_STEP.Length > Rank)
                {
                    return GameDefine.LEVEL_STEP[Rank];
                }
                return 0;
            }
        }

        /// <summary>
        /// Zero is accepted. Only negative values throw, and the balance stays unchanged when they
        /// do.
        /// </summary>
        public void SetDiamondFree(long value)
        {
            if (value < 0)
                throw new Exception("Invalid value");
            DiamondFree = value;
        }

        public void AddDiamondFree(int value)
        {
            // A negative argument subtracts. If the result would be below zero, SetDiamondFree
            // throws before storing it: with 10 free diamonds, adding -15 gives -5 and throws.
            SetDiamondFree((long)DiamondFree + value);
        }

        public void SetDiamondBought(long value)
        {
            if (value < 0)
                throw new Exception("Invalid value");
            DiamondBought = value;
        }

        /// <summary>
        /// Unlike the diamond setters, this applies no range check.
        /// </summary>
        public void setFriendPoint(int friendPoint)
        {
            FriendPoint = friendPoint;
        }

        public void SetCurrentTeamId(string currentTeamId)
        {
            CurrentTeamId = currentTeamId;
        }

        public string GetId()
        {
            return Id;
        }

        /// <summary>
        /// Uses the full, non-minimized dictionary.
        /// </summary>
        public string Serialize()
        {
            return MiniJSON.Json.Serialize(this.ToDict());
        }

        public int GoodJob
        {
            get
            {
                // Looked up on every read, without going through the cached UserInfoCommon
                // property. Returns 0 when no record exists for this Id.
                var userInfoCommon = userInfoCommonService.FindById(Id);
                if (userInfoCommon == null) return 0;
                return userInfoCommon.GoodJob;
            }
        }

        public int CountGoodJob
        {
            get
            {
                var userInfoCommon = userInfoCommonService.FindById(Id);
                if (userInfoCommon == null) return 0;
                return userInfoCommon.CountGoodJob;
            }
        }

        private UserInfoCommon _userInfoCommon;

        /// <summary>
        /// Cached after the first lookup that finds a record, until ResetRef clears it. A null
        /// result is not cached, so the lookup repeats on the next read.
        /// </summary>
        public UserInfoCommon UserInfoCommon
        {
            get
            {
                if (_userInfoCommon == null)
                {
                    _userInfoCommon = userInfoCommonService.FindById(this.Id);
                }
                return _userInfoCommon;
            }
        }

        public string GetShougou
        {
            get
            {
                // Reads nothing from this instance. The value comes from UserShougouService on
                // every access.
                return SF.Get<UserShougouService>().GetCurrentNickName();
            }
        }

        private UserMonster _initUserMonster;

        /// <summary>
        /// Cached after the first lookup that finds a monster. Changing InitMonsterId or re-parsing
        /// data afterwards does not refresh it, and ResetRef does not clear it.
        /// </summary>
        public UserMonster InitUserMonster
        {
            get
            {
                if (this._initUserMonster == null)
                {
                    this._initUserMonster = CRUDFactory.GetCRUDByModel<UserMonster>().FindById(InitMonsterId, true);
                }
                return this._initUserMonster;
            }
        }

        public override bool NeedLogTime()
        {
            return true;
        }

        public Dictionary<string, object> ToDict()
        {
            return this.ToDict(false);
        }

        /// <summary>
        /// Starts from GetDefaultDict and adds keys with Dictionary.Add. The short form stops after
        /// can_view_collection, and the full form adds the lists, ids and titles. stamina_max,
        /// friend_max, begin_vip_date and is_vip are computed values that ParseObject does not read
        /// back.
        /// </summary>
        public Dictionary<string, object> ToDict(bool minimize)
        {
            var dict = GetDefaultDict();
            dict.Add("id", Id);
            dict.Add("nickname", Nickname);
            dict.Add("rank", Rank);
            dict.Add("exp", Exp);
            dict.Add("total_login", TotalLogin);
            dict.Add("stamina", Stamina);
            dict.Add("stamina_max", StaminaMax);
            dict.Add("friend", Friend);
            dict.Add("friend_max", FriendMax);
            dict.Add("friend_point", FriendPoint);
            dict.Add("monter_box", MonterBox);
            dict.Add("gold", Gold);
            dict.Add("diamond_free", DiamondFree);
            dict.Add("diamond_bought", DiamondBought);
            dict.Add("rare_medal", RareMedal);
            dict.Add("last_play_date", LastPlayDate);
            dict.Add("skill_box", SkillBox);
            dict.Add("register_date", RegisterDate);
            dict.Add("customer_id", CustomerId);
            dict.Add("buyed_onetime_package", BuyedOneTimePackage);
            dict.Add("last_play_quest", LastPlayQuest);
            dict.Add("last_end_game", LastEndGame);
            // EvraRioPoint is stored under the key wai_wai_point, and ParseObject reads the same
            // key.
            dict.Add("wai_wai_point", EvraRioPoint);
            dict.Add("rank_pvp", RankPvP);
            dict.Add("invited_count", InvitedCount);
            dict.Add("buy_diamond_count", BuyDiamondCount);
            dict.Add("helper_point", HelperPoint);
            dict.Add("arena_medal", ArenaMedal);
            dict.Add("arena_boost_item", ArenaBoostItem);
            dict.Add("heroes_challenge_medal", HeroesChallengeMedal);
            dict.Add("heroes_challenge_reset_medicine", HeroesChallengeResetMedicine);
            dict.Add("gacha_monster_guarantee_point", GachaMonsterGuaranteePoint);
            dict.Add("gacha_skill_guarantee_point", GachaSkillGuaranteePoint);
            dict.Add("arena_class", ArenaClass);
            dict.Add("season_id", SeasonId);
            dict.Add("begin_vip_date", FirstTimeBuyDiamond);
            dict.Add("is_vip", IsVip);
            dict.Add("af_media_source", MediaSource);
            dict.Add("af_campaign", Campaign);
            dict.Add("can_view_collection", CanViewCollection);
            if (!minimize)
            {
                dict.Add("gold_bought", GoldBought);
                dict.Add("extra_friend_max", ExtraFriendMax);
                dict.Add("is_received_gacha_monster", IsReceivedGachaMonster);
                dict.Add("is_received_killer_reward", IsReceivedKillerReward);
                dict.Add("is_received_special_reward", IsReceivedSpecialReward);
                // Full mode copies the lists with ToArray, so FriendHelpedList,
                // ReceiveFriendPointList and GroupTypeList must be non-null here.
                dict.Add("friend_helped_list", FriendHelpedList.ToArray());
                dict.Add("receive_friend_point_list", ReceiveFriendPointList.ToArray());
                dict.Add("stamina_update_date", StaminaUpdateDate);
                dict.Add("init_monster_id", InitMonsterId);
                dict.Add("current_team_id", CurrentTeamId);
                dict.Add("monster_leader_id", MonsterLeaderId);
                dict.Add("current_rental", CurrentRental);
                dict.Add("head_title", HeadTitle);
                dict.Add("tail_title", TailTitle);
                dict.Add("app_version", AppVersion);
                dict.Add("class_icon_id", ClassIconId);
                dict.Add("group_type_list", GroupTypeList.ToArray());
            }

            return dict;
        }

        public void Deserialize(System.Collections.Generic.Dictionary<string, object> dict)
        {
            ParseObject(dict);
        }

        public void Deserialize(string json)
        {
            // When the text does not parse to a dictionary, the cast yields null and the object is
            // left unchanged, with no exception.
            var dict = MiniJSON.Json.Deserialize(json) as System.Collections.Generic.Dictionary<string, object>;

            if (dict != null)
            {
                ParseObject(dict);
            }
        }

        /// <summary>
        /// A null dictionary is ignored. Otherwise every field is overwritten, taking its default
        /// when the key is absent: for example, CurrentTeamId "1", RankPvP 1, AppVersion "1.0.0",
        /// SeasonId and ClassIconId "0". Assigning through the Rank and AppVersion properties
        /// triggers their side effects.
        /// </summary>
        void ParseObject(Dictionary<string, object> data)
        {
            if (data != null)
            {
                ParseDefaultData(data);
                // Id falls back to the string "0" when the key is missing.
                Id = JsonParser.GetString(data, "id", "0");
                Nickname = JsonParser.GetString(data, "nickname", string.Empty);
                Rank = JsonParser.GetInt(data, "rank", 0);
                Exp = JsonParser.GetInt(data, "exp", 0);
                TotalLogin = JsonParser.GetInt(data, "total_login", 0);
                Stamina = JsonParser.GetInt(data, "stamina", 0);
                Friend = JsonParser.GetInt(data, "friend", 0);
                ExtraFriendMax = JsonParser.GetInt(data, "extra_friend_max", 0);
                FriendPoint = JsonParser.GetInt(data, "friend_point", 0);
                MonterBox = JsonParser.GetInt(data, "monter_box", 0);
                Gold = JsonParser.GetLong(data, "gold", 0);
                GoldBought = JsonParser.GetLong(data, "gold_bought", 0);
                DiamondFree = JsonParser.GetLong(data, "diamond_free", 0);
                DiamondBought = JsonParser.GetLong(data, "diamond_bought", 0);
                RareMedal = JsonParser.GetInt(data, "rare_medal", 0);
                StaminaUpdateDate = JsonParser.GetLong(data, "stamina_update_date", 0);
                LastPlayDate = JsonParser.GetLong(data, "last_play_date", 0);
                MonsterLeaderId = JsonParser.GetString(data, "monster_leader_id", string.Empty);
                SkillBox = JsonParser.GetInt(data, "skill_box", 0);
                CurrentTeamId = JsonParser.GetString(data, "current_team_id", "1");
                RegisterDate = JsonParser.GetLong(data, "register_date", 0);
                CustomerId = JsonParser.GetString(data, "customer_id", string.Empty);
                BuyedOneTimePackage = JsonParser.GetBool(data, "buyed_onetime_package", false);
                IsReceivedGachaMonster = JsonParser.GetBool(data, "is_received_gacha_monster", false);
                IsReceivedKillerReward = JsonParser.GetBool(data, "is_received_killer_reward", false);
                IsReceivedSpecialReward = JsonParser.GetBool(data, "is_received_special_reward", false);
                // CustomerId has already been assigned earlier in this method, which matters
                // because GenGuerrilaGroup derives its groups from it.
                GroupTypeList = JsonParser.GetListEnum<GroupTypeEnum>(data, "group_type_list", null);
                if (this.GroupTypeList.Count != 3)
                {
                    this.GroupTypeList = GenGuerrilaGroup();
                }
                FriendHelpedList = JsonParser.GetListString(data, "friend_helped_list", null);
                ReceiveFriendPointList = JsonParser.GetListString(data, "receive_friend_point_list", null);
                LastPlayQuest = JsonParser.GetLong(data, "last_play_quest", 0);
                LastEndGame = JsonParser.GetLong(data, "last_end_game", 0);
                CurrentRental = JsonParser.GetInt(data, "current_rental", 0);

                EvraRioPoint = JsonParser.GetInt(data, "wai_wai_point", 0);
                HeadTitle = JsonParser.GetString(data, "head_title", string.Empty);
                TailTitle = JsonParser.GetString(data, "tail_title", string.Empty);
                RankPvP = JsonParser.GetInt(data, "rank_pvp", 1);
                InvitedCount = JsonParser.GetInt(data, "invited_count", 0);
                BuyDiamondCount = JsonParser.GetInt(data, "buy_diamond_count", 0);
                HelperPoint = JsonParser.GetInt(data, "helper_point", 0);
                AppVersion = JsonParser.GetString(data, "app_version", "1.0.0");
                InitMonsterId = JsonParser.GetString(data, "init_monster_id", string.Empty);
                ArenaMedal = JsonParser.GetInt(data, "arena_medal", 0);
                ArenaBoostItem = JsonParser.GetInt(data, "arena_boost_item", 0);
                HeroesChallengeMedal = JsonParser.GetInt(data, "heroes_challenge_medal", 0);
                HeroesChallengeResetMedicine = JsonParser.GetInt(data, "heroes_challenge_reset_medicine", 0);
                GachaMonsterGuaranteePoint = JsonParser.GetInt(data, "gacha_monster_guarantee_point", 0);
                GachaSkillGuaranteePoint = JsonParser.GetInt(data, "gacha_skill_guarantee_point", 0);
                // The class is stored as a string and parsed into the enum, with NONE as the
                // fallback value.
                ArenaClass = JsonParser.ParseEnum
                    <ArenaClassType>(JsonParser.GetString(data, "arena_class", string.Empty),
                    ArenaClassType.NONE);
                SeasonId = JsonParser.GetString(data, "season_id", "0");
                ClassIconId = JsonParser.GetString(data, "class_icon_id", "0");
                MediaSource = JsonParser.GetString(data, "af_media_source", string.Empty);
                Campaign = JsonParser.GetString(data, "af_campaign", string.Empty);
                CanViewCollection = JsonParser.GetBool(data, "can_view_collection", false);
            }
        }

        /// <summary>
        /// Derives three group names from the numeric CustomerId using remainders by 4, 5 and 3,
        /// then converts them to enum values, using NONE for any name the enum lacks. For example,
        /// id 17 gives X2, Y3 and Z3. A negative id yields a negative remainder under C#'s %
        /// operator, so -1 produces X0.
        /// </summary>
        public List<GroupTypeEnum> GenGuerrilaGroup()
        {
            int CustomerIntId = PrimitiveHelper.StringToInt(CustomerId);
            var selected_X = "X" + ((CustomerIntId % 4) + 1);
            var selected_Y = "Y" + ((CustomerIntId % 5) + 1);
            var selected_Z = "Z" + ((CustomerIntId % 3) + 1);

            var GroupTypes = new List<GroupTypeEnum>()
            {
                PrimitiveHelper.ToEnum<GroupTypeEnum>(selected_X,GroupTypeEnum.NONE),
                PrimitiveHelper.ToEnum<GroupTypeEnum>(selected_Y,GroupTypeEnum.NONE),
                PrimitiveHelper.ToEnum<GroupTypeEnum>(selected_Z,GroupTypeEnum.NONE)
            };
            return GroupTypes;
        }

        public long Diamond
        {
            get
            {
                // Total balance used by SpendDiamond's sufficiency check.
                return (long)DiamondFree + (long)DiamondBought;
            }
        }

        // Called when spend diamond for each action.
        public void SpendDiamond(int value, DiamondSendInfo diamondInfo = null)
        {
            // A breakdown object is always filled in. Callers that pass their own can read
            // afterwards how much came from each pool.
            if (diamondInfo == null)
                diamondInfo = new DiamondSendInfo();

            if (value < 0)
                throw new Exception("Invalid value");

            if (value > this.Diamond)
                throw new Exception("Not enough diamond");

            // Bought diamonds are spent first. If the whole amount fits, the free balance is
            // untouched.
            if (value <= (long)this.DiamondBought)
            {
                this.DiamondBought = (long)this.DiamondBought - value;
                diamondInfo.DiamondBought = value;
            }
            else
            {
                // Any remainder comes from free diamonds. With 30 bought and 50 free, spending 40
                // leaves 0 bought and 40 free, and records 30 bought and 10 free in diamondInfo.
                long valueFree = value - (long)this.DiamondBought;
                diamondInfo.DiamondBought = (long)this.DiamondBought;
                this.DiamondBought = 0L;
                if ((long)this.DiamondFree >= valueFree)
                {
                    this.DiamondFree = (long)this.DiamondFree - valueFree;
                    diamondInfo.DiamondFree = valueFree;
                }
                else
                {
                    diamondInfo.DiamondFree = (long)this.DiamondFree;
                    throw new Exception("Not enough diamond");
                }
            }
        }

        private UserMonster _leaderMonster;
        /// <summary>
        /// Fetched anew on every read for the current MonsterLeaderId. The field only holds the
        /// latest result and is not consulted as a cache.
        /// </summary>
        public UserMonster LeaderMonster
        {
            get
            {
                this._leaderMonster = SF.Get<MonsterService>().GetUserMonsterById(this.MonsterLeaderId, false);
                return this._leaderMonster;
            }
        }

        private UserTeam _currentTeam;

        /// <summary>
        /// Looked up again on every read using CurrentTeamId, so it follows any later change to
        /// that id.
        /// </summary>
        public UserTeam CurrentTeam
        {
            get
            {
                _currentTeam = CRUDFactory.GetCRUDByModel<UserTeam>().FindById(this.CurrentTeamId);
                return _currentTeam;
            }
        }

        /// <summary>
        /// Piecewise cap by rank: 30 for ranks up to 2, 31 to 35 for ranks 3 to 7, and from rank 8
        /// it is Rank / 2 + 31, plus 1 for odd ranks. Another 2 is added at each of the thresholds
        /// 21, 41, 61, 81 and 107. Rank 21 gives 10 + 31 + 1 + 2 = 44, rank 156 gives 78 + 31 + 10
        /// = 119, and rank 157 or above gives 120.
        /// </summary>
        private int CalculatorMaxFriend()
        {
            if (Rank <= 0)
            {
                return FRIEND_FACTOR;
            }
            if (Rank >= 157)
                return FRIEND_MAX;

            if (Rank == 1 || Rank == 2)
                return FRIEND_FACTOR;
            if (Rank == 3 || Rank == 4 || Rank == 5 || Rank == 6 || Rank == 7)
                return FRIEND_FACTOR + (Rank - 2);
            else
            {
                int friend = Rank / 2 + 31;
                if (Rank % 2 == 1)
                {
                    friend++;
                }
                if (Rank >= 21)
                    friend += 2;
                if (Rank >= 41)
                    friend += 2;
                if (Rank >= 61)
                    friend += 2;
                if (Rank >= 81)
                    friend += 2;
                if (Rank >= 107)
                    friend += 2;
                return friend;
            }
        }

        public int TeamQuantity
        {
            get
            {
                var teamService = SF.Get<TeamService>();
                // Counts every team returned by TeamService, recomputed on each read.
                return teamService.GetAllTeam().Count;
            }
        }

        public bool IsNewbie
        {
            get
            {
                // Counts the stored UserMulti records on every read.
                return CRUDFactory.GetCRUDByModel<UserMulti>().Count() < LIMIT_FIRST_MEET;
            }
        }

        public bool IsRegistered
        {
            get
            {
                // Compares with ordinal, case-sensitive equality, so only the exact default
                // nickname counts as unregistered. A null Nickname counts as registered.
                return !("MonsterDrive".Equals(Nickname));
            }
        }

        /// <summary>
        /// Clears only the UserInfoCommon cache, so the next read looks it up again. The friend cap
        /// and InitUserMonster caches are left as they are.
        /// </summary>
        public void ResetRef()
        {
            this._userInfoCommon = null;
        }
    }
}
