/*
 * Tracks challenge missions and their groups for a user. Master definitions are loaded once into
 * sorted caches. Event handlers such as CheckEquipRune or CheckTotalEffort pick the
 * not-yet-completed missions whose condition the event meets. CompleteMission then marks each one
 * COMPLETED, queues it for an animation and checks whether its group is now complete. Ids waiting
 * for that animation live in two in-memory lists mirrored as JSON arrays in user preferences.
 * Removing an id from a pending list runs the matching gift check, which moves a COMPLETED record
 * to DONE and sends its reward once the challenge-mission preference flag exists.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using AppData;
using BriteLix;

public class ChallengeMissionService : DomainService<UserChallengeMission>, IService
{
    CRUD<MasterChallengeMission>           _masterChallengeCrud;
    CRUD<MasterGroupChallengeMission>      _masterGroupChallengeCrud;
    CRUD<UserGroupChallengeMission>        _userGroupChallengeCrud;
    /// <summary>
    /// Sorted caches of master definitions, filled on first access and then reused without
    /// reloading.
    /// </summary>
    List<MasterGroupChallengeMission>      _lstGroupChallengeMissions;
    List<MasterChallengeMission>           _lstChallengeMissions;
    /// <summary>
    /// Ids whose completion animation is still pending; null until first read from preferences,
    /// then kept in step with the stored JSON by the Add and Remove methods.
    /// </summary>
    List<string>                           _lstPendingMissionsShowAni;
    List<string>                           _lstPendingGroupMissionsShowAni;

    /// <summary>
    /// Each lock guards one pending list and its preference key, so Add and Remove on the same list
    /// cannot interleave.
    /// </summary>
    readonly object _lockPendingMission = new object();
    readonly object _lockPendingGroupMission = new object();

    public ChallengeMissionService()
    {
        Init();
    }

    public void Init()
    {
        // _crud is the inherited store for user mission records; the other three serve master
        // missions, master groups and user group records.
        _crud = CRUDFactory.GetCRUDByModel<UserChallengeMission>();
        _masterChallengeCrud = CRUDFactory.GetCRUDByModel<MasterChallengeMission>();
        _masterGroupChallengeCrud = CRUDFactory.GetCRUDByModel<MasterGroupChallengeMission>();
        _userGroupChallengeCrud = CRUDFactory.GetCRUDByModel<UserGroupChallengeMission>();
    }

    /// <summary>
    /// Check whether challenge missions have been shown
    /// </summary>
    /// <returns></returns>
    public bool IsShownChallengeMission()
    {
        // Only the presence of the key counts; its stored value is never read, so any saved value
        // makes this return true.
        var userPreference = SF.Get<UserPreferenceService>().FindKey(GameDefine.IS_SHOW_CHALLENGE_MISSION);
        if (userPreference != null)
        {
            return true;
        }
        return false;
    }

    /// <summary>
    /// Get all group challenge missions
    /// </summary>
    /// <returns></returns>
    public List<MasterGroupChallengeMission> GetGroupChallengeMissions()
    {
        // Loaded once and ordered by ascending Priority; later changes to the master data are not
        // seen by this cache.
        if (_lstGroupChallengeMissions == null)
            _lstGroupChallengeMissions = _masterGroupChallengeCrud.GetListAll()
                .OrderBy(s => s.Priority)
                .ToList();

        return _lstGroupChallengeMissions;
    }

    /// <summary>
    /// Get all challenge missions
    /// </summary>
    /// <returns></returns>
    List<MasterChallengeMission> GetChallengeMissions()
    {
        if (_lstChallengeMissions == null)
        {
            // Missions with no group are dropped, and the version check, which does not depend on
            // the mission, keeps or drops all of them at once. Order is group priority first, then
            // mission priority, e.g. group 1 mission 3 comes before group 2 mission 1; every
            // first-incomplete lookup below relies on this order.
            _lstChallengeMissions = _masterChallengeCrud.GetListAll()
                .Where(s => s.MasterGroupChallengeMission != null && VersionControl.IsBetweenVersion(VersionControl.VERSION_2_2_0))
                .OrderBy(s => s.MasterGroupChallengeMission.Priority)
                .ThenBy(s => s.Priority)
                .ToList();
        }
        return _lstChallengeMissions;
    }

    public List<string> GetPendingMissionsShowAni()
    {
        if (_lstPendingMissionsShowAni == null)
        {
            // The preference holds a JSON array of id strings; an empty or missing value yields an
            // empty list, and the parsed list is cached so later calls return the same instance
            // that Add and Remove mutate.
            var json = SF.Get<UserPreferenceService>().GetString("PENDING_CHALLENGE_MISSION_SHOW_ANI", string.Empty);
            if (!string.IsNullOrEmpty(json))
            {
                _lstPendingMissionsShowAni = ((IList)MiniJSON.Json.Deserialize(json)).Cast<string>().ToList();
            }
            else
            {
                _lstPendingMissionsShowAni = new List<string>();
            }
        }
        return _lstPendingMissionsShowAni;
    }

    public void RemovePendingMissionsShowAni(string missionId)
    {
        // The work is passed to ThreadUtil.Run and serialized against AddPendingMissionsShowAni by
        // the shared lock.
        ThreadUtil.Run(() =>
        {
            lock (_lockPendingMission)
            {
                // Begin and Commit bracket the preference write and the gift check so they are
                // committed together, and the data sync is invoked only after Commit.
                StorageHelper.Begin(true);
                var missions = GetPendingMissionsShowAni();
                // Removes only the first occurrence; an id absent from the list leaves the
                // preference untouched.
                if (missions.Contains(missionId))
                {
                    missions.Remove(missionId);
                    var json = MiniJSON.Json.Serialize(missions);
                    SF.Get<UserPreferenceService>().SetString("PENDING_CHALLENGE_MISSION_SHOW_ANI", json);
                }
                // Runs even when the id was not pending, so a COMPLETED mission can still be
                // rewarded through this call.
                CheckSendGiftMission(missionId);
                StorageHelper.Commit(true);
                UserDataSyncService.InvokeIfNeeded();
            }
        });
    }

    void AddPendingMissionsShowAni(string missionId)
    {
        ThreadUtil.Run(() =>
        {
            lock (_lockPendingMission)
            {
                var missions = GetPendingMissionsShowAni();
                // Appends without checking for duplicates, then re-serializes and stores the whole
                // list.
                missions.Add(missionId);
                var json = MiniJSON.Json.Serialize(missions);
                SF.Get<UserPreferenceService>().SetString("PENDING_CHALLENGE_MISSION_SHOW_ANI", json);
            }
        });
    }

    public List<string> GetPendingGroupMissionsShowAni()
    {
        if (_lstPendingGroupMissionsShowAni == null)
        {
            var json = SF.Get<UserPreferenceService>().GetString("PENDING_GROUP_CHALLENGE_MISSION_SHOW_ANI", string.Empty);
            if (!string.IsNullOrEmpty(json))
                _lstPendingGroupMissionsShowAni = ((IList)MiniJSON.Json.Deserialize(json)).Cast<string>().ToList();
            else
                _lstPendingGroupMissionsShowAni = new List<string>();
        }
        return _lstPendingGroupMissionsShowAni;
    }

    public void RemovePendingGroupMissionsShowAni(string missionId)
    {
        // Same flow as RemovePendingMissionsShowAni, but for group ids, using the group lock and
        // the group gift check.
        ThreadUtil.Run(() =>
        {
            lock (_lockPendingGroupMission)
            {
                StorageHelper.Begin(true);
                var missions = GetPendingGroupMissionsShowAni();
                if (missions.Contains(missionId))
                {
                    missions.Remove(missionId);
                    var json = MiniJSON.Json.Serialize(missions);
                    SF.Get<UserPreferenceService>().SetString("PENDING_GROUP_CHALLENGE_MISSION_SHOW_ANI", json);
                }
                CheckSendGiftGroupMission(missionId);
                StorageHelper.Commit(true);
                UserDataSyncService.InvokeIfNeeded();
            }
        });
    }

    void AddPendingGroupMissionsShowAni(string missionId)
    {
        ThreadUtil.Run(() =>
        {
            lock (_lockPendingGroupMission)
            {
                var missions = GetPendingGroupMissionsShowAni();
                missions.Add(missionId);
                var json = MiniJSON.Json.Serialize(missions);
                SF.Get<UserPreferenceService>().SetString("PENDING_GROUP_CHALLENGE_MISSION_SHOW_ANI", json);
            }
        });
    }

    IEnumerable<MasterChallengeMission> GetNotCompleteMission()
    {
        // Lazy filter over the cached, ordered list; each enumeration rereads StatusType, so
        // callers that need a fixed set call ToList.
        return GetChallengeMissions()
            .Where(s => s.StatusType != MissionStatusTypeEnum.COMPLETED && s.StatusType != MissionStatusTypeEnum.DONE);
    }

    public MasterChallengeMission GetNextInCompleteMission()
    {
       // Returns null when every mission is COMPLETED or DONE.
       return GetNotCompleteMission().FirstOrDefault();
    }

    public MasterChallengeMission GetNextInCompleteMission(string groupId)
    {
        // First incomplete mission of the given group in priority order, or null when the group
        // has none left.
        return GetNotCompleteMission().FirstOrDefault(s => s.MasterGroupChallengeMission != null && s.MasterGroupChallengeMission.Id == groupId);
    }

    public MasterChallengeMission GetNextInCompleteMissionTrainingArena()
    {
        // Ids are checked in tiers. A tier is used only while its closing id (6, 9, 13 or 15) is
        // still incomplete, and then the first incomplete mission in cached order whose numeric id
        // falls in the tier's range is returned. Example: with incomplete ids 4, 6 and 8, the tier
        // up to 6 applies and returns 4 if it precedes 6 in the cached order; if 6 is done but 9
        // is not, the range 7 to 9 is searched.
        var missions = GetNotCompleteMission().ToList();
        if (missions.Any(s=>s.Id== "6"))
        {
            var mission = missions.FirstOrDefault(s=> s.Id.StringToInt() <= 6);
            if (mission != null)
                return mission;
        }
        if (missions.Any(s => s.Id == "9"))
        {
            var mission = missions.FirstOrDefault(s => s.Id.StringToInt() >= 7 && s.Id.StringToInt() <= 9);
            if (mission != null)
                return mission;
        }
        if (missions.Any(s => s.Id == "13"))
        {
            var mission = missions.FirstOrDefault(s => s.Id.StringToInt() >= 11 && s.Id.StringToInt() <= 13);
            if (mission != null)
                return mission;
        }
        if (missions.Any(s => s.Id == "15"))
        {
            var mission = missions.FirstOrDefault(s => s.Id.StringToInt() >= 14 && s.Id.StringToInt() <= 15);
            // The last tier returns its lookup even when null, and when none of the four closing
            // ids is incomplete the method returns null.
            return mission;
        }
        return null;
    }

    public MasterChallengeMission GetInCompleteMissionTrainingArena()
    {
        var missions = GetNotCompleteMission().ToList();
        // Returns the first still-incomplete mission among ids 6, 9, 13 and 15, checked in that
        // fixed order regardless of priority.
        var mission = missions.FirstOrDefault(s => s.Id == "6");
        if (mission != null)
            return mission;

        mission = missions.FirstOrDefault(s => s.Id == "9");
        if (mission != null)
            return mission;

        mission = missions.FirstOrDefault(s => s.Id == "13");
        if (mission != null)
            return mission;

        mission = missions.FirstOrDefault(s => s.Id == "15");
        return mission;
    }

    /// <summary>
    /// Runs after each mission completion. When the master group reports COMPLETED, the group is
    /// queued for animation and the user group record is set to COMPLETED. The gift is sent later
    /// by CheckSendGiftGroupMission, once the animation has been shown.
    /// </summary>
    void CheckCompleteGroupMission(string groupMissionId)
    {
        var groupMaster = _masterGroupChallengeCrud.FindById(groupMissionId);
        // Completion is read from the master group's own StatusType; when it is not COMPLETED
        // nothing changes.
        if (groupMaster != null && groupMaster.StatusType == MissionStatusTypeEnum.COMPLETED)
        {
            AddPendingGroupMissionsShowAni(groupMissionId);

            // May return a fresh NEW record when none is stored; it is set to COMPLETED and passed
            // to Update.
            var groupUserData = GetUserGroupChallengeMission(groupMissionId);
            groupUserData.StatusType = MissionStatusTypeEnum.COMPLETED;
            
            _userGroupChallengeCrud.Update(groupUserData);

            SF.Get<GuildService>().NotifyCompleteGroupChallenge(groupMissionId);
            var writer = new GroupChallengeMissionAction(groupMaster);
            writer.Write();
        }
    }

    void CheckSendGiftGroupMission(string groupMissionId)
    {
        var groupUserData = GetUserGroupChallengeMission(groupMissionId);
        bool isShown = IsShownChallengeMission();
        // Both conditions are required. A record that is only NEW, or any record while the
        // preference flag is absent, is left as is and can be rewarded by a later call.
        if (groupUserData.StatusType == MissionStatusTypeEnum.COMPLETED && isShown)
        {
            // Setting DONE before sending the gift means a repeat call fails the COMPLETED test
            // and sends nothing more.
            groupUserData.StatusType = MissionStatusTypeEnum.DONE;
            _userGroupChallengeCrud.Update(groupUserData);

            SF.Get<GiftboxService>().SendGift(groupUserData.MasterGroupChallengeMission.RewardId, SourceTypeEnum.GROUP_CHALLENGE_MISSION, string.Empty, GameDefine.GIFT_CHALLENGE_REWARD, true);
        }
    }

    void CheckSendGiftMission(string missionId)
    {
        var userData = GetUserChallengeMission(missionId);
        bool isShown = IsShownChallengeMission();
        // Same gate as the group version: only a COMPLETED record with the show flag present moves
        // to DONE and gets a CHALLENGE_MISSION reward.
        if (userData.StatusType == MissionStatusTypeEnum.COMPLETED && isShown)
        {
            userData.StatusType = MissionStatusTypeEnum.DONE;
            _crud.Update(userData);
            
            SF.Get<GiftboxService>().SendGift(userData.MasterChallengeMission.RewardId, SourceTypeEnum.CHALLENGE_MISSION, string.Empty, GameDefine.GIFT_CHALLENGE_REWARD, true);
        }
    }

    void CompleteMission(string missionId)
    {
        var userData = GetUserChallengeMission(missionId);
        // Skipped when the record has no MasterChallengeMission, because the action writer and the
        // group lookup both read it.
        if (userData != null && userData.MasterChallengeMission != null)
        {
            // The queue entry, the COMPLETED status and the action record all come first, so the
            // group check runs only after this mission's record has been updated.
            AddPendingMissionsShowAni(missionId);
            userData.StatusType = MissionStatusTypeEnum.COMPLETED;
            _crud.Update(userData);

            var writer = new ChallengeMissionAction(userData.MasterChallengeMission);
            writer.Write();

            var groupMaster = userData.MasterChallengeMission.MasterGroupChallengeMission;
            if (groupMaster != null)
            {
                CheckCompleteGroupMission(groupMaster.Id);
            }
        }
    }

    void CompleteMission(List<MasterChallengeMission> challengeMissions)
    {
        // Callers pass lists built with ToList, so the set of missions is fixed before any of them
        // is marked COMPLETED; an empty list does nothing.
        foreach (var mission in challengeMissions)
        {
            CompleteMission(mission.Id);
        }
    }

    bool IsOkSourceType(UserMonster userMonster, List<MonsterSourceTypeEnum> sourceTypeList)
    {
        // A null or empty list means no restriction, so the check passes; otherwise the monster
        // family's SourceType must be in the list.
        if (sourceTypeList == null || sourceTypeList.Count == 0)
            return true;
        var sourceType = userMonster.MasterMonster.MasterMonsterFamily.SourceType;

        return sourceTypeList.Contains(sourceType);
    }

    bool IsOkRarityType(UserMonster userMonster, List<RarityTypeEnum> rarityTypeList)
    {
        // Same rule as IsOkSourceType, applied to the monster's RarityType.
        if (rarityTypeList == null || rarityTypeList.Count == 0)
            return true;

        return rarityTypeList.Contains(userMonster.MasterMonster.RarityType);
    }

    public void CheckEquipRune(string runeId, UserMonster userMonster)
    {
        var notCompleteMissions = GetNotCompleteMission();
        List<MasterChallengeMission> missions;
        // Locked monsters are matched only against EQUIP_RUNE_INIT_MONSTER, with no source or
        // rarity filter; other monsters are matched against EQUIP_RUNE with both filters. Either
        // way the rune id must appear in the mission's RuneList.
        if (userMonster.IsLocked)
        { //check mission of type EQUIP_RUNE_INIT_MONSTER
            missions = notCompleteMissions.Where(s => s.ConditionType == ChallengeMissionConditionTypeEnum.EQUIP_RUNE_INIT_MONSTER
                                                        && s.RuneList.Any(r => r.Id == runeId)).ToList();
        }
        else
        {
            missions = notCompleteMissions.Where(s => s.ConditionType == ChallengeMissionConditionTypeEnum.EQUIP_RUNE
                                                        && IsOkSourceType(userMonster, s.SourceTypeList)
                                                        && IsOkRarityType(userMonster, s.RarityTypeList)
                                                        && s.RuneList.Any(r => r.Id == runeId)).ToList();
        }
        CompleteMission(missions);
    }

    public void CheckTotalEffort(UserMonster userMonster)
    {
        // Sum of the four effort stats; a mission qualifies when its TotalEffort is at most this
        // sum, e.g. 100+50+30+20 = 200 meets 200 but not 201.
        var totalMonsterEffort = userMonster.EffortAtk + userMonster.EffortDef +
                                   userMonster.EffortHp + userMonster.EffortSpeed;

        var notCompleteMissions = GetNotCompleteMission();
        List<MasterChallengeMission> missions;
        // Locked monsters use INIT_MONSTER_TOTAL_EFFORT with no source or rarity filter; others
        // use MONSTER_TOTAL_EFFORT with both filters.
        if (userMonster.IsLocked)
        {
            missions = notCompleteMissions.Where(s => s.ConditionType == ChallengeMissionConditionTypeEnum.INIT_MONSTER_TOTAL_EFFORT
            && s.TotalEffort <= totalMonsterEffort).ToList();
        }
        else
        {
            missions = notCompleteMissions.Where(s => s.ConditionType == ChallengeMissionConditionTypeEnum.MONSTER_TOTAL_EFFORT
            && s.TotalEffort <= totalMonsterEffort
            && IsOkSourceType(userMonster, s.SourceTypeList)
            && IsOkRarityType(userMonster, s.RarityTypeList)).ToList();
        }
        CompleteMission(missions);
    }

    public void CheckEvoMonster(UserMonster userMonster)
    {
        // Locked monsters never complete EVO_MONSTER missions.
        if (userMonster.IsLocked)
        {// don't  check
            return;
        }
        else
        {
            var notCompleteMissions = GetNotCompleteMission();
            var missions = notCompleteMissions.Where(s => s.ConditionType == ChallengeMissionConditionTypeEnum.EVO_MONSTER
                                                            && IsOkSourceType(userMonster, s.SourceTypeList)
                                                            && IsOkRarityType(userMonster, s.RarityTypeList)).ToList();
            CompleteMission(missions);
        }
    }

    public void CheckMaxLevelMonster(UserMonster userMonster)
    {
        List<MasterChallengeMission> missions = new List<MasterChallengeMission>();

        var notCompleteMissions = GetNotCompleteMission();
        if (userMonster.IsLocked)
        {
            // A locked monster counts only after at least one rebirth; with RebirthTime 0 the list
            // stays empty and nothing completes.
            if (userMonster.RebirthTime > 0)
            {
                missions = notCompleteMissions.Where(s => s.ConditionType ==
                ChallengeMissionConditionTypeEnum.MAX_LEVEL_INIT_MONSTER_AFTER_REBIRTH)
                .ToList();
            }
        }
        else
        {
            missions = notCompleteMissions.Where(s => s.ConditionType ==
            ChallengeMissionConditionTypeEnum.MAX_LEVEL_MONSTER
            && IsOkSourceType(userMonster, s.SourceTypeList)
            && IsOkRarityType(userMonster, s.RarityTypeList))
                .ToList();
        }
        CompleteMission(missions);
    }

    public void CheckOverlimitMonster(UserMonster userMonster)
    {
        var notCompleteMissions = GetNotCompleteMission();
        // Applies to locked and unlocked monsters alike; the monster's OverLimitLevel must reach
        // the mission's OverlimitLevel, e.g. level 3 meets thresholds 1 to 3.
        var missions = notCompleteMissions.Where(s => s.ConditionType ==
        ChallengeMissionConditionTypeEnum.OVER_LIMIT_MONSTER
        && userMonster.OverLimitLevel >= s.OverlimitLevel
        && IsOkSourceType(userMonster, s.SourceTypeList)
        && IsOkRarityType(userMonster, s.RarityTypeList)).ToList();
        CompleteMission(missions);
    }

    public void CheckRebirthInitMonster(UserMonster userMonster)
    {
        // Only locked monsters can complete REBIRTH_INIT_MONSTER missions.
        if (!userMonster.IsLocked)
            return;

        var notCompleteMissions = GetNotCompleteMission();
        var missions = notCompleteMissions.Where(s => s.ConditionType == ChallengeMissionConditionTypeEnum.REBIRTH_INIT_MONSTER).ToList();
        CompleteMission(missions);
    }

    public void CheckClearStageAndGetMonster(MasterStage stage, List<string> monsterIdList)
    {
        var notCompleteMissions = GetNotCompleteMission();
        // Candidates are missions whose DifficultTypeList holds the stage's difficulty; they
        // complete only if at least one obtained monster qualifies.
        var missions = notCompleteMissions.Where(s => s.ConditionType == ChallengeMissionConditionTypeEnum.CLEAR_STAGE_AND_GET_MONSTER && s.DifficultTypeList.Contains(stage.DifficultType)).ToList();
        foreach (var monsterId in monsterIdList)
        {
            // Unknown ids and monsters without a family are skipped.
            var masterMonster = CRUDFactory.GetCRUDByModel<MasterMonster>().FindById(monsterId);
            if (masterMonster != null && masterMonster.MasterMonsterFamily != null)
            {
                // Rarity is compared by the enum's numeric order, so FOUR and any higher value
                // pass.
                if (masterMonster.RarityType >= RarityTypeEnum.FOUR 
                    && masterMonster.MasterMonsterFamily.SourceType == MonsterSourceTypeEnum.EVENT_QUEST)
                {
                    CompleteMission(missions);
                    // One qualifying monster is enough; break stops the loop so the same missions
                    // are not completed again.
                    break;
                }
            }
        }
    }
    public void CheckUseQuestTicket(string ticketId)
    {
        var notCompleteMissions = GetNotCompleteMission();
        // Matches USE_QUEST_TICKET missions whose TicketList contains this ticket id.
        var missions = notCompleteMissions.Where(s => s.ConditionType == ChallengeMissionConditionTypeEnum.USE_QUEST_TICKET
            && s.TicketList.Any(t => t.Id == ticketId)).ToList();

        CompleteMission(missions);
    }

    public UserChallengeMission GetUserChallengeMission(string missionId)
    {
        // When no record is stored, a new record with status NEW is returned, so callers never get
        // null; nothing here stores it.
        var data = _crud.FindById(missionId, true);
        if (data == null)
        {
            data = new UserChallengeMission();
            data.Id = missionId;
            data.StatusType = MissionStatusTypeEnum.NEW;
        }
        return data;
    }

    public UserGroupChallengeMission GetUserGroupChallengeMission(string groupMissionId)
    {
        // Same default as GetUserChallengeMission, for group records.
        var data = _userGroupChallengeCrud.FindById(groupMissionId, true);
        if (data == null)
        {
            data = new UserGroupChallengeMission();
            data.Id = groupMissionId;
            data.StatusType = MissionStatusTypeEnum.NEW;
        }
        return data;
    }
}
