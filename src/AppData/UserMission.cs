/*
 * Holds a user's progress on one mission (status, dates, active flag, progress) and converts it to
 * and from a dictionary and JSON through ToDict and ParseObject. Derived properties read the
 * lazily cached MasterMission to classify the mission (arena, push, guild, lock, completion).
 * Other properties build the sub-mission list and a capped list of reward display items. A MAIN
 * master lists its subs in MissionSubList, and FindMainMission finds the parent by scanning every
 * user mission for the MAIN that lists this Id. ResetRef clears all four caches together.
 */
using UnityEngine;
using System.Collections.Generic;
using MiniJSON;
using System;
using System.Linq;

namespace AppData
{
    public class UserMission : BaseModel, JsonSerializer, UserModel
    {
        /// <summary>
        /// Lazily filled caches: each is built on first access and kept until ResetRef sets it back
        /// to null.
        /// </summary>
        MasterGameReward _masterGameReward;
        MasterMission _masterMission;
        List<UserMission> _subMissionList;
        List<RewardItem> _listRewardItem;
        public MissionStatusTypeEnum StatusType { get; set; }
        public long StartDate { get; set; }
        public long CompletedDate { get; internal set; }
        public bool IsActived { get; set; }
        public int Progress { get; set; }

        public UserMission()
        {
        }

        public string GetId()
        {
            return Id;
        }

        public string Serialize()
        {
            return Json.Serialize(ToDict());
        }

        public void setID(string Id)
        {
            this.Id = Id;
        }

        public Dictionary<string, object> ToDict()
        {
            var dict = GetDefaultDict();
            dict.Add("id", Id);
            // The enum value is stored here, and ParseObject reads it back as a string through
            // ParseEnumDefault.
            dict.Add("status_type", StatusType);
            dict.Add("start_date", StartDate);
            dict.Add("completed_date", CompletedDate);
            dict.Add("is_actived", IsActived);
            dict.Add("progress", Progress);
            return dict;
        }

        public void Deserialize(Dictionary<string, object> dict)
        {
            ParseObject(dict);
        }

        public void Deserialize(string json)
        {
            var dict = Json.Deserialize(json) as Dictionary<string, object>;

            if (dict != null)
            {
                ParseObject(dict);
            }
        }

        private void ParseObject(Dictionary<string, object> data)
        {
            if (data != null)
            {
                ParseDefaultData(data);
                Id = JsonParser.GetString(data, "id", string.Empty);
                StatusType = JsonParser.ParseEnumDefault<MissionStatusTypeEnum>(JsonParser.GetString(data, "status_type", string.Empty));
                StartDate = JsonParser.GetLong(data, "start_date", 0);
                CompletedDate = JsonParser.GetLong(data, "completed_date", 0);
                // Unlike the other fields, a missing is_actived key defaults to true, so older
                // records count as active.
                IsActived = JsonParser.GetBool(data, "is_actived", true);
                Progress = JsonParser.GetInt(data, "progress", 0);
            }
        }

		public MasterGameReward MasterGameReward {
			get {
				if (_masterGameReward == null) {
					// MasterMission must resolve here, because its RewardId is read without a null
					// check.
					_masterGameReward = CRUDFactory.GetCRUDByModel<MasterGameReward> ().FindById (MasterMission.RewardId);
				}
				return _masterGameReward;
			}
		}

		public bool IsArenaMission{
			get {
				// && binds tighter than ||, so the PvpModeType check applies only to PLAY_PVP_N.
				// ARENA_POINT and ARENA_WIN_CONTINUES qualify on their own.
				return MasterMission.ConditionType == MissionConditionTypeEnum.ARENA_POINT ||
					MasterMission.ConditionType == MissionConditionTypeEnum.ARENA_WIN_CONTINUES ||
					MasterMission.ConditionType == MissionConditionTypeEnum.PLAY_PVP_N && MasterMission.PvpModeType == PvpModeType.ARENA;
			}
		}

