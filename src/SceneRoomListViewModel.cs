/*
 * Drives a multiplayer room-browsing screen. PassParams resets state before the screen appears.
 * AfterShow then connects through MultiManager and polls Search every two seconds, while Update
 * counts down a 120-second window that ends the search. Each distinct result goes into the bound
 * RoomList, and the first accepted room stops polling. BattleMode splits the behaviour: NORMAL
 * lists non-heroes-challenge rooms and sends CurTeam with requests, while SCORE_BATTLE lists only
 * heroes-challenge rooms and rechecks guild, season and area every three seconds. Tapping a room
 * runs a chain of gates before switching to the room scene as guest, and paging the team pager
 * swaps CurTeam and re-evaluates each listed room.
 */
#define LOGGER

using Foundation.Databinding.Model;
using Foundation.Databinding.View;
using Gameprotobuf;
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The bindable properties below push each change through NotifyProperty under their own name, so
/// the view follows every assignment.
/// </summary>
public class SceneRoomListViewModel : SceneContext
{
    //Model
    public ObservableCollection<MultiData.RoomInfo> RoomList = new ObservableCollection<MultiData.RoomInfo>();

    [SerializeField]
    private MultiData.RoomInfo _curSelectRoom = new MultiData.RoomInfo();
    [SerializeField]
    private bool _hasSetting;

    public MultiData.RoomInfo CurSelectRoom
    {
        get
        {
            return _curSelectRoom;
        }
        set
        {
            _curSelectRoom = value;
            NotifyProperty("CurSelectRoom", value);
        }
    }

    /// <summary>
    /// ShowSearching and NoRoom together pick the create-room layout in SetCreateRoomPos, so the
    /// code calls that method after changing either one.
    /// </summary>
    public bool ShowSearching
    {
        get
        {
            return _showSearching;
        }
        set
        {
            _showSearching = value;
            NotifyProperty("ShowSearching", _showSearching);
        }
    }

    public bool NoRoom
    {
        get
        {
            return _noRoom;
        }
        set
        {
            _noRoom = value;
            NotifyProperty("NoRoom", _noRoom);
        }
    }

    public bool HasSetting
    {
        get
        {
            return _hasSetting;
        }
        set
        {
            _hasSetting = value;
            NotifyProperty("HasSetting", value);
        }
    }
    /// <summary>
    /// The user's helper points as text, filled in PassParams.
    /// </summary>
    public string _helperPoint = string.Empty;

    public string HelperPoint
    {
        get
        {
            return _helperPoint;
        }
        set
        {
            _helperPoint = value;
            NotifyProperty("HelperPoint", value);
        }
    }
    /// <summary>
    /// Formatted from SupportReward.HelperPointReceive. It stays empty when that config is missing.
    /// </summary>
    public string _helperPointTitle = string.Empty;

    public string HelperPointTitle
    {
        get
        {
            return _helperPointTitle;
        }
        set
        {
            _helperPointTitle = value;
            NotifyProperty("HelperPointTitle", value);
        }
    }
    /// <summary>
    /// Written by SetCreateRoomPos and by OnSearchRoomResult once a room is accepted.
    /// </summary>
    private bool _showTempCreateRoom = false;
    public bool ShowTempCreateRoom
    {
        get
        {
            return _showTempCreateRoom;
        }
        set
        {
            _showTempCreateRoom = value;
            NotifyProperty("ShowTempCreateRoom", ShowTempCreateRoom);
        }
    }
    
    private bool _isMyGuild;
    public bool IsMyGuild
    {
        get
        {
            return _isMyGuild;
        }
        set
        {
            _isMyGuild = value;
            NotifyProperty("IsMyGuild", IsMyGuild);

        }
    }
    /// <summary>
    /// The team used for searches and validation. It is loaded from TeamService in Awake and
    /// BeforeShow and replaced by OnPageChange.
    /// </summary>
    [SerializeField]
    private AppData.UserTeam _curTeam;
    public  AppData.UserTeam CurTeam
    {
        get
        {
            return _curTeam;
        }
        set
        {
            _curTeam = value;
            NotifyProperty("CurTeam", value);
        }
    }

    /// <summary>
    /// Comes from int.Parse of the team Id, so an Id that is not an integer throws FormatException.
    /// </summary>
    private int _teamIndex;

    public int TeamIndex
    {
        get
        {
            return _teamIndex;
        }
        set
        {
            _teamIndex = value;
            NotifyProperty("TeamIndex", value);
        }
    }
    #region define
    #endregion
    #region field
    /// <summary>
    /// Selects the NORMAL or SCORE_BATTLE path throughout the class. For any other value,
    /// OnSearchRoomResult adds no rooms and OnThisRoomClick switches no scene.
    /// </summary>
    public BattleMode BattleMode;

    /// <summary>
    /// Its local y moves between 560 and 595 depending on the search state.
    /// </summary>
    public RectTransform CreateRoom;
    /// <summary>
    /// Sent with every search request and with the room scene switch. It comes from PassParams,
    /// from the settings dialog, or from the default new RoomSetting("LV"). A non-RoomSetting
    /// argument becomes null through the as cast.
    /// </summary>
    private RoomSetting roomSetting;

