/*
 * Keeps the player's mission records (UserMission) in step with the mission definitions
 * (MasterMission). It turns game events into progress, completes missions, pays rewards, and
 * switches missions on or off based on schedules, guild membership, user filters and prerequisite
 * missions. Event handlers such as CompletePlayPVP, CheckMissionGacha or the CheckCompleteMission
 * dispatcher pick candidate missions, mostly through GetAvailableMission(false). They then raise
 * Progress and either call CompleteMission once CheckConditionTime is satisfied or persist the
 * partial progress through Update. UserMission writes made here pass through Update, which
 * maintains the push-mission lookups and clears the static per-page badge caches. ValidateMission
 * and ValidateMissionReward decide activation and call ActiveMission, which creates or toggles
 * records. Guild actions are written by the Send methods and replayed against guild missions by
 * ReceiveGuildAction.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using GarveTec;
using UI;
using AppData;
using static CommonObj;

/// <summary>
/// Mission domain service over MasterMission definitions; the base class supplies Crud for
/// definition lookups, while the fields below hold the user-side stores and the caches that Update
/// and the completion paths keep in sync.
/// </summary>
public class MissionService : DomainService<MasterMission>, BriteLix.IService
{
	/// <summary>
	/// Number of days an unclaimed COMPLETED mission may stay claimable; ValidateMissionReward
	/// expires it once DurationInDays between now and CompletedDate is greater than this value.
	/// </summary>
	const int EXPIRED_COMPLETED_MISSION = 90;
    /// <summary>
    /// Stage id checked by GetNextMissionStageClear: the next-stage-clear hint is returned only
    /// while the user record for this stage is still NEW.
    /// </summary>
    const string STAGE_IGNORE_NEXT_MISSION_NOTIFICATION = "8";

    /// <summary>
    /// User info record, read for TotalLogin and Rank by CompleteTotalLogin and CompleteUserValue.
    /// </summary>
    private CRUD<UserInfo> _userInfoCrud;
    /// <summary>
    /// Holds UserStage records; used for stage status and the list of completed stage ids.
    /// </summary>
    private CRUD<UserStage> _userQuestCrud;
    /// <summary>
    /// Store of the user's mission records; almost every read and the single write in Update go
    /// through this handle.
    /// </summary>
    private UserCRUD<UserMission> _userMissionCrud;
    /// <summary>
    /// Cached display ordering built by GetSortedUserMission; an empty list means "rebuild on the
    /// next read", which is how the completion and refresh paths invalidate it under _lockList.
    /// </summary>
    private ConcurrentList<UserMission> SortedUserMission = new ConcurrentList<UserMission>();
    /// <summary>
    /// Ids of completed missions used by ValidateMissionReward for the prerequisite check;
    /// CompleteMission appends to it and UpdateUserMission replaces it wholesale from storage, both
    /// under _lockCompletedList.
    /// </summary>
    private ConcurrentList<string> CompletedMissionIds = new ConcurrentList<string>();
    /// <summary>
    /// Lowest-Priority NEW or VIEWED push mission whose condition is QUEST_CLEAR_GUERILLA; Update
    /// lowers it as candidates arrive and clears it when that mission leaves an incomplete status,
    /// and UpdateUserMission recomputes it.
    /// </summary>
    public MasterMission PushMissionGuerrila;
    /// <summary>
    /// PRECOMPLETED push missions keyed by the integer form of their id; filled by Update and
    /// rebuilt by CheckPrecompletedPushMission, and entries are removed once the mission is no
    /// longer in an incomplete status.
    /// </summary>
    public ConcurrentSortedDictionary<int, MasterMission> PrecompletedPushMission = new ConcurrentSortedDictionary<int, MasterMission>();
    /// <summary>
    /// Chosen push mission per scene for CheckPushMission; a key holding null means the scene was
    /// scanned and nothing qualified, while a missing key means it has not been scanned yet.
    /// </summary>
    public Dictionary<SceneTypeEnum, MasterMission> PushMissionDict = new Dictionary<SceneTypeEnum, MasterMission>();

    /// <summary>
    /// Guards SortedUserMission and the whole GetAvailableMission query built from it.
    /// </summary>
    private object _lockList = 1;
    /// <summary>
    /// Guards CompletedMissionIds for both the append in CompleteMission and the intersection in
    /// ValidateMissionReward.
    /// </summary>
    private object _lockCompletedList = 2;
    /// <summary>
    /// Guards CacheMissionReward; Update takes it to clear the cache.
    /// </summary>
    private object _lockCacheMissionReward = 3;
    /// <summary>
    /// Guards CacheMissionStatus for IsHaveNew and for clearing in Update.
    /// </summary>
    private object _lockCacheMissionStatus = 4;
    /// <summary>
    /// Guards CacheMissionNum for CountMission and for clearing in Update.
    /// </summary>
    private object _lockCacheMissionNum = 5;
    /// <summary>
    /// Guards PrecompletedPushMission for Update and CheckPrecompletedPushMission.
    /// </summary>
    private object _lockPrecompletedPushMission = new object();
    /// <summary>
    /// Guards PushMissionDict for CheckPushMission and Update.
    /// </summary>
    private object _lockPushMissionDict = new object();

    /// <summary>
    /// Per-page cached result of CountMission; static, so shared by every instance, emptied by
    /// Reset and by any Update call.
    /// </summary>
    private static Dictionary<PageType, int> CacheMissionNum = new Dictionary<PageType, int>();
    /// <summary>
    /// Per-page cached result of IsHaveNew, invalidated the same way as CacheMissionNum.
    /// </summary>
    private static Dictionary<PageType, bool> CacheMissionStatus = new Dictionary<PageType, bool>();
    /// <summary>
    /// Per-page cached result of IsHaveReward, invalidated the same way as CacheMissionNum.
    /// </summary>
    private static Dictionary<PageType, bool> CacheMissionReward = new Dictionary<PageType, bool>();
    /// <summary>
    /// Push-mission list built once by GetListPushMission; Update does not clear it, only Reset
    /// does.
    /// </summary>
    private static List<UI.PushMissionCache> PushMissionCacheList = new List<UI.PushMissionCache>();

    /// <summary>
    /// Cached answer for IsLockStage: null means not yet computed, otherwise whether any
    /// CLEAR_STAGE_EVENT_INIT mission is completed.
    /// </summary>
    private bool? _isCompleteMissionInit;

	/// <summary>
	/// Binds the stores right away so any method can run immediately after construction.
	/// </summary>
	public MissionService()
	{
        Init();
	}

    /// <summary>
    /// Empties the static page caches and the push-mission list; instance fields such as
    /// SortedUserMission, PushMissionDict and CompletedMissionIds are left as they are.
    /// </summary>
    public static void Reset()
    {
        MissionService.CacheMissionNum.Clear();
        MissionService.CacheMissionStatus.Clear();
        MissionService.CacheMissionReward.Clear();
        MissionService.PushMissionCacheList.Clear();
    }

	/// <summary>
	/// Resolves the four stores from CRUDFactory; Crud is the base-class store of MasterMission
	/// definitions used by ValidateMission, ActiveMission and the refresh paths.
	/// </summary>
	public void Init()
	{
        Crud = CRUDFactory.GetCRUDByModel<MasterMission>();
        _userInfoCrud = CRUDFactory.GetCRUDByModel<UserInfo>();
        _userMissionCrud = CRUDFactory.GetUserCRUDByModel<UserMission>();
        _userQuestCrud = CRUDFactory.GetCRUDByModel<UserStage>();
	}

    /// <summary>
    /// Lock flag with two modes: under the lock feature, locked until the Monster5RarityEvolution
    /// preference is set; under push mission v2, locked while the MISSION_VER2_13 record exists and
    /// is not completed. A missing record, or neither flag set, means unlocked.
    /// </summary>
    public bool IsLock
    {
        get
        {
            if (VersionControl.IsApplyLockFeature)
            {
                return !SF.Get<UserPreferenceService>().Monster5RarityEvolution();
            }
            else if (VersionControl.IsApplyPushMissionV2)
            {
                UserMission mission = _userMissionCrud.FindById(GameDefine.MISSION_VER2_13);
                if (mission != null && !mission.IsCompleted)
                {
                    return true;
                }
            }
            return false;
        }
    }

    /// <summary>
    /// Outside push mission v2 the stage's own IsLocked decides. Under v2, stages in NORMAL areas
    /// and in the initial special area are open, VERY_HARD, EXCELLENT and ULTIMATE stages stay
    /// locked until a CLEAR_STAGE_EVENT_INIT mission is completed, and anything else falls back to
    /// IsLocked.
    /// </summary>
    public bool IsLockStage(UserStage userStage)
    {
        if (!VersionControl.IsApplyPushMissionV2)
            return userStage.IsLocked;

        // A null area skips this shortcut and continues to the special-area and difficulty checks.
        UserArea userArea = SF.Get<AreaService>().FindById(userStage.AreaId);
        if (userArea != null && userArea.MasterArea.AreaType == AreaTypeEnum.NORMAL)
        {
            return false;
        }

        string areaId = SF.Get<AreaService>().GetInitSpecialArea();
        if (areaId == userStage.AreaId)
        {
            return false;
        }

        if (userStage.MasterStage.DifficultType == DifficultTypeEnum.VERY_HARD ||
            userStage.MasterStage.DifficultType == DifficultTypeEnum.EXCELLENT ||
            userStage.MasterStage.DifficultType == DifficultTypeEnum.ULTIMATE
            )
        {
            // The scan over all missions runs once and is cached in _isCompleteMissionInit until
            // ClearCacheCompleteMissionInit resets it, so a later completion is not seen until
            // then.
            if (_isCompleteMissionInit == null)
            {
                var mission = _userMissionCrud.GetListAll().FirstOrDefault(s => s.MasterMission.ConditionType == MissionConditionTypeEnum.CLEAR_STAGE_EVENT_INIT && s.IsCompleted);
                _isCompleteMissionInit = mission != null;
            }
            return !_isCompleteMissionInit.Value;
        }

        return userStage.IsLocked;
    }

    /// <summary>
    /// Forces the next locked-difficulty check in IsLockStage to rescan the mission store.
    /// </summary>
    public void ClearCacheCompleteMissionInit()
    {
        this._isCompleteMissionInit = null;
    }

    /// <summary>
    /// Builds the shared push-mission list on first use from PUSH_MISSION records whose numeric id
    /// is above 9000, in ascending numeric order, and returns that same static list instance. An
    /// empty result leaves the list empty, so the scan repeats on the next call.
    /// </summary>
    public List<PushMissionCache> GetListPushMission()
    {
        if (PushMissionCacheList.Count == 0)
        {
            IOrderedEnumerable<UserMission> list = _userMissionCrud.GetListAll()
                .Where(s => s.MasterMission.MissionType == MissionTypeEnum.PUSH_MISSION && PrimitiveHelper.StringToInt(s.Id) > 9000)
                .OrderBy(s => PrimitiveHelper.StringToInt(s.Id));

            foreach (UserMission pushMission in list)
            {
                // Skips an id already present, so the list holds at most one entry per mission id.
                if (PushMissionCacheList.FirstOrDefault(s => s.PushMission.Id == pushMission.Id) == null)
                {
                    // Buyable when the linked reward exists and costs more than zero diamonds.
                    bool isAbleBuy = pushMission.MasterGameReward != null && pushMission.MasterGameReward.Diamond > 0;
                    PushMissionCacheList.Add(new PushMissionCache(pushMission, isAbleBuy));
                }
            }
        }

        return PushMissionCacheList;
    }

    /// <summary>
    /// Counts open missions for a page and caches the number per page. Active, non-expired, non-SUB
    /// missions are taken, dropping DONE ones except MAIN missions. Then each MAIN mission with sub
    /// missions contributes its not-DONE subs, and a DONE main is subtracted so that only its open
    /// subs count.
    /// </summary>
    public int CountMission(PageType pageType = PageType.ALL)
    {
        lock (_lockCacheMissionNum)
        {
            if (!MissionService.CacheMissionNum.ContainsKey(pageType))
            {
                // MAIN missions are kept even when DONE so their open sub missions can still be
                // counted below; SUB missions are excluded here and reach the total only through
                // their main.
                List<UserMission> list = _userMissionCrud.GetListAll().Where(m => m.IsActived && (m.StatusType != MissionStatusTypeEnum.DONE || m.MasterMission.SubType == SubTypeEnum.MAIN) && m.StatusType != MissionStatusTypeEnum.EXPIRED && !(m.MasterMission.SubType == SubTypeEnum.SUB))
                    .ToList();

                List<UserMission> missionAvailableList = new List<UserMission>();
                // Page filtering is applied after the status filter; ALL keeps every page.
                if (pageType != PageType.ALL)
                {
                    list = list.Where(s => s.MasterMission.PageType == pageType).ToList();
                }

                int doneMainCount = 0;

                foreach (UserMission mis in list)
                {
                    if (mis.MasterMission.SubType == SubTypeEnum.MAIN)
                    {
                        List<UserMission> listSubMission = mis.SubMissionList;
                        if (listSubMission != null && listSubMission.Count > 0)
                        {
                            // Sub missions are filtered only by DONE status here, not by IsActived
                            // or EXPIRED.
                            List<UserMission> newList = listSubMission.Where(t => t.StatusType != MissionStatusTypeEnum.DONE).ToList();
                            if (newList.Count > 0)
                            {
                                missionAvailableList.AddRange(newList);
                            }
                            // The DONE main is subtracted only inside the branch for mains that
                            // have sub missions, so a DONE main without subs stays in the count.
                            if (mis.StatusType == MissionStatusTypeEnum.DONE)
                            {
                                doneMainCount++;
                            }
                        }
                    }
                }
                // Example: 3 listed missions, one of them a DONE main with 4 subs of which 1 is
                // not DONE, gives 3 - 1 + 1 = 3.
                MissionService.CacheMissionNum.Add(pageType, list.Count - doneMainCount + missionAvailableList.Count);
            }
            return MissionService.CacheMissionNum[pageType];
        }
    }

    /// <summary>
    /// True when the page has any active NEW mission that is neither a SUB nor a push mission; the
    /// answer is cached per page until the next Update.
    /// </summary>
    public bool IsHaveNew(PageType pageType = PageType.ALL)
    {
        lock (_lockCacheMissionStatus)
        {
            if (!MissionService.CacheMissionStatus.ContainsKey(pageType))
            {
                IEnumerable<UserMission> source = _userMissionCrud.GetListAll().Where(m => m.IsActived && m.StatusType == MissionStatusTypeEnum.NEW && m.MasterMission.SubType != SubTypeEnum.SUB && !(m.MasterMission.MissionType == MissionTypeEnum.PUSH_MISSION));
                if (pageType != PageType.ALL)
                {
                    source = source.Where(s => s.MasterMission.PageType == pageType);
                }
                // Any() stops at the first match, so the cache stores a plain yes or no, not a
                // count.
                MissionService.CacheMissionStatus.Add(pageType, source.Any<UserMission>());
            }
            return MissionService.CacheMissionStatus[pageType];
        }
    }

    /// <summary>
    /// Uncached check for the guild top badge: true when an active, non-push MAIN guild mission is
    /// NEW or COMPLETED, or has an active COMPLETED sub mission.
    /// </summary>
    public bool IsHaveBadgeGuildTop()
    {
        List<UserMission> missionList = _userMissionCrud.GetListAll();
        foreach (UserMission userMission in missionList)
        {
            if (userMission.MasterMission.PageType == PageType.GUILD && userMission.MasterMission.SubType == SubTypeEnum.MAIN && userMission.IsActived && userMission.MasterMission.MissionType != MissionTypeEnum.PUSH_MISSION)
            {
                if (userMission.StatusType == MissionStatusTypeEnum.NEW || userMission.StatusType == MissionStatusTypeEnum.COMPLETED)
                {
                    return true;
                }

                // SubMissionList is enumerated without a null check here.
                foreach (UserMission subMission in userMission.SubMissionList)
                {
                    if (subMission.IsActived && subMission.StatusType == MissionStatusTypeEnum.COMPLETED)
                    {
                        return true;
                    }
                }
            }
        }
        return false;
    }

    /// <summary>
    /// True when a reward is waiting on the page: either a MAIN mission that is not itself
    /// COMPLETED has a COMPLETED sub, or a non-push mission is COMPLETED. The answer is cached per
    /// page until the next Update.
    /// </summary>
    public bool IsHaveReward(PageType pageType = PageType.ALL)
    {
        lock (_lockCacheMissionReward)
        {
            if (!MissionService.CacheMissionReward.ContainsKey(pageType))
            {
                // MAIN missions pass in any status so their sub missions can be inspected; other
                // missions pass only when COMPLETED.
                List<UserMission> source = _userMissionCrud.GetListAll().Where(m => m.IsActived && (m.StatusType == MissionStatusTypeEnum.COMPLETED || m.MasterMission.SubType == SubTypeEnum.MAIN) && !(m.MasterMission.SubType == SubTypeEnum.SUB)).ToList();
                if (pageType != PageType.ALL)
                {
                    source = source.Where(s => s.MasterMission.PageType == pageType).ToList();
                }
                foreach (UserMission userMission in source)
                {
                    // A main with a claimable sub lights the badge even though the main itself is
                    // not claimable yet; the early return still stores the cache entry first.
                    if (userMission.MasterMission.SubType == SubTypeEnum.MAIN && userMission.SubMissionList.Any<UserMission>() && userMission.StatusType != MissionStatusTypeEnum.COMPLETED && userMission.SubMissionList.Any<UserMission>(subMission => subMission.StatusType == MissionStatusTypeEnum.COMPLETED))
                    {
                        MissionService.CacheMissionReward.Add(pageType, true);
                        return MissionService.CacheMissionReward[pageType];
                    }
                }
                // Push missions are excluded from the plain COMPLETED case.
                MissionService.CacheMissionReward.Add(pageType, source.Any<UserMission>(s => s.StatusType == MissionStatusTypeEnum.COMPLETED && !(s.MasterMission.MissionType == MissionTypeEnum.PUSH_MISSION)));
            }
            return MissionService.CacheMissionReward[pageType];
        }
    }

    /// <summary>
    /// Filters the sorted mission list down to missions the player can still act on and returns a
    /// snapshot list. With isForShow, SUB missions are dropped and mains and standalone missions
    /// are kept for display. Without it, MAIN missions are dropped so progress handlers work on the
    /// sub missions and standalone missions that carry conditions.
    /// </summary>
    public List<UserMission> GetAvailableMission(bool isForShow = true, PageType type = PageType.ALL)
    {
        lock (_lockList)
        {
            // Comeback-user missions are only listed once active, because ValidateMissionReward
            // does not activate them on its own.
            var list = GetSortedUserMission().Where(m => m.StatusType != MissionStatusTypeEnum.EXPIRED && !m.IsDoneMission && m.MasterMission != null && (!m.MasterMission.IsMissionForComeBackUser || m.IsActived));
            // chi check validate khi for show or khi dang lay data guild
            if (isForShow || type != PageType.GUILD)
            {
                // ValidateMission has side effects: it can activate, deactivate, expire or
                // complete records while this query is evaluated.
                list = list.Where(m => ValidateMission(m.Id).result == BusinessResult.SUCCESS);
            }
            // Missions without a resolved MainMission are dropped, as are NEW missions whose main
            // is a push mission, which are not yet listed.
            list = list.Where(m => m.MasterMission.MainMission != null && !(m.MasterMission.MainMission.MissionType == MissionTypeEnum.PUSH_MISSION && m.StatusType == MissionStatusTypeEnum.NEW));
            if (isForShow)
            {
                list = list.Where(s => s.MasterMission.SubType != SubTypeEnum.SUB);
            }
            else
            {
                // Progress handlers need the leaf missions, so MAIN entries are removed instead of
                // SUB ones.
                list = list.Where(s => s.MasterMission.SubType != SubTypeEnum.MAIN);
            }
            if (type != PageType.ALL)
            {
                // Page matching uses the main mission's page, so sub missions follow their
                // parent's page.
                list = list.Where(s => s.MasterMission.MainMission != null && s.MasterMission.MainMission.PageType == type);
            }

            // ToList runs the whole deferred chain, including the validations, while _lockList is
            // still held.
            return list.ToList();
        }
    }

    /// <summary>
    /// Returns the cached ordering, building it when empty: status ascending, then group priority,
    /// group id descending, mission priority, and mission id descending. Ids are compared as
    /// strings there, so "9" sorts ahead of "10" in descending order. Callers that rebuild it take
    /// _lockList first.
    /// </summary>
    public ConcurrentList<UserMission> GetSortedUserMission()
    {
        if (SortedUserMission.Count == 0)
        {
            // An empty mission store leaves the list empty, so the sort is redone on every call in
            // that case.
            SortedUserMission = new ConcurrentList<UserMission>(_userMissionCrud.GetListAll().OrderBy(m => m.StatusType).ThenBy(m => m.MasterMission.MasterMissionGroup.Priority).ThenByDescending(m => m.MasterMission.MasterMissionGroup.Id).ThenBy(m => m.MasterMission.Priority).ThenByDescending(m => m.Id).ToList());
        }
        return SortedUserMission;
    }

    /// <summary>
    /// Returns the definition of the pending NORMAL_MISSION QUEST_CLEAR mission with the lowest
    /// numeric StageId, but only while the stage STAGE_IGNORE_NEXT_MISSION_NOTIFICATION is still
    /// NEW; otherwise, or when nothing matches, returns null.
    /// </summary>
    public MasterMission GetNextMissionStageClear()
    {
        UserStage nextStage = _userQuestCrud.GetListAll().FirstOrDefault(s => s.StageId == STAGE_IGNORE_NEXT_MISSION_NOTIFICATION);
        if (nextStage == null || nextStage.StatusType != QuestStatusTypeEnum.NEW)
        {
            return null;
        }

        // Pending here means not COMPLETED, DONE or EXPIRED, so NEW, VIEWED and PRECOMPLETED
        // missions qualify.
        return _userMissionCrud.GetListAll()
            .Where(s => s.StatusType != MissionStatusTypeEnum.COMPLETED && s.StatusType != MissionStatusTypeEnum.DONE && s.StatusType != MissionStatusTypeEnum.EXPIRED
                && s.MasterMission.MissionType == MissionTypeEnum.NORMAL_MISSION && s.MasterMission.ConditionType == MissionConditionTypeEnum.QUEST_CLEAR)
            .OrderBy(s => PrimitiveHelper.StringToInt(s.MasterMission.StageId))
            .Select(s => s.MasterMission)
            .FirstOrDefault();
    }

    /// <summary>
    /// History list of finished missions, excluding SUB, daily and weekly missions and a fixed set
    /// of ids, ordered like the sorted list except that group id ascends here.
    /// </summary>
    public List<UserMission> GetDoneMission(PageType type = PageType.ALL)
    {
        // Ids listed here are never shown in the done list, whatever their status.
        List<string> ignoreShowMissions = new List<string> { "88", "65", "63", "62", "61", "60", "59", "9" };

        var result = _userMissionCrud.GetListAll()
            .Where(m => m.MasterMission.SubType != SubTypeEnum.SUB 
                        && m.IsDoneMission 
                        && !m.MasterMission.MissionType.Equals(MissionTypeEnum.DAILY_MISSION)
                        && !m.MasterMission.MissionType.Equals(MissionTypeEnum.WEEKLY_MISSION)
                        && !ignoreShowMissions.Contains(m.Id))
            .OrderBy(m => m.StatusType)
            .ThenBy(m => m.MasterMission.MasterMissionGroup.Priority)
            .ThenBy(m => m.MasterMission.MasterMissionGroup.Id)
            .ThenBy(m => m.MasterMission.Priority)
            .ThenByDescending(m => m.Id);
        // Page filtering is applied after ordering, so the order is preserved.
        if (type != PageType.ALL)
        {
            return result.Where(s => s.MasterMission.PageType == type)
                    .ToList();
        }

        return result.ToList();
    }

    /// <summary>
    /// Marks every NEW mission in the given list as VIEWED, persists them through UpdateList so the
    /// badge caches clear, then rebuilds SortedUserMission; the work is handed to ThreadUtil.Run
    /// instead of running inline.
    /// </summary>
    public void GetDetailMission(List<UserMission> lstAvailableMission)
    {
        ThreadUtil.Run(() =>
        {
            // Status changes below alter only the mission objects, not lstAvailableMission itself,
            // so enumerating the filtered view while updating is fine.
            IEnumerable<UserMission> lstNew = lstAvailableMission.Where(m => m.StatusType == MissionStatusTypeEnum.NEW);
            List<UserMission> lstUpdate = new List<UserMission>();
            foreach (UserMission mission in lstNew)
            {
                mission.StatusType = MissionStatusTypeEnum.VIEWED;
                lstUpdate.Add(mission);
            }

            if (lstUpdate.Count > 0)
            {
                UpdateList(lstUpdate);
            }

            // Rebuilding under _lockList keeps GetAvailableMission from reading a half-cleared
            // list.
            lock (_lockList)
            {
                this.SortedUserMission.Clear();
                this.GetSortedUserMission();
            }
        });
    }

    /// <summary>
    /// Single-mission detail view: an active NEW mission becomes VIEWED, and if it is still
    /// incomplete, ReCheckMission completes it at once when stored totals already satisfy its
    /// condition. Missing or inactive missions are left alone.
    /// </summary>
    public void GetDetailMission(string missionId)
    {
        UserMission mission = _userMissionCrud.FindById(missionId, true);
        if (mission != null && mission.IsActived)
        {
            if (mission.StatusType == MissionStatusTypeEnum.NEW)
            {
                mission.StatusType = MissionStatusTypeEnum.VIEWED;
                this.Update(mission, true);
            }

            if (mission.IsNotCompleteStatus)
            {
                this.ReCheckMission(missionId);
            }
        }
    }

    /// <summary>
    /// Returns the push mission to show for a scene. The first call per scene scans the missions in
    /// priority order and memoizes the first NEW or VIEWED, non-guerrilla push mission of that
    /// scene that validates. Later calls reuse the PushMissionDict entry, which Update keeps
    /// current.
    /// </summary>
    public MasterMission CheckPushMission(SceneTypeEnum scene)
    {
        lock (_lockPushMissionDict)
        {
            if (!PushMissionDict.ContainsKey(scene))
            {
                // The null marker is stored before the scan, so an empty scan is remembered and
                // not repeated on later calls.
                PushMissionDict.Add(scene, null);

                var userMissionList = _userMissionCrud.GetListAll();
                if (userMissionList != null && userMissionList.Count > 0)
                {
                    // Ascending Priority, so the first qualifying entry is the one with the
                    // smallest priority value.
                    userMissionList.Sort((UserMission x, UserMission y) => x.MasterMission.Priority.CompareTo(y.MasterMission.Priority));
                    for (int i = 0; i < userMissionList.Count; i++)
                    {
                        if (userMissionList[i].StatusType == MissionStatusTypeEnum.NEW || userMissionList[i].StatusType == MissionStatusTypeEnum.VIEWED)
                        {
                            // Validation is run with the scene, and it may activate or deactivate
                            // the candidate as a side effect.
                            if (userMissionList[i].MasterMission.SceneType == scene &&
                                userMissionList[i].MasterMission.ConditionType != MissionConditionTypeEnum.QUEST_CLEAR_GUERILLA &&
                                userMissionList[i].MasterMission.MissionType == MissionTypeEnum.PUSH_MISSION &&
                                ValidateMission(userMissionList[i].Id, scene).result == BusinessResult.SUCCESS)
                            {
                                PushMissionDict[scene] = userMissionList[i].MasterMission;
                                break;
                            }
                        }
                    }
                }
            }

            // The memoized entry can be null, meaning no push mission for this scene.
            MasterMission mission = PushMissionDict[scene];

            // Under v2 an ultimate-event-init mission is hidden while the initial special area
            // fails validation; this is decided on every call and not stored in the dictionary.
            if (VersionControl.IsApplyPushMissionV2 && mission != null
                && mission.ConditionType == MissionConditionTypeEnum.CLEAR_STAGE_ULTIMATE_EVENT_INIT)
            {
                AreaService areaService = SF.Get<AreaService>();
                if (areaService.ValidateArea(areaService.GetInitSpecialArea()).result == BusinessResult.FAIL)
                {
                    mission = null;
                }
            }

            return mission;
        }
    }

    /// <summary>
    /// Picks the lowest-priority NEW or VIEWED guerrilla push mission that validates for the
    /// MY_PAGE scene, or null; UpdateUserMission stores the result in PushMissionGuerrila.
    /// </summary>
    private MasterMission CheckMissionGuerrilla()
    {
        List<UserMission> userMissionList = _userMissionCrud.GetListAll();
        userMissionList.Sort((UserMission x, UserMission y) => x.MasterMission.Priority.CompareTo(y.MasterMission.Priority));
        for (int i = 0; i < userMissionList.Count; i++)
        {
            if (userMissionList[i].StatusType == MissionStatusTypeEnum.NEW || userMissionList[i].StatusType == MissionStatusTypeEnum.VIEWED)
            {
                if (userMissionList[i].MasterMission.ConditionType == MissionConditionTypeEnum.QUEST_CLEAR_GUERILLA &&
                    userMissionList[i].MasterMission.MissionType == MissionTypeEnum.PUSH_MISSION &&
                    ValidateMission(userMissionList[i].Id, SceneTypeEnum.MY_PAGE).result == BusinessResult.SUCCESS)
                {
                    return userMissionList[i].MasterMission;
                }
            }
        }
        return null;
    }

    /// <summary>
    /// Rebuilds PrecompletedPushMission from scratch, in ascending numeric id order, with every
    /// PRECOMPLETED push mission that passes ValidateMission, and returns the same dictionary
    /// instance it filled.
    /// </summary>
    private ConcurrentSortedDictionary<int, MasterMission> CheckPrecompletedPushMission()
    {
        lock (_lockPrecompletedPushMission)
        {
            // Cleared first, so entries whose missions changed status since the last rebuild
            // disappear.
            PrecompletedPushMission.Clear();

            List<UserMission> userMissionList = _userMissionCrud.GetListAll();
            userMissionList.Sort((x, y) => PrimitiveHelper.StringToInt(x.Id).CompareTo(PrimitiveHelper.StringToInt(y.Id)));
            for (int i = 0; i < userMissionList.Count; i++)
            {
                if (userMissionList[i].StatusType == MissionStatusTypeEnum.PRECOMPLETED &&
                    userMissionList[i].MasterMission.MissionType == MissionTypeEnum.PUSH_MISSION &&
                    ValidateMission(userMissionList[i].Id).result == BusinessResult.SUCCESS)
                {
                    int id = PrimitiveHelper.StringToInt(userMissionList[i].Id);
                    // Guards against two records that parse to the same integer id.
                    if (!PrecompletedPushMission.ContainsKey(id))
                    {
                        PrecompletedPushMission.Add(id, userMissionList[i].MasterMission);
                    }
                }
            }
            return PrecompletedPushMission;
        }
    }

    /// <summary>
    /// Ids of push missions whose IsCompleted flag is set, read fresh from storage on each call.
    /// </summary>
    public List<string> CompletedPushMissions()
    {
        return _userMissionCrud.GetListAll().Where(s => s.MasterMission.MissionType == MissionTypeEnum.PUSH_MISSION && s.IsCompleted).Select(s => s.Id).ToList();
    }

    /// <summary>
    /// Requires an active record in COMPLETED status with a non-empty end animation id; DONE
    /// missions are excluded because they no longer have status COMPLETED.
    /// </summary>
    public List<MasterMission> GetCompletedPushMission()
    {
        //we only get new type of push mission, which is ever has animation
        return _userMissionCrud.GetListAll()
            .Where(m => m.IsActived && m.StatusType == MissionStatusTypeEnum.COMPLETED && m.MasterMission.MissionType == MissionTypeEnum.PUSH_MISSION && !string.IsNullOrEmpty(m.MasterMission.PopupEndAnimationId))
                .Select(s => s.MasterMission)
                .ToList();
    }

    /// <summary>
    /// Routes a condition event to the completion routine for that condition type and returns its
    /// result; when no mission matches, it falls through to a FAIL result with
    /// ERROR_CODE_DATA_INVALID. itemId means the stage id for quest clears and the user monster id
    /// for over-limit level checks.
    /// </summary>
    public virtual BusinessResult CheckCompleteMission(MissionConditionTypeEnum condition, string missionId = null, string itemId = null)
    {
        BusinessResult result = new BusinessResult();

        switch (condition)
        {
            // Externally confirmed actions can only be completed for an explicit mission id;
            // without one the call fails as invalid data.
            case MissionConditionTypeEnum.POST_REVIEW:
            case MissionConditionTypeEnum.POST_SNS:
            case MissionConditionTypeEnum.ANKETTO:
            case MissionConditionTypeEnum.DOWNLOAD_APP:
                if (!string.IsNullOrEmpty(missionId))
                {
                    result = CompleteMission(missionId);
                }
                else
                {
                    result.result = BusinessResult.FAIL;
                    result.errorCode = BusinessResult.ERROR_CODE_DATA_INVALID;
                    result.errorMessage = BusinessResult.ERROR_MESSAGE_DATA_INVALID;
                }
                return result;
            // Value thresholds are compared against user info in CompleteUserValue; BATTLE_RANK
            // goes the same way.
            case MissionConditionTypeEnum.TOTAL_LOGIN:
            case MissionConditionTypeEnum.USER_LEVEL:
            case MissionConditionTypeEnum.BATTLE_RANK:
                return CompleteUserValue(condition, missionId);
            // These push conditions complete the first push mission with this condition that is
            // not IsCompleted through CompleteInactiveMission, which may only stage the mission as
            // PRECOMPLETED instead of completing it.
            case MissionConditionTypeEnum.INVITE_FRIEND:
            case MissionConditionTypeEnum.FUSION:
            case MissionConditionTypeEnum.EXCHANGE_RARE_MEDAL:
            case MissionConditionTypeEnum.QUEST_CLEAR_GUERILLA:
            case MissionConditionTypeEnum.USE_TICKET:
            case MissionConditionTypeEnum.MONSTER_5_RARITY_MAX_LEVEL:
            case MissionConditionTypeEnum.MONSTER_5_RARITY_EVOLUTION:
            case MissionConditionTypeEnum.MONSTER_6_RARITY_MAX_LEVEL:
                {
                    UserMission userMission = _userMissionCrud.GetListAll().FirstOrDefault(s => !s.IsCompleted && s.MasterMission.MissionType == MissionTypeEnum.PUSH_MISSION && s.MasterMission.ConditionType == condition);
                    if (userMission != null)
                    {
                        return CompleteInactiveMission(userMission.Id);
                    }
                }
                break;
            // Delegates to CompleteOverLimit, which with a null id scans all available
            // MONSTER_OVERLIMIT_N missions.
            case MissionConditionTypeEnum.MONSTER_OVERLIMIT_N:
                return CompleteOverLimit(missionId);
            // CompleteOverLimitLevel's result is not used; execution breaks out to the FAIL result
            // below whatever it completed.
            case MissionConditionTypeEnum.MONSTER_OVERLIMIT_LEVEL:
                CompleteOverLimitLevel(missionId, itemId);
                break;
            // Quest-clear conditions use itemId as the cleared stage id.
            case MissionConditionTypeEnum.QUEST_CLEAR:
            case MissionConditionTypeEnum.QUEST_CLEAR_MULTI:
                return CompleteQuestClear(missionId, itemId);
            // The listed conditions and any other condition complete the first push mission still
            // in an incomplete status with that condition.
            case MissionConditionTypeEnum.STRENGTHEN:
            case MissionConditionTypeEnum.STRENGTHEN_N:
            case MissionConditionTypeEnum.EVOLUTION:
            case MissionConditionTypeEnum.EVOLUTION_N:
            case MissionConditionTypeEnum.EQUIP_ITEM:
            case MissionConditionTypeEnum.USE_SKILL_JEWEL:
            case MissionConditionTypeEnum.REPLACE_SKILL_MISS:
            case MissionConditionTypeEnum.BACKUP_DATA:
            default:
                {
                    UserMission userMission = _userMissionCrud.GetListAll().FirstOrDefault(s => s.IsNotCompleteStatus && s.MasterMission.MissionType == MissionTypeEnum.PUSH_MISSION && s.MasterMission.ConditionType == condition);
                    if (userMission != null)
                    {
                        return CompleteMission(userMission.Id);
                    }
                }
                break;
        }

        // Reached when a case breaks without finding a mission.
        result.result = BusinessResult.FAIL;
        result.errorCode = BusinessResult.ERROR_CODE_DATA_INVALID;
        result.errorMessage = BusinessResult.ERROR_MESSAGE_DATA_INVALID;

        return result;
    }

    /// <summary>
    /// For a max-level NORMAL monster of rarity 5 or 6, fires the matching max-level push
    /// condition; other rarities, types or levels do nothing. The returned result is a fresh
    /// BusinessResult that ignores the inner outcomes.
    /// </summary>
    public BusinessResult CheckCompleteMission(UserMonster userMonster)
    {
        BusinessResult result = new BusinessResult();

        if (userMonster.IsMaxLevel && userMonster.MasterMonster.MonsterType == MonsterType.NORMAL)
        {
            switch (userMonster.Rarity)
            {
                case 5:
                    CheckCompleteMission(MissionConditionTypeEnum.MONSTER_5_RARITY_MAX_LEVEL);
                    break;
                case 6:
                    CheckCompleteMission(MissionConditionTypeEnum.MONSTER_6_RARITY_MAX_LEVEL);
                    break;
                default:
                    break;
            }
        }

        return result;
    }

    public List<UserMission> FindUserMissions()
    {
        return _userMissionCrud.GetListAll();
    }

    /// <summary>
    /// Central write path for mission records. For push missions it first syncs the in-memory
    /// lookups with the new status, then clears all three static page caches and persists through
    /// the store with isRecord.
    /// </summary>
    public UserMission Update(UserMission data, bool isRecord = true)
    {
        int missionId = PrimitiveHelper.StringToInt(data.Id);
        if (data.MasterMission.MissionType == MissionTypeEnum.PUSH_MISSION)
        {
            // Incomplete statuses register the mission as a candidate; any other status removes it
            // from every lookup in the else branch.
            if (data.IsNotCompleteStatus)
            {
                // A PRECOMPLETED push mission is queued once per numeric id.
                if (data.StatusType == MissionStatusTypeEnum.PRECOMPLETED)
                {
                    lock (_lockPrecompletedPushMission)
                    {
                        if (!PrecompletedPushMission.ContainsKey(missionId))
                        {
                            PrecompletedPushMission.Add(missionId, data.MasterMission);
                        }
                    }
                }

                if (data.StatusType == MissionStatusTypeEnum.NEW || data.StatusType == MissionStatusTypeEnum.VIEWED)
                {
                    // Guerrilla candidates replace the current one only when strictly lower in
                    // priority, so ties keep the existing mission.
                    if (data.MasterMission.ConditionType == MissionConditionTypeEnum.QUEST_CLEAR_GUERILLA)
                    {
                        if (this.PushMissionGuerrila == null)
                        {
                            this.PushMissionGuerrila = data.MasterMission;
                        }
                        else if (data.MasterMission.Priority < this.PushMissionGuerrila.Priority)
                        {
                            this.PushMissionGuerrila = data.MasterMission;
                        }
                    }
                    else
                    {
                        // Example: the scene holds a priority 5 mission; a VIEWED mission of
                        // priority 3 replaces it, another of priority 5 does not.
                        lock (_lockPushMissionDict)
                        {
                            // A missing key is filled with this mission, and the comparison below
                            // then leaves it in place.
                            if (!PushMissionDict.ContainsKey(data.MasterMission.SceneType))
                            {
                                PushMissionDict.Add(data.MasterMission.SceneType, data.MasterMission);
                            }
                            var oldPushMision = PushMissionDict[data.MasterMission.SceneType];
                            if (oldPushMision == null || oldPushMision.Priority > data.MasterMission.Priority)
                            {
                                PushMissionDict[data.MasterMission.SceneType] = data.MasterMission;
                            }
                        }
                    }
                }
            }
            else
            {
                //remove in precompleted list
                lock (_lockPrecompletedPushMission)
                {
                    // Removing a key that is absent is harmless here, so no containment check is
                    // needed.
                    PrecompletedPushMission.Remove(missionId);
                }

                //remove in _pushMissionGuerrila
                if (this.PushMissionGuerrila != null && data.Id == this.PushMissionGuerrila.Id)
                {
                    this.PushMissionGuerrila = null;
                }

                //remove in _pushMissionDict
                lock (_lockPushMissionDict)
                {
                    // The scene entry is removed only when it points at this very mission, so
                    // another scene candidate is kept.
                    if (PushMissionDict.ContainsKey(data.MasterMission.SceneType) && PushMissionDict[data.MasterMission.SceneType] != null && PushMissionDict[data.MasterMission.SceneType].Id == data.Id)
                    {
                        PushMissionDict.Remove(data.MasterMission.SceneType);
                    }
                }
            }
        }

        // The caches are cleared on every write, whatever the page, so the next badge query
        // recomputes from storage.
        lock (_lockCacheMissionNum)
        {
            MissionService.CacheMissionNum.Clear();
        }
        lock (_lockCacheMissionStatus)
        {
            MissionService.CacheMissionStatus.Clear();
        }
        lock (_lockCacheMissionReward)
        {
            MissionService.CacheMissionReward.Clear();
        }

        _userMissionCrud.Update(data, isRecord);
        return data;
    }

    /// <summary>
    /// Applies Update to each mission in order with isRecord left at its default of true, and
    /// returns the same list.
    /// </summary>
    public List<UserMission> UpdateList(List<UserMission> listData)
    {
        foreach(UserMission userMission in listData)
        {
            this.Update(userMission);
        }
        return listData;
    }

    /// <summary>
    /// True while MISSION_4 or MISSION_1 exists and is still in an incomplete status; missing
    /// records do not count.
    /// </summary>
    public bool MissionIgnoreStamina()
    {
        UserMission m4 = _userMissionCrud.FindById(GameDefine.MISSION_4);
        if(m4 != null && m4.IsNotCompleteStatus)
        {
            return true;
        }

        UserMission m1 = _userMissionCrud.FindById(GameDefine.MISSION_1);
        if(m1 != null && m1.IsNotCompleteStatus)
        {
            return true;
        }

        return false;
    }

    /// <summary>
    /// Completes a mission by id and returns SUCCESS, including when the mission was already
    /// complete; FAIL only when the record or its definition is missing. A newly completed mission
    /// gets its completion date, persistence, prerequisite bookkeeping, area unlock and
    /// main-mission roll-up, plus deferred logging and re-sorting.
    /// </summary>
    public BusinessResult CompleteMission(string missionId, int progress = 0)
    {
        BusinessResult result = new BusinessResult();
        UserMission userMission = _userMissionCrud.FindById(missionId, true);
        if (userMission == null || userMission.MasterMission == null)
        {
            result.result = BusinessResult.FAIL;
            result.errorCode = BusinessResult.ERROR_CODE_MISSION_NOT_FOUND;
            result.errorMessage = BusinessResult.ERROR_MESSAGE_MISSION_NOT_FOUND;
            return result;
        }

        // Already-completed missions skip straight to the sync call below, so repeated completion
        // is harmless.
        if (userMission.IsNotCompleteStatus)
        {
            userMission.StatusType = MissionStatusTypeEnum.COMPLETED;

            long curDate = TimeHelper.CurrentTimeStamp();
            // Daily and weekly completions that cross into a later period are dated at StartDate;
            // for example, a daily started yesterday 23:50 and completed today 00:10 records
            // yesterday's StartDate, keeping it out of today's period for ResetMission.
            if (userMission.MasterMission.MissionType == MissionTypeEnum.DAILY_MISSION)
            {
                long startOfMissionDate = TimeHelper.BeginDayTimeStamp(userMission.StartDate);
                long startOfCurDate = TimeHelper.BeginDayTimeStamp(curDate);
                if (startOfCurDate > startOfMissionDate)
                {
                    userMission.CompletedDate = userMission.StartDate;
                }
                else
                {
                    userMission.CompletedDate = curDate;
                }
            }
            else if (userMission.MasterMission.MissionType == MissionTypeEnum.WEEKLY_MISSION)
            {
                // Same rule by week: a completion in a later week than the start records
                // StartDate.
                long startOfMissionDate = TimeHelper.BeginWeekTimeStamp(userMission.StartDate);
                long startOfCurDate = TimeHelper.BeginWeekTimeStamp(curDate);
                if (startOfCurDate > startOfMissionDate)
                {
                    userMission.CompletedDate = userMission.StartDate;
                }
                else
                {
                    userMission.CompletedDate = curDate;
                }
            }
            else
            {
                userMission.CompletedDate = curDate;
            }

            // Any positive progress is replaced by the target, e.g. ConditionTime 5 with progress
            // 7 stores 5.
            if (progress > 0)
            {
                userMission.Progress = userMission.MasterMission.ConditionTime;
            }

            // Persisting first updates the push lookups and clears the badge caches before
            // dependents are checked.
            Update(userMission);

            // The id is appended even if already present; the Intersect in ValidateMissionReward
            // ignores duplicates.
            lock (_lockCompletedList)
            {
                CompletedMissionIds.Add(missionId);
            }

            // Lets a special area tied to this mission id be unlocked.
            SF.Get<AreaService>().UnlockSpecialArea(missionId);

            // When this was the last open sub mission, its main is marked COMPLETED directly
            // through Update, without the logging, area unlock or CompletedMissionIds entry that
            // CompleteMission adds.
            if (userMission.MasterMission.SubType == SubTypeEnum.SUB)
            {
                // The main is found by searching definitions whose MissionSubList contains this
                // id, through a CRUD fetched from CRUDFactory.
                UserMission mainMission = CRUDFactory.GetCRUDByModel<UserMission>().GetListAll().FirstOrDefault(s => s.MasterMission.SubType == SubTypeEnum.MAIN && s.MasterMission.MissionSubList.Any(m => m.Id == missionId));
                if (mainMission != null)
                {
                    // Completes the main only if every sub is complete and the main is still
                    // incomplete.
                    if (mainMission.SubMissionList.All(s => s.IsCompleted) && mainMission.IsNotCompleteStatus)
                    {
                        mainMission.StatusType = MissionStatusTypeEnum.COMPLETED;
                        mainMission.CompletedDate = TimeHelper.CurrentTimeStamp();
                        Update(mainMission);
                    }
                }
            }

            // The block handed to ThreadUtil.Run writes tutorial and completion logs, runs
            // follow-up checks for specific missions, and rebuilds the sorted list; the caller
            // does not wait on it here.
            ThreadUtil.Run(() =>
            {
                TutorialAction tutorialAction = new TutorialAction(missionId, true);
                tutorialAction.Write();
                if (tutorialAction.TutorialPoint != 0)
                {
                    //for log
                    LANBETOLogBuilder logBuilder = new LANBETOLogBuilder();
                    logBuilder.SetName("TUTORIAL");
                    logBuilder.Append("tutorial_point", tutorialAction.TutorialPoint.ToString());
                    LANBETOLog.LogEvent(logBuilder);
                }

                // The mission is read back from storage for the log so the logged status is the
                // stored one.
                MissionStatusTraceAction action = new MissionStatusTraceAction(missionId);
                ActionWriter.InitWithAction(action).Write();

                LANBETOLogBuilder logComletedMissionBuilder = new LANBETOLogBuilder();
                UserMission missionData = CRUDFactory.GetCRUDByModel<UserMission>().FindById(missionId);
                logComletedMissionBuilder.SetName("MISSION_COMPLETED");
                logComletedMissionBuilder
                    .Append("mission_id", missionId)
                        .Append("status_type", missionData.StatusType)
                        .Append("mission_type", missionData.MasterMission.MissionType)
                        .Append("condition_type", missionData.MasterMission.ConditionType)
                    ;
                LANBETOLog.LogEvent(logComletedMissionBuilder);

                // GetAvailableMission runs validation over every mission, which can also activate
                // newly unlocked ones.
                List<UserMission> missionAvailableList = GetAvailableMission(false);

                // Under v2, finishing MISSION_VER2_13 sets the help flag and rechecks every
                // available PAGE_2 mission so already-met conditions complete at once.
                if (missionId == GameDefine.MISSION_VER2_13 && VersionControl.IsApplyPushMissionV2)
                {
                    SF.Get<UserPreferenceService>().SetBool(GameDefine.HELP_EVENT_QUEST_FIRST_SHOW, true);

                    //re-check mission after complete mission 13
                    IEnumerable<UserMission> selectedMissionList = missionAvailableList
                        .Where(s => s.MasterMission.MainMission != null && s.MasterMission.MainMission.PageType == PageType.PAGE_2);
                    foreach (UserMission mission in selectedMissionList)
                    {
                        this.ReCheckMission(mission.Id);
                    }
                }

                // Without v2, finishing MISSION_4 plays the same help flag role and triggers a
                // collection reward check.
                if (missionId == GameDefine.MISSION_4 && !VersionControl.IsApplyPushMissionV2)
                {
                    SF.Get<UserPreferenceService>().SetBool(GameDefine.HELP_EVENT_QUEST_FIRST_SHOW, true);
                    SF.Get<CollectionRewardService>().CheckViewCollection(false); //Show can complete collection reward
                }

                // Rebuilt last, after the follow-up completions above, so the order includes them.
                lock (_lockList)
                {
                    this.SortedUserMission.Clear();
                    this.GetSortedUserMission();
                }
            });
        }

        // Sync runs whether or not the status changed.
        UserDataSyncService.SyncForLogic(DataLogicType.MISSION);

        result.result = BusinessResult.SUCCESS;
        return result;
    }

    /// <summary>
    /// Complete miss + progress 0, for Inactived mission
    /// </summary>
    /// <param name="missionId"></param>
    /// <returns></returns>
    public BusinessResult CompleteInactiveMission(string missionId)
    {
        // Returns FAIL only for a missing record; every other path returns SUCCESS after syncing,
        // whether or not anything changed.
        BusinessResult result = new BusinessResult();
        UserMission userMission = _userMissionCrud.FindById(missionId, true);

        if (userMission == null)
        {
            result.result = BusinessResult.FAIL;
            result.errorCode = BusinessResult.ERROR_CODE_MISSION_NOT_FOUND;
            result.errorMessage = BusinessResult.ERROR_MESSAGE_MISSION_NOT_FOUND;
            return result;
        }

        // VIEWED or PRECOMPLETED missions complete only when active; inactive ones keep their
        // status so a later call can finish them.
        if (userMission.StatusType == MissionStatusTypeEnum.VIEWED || userMission.StatusType == MissionStatusTypeEnum.PRECOMPLETED)
        {
            if (userMission.IsActived)
            {
                //is ready for complete
                this.CompleteMission(userMission.Id);
            }
            //if ignore show, saving it for next time
        }
        else if (userMission.StatusType == MissionStatusTypeEnum.NEW && !VersionControl.IsApplyPushMissionV2)
        {
            //check mission is available to complete, use in while no ui in server or game unavailable
            userMission.StatusType = MissionStatusTypeEnum.PRECOMPLETED;
            // Without v2, a NEW push mission is staged as PRECOMPLETED; Update then also queues it
            // in PrecompletedPushMission. Under v2 a NEW mission is left unchanged.
            this.Update(userMission);
        }

        UserDataSyncService.SyncForLogic(DataLogicType.MISSION);

        result.result = BusinessResult.SUCCESS;
        return result;
    }

    /// <summary>
    /// Applies an arena result relayed through a guild action to arena missions of the action's
    /// season, either all checkable ones or only the given id. ARENA_POINT adds the point delta
    /// carried by the action, PLAY_PVP_N counts one battle (only wins for WIN-type missions), then
    /// each mission is completed or persisted.
    /// </summary>
    public void CheckMissionArena(UserGuildAction userAction, string missionId = "")
    {
        List<UserMission> lstUserMission = new List<UserMission>();
        if(string.IsNullOrEmpty(missionId))
        {
            // Without an id, every checkable arena mission of that season is processed, whatever
            // its condition type.
            lstUserMission = _userMissionCrud.GetListAll().Where(s => s.IsCheckMission && s.IsArenaMission && s.MasterMission.SeasonId == userAction.ArenaSeasonId).ToList();
        }
        else
        {
            UserMission mission = _userMissionCrud.FindById(missionId, true);
            if(mission != null && mission.IsCheckMission && mission.IsArenaMission && mission.MasterMission.SeasonId == userAction.ArenaSeasonId)
            {
                lstUserMission.Add(mission);
            }
        }

        foreach (UserMission userMission in lstUserMission)
        {
            // ArenaPoint is a delta, so a lost battle with negative points lowers progress.
            if(userMission.MasterMission.ConditionType == MissionConditionTypeEnum.ARENA_POINT)
            {
                userMission.Progress += userAction.ArenaPoint;
            }

            if (userMission.MasterMission.ConditionType == MissionConditionTypeEnum.PLAY_PVP_N)
            {
                if (userMission.MasterMission.ResultType == ResultTypeEnum.WIN)
                {
                    if (userAction.BattleResultType == ResultTypeEnum.WIN)
                    {
                        ++userMission.Progress;
                    }
                }
                else
                {
                    ++userMission.Progress;
                }
            }

            // CompleteMission receives the progress so the stored value is capped at
            // ConditionTime.
            if (CheckConditionTime(userMission))
            {
                this.CompleteMission(userMission.Id, userMission.Progress);
            }
            else
            {
                Update(userMission);
            }
        }
    }

    /// <summary>
    /// Applies a local arena result to checkable arena missions of its season. Daily arena missions
    /// and guild-page missions take the result incrementally when active and are then completed or
    /// persisted even when inactive. Other arena missions are event missions recomputed from season
    /// totals.
    /// </summary>
    public void CheckMissionArena(ArenaResult arenaResult)
    {
        List<UserMission> lstUserMission = _userMissionCrud.GetListAll()
                                        .Where(s => s.IsCheckMission && s.IsArenaMission && s.MasterMission.SeasonId == arenaResult.SeasonId)
                                        .ToList();

        foreach(UserMission userMission in lstUserMission)
        {
            if(userMission.IsDailyArenaMission || (userMission.MasterMission.MainMission != null && userMission.MasterMission.MainMission.PageType == PageType.GUILD))
            {
                if (userMission.IsActived)
                {
                    if (userMission.MasterMission.ConditionType == MissionConditionTypeEnum.ARENA_WIN_CONTINUES)
                    {
                        // Win streak is an absolute value, so progress is overwritten, not added.
                        userMission.Progress = arenaResult.WinContinues;
                    }
                    else if (userMission.MasterMission.ConditionType == MissionConditionTypeEnum.ARENA_POINT)
                    {
                        // Example: points going from 1200 to 1230 add 30; a drop to 1180 subtracts
                        // 20.
                        userMission.Progress += arenaResult.CurrentArenaPoint - arenaResult.OldArenaPoint;
                    }
                    else if (userMission.MasterMission.ConditionType == MissionConditionTypeEnum.PLAY_PVP_N)
                    {
                        if (userMission.MasterMission.ResultType == ResultTypeEnum.WIN)
                        {
                            if (arenaResult.IsWinner)
                            {
                                ++userMission.Progress;
                            }
                        }
                        else
                        {
                            ++userMission.Progress;
                        }
                    }
                }

                // Progress from an earlier call can still complete an inactive mission here
                // because this check is outside the IsActived branch.
                if (CheckConditionTime(userMission))
                {
                    this.CompleteMission(userMission.Id, userMission.Progress);
                }
                else
                {
                    Update(userMission);
                }
            }
            else
            {
                //Event arena mission
                CheckMissionArena(userMission.Id);
            }
        }
    }

    /// <summary>
    /// Recomputes an event arena mission from the current season record instead of counting
    /// increments, so repeated calls give the same progress. It requires a current season matching
    /// the mission's season, plus IsCheckMission and IsEventArenaMission.
    /// </summary>
    private void CheckMissionArena(string missionId)
    {
        UserMission userMission = _userMissionCrud.FindById(missionId, true);
        UserArenaSeason currentSeason = SF.Get<ArenaService>().GetCurrentUserSeason(false);

        if (currentSeason != null && userMission != null && currentSeason.Id == userMission.MasterMission.SeasonId && userMission.IsCheckMission && userMission.IsEventArenaMission)
        {
            if (userMission.MasterMission.ConditionType == MissionConditionTypeEnum.ARENA_WIN_CONTINUES)
            {
                userMission.Progress = currentSeason.WinContinues;
            }
            else if (userMission.MasterMission.ConditionType == MissionConditionTypeEnum.ARENA_POINT)
            {
                // Absolute season points, unlike the delta used for daily and guild arena
                // missions.
                userMission.Progress = currentSeason.ArenaPoint;
            }
            else if (userMission.MasterMission.ConditionType == MissionConditionTypeEnum.PLAY_PVP_N)
            {
                if (userMission.MasterMission.ResultType == ResultTypeEnum.WIN)
                {
                    userMission.Progress = currentSeason.TotalWin;
                }
                else
                {
                    userMission.Progress = currentSeason.TotalBattle;
                }
            }

            if (CheckConditionTime(userMission))
            {
                this.CompleteMission(userMission.Id, userMission.Progress);
            }
            else
            {
                Update(userMission);
            }
        }
    }

    /// <summary>
    /// Claims a COMPLETED mission's reward: optional validation, reward grant through
    /// Gamerewardservice, then status DONE, a reward action record and a sync. A failed grant
    /// returns the failure and leaves the mission COMPLETED so it can be claimed again.
    /// </summary>
    public BusinessResult ReceiveReward(string missionId, bool isValidate = true)
    {
        // check dieu kien cua Mission
        BusinessResult result = new BusinessResult();

        // Passing isValidate false skips schedule, filter and prerequisite checks; the status
        // check below still applies.
        if (isValidate)
        {
            result = this.ValidateMissionReward(missionId);
            if (result.result == BusinessResult.FAIL)
            {
                return result;
            }
        }

        // Only COMPLETED missions can be claimed; DONE, PRECOMPLETED and every other status fail
        // with not-enough-conditions.
        UserMission userMission = _userMissionCrud.FindById(missionId, true);
        if (userMission.StatusType != MissionStatusTypeEnum.COMPLETED)
        {
            result.result = BusinessResult.FAIL;
            result.errorCode = BusinessResult.ERROR_CODE_NOT_ENOUGH_CONDITIONS;
            result.errorMessage = BusinessResult.ERROR_MESSAGE_NOT_ENOUGH_CONDITIONS;
            return result;
        }

        // Begin and Commit bracket the reward grant together with the DONE status change and the
        // action record.
        StorageHelper.Begin();

        Gamerewardservice gamerewardservice = SF.Get<Gamerewardservice>();
        // isAllCheck is false only for push missions claimed with validation; everything else asks
        // the reward service for its full checks.
        bool isAllCheck = !(userMission.MasterMission.MissionType == MissionTypeEnum.PUSH_MISSION && isValidate);
        result = gamerewardservice.ReceiveReward(userMission.MasterMission.RewardId, isAllCheck, ActionLogType.MISSION_REWARD, missionId, false);
        // The failure path also commits, so the bracket opened above is closed before returning.
        if (result.result == BusinessResult.FAIL)
        {
            StorageHelper.Commit();
            return result;
        }

        // neu Reward OK update reward status
        userMission.StatusType = MissionStatusTypeEnum.DONE;
        // Update removes a push mission from the push lookups because DONE is no longer an
        // incomplete status.
        this.Update(userMission);

        MissionRewardAction action = new MissionRewardAction(missionId);
        ActionWriter.InitWithAction(action).Write();
        
        // Commit comes before the sync, so the sync sees the written state.
        StorageHelper.Commit();
        UserDataSyncService.SyncForLogic(DataLogicType.MISSION);
        
        return result;
    }

    /// <summary>
    /// Periodic reset for non-SUB daily missions and for weekly ones started at or before the
    /// current week's start. A mission completed today is skipped; one completed earlier but still
    /// unclaimed has its reward sent to the gift box before it resets to NEW with zero progress and
    /// a fresh StartDate. Sub missions of a MAIN follow the same rule, and DAILY_LOGIN missions are
    /// re-validated and completed for the new day.
    /// </summary>
    public void ResetMission()
    {
        // Every non-SUB daily mission is considered, regardless of StartDate; the completed-today
        // check below decides which are kept.
        List<UserMission> lstTransNormal = _userMissionCrud.GetListAll().Where(m => m.MasterMission.SubType != SubTypeEnum.SUB && m.MasterMission.MissionType == MissionTypeEnum.DAILY_MISSION).ToList();
        long beginDayOfWeek = TimeHelper.BeginWeekTimeStamp();
        // Weekly missions started after the current week began are excluded, so they keep their
        // progress.
        List<UserMission> lstTransWeekly = _userMissionCrud.GetListAll().Where(m => m.MasterMission.SubType != SubTypeEnum.SUB && m.MasterMission.MissionType == MissionTypeEnum.WEEKLY_MISSION && (beginDayOfWeek >= m.StartDate)).ToList();

        List<UserMission> lstTranTotal = new List<UserMission>();
        lstTranTotal.AddRange(lstTransNormal);
        lstTranTotal.AddRange(lstTransWeekly);
        foreach (UserMission t in lstTranTotal)
        {
            // Completion is compared by calendar day, e.g. completed yesterday means
            // begin-of-yesterday < begin-of-today, so it resets.
            if (t.IsCompleted)
            {
                long completedDate = TimeHelper.BeginDayTimeStamp(t.CompletedDate);
                long curDate = TimeHelper.BeginDayTimeStamp();
                if (curDate <= completedDate)
                {
                    continue;
                }
                else
                {
                    // Only unclaimed COMPLETED missions are paid out; DONE ones were already
                    // claimed.
                    if (t.StatusType == MissionStatusTypeEnum.COMPLETED)
                    {
                        SF.Get<GiftboxService>().SendGift(t.MasterMission.RewardId, SourceTypeEnum.MISSION, string.Empty, t.MasterMission.Title + " のミッションクリア報酬です。", true);
                    }
                }
            }
            // Reset happens for missions that were never completed too, so partial progress is
            // wiped.
            t.Progress = 0;
            t.StatusType = MissionStatusTypeEnum.NEW;
            t.StartDate = TimeHelper.CurrentTimeStamp();
            this.Update(t);

            // Sub missions are reset without touching their StartDate.
            if (t.MasterMission.SubType == SubTypeEnum.MAIN)
            {
                List<UserMission> subMissions = t.SubMissionList;
                for (int i = 0; i < subMissions.Count; i++)
                {
                    // The continue skips only this sub mission, leaving it complete while its
                    // siblings reset.
                    if (subMissions[i].IsCompleted)
                    {
                        long subCompletedDate = TimeHelper.BeginDayTimeStamp(subMissions[i].CompletedDate);
                        long subCurDate = TimeHelper.BeginDayTimeStamp();
                        if (subCurDate <= subCompletedDate)
                        {
                            continue;
                        }
                        else
                        {
                            if (subMissions[i].StatusType == MissionStatusTypeEnum.COMPLETED)
                            {
                                SF.Get<GiftboxService>().SendGift(subMissions[i].MasterMission.RewardId, SourceTypeEnum.MISSION, string.Empty, subMissions[i].MasterMission.Title + " のミッションクリア報酬です。", true);
                            }
                        }
                    }
                    subMissions[i].Progress = 0;
                    subMissions[i].StatusType = MissionStatusTypeEnum.NEW;
                    this.Update(subMissions[i]);

                    // A DAILY_LOGIN sub mission is validated and then completed for today right
                    // away.
                    if (subMissions[i].MasterMission.ConditionType == MissionConditionTypeEnum.DAILY_LOGIN)
                    {
                        BusinessResult result = this.ValidateMission(subMissions[i].Id);

                        if (result.result == BusinessResult.SUCCESS)
                        {
                            this.CheckDailyLoginMission(subMissions[i].Id);
                        }
                    }
                }
            }
            else if (t.MasterMission.ConditionType == MissionConditionTypeEnum.DAILY_LOGIN)
            {
                // Standalone DAILY_LOGIN missions are validated and completed for the new day as
                // well.
                BusinessResult result = this.ValidateMission(t.Id);

                if (result.result == BusinessResult.SUCCESS)
                {
                    this.CheckDailyLoginMission(t.Id);
                }
            }
        }
    }

    /// <summary>
    /// Full refresh, run inside StorageHelper Begin and Commit: reloads CompletedMissionIds,
    /// validates every definition allowed on this device and, with isCheckComplete, completes or
    /// stages missions whose conditions are already met. Afterwards it rebuilds the sorted list,
    /// the precompleted push map and the guerrilla mission.
    /// </summary>
    public void UpdateUserMission(bool isCheckComplete = false)
    {
        // Definitions for other device types are not validated here; ValidateMission would
        // deactivate them if reached another way.
        List<MasterMission> allMasterMission = Crud.GetListAll()
            .Where(s => VersionControl.CheckDeviceType(s.DeviceType))
            .ToList();

        StorageHelper.Begin();

        //update CompletedMissionIds
        lock (_lockCompletedList)
        {
            // Reloaded before any validation so prerequisite checks see the current stored
            // completions, not an appended in-memory list.
            CompletedMissionIds = new ConcurrentList<string>(_userMissionCrud.GetListAll().Where(s => s.IsCompleted).Select(s => s.Id).ToList());
        }
        
        foreach (MasterMission m in allMasterMission)
        {
            BusinessResult result = ValidateMission(m.Id);

            // Validation runs even without isCheckComplete, so activation states are refreshed in
            // both modes.
            if (isCheckComplete && result.result == BusinessResult.SUCCESS)
            {
                // DAILY_LOGIN missions are completed here and also reach ReCheckMission through
                // the else branch below.
                if (m.ConditionType == MissionConditionTypeEnum.DAILY_LOGIN)
                {
                    CheckDailyLoginMission(m.Id);
                }

                // Under v2 the event-init mission is staged as PRECOMPLETED once any stage of the
                // initial special area is COMPLETED, instead of being completed directly.
                if(m.ConditionType == MissionConditionTypeEnum.CLEAR_STAGE_EVENT_INIT && VersionControl.IsApplyPushMissionV2)
                {
                    string initAreaId = SF.Get<AreaService>().GetInitSpecialArea();
                    // Example: one completed stage in that area is enough; the mission must also
                    // be not already IsCompleted.
                    if (_userQuestCrud.GetListAll().Any(s => s.AreaId == initAreaId && s.StatusType == QuestStatusTypeEnum.COMPLETED))
                    {
                        UserMission userMission = _userMissionCrud.FindById(m.Id, true);
                        if(userMission != null && !userMission.IsCompleted)
                        {
                            userMission.StatusType = MissionStatusTypeEnum.PRECOMPLETED;
                            Update(userMission);
                        }
                    }
                }
                else
                {
                    // Any other validated mission is rechecked against stored totals.
                    ReCheckMission(m.Id);
                }
            }            
        }
        StorageHelper.Commit();

        // These rebuilds run after Commit so they read the committed statuses.
        lock (_lockList)
        {
            SortedUserMission.Clear();
            this.GetSortedUserMission();
        }
        // CheckPrecompletedPushMission fills and returns the existing dictionary, so this
        // assignment keeps the same instance.
        PrecompletedPushMission = CheckPrecompletedPushMission();
        PushMissionGuerrila = CheckMissionGuerrilla();
    }

    /// <summary>
    /// Full validation entry: unknown ids fail as not found, definitions for another device type
    /// are deactivated and fail as not found, and everything else goes through
    /// ValidateMissionReward with the scene.
    /// </summary>
    public BusinessResult ValidateMission(string missionId, SceneTypeEnum scene = SceneTypeEnum.NONE)
    {
        BusinessResult result = new BusinessResult();

        MasterMission masterMission = Crud.FindById(missionId);
        if (masterMission == null)
        {
            result.result = BusinessResult.FAIL;
            result.errorCode = BusinessResult.ERROR_CODE_MISSION_NOT_FOUND;
            result.errorMessage = BusinessResult.ERROR_MESSAGE_MISSION_NOT_FOUND;
            return result;
        }

        // Deactivation here also happens for a mission never created, since ActiveMission creates
        // records on demand.
        if(!VersionControl.CheckDeviceType(masterMission.DeviceType))
        {
            ActiveMission(missionId, false);
            result.result = BusinessResult.FAIL;
            result.errorCode = BusinessResult.ERROR_CODE_MISSION_NOT_FOUND;
            result.errorMessage = BusinessResult.ERROR_MESSAGE_MISSION_NOT_FOUND;
            return result;
        }

        // ValidateMissionReward repeats the definition lookup and may activate the mission on
        // success.
        result = ValidateMissionReward(missionId, scene);
        return result;
    }

    /// <summary>
    /// Checks in order: guild newbie match, event/weekly/daily date window, daily time window,
    /// group user filter, record existence, sub-mission shortcut, 90-day claim expiry,
    /// prerequisites and push-specific gates. A failing gate usually deactivates the mission
    /// through ActiveMission(id, false) and returns FAIL with its error code; passing all gates
    /// activates the mission unless it is for comeback users.
    /// </summary>
    public BusinessResult ValidateMissionReward(string missionId, SceneTypeEnum scene = SceneTypeEnum.NONE)
    {
        BusinessResult result = new BusinessResult();

        MasterMission masterMission = Crud.FindById(missionId);
        if (masterMission == null)
        {
            result.result = BusinessResult.FAIL;
            result.errorCode = BusinessResult.ERROR_CODE_MISSION_NOT_FOUND;
            result.errorMessage = BusinessResult.ERROR_MESSAGE_MISSION_NOT_FOUND;
            return result;
        }

        // Guild rules are taken from the main mission, so sub missions follow their parent's
        // newbie flag.
        MasterMission mainMission = masterMission.MainMission;

        //check newber guild
        if (mainMission != null && mainMission.PageType == PageType.GUILD)
        {
            UserGuild curUserGuild = SF.Get<GuildService>().GetMyGuildInData();

            // In a guild, the guild's newbie flag must equal the mission's; e.g. a non-newbie
            // guild member fails a newbie mission.
            if (curUserGuild != null && curUserGuild.IsNewbieGuild != mainMission.IsNewbieGuildMission)
            {
                ActiveMission(missionId, false);
                result.errorCode = BusinessResult.ERROR_CODE_NOT_ENOUGH_CONDITIONS;
                result.errorMessage = BusinessResult.ERROR_MESSAGE_NOT_ENOUGH_CONDITIONS;
                result.result = BusinessResult.FAIL;
                return result;
            }
            else if (curUserGuild == null && mainMission.IsNewbieGuildMission)
            {
                // Outside any guild, newbie guild missions fail; non-newbie guild missions pass
                // this gate.
                ActiveMission(missionId, false);
                result.errorCode = BusinessResult.ERROR_CODE_NOT_ENOUGH_CONDITIONS;
                result.errorMessage = BusinessResult.ERROR_MESSAGE_NOT_ENOUGH_CONDITIONS;
                result.result = BusinessResult.FAIL;
                return result;
            }
        }


        // Event, weekly and daily missions must be inside their date range and allowed weekdays.
        if (masterMission.MissionType == MissionTypeEnum.EVENT_MISSION || masterMission.MissionType == MissionTypeEnum.WEEKLY_MISSION || masterMission.MissionType == MissionTypeEnum.DAILY_MISSION)
        {
            if (!TimeHelper.InDate(masterMission.StartDate, masterMission.EndDate, masterMission.DayOfWeekTypeList))
            {
                ActiveMission(missionId, false);
                result.errorCode = BusinessResult.ERROR_CODE_MISSION_EXPIRED;
                result.errorMessage = BusinessResult.ERROR_MESSAGE_MISSION_EXPIRED;
                result.result = BusinessResult.FAIL;
                return result;
            }
        }

        // Daily missions must also be inside their time-of-day window.
        if (masterMission.MissionType == MissionTypeEnum.DAILY_MISSION)
        {
            if (!TimeHelper.InTime(masterMission.StartTime, masterMission.EndTime))
            {
                ActiveMission(missionId, false);
                result.errorCode = BusinessResult.ERROR_CODE_MISSION_EXPIRED;
                result.errorMessage = BusinessResult.ERROR_MESSAGE_MISSION_EXPIRED;
                result.result = BusinessResult.FAIL;
                return result;
            }
        }

        // A group without a user filter list is not checked here; a null group skips the check.
        UserFilterService userFilterService = SF.Get<UserFilterService>();
        if (masterMission.MasterMissionGroup != null && !userFilterService.CheckValidUser(masterMission.MasterMissionGroup.UserFilterList))
        {
            ActiveMission(missionId, false);
            result.errorCode = BusinessResult.ERROR_CODE_USER_INVALID;
            result.errorMessage = BusinessResult.ERROR_MESSAGE_USER_INVALID;
            result.result = BusinessResult.FAIL;
            return result;
        }

        UserMission userMission = _userMissionCrud.FindById(masterMission.Id, true);
        if (userMission == null)
        {
            // Creating the missing record inactive lets the checks below run on it; a refused
            // creation returns the result whose result value was never set.
            userMission = this.ActiveMission(missionId, false);
            if (userMission == null)
            {
                // This result was created fresh and not marked, so its outcome is whatever
                // BusinessResult starts with.
                return result;
            }
        }

        //If is sub mission
        if (userMission.MasterMission.SubType == SubTypeEnum.SUB)
        {
            // Sub missions skip expiry and prerequisite checks: they are activated if needed and
            // succeed, relying on their main's validation.
            if(!userMission.IsActived)
            {
                ActiveMission(missionId, true);
            }
            result.result = BusinessResult.SUCCESS;
            return result;
        }

        // An EXPIRED record with no completion date is passed to CompleteMission.
        if (userMission.StatusType == MissionStatusTypeEnum.EXPIRED && userMission.CompletedDate == 0)
        {
            CompleteMission(masterMission.Id);
        }

        // Completed missions only expire after more than EXPIRED_COMPLETED_MISSION days unclaimed,
        // and they skip the prerequisite check below.
        if (userMission.StatusType == MissionStatusTypeEnum.COMPLETED && userMission.CompletedDate > 0)
        {
            // Expiry both marks EXPIRED and deactivates, through Update, so GetAvailableMission
            // stops listing it.
            if (TimeHelper.DurationInDays(TimeHelper.CurrentTimeStamp(), userMission.CompletedDate) > EXPIRED_COMPLETED_MISSION)
            {
                userMission.StatusType = MissionStatusTypeEnum.EXPIRED;
                userMission.IsActived = false;
                this.Update(userMission);

                result.errorCode = BusinessResult.ERROR_CODE_MISSION_EXPIRED;
                result.errorMessage = BusinessResult.ERROR_MESSAGE_MISSION_EXPIRED;
                result.result = BusinessResult.FAIL;
                return result;
            }
        }
        else if (userMission.StatusType != MissionStatusTypeEnum.PRECOMPLETED)
        {
            // PRECOMPLETED missions skip this block, so a staged mission is not blocked by
            // prerequisites.
            lock (_lockCompletedList)
            {
                // All ids in MissionList must be completed; Intersect yields distinct ids, so
                // duplicates in CompletedMissionIds do not inflate the count. Example:
                // prerequisites {A,B} with completed {A,C} give 1 of 2 and fail.
                List<string> missionIds = masterMission.MissionList.Select(m => m.Id).ToList();
                //Check mission status
                if (CompletedMissionIds.Intersect(missionIds).Count() != missionIds.Count())
                {
                    // Failing prerequisites deactivates the mission, which sends an unclaimed
                    // COMPLETED reward to the gift box in ActiveMission.
                    ActiveMission(missionId, false);
                    result.errorCode = BusinessResult.ERROR_CODE_NOT_ENOUGH_CONDITIONS;
                    result.errorMessage = BusinessResult.ERROR_MESSAGE_NOT_ENOUGH_CONDITIONS;
                    result.result = BusinessResult.FAIL;
                    return result;
                }
            }

            if (masterMission.MissionType == MissionTypeEnum.PUSH_MISSION)
            {
                // An inactive MISSION_15 returns without activation and without setting the result
                // value.
                if (masterMission.Id == GameDefine.MISSION_15 && !userMission.IsActived)
                {
                    return result;
                }

                // Under v2, this push mission is deactivated and fails while the initial special
                // area fails validation.
                if(VersionControl.IsApplyPushMissionV2 && masterMission.ConditionType == MissionConditionTypeEnum.CLEAR_STAGE_ULTIMATE_EVENT_INIT)
                {
                    AreaService areaService = SF.Get<AreaService>();
                    if (areaService.ValidateArea(areaService.GetInitSpecialArea()).result == BusinessResult.FAIL)
                    {
                        ActiveMission(missionId, false);
                        result.result = BusinessResult.FAIL;
                        return result;
                    }
                }
            }
        }

        // Comeback-user missions pass validation but are not activated here;
        // ResetAllComeBackMission does that.
        if (masterMission.IsMissionForComeBackUser)
        {
            //return for come back user
        }
        else
        {
            // ActiveMission is a no-op when the record is already active.
            ActiveMission(masterMission.Id);
        }

        result.result = BusinessResult.SUCCESS;
        return result;
    }

    /// <summary>
    /// Creates or toggles a mission's active flag and returns the record, or null when a missing
    /// record may not be created under the register-version filter. Changes propagate to sub
    /// missions of a MAIN; deactivating a COMPLETED mission turns it DONE and mails its reward;
    /// activating stamps StartDate and schedules ReCheckMission.
    /// </summary>
    public UserMission ActiveMission(string userMissionId, bool isActived = true)
    {
        UserMission userMission = _userMissionCrud.FindById(userMissionId, true);
        bool isNew = false;
        // A missing record is created as NEW and always goes through the change block, even when
        // isActived is false.
        if (userMission == null)
        {
            //chi check version ko register dc detail mission trong user filter
            UserFilterService userFilterService = SF.Get<UserFilterService>();
            MasterMission masterMission = Crud.FindById(userMissionId);
            // Only the register-version part of the user filter is checked when creating; the full
            // filter is ValidateMissionReward's job.
            if (masterMission != null && masterMission.MasterMissionGroup != null && !userFilterService.CheckFilterResgiterVersion(masterMission.MasterMissionGroup.UserFilterList))
            {
                return null;
            }

            userMission = new UserMission
            {
                Id = userMissionId,
                StatusType = MissionStatusTypeEnum.NEW,
            };
            isNew = true;
        }
        // Unchanged existing records are returned as they are, without writes.
        if (userMission.IsActived != isActived || isNew)
        {
            MasterMission mission = userMission.MasterMission;
            // Activating a push mission writes a tutorial action and logs its tutorial point when
            // non-zero.
            if (mission.MissionType == MissionTypeEnum.PUSH_MISSION && isActived)
            {
                //for log
                TutorialAction tutorialAction = new TutorialAction(userMissionId, false);
                tutorialAction.Write();
                if (tutorialAction.TutorialPoint != 0)
                {
                    LANBETOLogBuilder logBuilder = new LANBETOLogBuilder();
                    logBuilder.SetName("TUTORIAL");
                    logBuilder.Append("tutorial_point", tutorialAction.TutorialPoint.ToString());
                    LANBETOLog.LogEvent(logBuilder);
                }
            }

            // Sub missions of a MAIN take the main's active flag; new mains update their subs with
            // isRecord false.
            if (mission.SubType == SubTypeEnum.MAIN)
            {
                //enable sub mission
                foreach (UserMission m in userMission.SubMissionList)
                {
                    m.IsActived = isActived;
                    this.Update(m, !isNew);
                }
            }

            //save history
            if (userMission.StatusType == MissionStatusTypeEnum.COMPLETED && !isActived)
            {
                // Deactivating an unclaimed completed mission pays its reward through the gift box
                // and marks it DONE.
                userMission.StatusType = MissionStatusTypeEnum.DONE;
                SF.Get<GiftboxService>().SendGift(mission.RewardId, SourceTypeEnum.MISSION, string.Empty, mission.Title + " のミッションクリア報酬です。", true);
            }
            // StartDate restarts on activation, which also moves the period used by daily and
            // weekly date logic.
            if (isActived)
            {
                userMission.StartDate = TimeHelper.CurrentTimeStamp();
            }

            userMission.IsActived = isActived;
            // New records are persisted with isRecord false; toggles of existing records are
            // recorded.
            this.Update(userMission, !isNew);

            // Activation is followed by a recheck handed to ThreadUtil.Run, so conditions met
            // before activation complete without a new event.
            ThreadUtil.Run(() =>
            {
                if (isActived)
                {
                    this.ReCheckMission(mission.Id);
                }
            });
        }

        return userMission;
    }

    /// <summary>
    /// Completes a daily-login mission once per calendar day: when it was never completed
    /// (CompletedDate 0) or last completed on an earlier day. Example: completed yesterday 22:00
    /// completes again today; completed earlier today does nothing. A missing record is ignored.
    /// </summary>
    public void CheckDailyLoginMission(string missionId)
    {
        UserMission userMission = _userMissionCrud.FindById(missionId, true);
        if (userMission == null)
        {
            return;
        }
        // Day starts are compared, not raw timestamps, so any time today counts as the same day.
        long completedDate = TimeHelper.BeginDayTimeStamp(userMission.CompletedDate);
        long curDate = TimeHelper.BeginDayTimeStamp();
        if (userMission.CompletedDate == 0 || curDate > completedDate)
        {
            this.CompleteMission(missionId);
        }
    }

    /// <summary>
    /// Re-evaluates an incomplete mission and its incomplete sub missions against stored totals,
    /// for condition types whose state can be read without a new event. Missing or already-complete
    /// missions are skipped.
    /// </summary>
    public void ReCheckMission(string missionId)
    {
        UserMission userMission = _userMissionCrud.FindById(missionId, true);
        if (userMission != null && userMission.IsNotCompleteStatus)
        {
            List<UserMission> missions = new List<UserMission>();
            missions.Add(userMission);
            // Sub missions are checked after the main; already-complete subs are skipped.
            missions.AddRange(userMission.SubMissionList.Where(s => !s.IsCompleted));

            foreach (UserMission um in missions)
            {
                MasterMission mm = um.MasterMission;

                // Cumulative-total checks apply only to one-shot missions; replayable, daily and
                // weekly missions count increments from events instead.
                if (!mm.IsReplay && mm.MissionType != MissionTypeEnum.DAILY_MISSION && mm.MissionType != MissionTypeEnum.WEEKLY_MISSION)
                {
                    //The xxx_N mission shouldn't include daily and weekly mission.
                    if (mm.ConditionType == MissionConditionTypeEnum.USER_LEVEL ||
                        mm.ConditionType == MissionConditionTypeEnum.QUEST_CLEAR ||
                        mm.ConditionType == MissionConditionTypeEnum.TOTAL_LOGIN ||
                        mm.ConditionType == MissionConditionTypeEnum.MONSTER_OVERLIMIT_N)
                    {
                        // The mission id is passed so only this mission is compared against the
                        // stored total.
                        CheckCompleteMission(mm.ConditionType, um.Id, null);
                    }
                    else if (mm.ConditionType == MissionConditionTypeEnum.RENTAL_N)
                    {
                        // Rental counts come from achievement totals in CompleteMissionRental.
                        CompleteMissionRental(um.Id);
                    }
                    else if (mm.ConditionType == MissionConditionTypeEnum.BE_RENTAL_N)
                    {
                        // Be-rental counts come from achievement totals in
                        // CompleteMissionBERental.
                        CompleteMissionBERental(um.Id);
                    }
                }

                    //re-check for push mission v1.3.0
                    if (mm.ConditionType == MissionConditionTypeEnum.FUSION && mm.MissionType == MissionTypeEnum.PUSH_MISSION)
                    {
                        // This chain runs separately from the block above; a push fusion mission
                        // completes once any fusion has been recorded.
                        CheckCompletePushMissionFusion(um.Id);
                    }
                    else if (mm.ConditionType == MissionConditionTypeEnum.MONSTER_OVERLIMIT_LEVEL)
                    {
                        // Over-limit level missions look for any owned monster that already
                        // reaches the required level.
                        CheckCompleteMission(mm.ConditionType, um.Id);
                    }
                    else if (um.IsEventArenaMission)
                    {
                        // Event arena missions are recomputed from the current season totals.
                        CheckMissionArena(um.Id);
                    }
                else if (mm.ConditionType == MissionConditionTypeEnum.DAILY_LOGIN)
                {
                    // Daily-login missions are completed for today if not yet completed today.
                    this.CheckDailyLoginMission(mm.Id);
                }
            }
        }
    }

    /// <summary>
    /// Completes quest-clear missions. With a stage id, only that stage counts and QUEST_CLEAR_N
    /// progress can grow; without one, every COMPLETED stage counts but QUEST_CLEAR_N is not
    /// advanced. Returns SUCCESS when at least one mission was completed, otherwise the unset
    /// result.
    /// </summary>
    private BusinessResult CompleteQuestClear(string missionId = null, string stageId = null)
    {
        BusinessResult result = new BusinessResult();

        // Example: after a catch-up with no stage id, a QUEST_CLEAR mission whose StageId is among
        // completed stages is completed.
        List<string> stageIds = new List<string>();
        // finish a mission
        if (stageId != null)
        {
            stageIds.Add(stageId);
        }
        // ex : timer complete this mission
        else
        {
            // Catch-up path: all stages ever completed are treated as cleared.
            stageIds = _userQuestCrud.GetListAll().Where(q => q.StatusType == QuestStatusTypeEnum.COMPLETED).Select(q => q.StageId).ToList();
        }

        // With a mission id, only that mission is processed, and only when it is checkable.
        List<UserMission> missionList = new List<UserMission>();
        // for complete from missionId from Summary
        if (missionId != null)
        {
            // Looked up with the one-argument FindById, unlike the forced lookups elsewhere.
            UserMission um = _userMissionCrud.FindById(missionId);
            if (um != null && um.IsCheckMission)
            {
                missionList.Add(um);
            }
        }
        else
        {
            // Without a mission id, all available leaf missions of the three quest-clear
            // conditions are processed.
            missionList = GetAvailableMission(false)
                .Where(m => m.MasterMission.ConditionType == MissionConditionTypeEnum.QUEST_CLEAR ||
                        m.MasterMission.ConditionType == MissionConditionTypeEnum.QUEST_CLEAR_MULTI ||
                        m.MasterMission.ConditionType == MissionConditionTypeEnum.QUEST_CLEAR_N).ToList();
        }

        foreach (UserMission mission in missionList)
        {
            if (mission.IsCheckMission)
            {
                //check in stage list
                if (mission.MasterMission.ConditionType != MissionConditionTypeEnum.QUEST_CLEAR_N && stageIds.Contains(mission.MasterMission.StageId))
                {
                    //QUEST_CLEAR do complete one time
                    this.CompleteMission(mission.Id);
                    // QUEST_CLEAR and QUEST_CLEAR_MULTI complete at once when their stage is in
                    // the list.
                    result.result = BusinessResult.SUCCESS;
                }
                else if (mission.MasterMission.ConditionType == MissionConditionTypeEnum.QUEST_CLEAR_N &&
                        stageId != null &&
                        this.CheckConditionQuestClear(mission.Id, stageId))
                {
                    //update progress for o vis
                    mission.Progress += 1;
                    // Example: ConditionTime 3, progress 2, clearing a qualifying stage makes 3
                    // and completes the mission.
                    if (this.CheckConditionTime(mission))
                    {
                        this.CompleteMission(mission.Id, mission.Progress);
                        result.result = BusinessResult.SUCCESS;
                    }
                    else
                    {
                        this.Update(mission);
                    }
                }
            }
        }

        return result;
    }

    /// <summary>
    /// Guild-relayed quest clear: only CLEAR_QUEST actions count, only for an incomplete, unlocked
    /// QUEST_CLEAR_N mission whose stage rules accept the action's stage.
    /// </summary>
    private void CompleteQuestClear(UserGuildAction userGuildAction, string missionId)
    {
        //only check battle type is normal - quest
        if (userGuildAction.UserActionType != UserGuildActionType.CLEAR_QUEST)
        {
            return;
        }

        UserMission userMission = _userMissionCrud.FindById(missionId, true);
        // IsLockMission keeps locked guild missions from counting.
        if (userMission != null && userMission.IsNotCompleteStatus && !userMission.IsLockMission)
        {
            MasterMission mission = userMission.MasterMission;

            // One qualifying clear adds one progress point, then completes or persists.
            if (mission.ConditionType == MissionConditionTypeEnum.QUEST_CLEAR_N &&
                       this.CheckConditionQuestClear(missionId, userGuildAction.StageId))
            {
                //update progress for o vis
                userMission.Progress += 1;
                if (this.CheckConditionTime(userMission))
                {
                    this.CompleteMission(userMission.Id, userMission.Progress);
                }
                else
                {
                    this.Update(userMission);
                }
            }
        }
    }

    /// <summary>
    /// Decides whether a cleared stage counts for a QUEST_CLEAR_N mission: an explicit StageList
    /// must contain it; otherwise the stage's area type and difficulty must match the mission's
    /// filters.
    /// </summary>
    public bool CheckConditionQuestClear(string missionId, string stageId)
    {
        UserMission userMission = _userMissionCrud.FindById(missionId);
        // A null stage id or unknown mission never qualifies.
        if (stageId == null || userMission == null)
        {
            return false;
        }

        // An explicit stage list takes priority and ignores the area and difficulty filters.
        List<CommonObj.Item> stageList = userMission.MasterMission.StageList;
        if (stageList != null && stageList.Count > 0)
        {
            List<string> missionStageIds = new List<string>();
            foreach (CommonObj.Item i in stageList)
            {
                missionStageIds.Add(i.Id);
            }
            if (!missionStageIds.Contains(stageId))
            {
                return false;
            }
        }
        else
        {
            // Without a list, the stage and its area must resolve through StageService.
            MasterArea area = SF.Get<StageService>().GetArea(stageId);
            MasterStage stage = SF.Get<StageService>().GetMasterStage(stageId);
            if (stage == null || area == null)
            {
                return false;
            }

            // AreaType NONE on the mission accepts stages of any area type.
            if (userMission.MasterMission.AreaType != AreaTypeEnum.NONE && userMission.MasterMission.AreaType != area.AreaType)
            {
                return false;
            }

            // An empty or missing difficulty list accepts any difficulty.
            if (userMission.MasterMission.DifficultTypeList != null && userMission.MasterMission.DifficultTypeList.Count > 0 && !userMission.MasterMission.DifficultTypeList.Contains(stage.DifficultType))
            {
                return false;
            }
        }

        return true;
    }

    /// <summary>
    /// process mission 110: complete count 
    /// </summary>
    /// <param name="isHost"></param>
    /// <param name="isWin"></param>
    public BusinessResult CompleteQuestClearMultiConditionTime(bool isHost, bool isWin)
    {
        // Counts multiplayer plays for available PLAY_MULTI_N missions: role HOST or GUEST must
        // match, ALL accepts either, and WIN-type missions need a win. One play adds one progress;
        // returns SUCCESS if any mission completed.
        BusinessResult result = new BusinessResult();

        // Candidates are leaf missions; validation inside GetAvailableMission may activate others
        // first.
        List<UserMission> missionList = GetAvailableMission(false)
            .Where(m => m.MasterMission.ConditionType == MissionConditionTypeEnum.PLAY_MULTI_N).ToList();

        foreach (UserMission mission in missionList)
        {
            if (mission.IsCheckMission)
            {
                // Example: a HOST-only mission ignores a play where isHost is false.
                if (mission.MasterMission.MultiRoleType != MultiRoleTypeEnum.ALL)
                {
                    if (mission.MasterMission.MultiRoleType == MultiRoleTypeEnum.HOST && !isHost)
                    {
                        continue;
                    }
                    else if (mission.MasterMission.MultiRoleType == MultiRoleTypeEnum.GUEST && isHost)
                    {
                        continue;
                    }
                }

                // Non-WIN result types count losses too.
                if(mission.MasterMission.ResultType == ResultTypeEnum.WIN && !isWin)
                {
                    continue;
                }

                //update progress for o vis
                mission.Progress += 1;
                // Below the target, the incremented progress is persisted through Update.
                if (this.CheckConditionTime(mission))
                {
                    this.CompleteMission(mission.Id, mission.Progress);
                    result.result = BusinessResult.SUCCESS;
                }
                else
                {
                    Update(mission);
                }
            }
        }

        return result;
    }

    /// <summary>
    /// process mission 111: mision pvp
    /// </summary>
    /// <param name="PvpType"></param>
    /// <param name="battleResult"></param>
    public BusinessResult CompletePlayPVP(PvPType PvpType, PvpModeType PvpMode, ResultTypeEnum battleResult, string missionId = "")
    {
        // Counts a PvP battle: PLAY_PVP missions are delegated to the push dispatcher, and
        // PLAY_PVP_N missions get one progress when result, PvP type and mode all match (ALL
        // accepts anything). Returns SUCCESS if any PLAY_PVP_N mission completed.
        BusinessResult result = new BusinessResult();
        List<UserMission> missionList = new List<UserMission>();
        // Without an id, arena-mode PLAY_PVP_N missions are excluded, since arena results are
        // handled by CheckMissionArena.
        if (string.IsNullOrEmpty(missionId))
        {
            missionList = GetAvailableMission(false)
                .Where(m => (m.MasterMission.ConditionType == MissionConditionTypeEnum.PLAY_PVP_N &&
                     m.MasterMission.PvpModeType != PvpModeType.ARENA) || m.MasterMission.ConditionType == MissionConditionTypeEnum.PLAY_PVP).ToList();
        }
        else
        {
            // With an id, that mission is processed whatever its mode.
            UserMission m = _userMissionCrud.FindById(missionId);
            if (m != null)
            {
                missionList.Add(m);
            }
        }

        foreach (UserMission mission in missionList)
        {
            if (mission.IsCheckMission)
            {
                // PLAY_PVP goes to the dispatcher's default branch, which completes the first
                // incomplete push mission with that condition, not necessarily this one.
                if(mission.MasterMission.ConditionType == MissionConditionTypeEnum.PLAY_PVP)
                {
                    CheckCompleteMission(MissionConditionTypeEnum.PLAY_PVP);
                    continue;
                }

                // Only WIN-type missions filter on the result; other result types count every
                // battle.
                if (mission.MasterMission.ResultType == ResultTypeEnum.WIN &&
                    mission.MasterMission.ResultType != battleResult)
                {
                    continue;
                }

                // PvPType ALL matches every battle type.
                if (mission.MasterMission.PvPType != PvPType.ALL &&
                    mission.MasterMission.PvPType != PvpType)
                {
                    continue;
                }

                // Mode ALL matches every mode.
                if (mission.MasterMission.PvpModeType != PvpModeType.ALL &&
                    mission.MasterMission.PvpModeType != PvpMode)
                {
                    continue;
                }

                //update progress for o vis
                mission.Progress += 1;
                if (this.CheckConditionTime(mission))
                {
                    this.CompleteMission(mission.Id, mission.Progress);
                    result.result = BusinessResult.SUCCESS;
                }
                else
                {
                    Update(mission); 
                }

            }
        }
        return result;
    }

    /// <summary>
    /// Guild-relayed PvP battle for one mission: same filters as CompletePlayPVP, using the
    /// action's result, type and mode, and only when the mission is incomplete and not locked.
    /// </summary>
    public void CompletePlayPVP(UserGuildAction userGuildAction, string missionId)
    {
        UserMission userMission = _userMissionCrud.FindById(missionId, true);
        // A missing mission ends here; the null check below is then always satisfied.
        if(userMission == null)
        {
            return;
        }

        if (userMission != null && userMission.IsNotCompleteStatus && !userMission.IsLockMission)
        {
            // PLAY_PVP is delegated to the push dispatcher and returns.
            if (userMission.MasterMission.ConditionType == MissionConditionTypeEnum.PLAY_PVP)
            {
                CheckCompleteMission(MissionConditionTypeEnum.PLAY_PVP, null);
                return;
            }

            // WIN-type missions need the action to carry a win.
            if (userMission.MasterMission.ResultType == ResultTypeEnum.WIN && userMission.MasterMission.ResultType != userGuildAction.BattleResultType)
            {
                return;
            }

            if (userMission.MasterMission.PvPType != PvPType.ALL && userMission.MasterMission.PvPType != userGuildAction.PvpType)
            {
                return;
            }

            if (userMission.MasterMission.PvpModeType != PvpModeType.ALL && userMission.MasterMission.PvpModeType != userGuildAction.PvpModeType)
            {
                return;
            }

            //update progress for o vis
            userMission.Progress += 1;
            if (this.CheckConditionTime(userMission))
            {
                this.CompleteMission(userMission.Id, userMission.Progress);
            }
            else
            {
                Update(userMission);
            }
        }
    }

    /// <summary>
    /// process mission 104, 105, 108,109,115: monster conditions
    /// </summary>
    /// <param name="condition"></param>
    /// <param name="_userMonster"></param>

    public BusinessResult CompleteMonsterCondition(MissionConditionTypeEnum condition, UserMonster _userMonster)
    {
        // Counts a monster action for available missions of the same N condition (strengthen,
        // evolution, fusion, rebirth); other conditions or a null monster return the unset result
        // at once. One matching action adds one progress; returns SUCCESS if any mission
        // completed.
        BusinessResult result = new BusinessResult();

        // Only these four condition types are counted here.
        if (condition != MissionConditionTypeEnum.STRENGTHEN_N && condition != MissionConditionTypeEnum.EVOLUTION_N
            && condition != MissionConditionTypeEnum.FUSION_N && condition != MissionConditionTypeEnum.REBIRTH_N)
        {
            return result;
        }

        // No monster means nothing can be matched.
        if (_userMonster == null)
        {
            return result;
        }

        // Candidates are available leaf missions of exactly this condition.
        List<UserMission> missionList = GetAvailableMission(false)
            .Where(m => m.MasterMission.ConditionType == condition).ToList();

        foreach (UserMission mission in missionList)
        {
            if (mission.IsCheckMission)
            {
                // A non-empty MonsterList restricts counting to those master monster ids; an empty
                // or missing list accepts any monster.
                List<CommonObj.Item> monsterList = mission.MasterMission.MonsterList;
                if (monsterList != null && monsterList.Count > 0)
                {
                    List<string> missionMonterIds = new List<string>();
                    foreach (CommonObj.Item i in monsterList)
                    {
                        missionMonterIds.Add(i.Id);
                    }
                    if (!missionMonterIds.Contains(_userMonster.MasterMonster.Id))
                    {
                        continue;
                    }
                }

                // Strengthen missions also require the monster's level to reach ConditionValue;
                // e.g. ConditionValue 50 ignores a monster at level 49.
                if (mission.MasterMission.ConditionType == MissionConditionTypeEnum.STRENGTHEN_N &&
                     _userMonster.Level < mission.MasterMission.ConditionValue)
                {
                    //mission.MasterMission.ConditionValue de tuong trung cho level cua monster so voi yeu cau
                    continue;
                }

                //update progress for o vis
                mission.Progress += 1;
                if (this.CheckConditionTime(mission))
                {
                    this.CompleteMission(mission.Id, mission.Progress);
                    result.result = BusinessResult.SUCCESS;
                }
                else
                {
                    Update(mission);
                }
            }
        }
        return result;
    }

    /// <summary>
    /// nhiem vu 128: mission skill jewel
    /// </summary>
    /// <param name="skillID"></param>
    /// <returns></returns>
    public BusinessResult CompleteSkillJewelMission(string skillID)
    {
        // Completes every available checkable USE_SKILL_JEWEL mission whose SkillList, when
        // non-empty, contains the skill id; there is no progress count, one use completes it.
        BusinessResult result = new BusinessResult();
        List<UserMission> missionList = GetAvailableMission(false)
            .Where(m => m.MasterMission.ConditionType == MissionConditionTypeEnum.USE_SKILL_JEWEL).ToList();

        // An empty id or "0" is ignored; the candidate list above is still built, so its
        // validations have already run.
        if (string.IsNullOrEmpty(skillID) || skillID == "0")
        {
            return result;
        }

        foreach (UserMission mission in missionList)
        {
            if (mission.IsCheckMission)
            {
                //check kiem tra theo skillId
                List<CommonObj.Item> skillIds = mission.MasterMission.SkillList;
                // An empty or missing SkillList accepts any skill.
                if (skillIds != null && skillIds.Count > 0)
                {
                    List<string> missionSkillIdsCompare = skillIds.Select(skill => skill.Id).ToList();
                    if (!missionSkillIdsCompare.Contains(skillID))
                    {
                        continue;
                    }
                }

                //update by progress
                this.CompleteMission(mission.Id);
                result.result = BusinessResult.SUCCESS;
            }
        }

        return result;
    }

    /// <summary>
    /// process mission 000150
    /// </summary>
    /// <param name="missionId"></param>
    /// <returns></returns>
    public BusinessResult CompleteMissionBERental(string missionId = null)
    {
        // Handles be-rental missions for one id or all available ones. One-shot missions compare
        // the achievement total TotalBeRetal to ConditionTime, so repeated calls are idempotent;
        // replayable, daily and weekly ones count one per call. Returns SUCCESS if any mission
        // completed.
        BusinessResult result = new BusinessResult();

        List<UserMission> missionList = new List<UserMission>();
        // The single-id path does not check the condition type; the caller is trusted to pass a
        // be-rental mission.
        if (missionId != null)
        {
            UserMission um = _userMissionCrud.FindById(missionId);
            if (um != null)
            {
                missionList.Add(um);
            }
        }
        else
        {
            missionList = GetAvailableMission(false)
                .Where(m => m.MasterMission.ConditionType == MissionConditionTypeEnum.BE_RENTAL_N).ToList();
        }

        foreach (UserMission mission in missionList)
        {
            if (mission.IsCheckMission)
            {
                // One-shot missions read the lifetime total instead of counting calls.
                if (!mission.MasterMission.IsReplay && mission.MasterMission.MissionType != MissionTypeEnum.DAILY_MISSION && mission.MasterMission.MissionType != MissionTypeEnum.WEEKLY_MISSION)
                {
                    UserAchievementWrapper userAchievementWrapper = SF.Get<AchievementService>().FindOne();

                    // Example: ConditionTime 5 completes once TotalBeRetal reaches 5.
                    if (userAchievementWrapper.TotalBeRetal >= mission.MasterMission.ConditionTime)
                    {
                        this.CompleteMission(mission.Id);
                        result.result = BusinessResult.SUCCESS;
                    }
                }
                else
                {
                    //update progress for o vis
                    mission.Progress += 1;
                    if (this.CheckConditionTime(mission))
                    {
                        this.CompleteMission(mission.Id, mission.Progress);
                        result.result = BusinessResult.SUCCESS;
                    }
                    else
                    {
                        this.Update(mission);
                    }
                }
            }
        }

        return result;
    }

    /// <summary>
    /// process mission 000121
    /// </summary>
    /// <param name="missionId"></param>
    /// <returns></returns>
    public BusinessResult CompleteMissionRental(string missionId = null)
    {
        // Same scheme as CompleteMissionBERental for rentals made by the player, reading
        // TotalRetal for one-shot missions and counting one per call otherwise.
        BusinessResult result = new BusinessResult();

        List<UserMission> missionList = new List<UserMission>();
        if (missionId != null)
        {
            UserMission um = _userMissionCrud.FindById(missionId);
            if (um != null)
            {
                missionList.Add(um);
            }
        }
        else
        {
            missionList = GetAvailableMission(false)
                .Where(m => m.MasterMission.ConditionType == MissionConditionTypeEnum.RENTAL_N).ToList();
        }

        foreach (UserMission mission in missionList)
        {
            if (mission.IsCheckMission)
            {
                // One-shot missions compare the lifetime TotalRetal with ConditionTime.
                if (!mission.MasterMission.IsReplay && mission.MasterMission.MissionType != MissionTypeEnum.DAILY_MISSION && mission.MasterMission.MissionType != MissionTypeEnum.WEEKLY_MISSION)
                {
                    UserAchievementWrapper userAchievementWrapper = SF.Get<AchievementService>().FindOne();

                    if (userAchievementWrapper.TotalRetal >= mission.MasterMission.ConditionTime)
                    {
                        this.CompleteMission(mission.Id);
                        result.result = BusinessResult.SUCCESS;
                    }
                }
                else
                {
                    //update progress for o vis
                    mission.Progress += 1;
                    if (this.CheckConditionTime(mission))
                    {
                        this.CompleteMission(mission.Id, mission.Progress);
                        result.result = BusinessResult.SUCCESS;
                    }
                    else
                    {
                        this.Update(mission);
                    }
                }
            }
        }

        return result;
    }

    /// <summary>
    /// process mission 31: complete when made over limit action has conditions
    /// </summary>
    /// <param name="missionId"></param>
    /// <returns></returns>
    public BusinessResult CompleteOverLimitLevel(string missionId = null, string userMonsterId = null)
    {
        // Completes MONSTER_OVERLIMIT_LEVEL missions when any owned monster (or only the given
        // one) reaches the required over-limit level. The returned result is never set to SUCCESS.
        BusinessResult result = new BusinessResult();

        List<UserMission> missionList = new List<UserMission>();
        // Without a mission id, all available checkable missions of this condition are scanned.
        if (string.IsNullOrEmpty(missionId))
        {
            missionList = GetAvailableMission(false)
                .Where(m => m.MasterMission.ConditionType == MissionConditionTypeEnum.MONSTER_OVERLIMIT_LEVEL && m.IsCheckMission).ToList();
        }
        else
        {
            // With an id, the mission is kept only if it has this condition and is checkable.
            UserMission userMission = _userMissionCrud.FindById(missionId);
            if (userMission != null && userMission.MasterMission.ConditionType == MissionConditionTypeEnum.MONSTER_OVERLIMIT_LEVEL && userMission.IsCheckMission)
            {
                missionList.Add(userMission);
            }
        }

        // An empty monster id considers every owned monster; otherwise only the one with that id.
        List<UserMonster> userMonsterList = CRUDFactory.GetCRUDByModel<UserMonster>().GetListAll().Where(s => string.IsNullOrEmpty(userMonsterId) || s.Id == userMonsterId).ToList();
        foreach (UserMission mission in missionList)
        {
            // MonsterIds empty means any monster counts; e.g. ConditionValue 3 completes once a
            // listed monster has OverLimitLevel 3 or more.
            UserMonster userMonster = userMonsterList.FirstOrDefault(s => (mission.MasterMission.MonsterIds.Count == 0 || mission.MasterMission.MonsterIds.Contains(s.MonsterId)) && s.OverLimitLevel >= mission.MasterMission.ConditionValue);
            if (userMonster != null)
            {
                this.CompleteMission(mission.Id);
            }
        }

        // The result returned here was created fresh and not marked.
        return result;
    }

    /// <summary>
    /// process mission 103: complete when made over limit action doesn't have condition
    /// </summary>
    /// <param name="missionId"></param>
    /// <returns></returns>
    public BusinessResult CompleteOverLimit(string missionId = null)
    {
        // Same scheme as CompleteMissionBERental for over-limit counts, reading
        // TotalMonsterLimitOver for one-shot missions and counting one per call otherwise.
        BusinessResult result = new BusinessResult();

        List<UserMission> missionList = new List<UserMission>();
        if (missionId != null)
        {
            UserMission um = _userMissionCrud.FindById(missionId);
            if (um != null)
            {
                missionList.Add(um);
            }
        }
        else
        {
            missionList = GetAvailableMission(false)
                .Where(m => m.MasterMission.ConditionType == MissionConditionTypeEnum.MONSTER_OVERLIMIT_N).ToList();
        }

        foreach (UserMission mission in missionList)
        {
            if (mission.IsCheckMission)
            {
                // One-shot missions compare the lifetime over-limit total with ConditionTime.
                if (!mission.MasterMission.IsReplay && mission.MasterMission.MissionType != MissionTypeEnum.DAILY_MISSION && mission.MasterMission.MissionType != MissionTypeEnum.WEEKLY_MISSION)
                {
                    UserAchievementWrapper userAchievementWrapper = SF.Get<AchievementService>().FindOne();

                    if (userAchievementWrapper.TotalMonsterLimitOver >= mission.MasterMission.ConditionTime)
                    {
                        this.CompleteMission(mission.Id);
                        result.result = BusinessResult.SUCCESS;
                    }
                }
                else
                {
                    //update progress for o vis
                    mission.Progress += 1;
                    if (this.CheckConditionTime(mission))
                    {
                        this.CompleteMission(mission.Id, mission.Progress);
                        result.result = BusinessResult.SUCCESS;
                    }
                    else
                    {
                        this.Update(mission);
                    }
                }
            }
        }

        return result;
    }

    /// <summary>
    /// Completes every available checkable mission of the given condition at once, with no progress
    /// count.
    /// </summary>
    public void CompleteListMission(MissionConditionTypeEnum condition)
    {
        List<UserMission> missionList = GetAvailableMission(false)
            .Where(m => m.MasterMission.ConditionType == condition).ToList();

        foreach (UserMission mission in missionList)
        {
            // Unchecked missions are skipped silently.
            if (mission.IsCheckMission)
            {
                this.CompleteMission(mission.Id);
            }
        }
    }

    /// <summary>
    /// Handles TOTAL_LOGIN for available missions: one-shot ones compare ConditionValue with the
    /// user's TotalLogin, while replayable, daily and weekly ones count one per call against
    /// ConditionValue. Returns SUCCESS if any mission completed.
    /// </summary>
    public BusinessResult CompleteTotalLogin()
    {
        BusinessResult result = new BusinessResult();
        List<UserMission> missionList = GetAvailableMission(false)
            .Where(m => m.MasterMission.ConditionType == MissionConditionTypeEnum.TOTAL_LOGIN).ToList();

        foreach (var mission in missionList)
        {
            if (mission.IsCheckMission)
            {
                // Example: ConditionValue 30 completes a one-shot mission once TotalLogin is 30 or
                // more.
                if (!mission.MasterMission.IsReplay && mission.MasterMission.MissionType != MissionTypeEnum.DAILY_MISSION && mission.MasterMission.MissionType != MissionTypeEnum.WEEKLY_MISSION)
                {
                    UserInfo userInfo = _userInfoCrud.FindOne();
                    if (mission.MasterMission.ConditionValue <= userInfo.TotalLogin)
                    {
                        CompleteMission(mission.Id);
                        result.result = BusinessResult.SUCCESS;
                    }
                }
                else
                {
                    //update progress for o vis
                    mission.Progress += 1;
                    // This path compares against ConditionValue, not ConditionTime; e.g.
                    // ConditionValue 7 completes on the seventh counted call.
                    if (mission.Progress >= mission.MasterMission.ConditionValue)
                    {
                        this.CompleteMission(mission.Id, mission.Progress);
                        result.result = BusinessResult.SUCCESS;
                    }
                    else
                    {
                        this.Update(mission);
                    }
                }
            }
        }
        return result;
    }
    /// <summary>
    /// Completes a push fusion mission, the given one or the first checkable one found, through
    /// CompleteInactiveMission once any fusion has been recorded in achievements.
    /// </summary>
    private void CheckCompletePushMissionFusion(string missionId = null)
    {
        UserAchievementWrapper userAchievementWrapper = SF.Get<AchievementService>().FindOne();

        UserMission mission;
        if (missionId != null)
        {
            mission = _userMissionCrud.FindById(missionId);
        }
        else
        {
            mission = _userMissionCrud.GetListAll().FirstOrDefault(s => s.IsCheckMission && s.MasterMission.MissionType == MissionTypeEnum.PUSH_MISSION && s.MasterMission.ConditionType == MissionConditionTypeEnum.FUSION);
        }

        // A count of one or more is enough; CompleteInactiveMission may only stage the mission as
        // PRECOMPLETED.
        if (mission != null && userAchievementWrapper.TotalFusion > 0 && mission.IsCheckMission)
        {
            CompleteInactiveMission(mission.Id);
        }
    }

    /// <summary>
    /// check mission complete complete
    /// </summary>
    /// <param name="_userMission"></param>
    /// <returns></returns>
    private bool CheckConditionTime(UserMission _userMission)
    {
        // A null mission is never complete.
        if (_userMission == null)
        {
            return false;
        }
        // Example: Progress 3 with ConditionTime 3 is complete; 2 is not.
        if (_userMission.Progress >= _userMission.MasterMission.ConditionTime)
        {
            return true;
        }
        return false;
    }

    /// <summary>
    /// Completes one-shot missions whose ConditionValue is at or below the user's value for the
    /// condition: TotalLogin for TOTAL_LOGIN, Rank for USER_LEVEL. Any other condition, such as
    /// BATTLE_RANK, leaves the value at 0.
    /// </summary>
    private BusinessResult CompleteUserValue(MissionConditionTypeEnum conditionType, string missionId = "")
    {
        BusinessResult result = new BusinessResult();
        List<UserMission> missionList = new List<UserMission>();
        // No id means all available missions of this condition; an id means just that mission,
        // whatever its condition type.
        if (string.IsNullOrEmpty(missionId))
        {
            missionList = GetAvailableMission(false)
                .Where(m => m.MasterMission.ConditionType == conditionType).ToList();
        }
        else
        {
            UserMission m = _userMissionCrud.FindById(missionId, true);
            if (m != null)
            {
                missionList.Add(m);
            }
        }

        UserInfo userInfo = _userInfoCrud.FindOne();
        int value = 0;
        // TotalLogin is cast to int for the comparison.
        switch (conditionType)
        {
            case MissionConditionTypeEnum.TOTAL_LOGIN:
                value = (int)userInfo.TotalLogin;
                break;
            case MissionConditionTypeEnum.USER_LEVEL:
                value = userInfo.Rank;
                break;
        }

        foreach (UserMission mission in missionList)
        {
            // Replayable, daily and weekly missions are skipped here; their progress comes from
            // counted events instead.
            if (mission.IsCheckMission && !mission.MasterMission.IsReplay && mission.MasterMission.MissionType != MissionTypeEnum.DAILY_MISSION && mission.MasterMission.MissionType != MissionTypeEnum.WEEKLY_MISSION)
            {
                if (mission.MasterMission.ConditionValue <= value)
                {
                    CompleteMission(mission.Id);
                    result.result = BusinessResult.SUCCESS;
                }
            }
        }
        return result;
    }

    #region Mission - đặt vào top page 

    /// <summary>
    /// Plain lookup by id with no validation or activation.
    /// </summary>
    public UserMission GetUserMission(string id)
    {
        return _userMissionCrud.FindById(id);
    }

    /// <summary>
    /// Keeps the entries whose own definition is on the given page, in input order; a null list
    /// gives an empty result.
    /// </summary>
    public List<UserMission> GetlstUserMissionFilterPage(List<UserMission> lstUserMissions, PageType type)
    {
        List<UserMission> result = new List<UserMission>();
        if (lstUserMissions == null)
        {
            return result;
        }

        for (int i = 0; i < lstUserMissions.Count; i++)
        {
            if (lstUserMissions[i].MasterMission.PageType == type)
            {
                result.Add(lstUserMissions[i]);
            }
        }
        return result;
    }

    /// <summary>
    /// Returns the popup start title as the display name, or an empty string when the mission or
    /// its definition is missing.
    /// </summary>
    public string GetMissionName(string MissionId)
    {
        UserMission userMission = this.GetUserMission(MissionId);
        if (userMission != null && userMission.MasterMission != null)
        {
            return userMission.MasterMission.PopupStartTitle;
        }

        return string.Empty;
    }

    /// <summary>
    /// True while the mission has no record or is still NEW. With CheckTypeInMission, an inactive
    /// record counts as unlocked too, so only an active non-NEW mission returns false.
    /// </summary>
    public bool CheckUnlockState(string MissionId, bool CheckTypeInMission = false)
    {
        UserMission mission = GetUserMission(MissionId);
        if (CheckTypeInMission)
        {
            if (mission != null && mission.StatusType != MissionStatusTypeEnum.NEW && mission.IsActived)
                return false;
        }
        else
        {
            if (mission != null && mission.StatusType != MissionStatusTypeEnum.NEW)
                return false;
        }

        return true;
    }

    /// <summary>
    /// Returns the record only when active; inactive and missing records both give null.
    /// </summary>
    public UserMission GetUserMissionActive(string id)
    {
        UserMission mission = _userMissionCrud.FindById(id);
        //check mission active
        if (mission != null && !mission.IsActived)
        {
            return null;
        }
        return mission;
    }

    /// <summary>
    /// True only for status COMPLETED; DONE (claimed) and PRECOMPLETED give false.
    /// </summary>
    public bool CheckCompleteMission(string MissionId)
    {
        UserMission mission = GetUserMission(MissionId);
        if (mission != null && mission.StatusType == MissionStatusTypeEnum.COMPLETED)
            return true;

        return false;
    }

    /// <summary>
    /// True for an active mission in COMPLETED, PRECOMPLETED or NEW status; inactive or missing
    /// missions give false.
    /// </summary>
    public bool CheckClearMission(string MissionId)
    {
        UserMission mission = GetUserMissionActive(MissionId);
        if (mission != null)
        {
            if (mission.StatusType == MissionStatusTypeEnum.COMPLETED ||
                mission.StatusType == MissionStatusTypeEnum.PRECOMPLETED ||
                mission.StatusType == MissionStatusTypeEnum.NEW)
            {
                return true;
            }
        }
        return false;
    }
    #endregion
    /// <summary>
    /// One-time migration for existing users, guarded by a preference flag that is set at the start
    /// of the storage bracket. Outside the version range checked below, push missions that passed
    /// their intro are closed as DONE with certain base rewards mailed, features unlocked, and
    /// areas and stages with low ids marked COMPLETED where already started. Returns whether any
    /// base tutorial mission was closed.
    /// </summary>
    public bool ClearPushMissionOldUser()
    {
        bool isCompletedBaseTuto = false;
        UserPreferenceService pref = SF.Get<UserPreferenceService>();
        // Once the flag is set, later calls skip everything and return false.
        if (!pref.CheckClearPushMissionOldUser())
        {   //chua cap nhat zone cho nguoi dung cu, version 4.2
            // The whole migration is bracketed by Begin and Commit, and the flag write is inside
            // it.
            StorageHelper.Begin();
            pref.SetClearPushMissionOldUser();
            // When the version range check passes, only the flag is written.
            if (!VersionControl.IsBetweenVersion(VersionControl.VERSION_1_3_5))
            {
                UserFilterService filterService = SF.Get<UserFilterService>();
                // Only push missions that pass the register-version filter are migrated.
                List<MasterMission> missions = Crud.GetListAll()
                    .Where(s => s.MissionType == MissionTypeEnum.PUSH_MISSION && filterService.CheckFilterResgiterVersion(s.MasterMissionGroup.UserFilterList))  //check version ko register
                    .ToList();
                foreach (MasterMission m in missions)
                {
                    UserMission userMission = _userMissionCrud.FindById(m.Id, true);
                    // A missing record is created as VIEWED, so it counts as started and gets
                    // closed below.
                    if (userMission == null)
                    {
                        userMission = new UserMission()
                        {
                            Id = m.Id,
							StatusType = MissionStatusTypeEnum.VIEWED,
                        };
                    }
                    // NEW missions are left for the user to play; any other status is closed as
                    // DONE.
                    if (userMission.StatusType != MissionStatusTypeEnum.NEW)
                    {
                        userMission.StatusType = MissionStatusTypeEnum.DONE;
                        Update(userMission);

                        int id = PrimitiveHelper.StringToInt(m.Id);
                        // Base tutorial ids are those up to 8 except 7; closing one of them mails
                        // its reward when a reward is defined.
                        if (id <= 8 && id != 7)
                        {
                            isCompletedBaseTuto = true;

                            //send reward to mission
                            if (m.MasterGameReward != null)
                            {
                                SF.Get<GiftboxService>().SendGift(m.RewardId, SourceTypeEnum.CLEAR_OLD_PUSH_MISSION, string.Empty, m.Title + " のミッションクリア報酬です。", true);
                            }
                        }
                    }
                }

                //unlock rare evolution
                SF.Get<UserPreferenceService>().SetBool("MONSTER_5_RARITY_EVOLUTION", true);
                SF.Get<UnlockService>().UnlockFeature("UNLOCK OLD USER");
                // Areas with numeric ids up to 2 are migrated together with their stages.
                List<MasterArea> areas = CRUDFactory.GetCRUDByModel<MasterArea>().GetListAll().Where(s => PrimitiveHelper.StringToInt(s.Id) <= 2).ToList();
                foreach (MasterArea area in areas)
                {
                    UserArea mUserArea = CRUDFactory.GetCRUDByModel<UserArea>().FindById(area.Id, true);
                    // A missing area record is created as NEW and then not saved, because only
                    // non-NEW records are written.
                    if (mUserArea == null)
                    {
                        mUserArea = new UserArea();
                        mUserArea.Id = area.Id;
                        mUserArea.StatusType = QuestStatusTypeEnum.NEW;
                    }
                    // Started areas are marked COMPLETED.
                    if (mUserArea.StatusType != QuestStatusTypeEnum.NEW)
                    {
                        mUserArea.StatusType = QuestStatusTypeEnum.COMPLETED;
                        CRUDFactory.GetCRUDByModel<UserArea>().Update(mUserArea);
                    }

                    // Stages follow the same rule: missing records stay unsaved and started ones
                    // become COMPLETED.
                    foreach (CommonObj.Item stage in area.StageList)
                    {
                        UserStage mUserQuest = CRUDFactory.GetCRUDByModel<UserStage>().FindById(stage.Id, true);
                        if (mUserQuest == null)
                        {
                            mUserQuest = new UserStage();
                            mUserQuest.Id = stage.Id;
                            mUserQuest.StageId = stage.Id;
                            mUserQuest.AreaId = area.Id;
                            mUserQuest.StatusType = QuestStatusTypeEnum.NEW;
                        }
                        if (mUserQuest.StatusType != QuestStatusTypeEnum.NEW)
                        {
                            mUserQuest.StatusType = QuestStatusTypeEnum.COMPLETED;
                            CRUDFactory.GetCRUDByModel<UserStage>().Update(mUserQuest);
                        }
                    }
                }
            }
            StorageHelper.Commit();
        }
        return isCompletedBaseTuto;
    }

    /// <summary>
    /// Offers a gacha pull to every available leaf mission; the per-mission overload decides which
    /// ones count it.
    /// </summary>
    public void CheckMissionGacha(string gachaId, int gachaNum)
    {
        List<UserMission> missionList = GetAvailableMission(false);
        foreach (UserMission mission in missionList)
        {
            CheckMissionGacha(mission.Id, gachaId, gachaNum);
        }
    }

    /// <summary>
    /// Counts one gacha pull for a PLAY_GACHA_N mission on the same gacha whose batch type matches:
    /// pulls of 1 and 10 map to BATCH_1 and BATCH_10, any other number maps to NONE. A mission with
    /// GachaBatchType NONE accepts any pull.
    /// </summary>
    public void CheckMissionGacha(string missionId, string gachaId, int gachaNum)
    {
        BatchTypeEnum batchType = BatchTypeEnum.NONE;
        // Example: a pull of 5 maps to NONE, so only missions with batch type NONE count it.
        switch (gachaNum)
        {
            case 1:
                batchType = BatchTypeEnum.BATCH_1;
                break;
            case 10:
                batchType = BatchTypeEnum.BATCH_10;
                break;
            default:
                break;
        }

        UserMission userMission = _userMissionCrud.FindById(missionId, true);
        if (userMission != null && userMission.IsCheckMission)
        {
            // The mission must be checkable, have this condition and reference this gacha id.
            if (userMission.MasterMission.ConditionType == MissionConditionTypeEnum.PLAY_GACHA_N &&
                userMission.MasterMission.GachaId == gachaId &&
                (userMission.MasterMission.GachaBatchType == BatchTypeEnum.NONE || userMission.MasterMission.GachaBatchType == batchType))
            {
                //update progress for o vis
                userMission.Progress += 1;
                // Progress is persisted before the completion check, and CompleteMission then caps
                // it at ConditionTime.
                this.Update(userMission);
                if (this.CheckConditionTime(userMission))
                {
                    this.CompleteMission(userMission.Id, userMission.Progress);
                }
            }
        }
    }

    /// <summary>
    /// Offers a special shop purchase to every available leaf mission.
    /// </summary>
    public void CheckMissionSpecialShop(string specialShopId)
    {
        List<UserMission> missionList = GetAvailableMission(false);
        foreach (UserMission mission in missionList)
        {
            CheckMissionSpecialShop(mission.Id, specialShopId);
        }
    }

    /// <summary>
    /// Counts one special shop purchase for a checkable PLAY_SPECIAL_GACHA_N mission with the same
    /// shop id, persisting progress before completing.
    /// </summary>
    public void CheckMissionSpecialShop(string missionId, string specialShopId)
    {
        UserMission userMission = _userMissionCrud.FindById(missionId, true);
        if (userMission != null && userMission.IsCheckMission)
        {
            if (userMission.MasterMission.ConditionType == MissionConditionTypeEnum.PLAY_SPECIAL_GACHA_N &&
                userMission.MasterMission.SpecialGachaId == specialShopId)
            {
                //update progress for o vis
                userMission.Progress += 1;
                this.Update(userMission);
                if (this.CheckConditionTime(userMission))
                {
                    this.CompleteMission(userMission.Id, userMission.Progress);
                }
            }
        }
    }

    /// <summary>
    /// Offers a campaign gacha pull to every available leaf mission.
    /// </summary>
    public void CheckMissionCampaignGacha(string campaignId)
    {
        List<UserMission> missionList = GetAvailableMission(false);
        foreach (UserMission mission in missionList)
        {
            CheckMissionCampaignGacha(mission.Id, campaignId);
        }
    }

    /// <summary>
    /// Counts one campaign gacha pull for a checkable PLAY_CAMPAIGN_GACHA_N mission with the same
    /// campaign id, persisting progress before completing.
    /// </summary>
    public void CheckMissionCampaignGacha(string missionId, string campaignId)
    {
        UserMission userMission = _userMissionCrud.FindById(missionId, true);
        if (userMission != null && userMission.IsCheckMission)
        {
            if (userMission.MasterMission.ConditionType == MissionConditionTypeEnum.PLAY_CAMPAIGN_GACHA_N &&
                userMission.MasterMission.CampaignGachaId == campaignId)
            {
                //update progress for o vis
                userMission.Progress += 1;
                this.Update(userMission);
                if (this.CheckConditionTime(userMission))
                {
                    this.CompleteMission(userMission.Id, userMission.Progress);
                }
            }
        }
    }

    /// <summary>
    /// Offers a one-time gacha pull to every available leaf mission.
    /// </summary>
    public void CheckMissionOneTimeGacha(string oneTimeId)
    {
        List<UserMission> missionList = GetAvailableMission(false);
        foreach (UserMission mission in missionList)
        {
            CheckMissionOneTimeGacha(mission.Id, oneTimeId);
        }
    }

    /// <summary>
    /// Counts one one-time gacha pull for a checkable PLAY_ONE_TIME_GACHA_N mission with the same
    /// id, persisting progress before completing.
    /// </summary>
    public void CheckMissionOneTimeGacha(string missionId, string oneTimeId)
    {
        UserMission userMission = _userMissionCrud.FindById(missionId, true);
        if (userMission != null && userMission.IsCheckMission)
        {
            if (userMission.MasterMission.ConditionType == MissionConditionTypeEnum.PLAY_ONE_TIME_GACHA_N &&
                userMission.MasterMission.OneTimeGachaId == oneTimeId)
            {
                //update progress for o vis
                userMission.Progress += 1;
                this.Update(userMission);
                if (this.CheckConditionTime(userMission))
                {
                    this.CompleteMission(userMission.Id, userMission.Progress);
                }
            }
        }
    }

    /// <summary>
    /// Offers a pass bonus purchase to every available leaf mission.
    /// </summary>
    public void CheckMissionPassBonus(string passBonusId)
    {
        List<UserMission> missionList = GetAvailableMission(false);
        foreach (UserMission mission in missionList)
        {
            CheckMissionPassBonus(mission.Id, passBonusId);
        }
    }

    /// <summary>
    /// Counts one pass bonus purchase for a checkable MONPASS_N mission with the same pass bonus
    /// id, persisting progress before completing.
    /// </summary>
    public void CheckMissionPassBonus(string missionId, string passBonusId)
    {
        UserMission userMission = _userMissionCrud.FindById(missionId, true);
        if (userMission != null && userMission.IsCheckMission)
        {
            if (userMission.MasterMission.ConditionType == MissionConditionTypeEnum.MONPASS_N &&
                userMission.MasterMission.PassBonusId == passBonusId)
            {
                //update progress for o vis
                userMission.Progress += 1;
                this.Update(userMission);
                if (this.CheckConditionTime(userMission))
                {
                    this.CompleteMission(userMission.Id, userMission.Progress);
                }
            }
        }
    }

    /// <summary>
    /// Side-effect-free schedule check at a given time: the same date and time-of-day windows as
    /// ValidateMissionReward, but nothing is deactivated. Unknown missions, and sub missions
    /// without a main, are unavailable.
    /// </summary>
    private bool CheckTimeAvailableMission(string missionId, long time)
    {
        MasterMission masterMission = Crud.FindById(missionId);

        if (masterMission == null)
            return false;

        // Sub missions are judged by their main mission's schedule.
        if(masterMission.SubType == SubTypeEnum.SUB)
        {
            masterMission = masterMission.MainMission;
            if(masterMission == null)
            {
                return false;
            }
        }

        // Event, weekly and daily missions must be inside the date range and weekdays at that
        // time.
        if (masterMission.MissionType == MissionTypeEnum.EVENT_MISSION || masterMission.MissionType == MissionTypeEnum.WEEKLY_MISSION || masterMission.MissionType == MissionTypeEnum.DAILY_MISSION)
        {

            if (!TimeHelper.InDate(masterMission.StartDate, masterMission.EndDate, masterMission.DayOfWeekTypeList, time))
            {
                return false;
            }
        }

        // Daily missions must also be inside the time-of-day window.
        if (masterMission.MissionType == MissionTypeEnum.DAILY_MISSION)
        {
            if (!TimeHelper.InTime(masterMission.StartTime, masterMission.EndTime, time))
            {
                return false;
            }
        }

        return true;
    }
    /// <summary>
    /// Replays a guild action received as a dictionary against guild-page leaf missions whose
    /// main's newbie flag matches the action's. The action must fall inside the mission's schedule
    /// and current daily or weekly period, and it is then dispatched by action type and condition
    /// to the matching counter. A RECEIVE record is written at the end.
    /// </summary>
    public void ReceiveGuildAction(Dictionary<string, object> data)
    {
        UserGuildAction userGuildAction = new UserGuildAction();
        userGuildAction.Deserialize(data);

        // GetAvailableMission(false, GUILD) skips validation, so inactive guild missions can still
        // be listed here.
        IEnumerable<UserMission> missions = GetAvailableMission(false, PageType.GUILD).Where(s => s.MasterMission != null && 
                                                                                                s.MasterMission.MainMission != null && 
                                                                                                s.MasterMission.MainMission.IsNewbieGuildMission == userGuildAction.IsNewbieAction);
        //process user guild action
        foreach (UserMission userMission in missions)
        {
            // Timing rules come from the main mission, reached through FindMainMission for sub
            // missions.
            UserMission selectedMission = userMission;
            if(userMission.MasterMission.SubType == SubTypeEnum.SUB)
            {
                selectedMission = userMission.FindMainMission;
            }

            if (selectedMission == null)
            {
                continue;
            }

            // Uses the action's own LastUpdate time, so an action made while a mission was open
            // still counts when received later.
            if(!this.CheckTimeAvailableMission(selectedMission.Id, userGuildAction.LastUpdate))
            {
                continue;
            }

            // Missions that are neither daily nor weekly have no period end.
            long endTime = long.MaxValue;
            switch (selectedMission.MasterMission.MissionType)
            {
                case MissionTypeEnum.DAILY_MISSION:
                    // Daily missions accept actions up to the end of the day they started.
                    endTime = TimeHelper.TimeToEndDay(selectedMission.StartDate);
                    break;
                case MissionTypeEnum.WEEKLY_MISSION:
                    // Weekly missions accept actions up to the end of the start day plus six days,
                    // e.g. a Monday start ends Sunday night, capped by the definition's EndDate.
                    endTime = TimeHelper.TimeToEndDay(selectedMission.StartDate) + (6 * TimeHelper.MILISECOND_IN_DAY);
                    if(userMission.MasterMission.EndDate < endTime)
                    {
                        endTime = selectedMission.MasterMission.EndDate;
                    }
                    break;
                default:
                    break;
            }

            // Actions stamped after the current period are ignored, so a late relay cannot count
            // toward a reset mission.
            if (userGuildAction.LastUpdate > endTime)
            {
                continue;
            }

            // The condition is read from the leaf mission, not from the main.
            MissionConditionTypeEnum curTypeCompleteMission = userMission.MasterMission.ConditionType;

            //user guild actioon clear quest normal
            if (curTypeCompleteMission == MissionConditionTypeEnum.QUEST_CLEAR_N && userGuildAction.UserActionType == UserGuildActionType.CLEAR_QUEST)
            {
                // Only QUEST_CLEAR_N missions take guild quest clears.
                this.CompleteQuestClear(userGuildAction, userMission.Id);
            }

            //action guild after battle with type normal, user battle result with priority 1 not limit any types
            if (userGuildAction.UserActionType == UserGuildActionType.PLAY_PVP)
            {
                // Non-arena and arena battles both reach PLAY_PVP_N through CompletePlayPVP, which
                // filters by mode.
                if (curTypeCompleteMission == MissionConditionTypeEnum.PLAY_PVP_N)
                {
                    this.CompletePlayPVP(userGuildAction, userMission.Id);
                }

                // user pvp arena
                if (userGuildAction.PvpModeType == PvpModeType.ARENA && curTypeCompleteMission == MissionConditionTypeEnum.ARENA_POINT)
                {
                    // Arena battles also feed ARENA_POINT missions with the carried point delta.
                    CheckMissionArena(userGuildAction, userMission.Id);
                }
            }

            //user guild action gacha
            if (userGuildAction.UserActionType == UserGuildActionType.PLAY_GACHA)
            {
                CheckMissionGacha(userMission.Id, userGuildAction.GachaId, userGuildAction.GachaNum);
            }

            //user guild action special shop
            if (userGuildAction.UserActionType == UserGuildActionType.PLAY_SPECIAL_SHOP)
            {
                CheckMissionSpecialShop(userMission.Id, userGuildAction.SpecialShopId);
            }

            //user guild action campaign gacha
            if (userGuildAction.UserActionType == UserGuildActionType.PLAY_CAMPAIGN_GACHA)
            {
                CheckMissionCampaignGacha(userMission.Id, userGuildAction.CampaignGachaId);
            }

            //user guild action one time gacha
            if (userGuildAction.UserActionType == UserGuildActionType.PLAY_ONE_TIME_GACHA)
            {
                CheckMissionOneTimeGacha(userMission.Id, userGuildAction.OneTimeGachaId);
            }

            //user guild action pass bonus
            if (userGuildAction.UserActionType == UserGuildActionType.BUY_PASS_BONUS)
            {
                CheckMissionPassBonus(userMission.Id, userGuildAction.PassBonusId);
            }
        }

        // The RECEIVE record is written even when no mission matched.
        new GuildMissionAction(userGuildAction, GuildMissionAction.GuildActionTypeEnum.RECEIVE).Write();
    }

    /// <summary>
    /// Relays a special shop purchase to the guild: only when in a guild, the action is stored and
    /// a SEND record is written; ReceiveGuildAction later replays such actions.
    /// </summary>
    public void SendSpecialShopAction(string specialId)
    {
        if (SF.Get<GuildService>().IsInGuild())
        {
            //Add file update
            UserGuildAction userAction = new UserGuildAction();
            userAction.UserActionType = UserGuildActionType.PLAY_SPECIAL_SHOP;
            userAction.SpecialShopId = specialId;
            // The action is persisted before the SEND record is written.
            CRUDFactory.GetCRUDByModel<UserGuildAction>().Update(userAction);

            new GuildMissionAction(userAction, GuildMissionAction.GuildActionTypeEnum.SEND).Write();
        }
    }

    /// <summary>
    /// Relays a gacha pull to the guild with the gacha id and pull count, used for batch matching
    /// on receipt.
    /// </summary>
    public void SendGachaAction(string gachaId, int gachaNum)
    {
        if (SF.Get<GuildService>().IsInGuild())
        {
            //Add file update
            UserGuildAction userAction = new UserGuildAction();
            userAction.UserActionType = UserGuildActionType.PLAY_GACHA;
            userAction.GachaId = gachaId;
            userAction.GachaNum = gachaNum;
            CRUDFactory.GetCRUDByModel<UserGuildAction>().Update(userAction);

            new GuildMissionAction(userAction, GuildMissionAction.GuildActionTypeEnum.SEND).Write();
        }
    }

    /// <summary>
    /// Relays a campaign gacha pull to the guild.
    /// </summary>
    public void SendCampaignGachaAction(string campaignId)
    {
        if (SF.Get<GuildService>().IsInGuild())
        {
            //Add file update
            UserGuildAction userAction = new UserGuildAction();
            userAction.UserActionType = UserGuildActionType.PLAY_CAMPAIGN_GACHA;
            userAction.CampaignGachaId = campaignId;
            CRUDFactory.GetCRUDByModel<UserGuildAction>().Update(userAction);

            new GuildMissionAction(userAction, GuildMissionAction.GuildActionTypeEnum.SEND).Write();
        }
    }

    /// <summary>
    /// Relays a one-time gacha pull to the guild.
    /// </summary>
    public void SendOneTimeGachaAction(string oneTimeId)
    {
        if (SF.Get<GuildService>().IsInGuild())
        {
            //Add file update
            UserGuildAction userAction = new UserGuildAction();
            userAction.UserActionType = UserGuildActionType.PLAY_ONE_TIME_GACHA;
            userAction.OneTimeGachaId = oneTimeId;
            CRUDFactory.GetCRUDByModel<UserGuildAction>().Update(userAction);

            new GuildMissionAction(userAction, GuildMissionAction.GuildActionTypeEnum.SEND).Write();
        }
    }

    /// <summary>
    /// Relays a pass bonus purchase to the guild.
    /// </summary>
    public void SendPassBonusAction(string passBonusId)
    {
        if (SF.Get<GuildService>().IsInGuild())
        {
            //Add file update
            UserGuildAction userAction = new UserGuildAction();
            userAction.UserActionType = UserGuildActionType.BUY_PASS_BONUS;
            userAction.PassBonusId = passBonusId;
            CRUDFactory.GetCRUDByModel<UserGuildAction>().Update(userAction);

            new GuildMissionAction(userAction, GuildMissionAction.GuildActionTypeEnum.SEND).Write();
        }
    }

    /// <summary>
    /// Relays a stage clear to the guild; receivers count it through CheckConditionQuestClear.
    /// </summary>
    public void SendStageClearAction(string stageId)
    {
        if (SF.Get<GuildService>().IsInGuild())
        {
            //Add file update
            UserGuildAction userAction = new UserGuildAction();
            userAction.UserActionType = UserGuildActionType.CLEAR_QUEST;
            userAction.StageId = stageId;
            CRUDFactory.GetCRUDByModel<UserGuildAction>().Update(userAction);

            new GuildMissionAction(userAction, GuildMissionAction.GuildActionTypeEnum.SEND).Write();
        }
    }

    /// <summary>
    /// Relays a non-arena PvP battle to the guild with mode EVRARIO, its result and its PvP type.
    /// </summary>
    public void SendEvrarioAction(ResultTypeEnum resultType, PvPType pvPType)
    {
        if (SF.Get<GuildService>().IsInGuild())
        {
            //Add file update
            UserGuildAction userAction = new UserGuildAction();
            userAction.UserActionType = UserGuildActionType.PLAY_PVP;
            userAction.BattleResultType = resultType;
            // The fixed mode lets receivers with mode-specific missions filter this battle.
            userAction.PvpModeType = PvpModeType.EVRARIO;
            userAction.PvpType = pvPType;
            CRUDFactory.GetCRUDByModel<UserGuildAction>().Update(userAction);

            new GuildMissionAction(userAction, GuildMissionAction.GuildActionTypeEnum.SEND).Write();
        }
    }

    /// <summary>
    /// Relays an arena battle to the guild: season, point delta and win or loss, with mode ARENA.
    /// </summary>
    public void SendArenaAction(ArenaResult result)
    {
        if (SF.Get<GuildService>().IsInGuild())
        {
            //Add file update
            UserGuildAction userAction = new UserGuildAction();
            userAction.UserActionType = UserGuildActionType.PLAY_PVP;
            userAction.ArenaSeasonId = result.SeasonId;
            // The delta is Current minus Old, e.g. 1230 - 1200 = 30, and it can be negative.
            userAction.ArenaPoint = result.CurrentArenaPoint - result.OldArenaPoint;
            // Defaults to LOSE and switches to WIN only for a winner.
            userAction.BattleResultType = ResultTypeEnum.LOSE;
            if (result.IsWinner)
            {
                userAction.BattleResultType = ResultTypeEnum.WIN;
            }
            userAction.PvpModeType = PvpModeType.ARENA;
            CRUDFactory.GetCRUDByModel<UserGuildAction>().Update(userAction);

            new GuildMissionAction(userAction, GuildMissionAction.GuildActionTypeEnum.SEND).Write();
        }
    }

    /// <summary>
    /// Makes every comeback-user mission active and, when completed, restarts it as NEW with zero
    /// progress and a fresh StartDate. Returns false as soon as a record cannot be created, leaving
    /// earlier missions already reset; returns true otherwise.
    /// </summary>
    public bool ResetAllComeBackMission()
    {
        // All definitions are scanned; only comeback-user ones are touched.
        List<MasterMission> comeBackMissions = Crud.GetListAll();
        foreach (MasterMission m in comeBackMissions)
        {
            if (m.IsMissionForComeBackUser)
            {
                UserMission userMission = _userMissionCrud.FindById(m.Id);

                // ActiveMission creates and activates the record, or returns null when the
                // register-version filter refuses it.
                if(userMission == null)
                {
                    userMission = this.ActiveMission(m.Id);
                }

                // A refused creation stops the whole reset.
                if(userMission == null)
                {
                    return false;
                }

                // Existing but inactive records are activated, since validation never activates
                // comeback missions.
                if (!userMission.IsActived)
                {
                    userMission = this.ActiveMission(m.Id);
                }

                // Incomplete comeback missions keep their progress.
                if (userMission.IsCompleted)
                {
                    userMission.Progress = 0;
                    userMission.StatusType = MissionStatusTypeEnum.NEW;
                    userMission.StartDate = TimeHelper.CurrentTimeStamp();
                    this.Update(userMission);
                }
            }
        }
        return true;
    }

    /// <summary>
    /// Under push mission v2 only, jumps the player past the push tutorial: push missions with ids
    /// 9001 to 9013 are validated, completed and claimed in id order, then user areas with numeric
    /// ids up to 6 and their stages are marked COMPLETED.
    /// </summary>
    public void SkipToPVP()
    {
		if(VersionControl.IsApplyPushMissionV2){
			// Ids are tried in ascending order, so later push missions whose prerequisites are
			// earlier ones can pass validation.
			for (int mission = 9001; mission <= 9013; mission ++){
				UserMission userMission = this.GetUserMission (mission.ToString ());
				// Ids without a record, or whose definition is not a push mission, are skipped.
				if (userMission != null && userMission.MasterMission.MissionType == MissionTypeEnum.PUSH_MISSION) {
					// Validation runs first so the mission is active, and its prerequisites are
					// checked, before completion and claiming.
					this.ValidateMission (userMission.Id);
					this.CompleteMission (userMission.Id);
					this.ReceiveReward (userMission.Id);
				} 
			}
			CRUD<UserArea> cUserAreaCrud = CRUDFactory.GetCRUDByModel<UserArea> ();
			CRUD<UserStage> cUserStageCrud = CRUDFactory.GetCRUDByModel<UserStage> ();
			// Only existing user area records are changed; missing areas are not created.
			IEnumerable<UserArea> userAreas = cUserAreaCrud.GetListAll ().Where (s => PrimitiveHelper.StringToInt (s.Id) <= 6);
			foreach (UserArea userArea in userAreas) {
				userArea.StatusType = QuestStatusTypeEnum.COMPLETED;
				cUserAreaCrud.Update (userArea);
				// Each stage record listed under the area is marked COMPLETED and saved.
				foreach (var userStage in userArea.UserStageList) {
					userStage.StatusType = QuestStatusTypeEnum.COMPLETED;
					cUserStageCrud.Update (userStage);
				}
			}
		}
    }
}