        public MasterMission MasterMission
        {
            get
            {
                if (_masterMission == null)
                {
                    // Looked up by this record's Id; if the lookup yields null, each later access
                    // repeats it.
                    _masterMission = CRUDFactory.GetCRUDByModel<MasterMission>().FindById(Id);
                }
                return _masterMission;
            }
        }
        public string PushMissionNo
        {
            get
            {
                string result = string.Empty;
                if (MasterMission.MissionType == MissionTypeEnum.PUSH_MISSION)
                {
                    // Gives an empty string for non-push missions; otherwise it fills the
                    // GameDefine.PUSH_MISSION_NO format with the master's PopupStartTitle.
                    result = string.Format(GameDefine.PUSH_MISSION_NO, MasterMission.PopupStartTitle);
                }
                return result;
            }
        }

        public bool IsCheckMission
        {
            get
            {
                // A mission whose main mission is on the GUILD page needs the player to be in a
                // guild whose newbie flag matches the mission's flag; otherwise it fails at once.
                MasterMission parentMission = MasterMission.MainMission;
                if (parentMission != null && parentMission.PageType == PageType.GUILD)
                {
                    var myGuild = SF.Get<GuildService>().GetMyGuildInData();
                    if (myGuild == null || myGuild.IsNewbieGuild != parentMission.IsNewbieGuildMission)
                    {
                        return false;
                    }
                }
                // Apart from the guild case, a mission is checkable only when it is unlocked and
                // still in a not-complete status.
                return !IsLockMission && IsNotCompleteStatus; 
            }
        }
        public bool IsLockMission
        {
            get
            {
                // Push missions, MAIN missions and USER_LEVEL or DOWNLOAD_APP conditions are never
                // locked. PAGE_1 non-subs and subs whose main is on PAGE_1 are also unlocked.
                // Every other mission follows the global MissionService.IsLock flag.
                if (MasterMission.MissionType == MissionTypeEnum.PUSH_MISSION || MasterMission.SubType == SubTypeEnum.MAIN || 
                    MasterMission.ConditionType == MissionConditionTypeEnum.USER_LEVEL ||
                    MasterMission.ConditionType == MissionConditionTypeEnum.DOWNLOAD_APP)
                {
                    return false;
                }
                if ((MasterMission.SubType != SubTypeEnum.SUB) && (MasterMission.PageType == PageType.PAGE_1))
                {
                    return false;
                }
                if (MasterMission.SubType == SubTypeEnum.SUB)
                {
                    var mainMisisonUser = FindMainMission;
                    if (mainMisisonUser != null && mainMisisonUser.MasterMission != null && mainMisisonUser.MasterMission.PageType == PageType.PAGE_1)
                    {
						return false;
                    }
                }
                return SF.Get<MissionService>().IsLock;
            }
        }
        public bool isShowPushMission
        {
            get
            {
                // A push mission is shown in every status except COMPLETED.
                if (MasterMission.MissionType == MissionTypeEnum.PUSH_MISSION)
                {
                    if (StatusType != MissionStatusTypeEnum.COMPLETED)
                    {
                        return true;
                    }
                }

                return false;
            }
        }
        /// <summary>
        /// EXPIRED counts as done here and as completed in IsCompleted, so the two flags overlap.
        /// </summary>
        public bool IsDone { get { return StatusType == MissionStatusTypeEnum.EXPIRED || StatusType == MissionStatusTypeEnum.DONE; } }

        public bool IsNotCompleteStatus {
            get
            {
                // Only NEW, VIEWED and PRECOMPLETED can count as not complete. A guild main
                // mission or a sub under a guild main always counts. Other non-subs use their own
                // IsActived, and subs use their main's IsActived. A sub with no main found gives
                // false.
                if (StatusType == MissionStatusTypeEnum.NEW || StatusType == MissionStatusTypeEnum.VIEWED || StatusType == MissionStatusTypeEnum.PRECOMPLETED)
                {
                    if (MasterMission.MainMission != null && MasterMission.MainMission.PageType == PageType.GUILD)
                    {
                        return true;
                    }
                    if (MasterMission.SubType != SubTypeEnum.SUB)
                    {
                        return IsActived;
                    }
                    UserMission mainMission = FindMainMission;
                    if (mainMission != null)
                    {
                        if (mainMission.MasterMission.PageType == PageType.GUILD)
                        {
                            return true;
                        }
                        return mainMission.IsActived;
                    }
                }
                return false;

            }
        }
        /// <summary>
        /// NONE is treated as completed as well, although IsDoneMission relies on NONE for a MAIN
        /// mission whose subs are all done.
        /// </summary>
        public bool IsCompleted { get { return StatusType == MissionStatusTypeEnum.COMPLETED || StatusType == MissionStatusTypeEnum.NONE || StatusType == MissionStatusTypeEnum.EXPIRED; } }