    public bool _showSearching = false;

    public bool _noRoom = false;
    /// <summary>
    /// Seconds left in the search window, where -1 means no countdown. SearchRoom sets it to 120,
    /// and Update counts it down and ends the search once before resetting it to -1.
    /// </summary>
    public float timeOut = -1;
    /// <summary>
    /// The heroes-challenge area captured at entry in SCORE_BATTLE. While it is empty,
    /// OnThisRoomClick and CheckKickGuild skip their area check.
    /// </summary>
    public string areaId;

    /// <summary>
    /// Resolved through SF.Get on every access rather than cached.
    /// </summary>
    private TeamService teamService
    {
        get { return SF.Get<TeamService>(); }
    }

    /// <summary>
    /// Team pager. Its CurrentTeam is the page being viewed and is written back to TeamService on
    /// room click, hide and edit-team.
    /// </summary>
    public LoopScrollViewTeamRoomList scrControl;
    #endregion
    #region method
    /// <summary>
    /// Runs only when the pager is assigned: it loads the current team and its index, then
    /// initialises the pager with that index and the total team count before base.Awake.
    /// </summary>
    protected override void Awake()
    {
        if (scrControl != null)
        {
            CurTeam = teamService.GetCurrentTeam();
            TeamIndex = int.Parse(CurTeam.Id);
            int teamCount = teamService.GetAllTeam().Count;
            scrControl.Init(TeamIndex, teamCount);
        }
        base.Awake();
    }
    /// <summary>
    /// Resets per-entry state before the screen is shown. areaId is cleared first so a previous
    /// SCORE_BATTLE visit leaves no stale area. timeOut is set to -1 so Update does not end a
    /// search that has not started yet.
    /// </summary>
    public override void PassParams(params object[] args)
    {
        areaId = string.Empty;
        if (args != null && args.Length > 0)
        {
            roomSetting = args[0] as RoomSetting;
        }
        else
        {
            roomSetting = new RoomSetting("LV");
        }
        // Recomputed here because roomSetting may have been replaced above.
        HasSetting = GameUtil.IsCustomRoomSetting(roomSetting);
        timeOut = -1;
        NoRoom = false;
        // With ShowSearching true and NoRoom false, SetCreateRoomPos below takes its first branch:
        // the temporary create-room entry shows and the button sits at y 560.
        ShowSearching = true;

        HelperPoint = SF.Get<UserInfoService>().FindOne().HelperPoint.ToString();

        var reward = SF.Get<MasterAppSettingService>().GetConfig<AppData.SupportReward>();
        if (reward != null)
        {
            HelperPointTitle = string.Format(GameDefine.HELPER_POINT_ROOM_LIST, reward.HelperPointReceive);
        }
        SetCreateRoomPos();
        // Records the area the player is in now, so later clicks and the periodic check can detect
        // that the area has changed.
        if (BattleMode == BattleMode.SCORE_BATTLE)
        {
            AppData.UserArea whArea = SF.Get<HeroesChallengeService>().GetCurrentAreaInSeason();
            if(whArea != null)
            {
                areaId = whArea.Id;
            }
        }
    }
    /// <summary>
    /// Connects only when there is no service or it is neither open nor connecting, then starts the
    /// search. In SCORE_BATTLE it schedules CheckKickGuild after 3 seconds and every 3 seconds
    /// after that, until BeforeHide or the check itself cancels it.
    /// </summary>
    public override void AfterShow()
    {
        base.AfterShow();

        if (MultiManager._Instance.Service == null || !MultiManager._Instance.Service.IsOpenOrConnecting)
        {
            MultiManager._Instance.Connect(true, true);
        }
        ///set start search
        SearchRoom();

        if (BattleMode == BattleMode.SCORE_BATTLE)
        {
            InvokeRepeating("CheckKickGuild", 3f, 3);
        }
    }

