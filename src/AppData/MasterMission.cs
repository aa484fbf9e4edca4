/*
 * Holds one mission record from master data and the lookups built on it. Deserialize hands a
 * MiniJSON dictionary to ParseObject, which overwrites every value property; a missing key gives
 * an empty string, 0, false or the enum default. Serialize does not rebuild JSON from the
 * properties; it asks the MasterMission CRUD for the stored form by Id. The reference properties
 * look up linked records through CRUDFactory on first read and cache them in private fields, and
 * ResetRef clears most of those caches. The Remain properties choose an end time from MissionType
 * and ConditionType and convert it with TimeHelper, and the nested classes turn list entries into
 * objects and back into dictionaries.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System.Collections.Generic;
using System;
using System.Linq;
using MiniJSON;
using Battle;
namespace AppData
{
    /// <summary>
    /// Every value property is filled only by ParseObject, so an instance that never went through
    /// Deserialize keeps null strings and lists, apart from the end-image field, which starts
    /// empty.
    /// </summary>
    public class MasterMission : JsonSerializer
    {
        /// <summary>
        /// Backing field for PopupEndImageId. It starts empty instead of null, so the getter's
        /// IsNullOrEmpty check treats an unparsed instance the same as a record whose key was
        /// missing.
        /// </summary>
        private string _popupEndImageId = string.Empty;
        #region Propertys
        public string Id { get; set; }
        /// <summary>
        /// Key used by the MasterMissionGroup property to find the parent group; an empty value
        /// means that lookup finds nothing.
        /// </summary>
        public string MissionGroupId { get; private set; }
        public string Title { get; set; }
        public string Description { get; private set; }
        public SubTypeEnum SubType { get; set; }
        public MissionTypeEnum MissionType { get; set; }

        //mission start時刻
        public long StartDate { get; private set; }
        //mission end時刻
        public long EndDate { get; private set; }
        /// <summary>
        /// Filled from day_of_week_type_list by GetListEnum.
        /// </summary>
        public List<DayOfWeekTypeEnum> DayOfWeekTypeList { get; private set; }
        public MissionConditionTypeEnum ConditionType { get; set; }
        public bool IsReplay { get; set; }

        //single
        public string StageId { get; private set; }
        //multiple
        public List<CommonObj.Item> StageList { get; set; }
        // villageとstageは排他で判定する。しかし、将来、villageと同じStageが出てくるかもしれないため別途Typeを持つ。
        public AreaTypeEnum AreaType { get; set; }
        public DifficultTypeEnum DifficultType { get; set; } //NORMAL_HARD_EASYは誰も使っていない
        public List<DifficultTypeEnum> DifficultTypeList { get; set; } //初期では既にこの変数に値が入ってる
        public MultiRoleTypeEnum MultiRoleType { get; set; }
        public ResultTypeEnum ResultType { get; set; }
        public PvPType PvPType { get; set; }
        public PvpModeType PvpModeType { get; set; }
        public List<CommonObj.Item> MonsterList { get; set; }
        public List<CommonObj.Item> SkillList { get; set; }
        public List<CommonObj.Item> AreaList { get; set; }
        /// <summary>
        /// Holds only ids. MasterMissions turns them into full MasterMission records.
        /// </summary>
        public List<Mission> MissionList { get; set; }
        //Mission with subtype MISSION_SUB(mission for condition of mission with subtype MISSION_MAIN)
        public List<CommonObj.Item> MissionSubList { get; set; }
        //Enable in some conditon type, don't have publish to user
        public int ConditionValue { get; set; }
        public int ConditionTime { get; set; } //Counter condition time, not use

        public ButtonActionTypeEnum ButtonActionType { get; private set; }
        //Screen will redirect (status screen/gacha/shop/ not ready)
        public SceneTypeEnum SceneType { get; private set; }
        public PageType PageType { get; private set; }
        public List<Message> MessageList { get; private set; }
        public List<RedirectUrl> RedirectUrlList { get; private set; }
        public bool IsShowButtonLink { get; private set; }
        //For Screen
        public string StageLinkId { get; private set; }
        public string MonsterLinkId { get; private set; }
        public LinkMode LinkMode { get; private set; }
        public LinkMissionType LinkMissionType { get; private set; }
        public string RewardImageId { get; private set; } //Priority at MasterGameReward
        public string RewardAnimationId { get; private set; }
        public string RewardDescription { get; private set; }
        public string RewardId { get; private set; }
        public int Priority { get; private set; }
        public string PopupStartTitle { get; private set; } //Priority at MasterMissionGroup
        public string PopupStartContent { get; private set; } //Priority at MasterMissionGroup
        public string PopupStartImageId { get; private set; } //Priority at MasterMissionGroup
        public string PopupStartButtonContent { get; private set; } //Priority at MasterMissionGroup
        /// <summary>
        /// Cache for MonsterIds. ResetRef clears it so the next read projects MonsterList again.
        /// </summary>
        private List<string> _monsterIds;
        /// <summary>
        /// For the mission whose Id equals GameDefine.MISSION_VER2_11, the end image depends on the
        /// player's initial monster. The getter calls GetEndImage again on every read while the
        /// stored value is still empty. A result that was empty at parse time, for example because
        /// no UserInfo existed yet, is therefore retried later. For any other Id the getter returns
        /// what ParseObject stored.
        /// </summary>
        public string PopupEndImageId
        {
            get
            {
                if(Id == GameDefine.MISSION_VER2_11 &&
                   string.IsNullOrEmpty(_popupEndImageId))
                    _popupEndImageId = GetEndImage();
                
                // Once a non-empty image id is stored it is kept. Later changes to the user's
                // initial monster do not update it unless ParseObject runs again.
                return _popupEndImageId;
            }
            private set
            {
                _popupEndImageId = value;
            }
        }
        public string PopupEndAnimationId { get; private set; }
        public string StartTime { get; private set; } //yyyy/mm/dd/hh:mm:ss -> convert to unixTime
        public string EndTime { get; private set; }
        public DeviceTypeEnum DeviceType { get; set; }
        //Master data below fill in MasterMissionGroup
        public string SeasonId { get; private set; }
        public bool IsNewbieGuildMission { get; private set; }
        public bool IsMissionForComeBackUser { get; private set; }

        public string PopupFireImageId { get; private set; }
        public string PopupWaterImageId { get; private set; }
        public string PopupTreeImageId { get; private set; }
        public string PopupLightImageId { get; private set; }
        public string PopupDarkImageId { get; private set; }
        public string ConditionText { get; private set; }


        //Gacha情報
        public BatchTypeEnum GachaBatchType { get; private set; }
        public string GachaId { get; private set; }
        public string SpecialGachaId { get; private set; }
        public string CampaignGachaId { get; private set; }
        public string OneTimeGachaId { get; private set; }

        public string PassBonusId { get; private set; }

        #endregion
        #region Interface
        /// <summary>
        /// Id is already a string, so this returns it as stored.
        /// </summary>
        public string GetId()
        {
            return Id.ToString();
        }

        /// <summary>
        /// The output is fetched by Id alone through the CRUD layer's GetSerializeFromDB, not built
        /// from this object's current property values.
        /// </summary>
        public string Serialize()
        {
            return CRUDFactory.GetCRUDByModel<MasterMission>().GetSerializeFromDB(Id);
        }
        /// <summary>
        /// ParseObject ignores a null dictionary, so passing null leaves every property as it was.
        /// </summary>
        public void Deserialize(Dictionary<string, object> dict)
        {
            ParseObject(dict);
        }
        /// <summary>
        /// If the parsed JSON is not an object, the as cast gives null and the instance is left
        /// unchanged.
        /// </summary>
        public void Deserialize(string json)
        {
            Dictionary<string, object> dict = MiniJSON.Json.Deserialize(json) as Dictionary<string, object>;
            if (dict != null)
                ParseObject(dict);
        }
        #endregion
        #region private-methods

        /// <summary>
        /// Overwrites the value properties from the dictionary. It does not clear the lazy
        /// reference caches, so after reparsing an existing instance, call ResetRef before reading
        /// MasterStage, MasterGameReward, MasterMissions, MasterMissionGroup or MonsterIds.
        /// </summary>
        private void ParseObject(Dictionary<string, object> data)
        {
            if (data != null)
            {
                //①マスター系を配列　⇒　⑤
                //②ユーザー系(下記以外)にStatusを付与しDictonaryに含めてる
                //Statusが違えば結合しないので再利用しないようListを分けている
                //　④ユーザー系にStatusを付与しDictonaryに含めていない　⇒　③

                //①
                Id = JsonParser.GetString(data, "id", string.Empty);
                // MissionGroupId is read here and is used later by the MasterMissionGroup lookup.
                MissionGroupId = JsonParser.GetString(data, "mission_group_id", string.Empty);
                Title = JsonParser.GetString(data, "title", string.Empty);
                Description = JsonParser.GetString(data, "description", string.Empty);
                MissionType = JsonParser.ParseEnumDefault<MissionTypeEnum>(JsonParser.GetString(data, "mission_type", string.Empty));
                // StartDate and EndDate are numeric and default to 0. The Remain properties treat
                // EndDate > 0 as set in the weekly branch, and pass EndDate straight to TimeHelper
                // in the event branch.
                StartDate = JsonParser.GetLong(data, "start_date", 0);
                EndDate = JsonParser.GetLong(data, "end_date", 0);
                DayOfWeekTypeList = JsonParser.GetListEnum<DayOfWeekTypeEnum>(data, "day_of_week_type_list");
                ConditionType = JsonParser.ParseEnumDefault<MissionConditionTypeEnum>(JsonParser.GetString(data, "condition_type", string.Empty));
                IsReplay = JsonParser.GetBool(data, "is_replay", false);

                StageId = JsonParser.GetString(data, "stage_id", string.Empty);
                StageList = CommonObj.Item.ParseList(JsonParser.GetListDict(data, "stage_list")); //should not use this key anymore
                AreaType = JsonParser.ParseEnumDefault<AreaTypeEnum>(JsonParser.GetString(data, "area_type", string.Empty));
                DifficultType = JsonParser.ParseEnumDefault<DifficultTypeEnum>(JsonParser.GetString(data, "difficult_type", string.Empty));
                
                // If the JSON list is empty, the single DifficultType takes its place. For
                // example, difficult_type HARD with no difficult_type_list gives [HARD]. If
                // difficult_type is NONE, the list stays empty.
                DifficultTypeList = JsonParser.GetListEnum<DifficultTypeEnum>(data, "difficult_type_list");
                if(DifficultTypeList.Count == 0 && DifficultType != DifficultTypeEnum.NONE)
                    DifficultTypeList.Add(DifficultType);
                
                MultiRoleType = JsonParser.ParseEnumDefault<MultiRoleTypeEnum>(JsonParser.GetString(data, "multi_role_type", string.Empty));
                ResultType = JsonParser.ParseEnumDefault<ResultTypeEnum>(JsonParser.GetString(data, "result_type", string.Empty));
                this.PvPType = JsonParser.ParseEnumDefault<PvPType>(JsonParser.GetString(data, "pvp_type", string.Empty));
                this.PvpModeType = JsonParser.ParseEnumDefault<PvpModeType>(JsonParser.GetString(data, "pvp_mode_type", string.Empty));
                MonsterList = CommonObj.Item.ParseList(JsonParser.GetListDict(data, "monster_list"));
                SkillList = CommonObj.Item.ParseList(JsonParser.GetListDict(data, "skill_list"));
                // Only ids are parsed here. The MasterMissions property resolves them later
                // against all stored missions.
                MissionList = Mission.ParseList(JsonParser.GetListDict(data, "mission_list"));
                AreaList = CommonObj.Item.ParseList(JsonParser.GetListDict(data, "area_list"));

                // ConditionValue and ConditionTime default to 0 when their keys are absent.
                ConditionValue = JsonParser.GetInt(data, "condition_value", 0);
                ConditionTime = JsonParser.GetInt(data, "condition_time", 0);

                ButtonActionType = JsonParser.ParseEnumDefault<ButtonActionTypeEnum>(JsonParser.GetString(data, "button_action_type", string.Empty));
                SceneType = JsonParser.ParseEnumDefault<SceneTypeEnum>(JsonParser.GetString(data, "scene_type", string.Empty));
                PageType = JsonParser.ParseEnumDefault<PageType>(JsonParser.GetString(data, "page_type", string.Empty));
                // GetRandomMessage draws from this list, filtered by each message's
                // SocialTypeEnum.
                MessageList = Message.ParseList(JsonParser.GetListDict(data, "message_list"));
                RedirectUrlList = RedirectUrl.ParseList(JsonParser.GetListDict(data, "redirect_url_list"));

                
                IsShowButtonLink = JsonParser.GetBool(data, "is_show_button_link", false);
                // Link mode is read from the key link_mode_type, which is named differently from
                // the property.
                this.LinkMode = JsonParser.ParseEnumDefault<LinkMode>(JsonParser.GetString(data, "link_mode_type", string.Empty));
                this.LinkMissionType = JsonParser.ParseEnumDefault<LinkMissionType>(JsonParser.GetString(data, "link_mission_type", string.Empty));
                StageLinkId = JsonParser.GetString(data, "stage_link_id", string.Empty);
                MonsterLinkId = JsonParser.GetString(data, "monster_link_id", string.Empty);

                RewardImageId = JsonParser.GetString(data, "reward_image_id", string.Empty);
                RewardAnimationId = JsonParser.GetString(data, "reward_animation_id", string.Empty);
                RewardDescription = JsonParser.GetString(data, "reward_description", string.Empty);
                RewardId = JsonParser.GetString(data, "reward_id", string.Empty);
                Priority = JsonParser.GetInt(data, "priority", 0);

                PopupStartTitle = JsonParser.GetString(data, "popup_start_title", string.Empty);
                PopupStartContent = JsonParser.GetString(data, "popup_start_content", string.Empty);
                PopupStartImageId = JsonParser.GetString(data, "popup_start_image_id", string.Empty);
                PopupStartButtonContent = JsonParser.GetString(data, "popup_start_button_content", string.Empty);
                // The private setter stores the raw JSON value first. For the special mission id
                // it is then replaced by the GetEndImage result, so the JSON value for that id is
                // discarded even when the computed one is empty.
                PopupEndImageId = JsonParser.GetString(data, "popup_end_image_id", string.Empty);

                // This check depends on Id having been parsed at the top of this method; reading
                // Id after this point would leave the special case unmatched.
                if (this.Id == GameDefine.MISSION_VER2_11)
                    PopupEndImageId = GetEndImage();
                
                PopupEndAnimationId = JsonParser.GetString(data, "popup_end_animation_id", string.Empty);

                StartTime = JsonParser.GetString(data, "start_time", string.Empty);
                EndTime = JsonParser.GetString(data, "end_time", string.Empty);

                // This is the only enum here parsed with an explicit fallback. It uses
                // DeviceTypeEnum.ALL instead of the ParseEnumDefault result used for the other
                // enums.
                DeviceType = JsonParser.ParseEnum<DeviceTypeEnum>(JsonParser.GetString(data, "device_type", string.Empty), DeviceTypeEnum.ALL);

                SubType = JsonParser.ParseEnumDefault<SubTypeEnum>(JsonParser.GetString(data, "sub_type", string.Empty));
                // Holds the ids of SUB missions. MainMission searches these lists in MAIN missions
                // to find the parent of a SUB mission.
                MissionSubList = CommonObj.Item.ParseList(JsonParser.GetListDict(data, "mission_sub_list"));
                AreaList = CommonObj.Item.ParseList(JsonParser.GetListDict(data, "area_list"));

                PopupFireImageId = JsonParser.GetString(data, "popup_fire_image_id", string.Empty);
                PopupWaterImageId = JsonParser.GetString(data, "popup_water_image_id", string.Empty);
                PopupTreeImageId = JsonParser.GetString(data, "popup_tree_image_id", string.Empty);
                PopupLightImageId = JsonParser.GetString(data, "popup_light_image_id", string.Empty);
                PopupDarkImageId = JsonParser.GetString(data, "popup_dark_image_id", string.Empty);
                ConditionText = JsonParser.GetString(data, "condition_text", string.Empty);

                //Master below fill in MasterMissionGroup
                SeasonId = JsonParser.GetString(data, "season_id", string.Empty);
                IsNewbieGuildMission = JsonParser.GetBool(data, "is_newbie_guild_mission", false);

                //For Gacha
                GachaBatchType = JsonParser.ParseEnumDefault<BatchTypeEnum>(JsonParser.GetString(data, "gacha_batch_type", string.Empty));
                GachaId = JsonParser.GetString(data, "gacha_id", string.Empty);
                SpecialGachaId = JsonParser.GetString(data, "special_gacha_id", string.Empty);
                CampaignGachaId = JsonParser.GetString(data, "campaign_gacha_id", string.Empty);
                OneTimeGachaId = JsonParser.GetString(data, "one_time_gacha_id", string.Empty);

                //For pass
                PassBonusId = JsonParser.GetString(data, "pass_bonus_id", string.Empty);

                IsMissionForComeBackUser = JsonParser.GetBool(data, "is_mission_for_come_back_user", false);
            }
        }
        
        /// <summary>
        /// Picks the end image by the element attribute of the user's initial monster. It reads the
        /// single UserInfo from FindOne, follows InitUserMonster to its MasterMonster, and takes
        /// the matching image id from the PushMissionResource config. For example, a WATER initial
        /// monster gives pmr.PopupWaterImageId. If the user, monster, master monster or config is
        /// missing, or the attribute is not one of the five cases, the result is an empty string.
        /// </summary>
        private string GetEndImage()
        {
            string endImageId = string.Empty;
            // Because of this guard, the method returns empty for every other mission id, even
            // when it is called directly.
            if(this.Id == GameDefine.MISSION_VER2_11)
            {
                //selected monster
                UserInfo userInfo = CRUDFactory.GetCRUDByModel<UserInfo>().FindOne();
                if(userInfo != null)
                {
                    UserMonster userMonster = userInfo.InitUserMonster;
                    if(userMonster != null && userMonster.MasterMonster != null)
                    {
                        // The image ids come from the app-settings config, not from this mission's
                        // own PopupFireImageId to PopupDarkImageId fields.
                        PushMissionResource pmr = SF.Get<MasterAppSettingService>().GetConfig<PushMissionResource>();
                        if(pmr != null)
                        {
                            switch(userMonster.MasterMonster.AttributeType)
                            {
                                case AttributeTypeEnum.FIRE:
                                    endImageId = pmr.PopupFireImageId;
                                    break;
                                case AttributeTypeEnum.WATER:
                                    endImageId = pmr.PopupWaterImageId;
                                    break;
                                case AttributeTypeEnum.TREE:
                                    endImageId = pmr.PopupTreeImageId;
                                    break;
                                case AttributeTypeEnum.LIGHT:
                                    endImageId = pmr.PopupLightImageId;
                                    break;
                                case AttributeTypeEnum.DARK:
                                    endImageId = pmr.PopupDarkImageId;
                                    break;
                            }
                        }
                    }
                }
            }
            return endImageId;
        }
        #endregion
        #region ref
        private MasterMissionGroup _masterMissionGroup;
        /// <summary>
        /// The lookup by MissionGroupId runs once. If no group is found, a new empty
        /// MasterMissionGroup is cached instead, so callers never get null and the lookup is not
        /// repeated until ResetRef.
        /// </summary>
        public MasterMissionGroup MasterMissionGroup 
        {
            get
            {
                if (_masterMissionGroup == null)
                {
                    _masterMissionGroup = CRUDFactory.GetCRUDByModel<MasterMissionGroup>().FindById(MissionGroupId);
                    if (_masterMissionGroup == null)
                        _masterMissionGroup = new MasterMissionGroup();
                }
                return _masterMissionGroup;
            }
        }

        private List<MasterMission> _masterMissions;
        /// <summary>
        /// Keeps the stored missions whose Id appears in MissionList. The result follows GetListAll
        /// order, not MissionList order, and ids with no stored record are dropped. ToList
        /// materializes the result at once, and the list is cached even when empty until ResetRef
        /// clears it.
        /// </summary>
        public List<MasterMission> MasterMissions
        {
            get
            {
                if (_masterMissions == null)
                {
                    // Any is evaluated against MissionList for every stored mission, so the cost
                    // grows with the number of stored missions times the length of MissionList.
                    IEnumerable<MasterMission> fetchMissions = CRUDFactory.GetCRUDByModel<MasterMission>().GetListAll().Where(o => MissionList.Any(x => x.Id == o.Id));
                    _masterMissions = fetchMissions.ToList();
                }
                return _masterMissions;
            }
        }
        private MasterGameReward _masterGameReward;
        /// <summary>
        /// Looks up the reward by RewardId. A null result is not cached, so a missing reward is
        /// looked up again on every read.
        /// </summary>
        public MasterGameReward MasterGameReward
        {
            get
            {
                if(_masterGameReward == null)
                    _masterGameReward = CRUDFactory.GetCRUDByModel<MasterGameReward>().FindById(RewardId);
                return _masterGameReward;
            }
        }
        private MasterStage _masterStage;
        /// <summary>
        /// The stage is fetched only for QUEST_CLEAR missions; other condition types get null. The
        /// condition check only controls the fetch: once a stage is cached, it is returned even if
        /// ConditionType is later changed through its public setter.
        /// </summary>
        public MasterStage MasterStage
        {
            get
            {
                if(ConditionType == MissionConditionTypeEnum.QUEST_CLEAR && _masterStage == null)
                    _masterStage = CRUDFactory.GetCRUDByModel<MasterStage>().FindById(StageId);
                return _masterStage;
            }
        }
        private MasterMission _mainMission;
        /// <summary>
        /// For a SUB mission, this scans every stored mission for the first MAIN whose
        /// MissionSubList contains this Id. Any other SubType returns the mission itself. If no
        /// parent is found, the result is null and the scan repeats on the next read. ResetRef does
        /// not clear this cache.
        /// </summary>
        public MasterMission MainMission
        {
            get{
                if (_mainMission == null)
                {
                    if (this.SubType == SubTypeEnum.SUB) {
                        _mainMission = CRUDFactory.GetCRUDByModel<MasterMission>().GetListAll().FirstOrDefault(s => s.SubType == SubTypeEnum.MAIN && s.MissionSubList.Any(m => m.Id == this.Id));
                    } else {
                        _mainMission = this;
                    }
                }
                return _mainMission;
            }
        }
        #endregion
        /// <summary>
        /// Projects MonsterList to its ids on first read and caches the result. Reading it before
        /// ParseObject has set MonsterList fails, because MonsterList is still null.
        /// </summary>
        public List<string> MonsterIds {
            get {
                if (_monsterIds == null) {
                    _monsterIds = MonsterList.Select(s => s.Id).ToList();
                }
                return _monsterIds;
            }
        }

        /// <summary>
        /// Chooses an end time by mission kind. EVENT uses EndDate. DAILY uses the end of today, or
        /// the EndTime string when it is set. WEEKLY uses the earlier of EndDate and the end of the
        /// week. A PUSH mission with CLEAR_STAGE_ULTIMATE_EVENT_INIT uses the end of the user's
        /// initial special area. Any other case returns 0.
        /// </summary>
        public int RemainMinutes
        {
            get
            {
                // Checks run in order and the first matching MissionType returns, so a PUSH
                // mission reaches only the last branch.
                if(this.MissionType.Equals(MissionTypeEnum.EVENT_MISSION))
                {
                    return TimeHelper.RemainMinutes(this.EndDate);
                }

                //not use now
                if(this.MissionType.Equals(MissionTypeEnum.DAILY_MISSION))
                {
                    if(string.IsNullOrEmpty(this.EndTime))
                    {
                        // With no EndTime string, the end of the current day from TimeHelper sets
                        // the deadline.
                        long daliyTimeToEndDay = TimeHelper.TimeToEndDay();
                        return TimeHelper.RemainMinutes(daliyTimeToEndDay);
                    }
                    else
                    {
                        return TimeHelper.RemainMinutesByString(this.EndTime);
                    }
                    
                }

                //not use now
                if(this.MissionType.Equals(MissionTypeEnum.WEEKLY_MISSION))
                {
                    long weeklyTimeToEndWeek = TimeHelper.TimeToEndWeek();
                    // With week end W and EndDate E: if 0 < E ≤ W the result uses E, and if E is 0
                    // or later than W it uses W. For example, E = 0 falls back to W, so a weekly
                    // mission without a date counts down to the week's end.
                    if(this.EndDate > 0 && weeklyTimeToEndWeek >= this.EndDate)
                    {
                        return TimeHelper.RemainMinutes(this.EndDate);
                    }
                    else
                    {
                        return TimeHelper.RemainMinutes(weeklyTimeToEndWeek);
                    }
                }

                //This type push mission will send to other queue
                if (MissionType.Equals(MissionTypeEnum.PUSH_MISSION) && ConditionType == MissionConditionTypeEnum.CLEAR_STAGE_ULTIMATE_EVENT_INIT)
                {
                    // The area id comes from AreaService, and the deadline comes from the user's
                    // record for that area.
                    string areaId = SF.Get<AreaService>().GetInitSpecialArea();
                    UserArea userArea = SF.Get<AreaService>().GetUserArea(areaId);
                    // If the user has no record for the area, or its EndDate is 0, control falls
                    // through to the final return 0.
                    if (userArea != null && userArea.EndDate > 0)
                        return TimeHelper.RemainMinutes(userArea.EndDate);
                }

                return 0;
            }
        }
        /// <summary>
        /// Uses the same branch order and end-time choices as RemainMinutes, converted with
        /// TimeHelper's hour functions. Keep the two properties and RemainDays in step when a
        /// mission type is added.
        /// </summary>
        public int RemainHours
        {
            get
            {
                if(MissionType.Equals(MissionTypeEnum.EVENT_MISSION))
                {
                    return TimeHelper.RemainHours(this.EndDate);
                }

                //not use now
                if(this.MissionType.Equals(MissionTypeEnum.DAILY_MISSION))
                {
                    if(string.IsNullOrEmpty(this.EndTime))
                    {
                        long daliyTimeToEndDay = TimeHelper.TimeToEndDay();
                        return TimeHelper.RemainHours(daliyTimeToEndDay);
                    }
                    else
                    {
                        return TimeHelper.RemainHoursByString(this.EndTime);
                    }
                }

                //not use now
                if(MissionType.Equals(MissionTypeEnum.WEEKLY_MISSION))
                {
                    long weeklyTimeToEndWeek = TimeHelper.TimeToEndWeek();
                    if(this.EndDate > 0 && weeklyTimeToEndWeek >= this.EndDate)
                    {
                        return TimeHelper.RemainHours(this.EndDate);
                    }
                    else
                    {
                        return TimeHelper.RemainHours(weeklyTimeToEndWeek);
                    }
                }

                //This type push mission will send to other queue
                if (MissionType.Equals(MissionTypeEnum.PUSH_MISSION) && ConditionType == MissionConditionTypeEnum.CLEAR_STAGE_ULTIMATE_EVENT_INIT)
                {
                    string areaId = SF.Get<AreaService>().GetInitSpecialArea();
                    UserArea userArea = SF.Get<AreaService>().GetUserArea(areaId);
                    if (userArea != null && userArea.EndDate > 0)
                        return TimeHelper.RemainHours(userArea.EndDate);
                }

                return 0;
            }
        }
        /// <summary>
        /// Matches RemainMinutes branch by branch, except that DAILY always returns 0 days instead
        /// of measuring to the end of today.
        /// </summary>
        public int RemainDays
        {
            get
            {
                if(MissionType.Equals(MissionTypeEnum.EVENT_MISSION))
                {
                    return TimeHelper.RemainDays(this.EndDate);
                }
                
                //not use now
                if(MissionType.Equals(MissionTypeEnum.DAILY_MISSION))
                {
                    return 0;
                }
                
                //not use now
                if(MissionType.Equals(MissionTypeEnum.WEEKLY_MISSION))
                {
                    long weeklyTimeToEndWeek = TimeHelper.TimeToEndWeek();
                    if(this.EndDate > 0 && weeklyTimeToEndWeek >= this.EndDate)
                    {
                        return TimeHelper.RemainDays(this.EndDate);
                    }
                    else
                    {
                        return TimeHelper.RemainDays(weeklyTimeToEndWeek);
                    }
                }

                //This type push mission will send to other queue
                if(MissionType.Equals(MissionTypeEnum.PUSH_MISSION) && ConditionType == MissionConditionTypeEnum.CLEAR_STAGE_ULTIMATE_EVENT_INIT)
                {
                    string areaId = SF.Get<AreaService>().GetInitSpecialArea();
                    UserArea userArea = SF.Get<AreaService>().GetUserArea(areaId);
                    if (userArea != null && userArea.EndDate > 0)
                       return TimeHelper.RemainDays(userArea.EndDate);
                }

                return 0;
            }
        }

        /// <summary>
        /// Keeps the messages whose MessageType equals the requested type and returns the content
        /// of one picked by RandomElement. If nothing matches, the result is an empty string.
        /// </summary>
        public string GetRandomMessage(SocialTypeEnum messageType)
        {
            string messageContent = string.Empty;
            // MessageList is set only by ParseObject, so this must run after Deserialize.
            List<string> messages = MessageList.Where(s => s.MessageType == messageType).Select(s => s.MessageContent).ToList();
            if (messages.Any())
            {
                messageContent = messages.RandomElement();
            }
            return messageContent;
        }
        #region subclass
        /// <summary>
        /// 達成けつの場合は、MissionConditionTypeで見ていく。
        /// 中身がすべて固有の場合は、対象しか入っていないのでそこで変更する。
        /// 例）
        /// モンスターコレクション　⇒　指定された５体の達成数を記録
        /// ステージ最後まで　⇒　対象がひとつだけなので、コレクションで使用しているものを使用する
        /// </summary>
        public class Mission
        {
            /// <summary>
            /// The id is read from the "id" key. If the entry dictionary is null, Id stays null.
            /// </summary>
            public string Id { get; private set; }
            public Mission(Dictionary<string, object> data)
            {
                if (data != null)
                {
                    Id = JsonParser.GetString(data, "id", string.Empty);
                }
            }
            /// <summary>
            /// Each element must be a JSON object, because it is cast straight to a dictionary. The
            /// output keeps the input order.
            /// </summary>
            public static List<Mission> ParseList(List<object> list)
            {
                List<Mission> datas = new List<Mission>();
                foreach (object o in list)
                {
                    Dictionary<string, object> ditcData = (Dictionary<string, object>)o;
                    Mission mission = new Mission(ditcData);
                    datas.Add(mission);
                }
                return datas;
            }
            /// <summary>
            /// Writes back the same "id" key the constructor reads, so ToList(ParseList(x))
            /// rebuilds the id entries.
            /// </summary>
            public Dictionary<string, object> ToDict()
            {
                Dictionary<string, object> dict = new Dictionary<string, object>();
                dict.Add("id", Id);
                return dict;
            }
            public static List<object> ToList(List<Mission> list)
            {
                List<object> lst = new List<object>();
                foreach (var item in list)
                {
                    lst.Add(item.ToDict());
                }
                return lst;
            }
        }
        /// <summary>
        /// One share message, tagged with the social type that GetRandomMessage filters on.
        /// </summary>
        public class Message
        {
            public SocialTypeEnum MessageType { get; private set; }
            public string MessageContent { get; private set; }
            public Message(Dictionary<string, object> data)
            {
                if (data != null)
                {
                    // The type is read from message_content_type, and an unrecognized or missing
                    // value becomes the SocialTypeEnum default.
                    MessageType = JsonParser.ParseEnumDefault<SocialTypeEnum>(JsonParser.GetString(data, "message_content_type", string.Empty));
                    MessageContent = JsonParser.GetString(data, "message_content", string.Empty);
                }
            }
            public static List<Message> ParseList(List<object> list)
            {
                List<Message> datas = new List<Message>();
                foreach (object o in list)
                {
                    Dictionary<string, object> ditcData = (Dictionary<string, object>)o;
                    Message data = new Message(ditcData);
                    datas.Add(data);
                }
                return datas;
            }
            public Dictionary<string, object> ToDict()
            {
                Dictionary<string, object> dict = new Dictionary<string, object>();
                // The enum is written by name, so ParseEnumDefault in the constructor reads it
                // back to the same value.
                dict.Add("message_content_type", MessageType.ToString());
                dict.Add("message_content", MessageContent);
                return dict;
            }
            public static List<object> ToList(List<Message> list)
            {
                List<object> lst = new List<object>();
                foreach(var item in list)
                {
                    lst.Add(item.ToDict());
                }
                return lst;
            }
        }
        /// <summary>
        /// A URL paired with the device type it targets.
        /// </summary>
        public class RedirectUrl
        {
            public DeviceTypeEnum DeviceType { get; private set; }
            public string Url { get; private set; }
            public RedirectUrl(Dictionary<string, object> data)
            {
                if (data != null)
                {
                    // Unlike the mission's own DeviceType, a missing device_type here falls to the
                    // ParseEnumDefault result, not ALL.
                    DeviceType = JsonParser.ParseEnumDefault<DeviceTypeEnum>(JsonParser.GetString(data, "device_type", string.Empty));
                    Url = JsonParser.GetString(data, "url", string.Empty);
                }
            }
            public static List<RedirectUrl> ParseList(List<object> list)
            {
                List<RedirectUrl> datas = new List<RedirectUrl>();
                foreach (object o in list)
                {
                    Dictionary<string, object> ditcData = (Dictionary<string, object>)o;
                    RedirectUrl data = new RedirectUrl(ditcData);
                    datas.Add(data);
                }
                return datas;
            }
            public Dictionary<string, object> ToDict()
            {
                Dictionary<string, object> dict = new Dictionary<string, object>();
                dict.Add("device_type", DeviceType.ToString());
                dict.Add("url", Url);
                return dict;
            }
            public static List<object> ToList(List<RedirectUrl> list)
            {
                List<object> lst = new List<object>();
                foreach (var item in list)
                {
                    lst.Add(item.ToDict());
                }
                return lst;
            }
        }
        #endregion
        /// <summary>
        /// Not cached: each read queries MasterMonster by MonsterLinkId again, and it may return
        /// null when no monster matches.
        /// </summary>
        public MasterMonster GetMonsterLink 
        {
            get 
            {
                return CRUDFactory.GetCRUDByModel<MasterMonster>().FindById(MonsterLinkId);
            }
        }
        /// <summary>
        /// Clears the stage, reward, sub-mission, group and monster-id caches so the next read
        /// queries again. The main-mission cache and the end-image field are left as they are.
        /// </summary>
        public void ResetRef()
        {
            _masterStage = null;
            _masterGameReward = null;
            _masterMissions = null;
            _masterMissionGroup = null;
            _monsterIds = null;
        }
    }//End class
}