        /// <summary>
        /// Unlike most properties here, this one checks MasterMission for null and gives false in
        /// that case.
        /// </summary>
        public bool IsSendGiftBox { get { return MasterMission != null && (MasterMission.MissionType == MissionTypeEnum.DAILY_MISSION || MasterMission.MissionType == MissionTypeEnum.EVENT_MISSION || MasterMission.MissionType == MissionTypeEnum.WEEKLY_MISSION); } }

        public List<UserMission> SubMissionList
        {
            get
            {
                // The list is built once. For non-MAIN missions it stays empty and is cached.
                // While MasterMission is null it stays null, and building is tried again on the
                // next access.
                if (_subMissionList == null && MasterMission != null)
                {
                    _subMissionList = new List<UserMission>();
                    if (MasterMission.SubType == SubTypeEnum.MAIN)
                    {
                        foreach (var subItem in MasterMission.MissionSubList)
                        {
                            UserMission sub = CRUDFactory.GetCRUDByModel<UserMission>().FindById(subItem.Id, true);
                            if (sub == null)
                            {
                                // A sub with no stored record is created through
                                // MissionService.ActiveMission. It is added only if the result
                                // exists and its master is a SUB.
                                sub = SF.Get<MissionService>().ActiveMission(subItem.Id, true);
                            }

                            if (sub != null && sub.MasterMission.SubType == SubTypeEnum.SUB)
                            {
                                _subMissionList.Add(sub);
                            }
                        }
                    }
                }

                return _subMissionList;
            }
        }

        public UserMission FindMainMission
        {
            get
            {
                if ((MasterMission != null) && (MasterMission.SubType == SubTypeEnum.SUB))
                {
                    // A linear scan over all user missions on each access, with no caching.
                    // FirstOrDefault takes the first MAIN, in list order, whose MissionSubList
                    // contains this Id.
                    return CRUDFactory.GetCRUDByModel<UserMission>().GetListAll().FirstOrDefault(s => s.MasterMission != null && s.MasterMission.SubType == SubTypeEnum.MAIN && s.MasterMission.MissionSubList.Any(m => m.Id == Id));
                }
                return null;
            }
        }

        public bool IsDoneMission
        {
            get
            {
                if (MasterMission.SubType == SubTypeEnum.MAIN)
                {
                    // With an empty SubMissionList, All returns true, so the result depends only
                    // on the main's own NONE status.
                    return StatusType == MissionStatusTypeEnum.NONE &&
                        SubMissionList.All(s => s.StatusType == MissionStatusTypeEnum.DONE);

                }
                return StatusType == MissionStatusTypeEnum.DONE;
            }
        }


        public bool IsEventArenaMission
        {
            get
            {
                // The grouping reads: arena mission and either (plain NONE mission of EVENT type)
                // or (SUB whose main is an EVENT mission). Each FindMainMission call here repeats
                // the full scan.
                return IsArenaMission && ((MasterMission.SubType == SubTypeEnum.NONE) &&
                (MasterMission.MissionType == MissionTypeEnum.EVENT_MISSION) ||
                                          ((MasterMission.SubType == SubTypeEnum.SUB) &&
                 (FindMainMission != null) && FindMainMission.MasterMission.MissionType == MissionTypeEnum.EVENT_MISSION
                 ));
            }
        }