    /// <summary>
    /// Starts a search only while the context is shown and CurTeam validates. It clears the list,
    /// opens a 120-second window for Update and polls Search immediately and then every 2 seconds.
    /// </summary>
    public void SearchRoom()
    {
        if (this.Status != ContextStatus.SHOW)
        {
            return;
        }

        AppData.UserTeam team = CurTeam;

        BusinessResultData resultBusiness = teamService.IsValidTeam(team.Id);
        // On failure it returns before clearing, so the previously found rooms stay on screen and
        // no polling starts.
        if (resultBusiness.result != BusinessResult.SUCCESS)
        {
            SceneManager.Instance.ShowMessageDialog(GameDefine.TITLE_VALIDATE_TEAM, GameDefine.CONTENT_VALIDATE_TEAM);
            return;
        }

        ///clear and we set room found zero
        try
        {
            RoomList.Clear();
        }
        catch (UnityException e)
        {
            Logger.Log("Undanle ex: " + e, string.Empty, string.Empty);
        }
        timeOut = 120;
        ShowSearching = true;
        NoRoom = false;

        // Repositions the create-room button for the searching state set just above.
        SetCreateRoomPos();
        ///start search from server
        InvokeRepeating("Search", 0, 2);

    }
    /// <summary>
    /// One polling tick. With a service that is neither open nor connecting, it reconnects and
    /// sends nothing this tick. With an open service, it registers the callback and sends the
    /// request. A null service or a still-connecting one waits for the next tick, two seconds
    /// later.
    /// </summary>
    public void Search()
    {
   
        if (this.Status != ContextStatus.SHOW)
        {
            return;
        }
        if (MultiManager._Instance.Service != null && !MultiManager._Instance.Service.IsOpenOrConnecting)
        {
            MultiManager._Instance.Connect(true, true);
        }
        else if (MultiManager._Instance.Service != null && MultiManager._Instance.Service.IsOpen)
        {
            // Re-registered on every tick because StopSearch clears it.
            MultiManager._Instance.OnSearchRoomCallback = OnSearchRoomResult;
            if (BattleMode != BattleMode.SCORE_BATTLE)
            {
                // NORMAL searches carry CurTeam. SCORE_BATTLE searches below pass null for the
                // team.
                MultiManager._Instance.SearchRoom(roomSetting, false, CurTeam);
            }
            else
            {
                MultiManager._Instance.SearchRoom(roomSetting, false, null);
            }
        }
    }

    /// <summary>
    /// Called once per room the server reports. Rooms whose stage has no master data are ignored. A
    /// duplicate Id returns early, skipping the layout update at the end. Accepting a room hides
    /// the spinner and cancels polling, but the 120-second countdown in Update keeps running until
    /// it expires.
    /// </summary>
    public void OnSearchRoomResult(ShownRoom room)
    {
        SetCreateRoomPos();
        
        AppData.MasterStage stage = SF.Get<StageService>().GetMasterStage(room.StageId);
        if (stage != null)
        {
            if (BattleMode == BattleMode.NORMAL)
            {
                // NORMAL builds the room with CurTeam and rejects rooms in the heroes-challenge
                // area.
                var newRoom = new MultiData.RoomInfo(room, false, CurTeam);
                for (int i = 0; i < RoomList.Count; i++)
                {
                    if (RoomList[i].Id == newRoom.Id)
                        return;
                }
                if (newRoom.area.AreaType != AreaTypeEnum.HEROES_CHALLENGE)
                {
                    RoomList.Add(newRoom);
                    ShowSearching = false;
                    CancelInvoke("Search");
                }
            }
            else if (BattleMode == BattleMode.SCORE_BATTLE)
            {
                // SCORE_BATTLE builds the room without a team and accepts only heroes-challenge
                // rooms.
                var newRoom = new MultiData.RoomInfo(room, true, null);
                for (int i = 0; i < RoomList.Count; i++)
                {
                    if (RoomList[i].Id == newRoom.Id)
                        return;
                }
                if (newRoom.area.AreaType == AreaTypeEnum.HEROES_CHALLENGE)
                {
                    RoomList.Add(newRoom);
                    ShowSearching = false;
                    CancelInvoke("Search");
                }
            }
        }
        // SetCreateRoomPos at the top ran with the earlier state, so once a room has ended the
        // search this hides the temporary entry and places the button at 560.
        if(!ShowSearching && !NoRoom)
        {
            ShowTempCreateRoom = false;
            CreateRoom.localPosition = new Vector3(0, 560);
        }
    }

    /// <summary>
    /// Returns false when the mission service is missing or the user mission exists and is not
    /// DONE. It returns true when it is DONE and also when no user mission record is found.
    /// </summary>
    private bool IsFinishMission(string mission)
    {
        MissionService missionService = SF.Get<MissionService>();

        if (missionService == null)
        {
            return false;
        }

        AppData.UserMission userMission = missionService.GetUserMission(mission);

        if (userMission != null && (userMission.StatusType != MissionStatusTypeEnum.DONE))
        {
            return false;
        }

        return true;
    }

