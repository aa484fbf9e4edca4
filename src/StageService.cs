/*
 * Runs the stage flow for the local user: listing and unlocking stages in an area, validating a
 * team before battle, charging stamina when a stage starts, building helper lists from friends,
 * server-supplied venturers and generated NPC entries, then rolling rewards after a win and
 * applying them. ClearStage only works out a ClearStageResult from the finished battle;
 * ReceiveReward then applies it inside a StorageHelper Begin/Commit pair and syncs END_BATTLE, so
 * they are called in that order. Helper lists share the static lstVenturer cache, which server
 * callbacks fill. Weighted picks all go through ProcessRandom, seeded from the battle when one is
 * passed.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using AppData;
using GarveTec;

public partial class StageService : DomainService<UserStage>, BriteLix.IService
{
    /// <summary>
    /// Typed access to the user's UserStage rows, kept next to the inherited crud that Init points
    /// at the same model; Update and ActiveStage write through this one, and ActiveStage and
    /// PlayStage read with the extra FindById flag through it.
    /// </summary>
    private UserCRUD<UserStage> _userStageCrud;
    private CRUD<MasterStage> stageCrud;
    private CRUD<MasterStageCondition> stageConditionCrud;
    private CRUD<UserInfo> userCrud;
    private CRUD<MasterArea> areaCrud;
    private CRUD<UserArea> userAreaCrud;
    private CRUD<UserMonster> userMonsterCrud;
    private CRUD<MasterMonster> monsterCrud;
    private CRUD<UserTeam> teamCrud;
    /// <summary>
    /// Points at the same model as stageConditionCrud; GetClassList and
    /// GetListMasterMonsterCondition read through this one, GetStageCondition through the other.
    /// </summary>
    private CRUD<MasterStageCondition> masterStageCondition;
    private CRUD<MasterMonsterClass> masterMonsterClass;
    private CRUD<MasterMaterial> materialCrud;
    private MonsterService monsterService;
    private UserSkillJewelService jewelService;
    private MaterialService materialService;
    private TicketService ticketService;
    private AchievementService achivementService;
    private GiftboxService giftService;
    private AreaService areaService;
    private UserRentalService userRentalService;
    private MissionService missionService;
    private UserAchievementWrapper userAchievement;
    private TeamService teamService;

    /// <summary>
    /// Base number of venturer helpers wanted; GetHelper and FilterFriendHelper add one more for
    /// each friend below ten, so 4 usable friends make the target 5 + 6 = 11.
    /// </summary>
    public static readonly int NUM_VENTURER = 5;
    /// <summary>
    /// Size of the helper list for stages with a stage condition; OnRequestQuestHistoryComplete
    /// pads up to this count with venturers, random friends and generated entries.
    /// </summary>
    public static readonly int LIMIT_HELPER_IN_LIMIT_QUEST = 5;
    public static readonly int LIMIT_HELPER = 15;
    /// <summary>
    /// Number of helpers GetHelper(AttributeTypeEnum) returns for one attribute, topped up from the
    /// venturer cache and generated entries when friends do not fill it.
    /// </summary>
    public static readonly int LIMIT_TURORIAL_HELPER = 4;
    /// <summary>
    /// Minimum leader level for venturers accepted from the server, and the level given to
    /// generated NPC leaders unless their monster's MaxLevel is lower.
    /// </summary>
    public static readonly int MIN_FAKE_MONSTER_LEVEL = 40;
    /// <summary>
    /// Shared by every StageService instance: OnRequestGetVenturerComplete appends to it, Reset and
    /// OnRequestQuestHistoryComplete clear it, and GetHelper(AttributeTypeEnum) removes the entries
    /// it hands out.
    /// </summary>
    public static List<UserInfoCommon> lstVenturer = new List<UserInfoCommon>();

    /// <summary>
    /// All repositories and services are bound at construction so the instance can be used at once;
    /// Init can be called again to rebind them.
    /// </summary>
    public StageService()
    {
        Init();
    }

    /// <summary>
    /// Clears only the static venturer cache; repositories and per-instance fields are untouched.
    /// </summary>
    public static void Reset()
    {
        lstVenturer.Clear();
    }

    /// <summary>
    /// Each assignment is an independent lookup from CRUDFactory or SF, so their order does not
    /// matter.
    /// </summary>
    public void Init()
    {
        crud = CRUDFactory.GetUserCRUDByModel<UserStage>();
        _userStageCrud = CRUDFactory.GetUserCRUDByModel<UserStage>();
        userCrud = CRUDFactory.GetCRUDByModel<UserInfo>();
        stageCrud = CRUDFactory.GetCRUDByModel<MasterStage>();
        stageConditionCrud = CRUDFactory.GetCRUDByModel<MasterStageCondition>();
        areaCrud = CRUDFactory.GetCRUDByModel<MasterArea>();
        userAreaCrud = CRUDFactory.GetCRUDByModel<UserArea>();
        userMonsterCrud = CRUDFactory.GetCRUDByModel<UserMonster>();
        monsterCrud = CRUDFactory.GetCRUDByModel<MasterMonster>();
        materialCrud = CRUDFactory.GetCRUDByModel<MasterMaterial>();
        teamCrud = CRUDFactory.GetCRUDByModel<UserTeam>();
        masterStageCondition = CRUDFactory.GetCRUDByModel<MasterStageCondition>();
        masterMonsterClass = CRUDFactory.GetCRUDByModel<MasterMonsterClass>();
        monsterService = SF.Get<MonsterService>();
        jewelService = SF.Get<UserSkillJewelService>();
        materialService = SF.Get<MaterialService>();
        ticketService = SF.Get<TicketService>();
        achivementService = SF.Get<AchievementService>();
        giftService = SF.Get<GiftboxService>();
        areaService = SF.Get<AreaService>();
        userRentalService = SF.Get<UserRentalService>();
        missionService = SF.Get<MissionService>();
        teamService = SF.Get<TeamService>();
    }

    /// <summary>
    /// Lists the stages of an area after checking the area. Both branches call UpdateUserStage, so
    /// the result does not depend on isTicketEvent: stages are listed when ValidateArea succeeds or
    /// fails with the expired-area or not-enough-ticket message, and any other failure gives an
    /// empty list.
    /// </summary>
    public List<UserStage> GetListStage(string areaId, bool isTicketEvent = false)
    {
        List<UserStage> listStage = new List<UserStage>();
        MasterArea detailArea = areaCrud.FindById(areaId);
        AreaService service = SF.Get<AreaService>();
        BusinessResult result = service.ValidateArea(areaId);
        if (!isTicketEvent && result.result== BusinessResult.SUCCESS)
        {
            listStage = UpdateUserStage(detailArea);
        }
        else if(result.result == BusinessResult.SUCCESS || result.errorMessage == BusinessResult.ERROR_MESSAGE_AREA_EXPIRED || result.errorMessage == BusinessResult.ERROR_MESSAGE_NOT_ENOUGH_TICKET)
        {
            listStage = UpdateUserStage(detailArea);
        }
        return listStage;
    }

    /// <summary>
    /// Builds the visible stage list of an area. ValidateStage runs on each stage first, which also
    /// creates the UserStage row and sets its active flag. For StageType ALL every passing stage is
    /// shown; otherwise a stage after the first is shown only when the stage before it in StageList
    /// is COMPLETED, so with stages A, B, C and only A completed the result holds A and B. The list
    /// comes back last-unlocked first.
    /// </summary>
    public List<UserStage> UpdateUserStage(MasterArea areaInfo)
    {
        List<UserStage> lstUStage = new List<UserStage>();
        DimensionService svDimention = SF.Get<DimensionService>();
        if (areaInfo.StageType == StageTypeEnum.ALL)
        {
            foreach(var stage in areaInfo.StageList)
            {
                var result = ValidateStage(areaInfo.Id, stage.Id);

                if (result.result == BusinessResult.SUCCESS)
                {
                    UserStage uStage = FindById(stage.Id);
                    lstUStage.Add(uStage);
                }
            }
        }
        else
        {
            for (int i = 0; i < areaInfo.StageList.Count; i++)
            {
                var result = ValidateStage(areaInfo.Id, areaInfo.StageList[i].Id);

                if (result.result != BusinessResult.SUCCESS)
                {
                    continue;
                }

                // Only the predecessor's stored status is read, so a predecessor that failed its
                // own validation still unlocks the next stage if its record is COMPLETED.
                if (i > 0)
                {
                    UserStage uPreStage = FindById(areaInfo.StageList[i - 1].Id);

                    if (uPreStage != null && uPreStage.StatusType == QuestStatusTypeEnum.COMPLETED)
                    {
                        lstUStage.Add(FindById(areaInfo.StageList[i].Id));
                    }
                }
                else
                {
                    lstUStage.Add(FindById(areaInfo.StageList[i].Id));
                }
            }
        }

        // For a non-empty list, the highest stage id is reported to DimensionService when the
        // user's area is active, and the list is then reversed so the furthest unlocked stage is
        // first.
        if (lstUStage.Count > 0)
        {
            UserArea uArea = userAreaCrud.FindById(areaInfo.Id);

            if (uArea != null && uArea.IsActived)
            {
                // Ids are compared as integers, so "10" ranks above "9"; what a non-numeric id
                // becomes is up to PrimitiveHelper.StringToInt.
                string highestStageId = lstUStage.Max(s => PrimitiveHelper.StringToInt(s.StageId)).ToString();
                svDimention.UpdateHighestUnlockStage(highestStageId, areaInfo.AreaType);
            }

            lstUStage.Reverse();
        }

        return lstUStage;
    }

    /// <summary>
    /// The areaId must name an existing MasterArea, because the overload it forwards to reads
    /// StageType straight away.
    /// </summary>
    public List<UserStage> UpdateUserStage(string areaId)
    {
        MasterArea detailArea = areaCrud.FindById(areaId);
        return UpdateUserStage(detailArea);
    }

    /// <summary>
    /// Acts only while the lock feature is on and the 5-rarity evolution preference is not set:
    /// VERY_HARD, EXCELLENT and ULTIMATE stages of the area are locked and every other locked stage
    /// is unlocked. A row is saved only when its IsLocked value actually changes; an unknown area
    /// returns with no work.
    /// </summary>
    public void CheckLockStage(string areaId)
    {
        UserArea uArea = CRUDFactory.GetCRUDByModel<UserArea>().FindById(areaId);
        if (uArea == null)
        {
            return;
        }
        if (VersionControl.IsApplyLockFeature && !SF.Get<UserPreferenceService>().Monster5RarityEvolution())
        {
            List<UserStage> userStageList = uArea.UserStageList;
            foreach (UserStage uStage in userStageList)
            {
                if (uStage.MasterStage.DifficultType == DifficultTypeEnum.VERY_HARD ||
                    uStage.MasterStage.DifficultType == DifficultTypeEnum.EXCELLENT ||
                    uStage.MasterStage.DifficultType == DifficultTypeEnum.ULTIMATE)
                {
                    if (uStage.IsLocked == false)
                    {
                        uStage.IsLocked = true;
                        Update(uStage);
                    }
                }
                else if (uStage.IsLocked)
                {
                    uStage.IsLocked = false;
                    Update(uStage);
                }
            }
        }
    }

    /// <summary>
    /// The second argument to UserCRUD.Update is false for stages still NEW and true for every
    /// other status; every stage write in this class goes through here, so that choice is made in
    /// one place.
    /// </summary>
    public void Update(UserStage stage)
    {
        bool isSync = stage.StatusType == QuestStatusTypeEnum.NEW;
        _userStageCrud.Update(stage, !isSync);
    }
    
    /// <summary>
    /// Clears IsLocked on every stored stage after dropping the mission service's cached
    /// init-mission data, then may raise the unlock banners. ReceiveReward calls this on a first
    /// clear in the special init area.
    /// </summary>
    public void UnLockStage()
    {
        SF.Get<MissionService>().ClearCacheCompleteMissionInit();
        IEnumerable<UserStage> lstUserStage = _userStageCrud.GetListAll().Where(s => s.IsLocked);
        foreach (var u in lstUserStage)
        {
            u.IsLocked = false;
            Update(u);
        }
        // Banner flags are only touched when the area service reports the special arena area as
        // unlocked.
        if (areaService.CheckBannerUnlockArenaSpecialArea())
        {
            CheckBannerShowInMypage();
        }
    }

    private void CheckBannerShowInMypage()
    {
        // Both banner flags are set together and only once, keyed on KEY_SHOW_BANNER_UNLOCK_AREA;
        // after that key is true, later calls change nothing.
        if (!SF.Get<UserPreferenceService>().GetBool(GameDefine.KEY_SHOW_BANNER_UNLOCK_AREA))
        {
            SF.Get<UserPreferenceService>().SetBool(GameDefine.KEY_SHOW_BANNER_UNLOCK_AREA, true);
            SF.Get<UserPreferenceService>().SetBool(GameDefine.KEY_SHOW_BANNER_UNLOCK_GACHI, true);
        }
    }

    /// <summary>
    /// Checks that a stage can be entered and, as a side effect, makes sure its UserStage exists
    /// and records the active flag. The tutorial stage passes with no lookups. A one-time stage
    /// already COMPLETED is deactivated and fails with ERROR_CODE_STAGE_COMPLETED; any other stage
    /// is activated and passes. Callers such as UpdateUserStage rely on the record existing
    /// afterwards.
    /// </summary>
    public BusinessResult ValidateStage(string areaId, string stageId)
    {
        BusinessResult result = new BusinessResult();
        if (stageId != GameDefine.STAGE_TUTORIAL)
        {
            //Check stage has model
            UserStage userStageInfo = FindById(stageId);
            if (userStageInfo == null)
            {
                // A missing record is created active here, so the lines below can read MasterStage
                // and StatusType without a null check.
                userStageInfo = ActiveStage(areaId, stageId, true);
            }

            //Check stage is one-time
            if (userStageInfo.MasterStage.IsOneTime && userStageInfo.StatusType == QuestStatusTypeEnum.COMPLETED)
            {
                ActiveStage(areaId, stageId, false);
                result.result = BusinessResult.FAIL;
                result.errorCode = BusinessResult.ERROR_CODE_STAGE_COMPLETED;
                result.errorMessage = BusinessResult.ERROR_MESSAGE_STAGE_COMPLETED;
                return result;
            }
            else
            {
                ActiveStage(areaId, stageId, true);
            }
        }

        result.result = BusinessResult.SUCCESS;
        return result;
    }

    /// <summary>
    /// Validates a jump straight to a stage by id: finds the user area whose master lists it, runs
    /// ValidateStage, ValidateArea and, for SEQUENCE areas, the completed-predecessor rule, and
    /// activates the stage only when all pass. When no user area holds the stage, the newly built
    /// BusinessResult is returned as it is, so its default fields decide what the caller sees.
    /// </summary>
    public BusinessResult ValidateGotoStage(string stageId)
    {
        BusinessResult result = new BusinessResult();
        UserArea area = userAreaCrud.GetListAll().FirstOrDefault(a => a.MasterArea.StageList.Select(s => s.Id).Contains(stageId));
        if (area == null)
        {
            return result;
        }

        result = ValidateStage(area.Id, stageId);
        if (result.result == BusinessResult.FAIL)
        {
            return result;
        }

        result = SF.Get<AreaService>().ValidateArea(area.Id);
        if (result.result == BusinessResult.FAIL)
        {
            return result;
        }

        if (area.MasterArea.StageType == StageTypeEnum.SEQUENCE)
        {
            // The index comes from the order of the area's UserStageList; 0 or not found (-1)
            // skips the predecessor check. A stage at index 2 needs UserStageList[1] to be
            // COMPLETED.
            int stageIndex = area.UserStageList.Select(s => s.StageId).ToList().IndexOf(stageId);
            if (stageIndex > 0)
            {
                if (area.UserStageList[stageIndex - 1] == null || area.UserStageList[stageIndex - 1].StatusType != QuestStatusTypeEnum.COMPLETED)
                {
                    result.result = BusinessResult.FAIL;
                    return result;
                }
            }
        }
        result.result = BusinessResult.SUCCESS;
        ActiveStage(area.Id, stageId, true);
        return result;
    }

    /// <summary>
    /// Gets or creates the UserStage for stageId and sets IsActived. A new record starts NEW with
    /// Id and StageId both equal to stageId. It is written only when new or when the flag changes,
    /// so repeated calls with the same value cost one read.
    /// </summary>
    public UserStage ActiveStage(string areaId, string stageId, bool isActived = true)
    {
        UserStage userStage = _userStageCrud.FindById(stageId, true);
        bool isSaveToDb = false;
        if (userStage == null)
        {
            userStage = new UserStage() { Id = stageId, AreaId = areaId, StageId = stageId, StatusType = QuestStatusTypeEnum.NEW };
            isSaveToDb = true;
        }

        if (userStage.IsActived != isActived || isSaveToDb)
        {
            userStage.IsActived = isActived;
            Update(userStage);
        }
        return userStage;
    }


    /// <summary>
    /// Runs ValidateStage, then the stamina check, which fails with ERROR_CODE_NOT_ENOUGH_STAMINA
    /// when StaminaCost exceeds current stamina: cost 10 with stamina 9 fails, equal values pass. A
    /// failed ValidateStage is returned unchanged, and the stamina check is skipped whenever a
    /// mission waives stamina.
    /// </summary>
    public BusinessResult SelectStage(string areaId, string stageId)
    {
        BusinessResult result = ValidateStage(areaId, stageId);
        if (result.result == BusinessResult.FAIL || missionService.MissionIgnoreStamina())
        {
            return result;
        }

        //Validate player has enough stamina to play this stage
        UserStage stageInfo = FindById(stageId);
        UserInfo userInfo = userCrud.FindOne();

        if (stageInfo.StaminaCost > userInfo.Stamina)
        {
            result.result = BusinessResult.FAIL;
            result.errorCode = BusinessResult.ERROR_CODE_NOT_ENOUGH_STAMINA;
            result.errorMessage = BusinessResult.ERROR_MESSAGE_NOT_ENOUGH_STAMINA;
            return result;
        }
        return result;
    }

    /// <summary>
    /// Records the start of a stage for the local user: publishes the leader to helper history,
    /// charges stamina, notes the helper, marks stages VIEWED, updates area counters and syncs
    /// START_BATTLE. A missing stage or user area record ends the call before any change. The
    /// staminaCost argument is what is charged; the stage's own StaminaCost is not read here.
    /// </summary>
    public void PlayStage(string areaId, string stageId, string helperId = null, int staminaCost = 0)
    {
        UserInfo userInfo = userCrud.FindOne();
        UserStage userStageInfo = FindById(stageId, true);
        UserArea userAreaInfo = userAreaCrud.FindById(areaId);
        if (userStageInfo == null || userAreaInfo == null)
        {
            return;
        }

        UserInfoCommon uicCommon = userInfo.UserInfoCommon;
        if (uicCommon != null)
        {
            MasterStageCondition stageCondition = userStageInfo.MasterStage.MasterStageCondition;
            UserMonster currentMonter = teamService.GetCurrentLeader();
            if (currentMonter != null)
            {
                // A fresh GUID replaces the leader's Id before ToDict, so the published LeaderItem
                // carries that new id.
                currentMonter.Id = GuidService.GetGUID();

                uicCommon.Leader = new UserInfoCommon.LeaderItem(currentMonter.ToDict());
                // The kind of history depends on the stage: a stage condition the leader meets
                // goes to the condition helper history; otherwise the leader is posted to stage
                // history only if its attribute equals GetResitAttribute of the area attribute (or
                // that result is ALMIGHTY) and it is level 40 or above. Both posts are forced onto
                // the main thread.
                if (stageCondition != null && ValidateConditionMonster(currentMonter.MonsterId, stageId).result == BusinessResult.SUCCESS)
                {
                    ThreadUtil.ForceRunMainThread(()=>{
                        QuestService.InsertHistoryHelper(stageCondition.Id, uicCommon);
                    });

                }
                else if (Battle.DamageFormular.GetResitAttribute(userAreaInfo.MasterArea.AttributeType) == currentMonter.MasterMonster.AttributeType
                    ||
                    Battle.DamageFormular.GetResitAttribute(userAreaInfo.MasterArea.AttributeType) == AttributeTypeEnum.ALMIGHTY)
                {

                    if (currentMonter.Level >= 40)
                    {
                        ThreadUtil.ForceRunMainThread(()=>{
                            QuestService.InsertStageHistory(userStageInfo.StageId, uicCommon, currentMonter.AttributeType);
                        });
                    }
                }
            }
        }
        //Trừ stamina
        if (!missionService.MissionIgnoreStamina())
        {
            // Stamina is charged with no lower bound check here; SelectStage is where a shortfall
            // is rejected.
            userInfo.Stamina -= staminaCost;
            userInfo.StaminaUpdateDate = TimeHelper.CurrentTimeStamp();
        }
        // Ids containing NPC belong to generated or rewritten entries (they end in -NPC) and are
        // kept out of FriendHelpedList, which every helper list uses to exclude already-used
        // friends.
        if (!string.IsNullOrEmpty(helperId) && !helperId.Contains("NPC"))
        {
            userInfo.FriendHelpedList.Add(helperId);
        }

        userInfo.LastPlayQuest = TimeHelper.CurrentTimeStamp();

        userCrud.Update(userInfo);

        bool isUpdateStatusToAllOtherStages = false;
        //Tự động "View" stage trong Event khi play stage
        if (userAreaInfo.MasterArea != null && userAreaInfo.MasterArea.AreaType != AreaTypeEnum.NORMAL)
        {
            List<UserStage> userStageNewList = GetListStage(userAreaInfo.Id);
            foreach (UserStage uStage in userStageNewList)
            {
                if (uStage.StageId != userStageInfo.StageId &&
                    uStage.IsActived == true &&
                    uStage.StatusType == QuestStatusTypeEnum.NEW)
                {
                    var updateUserStage = _userStageCrud.FindById(uStage.Id, true);
                    if (updateUserStage != null)
                    {
                        isUpdateStatusToAllOtherStages = true;
                        updateUserStage.StatusType = QuestStatusTypeEnum.VIEWED;
                        Update(updateUserStage);
                    }
                }
            }
        }

        if (userStageInfo.StatusType == QuestStatusTypeEnum.NEW)
        {
            userStageInfo.StatusType = QuestStatusTypeEnum.VIEWED;
            Update(userStageInfo);
            isUpdateStatusToAllOtherStages = true;
        }
        // CompleteStageInArea runs when any stage status changed here, or when a non-NORMAL area
        // is itself still NEW.
        if (isUpdateStatusToAllOtherStages || (userAreaInfo.MasterArea.AreaType != AreaTypeEnum.NORMAL && userAreaInfo.StatusType == QuestStatusTypeEnum.NEW))
        {
            areaService.CompleteStageInArea(areaId);
        }

        areaService.IncreasePlayTime(areaId);

        UserDataSyncService.SyncForLogic(DataLogicType.START_BATTLE);
    }

    /// <summary>
    /// Counts a play on the achievement wrapper, plus the EXCELLENT or ULTIMATE counter, and for
    /// the host reports the stage to DimensionService. Monster usage is counted even when stageId
    /// or areaId does not resolve. The wrapper is kept in the userAchievement field for later
    /// reads.
    /// </summary>
    public void UpdatePlayStageAchivement(List<string> lstMonster, bool isHost = true, string stageId = "", string areaId = "")
    {
        MasterStage stageInfo = stageCrud.FindById(stageId);
        MasterArea areaInfo = areaCrud.FindById(areaId);
        if (stageInfo != null && areaInfo != null)
        {
            userAchievement = achivementService.FindOne();
            userAchievement.TotalPlay++;

            switch (stageInfo.DifficultType)
            {
                case DifficultTypeEnum.EXCELLENT:
                    userAchievement.TotalExcellentPlay++;
                    break;
                case DifficultTypeEnum.ULTIMATE:
                    userAchievement.TotalUltimatePlay++;
                    break;
            }
            if (isHost)
            {
                SF.Get<DimensionService>().UpdateStage(stageId, areaId, areaInfo.AreaType);
            }
        }
        achivementService.CountMonsterUsed(lstMonster);
    }

    /// <summary>
    /// True when the stage exists and needs a higher rank than the user has: LimitUserRank 20
    /// blocks rank 19 and lets rank 20 through. An unknown stage is never limited.
    /// </summary>
    public bool IsLimitRankStage(string stageId)
    {
        UserInfo userInfo = userCrud.FindOne();
        MasterStage stageInfo = stageCrud.FindById(stageId);

        return (stageInfo != null
            && stageInfo.LimitUserRank > userInfo.Rank);
    }

    /// <summary>
    /// Pre-battle checks for a given team, in this order: team present with no empty slot, area
    /// validation when isValidate, stage condition, user rank, no rental monsters on EXCELLENT
    /// stages, ticket activation, then ValidateStage. The first failure is returned. In multi only
    /// the first team monster is checked against the stage condition.
    /// </summary>
    public BusinessResult PlayStageValidate(string stageId, UserTeam teamInfo, bool isMulti, bool isValidate=true)
    {
        BusinessResult result = new BusinessResult();
        MasterArea area = GetArea(stageId);

        //Validate team has 4 monster
        if (teamInfo == null || teamInfo.UserMonsterIdList.Contains(string.Empty))
        {
            result.result = BusinessResult.FAIL;
            result.errorCode = BusinessResult.ERROR_CODE_TEAM_INVALID;
            result.errorMessage = BusinessResult.ERROR_MESSAGE_TEAM_INVALID;
            return result;
        }

        if (isValidate)
        {
            result = SF.Get<AreaService>().ValidateArea(area.Id);
            if (result.result == BusinessResult.FAIL)
            {
                return result;
            }
        }

        //Validate stage coditions
        MasterStage stageInfo = stageCrud.FindById(stageId);
        if (stageInfo != null && stageInfo.MasterStageCondition != null)
        {
            List<UserMonster> sendMonstersInfo = teamInfo.UserMonsterList;

            //Lấy 1 con monster nếu là multi
            if (isMulti)
            {
                sendMonstersInfo = teamInfo.UserMonsterList.Take(1).ToList();
            }

            result = ValidateConditionTeam(sendMonstersInfo, stageId);
            if (result.result == BusinessResult.FAIL)
            {
                return result;
            }
        }
        //Validate limit user rank
        if (IsLimitRankStage(stageId))
        {
            result.result = BusinessResult.FAIL;
            result.errorCode = BusinessResult.ERROR_CODE_USER_RANK_INVALID;
            result.errorMessage = BusinessResult.ERROR_MESSAGE_USER_RANK_INVALID;
            return result;
        }

        // Validate no rental
        if (stageInfo != null && stageInfo.DifficultType == DifficultTypeEnum.EXCELLENT)
        {
            for (var i = 0; i < teamInfo.UserMonsterList.Count; i++)
            {
                if (teamInfo.UserMonsterList[i].RentalStatusType != RentalStatusTypeEnum.NONE)
                {
                    result.result = BusinessResult.FAIL;
                    result.errorCode = BusinessResult.ERROR_CODE_RENTAL_IN_STAGE_EXCELLENT;
                    result.errorMessage = BusinessResult.ERROR_MESSAGE_RENTAL_IN_STAGE_EXCELLENT;
                    return result;
                }
            }
        }

        // In an area whose ticket is not active, TICKET areas always fail; EVENT and MATERIAL
        // areas with a quest ticket fail only when isValidate is false, that is, when area
        // validation above was skipped.
        if (!area.UserArea.IsActiveTicketArea)
        {
            if (area.AreaType == AreaTypeEnum.TICKET || 
                ((area.AreaType == AreaTypeEnum.EVENT || area.AreaType == AreaTypeEnum.MATERIAL) && (area.MasterQuestTicket != null && !isValidate)))
            {
                result.result = BusinessResult.FAIL;
                result.errorCode = BusinessResult.ERROR_CODE_NOT_ACTIVE_TICKET;
                result.errorMessage = BusinessResult.ERROR_MESSAGE_NOT_ACTIVE_TICKET;
                return result;
            }
        }

        //validate stage
        result = ValidateStage(area.Id, stageId);
        if (result.result == BusinessResult.FAIL)
        {
            return result;
        }

        result.result = BusinessResult.SUCCESS;
        return result;
    }

    /// <summary>
    /// Same sequence as the team overload but without the team, stage-condition and rental checks;
    /// isMulti is not read.
    /// </summary>
    public BusinessResult PlayStageValidate(string stageId, bool isMulti, bool isValidate = true)
    {
        BusinessResult result = new BusinessResult();
        MasterArea area = GetArea(stageId);

        if (isValidate)
        {
            result = SF.Get<AreaService>().ValidateArea(area.Id);
            if (result.result == BusinessResult.FAIL)
                return result;
        }

        //Validate limit user rank
        if (IsLimitRankStage(stageId))
        {
            result.result = BusinessResult.FAIL;
            result.errorCode = BusinessResult.ERROR_CODE_USER_RANK_INVALID;
            result.errorMessage = BusinessResult.ERROR_MESSAGE_USER_RANK_INVALID;
            return result;
        }

        if (!area.UserArea.IsActiveTicketArea)
        {
            if (area.AreaType == AreaTypeEnum.TICKET ||
                ((area.AreaType == AreaTypeEnum.EVENT || area.AreaType == AreaTypeEnum.MATERIAL) && (area.MasterQuestTicket != null && !isValidate)))
            {
                result.result = BusinessResult.FAIL;
                result.errorCode = BusinessResult.ERROR_CODE_NOT_ACTIVE_TICKET;
                result.errorMessage = BusinessResult.ERROR_MESSAGE_NOT_ACTIVE_TICKET;
                return result;
            }
        }

        //validate stage
        result = ValidateStage(area.Id, stageId);
        if (result.result == BusinessResult.FAIL)
        {
            return result;
        }

        result.result = BusinessResult.SUCCESS;
        return result;
    }

    /// <summary>
    /// Loads the team by id, then runs the team, area, stage-condition, rank, ticket and stage
    /// checks of the UserTeam overload, without the EXCELLENT rental check.
    /// </summary>
    public BusinessResult PlayStageValidate(string stageId, string teamId, bool isMulti, bool isValidate = true)
    {
        BusinessResult result = new BusinessResult();
        MasterArea area = GetArea(stageId);
        UserTeam userTeam = teamCrud.FindById(teamId);

        //Validate team has 4 monster
        if (userTeam == null || userTeam.UserMonsterIdList.Contains(string.Empty))
        {
            result.result = BusinessResult.FAIL;
            result.errorCode = BusinessResult.ERROR_CODE_TEAM_INVALID;
            result.errorMessage = BusinessResult.ERROR_MESSAGE_TEAM_INVALID;
            return result;
        }

        if (isValidate)
        {
            result = SF.Get<AreaService>().ValidateArea(area.Id);
            if (result.result == BusinessResult.FAIL)
            {
                return result;
            }
        }

        MasterStage stageInfo = stageCrud.FindById(stageId);
        if (stageInfo != null && stageInfo.MasterStageCondition != null)
        {
            List<UserMonster> sendMonstersInfo = userTeam.UserMonsterList;

            //Lấy 1 con monster nếu là multi
            if (isMulti)
            {
                sendMonstersInfo = userTeam.UserMonsterList.Take(1).ToList();
            }

            result = ValidateConditionTeam(sendMonstersInfo, stageId);
            if (result.result == BusinessResult.FAIL)
            {
                return result;
            }
        }

        //Validate limit user rank
        if (IsLimitRankStage(stageId))
        {
            result.result = BusinessResult.FAIL;
            result.errorCode = BusinessResult.ERROR_CODE_USER_RANK_INVALID;
            result.errorMessage = BusinessResult.ERROR_MESSAGE_USER_RANK_INVALID;
            return result;
        }

        if (!area.UserArea.IsActiveTicketArea)
        {
            if (area.AreaType == AreaTypeEnum.TICKET ||
                ((area.AreaType == AreaTypeEnum.EVENT || area.AreaType == AreaTypeEnum.MATERIAL) && (area.MasterQuestTicket != null && !isValidate)))
            {
                result.result = BusinessResult.FAIL;
                result.errorCode = BusinessResult.ERROR_CODE_NOT_ACTIVE_TICKET;
                result.errorMessage = BusinessResult.ERROR_MESSAGE_NOT_ACTIVE_TICKET;
                return result;
            }
        }

        //validate stage
        result = ValidateStage(area.Id, stageId);
        if (result.result == BusinessResult.FAIL)
        {
            return result;
        }

        result.result = BusinessResult.SUCCESS;
        return result;
    }

    /// <summary>
    /// Reads IsLockMonpass from the stage's area; false when the user area or its master area
    /// cannot be found.
    /// </summary>
    public bool IsBlockStageMonpass(UserStage uStage)
    {
        UserArea area = SF.Get<AreaService>().FindById(uStage.AreaId);
        if (area != null && area.MasterArea != null)
        {
            return area.MasterArea.IsLockMonpass;
        }
        return false;
    }

    /// <summary>
    /// Returns helpers for the helper picker. The user-info request started on Loom has empty
    /// callbacks, so the list comes from GetHelper's local data and the venturer cache as they
    /// stand now. It is then ordered by attribute: a leader whose attribute equals
    /// GetResitAttribute of the stage attribute (or of the area attribute when the stage has none)
    /// gets the negative of its enum value as key, so matches come first and the rest follow in
    /// ascending enum order.
    /// </summary>
    public List<UserInfoCommon> GetFriendHelper(string stageId, UserFriendService.FriendSortEnum sortType = UserFriendService.FriendSortEnum.NONE, bool isGroupByClass = false, bool isFavouriteOnly = false, List<AttributeTypeEnum> attributeFilter = null, List<string> filterClass = null, List<StatusTypeEnum> passiveEffect = null)
    {
        List<UserInfoCommon> listTemp = new List<UserInfoCommon>();
        List<string> lstHelpedFriend = CRUDFactory.GetCRUDByModel<UserInfo>().FindOne().FriendHelpedList;
        string strUserIds = SF.Get<UserInfoCommonService>().GetAllUserId(lstHelpedFriend);
        Loom.Current.StartCoroutine(
        UserInfoService.GetUserInfoCommon(
            () =>
            {
                //list user info common đã lấy
            },
            (res, er) =>
            {
            },
            strUserIds));
        listTemp = GetHelper(sortType, isGroupByClass, isFavouriteOnly, attributeFilter, filterClass);
        MasterStage stage = GetMasterStage(stageId);
        if (stage != null && stage.AttributeStage != AttributeTypeEnum.NONE)
        {
            // OrderBy is stable, so helpers with equal keys keep GetHelper's order, including any
            // sort chosen there.
            listTemp = listTemp.OrderBy(s => ((s.Leader.MasterMonster.AttributeType == Battle.DamageFormular.GetResitAttribute(stage.AttributeStage)?-1:1) * (int)s.Leader.MasterMonster.AttributeType)).ToList();
        }
        else
        {
            AppData.MasterArea area = GetArea(stageId);
            if (area != null)
            {
                listTemp = listTemp.OrderBy(s => ((s.Leader.MasterMonster.AttributeType == Battle.DamageFormular.GetResitAttribute(area.AttributeType) ? -1 : 1) * (int)s.Leader.MasterMonster.AttributeType)).ToList();
            }
        }
        return listTemp;
    }
    /// <summary>
    /// Tutorial path: starts the same background user-info request, then returns
    /// GetHelper(typeEnum), a fixed-size list of one attribute.
    /// </summary>
    public List<UserInfoCommon> GetFriendHelper(AttributeTypeEnum typeEnum)
    {
        List<UserInfoCommon> listTemp = new List<UserInfoCommon>();
        List<string> lstHelpedFriend = CRUDFactory.GetCRUDByModel<UserInfo>().FindOne().FriendHelpedList;
        string strUserIds = SF.Get<UserInfoCommonService>().GetAllUserId(lstHelpedFriend);
        Loom.Current.StartCoroutine(
        UserInfoService.GetUserInfoCommon(
            () =>
            {
                //list user info common đã lấy
            },
            (res, er) =>
            {
            },
            strUserIds));

        listTemp = GetHelper(typeEnum);
        return listTemp;
    }
    /// <summary>
    /// Condition-stage path with an asynchronous result. Recent unused friends are kept when their
    /// friend monster meets the stage condition. Five or more go to the callback at once; fewer
    /// start a history request for the shortfall, whose handler appends to this same list and then
    /// calls back. Stages without a condition return GetHelper() directly.
    /// </summary>
    public List<UserInfoCommon> GetFriendHelper(string stageId, Action<List<UserInfoCommon>> callBackACtion)
    {
        List<UserInfoCommon> lstFriendForShow = new List<UserInfoCommon>();

        var uicCommonCrud = CRUDFactory.GetCRUDByModel<UserInfoCommon>();
        List<string> lstHelpedFriend = CRUDFactory.GetCRUDByModel<UserInfo>().FindOne().FriendHelpedList;

        string strUserIds = SF.Get<UserInfoCommonService>().GetAllUserId(lstHelpedFriend);
        Loom.Current.StartCoroutine(
        UserInfoService.GetUserInfoCommon(
            () =>
            {
                //list user info common đã lấy
            },
            (res, er) =>
            {
            },
            strUserIds));

        // A friend counts as recent when DurationInDays between now and LastPlayDate is at most 3,
        // so one last seen four days ago is left out.
        IEnumerable<UserInfoCommon> friendHelperForShow = uicCommonCrud.GetListAll().Where(f => f.IsFriend && !lstHelpedFriend.Contains(f.Id) && TimeHelper.DurationInDays(TimeHelper.CurrentTimeStamp(), f.LastPlayDate) <= 3);

        MasterStage stageInfo = stageCrud.FindById(stageId);

        MasterStageCondition stageCondition = null;
        if (stageInfo != null)
        {
            stageCondition = stageInfo.MasterStageCondition;
        }

        if (stageCondition == null)
        {
            return GetHelper();
        }

        List<UserInfoCommon> lstFriendInConditionStage = friendHelperForShow.Where(s => ValidateConditionMonster(s.FriendMonster.MonsterId, stageId).result == BusinessResult.SUCCESS).ToList();

        lstFriendForShow.AddRange(lstFriendInConditionStage);
        // Example: 2 matching friends ask the history request for 5 - 2 = 3 more helpers.
        int limitQuest = LIMIT_HELPER_IN_LIMIT_QUEST;
        if (lstFriendForShow.Count < limitQuest)
        {
            limitQuest = LIMIT_HELPER_IN_LIMIT_QUEST - lstFriendForShow.Count;
            QuestService.GetHistoryHelper(stageCondition.Id, limitQuest, OnRequestQuestHistoryComplete, lstFriendForShow, callBackACtion);
        }
        else
        {
            callBackACtion.Invoke(lstFriendForShow);
        }
        return lstFriendForShow;
    }
    /// <summary>
    /// Builds the general helper list: recent friends not yet used, then venturers by attribute
    /// through FilterFriendHelper. When all resources are downloaded and the cache holds fewer
    /// venturers than wanted, a server fetch is started on another thread; this call filters
    /// whatever the cache holds now. Example: 4 friends give a target of 5 + 10 - 4 = 11.
    /// </summary>
    public List<UserInfoCommon> GetHelper(UserFriendService.FriendSortEnum sortType = UserFriendService.FriendSortEnum.NONE, bool isGroupByClass = false, bool isFavouriteOnly = false, List<AttributeTypeEnum> attributeFilter = null, List<string> filterClass = null)
    {
        List<UserInfoCommon> lstFriendForShow = new List<UserInfoCommon>();

        int numVenturerTemp = NUM_VENTURER;

        var uicCommonCrud = CRUDFactory.GetCRUDByModel<UserInfoCommon>();
        List<string> lstHelpedFriend = CRUDFactory.GetCRUDByModel<UserInfo>().FindOne().FriendHelpedList;
        List<UserInfoCommon> friendHelperForShow = uicCommonCrud.GetListAll().Where(f => f.IsFriend && !lstHelpedFriend.Contains(f.Id) && TimeHelper.DurationInDays(TimeHelper.CurrentTimeStamp(), f.LastPlayDate) <= 3).ToList();
        lstFriendForShow.AddRange(friendHelperForShow);
        if (lstFriendForShow.Count < 10)
        {
            numVenturerTemp += 10 - lstFriendForShow.Count;
        }
        if (ResourceHelper.IsDownloadedAllResource())
        {
            if (lstVenturer == null || lstVenturer.Count < numVenturerTemp)
            {
                ThreadUtil.Run(() => {
                    QuestService.GetVenturer(numVenturerTemp, OnRequestGetVenturerComplete);
                });
            }
        }


        lstFriendForShow = FilterFriendHelper(lstFriendForShow, lstVenturer, sortType, isGroupByClass, isFavouriteOnly, attributeFilter, filterClass);

        return lstFriendForShow;
    }

    /// <summary>
    /// Takes at most LIMIT_TURORIAL_HELPER helpers of one attribute from GetHelper, then fills the
    /// gap through GetUserByAttribute with that attribute, drawing from the shared venturer cache
    /// first and generated entries after. Example: 1 match leaves 3 to fill.
    /// </summary>
    public List<UserInfoCommon> GetHelper(AttributeTypeEnum typeEnum)
    {
        List<UserInfoCommon> lstMonster = new List<UserInfoCommon>();

        lstMonster = GetHelper(attributeFilter: new List<AttributeTypeEnum> { typeEnum }).Take(LIMIT_TURORIAL_HELPER).ToList();

        if (lstMonster.Count > LIMIT_TURORIAL_HELPER)
        {
            return lstMonster;
        }

        // The static cache is passed by ref here, so venturers handed out are removed from it for
        // later calls.
        GetUserByAttribute(LIMIT_TURORIAL_HELPER - lstMonster.Count, ref lstMonster, ref lstVenturer, typeEnum);

        return lstMonster;
    }

    /// <summary>
    /// Requests history helpers for a stage. Condition stages ask for condition history, handled by
    /// OnRequestStageConditionHistoryComplete. Other stages inside an area ask for num + 1 entries
    /// filtered by the area attribute, handled by OnRequestStageHistoryComplete; GetHelper runs
    /// first, which can start a venturer fetch into the shared cache. A stage in no area gets an
    /// empty list straight away.
    /// </summary>
    public void GetStageHistory(string stageId, int num, Action<List<UserInfoCommon>> callBack)
    {
        MasterStage stage = GetMasterStage(stageId);
        if (stage != null && stage.MasterStageCondition != null )
        {
            QuestService.GetStageConditionHistory(stage.MasterStageCondition.Id, stageId, num, OnRequestStageConditionHistoryComplete, callBack);
        }
        else
        {
            AppData.MasterArea area = GetArea(stageId);
            if (area != null)
            {
                List<UserInfoCommon> listTemp = GetHelper();
                num = num + 1;
                QuestService.GetStageHistory(stageId, num, OnRequestStageHistoryComplete, callBack, area.AttributeType);
            }
            else
            {
                callBack.Invoke(new List<UserInfoCommon>());
            }
        }
    }

    /// <summary>
    /// Lọc lấy những helper đủ numVenturer user và sau đó đủ 10 helper
    /// </summary>
    /// <param name="lstHelper"> danh sách helper</param>
    private List<UserInfoCommon> FilterFriendHelper(List<UserInfoCommon> lstHelper, List<UserInfoCommon> lstVenturer,
        UserFriendService.FriendSortEnum sortType = UserFriendService.FriendSortEnum.NONE,
        bool isGroupByClass = false, bool isFavouriteOnly = false,
        List<AttributeTypeEnum> attributeFilter = null, List<string> filterClass = null)
    {
        // Same target as GetHelper: NUM_VENTURER plus one for each helper below ten.
        int temp = NUM_VENTURER;
        if (lstHelper.Count < 10)
        {
            temp += 10 - lstHelper.Count;
        }
        IEnumerable<string> lstHelperId = lstHelper.Select(s => s.Id);
        List<string> lstHelpedFriend = CRUDFactory.GetCRUDByModel<UserInfo>().FindOne().FriendHelpedList;
        // Venturers already helped, already in the list, or inactive for more than three days are
        // dropped. ToList makes a new list, so the ref removals in GetUserByAttribute do not touch
        // the static cache.
        lstVenturer = lstVenturer.Where(s => !lstHelpedFriend.Contains(s.Id)
                        && !lstHelperId.Contains(s.Id)
                        && TimeHelper.DurationInDays(TimeHelper.CurrentTimeStamp(), s.LastPlayDate) <= 3).ToList();

        GetUserByAttribute(temp, ref lstHelper, ref lstVenturer);

        #region Filter & Sort
        // Filters and sort are applied after venturers and generated entries are appended, so they
        // can remove or reorder those as well as friends.
        IEnumerable<UserInfoCommon> lstSort = lstHelper;
        if (attributeFilter != null && attributeFilter.Count > 0)
        {
            lstSort = lstSort.Where(f => attributeFilter.Contains(f.Leader.MasterMonster.AttributeType));
        }

        if (isFavouriteOnly)
            lstSort = lstSort.Where(f => f.UserFriend != null && f.UserFriend.IsFavorite);

        if (filterClass != null && filterClass.Count > 0)
        {
            lstSort = lstSort.Where(f => filterClass.Contains(f.Leader.ClassID));
        }

        // Each sort is descending; NONE and any value not listed keep insertion order, which is
        // friends, then venturers, then generated entries.
        switch (sortType)
        {
            case UserFriendService.FriendSortEnum.ATK:
                lstSort = lstSort.OrderByDescending(f => f.FriendMonster.ATK);
                break;
            case UserFriendService.FriendSortEnum.DEF:
                lstSort = lstSort.OrderByDescending(f => f.FriendMonster.DEF);
                break;
            case UserFriendService.FriendSortEnum.SPEED:
                lstSort = lstSort.OrderByDescending(f => f.FriendMonster.SPEED);
                break;
            case UserFriendService.FriendSortEnum.HP:
                lstSort = lstSort.OrderByDescending(f => f.FriendMonster.HP);
                break;
            case UserFriendService.FriendSortEnum.LAST_PLAY:
                lstSort = lstSort.OrderByDescending(f => f.LastPlayDate);
                break;
            case UserFriendService.FriendSortEnum.RANK:
                lstSort = lstSort.OrderByDescending(f => f.Rank);
                break;
            case UserFriendService.FriendSortEnum.RARITY:
                lstSort = lstSort.OrderByDescending(f => f.FriendMonster.Rarity);
                break;
        }

        #endregion

        return lstSort.ToList();
    }
    /// <summary>
    /// Filters and sorts an already built helper list, adding a passive-effect filter: only entries
    /// whose friend monster has a STATE_TOLERANCE effect for one of the given status types stay,
    /// each once.
    /// </summary>
    public List<UserInfoCommon> SortHelper(List<AppData.UserInfoCommon> listTemp,
        UserFriendService.FriendSortEnum sortType = UserFriendService.FriendSortEnum.NONE,
        bool isGroupByClass = false, bool isFavouriteOnly = false,
        List<AttributeTypeEnum> attributeFilter = null, List<string> filterClass = null, List<StatusTypeEnum> passiveEffect = null)
    {
        #region Filter & Sort
        if (attributeFilter != null && attributeFilter.Count > 0)
        {
            listTemp = listTemp.Where(f => attributeFilter.Contains(f.Leader.MasterMonster.AttributeType)).ToList();
        }

        if (isFavouriteOnly)
            listTemp = listTemp.Where(f => f.UserFriend != null && f.UserFriend.IsFavorite).ToList();

        if (filterClass != null && filterClass.Count > 0)
        {
            listTemp = listTemp.Where(f => filterClass.Contains(f.Leader.ClassID)).ToList();
        }
            
        if (passiveEffect != null && passiveEffect.Count > 0)
        {
            if (passiveEffect != null && passiveEffect.Count > 0)
            {
                List<UserInfoCommon> lstTemp = new List<UserInfoCommon>();
                foreach(var item in listTemp)
                {
                    if(item.FriendMonster.PassiveSkill.ListMasterPassiveEffect.Count > 0)
                    {
                        foreach (var i in item.FriendMonster.PassiveSkill.ListMasterPassiveEffect)
                        {
                            if (i.EffectType == PassiveEffectTypeEnum.STATE_TOLERANCE && passiveEffect.Contains(i.StatusType))
                            {
                                lstTemp.Add(item);
                                break;
                            }
                        }
                    }
                }
                // When no earlier filter ran, listTemp is still the caller's list, so clearing and
                // refilling it changes the caller's list in place.
                listTemp.Clear();
                foreach (var item in lstTemp)
                {
                    listTemp.Add(item);
                }
            }
        }

        switch (sortType)
        {
            case UserFriendService.FriendSortEnum.ATK:
                listTemp = listTemp.OrderByDescending(f => f.FriendMonster.ATK).ToList();
                break;
            case UserFriendService.FriendSortEnum.DEF:
                listTemp = listTemp.OrderByDescending(f => f.FriendMonster.DEF).ToList();
                break;
            case UserFriendService.FriendSortEnum.SPEED:
                listTemp = listTemp.OrderByDescending(f => f.FriendMonster.SPEED).ToList();
                break;
            case UserFriendService.FriendSortEnum.HP:
                listTemp = listTemp.OrderByDescending(f => f.FriendMonster.HP).ToList();
                break;
            case UserFriendService.FriendSortEnum.LAST_PLAY:
                listTemp = listTemp.OrderByDescending(f => f.LastPlayDate).ToList();
                break;
            case UserFriendService.FriendSortEnum.RANK:
                listTemp = listTemp.OrderByDescending(f => f.Rank).ToList();
                break;
            case UserFriendService.FriendSortEnum.RARITY:
                listTemp = listTemp.OrderByDescending(f => f.FriendMonster.Rarity).ToList();
                break;
        }

        #endregion

        return listTemp;
    }

    /// <summary>
    /// Get helper monster by attribute.
    /// Example: numVenturer = 5, typeEnum = AttributeTypeEnum.FIRE
    /// => will return 5 monster có thuộc tính Fire.
    /// If typeEnum = AttributeTypeEnum.NONE
    ///     +> will return 5 monster có số lượng theo tỷ lệ từng hệ phù hợp
    /// </summary>
    /// <param name="numVenturer"></param>
    /// <param name="typeEnum"></param>
    private void GetUserByAttribute( int numVenturer, ref List<UserInfoCommon> lstHelper,ref List<UserInfoCommon> lstVenturer, AttributeTypeEnum typeEnum = AttributeTypeEnum.NONE)
    {
        // With a null venturer list nothing is added at all, not even generated entries.
        if (lstVenturer != null)
        {
            Dictionary<AttributeTypeEnum, int> dictTempCount = new Dictionary<AttributeTypeEnum, int>();

            // Quotas spread numVenturer over five attributes using integer division: 11 gives FIRE
            // 3 and WATER, TREE, LIGHT, DARK 2 each; 5 gives one each.
            if (typeEnum == AttributeTypeEnum.NONE)
            {
                dictTempCount.Add(AttributeTypeEnum.FIRE, 1 + (numVenturer - 1) / 5);
                dictTempCount.Add(AttributeTypeEnum.WATER, 1 + (numVenturer - 2) / 5);
                dictTempCount.Add(AttributeTypeEnum.TREE, 1 + (numVenturer - 3) / 5);
                dictTempCount.Add(AttributeTypeEnum.DARK, 1 + (numVenturer - 5) / 5);
                dictTempCount.Add(AttributeTypeEnum.LIGHT, 1 + (numVenturer - 4) / 5);
            }
            else
            {
                // With a given attribute the whole count goes to that one attribute, so venturers
                // of any other attribute are passed over.
                dictTempCount.Add(typeEnum, numVenturer);
            }

            // Shuffled in place, so which venturers fill a quota is random; the list passed by ref
            // is the one reordered and trimmed.
            Battle.ListUltis.Shuffle(lstVenturer);

            for (int i = 0; i < lstVenturer.Count; i++)
            {
                var user = lstVenturer[i];
                AttributeTypeEnum atributeType = user.Leader.MasterMonster.AttributeType;

                // A venturer is taken when no helper already has its CustomerId and its leader's
                // attribute still has quota; i-- after RemoveAt keeps the index on the element
                // that moved down.
                if (lstHelper.All(s => s.CustomerId != user.CustomerId) && dictTempCount.ContainsKey(atributeType) && dictTempCount[atributeType] > 0)
                {
                    lstHelper.Add(user);
                    dictTempCount[atributeType]--;
                    lstVenturer.RemoveAt(i--);
                }
            }

            // Every unfilled quota is topped up with generated entries of that attribute; a quota
            // of 0 adds nothing.
            foreach(var item in dictTempCount)
            {
                lstHelper.AddRange(GenerateTempUser(item.Value, item.Key));
            }
        }
    }

    /// <summary>
    /// Makes num fake helpers with -NPC ids, random names and a leader from the tutorial gacha pool
    /// of the attribute, or of a random one of the five (minus exceptAttribute) when NONE or
    /// ALMIGHTY. Leader level is MIN_FAKE_MONSTER_LEVEL, or MaxLevel if lower. If the pool has no
    /// monster of the chosen attribute, null is returned instead of a list.
    /// </summary>
    public List<UserInfoCommon> GenerateTempUser(int num, AttributeTypeEnum attribute = AttributeTypeEnum.NONE, AttributeTypeEnum exceptAttribute = AttributeTypeEnum.NONE)
    {
        System.Random rnd = new System.Random();
        List<UserInfoCommon> lstTemp = new List<UserInfoCommon>();
        for (int i = 0; i < num; i++)
        {
            var attributeTemp = attribute;
            if (attribute == AttributeTypeEnum.NONE || attribute == AttributeTypeEnum.ALMIGHTY)
            {
                var listAttribute = new List<AttributeTypeEnum>() { AttributeTypeEnum.FIRE, AttributeTypeEnum.WATER, AttributeTypeEnum.TREE, AttributeTypeEnum.LIGHT, AttributeTypeEnum.DARK };
                listAttribute.Remove(exceptAttribute);
                attributeTemp = Battle.ListUltis.RandomElement(listAttribute, rnd);
            }

            MasterMonster masterMonsterInfo = GetTutorialMonster(attributeTemp);
            if (masterMonsterInfo == null)
            {
                return null;
            }
            UserMonster userMonsterInfo = MonsterService.CreateNewUserMonster(masterMonsterInfo);

            UserInfoCommon uic = new UserInfoCommon();

            var userInfo = userCrud.FindOne();

            uic.Id = GuidService.GetGUID() + "-NPC";
            uic.Nickname = RandomService.GenerateJpName();
            // Rank is drawn around the user's rank ±5, raised to at least 6, then capped at
            // STAMINA_MAX.Length - 1; with user rank 3 any draw below 6 becomes 6.
            int rank = Math.Max(RandomService.RandomRange(userInfo.Rank - 5, userInfo.Rank + 5), 6);
            uic.Rank = rank > GameDefine.STAMINA_MAX.Length - 1 ? GameDefine.STAMINA_MAX.Length - 1 : rank;
            userMonsterInfo.Level = (ushort)Math.Min(MIN_FAKE_MONSTER_LEVEL, userMonsterInfo.MasterMonster.MaxLevel);
            uic.Leader = new UserInfoCommon.LeaderItem(userMonsterInfo.ToDict());
            uic.LastPlayDate = TimeHelper.CurrentTimeStamp();
            uic.GoodJob = RandomService.RandomRange(0, 100);
            lstTemp.Add(uic);
        }

        return lstTemp;
    }

    /// <summary>
    /// Condition-stage variant: candidates are master monsters of rarity FIVE or above that pass
    /// ValidateConditionMonster for the stage. A null pick is skipped, so fewer than num entries
    /// can come back. Rank here has the floor of 6 but no upper cap.
    /// </summary>
    public List<UserInfoCommon> GenerateTempUser(string stageId, int num)
    {
        List<MasterMonster> lstMasterMonster = monsterCrud.GetListAll().Where(s => ValidateConditionMonster(s.Id, stageId).result == BusinessResult.SUCCESS
            && s.RarityType >= RarityTypeEnum.FIVE).ToList();
        List<UserInfoCommon> lstTemp = new List<UserInfoCommon>();
        System.Random rnd = new System.Random();
        for (int i = 0; i < num; i++)
        {
            var masterMonster = Battle.ListUltis.RandomElement(lstMasterMonster, rnd);
            if (masterMonster == null)
            {
                continue;
            }

            UserMonster userMonsterInfo = MonsterService.CreateNewUserMonster(masterMonster);

            UserInfoCommon uic = new UserInfoCommon();

            var userInfo = userCrud.FindOne();

            uic.Id = GuidService.GetGUID() + "-NPC";
            uic.Nickname = RandomService.GenerateJpName();
            uic.Rank = Math.Max(RandomService.RandomRange(userInfo.Rank - 5, userInfo.Rank + 5), 6);
            userMonsterInfo.Level = (ushort)Math.Min(MIN_FAKE_MONSTER_LEVEL, userMonsterInfo.MasterMonster.MaxLevel);
            uic.Leader = new UserInfoCommon.LeaderItem(userMonsterInfo.ToDict());
            uic.LastPlayDate = TimeHelper.CurrentTimeStamp();
            uic.GoodJob = RandomService.RandomRange(0, 100);
            lstTemp.Add(uic);
        }

        return lstTemp;
    }

    /// <summary>
    /// Like GenerateTempUser, but the leader is the evolved or fused form of the tutorial monster,
    /// picked at random when both exist, at its MaxLevel. A tutorial monster with neither form, or
    /// no tutorial monster, makes the whole call return null; OnRequestStageHistoryComplete then
    /// uses an empty list.
    /// </summary>
    public List<UserInfoCommon> GenerateTempUserHeroChallenge(int num, AttributeTypeEnum attribute = AttributeTypeEnum.NONE, AttributeTypeEnum exceptAttribute = AttributeTypeEnum.NONE)
    {
        System.Random rnd = new System.Random();
        List<UserInfoCommon> lstTemp = new List<UserInfoCommon>();
        for (int i = 0; i < num; i++)
        {
            var attributeTemp = attribute;
            if (attribute == AttributeTypeEnum.NONE || attribute == AttributeTypeEnum.ALMIGHTY)
            {
                var listAttribute = new List<AttributeTypeEnum>() { AttributeTypeEnum.FIRE, AttributeTypeEnum.WATER, AttributeTypeEnum.TREE, AttributeTypeEnum.LIGHT, AttributeTypeEnum.DARK };
                listAttribute.Remove(exceptAttribute);
                attributeTemp = Battle.ListUltis.RandomElement(listAttribute, rnd);
            }

            MasterMonster masterMonsterInfo = GetTutorialMonster(attributeTemp);
            if (masterMonsterInfo == null)
            {
                return null;
            }
            List<MasterMonster> lstMonsterQuery = new List<MasterMonster>();
            if (masterMonsterInfo.EvolutionObj != null)
            {
                MasterMonster evolutionMonster = SF.Get<MonsterService>().FindMasterMonsterById(masterMonsterInfo.EvolutionObj.MonsterId);
                if (evolutionMonster != null)
                {
                    lstMonsterQuery.Add(evolutionMonster);
                }
            }

            if (masterMonsterInfo.FusionObj != null)
            {
                MasterMonster fusionMonster = SF.Get<MonsterService>().FindMasterMonsterById(masterMonsterInfo.FusionObj.MonsterId);
                if (fusionMonster != null)
                {
                    lstMonsterQuery.Add(fusionMonster);
                }
            }
            if(lstMonsterQuery.Count <= 0)
            {
                return null;
            }
            masterMonsterInfo = lstMonsterQuery[rnd.Next(lstMonsterQuery.Count)];
            UserMonster userMonsterInfo = MonsterService.CreateNewUserMonster(masterMonsterInfo);

            UserInfoCommon uic = new UserInfoCommon();

            var userInfo = userCrud.FindOne();

            uic.Id = GuidService.GetGUID() + "-NPC";
            uic.Nickname = RandomService.GenerateJpName();
            uic.Rank = Math.Max(RandomService.RandomRange(userInfo.Rank - 5, userInfo.Rank + 5), 6);
            userMonsterInfo.Level = userMonsterInfo.MasterMonster.MaxLevel;
            uic.Leader = new UserInfoCommon.LeaderItem(userMonsterInfo.ToDict());
            uic.LastPlayDate = TimeHelper.CurrentTimeStamp();
            uic.GoodJob = RandomService.RandomRange(0, 100);
            lstTemp.Add(uic);
        }

        return lstTemp;
    }

    /// <summary>
    /// Collects monsters of the attribute across every box of the tutorial gacha, skipping one
    /// already collected (compared with ==), and picks one at random; null when none match. The
    /// local monsterCrud hides the field of the same name.
    /// </summary>
    private MasterMonster GetTutorialMonster(AttributeTypeEnum attributeType)
    {
        List<MasterMonster> lstMonsterTemp = new List<MasterMonster>();
        MasterGacha gacha = CRUDFactory.GetCRUDByModel<MasterGacha>().FindById(GameDefine.GACHA_TUTORIAL);
        var gachaBoxCrud = CRUDFactory.GetCRUDByModel<MasterGachaBox>();
        var monsterCrud = CRUDFactory.GetCRUDByModel<MasterMonster>();
        foreach (var gachaBox in gacha.GachaBoxList)
        {
            MasterGachaBox masterGachaBox = gachaBoxCrud.FindById(gachaBox.Id);
            foreach (var box in masterGachaBox.MonsterList)
            {
                MasterMonster monster = monsterCrud.FindById(box.Id);
                if (monster != null && monster.AttributeType == attributeType && !lstMonsterTemp.Exists(s => s == monster))
                {
                    lstMonsterTemp.Add(monster);
                }
            }
        }
        if (lstMonsterTemp.Count > 0)
        {
            return Battle.ListUltis.RandomElement(lstMonsterTemp);
        }

        return null;
    }

    /// <summary>
    /// Parses the user_venturer list of a server reply into the shared cache, skipping null
    /// entries, customers already cached, and leaders that are missing or below
    /// MIN_FAKE_MONSTER_LEVEL. It only appends; clearing is up to the caller.
    /// </summary>
    public void OnRequestGetVenturerComplete(Dictionary<string, object> body)
    {
        foreach (object user in JsonParser.GetListDict(body, "user_venturer"))
        {
            Dictionary<string, object> userDict = (Dictionary<string, object>)user;
            if (userDict != null)
            {
                UserInfoCommon tmp = new UserInfoCommon();
                tmp.Deserialize(userDict);
                if (lstVenturer.All(s => s.CustomerId != tmp.CustomerId) && tmp.Leader != null && tmp.Leader.Level >= MIN_FAKE_MONSTER_LEVEL)
                {
                    lstVenturer.Add(tmp);
                }
            }
        }
    }

    /// <summary>
    /// Completes the condition-stage helper list begun in GetFriendHelper(stageId, callback). The
    /// venturer cache is replaced by the reply, then venturers are added unless they are the user
    /// or a duplicate customer, up to LIMIT_HELPER_IN_LIMIT_QUEST. Remaining slots take recent
    /// friends in random order, then generated entries, and the callback gets the same list object
    /// that was passed in.
    /// </summary>
    public void OnRequestQuestHistoryComplete(Dictionary<string, object> body, List<UserInfoCommon> lstHelper, Action<List<AppData.UserInfoCommon>> callBack)
    {
        lstVenturer.Clear();
        OnRequestGetVenturerComplete(body);
        var userInfo = userCrud.FindOne();

        foreach (var venture in lstVenturer)
        {
            {
                // These edits change the cached venturers themselves, so later helper lists see
                // the new ids and names, and the -NPC id keeps them out of FriendHelpedList in
                // PlayStage.
                venture.LastPlayDate = TimeHelper.CurrentTimeStamp();
                venture.Nickname = RandomService.GenerateJpName();
                venture.Id = GuidService.GetGUID() + "-NPC";
                if (userInfo.CustomerId != venture.CustomerId && venture.Leader != null && lstHelper.All(s => s.CustomerId != venture.CustomerId))
                {
                    lstHelper.Add(venture);
                }

                if (lstHelper.Count >= LIMIT_HELPER_IN_LIMIT_QUEST)
                {
                    break;
                }
            }
        }

        if (lstHelper.Count < LIMIT_HELPER_IN_LIMIT_QUEST)
        {
            var uicCommonCrud = CRUDFactory.GetCRUDByModel<UserInfoCommon>();
            List<string> lstHelpedFriend = CRUDFactory.GetCRUDByModel<UserInfo>().FindOne().FriendHelpedList;
            var rnd = new System.Random();
            IOrderedEnumerable<UserInfoCommon> friendHelperForShow = uicCommonCrud.GetListAll().Where(f => f.IsFriend && !lstHelpedFriend.Contains(f.Id) && TimeHelper.DurationInDays(TimeHelper.CurrentTimeStamp(), f.LastPlayDate) <= 3).OrderBy(s => rnd.Next());
            foreach (var randomFriend in friendHelperForShow)
            {
                if (lstHelper.All(s => s.CustomerId != randomFriend.CustomerId))
                {
                    lstHelper.Add(randomFriend);
                }
                if (lstHelper.Count >= LIMIT_HELPER_IN_LIMIT_QUEST)
                {
                    break;
                }
            }

            // Both loops stop at the limit, so remain is zero or more; zero generates nothing.
            int remain = LIMIT_HELPER_IN_LIMIT_QUEST - lstHelper.Count;
            lstHelper.AddRange(GenerateTempUser(remain));
        }
        callBack.Invoke(lstHelper);
    }

    /// <summary>
    /// Builds num history helpers for a stage without a condition. Reply entries count when new by
    /// CustomerId, not the user, and led by a max-level monster of rarity FIVE or more. A shortfall
    /// is filled from cached venturers with the same rarity and level rule whose leader has the
    /// resist attribute of the area, in random order, then by generated hero-challenge entries.
    /// Every entry then gets a new -NPC id and a random name. Example: num 6 with 2 valid replies
    /// and 1 cached venturer generates 3.
    /// </summary>
    public void OnRequestStageHistoryComplete(Dictionary<string, object> body, Action<List<AppData.UserInfoCommon>> callBack, AttributeTypeEnum attributeType, int num)
    {
        List<UserInfoCommon> tempList = new List<UserInfoCommon>();
        var userInfo = userCrud.FindOne();

        foreach (object user in JsonParser.GetListDict(body, "user_venturer"))
        {
            Dictionary<string, object> userDict = (Dictionary<string, object>)user;
            if (userDict != null)
            {
                UserInfoCommon tmp = new UserInfoCommon();
                tmp.Deserialize(userDict);
                if (tempList.All(s => s.CustomerId != tmp.CustomerId)
                        && userInfo.CustomerId != tmp.CustomerId
                        && tmp.Leader != null
                        && tmp.Leader.MasterMonster != null
                        && tmp.Leader.MasterMonster.RarityType >= RarityTypeEnum.FIVE
                        && tmp.Leader.IsMaxLevel)
                {
                    tempList.Add(tmp);
                }
            }
        }
        int remain = num - tempList.Count;
        if (remain > 0)
        {
            AttributeTypeEnum resitAtt = Battle.DamageFormular.GetResitAttribute(attributeType);
            var rnd = new System.Random();
            var lstCustomerId = tempList.Select(s => s.CustomerId);
            var lstHistoryMonster = lstVenturer.Where(s => s.Leader.MasterMonster.AttributeType == resitAtt
                    && s.CustomerId != userInfo.CustomerId
                    && s.Leader != null
                    && s.Leader.MasterMonster != null
                    && s.Leader.MasterMonster.RarityType >= RarityTypeEnum.FIVE
                    && s.Leader.IsMaxLevel
                    && !lstCustomerId.Contains(s.CustomerId)).OrderBy(s => rnd.Next()).Take(remain);
            tempList.AddRange(lstHistoryMonster);
            remain = num - tempList.Count;
            tempList.AddRange(GenerateTempUserHeroChallenge(remain, resitAtt) ?? new List<UserInfoCommon>());
        }
        foreach (var venture in tempList)
        {
            venture.Id = GuidService.GetGUID() + "-NPC";
            venture.Nickname = RandomService.GenerateJpName();
        }
        callBack.Invoke(tempList);
    }

    /// <summary>
    /// Uses the same reply filter as the stage-history handler; any shortfall is generated from
    /// rarity-five monsters that meet the stage condition. Ids and names stay as the server sent
    /// them.
    /// </summary>
    public void OnRequestStageConditionHistoryComplete(Dictionary<string, object> body, string stageId, int num, Action<List<AppData.UserInfoCommon>> callBack)
    {
        List<UserInfoCommon> tempList = new List<UserInfoCommon>();
        var userInfo = userCrud.FindOne();

        foreach (object user in JsonParser.GetListDict(body, "user_venturer"))
        {
            Dictionary<string, object> userDict = (Dictionary<string, object>)user;
            if (userDict != null)
            {
                UserInfoCommon tmp = new UserInfoCommon();
                tmp.Deserialize(userDict);
                if (tempList.All(s => s.CustomerId != tmp.CustomerId)
                        && userInfo.CustomerId != tmp.CustomerId
                        && tmp.Leader != null
                        && tmp.Leader.MasterMonster != null
                        && tmp.Leader.MasterMonster.RarityType >= RarityTypeEnum.FIVE
                        && tmp.Leader.IsMaxLevel)
                {
                    tempList.Add(tmp);
                }
            }
        }
        int remain = num - tempList.Count;
        if (remain > 0)
        {
            tempList.AddRange(GenerateTempUser(stageId, remain));
        }
        callBack.Invoke(tempList);
    }

    #region Random Prize

    /// <summary>
    /// Rolls the waves of a battle. When every wave has a nonzero Index, each index is a slot: its
    /// waves first pass their own Rate roll, then one roll from 0 to 99 is matched against
    /// cumulative Rate2 bands of the survivors. Example: survivors with Rate2 30 and 50 get bands
    /// 0-29 and 30-79, and a roll of 85 picks nothing for that slot. Otherwise each wave stands on
    /// its own Rate roll.
    /// </summary>
    public List<MasterStage.Wave> RandomWave(string stageId)
    {
        MasterStage stageInfo = stageCrud.FindById(stageId);

        List<MasterStage.Wave> tempList = new List<MasterStage.Wave>(stageInfo.WaveList);

        List<MasterStage.Wave> lstRes = new List<MasterStage.Wave>();
        System.Random ran = new System.Random();

        bool isNewFormat = true;
        foreach (var x in tempList)
        {
            // A single wave with Index 0 switches the whole stage to the per-wave format.
            if (x.Index == 0)
            {
                isNewFormat = false;
                break;
            }
        }

        if (isNewFormat)
        {
            // Slots are scanned from 1 up to the number of waves, so a wave whose Index is larger
            // than that count is never picked.
            for (var i = 1; i <= tempList.Count; i++)
            {
                List<MasterStage.Wave> subList = new List<MasterStage.Wave>();
                foreach (var wave in tempList)
                {
                    if (wave.Index == i)
                    {
                        if (ran.Next(0, 100) < wave.Rate)
                        {
                            subList.Add(wave);
                        }
                    }
                }

                int tempInt = 0;
                int randomCal = ran.Next(0, 100);

                foreach (var wave in subList)
                {
                    if (tempInt <= randomCal && randomCal < tempInt + wave.Rate2)
                    {
                        lstRes.Add(wave);
                    }
                    tempInt += wave.Rate2;
                }
            }
        }
        else
        {
            foreach (var wave in tempList)
            {
                if (ran.Next(0, 100) < wave.Rate)
                {
                    lstRes.Add(wave);
                }
            }
        }

        return lstRes;
    }

    /// <summary>
    /// Returns a new list over the stage's waves so callers can add or remove entries without
    /// changing the stage's own list; the stage must exist.
    /// </summary>
    public List<MasterStage.Wave> GetWaves(string stageId)
    {
        MasterStage stageInfo = stageCrud.FindById(stageId);

        return new List<MasterStage.Wave>(stageInfo.WaveList);
    }

    /// <summary>
    /// Picks one reward by weight from the Copy() results of lstReward, seeded with the battle's
    /// REWARD seed. While the area has a DOUBLE_DROP_RATE campaign at the battle's start date,
    /// MONSTER rewards get Rate doubled and capped at 100: 40 becomes 80, 60 becomes 100. Rate
    /// changes are made on the copies.
    /// </summary>
    public CommonObj.Reward RandomReward(Battle.Battle model, List<CommonObj.Reward> lstReward)
    {
        AppData.UserArea area = userAreaCrud.FindById(model.Area.Id);
        var lstTempReward = lstReward.Select(s => s.Copy()).ToList();
        if (area != null)
        {
            var campaignList = area.GetCampaignList(model.StartDate);
            if (campaignList.ContainsKey(CampaignTypeEnum.DOUBLE_DROP_RATE))
            {
                for (int i = 0; i < lstTempReward.Count; i++)
                {
                    if (lstTempReward[i].RewardType == RewardTypeEnum.MONSTER)
                        lstTempReward[i].Rate = lstTempReward[i].Rate * 2 > 100 ? 100 : lstTempReward[i].Rate * 2;
                }
            }
        }
        return ProcessRandom(lstTempReward, model, Battle.BattleSeed.REWARD);
    }

    /// <summary>
    /// Works out every reward of a won battle for the local user without granting any;
    /// ReceiveReward applies the result. Host-only parts are the first-clear reward, marking the
    /// stage COMPLETED, user and wave exp with passive and campaign bonuses, the first area reward
    /// and effort values. A non-host in multi gets helper points while the host's multi count is
    /// below 100. Gold from every source collects in ObtainGold before the passive and campaign
    /// gold bonuses are taken from it.
    /// </summary>
    public ClearStageResult ClearStage(Battle.Battle model)
    {
        ClearStageResult result = new ClearStageResult();

        MasterArea masterAreaInfo = GetArea(model.stage.Id);
        UserArea userAreaInfo = userAreaCrud.FindById(masterAreaInfo.Id);

        UserStage userStageInfo = FindById(model.stage.Id, true);
        userAchievement = achivementService.FindOne();
        var user = userCrud.FindOne();
        var appSetting = CRUDFactory.GetCRUDByModel<MasterAppSetting>().FindOne();
        result.IsNewbieBonus = false;
        if (appSetting != null)
        {
            result.IsNewbieBonus = appSetting.IsNewbieBonus;
        }

        Battle.Player host = model.HostPlayer;
        // A local host with warnings on record is treated as single from here on; the battle model
        // itself is changed, so later readers of BattleInfo see SINGLE.
        if (host.IsMine && host.nWarning > 0)
        {
            model.BattleInfo = Battle.BattleType.SINGLE;
        }

        result.IsMulti = model.BattleInfo == Battle.BattleType.MULTI;
        result.Battle = model;
        if (model.BattleInfo == Battle.BattleType.SINGLE)
        {
            // In single, UserList holds the owners of TeamA characters other than the user, so
            // HelperId is its first entry and friend points are looked up for that helper.
            result.UserList = model.Characters(Battle.TeamEnum.TeamA, true, false).Where(m => m.OwnerId != user.Id).Select(m => m.OwnerId).ToList();
            result.ObtainFriendPoint = UserInfoCommon.GetReceiveFriendPoint(result.HelperId);
        }
        else
        {
            result.UserList = model.Players.Select(s => s.Id).ToList();
        }

        // lstMonster holds only the user's own monsters from the current turn's team and drives
        // passive bonuses, perfect eligibility, multi rewards, drops and killer rewards;
        // MonsterList keeps every owner's characters for rental exp and effort in ReceiveReward.
        List<UserMonster> lstMonster = model.Characters(model.curTurn.info.team, true, false).Where(m => m.userMonster != null && m.OwnerId == user.Id).Select(m => m.userMonster).ToList();
        result.MonsterList = model.Characters(model.curTurn.info.team, true, true).Where(m => m.userMonster != null).ToList();
        StageService.PassiveRewardUp rewardUp = RewardUp(lstMonster);

        if (user.Id == model.HostPlayer.Id)
        {
            #region Calculate MasterStage first clear reward

            if (userStageInfo.MasterStage.FirstClearReward != null && userStageInfo.isReceiveReward == false)
            {
                FirstClearRewardType firstClearRewardType = userStageInfo.MasterStage.FirstClearRewardType;
                // A stage with reward type NONE is handled as FIRST_CLEAR.
                firstClearRewardType = firstClearRewardType == FirstClearRewardType.NONE ? FirstClearRewardType.FIRST_CLEAR : firstClearRewardType;

                // firstClearRewardType == NO_CONTINUE and no continue used
                // firstClearRewardType == SINGLE and not multi
                // firstClearRewardType == FIRST_CLEAR and is first time
                if ((firstClearRewardType == FirstClearRewardType.SINGLE && !result.IsMulti)
                   || (firstClearRewardType == FirstClearRewardType.NO_CONTINUE && model.TotalContinue == 0)
                   || (firstClearRewardType == FirstClearRewardType.FIRST_CLEAR && userStageInfo.StatusType != QuestStatusTypeEnum.COMPLETED)
                   || (firstClearRewardType == FirstClearRewardType.FIRST_CLEAR && (userStageInfo.IsReceivedNoContinue || userStageInfo.IsReceivedSingle)))
                {
                    result.FirstClearReward = userStageInfo.MasterStage.FirstClearReward;
                    if (result.FirstClearReward.RewardType == RewardTypeEnum.GOLD)
                    {
                        result.ObtainGold += result.FirstClearReward.Num;
                    }
                    userStageInfo.SetReceivedReward(true);
                }
            }
            #endregion

            // IsFirstClear marks the first completion, separate from the first-clear reward;
            // one-time stages are deactivated at that moment. These changes stay on userStageInfo
            // until ReceiveReward saves it.
            if (userStageInfo.StatusType != QuestStatusTypeEnum.COMPLETED)
            {
                userStageInfo.StatusType = QuestStatusTypeEnum.COMPLETED;
                userStageInfo.CompletedDate = TimeHelper.CurrentTimeStamp();
                result.IsFirstClear = true;

                if (model.stage.IsOneTime)
                {
                    userStageInfo.IsActived = false;
                }
            }

            //Exp + Campaign + Passive
            result.GainUserExp = model.stage.UserExp;
            // Wave exp sums ReceiveExp of removed waves; passive bonuses truncate, so 250 exp with
            // a 0.15 rate gives 37.
            result.GainWaveExp = model.removed_waves.Sum(w => w.ReceiveExp);
            result.PassiveBonusUserExp = (int)(result.GainUserExp * rewardUp.UserExpUp);
            result.PassiveBonusWaveExp = (int)(result.GainWaveExp * rewardUp.MonsterExpUp);
            if (userAreaInfo != null)
            {
                // First time complete All Stages
                if (userAreaInfo.StatusType != QuestStatusTypeEnum.COMPLETED)
                {
                    // Looked up on every clear while the user area is not COMPLETED; only a gold
                    // reward is added to ObtainGold here.
                    result.FirstClearAreaReward = areaService.GetFirstClearAreaRewards(userAreaInfo.Id);
                    if (result.FirstClearAreaReward != null && result.FirstClearAreaReward.RewardType == RewardTypeEnum.GOLD)
                    {
                        result.ObtainGold += result.FirstClearAreaReward.Num;
                    }
                }
                // campaign
                var campaignList = userAreaInfo.GetCampaignList(model.StartDate);
                // DOUBLE_EXP adds a bonus equal to the base exp only: 100 user exp with 15 passive
                // gives a campaign bonus of 100.
                if (campaignList.ContainsKey(CampaignTypeEnum.DOUBLE_EXP))
                {
                    result.CampaignBonusWaveExp = result.GainWaveExp;
                    result.CampaignBonusUserExp = result.GainUserExp;
                }
            }

            //Add effort value
            result.EffortValue = model.stage.EffortValueObj;
        }
        else if (result.IsMulti && model.HostPlayer.Data.UserMultiCount < 100)
        {
            // The helper point amount comes from config; ReceiveReward turns it into support
            // rewards.
            AppData.SupportReward supportRewardTemp = SF.Get<MasterAppSettingService>().GetConfig<AppData.SupportReward>();
            result.AddHelperPoint = supportRewardTemp.HelperPointReceive;
        }

        #region Multi
        if (result.IsMulti)
        {
            // First-meet diamonds are chosen and the met players stored as UserMulti rows at this
            // point; ReceiveReward only sends the gifts.
            result.FirstMeetDict = FirstMeetReward(result.UserList);
        }
        #endregion

        #region MasterStageCondition rewards
        if (model.stage.BonusRewardList != null && model.stage.BonusRewardList.Count > 0)
        {
            // One bonus item is drawn by weight with the REWARD_BONUS seed; its gold goes straight
            // into ObtainGold, and the reward is kept for ReceiveReward, the rental list and the
            // host bonus.
            var bonsReward = ProcessRandom(model.stage.BonusRewardList, model, Battle.BattleSeed.REWARD_BONUS);
            if (bonsReward.RewardType == RewardTypeEnum.GOLD)
            {
                result.ObtainGold += bonsReward.Num;
            }
            result.BonusReward = bonsReward;
        }
        #endregion


        #region Multi rewards
        result.MultiReward = new List<CommonObj.Reward>();
        // One multi reward per player still connecting or force-interrupted, each drawn with the
        // REWARD_MULTI seed kind; it needs at least one surviving own monster.
        if (model.BattleInfo == Battle.BattleType.MULTI && lstMonster.Count > 0 && model.stage.MultiRewardList != null && model.stage.MultiRewardList.Count > 0)
        {
            int totalClient = model.Players.Count(s => s.IsConnecting || s.IsForceInterrupt);
            for (int i = 0; i < totalClient; i++)
            {
                var multiReward = ProcessRandom(model.stage.MultiRewardList, model, Battle.BattleSeed.REWARD_MULTI);
                if (multiReward.RewardType == RewardTypeEnum.GOLD)
                {
                    result.ObtainGold += multiReward.Num;
                }
                result.MultiReward.Add(multiReward);
            }
        }
        #endregion

        #region Perfect rewards
        if (model.stage.PerfectRewardList != null && model.stage.PerfectRewardList.Count > 0)
        {
            // The perfect reward is always drawn and stored, but counts only when no continue was
            // used and an own monster survived (IsReceivePerfectReward); only then is its gold
            // added.
            var perfectReward = ProcessRandom(model.stage.PerfectRewardList, model, Battle.BattleSeed.REWARD_PERFECT);

            result.PerfectReward = perfectReward;
            if (model.TotalContinue > 0)
            {
                result.IsContinue = true;
            }
            if (lstMonster.Count == 0)
            {
                result.IsDieAllMonster = true;
            }
            if (result.IsReceivePerfectReward && perfectReward.RewardType == RewardTypeEnum.GOLD)
            {
                result.ObtainGold += perfectReward.Num;
            }
        }
        #endregion
        #region Rental rewards
        // The rental list gets one BONUS entry: a REWARD_RENTAL draw when the stage has rental
        // rewards, otherwise the bonus reward when one was drawn.
        if (model.stage.RentalRewardList.Any())
        {
            var rentalReward = ProcessRandom(model.stage.RentalRewardList, model, Battle.BattleSeed.REWARD_RENTAL);
            result.RentalRewardList.Add(
                new UserRental.RentalReward(rentalReward, UserRental.RentalReward.RentalRewardTypeEnum.BONUS));
        }
        else if (result.BonusReward != null)
        {
            result.RentalRewardList.Add(new UserRental.RentalReward(result.BonusReward,
                UserRental.RentalReward.RentalRewardTypeEnum.BONUS));
        }
        #endregion

        #region HostBonus rewards
        // The multi host bonus repeats the bonus and perfect rewards, in that order, and adds
        // their gold a second time (perfect gold only when receivable); ReceiveReward grants the
        // list item by item.
        if (user.Id == model.HostPlayer.Id && result.IsMulti && model.stage.IsHostBonus)
        {
            result.HostBonusRewardList = new List<CommonObj.Reward>();
            if (result.BonusReward != null)
            {
                result.HostBonusRewardList.Add(result.BonusReward);
                if (result.BonusReward.RewardType == RewardTypeEnum.GOLD)
                {
                    result.ObtainGold += result.BonusReward.Num;
                }
            }
            if (result.PerfectReward != null)
            {
                result.HostBonusRewardList.Add(result.PerfectReward);
                if (result.IsReceivePerfectReward && result.PerfectReward.RewardType == RewardTypeEnum.GOLD)
                {
                    result.ObtainGold += result.PerfectReward.Num;
                }
            }
        }
        #endregion

        // Drops count only while an own monster is alive: gold drops join ObtainGold and non-gold
        // drops become receivable.
        if (lstMonster.Count > 0)//100% drop is monster not die
        {
            result.ObtainGold += model.lstDropReward.Where(s => s.RewardType == RewardTypeEnum.GOLD).Sum(s => s.Num);
            result.IsReceiveDropReward = true;
            #region killer rewards
            if (model.stage.KillerRewardList.Any())
            {
                // Killer rewards use the first live own monster whose MonsterId is in
                // MonsterRewardIds and which is not rented; each killer item is rolled once
                // through RandomSuccess with its Rate and a value from 1 to 999, then the loop
                // stops.
                var liveList = lstMonster.Where(s => model.stage.MonsterRewardIds.Contains(s.MonsterId));
                foreach(var liveMon in liveList)
                {
                    var userMonster = SF.Get<MonsterService>().GetUserMonsterById(liveMon.Id, true);
                    if (userMonster != null && userMonster.RentalStatusType == RentalStatusTypeEnum.NONE)
                    {
                        foreach (var item in model.stage.KillerRewardList)
                        {
                            if (RandomService.RandomSuccess(item.Rate, UnityEngine.Random.Range(1, 1000)))
                            {
                                result.KillerReward.Add(item);
                            }
                        }
                        break;
                    }
                 }
            }
            #endregion
        }
        // Non-gold drops are listed even when nothing survived; IsReceiveDropReward decides in
        // ReceiveReward whether they are granted.
        result.DropRewardList = model.lstDropReward.Where(s => s.RewardType != RewardTypeEnum.GOLD).ToList();
        #region Special Reward
        SF.Get<SpecialRewardService>().RandomSpecialReward(userStageInfo, model);
        #endregion

        // Base stage gold joins last. PassiveBonusGold is the truncated rate times all of
        // ObtainGold, and DOUBLE_GOLD adds ObtainGold plus that bonus again: 1000 gold at 0.2
        // gives 200 passive and 1200 campaign, 2400 before any newbie rate.
        result.ObtainGold += model.stage.Gold;
        result.PassiveBonusGold = (int)(result.ObtainGold * rewardUp.GoldUp);
        if (userAreaInfo != null && userAreaInfo.GetCampaignList(model.StartDate).ContainsKey(CampaignTypeEnum.DOUBLE_GOLD))
        {
            result.CampaignBonusGold = result.ObtainGold + result.PassiveBonusGold;
        }

        result.UserAreaInfo = userAreaInfo;
        result.UserStageInfo = userStageInfo;

        SF.Get<MonsterService>().ViewedAllMonster();

        return result;
    }

    /// <summary>
    /// Returns configured support rewards whose Target lies above oldPoint and at or below
    /// newPoint: from 30 to 55 with targets 20, 50 and 100 only the 50 reward is returned.
    /// </summary>
    private List<CommonObj.Reward> GetSuportRewards(int oldPoint, int newPoint)
    {
        List<CommonObj.Reward> supportRewardList = new List<CommonObj.Reward>();
        var userSupport = SF.Get<MasterAppSettingService>().GetConfig<AppData.SupportReward>();
        var supportRewardAll = userSupport.SupportRewardList;
        if (supportRewardAll != null && supportRewardAll.Count > 0)
        {
            foreach (var reward in supportRewardAll)
            {
                if (oldPoint < reward.Target && newPoint >= reward.Target)
                {
                    supportRewardList.Add(reward);
                }
            }
        }
        return supportRewardList;
    }
    /// <summary>
    /// Creates the SupportReward list on first use, since ClearStage leaves it null.
    /// </summary>
    private void AddToSupportReward(ClearStageResult result, CommonObj.Reward reward)
    {
        if (result.SupportReward == null)
        {
            result.SupportReward = new List<CommonObj.Reward>();
        }

        result.SupportReward.Add(reward);
    }

    /// <summary>
    /// Each support reward reaches the user as a CLEAR_STAGE gift whose message embeds the reward's
    /// Target.
    /// </summary>
    private void SendSupportReward(CommonObj.Reward reward)
    {
        var gift = giftService.RewardToGift(reward, SourceTypeEnum.CLEAR_STAGE, string.Empty, string.Format("お助けPt{0}到達の報酬です。", reward.Target));
        giftService.SendGift(gift);
    }
    /// <summary>
    /// The last configured support reward, or null when the list is missing or empty.
    /// </summary>
    public CommonObj.Reward GetLastSupportReward()
    {
        var lstReward = SF.Get<MasterAppSettingService>().GetConfig<AppData.SupportReward>().SupportRewardList;
        if (lstReward != null && lstReward.Count > 0)
        {
            return lstReward[lstReward.Count - 1];
        }
        return null;
    }
    
    /// <summary>
    /// Writes a clear-stage action only for a decided battle (TeamWin not NONE) with rewards and a
    /// known area; any exception is logged and swallowed so result handling goes on.
    /// </summary>
    public void WriteLog(Battle.Battle model, ClearStageResult rewards = null)
    {
        try
        {
            MasterArea areaInfo = GetArea(model.stage.Id);
            if (areaInfo != null && rewards != null && model.BattleResult.TeamWin != Nightmare.Team.NONE)
            {
                ActionWriter.InitWithAction(new ClearStageRewardAction(model.stage.Id, areaInfo, rewards, model.BattleResult.RoomId, model.HostPlayer.IsMine)).Write();
            }
        }
        catch (Exception e)
        {
            Logger.LogMe("Error: " + e.Message);
        }
    }

    /// <summary>
    /// Adds up QUEST_REWARD_UP passive effects from each monster's passive skill and both held
    /// items, split by reward type, as fractions of 100: GOLD effects of 10 and 5 give GoldUp 0.15.
    /// </summary>
    public PassiveRewardUp RewardUp(List<UserMonster> lstMonster)
    {
        PassiveRewardUp result = new PassiveRewardUp();
        List<MasterPassiveEffect> lstEffect = new List<MasterPassiveEffect>();

        var leaderEffect = lstMonster.Where(s => s.PassiveSkill != null).SelectMany(s => s.PassiveSkill.ListMasterPassiveEffect).Where(s => s.EffectType == PassiveEffectTypeEnum.QUEST_REWARD_UP).ToList();

        var lstSupport = lstMonster.Where(s => s.MasterMonsterItem != null).SelectMany(s => s.MasterMonsterItem.ListMasterPassiveEffect).Where(s => s.EffectType == PassiveEffectTypeEnum.QUEST_REWARD_UP).ToList();
        var lstFriendpoint = lstMonster.Where(s => s.MasterMonsterItem2 != null).SelectMany(s => s.MasterMonsterItem2.ListMasterPassiveEffect).Where(s => s.EffectType == PassiveEffectTypeEnum.QUEST_REWARD_UP).ToList();
        lstEffect.AddRange(leaderEffect);
        lstEffect.AddRange(lstSupport);
        if (lstFriendpoint != null)
        {
            lstEffect.AddRange(lstFriendpoint);
        }

        result.GoldUp = lstEffect.Where(s => s.RewardType == PassiveRewardTypeEnum.GOLD).Sum(s => s.RewardIncrease) / 100f;
        result.UserExpUp = lstEffect.Where(s => s.RewardType == PassiveRewardTypeEnum.EXP).Sum(s => s.RewardIncrease) / 100f;
        result.MonsterExpUp = lstEffect.Where(s => s.RewardType == PassiveRewardTypeEnum.MONSTER_EXP).Sum(s => s.RewardIncrease) / 100f;

        return result;
    }

    /// <summary>
    /// Applies a ClearStageResult from ClearStage between StorageHelper.Begin and Commit: host
    /// stage updates and missions, friend points or first-meet gifts, item rewards tallied by type,
    /// support rewards, the first-clear gift, gold, exp, items, rental exp and effort, then logs,
    /// ending with an END_BATTLE sync.
    /// </summary>
    public BusinessResult ReceiveReward(ClearStageResult rewards)
    {
        BusinessResult result = new BusinessResult();
        var gameReward = SF.Get<Gamerewardservice>();
        // TotalGold already holds every gold source plus bonuses and the newbie rate, which is why
        // ReceiveRewardFromList skips GOLD.
        var totalGold = rewards.TotalGold;
        int totalDiamond = 0;
        int totalDiamondFree = 0;
        int totalFriendPoint = 0;
        Dictionary<string, int> totalJewel = new Dictionary<string, int>();
        Dictionary<string, int> totalMaterial = new Dictionary<string, int>();
        List<CommonObj.Reward> totalMonster = new List<CommonObj.Reward>();
        Dictionary<string, int> totalTicket = new Dictionary<string, int>();

        UserStage userStage = rewards.UserStageInfo;
        MasterArea masterArea = GetArea(userStage.StageId);
        UserArea uArea = rewards.UserAreaInfo;

        var userInfo = userCrud.FindOne();

        string roomId = string.Empty;
        if (rewards.Battle.BattleResult != null)
        {
            roomId = rewards.Battle.BattleResult.RoomId;
        }

        // Every write up to the matching Commit near the end is grouped in one storage session.
        StorageHelper.Begin(true);

        // ClearStage normally leaves the wrapper in userAchievement; this lookup covers a call
        // without it.
        if (userAchievement == null)
        {
            userAchievement = achivementService.FindOne();
        }

        #region NEW UPDATE USER STAGE

        // Only the host saves the stage record and runs clear missions, area completion and
        // dimension updates.
        if (rewards.Battle.HostPlayer.IsMine)
        {
            Update(userStage);

            if (rewards.IsFirstClear)
            {
                if (masterArea.AreaType == AreaTypeEnum.GUERRILLA)
                {
                    missionService.CheckCompleteMission(MissionConditionTypeEnum.QUEST_CLEAR_GUERILLA);
                }

                // A first clear in the special init area, other than its ULTIMATE stage, unlocks
                // all stages and opens the collection view.
                if (VersionControl.IsApplyPushMissionV2 && uArea != null &&  uArea.Id == areaService.GetInitSpecialArea() && userStage.MasterStage.DifficultType != DifficultTypeEnum.ULTIMATE)
                {
                    UnLockStage();
                    missionService.CheckCompleteMission(MissionConditionTypeEnum.CLEAR_STAGE_EVENT_INIT);
                    if(!userInfo.CanViewCollection)
                    {
                        userInfo.CanViewCollection = true;
                    }
                }

                #region Notify guild
                if (userStage.MasterStage.DifficultType == DifficultTypeEnum.ULTIMATE || userStage.MasterStage.DifficultType == DifficultTypeEnum.EXCELLENT)
                {
                    var guildSv = SF.Get<GuildService>();
                    guildSv.NotifyFirstClearUltimateOrExcellent(masterArea.Title, userStage.MasterStage.Title);
                }
                #endregion
            }

            if (rewards.Battle.BattleInfo == Battle.BattleType.SINGLE)
            {
                // The ULTIMATE init-area mission also needs no continue and a battle not resumed
                // as multi.
                if (VersionControl.IsApplyPushMissionV2 && rewards.Battle.TotalContinue == 0 && userStage.MasterStage.DifficultType == DifficultTypeEnum.ULTIMATE
                && uArea != null && uArea.Id == areaService.GetInitSpecialArea() && rewards.Battle.BattleInfoResume != Battle.BattleType.MULTI)
                {
                    missionService.CheckCompleteMission(MissionConditionTypeEnum.CLEAR_STAGE_ULTIMATE_EVENT_INIT);
                }
                missionService.CheckCompleteMission(MissionConditionTypeEnum.QUEST_CLEAR, null, userStage.StageId);
            }
            if (rewards.Battle.BattleInfo == Battle.BattleType.MULTI || rewards.Battle.BattleInfo == Battle.BattleType.MULTI_BOT)
            {
                missionService.CheckCompleteMission(MissionConditionTypeEnum.QUEST_CLEAR_MULTI, null, userStage.StageId);
            }

            if (uArea != null && uArea.StatusType != QuestStatusTypeEnum.COMPLETED)
            {
                areaService.CompleteStageInArea(rewards.UserAreaInfo.Id);
            }



            missionService.SendStageClearAction(userStage.Id);
            SF.Get<DimensionService>().UpdateStageResult(userStage.StageId, masterArea.AreaType);
        }
        #endregion

        #region STAGE RESULT

        //Friend helper point
        if (!rewards.IsMulti)
        {
            // In single, friend points for the helper are added to the user and the server is told
            // from the main thread; in multi the first-meet diamonds chosen in ClearStage are sent
            // as gifts, with Title holding the first-meet count.
            int friendPoint = rewards.ObtainFriendPoint;
            if (friendPoint > 0)
            {
                MasterAdminReward friendReward = new MasterAdminReward() { Title = "Friend helper stage completed", Description = "Friend helper stage completed", FriendPoint = friendPoint };

                userInfo.FriendPoint += friendPoint;
                userInfo.ReceiveFriendPointList.Add(rewards.HelperId);
                userAchievement.TotalFriendPoint += friendPoint;
                ThreadUtil.ForceRunMainThread(() =>
                {
                    QuestService.CompleteStage(rewards.HelperId, friendReward);
                });
            }
        }
        else
        {
            foreach (var dict in rewards.FirstMeetDict)
            {
                giftService.SendGift(new UserGift()
                {
                    PresentType = RewardTypeEnum.DIAMOND,
                    SourceType = SourceTypeEnum.FIRST_MEET_MULTI,
                    Diamond = dict.Value.Key,
                    Title = dict.Value.Value.ToString(),
                    Description = "マルチクエスト初顔合わせ報酬です。",
                });
            }
        }
        //Receive Reward
        //Bonus reward
        ReceiveRewardFromList(rewards.BonusReward, ref totalGold, ref totalDiamond, ref totalMaterial, ref totalMonster, ref totalJewel, ref totalTicket, ref totalFriendPoint);

        //Perfect reward
        if (rewards.IsReceivePerfectReward)
        {
            ReceiveRewardFromList(rewards.PerfectReward, ref totalGold, ref totalDiamond, ref totalMaterial, ref totalMonster, ref totalJewel, ref totalTicket, ref totalFriendPoint);
        }

        //First clear area reward
        if (rewards.FirstClearAreaReward != null)
        {
            // A diamond first-area reward is added to free diamonds; other types are tallied.
            if (rewards.FirstClearAreaReward.RewardType != RewardTypeEnum.DIAMOND)
            {
                ReceiveRewardFromList(rewards.FirstClearAreaReward, ref totalGold, ref totalDiamond, ref totalMaterial, ref totalMonster, ref totalJewel, ref totalTicket, ref totalFriendPoint);
            }
            else
            {
                totalDiamondFree += rewards.FirstClearAreaReward.Num;
            }
        }

        //Support reward
        if (rewards.AddHelperPoint > 0)
        {
            // Helper points run in a cycle ending at the last configured target, which needs at
            // least one entry. Already at or past it: its rewards are granted and the balance
            // restarts at the new points. Otherwise targets crossed are granted and passing the
            // end wraps the balance. Example: targets 50 and 100, balance 80, +30 grants 100 and
            // leaves 10.
            var lstSupportRewardAll = SF.Get<MasterAppSettingService>().GetConfig<AppData.SupportReward>().SupportRewardList;
            var endReward = lstSupportRewardAll[lstSupportRewardAll.Count - 1];
            if (userInfo.HelperPoint >= endReward.Target)
            {
                foreach (var item in lstSupportRewardAll)
                {
                    if (item.Target == endReward.Target)
                    {
                        AddToSupportReward(rewards, item);
                    }
                }
                userInfo.HelperPoint = rewards.AddHelperPoint;
                rewards.ResetHelperPoint = true;
            }
            else
            {
                int newPoint = userInfo.HelperPoint + rewards.AddHelperPoint;

                List<CommonObj.Reward> supportRewardList = GetSuportRewards(userInfo.HelperPoint, newPoint);

                foreach (var item in supportRewardList)
                {
                    AddToSupportReward(rewards, item);
                }

                if (newPoint >= endReward.Target)
                {
                    rewards.ResetHelperPoint = true;
                    userInfo.HelperPoint = newPoint - endReward.Target;
                }
                else
                {
                    userInfo.HelperPoint += rewards.AddHelperPoint;
                }
            }

            // After any reset, targets between 0 and the new balance are also granted, so a large
            // gain can reach early targets of the next cycle.
            if (rewards.ResetHelperPoint)
            {
                List<CommonObj.Reward> supportRewardList = GetSuportRewards(0, userInfo.HelperPoint);
                foreach (var item in supportRewardList)
                {
                    AddToSupportReward(rewards, item);
                }
            }

            List<CommonObj.Reward> lstReward = rewards.SupportReward;
            if (lstReward != null && lstReward.Count > 0)
            {
                foreach (var reward in lstReward)
                {
                    SendSupportReward(reward);
                }
            }
        }


        // Gửi phần quà First Clear Stage
        if (rewards.FirstClearReward != null && rewards.FirstClearReward.Num > 0)
        {
            if (userStage.StageId != GameDefine.STAGE_TUTORIAL)
            {
                #region Analyze
                SourceTypeEnum sourceType = SourceTypeEnum.FIRST_CLEAR_STAGE;
                switch (rewards.FirstClearRewardType)
                {
                    case FirstClearRewardType.NO_CONTINUE:
                        sourceType = SourceTypeEnum.NO_CONTINUE_STAGE;
                        break;
                    case FirstClearRewardType.FIRST_CLEAR:
                        sourceType = SourceTypeEnum.FIRST_CLEAR_STAGE;
                        break;
                    case FirstClearRewardType.SINGLE:
                        sourceType = SourceTypeEnum.SINGLE_STAGE;
                        break;
                }

                string areaTitle = string.Empty;
                UserArea uArea2 = areaService.FindById(userStage.AreaId);
                if (uArea2 != null)
                {
                    areaTitle = uArea2.MasterArea.Title;
                }
                #endregion
                if (rewards.FirstClearReward.RewardType == RewardTypeEnum.DIAMOND)
                {
                    giftService.SendGift(new UserGift()
                    {
                        PresentType = rewards.FirstClearReward.RewardType,
                        SourceType = sourceType,
                        Diamond = rewards.FirstClearReward.Num,
                        Title = string.Format("First Clear Stage Reward from stage {0}", userStage.Title),
                        Description = areaTitle + " " + userStage.Title
                    });
                }
                else
                {
                    giftService.SendGift(new UserGift()
                    {
                        PresentType = rewards.FirstClearReward.RewardType,
                        SourceType = sourceType,
                        MaterialObj = new CommonObj.ObjNum(rewards.FirstClearReward.MaterialId, rewards.FirstClearReward.Num),
                        Title = string.Format("First Clear Stage Reward from stage {0}", userStage.Title),
                        Description = areaTitle + " " + userStage.Title
                    });
                }
            }
            else
            {
                userInfo.AppVersion = NativeHelper.GetAppVersion();
                userInfo.RegisterDate = TimeHelper.CurrentTimeStamp();
                // SetDiamondFree takes the new balance, so the tutorial path sets the balance
                // rather than adding to it.
                userInfo.SetDiamondFree(AppData.GameSetting.InitDiamond + rewards.FirstClearReward.Num);
                SF.Get<UserPreferenceService>().InitMonster5RarityEvolution();

                //Set user source info
                LANBETOLog.SetUserInfo("register_date", userInfo.RegisterDate);
                LANBETOLog.SetUserInfo("register_version", userInfo.AppVersion);

                //Log quest first clear
                var logBuilder = new SourceBuilder();
                DiamondGoldLog sourceLog = new DiamondGoldLog(TypeLogEnum.SOURCE, EntityTypeEnum.DIAMOND_FREE,
                    (int)(AppData.GameSetting.InitDiamond + rewards.FirstClearReward.Num), ActionLogType.TUTORIAL.ToString());
                if (sourceLog.GetSource() != null)
                {
                    logBuilder.AppendEntity(sourceLog.GetSource());
                    logBuilder.Append("diaF_num", (int)(AppData.GameSetting.InitDiamond + rewards.FirstClearReward.Num));
                    logBuilder.Append("diaF_before_balance", EntityUtil.NumberBeforeEvent((int)userInfo.DiamondFree, (int)(AppData.GameSetting.InitDiamond + rewards.FirstClearReward.Num), TypeLogEnum.SOURCE));
                    logBuilder.Append("stage_id", userStage.StageId);
                    if (masterArea != null) logBuilder.Append("area_id", masterArea.Id);
                    if (!string.IsNullOrEmpty(roomId)) logBuilder.Append("room_id", roomId);
                    LANBETOLog.LogEvent(logBuilder);
                }
            }
        }

        //Multi reward
        foreach (var reward in rewards.MultiReward)
        {
            ReceiveRewardFromList(reward, ref totalGold, ref totalDiamond, ref totalMaterial, ref totalMonster, ref totalJewel, ref totalTicket, ref totalFriendPoint);
        }

        //Drop reward
        if (rewards.IsReceiveDropReward)
        {
            foreach (var reward in rewards.DropRewardList)
            {
                ReceiveRewardFromList(reward, ref totalGold, ref totalDiamond, ref totalMaterial, ref totalMonster, ref totalJewel, ref totalTicket, ref totalFriendPoint);
            }
        }
        //Killer reward
        foreach (var reward in rewards.KillerReward)
        {
            ReceiveRewardFromList(reward, ref totalGold, ref totalDiamond, ref totalMaterial, ref totalMonster, ref totalJewel, ref totalTicket, ref totalFriendPoint);
        }
        if (rewards.KillerReward.Any())
        {
            userInfo.IsReceivedKillerReward = true;
        }

        //Host bonus reward
        int i = 0;
        // The host bonus list holds the bonus then the perfect reward; the entry at position 1 is
        // skipped when the perfect reward is not receivable.
        foreach (var reward in rewards.HostBonusRewardList)
        {
            if (i == 1 && !rewards.IsReceivePerfectReward)//chỉ bonus 1 commonReward khi ko có commonReward của Perfect
            {
                continue;
            }

            ReceiveRewardFromList(reward, ref totalGold, ref totalDiamond, ref totalMaterial, ref totalMonster, ref totalJewel, ref totalTicket, ref totalFriendPoint);
            i++;
        }

        // Tallied gold, friend points and free diamonds are applied in one user update; paid
        // diamonds go out as a separate gift.
        userInfo.Gold += totalGold;
        userInfo.FriendPoint += totalFriendPoint;
        if (totalDiamondFree > 0)
        {
            userInfo.SetDiamondFree((long)userInfo.DiamondFree + totalDiamondFree);
        }

        userInfo.LastEndGame = TimeHelper.CurrentTimeStamp();
        userCrud.Update(userInfo);

        if (totalDiamond > 0 && userStage != null)
        {
            //Store log reward
            giftService.SendGift(new UserGift()
            {
                PresentType = RewardTypeEnum.DIAMOND,
                SourceType = SourceTypeEnum.CLEAR_STAGE,
                Diamond = totalDiamond
            });
        }

        //Update user level
        SF.Get<UserInfoService>().LevelUp(rewards.TotalUserExp);

        // Add reward
        gameReward.ReceiveJewel(totalJewel, false);
        gameReward.ReceiveMonster(totalMonster, false);
        gameReward.ReceiveMaterial(totalMaterial);
        gameReward.ReceiveTicket(totalTicket);
        // Challenge missions see the master stage and the ids of every monster reward granted.
        SF.Get<ChallengeMissionService>().CheckClearStageAndGetMonster(userStage.MasterStage, totalMonster.Select(s => s.MonsterId).ToList());

        // Rented monsters get wave exp only if alive, plus the rental rewards, through the rental
        // service. Own monsters that survived and are not effort-locked gain the stage's effort
        // values, each capped by AddEffortValue and kept at 0 or more.
        foreach (var item in rewards.MonsterList)
        {
            UserMonster monster = SF.Get<MonsterService>().GetUserMonsterById(item.userMonster.Id, true);
            if (monster == null)
            {
                continue;
            }
            if (monster.RentalStatusType == RentalStatusTypeEnum.RENTAL)
            {
                var itemExp = (item.hp > 0) ? rewards.GainWaveExp : 0;
                userRentalService.SetRewardFromQuest(monster.Id, itemExp, rewards.RentalRewardList);
            }
            else if (monster.RentalStatusType == RentalStatusTypeEnum.NONE && !monster.IsLockedEffort && rewards.EffortValue != null && item.hp > 0)
            {
                // Each stat is capped against the running total, so the order HP, ATK, DEF, SPD
                // decides which stat is cut when the cap is reached.
                monster.EffortHp += AddEffortValue(monster, rewards.EffortValue.Hp);
                monster.EffortHp = System.Math.Max(0, monster.EffortHp);
                monster.EffortAtk += AddEffortValue(monster, rewards.EffortValue.Atk);
                monster.EffortAtk = System.Math.Max(0, monster.EffortAtk);
                monster.EffortDef += AddEffortValue(monster, rewards.EffortValue.Def);
                monster.EffortDef = System.Math.Max(0, monster.EffortDef);
                monster.EffortSpeed += AddEffortValue(monster, rewards.EffortValue.Spd);
                monster.EffortSpeed = System.Math.Max(0, monster.EffortSpeed);
                //Save to db
                userMonsterCrud.Update(monster);
                SF.Get<ChallengeMissionService>().CheckTotalEffort(monster);
            }
        }

        missionService.CheckCompleteMission(MissionConditionTypeEnum.MONSTER_OVERLIMIT_LEVEL);

        // The saved battle resume is dropped once the result has been applied.
        Battle.BattleService.RemoveResume();

        WriteLog(rewards.Battle, rewards);

        SourceBuilder lanbeto = new SourceBuilder();

        #region log reward
        // Log entities: free diamonds and gold always, friend points, materials, tickets, jewels
        // and monsters when present, with monster counts merged by id first.
        var entities = new List<SourceBuilder.SourceEntity>();
        var diamondFreeLog = new DiamondGoldLog(TypeLogEnum.SOURCE, EntityTypeEnum.DIAMOND_FREE,
            totalDiamondFree, ActionLogType.CLEAR_STAGE_REWARD.ToString());
        entities.Add(diamondFreeLog.GetSource());

        var goldLog = new DiamondGoldLog(TypeLogEnum.SOURCE, EntityTypeEnum.GOLD,
            totalGold, ActionLogType.CLEAR_STAGE_REWARD.ToString());
        entities.Add(goldLog.GetSource());

        if (totalFriendPoint > 0)
        {
            var friendPoint = new SourceBuilder.SourceEntity("fp", EntityTypeEnum.FRIEND_POINT.ToString(), totalFriendPoint,
                ActionLogType.CLEAR_STAGE_REWARD.ToString());
            friendPoint.SetEntityName("FriendPoint");
            entities.Add(friendPoint);
        }

        foreach (var material in totalMaterial)
        {
            var materialLog = new MaterialLog(TypeLogEnum.SOURCE,
                materialCrud.FindById(material.Key), material.Value, ActionLogType.CLEAR_STAGE_REWARD.ToString());
            entities.Add(materialLog.GetSource());
        }

        foreach (var ticket in totalTicket)
        {
            var ticketItem = new SourceBuilder.SourceEntity(ticket.Key, EntityTypeEnum.TICKET.ToString(), ticket.Value,
                ActionLogType.CLEAR_STAGE_REWARD.ToString());
            entities.Add(ticketItem);
        }

        foreach (var jewel in totalJewel)
        {
            var jewelItem = new SourceBuilder.SourceEntity(jewel.Key, EntityTypeEnum.SKILL_JEWEL.ToString(), jewel.Value,
                ActionLogType.CLEAR_STAGE_REWARD.ToString());
            entities.Add(jewelItem);
        }

        Dictionary<string, int> totalMonsterDict = new Dictionary<string, int>();
        foreach (var monster in totalMonster)
        {
            RandomService.AddValueToDict<string>(ref totalMonsterDict, monster.MonsterId, monster.Num);
        }
        foreach (var monster in totalMonsterDict)
        {
            var monsterLog = new MonsterLog(TypeLogEnum.SOURCE,
                monsterCrud.FindById(monster.Key), monster.Value, ActionLogType.CLEAR_STAGE_REWARD.ToString());
            entities.Add(monsterLog.GetSource());
        }
        lanbeto.AppendEntities(EntityUtil.MinimizeList(entities));

        // Current balances, already updated above, are passed with each change to
        // NumberBeforeEvent.
        int goldNum = EntityUtil.NumberChange(EntityTypeEnum.GOLD, entities);
        if (goldNum > 0)
        {
            lanbeto.Append("gold_num", goldNum);
            lanbeto.Append("gold_before_balance", EntityUtil.NumberBeforeEvent((int)userInfo.Gold, goldNum, TypeLogEnum.SOURCE));
        }
        int diamondFreeNum = EntityUtil.NumberChange(EntityTypeEnum.DIAMOND_FREE, entities);
        if (diamondFreeNum > 0)
        {
            lanbeto.Append("diaF_num", diamondFreeNum);
            lanbeto.Append("diaF_before_balance", EntityUtil.NumberBeforeEvent((int)userInfo.DiamondFree, diamondFreeNum, TypeLogEnum.SOURCE));
        }
        int ticketNum = EntityUtil.NumberChange(EntityTypeEnum.TICKET, entities);
        if (ticketNum > 0)
        {
            int ticket = SF.Get<TicketService>().CountAllTicket();
            lanbeto.Append("ticket_num", ticketNum);
            lanbeto.Append("ticket_before_balance", EntityUtil.NumberBeforeEvent(ticket, ticketNum, TypeLogEnum.SOURCE));
        }
        int material12Num = EntityUtil.NumberChangeMaterial12(entities);
        if (material12Num > 0)
        {
            int mat12 = SF.Get<MaterialService>().GetUserMaterialCount("12");
            lanbeto.Append("mat12_num", material12Num);
            lanbeto.Append("mat12_before_balance", EntityUtil.NumberBeforeEvent(mat12, material12Num, TypeLogEnum.SOURCE));
        }

        var monsterCustomParams = EntityUtil.ListDictMonsterSourceCustomParams(entities);
        foreach (var monsterLog in monsterCustomParams)
        {
            lanbeto.Append(monsterLog.Key, monsterLog.Value);
        }

        lanbeto.Append("stage_id", userStage.StageId);
        if (masterArea != null) lanbeto.Append("area_id", masterArea.Id);
        if (!string.IsNullOrEmpty(roomId)) lanbeto.Append("room_id", roomId);
        LANBETOLog.LogEvent(lanbeto);
        #endregion

        // Closes the storage session opened by Begin, before the END_BATTLE sync.
        StorageHelper.Commit(true);

        UserDataSyncService.SyncForLogic(DataLogicType.END_BATTLE);
        #endregion
        return result;
    }

    /// <summary>
    /// Counts a clear on the wrapper held in userAchievement, so ClearStage or
    /// UpdatePlayStageAchivement must have set it. Exactly four surviving characters in MonsterList
    /// count as a perfect clear, with EXCELLENT and ULTIMATE counters; any other count is a normal
    /// clear. ObtainGold, before bonuses, is added to gold acquired.
    /// </summary>
    public void UpdateClearStageAchievement(ClearStageResult rewards)
    {
        UserStage stageInfo = rewards.UserStageInfo;
        if (stageInfo != null)
        {
            if (rewards.MonsterList.Count(s => s.hp > 0) == 4)
            {
                userAchievement.TotalClearPerfect++;

                switch (stageInfo.MasterStage.DifficultType)
                {
                    case DifficultTypeEnum.EXCELLENT:
                        userAchievement.TotalExcellentPerfectClear++;
                        break;
                    case DifficultTypeEnum.ULTIMATE:
                        userAchievement.TotalRevolutionPerfectClear++;
                        break;
                }
            }
            else
            {
                userAchievement.TotalClear++;

                switch (stageInfo.MasterStage.DifficultType)
                {
                    case DifficultTypeEnum.EXCELLENT:
                        userAchievement.TotalExcellentClear++;
                        break;
                    case DifficultTypeEnum.ULTIMATE:
                        userAchievement.TotalUltimateClear++;
                        break;
                }

            }

            userAchievement.TotalGoldAcquired += rewards.ObtainGold;
        }
    }

    /// <summary>
    /// Returns how much of addEffort fits under LIMIT_EFFORT_VALUE for the four stats combined. At
    /// or over the limit a gain returns 0, otherwise it is cut to the room left; with 15 left, +20
    /// returns 15 and +5 returns 5. Negative values pass through unchanged.
    /// </summary>
    private int AddEffortValue(UserMonster monster, int addEffort)
    {
        int totalEffortValue = monster.EffortAtk + monster.EffortDef + monster.EffortHp + monster.EffortSpeed;
        if (totalEffortValue >= GameDefine.LIMIT_EFFORT_VALUE && addEffort >= 0)
        {
            return 0;
        }
        else
        {
            return (addEffort + totalEffortValue) > GameDefine.LIMIT_EFFORT_VALUE ? GameDefine.LIMIT_EFFORT_VALUE - totalEffortValue : addEffort;
        }
    }

    /// <summary>
    /// Warns only on stages harder than HARD: true for area and leader attribute pairs FIRE/TREE,
    /// TREE/WATER and WATER/FIRE; other attributes and missing data give false.
    /// </summary>
    public bool CheckAlertAttributeWarning(UserMonster monsterLeader, UserStage stage)
    {
        if (stage == null || stage.MasterStage == null || monsterLeader == null)
        {
            return false;
        }
        if (stage.MasterStage.DifficultType == DifficultTypeEnum.NONE ||
            stage.MasterStage.DifficultType == DifficultTypeEnum.EASY ||
            stage.MasterStage.DifficultType == DifficultTypeEnum.NORMAL ||
            stage.MasterStage.DifficultType == DifficultTypeEnum.HARD)
        {
            return false;
        }
        MasterArea areaStage = GetArea(stage.StageId);
        if (areaStage == null)
        {
            return false;
        }
        if (areaStage.AttributeType == AttributeTypeEnum.FIRE && monsterLeader.AttributeType == AttributeTypeEnum.TREE ||
            areaStage.AttributeType == AttributeTypeEnum.TREE && monsterLeader.AttributeType == AttributeTypeEnum.WATER ||
            areaStage.AttributeType == AttributeTypeEnum.WATER && monsterLeader.AttributeType == AttributeTypeEnum.FIRE)
        {
            return true;
        }
        return false;
    }
    /// <summary>
    /// Kiểm tra nếu quest yêu cầu monster cụ thể mà user k chọn monster yêu cầu =>
    /// => Show bảng xác nhận
    /// </summary>
    public bool CheckAlertKingBossTeamWarning(UserMonster monsterLeader, UserStage stage)
    {
        // KINGBOSS stages only: no warning when the leader is in MonsterRewardIds or in the area's
        // monster list; any exception also yields false.
        try
        {
            if (stage == null || stage.MasterStage == null || monsterLeader == null)
            {
                return false;
            }
            if (stage.MasterStage.BadgeType != BadgeTypeEnum.KINGBOSS)
            {
                return false;
            }
            if (stage.MasterStage.MonsterRewardIds.Contains(monsterLeader.MonsterId))
            {
                return false;
            }
            MasterArea masterArea = GetArea(stage.StageId);
            if(masterArea == null) { return false; }
            foreach (var item in masterArea.MonsterList)
            {
                MasterMonster monster = monsterService.FindMasterMonsterById(item.Id);
                if (monster != null)
                {
                    if (monsterLeader.MonsterId.Equals(monster.Id))
                    {
                        return false; 
                    }
                }
            }
            return true;
        }
        catch(Exception)
        {
            return false;
        }
    }

    /// <summary>
    /// Picks first-meet diamonds for other players in a multi battle and stores each paid player as
    /// a UserMulti row at once. It stops when 100 players have been met in total or today's count
    /// reaches the config's daily limit. The amount comes from the config entry whose Id equals the
    /// new total count, else DefaultReward; the value pairs diamonds with that count. Example: 4
    /// met so far, a new player uses entry 5.
    /// </summary>
    public Dictionary<string, KeyValuePair<int, int>> FirstMeetReward(List<string> userList)
    {
        Dictionary<string, KeyValuePair<int, int>> dictUser = new Dictionary<string, KeyValuePair<int, int>>();
        var firstMeetUserCrud = CRUDFactory.GetCRUDByModel<UserMulti>();
        var userInfo = userCrud.FindOne();
        int numFirstMeet = firstMeetUserCrud.Count();
        // Today's count compares short date strings of converted timestamps with today's.
        string today = TimeHelper.ConvertTickToDayTime(TimeHelper.CurrentTimeStamp()).ToShortDateString();
        int numFirstMeetToday = firstMeetUserCrud.GetListAll().Count(s => TimeHelper.ConvertTickToDayTime(s.LastUpdate).ToShortDateString() == today);
        var firstMeetReward = SF.Get<MasterAppSettingService>().GetConfig<MultiReward>();
        foreach (var user in userList)
        {
            if (numFirstMeet >= 100 || numFirstMeetToday >= firstMeetReward.LitmitReward)
            {
                break;
            }

            // The user and empty ids are skipped, and a player already met has a UserMulti row and
            // gets nothing.
            if (userInfo.Id == user || string.IsNullOrEmpty(user))
            {
                continue;
            }

            UserMulti uMulti = firstMeetUserCrud.FindById(user);
            if (uMulti == null)
            {
                CommonObj.ItemNum items = firstMeetReward.FirstMeetRewardList.FirstOrDefault(s => int.Parse(s.Id) == (numFirstMeet + 1));
                int reward = 0;
                if (items != null)
                {
                    reward = items.Num;
                }
                else if (numFirstMeet < 100)// Trường hợp bị lỗi mất config (configList = 100, nhưng add tới 101)
                {
                    reward = firstMeetReward.DefaultReward;
                }
                if (reward > 0)
                {
                    numFirstMeet++;
                    numFirstMeetToday++;

                    firstMeetUserCrud.Insert(new UserMulti(user));
                    dictUser.Add(user, new KeyValuePair<int, int>(reward, numFirstMeet));
                }
            }
        }
        return dictUser;
    }

    /// <summary>
    /// Logs a PvP result and, when gold dropped or an arena ended, grants the gold. The action type
    /// starts as a START type (arena, PvP or training) and becomes the matching END type on payout;
    /// a give-up or decided battle without payout logs BATTLE_PVP_RESULT_END and adds the open
    /// turn's elapsed time to Duration.
    /// </summary>
    public void WriteLogPvP(Battle.Battle model, Gameprotobuf.RoomDto roomDto, bool isEndArena = false, Dictionary<string, object> gasDictionary = null)
    {
        var userInfo = userCrud.FindOne();
        int gold = model.lstDropReward.Where(s => s.RewardType == RewardTypeEnum.GOLD).Sum(s => s.Num);
        string pvpType = $"{roomDto.MaxPlayerA}vs{roomDto.MaxPlayerB}";
        ActionLogType actionLogType =
            model.IsGachi ? ActionLogType.BATTLE_ARENA_START : ActionLogType.BATTLE_PVP_RESULT_START;
        if (model.IsTrainingArena)
        {
            actionLogType = ActionLogType.TRAINING_ARENA_START;
        }

        ResultTypeEnum result = model.BattleResult.TeamWin == model.Mine.team ? ResultTypeEnum.WIN : ResultTypeEnum.LOSE;
        PvpModeType pvpMode = model.IsGachi ? PvpModeType.ARENA : PvpModeType.EVRARIO;

        if (gold > 0 || (model.IsGachi && isEndArena))
        {
            actionLogType = model.IsGachi ? ActionLogType.BATTLE_ARENA_END : ActionLogType.BATTLE_PVP_RESULT_END;
            if (model.IsTrainingArena)
            {
                actionLogType = ActionLogType.TRAINING_ARENA_END;
            }

            #region Add gold
            userInfo.Gold += gold;
            userCrud.Update(userInfo);
            #endregion
            PvPType log = PvPType.ONE_VS_ONE;
            // The room-size text picks the mission type; anything other than 2vs2, 3vs3 or 1vs3
            // counts as one versus one.
            switch (pvpType)
            {
                case "2vs2":
                    log = PvPType.TWO_VS_TWO;
                    break;
                case "3vs3":
                    log = PvPType.THREE_VS_THREE;
                    break;
                case "1vs3":
                    log = PvPType.ONE_VS_THREE;
                    break;
            }

            if (gold > 0 && !model.IsGachi)
            {
                SourceBuilder lanbeto = new SourceBuilder();
                var goldLog = new DiamondGoldLog(TypeLogEnum.SOURCE, EntityTypeEnum.GOLD,
                    gold, actionLogType.ToString());
                lanbeto.AppendEntity(goldLog.GetSource());
                LANBETOLog.LogEvent(lanbeto);

                AppData.UserAchievementWrapper.Instance().TotalGoldAcquired += gold;
                ActionWriter.InitWithAction(new PvpRewardAction(gold)).Write();
                SF.Get<MissionService>().SendEvrarioAction(result, log);
            }

            SF.Get<MissionService>().CompletePlayPVP(log, pvpMode, result);
        }
        else if (model.BattleResult.IsGiveUp || model.BattleResult.TeamWin != Nightmare.Team.NONE)
        {
            actionLogType = ActionLogType.BATTLE_PVP_RESULT_END;
            if (model.curTurn != null && model.curTurn.StartTurnDate != 0)
            {
                long time = TimeHelper.CurrentTimeStamp() - model.curTurn.StartTurnDate;
                // Elapsed time above 300000 is counted as 20000.
                if (time > 300000)
                    time = 20000;
                model.BattleResult.Duration += time;
                Logger.LogMe($"Log Duration: {model.BattleResult.Duration}, Start Turn: {model.curTurn.StartTurnDate}");
            }
        }

        // A win outside arena adds to the EvraRio win count; the popup shop is told about the
        // result either way.
        if (actionLogType == ActionLogType.BATTLE_PVP_RESULT_END)
        {
            var isWin = model.BattleResult.TeamWin == model.Mine.team;
            if(isWin && !model.IsGachi)
            {
                AppData.UserAchievementWrapper.Instance().TotalWinEvraRioMode++;
            }
            SF.Get<PopupShopService>().UnlockPopup(pvpMode,isWin );
        }

        BattlePvpResultAction action = new BattlePvpResultAction()
        {
            actionType = actionLogType,
            time = TimeHelper.CurrentTimeStamp(),
            RoomId = roomDto.Id,
            ClientList = model.BattleResult.ClientList,
            TeamAList = model.Players.Where(s => s.team == Battle.TeamEnum.TeamA).Select(s => s.Id).ToList(),
            TeamBList = model.Players.Where(s => s.team == Battle.TeamEnum.TeamB).Select(s => s.Id).ToList(),
            MonsterList = model.BattleResult.MonsterList,
            TotalFever = model.BattleResult.TotalFever,
            TotalCoop = model.BattleResult.TotalCoop,
            TotalTurn = model.BattleResult.TotalTurn,
            Duration = model.BattleResult.Duration,
            TeamWin = model.BattleResult.TeamWin,
            Gold = gold,
            PvpType = pvpType,
            IsGiveUp = model.BattleResult.IsGiveUp,
            IsGachi = model.IsGachi
        };

        // Training arena logs carry the total win count; arena battles with bots carry the bot
        // team and any season.
        if (model.IsTrainingArena)
        {
            AppData.UserAchievementWrapper userAchievement = SF.Get<AchievementService>().FindOne();
            if (userAchievement != null)
            {
                action.TrainingArenaWinTime = userAchievement.TrainingArenaTotalWin;
            }
        }
        else if (action.BotNum > 0 && model.IsGachi)
        {
            var trainingArenaService = SF.Get<TrainingArenaService>();
            if (trainingArenaService != null && trainingArenaService.masterBotTeam != null)
            {
                action.BotsId = trainingArenaService.masterBotTeam.Id;
                action.BotsNickName = trainingArenaService.masterBotTeam.NickName;
                if (!string.IsNullOrEmpty(model.SeasonId))
                {
                    action.SeasonId = model.SeasonId;
                }
            }
        }

        ActionWriter.InitWithAction(action).Write();

        var achievement = SF.Get<AchievementService>().FindOne();
        GarveTec.LANBETOLogBuilder logBuilder = new GarveTec.LANBETOLogBuilder();
        logBuilder.SetName(actionLogType.ToString())
            .Append("room_id", roomDto.Id)
            .Append("client_list", model.BattleResult.ClientList)
            .Append("team_a_list", model.Players.Where(s => s.team == Battle.TeamEnum.TeamA).Select(s => s.Id).ToList())
            .Append("team_b_list", model.Players.Where(s => s.team == Battle.TeamEnum.TeamB).Select(s => s.Id).ToList())
            .Append("monster_list", CommonObj.MonsterObj.ToList(model.BattleResult.MonsterList))
            .Append("is_first_pvp", achievement.TotalPVP == 1)
            .Append("total_fever", model.BattleResult.TotalFever)
            .Append("total_coop", model.BattleResult.TotalCoop)
            .Append("total_turn", model.BattleResult.TotalTurn)
            .Append("total_continue", model.TotalContinue)
            .Append("duration", model.BattleResult.Duration)
            .Append("team_win", model.BattleResult.TeamWin)
            .Append("gold", gold)
            .Append("pvp_type", pvpType)
            .Append("is_give_up", model.BattleResult.IsGiveUp)
            .Append("is_gachi", model.IsGachi)
            .Append("gachi_star", 0)
            .Append("user_num", action.UserNum)
            .Append("bot_num", action.BotNum);
        if (gasDictionary != null)
        {
            foreach (var d in gasDictionary)
            {
                logBuilder.Append(d.Key, d.Value);
            }
        }

        GarveTec.LANBETOLog.LogEvent(logBuilder);
    }

    /// <summary>
    /// Scans every master area for one whose StageList contains stageId; null when none does, the
    /// first when several do.
    /// </summary>
    public MasterArea GetArea(string stageId)
    {
        return areaCrud.GetListAll().FirstOrDefault(s => s.StageList.Select(c => c.Id).Contains(stageId));
    }

    /// <summary>
    /// Image id for a reward: fixed GIFT_ textures for gold and diamonds, master-data images for
    /// the rest, null when the master is missing or the type is unknown, which is also logged.
    /// </summary>
    public string GetRewardImageId(CommonObj.Reward reward, bool isShowGold)
    {
        string result = null;
        switch (reward.RewardType)
        {
            case RewardTypeEnum.GOLD:
                result = TextureManager.PREFIX + "GIFT_" + RewardTypeEnum.GOLD.ToString();
                break;
            case RewardTypeEnum.DIAMOND:
                result = TextureManager.PREFIX + "GIFT_" + RewardTypeEnum.DIAMOND.ToString();
                break;
            case RewardTypeEnum.MONSTER:
                MasterMonster monsterInfo = monsterService.FindMasterMonsterById(reward.MonsterId);
                if (monsterInfo != null)
                {
                    result = monsterInfo.ThumbnailImageId;
                }
                break;
            case RewardTypeEnum.MATERIAL:
                MasterMaterial materialInfo = materialService.FindMasterMaterial(reward.MaterialId);
                if (materialInfo != null)
                {
                    result = materialInfo.IconId;
                }
                break;
            case RewardTypeEnum.JEWEL:
                MasterSkill skillInfo = jewelService.FindMasterJewel(reward.JewelId).MasterSkill;
                if (skillInfo != null)
                {
                    result = skillInfo.ImageId;
                }
                break;
            case RewardTypeEnum.TICKET:
                MasterQuestTicket ticketInfo = ticketService.FindMasterTicket(reward.TicketId);
                if (ticketInfo != null)
                {
                    result = ticketInfo.ImageId;
                }
                break;
            default:
                Logger.Log(reward.RewardType);
                break;
        }

        return result;
    }

    public MasterStage GetMasterStage(string stageId)
    {
        return stageCrud.FindById(stageId);
    }

    /// <summary>
    /// Weighted pick over any list whose elements have an int Rate property, read by reflection.
    /// Weights go into a dict keyed 1 to n; RandomService returns the chosen key, or 0 for nothing,
    /// which maps to default(T). A battle seeds the roll by the seed kind, otherwise the seed is 0.
    /// Example: rates 10, 30, 60 give keys 1 to 3 over a sum of 100.
    /// </summary>
    public T ProcessRandom<T>(List<T> lstElement, Battle.Battle model = null, Battle.BattleSeed seed = Battle.BattleSeed.DEFAULT)
    {
        Dictionary<int, int> dict = new Dictionary<int, int>();
        int sumRate = 0;
        for (int i = 0; i < lstElement.Count; i++)
        {

            PropertyInfo propertyInfo = lstElement[i].GetType().GetProperty("Rate");
            int rate = (int)propertyInfo.GetValue(lstElement[i], null);
            sumRate += rate;
            RandomService.AddValueToDict<int>(ref dict, i + 1, rate);
        }

        int randomSeed = 0;
        if (model != null)
        {
            randomSeed = Battle.BattleLogic.GetRandomSeed(model, seed);
        }

        int choose = RandomService.ProcessRandom<int>(dict, sumRate, randomSeed);
        if (choose == 0)
        {
            return default(T);
        }

        return lstElement[choose - 1];
    }

    /// <summary>
    /// Tallies one reward into the per-type totals; null and GOLD are ignored, the latter because
    /// TotalGold already has it. Materials, jewels and tickets are summed per id, and monsters are
    /// kept as reward entries.
    /// </summary>
    private void ReceiveRewardFromList(CommonObj.Reward reward, ref int totalGold, ref int totalDiamond, ref Dictionary<string, int> totalMaterial, ref List<CommonObj.Reward> totalMonster, ref Dictionary<string, int> totalJewel, ref Dictionary<string, int> totalTicket, ref int totalFriendPoint)
    {
        if (reward != null)
        {
            switch (reward.RewardType)
            {
                case RewardTypeEnum.GOLD:
                    break;
                case RewardTypeEnum.DIAMOND:
                    totalDiamond += reward.Num;
                    break;
                case RewardTypeEnum.MATERIAL:
                    RandomService.AddValueToDict<string>(ref totalMaterial, reward.MaterialId, reward.Num);
                    break;
                case RewardTypeEnum.JEWEL:
                    RandomService.AddValueToDict<string>(ref totalJewel, reward.JewelId, reward.Num);
                    break;
                case RewardTypeEnum.MONSTER:
                    totalMonster.Add(reward);
                    break;
                case RewardTypeEnum.TICKET:
                    RandomService.AddValueToDict<string>(ref totalTicket, reward.TicketId, reward.Num);
                    break;
                case RewardTypeEnum.FRIEND_POINT:
                    totalFriendPoint += reward.Num;
                    break;
            }
        }
    }

    /// <summary>
    /// Titles of the classes a stage condition allows; an unknown condition or class id is skipped.
    /// </summary>
    public List<string> GetClassList(string stageConditionId)
    {
        List<string> lstClass = new List<string>();
        MasterStageCondition condition = masterStageCondition.FindById(stageConditionId);
        if (condition != null)
        {
            foreach (var item in condition.ClassList)
            {
                MasterMonsterClass clas = masterMonsterClass.FindById(item.Id);
                if (clas != null)
                {
                    lstClass.Add(clas.Title);
                }
            }
        }

        return lstClass;
    }

    /// <summary>
    /// Master monsters a stage condition allows, skipping ids that are not found.
    /// </summary>
    public List<MasterMonster> GetListMasterMonsterCondition(string stageConditionId)
    {
        List<MasterMonster> lstMasterMonster = new List<MasterMonster>();
        MasterStageCondition condition = masterStageCondition.FindById(stageConditionId);
        if (condition != null)
        {
            List<string> lstMonsterId = new List<string>();
            foreach (var item in condition.MonsterList)
            {
                lstMonsterId.Add(item.Id);
            }
            foreach (var item in lstMonsterId)
            {
                MasterMonster masterMonster = monsterService.FindMasterMonsterById(item);
                if (masterMonster != null)
                {
                    lstMasterMonster.Add(masterMonster);
                }
            }
        }
        return lstMasterMonster;
    }

    public MasterStage FindMasterStage(string stageId)
    {
        return stageCrud.FindById(stageId);
    }

    /// <summary>
    /// Display text is the amount plus a unit per type; gold uses a G suffix and unlisted types
    /// give an empty string.
    /// </summary>
    public string GetRewardName(CommonObj.Reward reward)
    {
        switch (reward.RewardType)
        {
            case RewardTypeEnum.GOLD:
                return $"{reward.Num}G";
            case RewardTypeEnum.DIAMOND:
            case RewardTypeEnum.JEWEL:
            case RewardTypeEnum.MATERIAL:
                return $"{reward.Num}{GameDefine.REWARD_UNIT_DIAMOND_JEWEL_MATERIAL}";
            case RewardTypeEnum.MONSTER:
                return $"{reward.Num}{GameDefine.REWARD_UNIT_MONSTER}";
            case RewardTypeEnum.TICKET:
                return $"{reward.Num}{GameDefine.REWARD_UNIT_TICKET_RAREMEDAL}";
            default:
                return string.Empty;
        }
    }

    /// <summary>
    /// Checks one master monster against a stage's condition. An unknown monster or stage fails
    /// with DATA_INVALID and no condition passes. Each non-empty list of attributes, rarities,
    /// classes and monsters must contain the monster's value, and all must match: a FIRE monster
    /// fails a condition listing only WATER even when its rarity matches.
    /// </summary>
    public BusinessResult ValidateConditionMonster(string monsterId, string stageId)
    {
        BusinessResult result = new BusinessResult();
        int ERROR_CODE = BusinessResult.ERROR_CODE_CONDITION_STAGE;
        string ERROR_MESSAGE = BusinessResult.ERROR_MESSAGE_CONDITION_STAGE;
        MasterStage stage = GetMasterStage(stageId);
        MasterMonster monster = monsterCrud.FindById(monsterId);
        if (monster == null || stage == null)
        {
            result.result = BusinessResult.FAIL;
            result.errorCode = BusinessResult.ERROR_CODE_DATA_INVALID;
            result.errorMessage = BusinessResult.ERROR_MESSAGE_DATA_INVALID;
            return result;
        }

        MasterStageCondition condition = stage.MasterStageCondition;
        if (condition == null)
        {
            result.result = BusinessResult.SUCCESS;
            return result;
        }

        if (condition.AttributeTypeList.Count > 0)
        {
            if (!condition.AttributeTypeList.Contains(monster.AttributeType))
            {
                result.result = BusinessResult.FAIL;
                result.errorCode = ERROR_CODE;
                result.errorMessage = ERROR_MESSAGE;
                return result;
            }
        }

        //rarity
        if (condition.RarityTypeList.Count > 0)
        {
            if (!condition.RarityTypeList.Contains(monster.RarityType))
            {
                result.result = BusinessResult.FAIL;
                result.errorCode = ERROR_CODE;
                result.errorMessage = ERROR_MESSAGE;
                return result;
            }
        }

        //class
        if (condition.ClassList.Count > 0)
        {
            if (!condition.ClassIds.Contains(monster.ClassId))
            {
                result.result = BusinessResult.FAIL;
                result.errorCode = ERROR_CODE;
                result.errorMessage = ERROR_MESSAGE;
                return result;
            }
        }

        //Monster
        if (condition.MonsterList.Count > 0)
        {
            if (!condition.MonsterIds.Contains(monster.Id))
            {
                result.result = BusinessResult.FAIL;
                result.errorCode = ERROR_CODE;
                result.errorMessage = ERROR_MESSAGE;
                return result;
            }
        }

        result.result = BusinessResult.SUCCESS;
        return result;
    }

    /// <summary>
    /// Runs ValidateConditionMonster on each team monster's master and returns the first failure;
    /// an empty list passes once the stage exists.
    /// </summary>
    public BusinessResult ValidateConditionTeam(List<UserMonster> lstUserMonsters, string stageId)
    {
        BusinessResult result = new BusinessResult();
        MasterStage stage = GetMasterStage(stageId);
        if (stage == null)
        {
            result.result = BusinessResult.FAIL;
            result.errorCode = BusinessResult.ERROR_CODE_DATA_INVALID;
            result.errorMessage = BusinessResult.ERROR_MESSAGE_DATA_INVALID;
            return result;
        }

        for (int i = 0; i < lstUserMonsters.Count; i++)
        {
            result = ValidateConditionMonster(lstUserMonsters[i].MasterMonster.Id, stageId);
            if (result.result == BusinessResult.FAIL)
            {
                return result;
            }
        }

        result.result = BusinessResult.SUCCESS;
        return result;
    }

    /// <summary>
    /// Looks up the condition by the stage's StageConditionId rather than through
    /// MasterStage.MasterStageCondition, which the rest of this class reads.
    /// </summary>
    public MasterStageCondition GetStageCondition(MasterStage masterStage)
    {
        return stageConditionCrud.FindById(masterStage.StageConditionId);
    }

    #endregion
}