        public bool IsDailyArenaMission
        {
            get
            {
                // Same grouping as IsEventArenaMission, but it accepts DAILY or WEEKLY type for
                // the mission itself or for its main.
                return IsArenaMission && ((MasterMission.SubType == SubTypeEnum.NONE) &&
                (MasterMission.MissionType == MissionTypeEnum.DAILY_MISSION || MasterMission.MissionType == MissionTypeEnum.WEEKLY_MISSION)||
                    ((MasterMission.SubType == SubTypeEnum.SUB) &&  
                 (FindMainMission != null) && (FindMainMission.MasterMission.MissionType == MissionTypeEnum.DAILY_MISSION
                 || FindMainMission.MasterMission.MissionType == MissionTypeEnum.WEEKLY_MISSION )
                 ));
            }
        }

        public List<RewardItem> ListRewardItem
		{
			get
			{
				if (_listRewardItem == null)
				{
                    // The list is built once and has a soft cap of three: categories are tried in
                    // a fixed order and most skip once three items exist. Example: Diamond 100,
                    // two monsters, one jewel and Gold 500 give the diamond plus both monsters.
                    // The jewel loop then breaks and gold is skipped. MasterMission must resolve
                    // here, since its RewardId is read without a null check.
                    MasterGameReward masterGameReward =  CRUDFactory.GetCRUDByModel<MasterGameReward>().FindById(MasterMission.RewardId);

                    _listRewardItem = new List<RewardItem>();
					if (masterGameReward != null)
					{
						if (masterGameReward.Diamond > 0)
						{
							// Diamond is always first when present, so it can never be dropped by
							// the cap.
							RewardItem  rewardItemDiamond = new RewardItem (1, masterGameReward.Diamond, GameDefine.REWARD_UNIT_DIAMOND_JEWEL_MATERIAL, " ");
							_listRewardItem.Add(rewardItemDiamond);
						}
						if ((masterGameReward.MonsterList != null) && (masterGameReward.MonsterList.Count > 0))
						{
							foreach(var item in masterGameReward.MonsterList){

								// The cap is checked before each add, so the loop stops as soon as
								// the list holds three items.
								if (_listRewardItem.Count == 3 ) {
									break;
								}
								// The master monster must exist, since its RarityType is read
								// directly. Rarity ONE or TWO maps to type 14, THREE to 13 and
								// every other rarity to 15.
								var monsterNeedFeed = CRUDFactory.GetCRUDByModel<MasterMonster>().FindById(item.Id);
								switch (monsterNeedFeed.RarityType) {
								case RarityTypeEnum.ONE:
								case RarityTypeEnum.TWO:
									_listRewardItem.Add(new RewardItem (14, item.Num, GameDefine.REWARD_UNIT_MONSTER, " "));
									break;
								case RarityTypeEnum.THREE:
									_listRewardItem.Add(new RewardItem (13, item.Num, GameDefine.REWARD_UNIT_MONSTER, " "));
									break;
								default:
									_listRewardItem.Add(new RewardItem (15, item.Num, GameDefine.REWARD_UNIT_MONSTER, " "));
									break;
								}
							}
						}
						if ((masterGameReward.JewelList != null) && (masterGameReward.JewelList.Count > 0))
						{
							foreach(var item in masterGameReward.JewelList)
							{
								if (_listRewardItem.Count == 3 ) {
									break;
								}

								// Jewels are looked up as MasterSkill records by item.Id and
								// mapped the same way: 4, 5 or 6 by rarity. The record must exist.
								var skillNeedFeed = CRUDFactory.GetCRUDByModel<MasterSkill>().FindById(item.Id);

								switch (skillNeedFeed.RarityType) {
								case RarityTypeEnum.ONE:
								case RarityTypeEnum.TWO:
									_listRewardItem.Add (new RewardItem (4, item.Num, GameDefine.REWARD_UNIT_DIAMOND_JEWEL_MATERIAL, " "));
									break;
								case RarityTypeEnum.THREE:
									_listRewardItem.Add (new RewardItem (5, item.Num, GameDefine.REWARD_UNIT_DIAMOND_JEWEL_MATERIAL, " "));
									break;
								default:
									_listRewardItem.Add (new RewardItem (6, item.Num, GameDefine.REWARD_UNIT_DIAMOND_JEWEL_MATERIAL, " "));
									break;
								}
							}
						}
                        if ((masterGameReward.MaterialList != null) && (masterGameReward.MaterialList.Count > 0)
                            && _listRewardItem.Count < 3)
                        {
                            foreach (var item in masterGameReward.MaterialList)
                            {
                                if (_listRewardItem.Count == 3)
                                {
                                    break;
                                }
                                // The image name is built from TextureManager.PREFIX, "MAT_" and
                                // the material Id. Since it is not " ", the item is marked as
                                // having an icon.
                                _listRewardItem.Add(new RewardItem(-1, item.Num, GameDefine.REWARD_UNIT_DIAMOND_JEWEL_MATERIAL, TextureManager.PREFIX + "MAT_" + item.Id));
                            }

                        }
                        if ((masterGameReward.QuestTicketList != null) && (masterGameReward.QuestTicketList.Count > 0)
                               && _listRewardItem.Count < 3)
                        {
                            foreach (var item in masterGameReward.QuestTicketList)
                            {
                                if(_listRewardItem.Count == 3)
                                {
                                    break;
                                }

                                // One entry per ticket list element, each using that element's Num
                                // as the amount.
                                RewardItem rewardItemQuestTicket = new RewardItem(16, item.Num, GameDefine.REWARD_UNIT_TICKET_RAREMEDAL, " ");
                                _listRewardItem.Add(rewardItemQuestTicket);
                                
                            }
                        }
                        // The single-value rewards from here on are each added only when the value
                        // is positive and fewer than three items exist.
                        if ((masterGameReward.ArenaMedal > 0 && _listRewardItem.Count < 3))
                        {
                            RewardItem rewardItemArenaMedal = new RewardItem(25, masterGameReward.ArenaMedal, GameDefine.REWARD_UNIT_TICKET_RAREMEDAL, " ");
                            _listRewardItem.Add(rewardItemArenaMedal);
                                             
                        }
                        if ((masterGameReward.RareMedal > 0) && (_listRewardItem.Count < 3))
                        {
                            RewardItem rewardItemRareMedal = new RewardItem(2, masterGameReward.RareMedal, GameDefine.REWARD_UNIT_TICKET_RAREMEDAL, " ");
                            _listRewardItem.Add(rewardItemRareMedal);            
                        }
                        if ((masterGameReward.ArenaBoostItem > 0) && (_listRewardItem.Count < 3))
                        {
                            RewardItem rewardItemArenaboost = new RewardItem(26, masterGameReward.ArenaBoostItem, GameDefine.DIAMOND_UNIT, " ");
                            _listRewardItem.Add(rewardItemArenaboost);
                        }
                        if ((masterGameReward.FriendPoint > 0) && (_listRewardItem.Count < 3))
						{
							RewardItem rewardItemFriendPoint = new RewardItem(9, masterGameReward.FriendPoint, "FB", " ");
							_listRewardItem.Add(rewardItemFriendPoint);                                                                                                         
                        }
                        if ((masterGameReward.Gold > 0) && (_listRewardItem.Count < 3))
						{
							RewardItem rewardItemSilver = new RewardItem(0, masterGameReward.Gold, "G", " ");
							_listRewardItem.Add(rewardItemSilver);

						}
                        if ((masterGameReward.EvraRioPoint > 0) && (_listRewardItem.Count < 3))
						{
							RewardItem rewardItemTicket = new RewardItem(3, masterGameReward.EvraRioPoint, "WP", " ");
							_listRewardItem.Add(rewardItemTicket);

						}
                        if ((masterGameReward.StaminaAdd > 0 && _listRewardItem.Count < 3))
						{
							// Stamina uses an empty unit string rather than a GameDefine unit.
							RewardItem rewardItemStaminaPoint = new RewardItem(35, masterGameReward.StaminaAdd, string.Empty, " ");
							_listRewardItem.Add(rewardItemStaminaPoint);
						}
						if ((masterGameReward.HeroesChallengeMedal > 0) && (_listRewardItem.Count < 3))
						{
							RewardItem rewardItemAgilityChallengeMedal = new RewardItem(36, masterGameReward.HeroesChallengeMedal, GameDefine.REWARD_UNIT_TICKET_RAREMEDAL, " ");
							_listRewardItem.Add(rewardItemAgilityChallengeMedal);
						}
						if ((masterGameReward.HeroesChallengeResetMedicine > 0) && (_listRewardItem.Count < 3))
						{
							RewardItem rewardItemAgilityChallengeResetMedicine = new RewardItem(37, masterGameReward.HeroesChallengeResetMedicine, GameDefine.DIAMOND_UNIT, " ");
							_listRewardItem.Add(rewardItemAgilityChallengeResetMedicine);
						}
                        if (!string.IsNullOrEmpty(masterGameReward.ShougoId))
                        {
                            // The ShougoId and StampId entries skip the count check, so together
                            // they can take the list from three to five items.
                            _listRewardItem.Add (new RewardItem (21, 0, string.Empty, " "));
						}
						if(!string.IsNullOrEmpty(masterGameReward.StampId)){
                            _listRewardItem.Add (new RewardItem (23, 0, string.Empty, " "));
						}
                        if ((masterGameReward.MasterTicketGacha!= null) &&(masterGameReward.MasterTicketGacha.Count > 0)
                        && (_listRewardItem.Count < 3))
                        {
                            foreach (var item in masterGameReward.MasterTicketGacha)
                            {
                                if (_listRewardItem.Count == 3 )                                
                                {
                                    break;
                                }
                                else
                                {
                                    // Each gacha ticket element adds one entry with amount 1 while
                                    // there is room.
                                    _listRewardItem.Add (new RewardItem (38, 1, GameDefine.REWARD_UNIT_TICKET_RAREMEDAL, " "));
                                }                                
                            }
                        }
                        if((masterGameReward.MasterSelectTicket != null) &&(masterGameReward.MasterSelectTicket.Count > 0) 
                        && (_listRewardItem.Count < 3))
                        {
                            foreach(var item in masterGameReward.MasterSelectTicket)
                            {
                                if(_listRewardItem.Count ==3)
                                {
                                    break;
                                }
                                else
                                {
                                    // The element's ImageId becomes the image, so isHaveIcon is
                                    // set unless ImageId is exactly " ".
                                    _listRewardItem.Add(new RewardItem(-1, 1,GameDefine.REWARD_SELECT_TICKET_RAREMEDAL,item.ImageId));
                                }
                            }
                        }
					}
				}
				return _listRewardItem;
			}

		}