    /// <summary>
    /// Ons this room click.
    /// </summary>
    /// <param name="selectRoom">Select room.</param>
    public void OnThisRoomClick(BindingContext selectRoom)
    {
        // In SCORE_BATTLE, the tap is ignored silently when the player has no guild, the season is
        // in statistic time, or the current area differs from the one recorded at entry.
        if (BattleMode == BattleMode.SCORE_BATTLE)
        {
            AppData.UserGuild guild = SF.Get<GuildService>().GetMyGuildInData();
            if(guild == null)
            {
                return;
            }
            ArenaSeasonTime time = SF.Get<HeroesChallengeService>().GetHeroesChallengeSeasonTime();
            if (time == ArenaSeasonTime.STATISTIC_TIME)
            {
                return;
            }
            AppData.UserArea whArea = SF.Get<HeroesChallengeService>().GetCurrentAreaInSeason();
            if (!string.IsNullOrEmpty(areaId))
            {
                if (whArea == null || whArea.MasterArea.Id != areaId)
                {
                    return;
                }
            }
        }
        // Null when the bound instance is not a RoomInfo.
        CurSelectRoom = selectRoom.DataInstance as MultiData.RoomInfo;
        
        if(BattleMode == BattleMode.SCORE_BATTLE)
        {
            // Guest-limited rooms cannot be joined in SCORE_BATTLE, and no message is shown.
            if (CurSelectRoom.IsLimitGuest)
            {
                return;
            }
        }

        // Shows the room's condition info instead of joining.
        if (CurSelectRoom.RequireCondition)
        {
            SceneManager.Instance.ShowCustomDialog(ContextEnum.DIALOG_ROOM_CONDITION_INFO,null,CurSelectRoom);
            return;
        }

        // NORMAL commits the pager's team before validating. CurTeam, kept in step with the pager
        // by OnPageChange, is what gets validated.
        if (BattleMode != BattleMode.SCORE_BATTLE)
            teamService.SetCurrentTeam(scrControl.CurrentTeam.ToString());

        BusinessResultData resultBusiness = teamService.IsValidTeam(CurTeam.Id);
        if (resultBusiness.result != BusinessResult.SUCCESS)
        {
            SceneManager.Instance.ShowMessageDialog(GameDefine.TITLE_VALIDATE_TEAM, GameDefine.CONTENT_VALIDATE_TEAM);
            return;
        }

        // With push-mission v2, a locked stage below VERY_HARD in a non-NORMAL area requires
        // mission MISSION_VER2_13 to be finished. A locked stage at VERY_HARD or above is blocked
        // while the initial special area's StartDate is 0 or less. Without the flag, any locked
        // stage is refused with a dialog.
        if (VersionControl.IsApplyPushMissionV2)
        {
            if (CurSelectRoom.IsLockStage)
            {
                if (CurSelectRoom.MasterStage.DifficultType < DifficultTypeEnum.VERY_HARD)
                {
                    StageService stageService = SF.Get<StageService>();
                    AppData.MasterArea area = stageService.GetArea(CurSelectRoom.MasterStage.Id);
                    if (area.AreaType != AreaTypeEnum.NORMAL && !IsFinishMission(GameDefine.MISSION_VER2_13))
                    {
                        SceneManager.Instance.ShowCustomDialog(ContextEnum.DIALOG_MESSAGE_PUSH_MISSION, null, GameDefine.BLOCK_EVENT_MISSION_13, GameDefine.BLOCK_EVENT_MISSION_13_MSG, SF.Get<MissionService>().FindById(GameDefine.MISSION_VER2_13));
                        return;
                    }
                }
                else
                {
                    AppData.UserArea eventInitArea = SF.Get<AreaService>().GetUserArea(SF.Get<AreaService>().GetInitSpecialArea());
                    if (eventInitArea != null && eventInitArea.StartDate <= 0)
                    {
                        SceneManager.Instance.ShowMessageDialog(GameDefine.BLOCK_EVENT_VERYHARD, string.Format(GameDefine.BLOCK_EVENT_VERYHARD_MSG, CommonLogicManager.Instance.Event_Init_Name));
                        return;
                    }
                }
            }
        }
        else if (CurSelectRoom.IsLockStage)
        {
            if (!VersionControl.IsApplyPushMissionV2)
            {
                SceneManager.Instance.ShowMessageDialog(GameDefine.LOCK_STAGE_LIST, GameDefine.BLOCK_PVP_MAX_LEVEL_MSG);
            }
            else
            {
                SceneManager.Instance.ShowMessageDialog(GameDefine.BLOCK_EVENT_VERYHARD, string.Format(GameDefine.BLOCK_EVENT_VERYHARD_MSG, CommonLogicManager.Instance.Event_Init_Name));
            }
            return;
        }

        // A rank limit blocks joining, and the message shows the stage's LimitUserRank.
        if (CurSelectRoom.LimitRank)
        {
            SceneManager.Instance.ShowMessageDialog(GameDefine.LIMIT_RANK_TITLE, string.Format(GameDefine.LIMIT_RANK_MSG, CurSelectRoom.MasterStage.LimitUserRank));
            return;
        }

        StageService stageS = SF.Get<StageService>();
        AppData.MasterStage masterStage = stageS.GetMasterStage(CurSelectRoom.StageId);
        TeamService teamS = SF.Get<TeamService>();
        // Set to false by the condition check and by the rental check. Both checks run, so two
        // dialogs can open for the same tap.
        bool needContinue = true;

        //Validate Condition Stage
        if (!string.IsNullOrEmpty(masterStage.StageConditionId) && !masterStage.StageConditionId.Equals("0"))
        {
            // Skipped when StageConditionId is empty or "0". Otherwise the leader and friend slots
            // of the current team must both pass ValidateConditionMonster for this stage.
            AppData.MasterArea Area = stageS.GetArea(masterStage.Id);
            AppData.MasterMonster masterMonsterLeader = teamS.GetCurrentTeam().UserMonsterList[(int)TeamPositionEnum.LEADER].MasterMonster;
            AppData.MasterMonster masterMonsterFriend = teamS.GetCurrentTeam().UserMonsterList[(int)TeamPositionEnum.FRIEND].MasterMonster;
            if (stageS.ValidateConditionMonster(masterMonsterLeader.Id, CurSelectRoom.StageId).result
                != BusinessResult.SUCCESS || stageS.ValidateConditionMonster(masterMonsterFriend.Id, CurSelectRoom.StageId).result
                != BusinessResult.SUCCESS)
            {
                needContinue = false;
                SceneManager.Instance.ShowCustomDialog(ContextEnum.DIALOG_SHOW_CONDITION, DialogContext.CreateCallBacks(null, null, null),
                   GameDefine.MULTI_QUEST_LIMIT_ROOMLIST, false, masterStage, false);
            }
        }

        // On EXCELLENT stages, a rented monster in the leader or friend slot opens a confirm
        // dialog whose callback, OnEditTeam, goes to team editing.
        if (CurSelectRoom.MasterStage.DifficultType == DifficultTypeEnum.EXCELLENT)
        {
            AppData.UserTeam userTeam = teamS.GetCurrentTeam();
            if (userTeam != null)
            {
                if ((userTeam.UserMonsterList[(int)TeamPositionEnum.LEADER].RentalStatusType != RentalStatusTypeEnum.NONE) ||
                    (userTeam.UserMonsterList[(int)TeamPositionEnum.FRIEND].RentalStatusType != RentalStatusTypeEnum.NONE))
                {
                    SceneManager.Instance.ShowCustomDialog(ContextEnum.DIALOG_CONFIRM_ARENA, DialogContext.CreateCallBacks(OnEditTeam),
                        GameDefine.INVALID_RENTAL_IN_STAGE_EXCELLENT_TITLE, GameDefine.INVALID_RENTAL_IN_STAGE_EXCELLENT_MSG,
                        GameDefine.BTN_OK_TEAM_INVALID, GameDefine.BTN_CANCEL_TEAM_INVALID);
                    needContinue = false;
                }
            }
        }

        // The attribute warning for the first monster is checked first, then the king-boss
        // warning. Each confirm callback runs the same scene switch, and the switch happens
        // directly when neither warns. Only NORMAL sets isSwitchState, which stops BeforeHide from
        // writing the pager team back.
        if (needContinue)
        {
            AppData.UserTeam userTeam = teamS.GetCurrentTeam();
            AppData.UserStage currentUserStage = CurSelectRoom.UserStage;
            if (userTeam != null && userTeam.UserMonsterList.Count > 0
                && currentUserStage != null && SF.Get<StageService>().CheckAlertAttributeWarning(userTeam.UserMonsterList[0], currentUserStage))
            {
                // The area supplies the stage attribute that the message compares with the first
                // monster's attribute.
                AppData.MasterArea area = SF.Get<AreaService>().GetMasterArea(currentUserStage.AreaId);
                string message = string.Format(GameDefine.MESSAGE_DIALOG_ALERT_ATTRIBUTE,
                                               GetTextAttribute(userTeam.UserMonsterList[0].AttributeType),
                                               GetTextAttribute(area.AttributeType));

                SceneManager.Instance.ShowCustomDialog(ContextEnum.DIALOG_ATTRIBUTE_WARNING,
                                                       DialogContext.CreateCallBacks((arg) =>
                                                                  {
                                                                      if (BattleMode == BattleMode.NORMAL)
                                                                      {
                                                                          isSwitchState = true;
                                                                          SceneManager.Instance.SwitchStateWithRef(ContextEnum.SCENE_ROOM, MultiType.EVERYONE,
                                                                          MultiRole.GUEST, roomSetting, CurSelectRoom.Id);
                                                                      }
                                                                      else if (BattleMode == BattleMode.SCORE_BATTLE)
                                                                      {
                                                                          SceneManager.Instance.SwitchStateWithRef(ContextEnum.SCENE_ROOM_GSB, 
                                                                              MultiType.EVERYONE,
                                                                              MultiRole.GUEST, roomSetting, CurSelectRoom.Id);
                                                                      }
                                                                  }),
                                                                  message);
            }
            else if (userTeam != null && userTeam.UserMonsterList.Count > 0
                && currentUserStage != null && SF.Get<StageService>().CheckAlertKingBossTeamWarning(userTeam.UserMonsterList[0], currentUserStage))
            {
                AppData.MasterArea area = SF.Get<AreaService>().GetMasterArea(currentUserStage.AreaId);
                string message = GameDefine.MESSAGE_DIALOG_ALERT_KINGBOSS_TEAM;

                SceneManager.Instance.ShowCustomDialog(ContextEnum.DIALOG_KINGBOS_TEAM_WARNING,
                                                       DialogContext.CreateCallBacks((arg) =>
                                                                  {
                                                                      if (BattleMode == BattleMode.NORMAL)
                                                                      {
                                                                          isSwitchState = true;
                                                                          SceneManager.Instance.SwitchStateWithRef(ContextEnum.SCENE_ROOM, MultiType.EVERYONE,
                                                                          MultiRole.GUEST, roomSetting, CurSelectRoom.Id);
                                                                      }
                                                                      else if (BattleMode == BattleMode.SCORE_BATTLE)
                                                                      {
                                                                          SceneManager.Instance.SwitchStateWithRef(ContextEnum.SCENE_ROOM_GSB,
                                                                              MultiType.EVERYONE,
                                                                              MultiRole.GUEST, roomSetting, CurSelectRoom.Id);
                                                                      }
                                                                  }),
                                                                  string.Empty, message, GameDefine.MESSAGE_DIALOG_ALERT_KINGBOSS_TEAM_OK, GameDefine.MESSAGE_DIALOG_ALERT_KINGBOSS_TEAM_CANCEL);
            }
            else if (BattleMode == BattleMode.NORMAL)
            {
                isSwitchState = true;
                SceneManager.Instance.SwitchStateWithRef(ContextEnum.SCENE_ROOM, MultiType.EVERYONE, MultiRole.GUEST, roomSetting, CurSelectRoom.Id);
            }
            else if (BattleMode == BattleMode.SCORE_BATTLE)
            {
                SceneManager.Instance.SwitchStateWithRef(ContextEnum.SCENE_ROOM_GSB, MultiType.EVERYONE, MultiRole.GUEST, roomSetting, CurSelectRoom.Id);
            }
        }
    }

