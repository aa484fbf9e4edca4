/*
 * Keeps the player's per-area records in step with the master area definitions and answers the
 * questions the area screens ask about them. ValidateArea is the core check: it creates a missing
 * record and sets IsActived through ActiveArea, so the list, lookup and unlock methods that call
 * it also write to storage. Those callers wrap their loops in StorageHelper.Begin/Commit, and some
 * follow-up work, such as stage refreshes or unlock detection, runs on ThreadUtil threads. State
 * shared across calls includes the static IsHaveGuerrilla cache, TimeGuerrilaUI (set by
 * NextGuerrillaQuest), CheckNextTime (set by GetListTimePvP, read by CheckNextTimePvP) and
 * AreaRecommendState (set by GetRecommendArea). Init, which the constructor runs, must assign the
 * CRUD handles before any other member is used.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using GarveTec;
using BriteLix;
using AppData;
using static CommonObj;

/// <summary>
/// Crud, inherited from DomainService, is assigned in Init and used directly only by
/// IncreasePlayTime; the other user-area reads and writes named here go through _userAreaCrud.
/// </summary>
public class AreaService : DomainService<UserArea>, IService {
    /// <summary>
    /// NextGuerrillaQuest resets this to empty on each call, then fills it with the chosen quest's
    /// StartTime minus its last three characters, so "19:00:00" becomes "19:00".
    /// </summary>
    public string TimeGuerrilaUI = string.Empty;
    private CRUD<MasterGuerrillaQuest> guerrillaCrud;
    private CRUD<MasterArea> areaCrud;
    private CRUD<UserInfo> userCrud;
    private UserCRUD<UserArea> _userAreaCrud;
    /// <summary>
    /// Static, so every AreaService instance shares one value. It stays null until the first
    /// IsHaveGuerrillaEvent call; after that, background refreshes overwrite it.
    /// </summary>
    static bool? IsHaveGuerrilla;
    /// <summary>
    /// Caps how many inactive NORMAL areas GetListNormalAreaFuture returns, and so how many lead
    /// the NORMAL list in GetListArea.
    /// </summary>
    private const int MAX_SHOW_FUTURE_AREA = 5;
    /// <summary>
    /// Only GetListTimePvP writes this field, and only the values -1 and 1. CheckNextTimePvP
    /// returns it unchanged whenever it is not -1.
    /// </summary>
    private int CheckNextTime = -1; //-1: chưa có, 0: day hiện tại 1: ngày hôm sau

    /// <summary>
    /// Init runs immediately, so the CRUD handles are set before any public method can touch them.
    /// </summary>
    public AreaService() {
        Init();
    }

    /// <summary>
    /// Fetches every CRUD handle from CRUDFactory. Calling it again replaces the handles with
    /// whatever the factory returns at that moment.
    /// </summary>
    public void Init() {
        _userAreaCrud = CRUDFactory.GetUserCRUDByModel<UserArea>();
        Crud = CRUDFactory.GetCRUDByModel<UserArea>();
        areaCrud = CRUDFactory.GetCRUDByModel<MasterArea>();
        guerrillaCrud = CRUDFactory.GetCRUDByModel<MasterGuerrillaQuest>();
        userCrud = CRUDFactory.GetCRUDByModel<UserInfo>();
    }

    /// <summary>
    /// Filters the player's areas by type, validating each one, then sorts them for display.
    /// Because ValidateArea activates or deactivates areas as it goes, calling this list method
    /// also updates stored state.
    /// </summary>
    public List<UserArea> GetListArea(AreaTypeEnum areaType, bool isPreloadHelper = false) {
        IEnumerable<UserArea> userAreaList = GetAllList();
        // ValidateArea may write through ActiveArea for every area in the list, so the filtering
        // is bracketed by StorageHelper.Begin/Commit.
        StorageHelper.Begin();
        if (areaType == AreaTypeEnum.EVENT) {
            // The EVENT tab also takes in SPECIAL areas, and both kinds must pass ValidateArea.
            userAreaList = userAreaList
            .Where(a => (a.MasterArea.AreaType == AreaTypeEnum.EVENT || a.MasterArea.AreaType == AreaTypeEnum.SPECIAL)
                           && ValidateArea(a.Id).result == BusinessResult.SUCCESS).ToList();
        } else if (areaType == AreaTypeEnum.MATERIAL) {
            // The MATERIAL tab also takes in GUERRILLA areas. The loop below keeps some of them
            // even when validation fails.
            userAreaList = userAreaList
            .Where(a => a.MasterArea.AreaType == AreaTypeEnum.MATERIAL || a.MasterArea.AreaType == AreaTypeEnum.GUERRILLA).ToList();
            List<UserArea> filteredAreas = new List<UserArea>();
            foreach (UserArea a in userAreaList) {
                BusinessResult result = ValidateArea(a.Id);
                if (result.result == BusinessResult.SUCCESS) {
                    filteredAreas.Add(a);
                } else if (!(a.CurrentPlayTime >= a.MasterArea.LimitPlayTimes && a.MasterArea.ResetType == LimitBuyTypeEnum.NO_RESET)) {
                    if ((a.MasterArea.AreaType == AreaTypeEnum.MATERIAL && TimeHelper.InDate(a.MasterArea.StartDate, a.MasterArea.EndDate, null, 0)) ||
                        (a.MasterArea.AreaType == AreaTypeEnum.GUERRILLA && result.errorCode == BusinessResult.ERROR_CODE_AREA_EXPIRED_PLAY_TIMES)) {
                        filteredAreas.Add(a);
                    }
                }
            }
            userAreaList = filteredAreas;
        } else {
            // Every other type needs an exact AreaType match plus a successful validation.
            userAreaList = userAreaList
            .Where(a => a.MasterArea.AreaType == areaType && ValidateArea(a.Id).result == BusinessResult.SUCCESS).ToList();
        }
        StorageHelper.Commit();

        //Không cần tính hết tiến độ nên để ngoài StorageHelper
        ThreadUtil.Run(() => {
            // The list passed in has already been materialized, so this background loop walks a
            // fixed set of areas. It refreshes each area's stages after this method has returned.
            StageService stageService = SF.Get<StageService>();
            foreach (UserArea userArea in userAreaList) {
                stageService.UpdateUserStage(userArea.MasterArea);
            }
        });
        if (isPreloadHelper) {
            // Optional helper preload. It runs on the calling thread, after the background stage
            // refresh has been started.
            SF.Get<StageService>().GetHelper();
        }
        if (areaType == AreaTypeEnum.NORMAL) {
            // mở achivement cho những phần đã hoàn thành
            Loom.Current.StartCoroutine(this.UnlockGoolePlayAchivement());
            // Upcoming locked or inactive NORMAL areas come first, in reversed order, and the
            // validated list is appended after them.
            List<UserArea> listAreaNormal = GetListNormalAreaFuture();
            // Within the validated part, the sort order is: inactive first, higher StatusType,
            // unlocked before locked, higher Priority, higher BadgeType, then higher numeric Id.
            listAreaNormal.AddRange(userAreaList.OrderBy(a => a.IsActived)
                                            .ThenByDescending(a => a.StatusType)
                                            .ThenBy(a => a.IsLocked)
                                            .ThenByDescending(a => a.MasterArea.Priority)
                                            .ThenByDescending(a => a.MasterArea.BadgeType)
                                            .ThenByDescending(a => PrimitiveHelper.StringToInt(a.Id)).ToList());
            return listAreaNormal;
        } else if (areaType == AreaTypeEnum.MATERIAL) {
            // Active areas come first. Then AreaType sorts in enum order, so the MATERIAL and
            // GUERRILLA groups stay together, and unlocked and non-IsLockMonpass areas come before
            // the rest.
            return userAreaList.OrderBy(a => !a.IsActived)
                .ThenBy(a => a.MasterArea.AreaType)
                .ThenBy(a => a.IsLocked)
                .ThenBy(a => a.MasterArea.IsLockMonpass)
                .ThenByDescending(a => a.MasterArea.Priority)
                .ThenByDescending(a => a.MasterArea.BadgeType)
                .ThenByDescending(a => PrimitiveHelper.StringToInt(a.Id)).ToList();
        } else {
            // AreaType sorts descending, which groups SPECIAL and EVENT entries separately on the
            // EVENT tab. The remaining keys match the MATERIAL order.
            return userAreaList.OrderByDescending(a => a.MasterArea.AreaType)
                .ThenBy(a => a.IsLocked)
                .ThenBy(a => a.MasterArea.IsLockMonpass)
                .ThenByDescending(a => a.MasterArea.Priority)
                .ThenByDescending(a => a.MasterArea.BadgeType)
                .ThenByDescending(a => PrimitiveHelper.StringToInt(a.Id)).ToList();
        }
    }

    /// <summary>
    /// Selects inactive NORMAL areas that have master data. Locked areas come first (descending
    /// puts true first), then lower Priority, then lower numeric Id, and only the first
    /// MAX_SHOW_FUTURE_AREA are kept.
    /// </summary>
    public List<UserArea> GetListNormalAreaFuture() {
        List<UserArea> listArea = (from s in GetAllList()
                                   where s.MasterArea != null && s.MasterArea.AreaType == AreaTypeEnum.NORMAL && s.IsActived == false
                                   orderby s.IsLocked descending, s.MasterArea.Priority, PrimitiveHelper.StringToInt(s.Id)
                                   select s).Take(MAX_SHOW_FUTURE_AREA).ToList();
        // Reversing puts the last selected area first. Candidates taken in the order A, B, C, D, E
        // are returned as E, D, C, B, A.
        listArea.Reverse();
        return listArea;
    }

    /// <summary>
    /// Runs as a coroutine on Loom.Current, but the whole loop finishes in the first step; the
    /// single yield comes only after every completed area's Id has been sent as an achievement id.
    /// </summary>
    IEnumerator UnlockGoolePlayAchivement() {
        IEnumerable<UserArea> completedAreas = GetAllList().Where(s => s.StatusType == QuestStatusTypeEnum.COMPLETED);
        foreach (UserArea userArea in completedAreas) {
            if (userArea != null && !string.IsNullOrEmpty(userArea.Id)) {
                GooglePlayGamesManager.Instance.UnlockAchievement(userArea.Id);
            }
        }
        yield return null;
    }

    public UserArea GetCurrentPlayArea() {
        // Picks the NORMAL area to continue. It must validate and must not be completed. Among
        // those, higher StatusType wins, then unlocked, then higher Priority, then higher numeric
        // Id; the result is null when nothing qualifies. Validation runs on every NORMAL area,
        // with its writes.
        UserArea wArea = (from a in GetAllList()
                          where a.MasterArea.AreaType == AreaTypeEnum.NORMAL && ValidateArea(a.Id).result == BusinessResult.SUCCESS
                && a.StatusType != QuestStatusTypeEnum.COMPLETED
                          orderby a.StatusType descending, a.IsLocked, a.MasterArea.Priority descending, PrimitiveHelper.StringToInt(a.Id) descending
                          select a).FirstOrDefault();
        return wArea;
    }

    public IEnumerable<UserArea> GetAllList() {
        // GetListAll runs when this method is called. The tutorial filter is deferred, so each
        // enumeration of the result applies it again to that same list.
        return _userAreaCrud.GetListAll().Where(s => s.Id != GameDefine.AREA_TUTORIAL);
    }

    public UserArea GetUserArea(string userAreaId) {
        return _userAreaCrud.FindById(userAreaId);
    }

    public void Update(UserArea userArea, bool isRecord = true) {
        // isRecord is passed straight through. ActiveArea passes false when it saves a record it
        // has just created.
        _userAreaCrud.Update(userArea, isRecord);
    }

    public void UpdateListArea(List<UserArea> listArea) {
        // Each area is saved with isRecord left at true, and all the saves share one StorageHelper
        // transaction.
        StorageHelper.Begin();
        foreach (UserArea userArea in listArea) {
            Update(userArea);
        }
        StorageHelper.Commit();
    }

    public bool IsHaveQuestEvent() {
        // Builds the full EVENT list, including validation writes and the background stage
        // refresh, only to test whether it is empty.
        return GetListArea(AreaTypeEnum.EVENT).Count > 0;
    }

    public bool IsHaveGuerrillaEvent() {
        // The first call computes the answer synchronously and caches it.
        if (IsHaveGuerrilla == null) {
            IsHaveGuerrilla = GetListArea(AreaTypeEnum.GUERRILLA).Any();
        } else {
            // Later calls return the cached value at once and recompute it on a background thread.
            // The result therefore reflects the previous refresh, not this call.
            ThreadUtil.Run(() => {
                IsHaveGuerrilla = GetListArea(AreaTypeEnum.GUERRILLA).Any();
            });
        }
        return IsHaveGuerrilla.HasValue ? IsHaveGuerrilla.Value : false;
    }

    public UserStage GetStageFirstClearReward(string areaId) {
        // Returns the first stage of an active area whose FIRST_CLEAR reward pays diamonds. It
        // returns null when the area is missing, inactive, or has no such stage.
        UserArea userArea = _userAreaCrud.FindById(areaId);
        if (userArea != null && userArea.IsActived) {
            UserStage userStage = userArea.UserStageList.FirstOrDefault(s => s.MasterStage != null && s.MasterStage.FirstClearReward != null
                && s.MasterStage.FirstClearRewardType == FirstClearRewardType.FIRST_CLEAR && s.MasterStage.FirstClearReward.RewardType == RewardTypeEnum.DIAMOND);
            return userStage;
        }
        return null;
    }

    ///<summary>UI ZeroTime</summary>
    public long NextGuerrillaQuest() {
        // Returns the minutes until the next guerrilla quest in the user's groups. Today's quests
        // count only if they start within 3600 seconds. After 22:00 (79200 s), quests starting by
        // 02:00 tomorrow also count. The result is -1 when neither applies.
        TimeGuerrilaUI = string.Empty;
        // GetListPushGuerilla holds seconds until each of today's not-yet-started quests. The
        // nearest one within an hour is chosen.
        KeyValuePair<MasterGuerrillaQuest, long> nQuest = GetListPushGuerilla().OrderBy(s => s.Value).FirstOrDefault(s => s.Value <= 3600);
        long minute = 0;
        // When nothing matches, FirstOrDefault returns the default pair (null key, value 0), and
        // this comparison detects it.
        if (!nQuest.Equals(default(KeyValuePair<MasterGuerrillaQuest, long>))) {
            TimeGuerrilaUI = nQuest.Key.StartTime.Substring(0, nQuest.Key.StartTime.Length - 3);
            minute = nQuest.Value;
        }
        if (minute == 0) {
            UserInfo userInfo = userCrud.FindOne();
            // Adds one to the day-of-week value and wraps it with modulo 7, so a value of 6
            // becomes 0 for the next-day lookup.
            DayOfWeekTypeEnum nextDate = (DayOfWeekTypeEnum)((int)(TimeHelper.DayOfWeek() + 1) % 7);
            double tNow = TimeHelper.GetJPTime().TimeOfDay.TotalSeconds;
            // Before 22:00 of the TimeHelper.GetJPTime clock there is no next-day check, and no
            // quest within the hour means -1.
            if (tNow <= 79200) {
                return -1;
            }
            // Looks for tomorrow's quests in the user's groups that start within the first 7200
            // seconds of the day, and takes the earliest.
            MasterGuerrillaQuest tQuest = guerrillaCrud.GetListAll()
                .Where(a => userInfo.GroupTypeList.Contains(a.GroupType) && TimeHelper.InDayOfWeek(a.DayOfWeekTypeList, nextDate)
                        && TimeSpan.Parse(a.StartTime).TotalSeconds <= 7200)
                .OrderBy(s => TimeSpan.Parse(s.StartTime).TotalSeconds).FirstOrDefault();
            if (tQuest != null) {
                TimeGuerrilaUI = tQuest.StartTime.Substring(0, tQuest.StartTime.Length - 3);
                // Seconds until tomorrow's start, counted across midnight. At 23:30 (84600 s), a
                // quest at 01:00 (3600 s) gives 3600 + 86400 - 84600 = 5400 s, so the method
                // returns 90.
                minute = (long)(TimeSpan.Parse(tQuest.StartTime).TotalSeconds + 86400 - tNow);
            } else {
                // -60 is chosen so that the final division yields -1.
                minute = -60;
            }
        }
        // Integer division turns seconds into whole minutes. For example, 2700 s becomes 45, and
        // 59 s becomes 0.
        return minute / 60;
    }

    public BusinessResult CheckQuestTicket(string areaId) {
        // Expects areaId to have a user record, because the result of FindById is dereferenced
        // without a check. FAIL/NEED_TICKET means the area costs a ticket to enter; it does not
        // mean the player lacks one.
        BusinessResult result = new BusinessResult();
        UserArea userArea = _userAreaCrud.FindById(areaId);
        if (userArea.MasterArea.AreaType == AreaTypeEnum.TICKET
            || (((userArea.MasterArea.AreaType == AreaTypeEnum.EVENT || userArea.MasterArea.AreaType == AreaTypeEnum.MATERIAL) && userArea.MasterArea.MasterQuestTicket != null))) {
            result.result = BusinessResult.FAIL;
            result.errorCode = BusinessResult.ERROR_CODE_NEED_TICKET;
            result.errorMessage = BusinessResult.ERROR_MESSAGE_NEED_TICKET;
            return result;
        } else {
            result.result = BusinessResult.SUCCESS;
            return result;
        }
    }

    public BusinessResult ProcessQuestTicket(string areaId, string stageId) {
        // Areas that need no ticket skip everything below and return SUCCESS.
        BusinessResult result = CheckQuestTicket(areaId);
        if (result.errorCode == BusinessResult.ERROR_CODE_NEED_TICKET) {
            UserArea userArea = _userAreaCrud.FindById(areaId, true); // hint: sẽ không dùng null, vì nếu ko đủ ticket thì fail
            // SpendDiamond fills this in only on the diamond fallback path. It stays zero when a
            // ticket was consumed, and the mission check below relies on that.
            DiamondSendInfo spend = new DiamondSendInfo();
            // Tries to remove one ticket of the area's ticket type.
            result = SF.Get<TicketService>().InsertTicket(userArea.MasterArea.TicketId, -1);
            if (result.result == BusinessResult.FAIL) {
                UserInfoService userInfoService = SF.Get<UserInfoService>();
                UserInfo userInfo = userInfoService.FindOne();
                // The diamond fallback runs only when the failure was NOT_ENOUGH_TICKET and the
                // balance is positive. Any other ticket failure is returned as is.
                if (userInfo.Diamond > 0 && result.errorCode == BusinessResult.ERROR_CODE_NOT_ENOUGH_TICKET) {
                    // The price comes from the single MasterAppSetting record.
                    byte diamondCost = CRUDFactory.GetCRUDByModel<MasterAppSetting>().FindOne().TicketDiamondCost;
                    userInfo.SpendDiamond(diamondCost, spend);
                    SF.Get<DimensionService>().SetUsedDiamond();
                    userInfoService.UpdateUserInfo(userInfo);
                    SinkBuilder ticketDiaSink = new SinkBuilder();
                    // Builds the sink log entry using the configured diamond cost and the
                    // free/bought split recorded in spend.
                    DiamondGoldLog diamondLog = new DiamondGoldLog(TypeLogEnum.SINK, EntityTypeEnum.DIAMOND_FREE, diamondCost, ActionLogType.TICKET_CONSUME.ToString(), spend, DiamondTypeEnum.FREE, false, null);
                    if (diamondLog.GetSink() != null) {
                        ticketDiaSink.AppendEntity(diamondLog.GetSink());
                        ticketDiaSink.Append("diaF_num", -spend.DiamondFree);
                        // Passes the free-diamond balance after spending and the free amount
                        // spent, so NumberBeforeEvent can work out the balance before the event.
                        ticketDiaSink.Append("diaF_before_balance", EntityUtil.NumberBeforeEvent((int)userInfo.DiamondFree, (int)spend.DiamondFree, TypeLogEnum.SINK));
                        LANBETOLog.LogEvent(ticketDiaSink);
                    }
                } else {
                    return result;
                }
            } else {
                // Ticket path: informs challenge missions, then logs one ticket spent together
                // with the stage and area ids.
                SF.Get<ChallengeMissionService>().CheckUseQuestTicket(userArea.MasterArea.TicketId);
                SinkBuilder ticketSink = new SinkBuilder();
                SinkBuilder.SinkEntity ticketEntity = new SinkBuilder.SinkEntity(userArea.MasterArea.TicketId, EntityTypeEnum.TICKET.ToString(), 1, ActionLogType.TICKET_CONSUME.ToString());
                ticketSink.AppendEntity(ticketEntity);
                // The count is read after the decrement, and NumberBeforeEvent receives it along
                // with the single ticket spent.
                int totalTicket = SF.Get<TicketService>().CountAllTicket();
                ticketSink.Append("ticket_num", -1);
                ticketSink.Append("ticket_before_balance", EntityUtil.NumberBeforeEvent(totalTicket, 1, TypeLogEnum.SINK));
                ticketSink.Append("stage_id", stageId);
                ticketSink.Append("area_id", userArea.Id);
                LANBETOLog.LogEvent(ticketSink);
            }
            // The consume action is written on both the ticket path and the diamond path.
            TicketConsumeAction ticketCAction = new TicketConsumeAction(userArea.MasterArea, spend);
            ActionWriter.InitWithAction(ticketCAction).Write();
            // Quick solution for login missions test
            if (userArea.Id == GameDefine.AREA_MISSION_7 && spend.DiamondFree == 0 && spend.DiamondBought == 0) {
                SF.Get<MissionService>().CheckCompleteMission(MissionConditionTypeEnum.USE_TICKET, null, null);
            }
            // Records when entry was paid for. CheckInTimeArea reads StartDate and EndDate for
            // areas outside EVENT and MATERIAL, such as TICKET areas.
            userArea.StartDate = TimeHelper.CurrentTimeStamp();
            Update(userArea);
        }
        // Reaching this point means either no ticket was needed or payment succeeded, so any
        // earlier ticket failure in result is replaced with SUCCESS.
        result.result = BusinessResult.SUCCESS;
        return result;
    }

    public void ExpireAreaTicket(string ticketId) {
        // Targets EVENT, TICKET and MATERIAL areas that use this ticket id and whose ticket access
        // is not currently active. Each one is deactivated inside one storage transaction.
        IEnumerable<UserArea> userAreaList = GetAllList().Where(a => (a.MasterArea.AreaType == AreaTypeEnum.EVENT || a.MasterArea.AreaType == AreaTypeEnum.TICKET || a.MasterArea.AreaType == AreaTypeEnum.MATERIAL) && a.MasterArea.TicketId == ticketId && !a.IsActiveTicketArea);
        StorageHelper.Begin();
        foreach (UserArea userArea in userAreaList) {
            ActiveArea(userArea.Id, false);
        }
        StorageHelper.Commit();
    }

    public List<UserArea> GetListFutureEvent() {
        long currentTime = TimeHelper.CurrentTimeStamp();
        // Keeps non-daily EVENT and MATERIAL areas whose nearest future schedule starts after now.
        // The sort order is: unlocked first, not IsLockMonpass first, booked (IsLocalPush) first,
        // sooner start first, then Priority, BadgeType and numeric Id descending.
        return GetAllList().Where(a =>
            (a.MasterArea.AreaType == AreaTypeEnum.EVENT || a.MasterArea.AreaType == AreaTypeEnum.MATERIAL) && a.GetNearestFutureSchedule.Key > currentTime && !a.MasterArea.IsDaily
        )
            .OrderBy(a => a.IsLocked)
            .ThenBy(a => a.MasterArea.IsLockMonpass)
            .ThenByDescending(a => a.IsLocalPush)
            .ThenBy(a => a.GetNearestFutureSchedule.Key)
            .ThenByDescending(a => a.MasterArea.Priority)
            .ThenByDescending(a => a.MasterArea.BadgeType)
            .ThenByDescending(a => Convert.ToInt32(a.Id)).ToList();
    }

    public List<UserArea> GetListEndEvent() {
        long currentTime = TimeHelper.CurrentTimeStamp();
        // Keeps non-daily EVENT and MATERIAL areas whose nearest expiry is set (greater than 0)
        // and already past. The most recently ended come first, and at most 20 are returned.
        return GetAllList().Where(a =>
            (a.MasterArea.AreaType == AreaTypeEnum.EVENT || a.MasterArea.AreaType == AreaTypeEnum.MATERIAL) && a.GetNearestExpireSchedule.Value > 0 && a.GetNearestExpireSchedule.Value < currentTime && !a.MasterArea.IsDaily
        )
            .OrderBy(a => a.IsLocked)
            .ThenBy(a => a.MasterArea.IsLockMonpass)
            .ThenByDescending(a => a.IsLocalPush)
            .ThenByDescending(a => a.GetNearestExpireSchedule.Value)
            .ThenByDescending(a => a.MasterArea.Priority)
            .ThenByDescending(a => a.MasterArea.BadgeType)
            .ThenByDescending(a => PrimitiveHelper.StringToInt(a.Id)).Take(20).ToList();
    }

    public List<UserArea> GetListCurrentEvent() {
        long currentTime = TimeHelper.CurrentTimeStamp();
        // Keeps non-daily EVENT and MATERIAL areas whose current schedule window contains now.
        // Unlike GetListArea, it does not call ValidateArea.
        return GetAllList().Where(a =>
            (a.MasterArea.AreaType == AreaTypeEnum.EVENT || a.MasterArea.AreaType == AreaTypeEnum.MATERIAL) && a.GetCurrentSchedule.Key <= currentTime && a.GetCurrentSchedule.Value >= currentTime && !a.MasterArea.IsDaily
        )
            .OrderBy(a => a.IsLocked)
            .ThenBy(a => a.MasterArea.IsLockMonpass)
            .ThenByDescending(a => a.IsLocalPush)
            .ThenByDescending(a => a.MasterArea.Priority)
            .ThenByDescending(a => a.MasterArea.BadgeType)
            .ThenByDescending(a => PrimitiveHelper.StringToInt(a.Id)).ToList();
    }

    /// <summary>
    /// Applies the booking, attribute, difficulty and rarity filters in that order. A null or empty
    /// filter list leaves the input unfiltered for that criterion. Evaluation is deferred until the
    /// ToList near the end.
    /// </summary>
    public List<UserArea> FilterEventSchedule(List<UserArea> lstArea, List<AttributeTypeEnum> filterAtt = null, List<EventRarityEnum> filterRarity = null, List<DifficultTypeEnum> filterDifficult = null, BookEventEnum bookFilter = BookEventEnum.ALL) {
        // Debug trace of the input size and filter sizes, with null filters counted as 0.
        Debug.LogFormat("<color=red>{5}</color>InputList: <color=green>{0}</color> filterAtt <color=green>{1}</color> filterRarity <color=green>{2}</color> filterDifficult <color=green>{3}</color> bookFilter <color=green>{4}</color>", lstArea.Count, filterAtt == null ? 0 : filterAtt.Count, filterRarity == null ? 0 : filterRarity.Count, filterDifficult == null ? 0 : filterDifficult.Count, bookFilter, "IN:");
        IEnumerable<UserArea> areaConvert = lstArea;
        if (bookFilter == BookEventEnum.BOOK) {
            areaConvert = areaConvert.Where(b => b.IsLocalPush == true);
        } else if (bookFilter == BookEventEnum.NO_BOOK) {
            areaConvert = areaConvert.Where(b => b.IsLocalPush == false);
        }
        if (filterAtt != null && filterAtt.Count > 0) {
            areaConvert = areaConvert.Where(a => a.MasterArea != null && filterAtt.Contains(a.MasterArea.AttributeType));
        }
        if (filterDifficult != null && filterDifficult.Count > 0) {
            areaConvert = areaConvert.Where(d => d.MasterArea != null && filterDifficult.Contains(d.MasterArea.DifficultType));
        }
        if (filterRarity != null && filterRarity.Count > 0) {
            // Only FOUR_STAR and FIVE_STAR narrow the list. A rarity list holding neither leaves
            // every area in place; with only FOUR_STAR, only areas whose monster is
            // RarityTypeEnum.FOUR remain.
            bool hasFour = filterRarity.Contains(EventRarityEnum.FOUR_STAR);
            bool hasFive = filterRarity.Contains(EventRarityEnum.FIVE_STAR);
            if (hasFour || hasFive) {
                areaConvert = areaConvert.Where(r => r.MasterArea != null && r.MasterArea.MasterMonster != null
                    && ((hasFour && r.MasterArea.MasterMonster.RarityType == RarityTypeEnum.FOUR)
                        || (hasFive && r.MasterArea.MasterMonster.RarityType == RarityTypeEnum.FIVE)));
            }
        }
        List<UserArea> result = areaConvert.ToList();
        Debug.LogFormat("<color=red>{0}</color> <color=green>{1}</color>", "OUT: ", result.Count);
        return result;
    }

    public bool IsHaveEventBookingOnTime() {
        long currentTime = TimeHelper.CurrentTimeStamp();
        // True when some booked, non-daily EVENT or MATERIAL area is inside its current window and
        // also validates. Validation runs only until the first match.
        return GetAllList().FirstOrDefault(a =>
            (a.MasterArea.AreaType == AreaTypeEnum.EVENT || a.MasterArea.AreaType == AreaTypeEnum.MATERIAL) && a.IsLocalPush && a.GetCurrentSchedule.Key <= currentTime && a.GetCurrentSchedule.Value >= currentTime && !a.MasterArea.IsDaily
            && ValidateArea(a.Id).result == BusinessResult.SUCCESS) != null;
    }

    /// <summary>
    /// Walks master areas rather than user records, so every master area of the chosen type, or of
    /// every type for NONE, gets a user record through ValidateArea.
    /// </summary>
    public void UpdateUserArea(AreaTypeEnum areaType = AreaTypeEnum.NONE) {
        List<MasterArea> listArea = areaCrud.GetListAll();
        if (areaType != AreaTypeEnum.NONE) {
            listArea = listArea.Where(a => a.AreaType == areaType).ToList();
        }
        StorageHelper.Begin();
        StageService stageService = SF.Get<StageService>();
        foreach (MasterArea masterArea in listArea) {
            string areaId = masterArea.Id;
            // The result is ignored. The call is made for its side effects: the record is created
            // if missing and its IsActived is updated before the stages are refreshed.
            ValidateArea(areaId);
            stageService.UpdateUserStage(areaId);
            stageService.CheckLockStage(areaId);
        }
        StorageHelper.Commit();
        // Refreshes the guerrilla cache only after the commit, so the refresh sees the newly
        // updated areas.
        IsHaveGuerrillaEvent();
    }

    /// <summary>
    /// CompleteStage trong Area. Return phần thưởng First Clear
    /// </summary>
    public Reward CompleteStageInArea(string areaId) {
        // Updates the area's status after a stage result, persists it, and returns a first-clear
        // Reward only when this call marks the area COMPLETED. On completion, a background pass
        // records newly unlocked and newly listed areas in user preferences.
        UserArea userArea = _userAreaCrud.FindById(areaId, true);
        bool isCompleteArea = false;
        StageService stageService = SF.Get<StageService>();
        List<UserArea> lstNextAreaOld = new List<UserArea>();
        Reward firstClearReward = null;
        if (userArea != null) {
            // A SPECIAL area gets its StartDate at the first completed stage. ValidateArea then
            // measures the SPECIAL window from that date.
            if (!userArea.IsInitArea && userArea.MasterArea.AreaType == AreaTypeEnum.SPECIAL && userArea.StartDate == 0) {
                if (userArea.UserStageList.Any(s => s.StatusType == QuestStatusTypeEnum.COMPLETED)) {
                    userArea.StartDate = TimeHelper.CurrentTimeStamp();
                }
            }
                // All returns true for an empty stage list, so an area with no stages and a
                // non-NEW status counts as complete here.
                if (userArea.StatusType != QuestStatusTypeEnum.NEW && userArea.UserStageList.All(s => s.StatusType == QuestStatusTypeEnum.COMPLETED)) {
                    isCompleteArea = true;
                    userArea.StatusType = QuestStatusTypeEnum.COMPLETED;
                    userArea.CompletedDate = TimeHelper.CurrentTimeStamp();
                    // Snapshot of the upcoming list taken before anything unlocks. The background
                    // pass compares it with the list after the unlock.
                    lstNextAreaOld = GetListNormalAreaFuture();
                    // A configured reward object wins when its type is not NONE and Num > 0.
                    // Otherwise a positive FirstClearRewad becomes a diamond reward. For example,
                    // NONE with FirstClearRewad 50 gives DIAMOND x50.
                    if (userArea.MasterArea.FirstClearRewadObj.RewardType != RewardTypeEnum.NONE
                        && userArea.MasterArea.FirstClearRewadObj.Num > 0) {
                        firstClearReward = userArea.MasterArea.FirstClearRewadObj;
                    } else if (userArea.MasterArea.FirstClearRewad > 0) {
                        firstClearReward = new Reward() { RewardType = RewardTypeEnum.DIAMOND, Num = userArea.MasterArea.FirstClearRewad };
                    }
                    // Reset Is Show Popup Introduce Area Reward
                    if (userArea.MasterArea != null && userArea.MasterArea.IsShowPopupIntroduce) {
                        SF.Get<UserPreferenceService>().SetString(GameDefine.SHOW_POPUP_INTRODUCE_AREA_REWARD_ID, userArea.Id);
                    }
                    GooglePlayGamesManager.Instance.UnlockAchievement(areaId);
                } else {
                    // Status is updated only when no stage from StageService is still NEW.
                    if (stageService.GetListStage(userArea.Id).All(s => s.StatusType != QuestStatusTypeEnum.NEW)) {
                        if (userArea.MasterArea.AreaType != AreaTypeEnum.NORMAL) {
                            // For non-NORMAL areas, a mix of statuses (not all completed, not all
                            // NEW) gives VIEWED. Otherwise any NEW stage resets the area to NEW.
                            if (!userArea.UserStageList.All(s => s.StatusType == QuestStatusTypeEnum.COMPLETED) && !userArea.UserStageList.All(s => s.StatusType == QuestStatusTypeEnum.NEW)) {
                                userArea.StatusType = QuestStatusTypeEnum.VIEWED;
                            } else if (userArea.UserStageList.Any(s => s.StatusType == QuestStatusTypeEnum.NEW)) {
                                userArea.StatusType = QuestStatusTypeEnum.NEW;
                            }
                        } else {
                            // A NORMAL area changes only to VIEWED, and only when at least one
                            // stage is VIEWED.
                            if (userArea.UserStageList.Any(s => s.StatusType == QuestStatusTypeEnum.VIEWED)) {
                                userArea.StatusType = QuestStatusTypeEnum.VIEWED;
                            }
                        }
                    }
                }
            List<UserStage> lstStage = stageService.GetListStage(areaId);
            // An area without any stages from StageService is deactivated before it is saved.
            if (!lstStage.Any()) {
                userArea.IsActived = false;
            }
            Update(userArea);
            // Runs after the save, so GetAllList and ValidateArea already see the area as
            // COMPLETED.
            ThreadUtil.Run(() => {
                if (isCompleteArea) {
                    //Tìm những quest mở khóa được từ khi complete area
                    IEnumerable<UserArea> wAreasInAreaCondition = GetAllList().Where(a => a.MasterArea.AreaConditionList.Select(c => c.Id).Contains(areaId));
                    bool isShowArea = false;
                    foreach (UserArea userArea in wAreasInAreaCondition) {
                        // Only NORMAL dependants that now validate get their stages refreshed. The
                        // first of them is stored as the newly released area id.
                        if (userArea.MasterArea.AreaType == AreaTypeEnum.NORMAL && ValidateArea(userArea.Id).result == BusinessResult.SUCCESS) {
                            stageService.UpdateUserStage(userArea.MasterArea);
                            if (!isShowArea) {
                                SF.Get<UserPreferenceService>().SetString(GameDefine.AREA_NEW_RELEASE_ID, userArea.Id);
                                isShowArea = true;
                            }
                        }
                    }
                    List<UserArea> lstNextAreaNew = GetListNormalAreaFuture();
                    foreach (UserArea userArea in lstNextAreaNew) {
                        // The first upcoming area missing from the earlier snapshot is stored, and
                        // the loop stops there. Contains uses UserArea's Equals.
                        if (!lstNextAreaOld.Contains(userArea)) {
                            SF.Get<UserPreferenceService>().SetString(GameDefine.AREA_NEW_ADD_IN_LIST_ID, userArea.Id);
                            break;
                        }
                    }
                }
            });
        }
        // Null unless this call completed the area and a reward is configured.
        return firstClearReward;
    }

    public Reward GetFirstClearAreaRewards(string areaId) {
        // Makes the same reward choice as CompleteStageInArea for any non-NEW area whose stages
        // are all completed, without changing or saving anything.
        UserArea userArea = _userAreaCrud.FindById(areaId, true);
        Reward firstClearReward = null;
        if (userArea != null && userArea.StatusType != QuestStatusTypeEnum.NEW) {
            if (userArea.UserStageList.All(s => s.StatusType == QuestStatusTypeEnum.COMPLETED)) {
                if (userArea.MasterArea.FirstClearRewadObj.RewardType != RewardTypeEnum.NONE
                    && userArea.MasterArea.FirstClearRewadObj.Num > 0) {
                    firstClearReward = userArea.MasterArea.FirstClearRewadObj;
                } else if (userArea.MasterArea.FirstClearRewad > 0) {
                    firstClearReward = new Reward() { RewardType = RewardTypeEnum.DIAMOND, Num = userArea.MasterArea.FirstClearRewad };
                }
            }
        }
        return firstClearReward;
    }

    public bool IsShowFirstClearReward(string areaId) {
        UserArea userArea = _userAreaCrud.FindById(areaId);
        // Only the diamond count FirstClearRewad is checked here; FirstClearRewadObj is not.
        if (userArea != null && userArea.IsActived && userArea.StatusType != QuestStatusTypeEnum.NEW && userArea.MasterArea.FirstClearRewad > 0) {
            List<UserStage> lstStage = SF.Get<StageService>().GetListStage(areaId);
            // True when exactly one stage is left uncompleted. For example, 4 completed of 5 gives
            // 4 == 5 - 1.
            if (lstStage.Count(s => s.StatusType == QuestStatusTypeEnum.COMPLETED) == lstStage.Count - 1) {
                return true;
            }
        }
        return false;
    }

    public void UnlockSpecialArea(string missionId) {
        // Activates every area the mission lists that has no CompletedDate. An unknown mission id
        // does nothing.
        MasterMission mission = CRUDFactory.GetCRUDByModel<MasterMission>().FindById(missionId);
        if (mission != null) {
            foreach (CommonObj.Item item in mission.AreaList) {
                UserArea userArea = _userAreaCrud.FindById(item.Id);
                if (userArea != null && userArea.CompletedDate == 0) {
                    ActiveArea(item.Id);
                }
            }
            // With the v2 push-mission flag on, this one mission also activates the special area
            // tied to the player's initial monster.
            if (VersionControl.IsApplyPushMissionV2 && missionId == GameDefine.MISSION_VER2_13) {
                string id = GetInitSpecialArea();
                if (!string.IsNullOrEmpty(id)) {
                    ActiveArea(id);
                }
            }
        }

    }

    public string GetInitSpecialArea() {
        // Looks up the initial monster's attribute in GameDefine.SPECIAL_EVENT_MONSTER. It returns
        // string.Empty when there is no initial monster or the attribute has no entry.
        UserMonster initMonster = userCrud.FindOne().InitUserMonster;
        if (initMonster != null && GameDefine.SPECIAL_EVENT_MONSTER.ContainsKey(initMonster.AttributeType)) {
            return GameDefine.SPECIAL_EVENT_MONSTER[initMonster.AttributeType];
        }
        return string.Empty;
    }

    public bool CheckCompleteInitSpecialArea() {
        // True only when the initial special area exists and is COMPLETED.
        string areaId = GetInitSpecialArea();
        UserArea area = FindById(areaId);
        if (area != null && area.StatusType == QuestStatusTypeEnum.COMPLETED) {
            return true;
        } else {
            return false;
        }
    }

    public bool CheckStartInitSpecialArea() {
        // True when the area exists and none of its stages is completed. An empty stage list also
        // gives true.
        string areaId = GetInitSpecialArea();
        UserArea area = FindById(areaId);
        if (area != null && area.UserStageList.All(s => s.StatusType != QuestStatusTypeEnum.COMPLETED)) {
            return true;
        } else {
            return false;
        }
    }

    public bool CheckBannerUnlockArenaSpecialArea() {
        // True once at least one stage of the initial special area is completed.
        string areaId = GetInitSpecialArea();
        UserArea area = FindById(areaId);
        if (area != null && area.UserStageList.Any(s => s.StatusType == QuestStatusTypeEnum.COMPLETED)) {
            return true;
        } else {
            return false;
        }
    }

    public void StartInitSpecialArea() {
        // Gives the initial special area the same first-clear StartDate rule as
        // CompleteStageInArea. It saves only when StartDate was 0 and a stage is completed.
        string areaId = GetInitSpecialArea();
        UserArea area = FindById(areaId);
        if (area != null && area.StartDate == 0) {
            if (area.UserStageList.Any(s => s.StatusType == QuestStatusTypeEnum.COMPLETED)) {
                area.StartDate = TimeHelper.CurrentTimeStamp();
                _userAreaCrud.Update(area);
            }
        }
    }

    public bool IsLimitRank(string areaId) {
        var result = false;
        MasterArea masterArea = areaCrud.FindById(areaId);
        if (masterArea != null) {
            StageService stageService = SF.Get<StageService>();
            // True only if every master stage is rank-limited. A missing master area gives false;
            // an empty stage list gives true, since All holds on no elements.
            result = masterArea.StageList.All(s => stageService.IsLimitRankStage(s.Id));
        }
        return result;
    }

    public void IncreasePlayTime(string areaId) {
        // Reads and saves through the inherited Crud. ValidateArea and GetListArea compare the
        // counter with LimitPlayTimes.
        UserArea userArea = Crud.FindById(areaId, true);
        if (userArea != null) {
            userArea.IncreasePlayTime();
            Crud.Update(userArea);
        }
    }

    /// <summary>
    /// Kiểm tra mở khóa area
    /// Hint: chú ý các TH nào được active, TH nào có lỗi success false.
    /// </summary>
    public BusinessResult ValidateArea(string areaId) {
        // The checks run in this order: master exists; date window for
        // EVENT/MATERIAL/HEROES_CHALLENGE; SPECIAL window; guerrilla schedule; TICKET stock;
        // prerequisite areas; active stages; play-count limit. Every outcome except NOT_FOUND and
        // the SPECIAL branch writes IsActived, false on failure and true on success.
        BusinessResult result = new BusinessResult();
        MasterArea masterArea = areaCrud.FindById(areaId);
        if (masterArea == null) {
            result.result = BusinessResult.FAIL;
            result.errorCode = BusinessResult.ERROR_CODE_AREA_NOT_FOUND;
            result.errorMessage = BusinessResult.ERROR_MESSAGE_AREA_NOT_FOUND;
            return result;
        }

        UserArea userArea = _userAreaCrud.FindById(areaId);
        if (userArea == null) {
            // A missing user record is created inactive here, so every later check has a record to
            // read.
            userArea = ActiveArea(areaId, false);
        }

        //Check date và số ticket nếu là event
        if ((masterArea.AreaType == AreaTypeEnum.EVENT || masterArea.AreaType == AreaTypeEnum.MATERIAL || masterArea.AreaType == AreaTypeEnum.HEROES_CHALLENGE)) {
            // HEROES_CHALLENGE skips the overall date window but is still subject to DateList
            // below.
            if (!TimeHelper.InDate(masterArea.StartDate, masterArea.EndDate, masterArea.DayOfWeekTypeList) && masterArea.AreaType != AreaTypeEnum.HEROES_CHALLENGE) {
                this.ActiveArea(areaId, false);
                result.result = BusinessResult.FAIL;
                result.errorCode = BusinessResult.ERROR_CODE_AREA_EXPIRED;
                result.errorMessage = BusinessResult.ERROR_MESSAGE_AREA_EXPIRED;
            } else if (masterArea.DateList != null && masterArea.DateList.Count > 0) {
                var isInTimeRange = false;
                foreach (var dateItem in masterArea.DateList) {
                    isInTimeRange = TimeHelper.InDate(dateItem.StartDate, dateItem.EndDate, masterArea.DayOfWeekTypeList);
                    if (isInTimeRange) {
                        break;
                    }
                }
                if (!isInTimeRange) {
                    this.ActiveArea(areaId, false);
                    result.result = BusinessResult.FAIL;
                    result.errorCode = BusinessResult.ERROR_CODE_AREA_EXPIRED;
                    result.errorMessage = BusinessResult.ERROR_MESSAGE_AREA_EXPIRED;
                }
            }
            // An expired ticket area whose ticket access is inactive and whose remaining tickets
            // are 0 is reported as NOT_ENOUGH_TICKET instead.
            if (result.errorCode == BusinessResult.ERROR_CODE_AREA_EXPIRED && masterArea.MasterQuestTicket != null && !userArea.IsActiveTicketArea && userArea.RemainTicket == 0) {
                result.result = BusinessResult.FAIL;
                result.errorCode = BusinessResult.ERROR_CODE_NOT_ENOUGH_TICKET;
                result.errorMessage = BusinessResult.ERROR_MESSAGE_NOT_ENOUGH_TICKET;
            }
            // If neither failure code was set, checking continues to the type-specific and
            // prerequisite checks below.
            if (result.errorCode == BusinessResult.ERROR_CODE_AREA_EXPIRED || result.errorCode == BusinessResult.ERROR_CODE_NOT_ENOUGH_TICKET) {
                return result;
            }
        }
        //Kiểm tra special area
        if (masterArea.AreaType == AreaTypeEnum.SPECIAL) {
            // SPECIAL areas use the player's own StartDate/EndDate and return from this block, so
            // prerequisites, stages and play counts are never checked for them.
            if (!TimeHelper.InDate(userArea.StartDate, userArea.EndDate)) {
                ActiveArea(areaId, false);
                result.result = BusinessResult.FAIL;
                result.errorCode = BusinessResult.ERROR_CODE_AREA_EXPIRED;
                result.errorMessage = BusinessResult.ERROR_MESSAGE_AREA_EXPIRED;
                return result;
            }
            // A SPECIAL area in its window succeeds only if something else has already activated
            // it, for example UnlockSpecialArea. Otherwise the untouched result is returned
            // without any activation write.
            if (userArea.IsActived) {
                result.result = BusinessResult.SUCCESS;
                return result;
            } else {
                return result;
            }
        }

        if (masterArea.AreaType == AreaTypeEnum.GUERRILLA) {
            UserInfo userInfo = userCrud.FindOne();
            // The area needs a schedule in the user's groups whose StartTime..EndTime contains now
            // and whose day list passes InDayOfWeek with DayOfWeekTypeEnum.NONE.
            MasterGuerrillaQuest masterGuerrillaQuest = guerrillaCrud.GetListAll().FirstOrDefault(g => g.AreaId == areaId && userInfo != null && userInfo.GroupTypeList.Contains(g.GroupType) && TimeHelper.InTime(g.StartTime, g.EndTime) && TimeHelper.InDayOfWeek(g.DayOfWeekTypeList, DayOfWeekTypeEnum.NONE));
            if (masterGuerrillaQuest == null) {
                ActiveArea(areaId, false);
                result.result = BusinessResult.FAIL;
                result.errorCode = BusinessResult.ERROR_CODE_AREA_EXPIRED;
                result.errorMessage = BusinessResult.ERROR_MESSAGE_AREA_EXPIRED;
                return result;
            }
        }

        // A TICKET area without active ticket access and with RemainTicket 0 cannot be entered.
        if (masterArea.AreaType == AreaTypeEnum.TICKET && !userArea.IsActiveTicketArea && userArea.RemainTicket == 0) {
            ActiveArea(areaId, false);
            result.result = BusinessResult.FAIL;
            result.errorCode = BusinessResult.ERROR_CODE_NOT_ENOUGH_TICKET;
            result.errorMessage = BusinessResult.ERROR_MESSAGE_NOT_ENOUGH_TICKET;
            return result;
        }
        //Kiểm tra area trước
        List<string> completeMyAreaIds = GetAllList().Where(m => m.StatusType == QuestStatusTypeEnum.COMPLETED).Select(m => m.Id).ToList();
        // Ids of the areas that must already be COMPLETED.
        List<string> areaIds = masterArea.AreaConditionList.Select(m => m.Id).ToList();
        // Intersect removes duplicates. With conditions [10, 11] and completed [10], the counts
        // are 1 and 2, so validation fails; duplicate condition ids [10, 10] also fail, because 1
        // differs from 2.
        if (completeMyAreaIds.Intersect(areaIds).ToList().Count() != areaIds.Count()) {
            ActiveArea(areaId, false);
            result.errorCode = BusinessResult.ERROR_CODE_NOT_ENOUGH_CONDITIONS;
            result.errorMessage = BusinessResult.ERROR_MESSAGE_NOT_ENOUGH_CONDITIONS;
            result.result = BusinessResult.FAIL;
            return result;
        }

        // Check Stage Not Found, phục vụ cho case có nhiều nhánh area
        if (userArea.UserStageList.Any()) {
            // Fails only when stages exist and none is active. An empty stage list passes.
            if (userArea.UserStageList.All(s => s.IsActived == false)) {
                ActiveArea(areaId, false);
                result.errorCode = BusinessResult.ERROR_CODE_STAGE_NOT_FOUND;
                result.errorMessage = BusinessResult.ERROR_MESSAGE_STAGE_NOT_FOUND;
                result.result = BusinessResult.FAIL;
                return result;
            }
        }

        // Nếu hết số lần chơi AREA => hết hạn
        if (masterArea.IsMaterialOrGuerrilaArea && masterArea.ResetType != LimitBuyTypeEnum.NO_RESET) {
            // Only resetting MATERIAL/GUERRILLA areas fail here. NO_RESET areas never hit this
            // limit, and GetListArea filters them itself. Example: LimitPlayTimes 3 and
            // CurrentPlayTime 3 gives EXPIRED_PLAY_TIMES.
            int currentPlayTime = userArea.CurrentPlayTime;
            if (currentPlayTime >= masterArea.LimitPlayTimes) {
                ActiveArea(areaId, false);
                result.result = BusinessResult.FAIL;
                result.errorCode = BusinessResult.ERROR_CODE_AREA_EXPIRED_PLAY_TIMES;
                result.errorMessage = BusinessResult.ERROR_MESSAGE_AREA_EXPIRED_PLAY_TIMES;
                return result;
            }
        }

        // Every check passed, so the area is marked active; ActiveArea saves only if the flag
        // actually changes.
        ActiveArea(areaId, true);
        result.result = BusinessResult.SUCCESS;
        return result;
    }

    public UserArea ActiveArea(string userAreaId, bool isActived = true) {
        // Creates a NEW record when none exists. The record is saved only when IsActived changes
        // or it is new, and new records are saved with isRecord false.
        var userArea = _userAreaCrud.FindById(userAreaId, true);
        bool isCreate = false;
        if (userArea == null) {
            userArea = new UserArea() { Id = userAreaId, StatusType = QuestStatusTypeEnum.NEW };
            isCreate = true;
        }
        if (userArea.IsActived != isActived || isCreate) {
            userArea.IsActived = isActived;
            // Activating restarts StartDate. SPECIAL areas are excluded, because their StartDate
            // is set at the first stage clear and defines their window.
            if (isActived && userArea.MasterArea.AreaType != AreaTypeEnum.SPECIAL) {
                userArea.StartDate = TimeHelper.CurrentTimeStamp();
            }
            Update(userArea, !isCreate);
        }
        return userArea;
    }

    public List<MasterMonster> GetFusionReceive(string monsterId) {
        // Master monsters whose fusion pattern includes monsterId. Those already in the monster
        // box come first, then the rest in Id order.
        List<MasterMonster> listData = CRUDFactory.GetCRUDByModel<MasterMonster>().GetListAll()
                                                  .Where(m => m.MasterMonsterPattern != null && m.MasterMonsterPattern.MonsterList.Select(p => p.Id).Contains(monsterId))
                                                  .OrderBy(o => !o.isExistInMonsterBox)
                                                  .ThenBy(o => o.Id).ToList();
        return listData;
    }

    public Dictionary<UserArea, long> GetListPushEvent() {
        Dictionary<UserArea, long> listPush = new Dictionary<UserArea, long>();
        List<UserArea> userAreas = GetListFutureEvent();
        foreach (UserArea userArea in userAreas) {
            // The timestamp difference is divided by 1000 before storing. For example, 90000
            // becomes 90.
            long totalNotify = userArea.GetNearestFutureSchedule.Key - TimeHelper.CurrentTimeStamp();
            listPush.Add(userArea, totalNotify / 1000);
        }
        return listPush;
    }

    /// <summary>
    /// Maps each of today's guerrilla quests in the user's groups that has not started yet to the
    /// number of seconds until its StartTime. Quests that already started are left out, so every
    /// value is positive.
    /// </summary>
    public Dictionary<MasterGuerrillaQuest, long> GetListPushGuerilla() {
        Dictionary<MasterGuerrillaQuest, long> listQuest = new Dictionary<MasterGuerrillaQuest, long>();
        UserInfo userInfo = userCrud.FindOne();
        // Lấy ngày hôm nay vì nếu > 19h có event => sẽ bị âm, parse cho group bình thường
        double current = TimeHelper.GetJPTime().TimeOfDay.TotalSeconds;
        IEnumerable<MasterGuerrillaQuest> lstQuest = guerrillaCrud.GetListAll().Where(a => userInfo.GroupTypeList.Contains(a.GroupType)
                                                                                     && TimeHelper.InDayOfWeek(a.DayOfWeekTypeList, DayOfWeekTypeEnum.NONE)
                                                                                     && TimeSpan.Parse(a.StartTime).TotalSeconds > current);
        foreach (MasterGuerrillaQuest quest in lstQuest) {
            long minPush = (long)(TimeSpan.Parse(quest.StartTime).TotalSeconds - current);
            listQuest.Add(quest, minPush);
        }
        return listQuest;
    }

    public MasterArea GetMasterArea(string areaId) {
        return areaCrud.FindById(areaId);
    }

    /// <summary>
    /// Returns the index, in the StartTime-sorted list, of the PvP slot that contains now. It
    /// returns -1 when there is no slot or none is open.
    /// </summary>
    public int CheckPvp() {
        var appSetting = CRUDFactory.GetCRUDByModel<MasterAppSetting>().FindOne();
        List<MasterAppSetting.PvpTime> listTimes = appSetting.PvpTimeList.OrderBy(o => o.StartTime).ToList();
        if (listTimes.Count == 0) {
            return -1;
        }
        for (int i = 0; i < listTimes.Count; i++) {
            if (TimeHelper.InTime(listTimes[i].StartTime, listTimes[i].EndTime)) {
                return i;
            }
        }
        return -1;
    }

    public int CheckNextTimePvP() {
        // Once GetListTimePvP has set this to 1, that value is returned here without looking at
        // the slots.
        if (CheckNextTime != -1) {
            return CheckNextTime;
        }
        var appSetting = CRUDFactory.GetCRUDByModel<MasterAppSetting>().FindOne();
        List<MasterAppSetting.PvpTime> listTimes = appSetting.PvpTimeList.OrderBy(o => o.StartTime).ToList();
        if (listTimes.Count == 0) {
            // -2 means no PvP slots are configured, and -1 means no slot qualified.
            return -2;
        }
        for (int i = 0; i < listTimes.Count; i++) {
            if (TimeHelper.NextTime(listTimes[i].StartTime, listTimes[i].EndTime)) {
                return i;
            }
        }
        return -1;
    }

    /// <summary>
    /// Returns five notification strings for consecutive PvP slots, starting at the slot open now
    /// or the next one today, and carrying later slots over to following days.
    /// </summary>
    public List<string> GetListTimePvP() {
        List<string> notifyTime = new List<string>();
        var appSetting = CRUDFactory.GetCRUDByModel<MasterAppSetting>().FindOne();
        List<MasterAppSetting.PvpTime> listTimes = appSetting.PvpTimeList.OrderBy(o => o.StartTime).ToList();
        if (listTimes.Count == 0) {
            notifyTime.Add(GameDefine.TIME_OUT_PVP);
            return notifyTime;
        }
        int currentIndex = -1;
        for (int i = 0; i < listTimes.Count; i++) {
            if (TimeHelper.InTime(listTimes[i].StartTime, listTimes[i].EndTime)) {
                currentIndex = i;
                break;
            }
        }
        if (currentIndex < 0) {
            for (int i = 0; i < listTimes.Count; i++) {
                if (TimeHelper.NextTime(listTimes[i].StartTime, listTimes[i].EndTime)) {
                    currentIndex = i;
                    break;
                }
            }
        }
        int currentIndexBackup = currentIndex;
        // Reset on every call. It becomes 1 only when no slot is open or upcoming today, in which
        // case the list starts at slot 0 tomorrow.
        CheckNextTime = -1;
        if (currentIndexBackup < 0) {
            currentIndexBackup = 0;
            currentIndex = 0;
            CheckNextTime = 1;
        }
        // Each entry starts again from the current clock time, moved by the next-day flag and by
        // how many times the slot index has wrapped.
        for (int i = 0; i < 5; i++) {
            DateTime time = TimeHelper.GetJPTime();
            if (CheckNextTime > 0) {
                time = time.AddDays(1d);
            }
            // slotsLeft counts the slots left before wrapping. For example, with 3 slots, a start at index
            // 1 and i = 2: slotsLeft = 0, so dayAdd = 0/3 + 1 = 1. At i = 5: slotsLeft = -3, so dayAdd = 2.
            var slotsLeft = listTimes.Count - currentIndex - i;
            var dayAdd = 0;
            if (slotsLeft <= 0) {
                // With a single slot and currentIndex 0, i = 0, 1, 2 give slotsLeft 1, 0, -1 and
                // dayAdd 0, 1, 2, so the entries fall on consecutive days.
                dayAdd = (slotsLeft * -1 / listTimes.Count) + 1;
            }
            time = time.AddDays(dayAdd);
            // Formats the month and day as two digits, then adds the start and end of the slot.
            string notifyText = string.Format(GameDefine.TIME_PVP_NOTIFY, string.Format("{0:00}", time.Month),
                                         string.Format("{0:00}", time.Day), listTimes[currentIndexBackup].StartTime,
                                         listTimes[currentIndexBackup].EndTime);
            notifyTime.Add(notifyText);
            currentIndexBackup++;
            // Đủ vòng lập => set lại index 0
            if (currentIndexBackup >= listTimes.Count) {
                currentIndexBackup = 0;
            }
        }
        return notifyTime;
    }

    public string GetPvpString() {
        string pvpString = string.Empty;
        var appSetting = CRUDFactory.GetCRUDByModel<MasterAppSetting>().FindOne();
        List<MasterAppSetting.PvpTime> listTimes = appSetting.PvpTimeList.OrderBy(o => o.StartTime).ToList();
        if (listTimes.Count > 0) {
            for (int i = 0; i < listTimes.Count; i++) {
                // Concatenates each slot's start and end with no separator. For example, slots
                // (10:00, 11:00) and (20:00, 21:00) give "10:0011:0020:0021:00".
                pvpString = pvpString + listTimes[i].StartTime + listTimes[i].EndTime;
            }
        }
        return pvpString;
    }

    public UserArea GetAreaForMaterial(List<ItemPriority> listArea, bool isMaterial = false) {
        // Expects a user record for each listed id. It validates the areas in ascending Priority
        // order and returns the first one accepted, so ValidateArea writes happen only up to that
        // point.
        if (listArea == null || listArea.Count == 0) {
            return null;
        }
        listArea = listArea.OrderBy(o => o.Priority).ToList();
        foreach (ItemPriority area in listArea) {
            UserArea userArea = _userAreaCrud.FindById(area.Id);
            BusinessResult businessResult = ValidateArea(userArea.Id);
            if (!isMaterial) {
                // Outside material mode, an EVENT or MATERIAL area that fails because it expired
                // or lacks tickets is still returned. The match is on errorMessage, not errorCode.
                if (businessResult.result == BusinessResult.SUCCESS || ((userArea.MasterArea.AreaType == AreaTypeEnum.EVENT || (userArea.MasterArea.AreaType == AreaTypeEnum.MATERIAL)) && (businessResult.errorMessage == BusinessResult.ERROR_MESSAGE_AREA_EXPIRED || businessResult.errorMessage == BusinessResult.ERROR_MESSAGE_NOT_ENOUGH_TICKET)
                )) {
                    return userArea;
                }
            } else {
                if (businessResult.result == BusinessResult.SUCCESS) {
                    return userArea;
                }
            }
        }
        return null;
    }

    public bool CheckUserMulti() {
        CRUD<UserMulti> userMultiCrudService = CRUDFactory.GetCRUDByModel<UserMulti>();
        int count = userMultiCrudService.GetListAll().Count();
        // False once 100 or more UserMulti records exist.
        if (count >= 100) {
            return false;
        } else {
            return true;
        }
    }

    /// <summary>
    /// Set by GetRecommendArea. It is 0 for no match or a SPECIAL pick, 1 for a team slot 0 match,
    /// 2 for slot 1 and 3 for slot 2.
    /// </summary>
    public int AreaRecommendState;
    /// <summary>
    /// Scans the areas in the given order. The first SPECIAL area is returned at once. Otherwise
    /// the first non-NEW, unlocked area with a stage rewarding a team monster is chosen; slot 0
    /// wins immediately, and slots 1 and 2 are considered after the scan.
    /// </summary>
    public UserArea GetRecommendArea(List<UserArea> listArea) {
        AreaRecommendState = 0;
        List<UserMonster> teamMonster = SF.Get<TeamService>().GetCurrentTeam().UserMonsterList;
        List<string> monsterIdList = new List<string>();
        for (int i = 0; i < teamMonster.Count; i++) {
            if (teamMonster[i] != null) {
                // Empty team slots become string.Empty, so slot indexes stay aligned with the team
                // positions.
                monsterIdList.Add(teamMonster[i].MasterMonster.Id);
            } else {
                monsterIdList.Add(string.Empty);
            }
        }
        Dictionary<int, UserArea> lstArea = new Dictionary<int, UserArea>();
        List<string> monsterExist = new List<string>();
        StageService stageService = SF.Get<StageService>();
        foreach (UserArea userArea in listArea) {
            if (userArea.MasterArea.AreaType == AreaTypeEnum.SPECIAL) {
                return userArea;
            }
            if (userArea.StatusType != QuestStatusTypeEnum.NEW && !userArea.IsLocked) {
                monsterExist.Clear();
                foreach (ItemHintMonster itemHintMonster in userArea.MasterArea.MonsterList) {
                    for (int j = 0; j < monsterIdList.Count; j++) {
                        if (itemHintMonster.Id == monsterIdList[j]) {
                            monsterExist.Add(itemHintMonster.Id);
                        }
                    }
                }
                if (monsterExist.Count > 0) {
                    List<string> stageIds = userArea.MasterArea.StageIds;
                    for (int i = 0; i < stageIds.Count; i++) {
                        MasterStage masterStage = stageService.FindMasterStage(stageIds[i]);
                        if (masterStage != null) {
                            for (int j = 0; j < monsterExist.Count; j++) {
                                if (masterStage.MonsterRewardIds.Contains(monsterExist[j])) {
                                    for (int k = 0; k < monsterIdList.Count; k++) {
                                        if (monsterExist[j] == monsterIdList[k]) {
                                            if (k == 0) {
                                                AreaRecommendState = 1;
                                                return userArea;
                                            } else {
                                                // Only the first matching area per slot index is
                                                // kept.
                                                if (!lstArea.ContainsKey(k)) {
                                                    lstArea.Add(k, userArea);
                                                }
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }
        }
        if (lstArea.Count > 0) {
            UserArea userArea;
            // Slot 1 is preferred over slot 2. Matches for slots 3 and above are recorded but
            // never returned.
            if (lstArea.TryGetValue(1, out userArea)) {
                AreaRecommendState = 2;
                return userArea;
            } else if (lstArea.TryGetValue(2, out userArea)) {
                AreaRecommendState = 3;
                return userArea;
            }
        }

        return null;
    }

    public string GetTextAreaDaily(UserArea curArea) {
        if (curArea != null && curArea.MasterArea != null) {
            // Returns the first weekday found in Monday-to-Sunday order. For example, [FRIDAY,
            // MONDAY] gives MONDAY, and an empty list gives string.Empty.
            if (curArea.MasterArea.DayOfWeekTypeList.Contains(DayOfWeekTypeEnum.MONDAY)) {
                return GameDefine.MONDAY;
            } else if (curArea.MasterArea.DayOfWeekTypeList.Contains(DayOfWeekTypeEnum.TUESDAY)) {
                return GameDefine.TUESDAY;
            } else if (curArea.MasterArea.DayOfWeekTypeList.Contains(DayOfWeekTypeEnum.WEDNESDAY)) {
                return GameDefine.WEDNESDAY;
            } else if (curArea.MasterArea.DayOfWeekTypeList.Contains(DayOfWeekTypeEnum.THURSDAY)) {
                return GameDefine.THURSDAY;
            } else if (curArea.MasterArea.DayOfWeekTypeList.Contains(DayOfWeekTypeEnum.FRIDAY)) {
                return GameDefine.FRIDAY;
            } else if (curArea.MasterArea.DayOfWeekTypeList.Contains(DayOfWeekTypeEnum.SATURDAY)) {
                return GameDefine.SATURDAY;
            } else if (curArea.MasterArea.DayOfWeekTypeList.Contains(DayOfWeekTypeEnum.SUNDAY)) {
                return GameDefine.SUNDAY;
            }
        }
        return string.Empty;
    }

    public UserArea GetAreaNormanQuest(List<ItemPriority> listArea) {
        // Same walk as GetAreaForMaterial in material mode: only a successful validation is
        // accepted.
        if (listArea == null || listArea.Count == 0) {
            return null;
        }
        listArea = listArea.OrderBy(o => o.Priority).ToList();
        foreach (ItemPriority area in listArea) {
            UserArea userArea = _userAreaCrud.FindById(area.Id);
            BusinessResult businessResult = ValidateArea(userArea.Id);
            if (businessResult.result == BusinessResult.SUCCESS) {
                return userArea;
            }
        }
        return null;
    }

    public bool CheckIndateGuerrillaQuest(UserArea userArea) {
        if (userArea.MasterArea != null && userArea.MasterArea.AreaType == AreaTypeEnum.GUERRILLA) {
            UserInfo userInfo = userCrud.FindOne();
            // The same schedule test as ValidateArea's guerrilla check, with no writes.
            MasterGuerrillaQuest masterGuerrillaQuest = guerrillaCrud.GetListAll().FirstOrDefault(g => g.AreaId == userArea.Id && userInfo != null && userInfo.GroupTypeList.Contains(g.GroupType) && TimeHelper.InTime(g.StartTime, g.EndTime) && TimeHelper.InDayOfWeek(g.DayOfWeekTypeList, DayOfWeekTypeEnum.NONE));
            if (masterGuerrillaQuest != null) {
                return true;
            }
        }
        return false;
    }

    public bool CheckInTimeArea(UserArea areaInfo) {
        var isInTime = false;
        // Time check with no writes. EVENT and MATERIAL areas use the master DateList windows when
        // present; otherwise, and for every other type, they use the area's own StartDate/EndDate
        // with the master day list.
        if (areaInfo.MasterArea.AreaType == AreaTypeEnum.EVENT || areaInfo.MasterArea.AreaType == AreaTypeEnum.MATERIAL) {
            //Check-Event in multi-time range
            if (areaInfo.MasterArea.DateList != null && areaInfo.MasterArea.DateList.Count > 0) {
                foreach (var timeRange in areaInfo.MasterArea.DateList) {
                    isInTime = TimeHelper.InDate(timeRange.StartDate, timeRange.EndDate, areaInfo.MasterArea.DayOfWeekTypeList);
                    if (isInTime) {
                        break;
                    }
                }
            } else {
                isInTime = TimeHelper.InDate(areaInfo.StartDate, areaInfo.EndDate, areaInfo.MasterArea.DayOfWeekTypeList);
            }
        } else {
            isInTime = TimeHelper.InDate(areaInfo.StartDate, areaInfo.EndDate, areaInfo.MasterArea.DayOfWeekTypeList);
        }
        if (areaInfo.MasterArea != null && areaInfo.MasterArea.AreaType == AreaTypeEnum.GUERRILLA) {
            // For GUERRILLA areas the guerrilla schedule test replaces the date result.
            isInTime = CheckIndateGuerrillaQuest(areaInfo);
        }
        return isInTime;
    }

    public string GetTextAreaDailyAndGuerrillaQuest(UserArea curArea) {
        if (curArea != null && curArea.MasterArea != null) {
            if (curArea.MasterArea.DayOfWeekTypeList.Contains(DayOfWeekTypeEnum.MONDAY)) {
                return GameDefine.MONDAY;
            } else if (curArea.MasterArea.DayOfWeekTypeList.Contains(DayOfWeekTypeEnum.TUESDAY)) {
                return GameDefine.TUESDAY;
            } else if (curArea.MasterArea.DayOfWeekTypeList.Contains(DayOfWeekTypeEnum.WEDNESDAY)) {
                return GameDefine.WEDNESDAY;
            } else if (curArea.MasterArea.DayOfWeekTypeList.Contains(DayOfWeekTypeEnum.THURSDAY)) {
                return GameDefine.THURSDAY;
            } else if (curArea.MasterArea.DayOfWeekTypeList.Contains(DayOfWeekTypeEnum.FRIDAY)) {
                return GameDefine.FRIDAY;
            } else if (curArea.MasterArea.DayOfWeekTypeList.Contains(DayOfWeekTypeEnum.SATURDAY)) {
                return GameDefine.SATURDAY;
            } else if (curArea.MasterArea.DayOfWeekTypeList.Contains(DayOfWeekTypeEnum.SUNDAY)) {
                return GameDefine.SUNDAY;
            }
        }
        // The quest's days are consulted only when the master day list produced no weekday.
        if (curArea != null && curArea.GuerrillaQuest != null) {
            if (curArea.GuerrillaQuest.DayOfWeekTypeList.Contains(DayOfWeekTypeEnum.MONDAY)) {
                return GameDefine.MONDAY;
            } else if (curArea.GuerrillaQuest.DayOfWeekTypeList.Contains(DayOfWeekTypeEnum.TUESDAY)) {
                return GameDefine.TUESDAY;
            } else if (curArea.GuerrillaQuest.DayOfWeekTypeList.Contains(DayOfWeekTypeEnum.WEDNESDAY)) {
                return GameDefine.WEDNESDAY;
            } else if (curArea.GuerrillaQuest.DayOfWeekTypeList.Contains(DayOfWeekTypeEnum.THURSDAY)) {
                return GameDefine.THURSDAY;
            } else if (curArea.GuerrillaQuest.DayOfWeekTypeList.Contains(DayOfWeekTypeEnum.FRIDAY)) {
                return GameDefine.FRIDAY;
            } else if (curArea.GuerrillaQuest.DayOfWeekTypeList.Contains(DayOfWeekTypeEnum.SATURDAY)) {
                return GameDefine.SATURDAY;
            } else if (curArea.GuerrillaQuest.DayOfWeekTypeList.Contains(DayOfWeekTypeEnum.SUNDAY)) {
                return GameDefine.SUNDAY;
            }
        }
        return string.Empty;
    }
}