        public void ResetRef()
        {
            // After this, the next access to each property looks up or rebuilds its value again.
            _listRewardItem = null;
            _masterMission = null;
            _masterGameReward = null;
            _subMissionList = null;
        }
    }

    /// <summary>
    /// A display entry for one reward. RewardItemType is both the category code set by
    /// ListRewardItem and the sprite index used by IconItem.
    /// </summary>
    public class RewardItem
    {
        public RewardItem(int type, int amo, string unit, string image = " ")
        {
            RewardItemType = type;
            AmmoItem = amo;
            ImageID = image;
            Unit = unit;
            // string != compares by value. Any image other than a single space sets isHaveIcon,
            // including an empty string or null.
            if (image !=  " ")
            {
                isHaveIcon = true;
            }
            
        }
        public int RewardItemType { get; set; }
        public int AmmoItem { get; set; }  
        public string ImageID { get; set; }
        public string Unit { get; set; }
        public string IconItem
        {
            get
            {
                // Example: type 25 gives "<sprite=25>".
                return (string.Format("<sprite={0}>", RewardItemType));
            }
           
        }
        public bool isHaveIcon;
       
        public bool IsShowIconShougou
        {
            get
            {
                // 21 and 23 are the codes ListRewardItem uses for the ShougoId and StampId
                // entries.
                if (RewardItemType == 21 || RewardItemType == 23)
                {
                    return true;
                }
                return false;
            }
        }

    }
}