    /// <summary>
    /// Confirm callback of the rental dialog; the arguments are not read.
    /// </summary>
    public void OnEditTeam(params object[] args)
    {
        SceneManager.Instance.SwitchState(ContextEnum.SCENE_EDIT_TEAM_MONSTER);
    }

    /// <summary>
    /// Opens the detail view of the room's UserMonster as another player's monster.
    /// </summary>
    public void OnLeaderIconHold(BindingContext selectRoom)
    {
        CurSelectRoom = selectRoom.DataInstance as MultiData.RoomInfo;
        SceneManager.Instance.SwitchState(ContextEnum.SCENE_MONSTER_DETAIL, CurSelectRoom.UserMonster, MonsterDetailView.DetailType.OTHER, true);
    }

    /// <summary>
    /// Clears the old Search schedule and callback before SearchRoom registers new ones.
    /// </summary>
    public void OnRefreshClick()
    {
        StopSearch();
        Logger.Log("User click search room", string.Empty, string.Empty);
        SearchRoom();
    }

    /// <summary>
    /// Polling stops while the settings dialog is open, and OnSettingComplete restarts it.
    /// </summary>
    public void OnSettingCondition()
    {
        StopSearch();
        SceneManager.Instance.ShowCustomDialog(ContextEnum.DIALOG_MULTI_CONDITION_SETTING, DialogContext.CreateCallBacks(OnSettingComplete), roomSetting, false);
    }

