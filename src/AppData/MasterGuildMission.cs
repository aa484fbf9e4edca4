/*
 * Describes one guild mission: its group, texts and schedule (dates, day times and weekdays), its
 * conditions on stages, areas, difficulty, results and PvP, its link targets, its reward and its
 * season. ParseObject fills the properties from a JSON object and turns the nested stage, mission
 * and sub-mission arrays into item and Mission lists. On first access, the reference properties
 * resolve ids through the CRUD store and cache the results, and ResetRef clears those caches. The
 * Remain properties compute the time left from MissionType: event missions use EndDate, daily
 * missions use EndTime or the end of the day, and weekly missions use the end of the week.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using MiniJSON;

namespace AppData
{
    public class MasterGuildMission : JsonSerializer
    {
        /// <summary>
        /// Cached lookups for the REFERENCE properties; each stays null until first access and goes
        /// back to null in ResetRef.
        /// </summary>
        MasterMissionGroup _masterMissionGroup;
        List<MasterGuildMission> _masterGuildMissions;
        MasterGameReward _masterGameReward;
        public MasterGuildMission()
        {
        }

        /// <summary>
        /// Id, Title and several condition fields have public setters, so code outside ParseObject
        /// can change them after parsing.
        /// </summary>
        public string Id { get; set; }
        public string MissionGroupId { get; private set; }
        public string Title { get; set; }
        public string Description { get; private set; }
        public SubTypeEnum SubType { get; set; }
        public MissionTypeEnum MissionType { get; set; }
        public long StartDate { get; private set; }
        public long EndDate { get; private set; }
        public string StartTime { get; private set; }
        public string EndTime { get; private set; }
        public List<DayOfWeekTypeEnum> DayOfWeekTypeList { get; private set; }
        public MissionConditionTypeEnum ConditionType { get; set; }
        public List<CommonObj.Item> StageList { get; set; }//List StageId
        public AreaTypeEnum AreaType { get; set; }
        public List<DifficultTypeEnum> DifficultTypeList { get; set; }
        public ResultTypeEnum ResultType { get; set; }
        public PvPType PvPType { get; set; }
        public PvpModeType PvpModeType { get; set; }
        public List<Mission> MissionList { get; set; }
        public List<CommonObj.Item> MissionSubList { get; set; }
        public int ConditionTime { get; set; }
        public bool IsShowButtonLink { get; private set; }
        public string StageLinkId { get; private set; }
        public string MonsterLinkId { get; private set; }
        public LinkMode LinkMode { get; private set; }
        public LinkMissionType LinkMissionType { get; private set; }
        public string RewardImageId { get; private set; }
        public string RewardDescription { get; private set; }
        public string RewardId { get; private set; }
        public int Priority { get; private set; }
        public string SeasonId { get; private set; }
        public DeviceTypeEnum DeviceType { get; set; }

        public string GetId()
        {
            return Id.ToString();
        }

        public string Serialize()
        {
            // Returns the CRUD layer's stored serialized form for this Id, not one built from the
            // properties of this instance.
            return CRUDFactory.GetCRUDByModel<MasterGuildMission>().GetSerializeFromDB(Id);
        }

        public void Deserialize(Dictionary<string, object> dict)
        {
            ParseObject(dict);
        }

        public void Deserialize(string json)
        {
            var dict = Json.Deserialize(json) as Dictionary<string, object>;
            // JSON that is not an object is dropped without error, and earlier values stay in
            // place.
            if (dict != null) ParseObject(dict);
        }

        void ParseObject(Dictionary<string, object> data)
        {
            if (data != null)
            {
                // Re-parsing overwrites every property but not the reference caches, so call
                // ResetRef afterwards if the ids may have changed.
                Id = JsonParser.GetString(data, "id");
                MissionGroupId = JsonParser.GetString(data, "mission_group_id");                
                Title = JsonParser.GetString(data, "title");
                Description = JsonParser.GetString(data, "description");
                MissionType = JsonParser.ParseEnumDefault<MissionTypeEnum>(JsonParser.GetString(data, "mission_type"));
                StartDate = JsonParser.GetLong(data, "start_date");
                EndDate = JsonParser.GetLong(data, "end_date");
                DayOfWeekTypeList = JsonParser.GetListEnum<DayOfWeekTypeEnum>(data, "day_of_week_type_list", null);
                ConditionType = JsonParser.ParseEnumDefault<MissionConditionTypeEnum>(JsonParser.GetString(data, "condition_type"));
                // The nested arrays are converted element by element; see Mission.ParseList for
                // what mission_list must contain.
                StageList = CommonObj.Item.ParseList(JsonParser.GetListDict(data, "stage_list"));
                AreaType = JsonParser.ParseEnumDefault<AreaTypeEnum>(JsonParser.GetString(data, "area_type"));
                DifficultTypeList = JsonParser.GetListEnum<DifficultTypeEnum>(data, "difficult_type_list", null);
                ResultType = JsonParser.ParseEnumDefault<ResultTypeEnum>(JsonParser.GetString(data, "result_type"));
                PvPType = JsonParser.ParseEnumDefault<PvPType>(JsonParser.GetString(data, "pvp_type"));
                PvpModeType = JsonParser.ParseEnumDefault<PvpModeType>(JsonParser.GetString(data, "pvp_mode_type"));
                // Each element of mission_list becomes a Mission that keeps only its id.
                MissionList = Mission.ParseList(JsonParser.GetListDict(data, "mission_list"));
                ConditionTime = JsonParser.GetInt(data, "condition_time");
                IsShowButtonLink = JsonParser.GetBool(data, "is_show_button_link");
                // LinkMode is read from the "link_mode_type" key.
                LinkMode = JsonParser.ParseEnumDefault<LinkMode>(JsonParser.GetString(data, "link_mode_type"));
                LinkMissionType = JsonParser.ParseEnumDefault<LinkMissionType>(JsonParser.GetString(data, "link_mission_type"));
                StageLinkId = JsonParser.GetString(data, "stage_link_id");
                MonsterLinkId = JsonParser.GetString(data, "monster_link_id");
                RewardImageId = JsonParser.GetString(data, "reward_image_id");
                RewardDescription = JsonParser.GetString(data, "reward_description");
                RewardId = JsonParser.GetString(data, "reward_id");
                Priority = JsonParser.GetInt(data, "priority");
                StartTime = JsonParser.GetString(data, "start_time");
                EndTime = JsonParser.GetString(data, "end_time");
                // DeviceType is the only enum read with ParseEnum and an explicit
                // DeviceTypeEnum.ALL argument; the other enums use ParseEnumDefault.
                DeviceType = JsonParser.ParseEnum(JsonParser.GetString(data, "device_type"), DeviceTypeEnum.ALL);
                SubType = JsonParser.ParseEnumDefault<SubTypeEnum>(JsonParser.GetString(data, "sub_type"));
                MissionSubList = CommonObj.Item.ParseList(JsonParser.GetListDict(data, "mission_sub_list"));
                SeasonId = JsonParser.GetString(data, "season_id");
            }
        }

        /// <summary>
        /// Holds one entry of mission_list and carries only an id; ToDict and ToList turn entries
        /// back into plain dictionaries that use the same "id" key.
        /// </summary>
        [Serializable]
        public class Mission
        {
            public Mission(Dictionary<string, object> data)
            {
                // A null dictionary gives a Mission whose Id stays null.
                if (data != null)
                {
                    Id = JsonParser.GetString(data, "id");
                }
            }

            public string Id { get; private set; }

            public static List<Mission> ParseList(List<object> list)
            {
                List<Mission> resultList = new List<Mission>();
                // The list must be non-null and hold only Dictionary<string, object> elements;
                // anything else makes the loop or the cast below throw.
                foreach (object obj in list)
                {
                    var mapData = (Dictionary<string, object>)obj;
                    Mission unlockRequirement = new Mission(mapData);
                    resultList.Add(unlockRequirement);
                }
                return resultList;
            }

            public Dictionary<string, object> ToDict()
            {
                Dictionary<string, object> dict = new Dictionary<string, object>();

                // Only the id is written, matching the single key the constructor reads, so
                // passing ToDict's result to the constructor rebuilds an equal Mission.
                dict["id"] = Id;


                return dict;
            }

            public static List<object> ToList(List<Mission> list)
            {
                List<object> dataList = new List<object>();
                foreach (Mission data in list)
                {
                    dataList.Add(data.ToDict());
                }
                return dataList;
            }

        }
        #region REFERENCE

        public MasterMissionGroup MasterMissionGroup
        {
            get
            {
                if(_masterMissionGroup == null)
                {
                    _masterMissionGroup = CRUDFactory.GetCRUDByModel<MasterMissionGroup>().FindById(MissionGroupId);
                    // If no group with MissionGroupId exists, an empty MasterMissionGroup is
                    // cached instead, so this property does not return null and the lookup is not
                    // retried until ResetRef.
                    if(_masterMissionGroup == null)
                    {
                        _masterMissionGroup = new MasterMissionGroup();
                    }
                }
                return _masterMissionGroup;
            }
        }

        public List<MasterGuildMission> MasterGuildMissions
        {
            get
            {
                if (_masterGuildMissions == null)
                {
                    // Keeps every MasterGuildMission record whose Id matches some entry of
                    // MissionList. The results follow GetListAll's order, and an id repeated in
                    // MissionList still yields one record. Example: MissionList ids {m2, m1} with
                    // records m1, m2, m3 in store order gives [m1, m2].
                    var lst = CRUDFactory.GetCRUDByModel<MasterGuildMission>().GetListAll().Where(o => MissionList.FirstOrDefault(x => x.Id == o.Id) != null && MissionList.FirstOrDefault(x => x.Id == o.Id).Id == o.Id);
                    _masterGuildMissions = lst.ToList();
                }
                return _masterGuildMissions;
            }
        }

        public MasterGameReward MasterGameReward
        {
            get
            {
                // A missing reward leaves the cache null, so every access repeats the lookup.
                if(_masterGameReward == null)
                {
                    _masterGameReward = CRUDFactory.GetCRUDByModel<MasterGameReward>().FindById(RewardId);
                }
                return _masterGameReward;
            }
        }

        public int RemainMinutes
        {
            get
            {
                // The deadline depends on MissionType: event missions count down to EndDate, daily
                // missions to EndTime if set or otherwise to the end of the day, and weekly
                // missions to the end of the week. Any other type gives 0.
                if (MissionType.Equals(MissionTypeEnum.EVENT_MISSION))
                {
                    return TimeHelper.RemainMinutes(EndDate);
                }
                else if (MissionType.Equals(MissionTypeEnum.DAILY_MISSION))
                {
                    // With no EndTime set, the end-of-day time from TimeHelper is used instead.
                    if (string.IsNullOrEmpty(EndTime))
                    {
                        long endTime = TimeHelper.TimeToEndDay();
                        return TimeHelper.RemainMinutes(endTime);
                    }
                    else
                        return TimeHelper.RemainMinutesByString(EndTime);
                }
                else if (MissionType.Equals(MissionTypeEnum.WEEKLY_MISSION))
                {
                    long endTime = TimeHelper.TimeToEndWeek();
                    return TimeHelper.RemainMinutes(endTime);
                }
                return 0;
            }
        }

        public int RemainHours
        {
            get
            {
                // Uses the same branches as RemainMinutes with TimeHelper's hour-based methods, so
                // any new mission type must be added to both.
                if (MissionType.Equals(MissionTypeEnum.EVENT_MISSION))
                {
                    return TimeHelper.RemainHours(EndDate);
                }
                else if (MissionType.Equals(MissionTypeEnum.DAILY_MISSION))
                {
                    if (string.IsNullOrEmpty(EndTime))
                    {
                        long endTime = TimeHelper.TimeToEndDay();
                        return TimeHelper.RemainHours(endTime);
                    }
                    else
                        return TimeHelper.RemainHoursByString(EndTime);
                }
                else if (MissionType.Equals(MissionTypeEnum.WEEKLY_MISSION))
                {
                    long endTime = TimeHelper.TimeToEndWeek();
                    return TimeHelper.RemainHours(endTime);
                }
                return 0;
            }
        }

        public int RemainDays
        {
            get
            {
                if (MissionType.Equals(MissionTypeEnum.EVENT_MISSION))
                {
                    return TimeHelper.RemainDays(EndDate);
                }
                else if (MissionType.Equals(MissionTypeEnum.DAILY_MISSION))
                {
                    // Daily missions always report 0 days, whatever their EndTime is.
                    return 0;
                }
                else if (MissionType.Equals(MissionTypeEnum.WEEKLY_MISSION))
                {
                    long endTime = TimeHelper.TimeToEndWeek();
                    return TimeHelper.RemainDays(endTime);
                }
                return 0;
            }
        }

        public MasterMonster GetMonsterLink
        {
            get
            {
                // Looks up the monster for MonsterLinkId on every access; the result is not
                // cached, and ResetRef does not touch it.
                return CRUDFactory.GetCRUDByModel<MasterMonster>().FindById(MonsterLinkId);
            }
        }
        #endregion

        #region Action

        /// <summary>
        ///     Reset All Ref
        /// </summary>
        public void ResetRef()
        {            
            // Clears all three cached references, so the next access reads them again using the
            // current ids.
            _masterGameReward = null;
            _masterGuildMissions = null;
            _masterMissionGroup = null;
        }

        #endregion
    }
}