    /// <summary>
    /// With no arguments, the previous roomSetting is kept. The search restarts either way.
    /// </summary>
    public void OnSettingComplete(params object[] args)
    {
        if (args != null && args.Length > 0)
        {
            roomSetting = args[0] as RoomSetting;
        }
        SearchRoom();
        HasSetting = GameUtil.IsCustomRoomSetting(roomSetting);
    }

    /// <summary>
    /// Marks HOME as the active footer button for this screen.
    /// </summary>
    protected override FooterButtonType ActiveFooterButton
    {
        get { return FooterButtonType.HOME; }
    }


    /// <summary>
    /// Ends the search on the frame after the countdown reaches zero or below. For example, 0.01
    /// left with a 0.016 frame gives -0.006, and the next frame takes the else branch. The check
    /// against -1 keeps an idle screen from repeating the end-of-search work.
    /// </summary>
    void Update()
    {
        if (timeOut > 0)
        {
            timeOut -= Time.deltaTime;
        }
        else if (timeOut != -1)
        {
            timeOut = -1;
            StopSearch();
            // NoRoom is raised only when nothing was found, which sends SetCreateRoomPos to its
            // 595 branch.
            if (RoomList.Count == 0)
            {
                NoRoom = true;
            }
            ShowSearching = false;
            SetCreateRoomPos();
        }
    }
    /// <summary>
    /// Clears whatever handlers MultiManager holds for socket open and search results, then cancels
    /// every pending Search invoke.
    /// </summary>
    public void StopSearch()
    {
        MultiManager._Instance.OnWebsoketOpen = null;
        MultiManager._Instance.OnSearchRoomCallback = null;
        CancelInvoke("Search");
    }

    /// <summary>
    /// Resets the search state and list so the next show starts empty.
    /// </summary>
    public override void BeforeHide()
    {
        base.BeforeHide();
        ShowSearching = false;
        NoRoom = false;
        StopSearch();
        RoomList.Clear();
        if (BattleMode == BattleMode.SCORE_BATTLE)
        {
            CancelInvoke("CheckKickGuild");
        }
        // When the player leaves without joining or editing, and only outside SCORE_BATTLE, the
        // pager's team is saved as the current team.
        if (!isSwitchState && BattleMode != BattleMode.SCORE_BATTLE)
        {
            teamService.SetCurrentTeam(scrControl.CurrentTeam.ToString());
        }
        // Set to true so that pager page events arriving while hidden are ignored by OnPageChange.
        isSwitchState = true;
    }

    /// <summary>
    /// Re-enables page-change handling and resyncs CurTeam and the pager with TeamService, since
    /// another screen may have changed the current team.
    /// </summary>
    public override void BeforeShow()
    {
        base.BeforeShow();
        if (this.BattleMode == BattleMode.SCORE_BATTLE)
        {
            // In SCORE_BATTLE, the back button routes through OnClickBack.
            OnBtnBackClick += OnClickBack;
        }
        isSwitchState = false;

        CurTeam = teamService.GetCurrentTeam();
        TeamIndex = int.Parse(CurTeam.Id);
        if (scrControl != null)
        {
            scrControl.MoveTo(TeamIndex);
        }
    }

    /// <summary>
    /// Stops the search again after hiding, clearing any callback set after BeforeHide ran.
    /// </summary>
    public override void AfterHide()
    {
        base.AfterHide();
        StopSearch();
    }

    /// <summary>
    /// Shows the quest limit.
    /// </summary>
    /// <param name="context">Context.</param>
    public void ShowQuestLimit(BindingContext context)
    {
        // A null cast, or a stage with no master data, passes null into the dialog arguments.
        MultiData.RoomInfo RI = context.DataInstance as MultiData.RoomInfo;
        AppData.MasterStage ms = SF.Get<StageService>().GetMasterStage(RI.StageId);
        SceneManager.Instance.ShowCustomDialog(ContextEnum.DIALOG_QUEST_CONDITION, null, ms, false);
    }

    /// <summary>
    /// Builds the page address from the server URL, the page id constant and the shared web
    /// parameters, then opens it in a web view dialog.
    /// </summary>
    public void OnHelperPointClick()
    {
        string url = string.Format("{0}/web/page?id={1}&{2}", SettingHelper.SERVER_URL, GameDefine.LIST_SUPPORT_HELPER_POINT_REWARD, SettingHelper.WebParam());
        SceneManager.Instance.ShowDialogWithoutHandle(ContextEnum.DIALOG_WEB_VIEW, null, HelpViewModel.WebStaticType.ListSupportHelperPointReward, url);
    }

    /// <summary>
    /// Maps FIRE and WATER to their texts. Every other attribute falls to the tree text.
    /// </summary>
    private string GetTextAttribute(AttributeTypeEnum type)
    {
        switch (type)
        {
            case AttributeTypeEnum.FIRE:
                return GameDefine.MESSAGE_FIRE_ATTRIBUTE;
            case AttributeTypeEnum.WATER:
                return GameDefine.MESSAGE_WATER_ATTRIBUTE;
            default:
                return GameDefine.MESSAGE_TREE_ATTRIBUTE;
        }
    }

    /// <summary>
    /// Three layouts. While searching with no verdict, the temporary entry shows at 560. When the
    /// search ended with rooms, the entry hides and the position is left as it is. Otherwise the
    /// entry shows at 595, for example after a timeout with an empty list.
    /// </summary>
    public void SetCreateRoomPos()
    {
        if (ShowSearching && !NoRoom)
        {           
            ShowTempCreateRoom = true;
            CreateRoom.localPosition = new Vector3(0, 560);
        }
        else if (!ShowSearching && !NoRoom)
        {
            ShowTempCreateRoom = false;
        }
        else
        {
            CreateRoom.localPosition = new Vector3(0, 595);
            ShowTempCreateRoom = true;
        }
    }

    /// <summary>
    /// Returns to the previous state.
    /// </summary>
    public void OnSwitchToSceneMultiGuest()
    {
        SceneManager.Instance.SwitchBackState();
    }

    /// <summary>
    /// Opens the create-room dialog with no callbacks.
    /// </summary>
    public void OnCreateRoomClick()
    {
        SceneManager.Instance.ShowCustomDialog(ContextEnum.DIALOG_CREATE_ROOM, null);
    }
    /// <summary>
    /// Closes the socket directly. The next Search tick then finds the service neither open nor
    /// connecting and reconnects.
    /// </summary>
    [Show]
    public void Disconnect()
    {
        MultiManager._Instance.Service.WebSocket.Close();
    }

    /// <summary>
    /// Back navigation used by SCORE_BATTLE. With both a season and a guild, it goes back with
    /// GetBackParams when those are non-null. Without a guild it goes to the no-guild scene, and
    /// with a guild but no season it goes to the guild top. The cancel sound plays in every case
    /// when a sound manager exists.
    /// </summary>
    public void OnClickBack()
    {
        AppData.MasterHeroesChallenge season = SF.Get<HeroesChallengeService>().GetCurrentSeason();
        AppData.UserGuild guild = SF.Get<GuildService>().GetMyGuildInData();
        if(season != null && guild != null)
        {
            object[] obj = GetBackParams();
            if (obj != null)
                SceneManager.Instance.SwitchBackState(GetBackParams());
            else
                SceneManager.Instance.SwitchBackState();
        }
        else if(guild == null)
        {
            SceneManager.Instance.SwitchState(ContextEnum.SCENE_NONE_GUILD);
        }
        else if(season == null)
        {
            SceneManager.Instance.SwitchState(ContextEnum.SCENE_GUILD_TOP);
        }

        if (SoundManager._Instance != null)
        {
            SoundManager._Instance.PlayCancel();
        }
    }

    /// <summary>
    /// Dialog callback that leaves the screen after the guild-kick message.
    /// </summary>
    public void OnClickOKKick(object[] args)
    {
        OnClickBack();
    }

    /// <summary>
    /// Runs every 3 seconds while shown in SCORE_BATTLE and repeats the checks OnThisRoomClick
    /// makes. Each failure shows a dialog that leads to OnClickBack and cancels further checks.
    /// </summary>
    public void CheckKickGuild()
    {
        if(Status == ContextStatus.SHOW)
        {
            AppData.UserGuild myGuild = SF.Get<GuildService>().GetMyGuildInData();
            if(myGuild == null)
            {
                SceneManager.Instance.ShowDialogWithoutHandle(ContextEnum.DIALOG_MESSAGE_HEROES_CHALLENGE
                    , DialogContext.CreateCallBacks((OnClickOKKick)), " ", GameDefine.HEROES_CHALLENGE_KICK_GUILD);
                CancelInvoke("CheckKickGuild");
                return;
            }
            ArenaSeasonTime time = SF.Get<HeroesChallengeService>().GetHeroesChallengeSeasonTime();
            if(time == ArenaSeasonTime.STATISTIC_TIME)
            {
                SceneManager.Instance.ShowForceMessageDialog(GameDefine.BLOCK_HEROES_CHALLENGE_STATISTIC_TITLE, GameDefine.BLOCK_HEROES_CHALLENGE_STATISTIC_MSG, (pass) =>
                {
                    OnClickBack();
                });
                CancelInvoke("CheckKickGuild");
                return;
            }

            AppData.UserArea whArea = SF.Get<HeroesChallengeService>().GetCurrentAreaInSeason();
            if (!string.IsNullOrEmpty(areaId))
            {
                if (whArea == null || whArea.MasterArea.Id != areaId)
                {
                    SceneManager.Instance.ShowForceMessageDialog(GameDefine.CHANGE_STAGE, " ", (pass) =>
                    {
                        OnClickBack();
                    });
                    CancelInvoke("CheckKickGuild");
                    return;
                }
            }
        }
    }

    /// <summary>
    /// True after leaving for a room or team edit and after hiding. BeforeShow resets it to false.
    /// It gates OnPageChange and the team write-back in BeforeHide.
    /// </summary>
    protected bool isSwitchState;

    /// <summary>
    /// Reads the new page from scrControl.CurrentTeam. An invalid team shows a dialog but still
    /// stays as CurTeam. A valid one re-evaluates the listed rooms.
    /// </summary>
    public virtual void OnPageChange(int a)
    {
        if (!isSwitchState)
        {
            int newTeam = scrControl.CurrentTeam;
            TeamIndex = newTeam;
            CurTeam = teamService.FindById(newTeam.ToString());
            BusinessResultData resultBusiness = teamService.IsValidTeam(CurTeam.Id);
            if (resultBusiness.result != BusinessResult.SUCCESS)
            {
                SceneManager.Instance.ShowMessageDialog(GameDefine.TITLE_VALIDATE_TEAM, GameDefine.CONTENT_VALIDATE_TEAM);
            }
            else
            {
                ReloadListRoom();
            }
        }
    }

    /// <summary>
    /// Marks the exit as a switch so BeforeHide does not save the team again, then saves the pager
    /// team and opens team editing on that team.
    /// </summary>
    public void OnClickEditTeam()
    {
        isSwitchState = true;
        teamService.SetCurrentTeam(scrControl.CurrentTeam.ToString());
        SceneManager.Instance.SwitchStateWithRef(ContextEnum.SCENE_EDIT_TEAM_SELECT_MONSTER, scrControl.CurrentTeam);
    }

    /// <summary>
    /// Re-checks each listed room's conditions against the new CurTeam. It then clears and re-adds
    /// the same rooms so the collection raises change events and the bound rows refresh, and
    /// finally hides the loading indicator.
    /// </summary>
    private void ReloadListRoom()
    {
        List<MultiData.RoomInfo> newRoomList = new List<MultiData.RoomInfo>();

        foreach(var item in RoomList)
        {
            item.ReloadCheckCondition(CurTeam);
            newRoomList.Add(item);
        }
        RoomList.Clear();
        for(int i = 0; i < newRoomList.Count; ++i)
        {
            RoomList.Add(newRoomList[i]);
        }
        SceneManager.Instance.HideLoading();
    }
    #endregion
}
