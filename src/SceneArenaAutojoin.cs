/*
 * Runs automatic arena matchmaking while shown. It polls the shared MultiManager for a room every
 * two seconds. A found room is joined as guest in team B slot 2; when the server reports a matched
 * enemy, this side creates the room as host, with a bot opponent if the match allows one. Update
 * counts down a 60-second search timeout and a host wait timeout, and on expiry either shows a
 * retry dialog or quits the room and searches again. Member events funnel through a queue, and
 * once two members report ready the host starts the battle. OnStartBattle then builds the monster
 * map and switches to the battle scene.
 */
using Battle;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using System.Linq;
using BattleProto;
using Gameprotobuf;
using Player = BattleProto.Player;

[BasicView]
public class SceneArenaAutojoin : SceneContext
{
    /// <summary>
    /// Serialized so the view has an initial value; SetShowInfo overwrites it with the player's
    /// formatted arena point when a season exists.
    /// </summary>
    [SerializeField] private string _descriptionText = string.Empty;

    private string _text;
    private string _searchInfo;
    private bool _showLoading;
    private bool _showButtonBack1vs1;
    private bool _enableButtonQuit;
    /// <summary>
    /// Filled by IsHaveEvent, trying the online season first and then the offline one; its Id is
    /// handed to the battle scene.
    /// </summary>
    private AppData.MasterArenaSeason currentGachiEvent;


    //Action log.
    ArenaMatchingAction arenaMatchingAction;
    // Matching Arena Services.
    ArenaService arenaService = SF.Get<ArenaService>();
    ArenaOfflineService arenaOfflineService= SF.Get<ArenaOfflineService>();
    /// <summary>
    /// Switched to PVP_GACHI_OFFLINE by getUserArenaSeason when only an offline season exists. It
    /// selects which service's bot config and PlayArena call are used, and nothing in this class
    /// sets it back.
    /// </summary>
    RoomType roomType = RoomType.PVP_GACHI;
    TeamService teamService = SF.Get<TeamService>();

    // Autojoin matching services.
    RoomSetting rs;
    /// <summary>
    /// True from StartSearch until StopSearch; Update counts the search timeout only while this is
    /// set.
    /// </summary>
    bool searching;
    /// <summary>
    /// Seconds left in the current search, reset to 60 by StartSearch; -1 marks the countdown as
    /// stopped, so its expiry branch in Update runs once.
    /// </summary>
    [SerializeField] float timeout;
    /// <summary>
    /// Set true only in AutoCreateRoom; only the host starts the battle from OnUpdateUsers, and the
    /// flag is passed on to the battle scene.
    /// </summary>
    bool isHost;
    /// <summary>
    /// While set, QueueUpdateMember queues member lists instead of handling them at once.
    /// </summary>
    bool executingUpdateMember;
    /// <summary>
    /// Pending member snapshots; OnUpdateUsers drains it before counting ready players.
    /// </summary>
    Queue<List<PlayerDto>> updateMemberQueue= new Queue<List<PlayerDto>>();
    /// <summary>
    /// Host-side wait after a room is created; Update checks it before the search timeout, so the
    /// two countdowns never run in the same frame.
    /// </summary>
    [SerializeField] bool waittingForGuest;
    /// <summary>
    /// Seconds the host waits for a guest, from AppData.GameSetting.RoomTimeOut; -1 disables the
    /// countdown, as with timeout.
    /// </summary>
    [SerializeField] float createRoomTimeout;

    // animation
    public Animator loadingIcon;

    // UI

    private AppData.UserArenaSeason currentUser;

    //bot.
    private AppData.MasterBotTeam masterBotTeam; 

    /// <summary>
    /// Maps each player's converted monster to that player's Id; rebuilt for every battle start and
    /// passed to the battle scene.
    /// </summary>
    private Dictionary<AppData.UserMonster, string> monsters;



    protected override FooterButtonType ActiveFooterButton {
        get {
            return FooterButtonType.HOME;
        }
    }

    /// <summary>
    /// Names reported as leaving, split by team in OnUserLeft; serialized so Unity keeps them as
    /// fields of the component.
    /// </summary>
    [SerializeField] List<string> quitTeamA = new List<string>();
    [SerializeField] List<string> quitTeamB = new List<string>();

    /// <summary>
    /// The header and footer modules stay hidden while this scene is shown.
    /// </summary>
    public override List<ContextEnum> HideModules()
    {
        return new List<ContextEnum>
        {
            ContextEnum.MODULE_HEADER,
            ContextEnum.MODULE_FOOTER
        };
    }

    /// <summary>
    /// This and the following properties store the value and then call NotifyProperty with the
    /// property name, so any view bound to that name refreshes.
    /// </summary>
    public string Text {
        get {
            return _text;
        }
        set {
            _text = value;
            NotifyProperty("Text", value);
        }
    }

    public string SearchInfo {
        get {
            return _searchInfo;
        }
        set {
            _searchInfo = value;
            NotifyProperty("SearchInfo", value);
        }
    }

    public bool ShowLoading {
        get {
            return _showLoading;
        }
        set {
            _showLoading = value;
            NotifyProperty("ShowLoading", value);
        }
    }

    public bool ShowButtonBack1vs1 {
        get {
            return _showButtonBack1vs1;
        }
        set {
            _showButtonBack1vs1 = value;
            NotifyProperty("ShowButtonBack1vs1", value);
        }
    }

    public bool EnableButtonQuit {
        get {
            return _enableButtonQuit;
        }
        set {
            _enableButtonQuit = value;
            NotifyProperty("EnableButtonQuit", value);
        }
    }

    public string DescriptionText
    {
        get
        {
            return _descriptionText;
        }
        set
        {
            _descriptionText = value;
            NotifyProperty("DescriptionText", value);
        }
    }

	/// <summary>
	/// Prepares the room setting, the description text, the bot team for the user's season and the
	/// matching log. SetShowInfo runs first because it loads currentUser and may switch roomType to
	/// offline; without it the log block below sees a null user and copies no stats.
	/// </summary>
	public override void PassParams(params object[] args) {
        // CreateRoom
        rs = new RoomSetting(string.Empty, null, false, false, 0, 999, "GACHI_PLAY_TIMES", null);
        SetShowInfo();

        var userSeason = getUserArenaSeason();

        TrainingArenaService trainingArenaService = SF.Get<TrainingArenaService>();
        // May return null. Search and StartSearch then leave both bot rules off, and
        // OnCreatedRoomBots only logs an error.
        masterBotTeam = trainingArenaService.GetMatchingBotTeamsArena(userSeason);

        // Any exception while copying the user's league, points, rank and streak is logged and
        // swallowed, so the scene still opens.
        try
        {
            // log action.
            arenaMatchingAction = new ArenaMatchingAction(); 
            if (currentUser != null)
            {
            arenaMatchingAction .UserLeague= currentUser.StatusLeague;
            arenaMatchingAction.ArenaPoint = currentUser.ArenaPoint;
            arenaMatchingAction.ArenaRank = currentUser.ArenaRank;
            arenaMatchingAction.WinContinues = currentUser.WinContinues;
                if (!string.IsNullOrEmpty(currentUser.Id))
                {
                    arenaMatchingAction.SeasonId = currentUser.Id;
                }
            }
         
        }
        catch (Exception)
        {
            Debug.LogError("arenaMatchingAction null");
        }
    }

    /// <summary>
    /// Sets the online arena background only for an online season. If no season is active,
    /// IsHaveEvent routes back to the gachi-mode scene and the UI reset below is skipped.
    /// </summary>
    public override void BeforeShow()
    {
        // Update background.
        if (currentUser != null && !currentUser.isOfflineSeason())
        {
        BackGround = arenaService.GetArenaBg();
        }
        base.BeforeShow();
        if (!IsHaveEvent())
            return;


        EnableButtonQuit = true;
        ShowLoading = true;
        isHost = false;
        // Starts the tip text cycle: text 1 now, text 2 after 7 seconds, text 3 after 13.
        ShowText1();
        // Clears the multiplayer manager's cache so nothing from an earlier room carries into this
        // search.
        MultiManager._Instance.ClearCache();
        
        SearchInfo = GameDefine.ARENA_SEARCH_MSG;
        loadingIcon.speed = 1;
    }

    /// <summary>
    /// Re-enables system dialogs, which OnStartBattle turns off for the battle transition. With no
    /// network it offers retry or cancel instead of starting a search.
    /// </summary>
    public override void AfterShow()
    {
        base.AfterShow();

        SceneManager.Instance.SkipShowSystemDialog = false;

        if (Application.internetReachability == NetworkReachability.NotReachable)
        {
            SceneManager.Instance.ShowCustomDialog(ContextEnum.DIALOG_CONFIRM_ARENA,
                DialogContext.CreateCallBacks(ReSearch, CancelSearchCallback),
                GameDefine.ARENA_SEARCH_NET_ERR_TITLE, GameDefine.ARENA_SEARCH_NET_ERR_MSG,
                GameDefine.BTN_RESEARCH, GameDefine.BTN_CANCELSEARCH_NET_ERR
            );
        }
        else
        {
            StartSearch();
        }
    }

    /// <summary>
    /// CancelInvoke with no arguments stops every pending Invoke on this component, including
    /// polling and the tip text cycle. The log gets its end time and is written; any failure is
    /// swallowed so hiding is not blocked.
    /// </summary>
    public override void BeforeHide()
    {
        base.BeforeHide();
        ShowLoading = false;
        StopSearch();
        CancelInvoke();

        // log time end search.
        try
        {
            if (arenaMatchingAction != null)
            {
                arenaMatchingAction.EntryFinishTime = TimeHelper.CurrentTimeStamp();

                ActionWriter.InitWithAction(arenaMatchingAction).Write();
            }
        }
        catch (Exception)
        {
        }
       
    }

    /// <summary>
    /// Reads AllowBotRule1 from the config of the service that matches roomType. It returns false
    /// when that service or its config is null, or for any other room type.
    /// </summary>
    private bool isActiveBootRule1()
    {
        if (roomType == RoomType.PVP_GACHI)
        {
            return arenaService != null && arenaService.ArenaConfig != null &&
               arenaService.ArenaConfig.AllowBotRule1;
        }
        else if (roomType == RoomType.PVP_GACHI_OFFLINE)
        {
            return arenaOfflineService != null && arenaOfflineService.ArenaConfig != null &&
               arenaOfflineService.ArenaConfig.AllowBotRule1;
        }

        return false;
    }

    /// <summary>
    /// Same lookup as isActiveBootRule1 but for AllowBotRule2.
    /// </summary>
    private bool isActiveBootRule2()
    {

        if (roomType == RoomType.PVP_GACHI)
        {

            return arenaService != null && arenaService.ArenaConfig != null &&
               arenaService.ArenaConfig.AllowBotRule2;
        }
        else if (roomType == RoomType.PVP_GACHI_OFFLINE)
        {
            return arenaOfflineService != null && arenaOfflineService.ArenaConfig != null &&
               arenaOfflineService.ArenaConfig.AllowBotRule2;
        }

        return false;
    }



    /// <summary>
    /// Tries the online season and falls back to the offline one. Finding only an offline season
    /// switches roomType as a side effect, so calling this also decides which services later steps
    /// use.
    /// </summary>
    public virtual  AppData.UserArenaSeason getUserArenaSeason()
    {
        var userSeason = arenaService.GetCurrentUserSeason(false);
        if (userSeason == null)
        {
            userSeason = arenaOfflineService.GetCurrentUserSeason();

            if (userSeason != null)
            {
                roomType = RoomType.PVP_GACHI_OFFLINE;
            }

        }
        return userSeason;
    }

    /// <summary>
    /// Reconnects, arms the 60-second timeout and schedules polling. The first poll normally waits
    /// 2 seconds. If a bot rule is on and the user has no battles yet or bot battles remaining, the
    /// wait is Random.Range(4, 10), an integer from 4 to 9 seconds. For example, TotalBattle 0 with
    /// rule 1 on might give a first poll at 7 s, then polls at 9 s, 11 s and so on.
    /// </summary>
    void StartSearch()
    {
        MultiManager._Instance.Connect(true, true);
        timeout = 60;
        searching = true;

        waittingForGuest = false;
        var invokeTime = 2;

        AppData.UserArenaSeason currentUserSeason = getUserArenaSeason();
        if (arenaService != null && masterBotTeam != null)
        {
            bool allowbotRule1 = isActiveBootRule1();
            bool allowbotRule2 = isActiveBootRule2();

            // check to get bot battle.
            if (allowbotRule1 ||allowbotRule2 )
            {
                if (currentUserSeason != null)
                {
                    if (currentUserSeason.TotalBattle == 0 || currentUserSeason.bot_battles_remaining > 0)
                    {
                        invokeTime = UnityEngine.Random.Range(4, 10);
                    }
                }
            }
        }

        // Search then repeats every 2 seconds until CancelInvoke("Search") runs in StopSearch,
        // IsHaveEvent or BeforeHide.
        InvokeRepeating("Search", invokeTime, 2);
    }

    /// <summary>
    /// Finds the current season, online first and then offline. With no season, or when
    /// ArenaService.CheckCurrentGachiTime(true) is negative, it looks for the previous gachi-mode
    /// scene (online, then offline) among forward refs, refreshes its arena title and auto-join
    /// selection, stops polling and returns false.
    /// </summary>
    bool IsHaveEvent()
    {
        ArenaService arenaService = SF.Get<ArenaService> ();
        currentGachiEvent = arenaService.GetCurrentSeason(false);
        
        if (currentGachiEvent == null)
        {
            currentGachiEvent = arenaOfflineService.GetCurrentSeason();

        }

        if (currentGachiEvent == null || arenaService.CheckCurrentGachiTime(true) < 0)
        {
            var prevGame = (SceneGachiViewModel)SceneManager.Instance.GetRefOfNull(ContextEnum.SCENE_GACHI_MODE, null, RefContextPositon.FORWARD);
            if (prevGame != null)
            {

                prevGame.CheckTittleArena(true);
                prevGame.OnSelectAutoJoin(true);
                CancelInvoke("Search");
            }
            else
            {
                prevGame = (SceneGachiViewModel)SceneManager.Instance.GetRefOfNull(ContextEnum.SCENE_GACHI_MODE_OFFLINE, null, RefContextPositon.FORWARD);
                if (prevGame != null)
                {

                    prevGame.CheckTittleArena(true);
                    prevGame.OnSelectAutoJoin(true);
                    CancelInvoke("Search");
                }
            }

            return false;
        }

        return true;
    }
       

    /// <summary>
    /// One polling tick. It stops if another scene has become current and returns if the season has
    /// ended. With an open or connecting socket it registers all room handlers and sends a search;
    /// otherwise it reconnects and resumes through OnReconnectOK. With no network it stops and
    /// offers a retry dialog.
    /// </summary>
    void Search()
    {
        if (SceneManager.Instance.CurrentState != null && SceneManager.Instance.CurrentState.ContextEnum != CurrentContextEnum)
        {
            StopSearch();
            return;
        }
        
        if (!IsHaveEvent())
            return;

        // A single page: page 1 of 1 total.
        int page = 1;
        int total = 1;

        if (Application.internetReachability != NetworkReachability.NotReachable)
        {
            if (MultiManager._Instance.Service != null && MultiManager._Instance.Service.IsOpenOrConnecting)
            {
                // Handlers are re-registered on every tick because StopSearch, OnJoinRoomFail and
                // RemoveAllEventListener clear some of them.
                MultiManager._Instance.OnMemberUpdateCallback = QueueUpdateMember;
                MultiManager._Instance.OnUserUpdateCustomData = OnMemberUpdateCustomData;
                MultiManager._Instance.OnChangeSlotCallback = OnMemberChangeSlot;
                MultiManager._Instance.OnMemberNameQuitCallback = OnUserLeft;
                MultiManager._Instance.OnStartGameCallback = OnStartBattle;
                MultiManager._Instance.OnCloseRoomCallback = OnCloseRoom;
                MultiManager._Instance.OnSearchRoomCallback = OnSearchRoomResult;
                MultiManager._Instance.OnExistMatchEnemyGachi = OnExistMatchEnemy;

                var team = teamService.GetCurrentTeam();

                bool allowbotRule1 = false;
                bool allowbotRule2 = false;

                if (arenaService != null && masterBotTeam != null)
                {
                    allowbotRule1 = isActiveBootRule1();
                    allowbotRule2 = isActiveBootRule2();
                }

                MultiManager._Instance.SearchRoomPvP(roomType, rs, true, team.UserMonsterList, page, total, allowBotRule1: allowbotRule1, allowBotRule2: allowbotRule2);

            }
            else
            {
                // When the socket opens, OnReconnectOK either restarts the search or reports no
                // result, depending on the time left.
                MultiManager._Instance.OnWebsoketOpen = OnReconnectOK;
                MultiManager._Instance.Connect(true, true);
            }
        }
        else
        {
            // Skipped while the retry dialog is already showing, so a second copy is not stacked
            // on top.
            if (!SceneManager.Instance.CheckShowingDialog(ContextEnum.DIALOG_CONFIRM_ARENA))
            {
                StopSearch();
                SceneManager.Instance.ShowCustomDialog(ContextEnum.DIALOG_CONFIRM_ARENA,
                    DialogContext.CreateCallBacks(ReSearch, CancelSearchCallback),
                    GameDefine.ARENA_SEARCH_NET_ERR_TITLE, GameDefine.ARENA_SEARCH_NET_ERR_MSG,
                    GameDefine.BTN_RESEARCH, GameDefine.BTN_CANCELSEARCH_NET_ERR
                );
            }
        }
    }

    /// <summary>
    /// Takes params so it fits the dialog callback signature; it restarts the whole search,
    /// including a fresh 60-second timeout.
    /// </summary>
    public void ReSearch(params object[] args)
    {
        StartSearch();
    }

    /// <summary>
    /// A room was found: polling stops, the quit button is disabled and the icon freezes while this
    /// side joins as guest.
    /// </summary>
    public void OnSearchRoomResult(ShownRoom room)
    {
        StopSearch();

        EnableButtonQuit = false;
        SearchInfo = GameDefine.ARENA_SEARCH_MATCHING_MSG;
        loadingIcon.speed = 0;

        OnExistTeamToJoin(room.RoomId);
    }
    
    /// <summary>
    /// Works only while not in a room (CurRoomMsg is null); once a room is joined the cancel
    /// request is ignored. It disables both countdowns, drops handlers and returns to the previous
    /// scene.
    /// </summary>
    public void OnCancel() {
        if (MultiManager._Instance.CurRoomMsg == null)
        {
            MultiManager._Instance.OnCloseRoomCallback = null;
            MultiManager._Instance.OnStartGameCallback = null;
            createRoomTimeout = -1;
            waittingForGuest = false;
            RemoveAllEventListener();

            StopSearch();
            SceneManager.Instance.SwitchBackState();
        }
    }

    /// <summary>
    /// The CANCEL result is recorded here and written when BeforeHide runs during the switch back.
    /// </summary>
    public void OnCancelClick()
    {
        if (arenaMatchingAction != null) // check null.
        {
            arenaMatchingAction.EntryResult = ArenaMatchingResult.CANCEL;
        }
        OnCancel();
    }

    public void CancelSearchCallback(params object[] args)
    {
        OnCancel();
    }

    /// <summary>
    /// Shown when the search timeout expires or a reconnect arrives with no time left; retry
    /// restarts the search and cancel leaves.
    /// </summary>
    [Show]
    public void OnNoResult()
    {
        SceneManager.Instance.ShowCustomDialog(ContextEnum.DIALOG_CONFIRM_ARENA,
            DialogContext.CreateCallBacks(ReSearch, CancelSearchCallback),
            GameDefine.AUTO_MATCHING_FAIL_TITLE_ARENA, GameDefine.AUTO_MATCHING_FAIL_MSG_ARENA,
           GameDefine.BTN_RESEARCH, GameDefine.BTN_CANCELSEARCH
       );
    }

    /// <summary>
    /// Joins the found room as guest. The join success and error handlers are registered first so
    /// the reply reaches this scene. Rank, class, league and the team damage limit are taken from
    /// the season.
    /// </summary>
    public void OnExistTeamToJoin(string roomId)
    {
        MultiManager._Instance.OnErrorCallBack = OnJoinRoomFail;
        MultiManager._Instance.OnAcceptRoomGachiCallback = OnJoinRoomOK;

        ArenaService arenaService = SF.Get<ArenaService>();
        var userSeason = getUserArenaSeason();
        if (userSeason == null)
        {
            userSeason = new AppData.UserArenaSeason
            {
                ArenaClass = ArenaClassType.C
            };
        }

        var userTeam = teamService.GetCurrentTeam();
        // The season falls back to class C when none is found.
        MultiManager._Instance.JoinRoomPvP(roomType, roomId, null, userTeam.UserMonsterList, false, true, 0, userSeason.ArenaRank, userSeason.ArenaClass.ToString(), userSeason.StatusLeague.ToString(), userTeam.LimitDameArena);
    }

    /// <summary>
    /// The error code is not inspected: any failure clears the join handlers, restores the
    /// searching UI and starts a fresh search.
    /// </summary>
    public void OnJoinRoomFail(uint errorCode)
    {
        MultiManager._Instance.OnErrorCallBack = null;
        MultiManager._Instance.OnAcceptRoomGachiCallback = null;

        EnableButtonQuit = true;
        SearchInfo = GameDefine.ARENA_SEARCH_MSG;
        loadingIcon.speed = 1;

        ReSearch();
    }

    /// <summary>
    /// The guest moves itself to slot 2 of team B; the resulting slot change arrives in
    /// OnMemberChangeSlot, which sends ready.
    /// </summary>
    public void OnJoinRoomOK(Gameprotobuf.AcceptRoomMsg msg)
    {
        MultiManager._Instance.OnErrorCallBack = null;
        MultiManager._Instance.OnAcceptRoomGachiCallback = null;

        MultiManager._Instance.ChangeSlot(MultiManager._Instance.Me.Id, 2, Gameprotobuf.PlayerTeam.TeamB);
    }

    /// <summary>
    /// Both countdowns run only while the scene is shown and use Time.deltaTime. With timeout at 60
    /// and frames of 0.02 s, about 3000 frames bring it to zero or below. The else-if then fires
    /// once, because it sets the value to -1 and that value fails both tests.
    /// </summary>
    private void Update() {
        if (Status == ContextStatus.SHOW)
        {
            if (waittingForGuest)
            {
                if (createRoomTimeout > 0)
                {
                    createRoomTimeout -= Time.deltaTime;
                }
                else if (createRoomTimeout != -1)
                {
                    // The host gave up on a guest: it leaves the room, searches again and restores
                    // the searching UI.
                    waittingForGuest = false;
                    createRoomTimeout = -1;

                    MultiManager._Instance.QuitRoom();

                    ReSearch();

                    EnableButtonQuit = true;
                    SearchInfo = GameDefine.ARENA_SEARCH_MSG;
                    loadingIcon.speed = 1;
                }
            }
            else if (searching)
            {
                if (timeout > 0)
                {
                    timeout -= Time.deltaTime;
                }
                else if (timeout != -1)
                {
                    // Set to -1 before anything else so the no-result dialog and log update happen
                    // only once.
                    timeout = -1;
                    StopSearch();
                    OnNoResult();

                    if (arenaMatchingAction != null)
                    {
                        arenaMatchingAction.NumTimeout++;
                        arenaMatchingAction.EntryResult = ArenaMatchingResult.TIME_OUT;
                    }
                }
            }
        }
    }

    /// <summary>
    /// Host path. A match with AllowBot routes the room-created reply to the bot handler and flags
    /// the log as a bot match; otherwise the normal handler waits for a human guest. The room is
    /// named after the player's nickname and carries rank, class, league and damage limit, with the
    /// season falling back to class C.
    /// </summary>
    [Show]
    public void AutoCreateRoom(ExistMatchEnemyGachiMsg existMatchEnemy)
    {

        ArenaService arenaService = SF.Get<ArenaService>();
        var userSeason = getUserArenaSeason();
        if (userSeason == null)
        {
            userSeason = new AppData.UserArenaSeason
            {
                ArenaClass = ArenaClassType.C
            };
        }

        isHost = true;
        if(existMatchEnemy != null && existMatchEnemy.AllowBot)
        {
            MultiManager._Instance.OnAcceptRoomGachiCallback = OnCreatedRoomBots;
            if (arenaMatchingAction != null)
            {
                arenaMatchingAction.isBot = true;
            }
        }
        else
        {
            MultiManager._Instance.OnAcceptRoomGachiCallback = OnCreatedRoom;
            if (arenaMatchingAction != null)
            {
                arenaMatchingAction.isBot = false;
            }
        }

        var team = SF.Get<TeamService>().GetCurrentTeam();
        
        MultiManager._Instance.CreateRoomPvP(roomType, MultiManager._Instance.Me.Nickname, null, team.UserMonsterList, 1, 1, false, false, 0,
            userSeason.ArenaRank, userSeason.ArenaClass.ToString(), statusLeague: userSeason.StatusLeague.ToString(), arenaDameFactor: team.LimitDameArena);
    }

    /// <summary>
    /// Starts the host wait countdown, clears the accept and match handlers, lets the room be found
    /// through AllowSearch(true) and seats this player in slot 1.
    /// </summary>
    public void OnCreatedRoom(Gameprotobuf.AcceptRoomMsg msg)
    {
        waittingForGuest = true;
        createRoomTimeout = AppData.GameSetting.RoomTimeOut;

        MultiManager._Instance.OnAcceptRoomGachiCallback = null;
        MultiManager._Instance.OnExistMatch = null;

        MultiManager._Instance.AllowSearch(true);
        MultiManager._Instance.SelectSlot1();
    }
    /// <summary>
    /// The bot room is not opened to searches. The bot player is built from masterBotTeam and added
    /// to the room, monsters 0, 1 and 2 are selected, and the battle starts at once. OnStartBattle
    /// then clears the wait countdown set here.
    /// </summary>
    public void OnCreatedRoomBots(Gameprotobuf.AcceptRoomMsg msg)
    {
        waittingForGuest = true;
        createRoomTimeout = AppData.GameSetting.RoomTimeOut;

        MultiManager._Instance.OnAcceptRoomGachiCallback = null;
        MultiManager._Instance.OnExistMatch = null;

        MultiManager._Instance.SelectSlot1();

        if (masterBotTeam != null)
        {
            TrainingArenaService service = SF.Get<TrainingArenaService>();
            Player player = service.GeneratePlayer(masterBotTeam, true);
            MultiManager._Instance.GetBotArenaTraning(player);
            MultiManager._Instance.UpdateBotPvP();
            MultiManager._Instance.SendTime(900);
            MultiManager._Instance.UserSelectMonster(MultiManager._Instance.Me.Id, new List<int> {0, 1, 2});
            MultiManager._Instance.ClearBots();
            
            MultiManager._Instance.StartBattle(-1);

        }
        else
        {
            // With no bot team the room stays open, so the host wait countdown later quits it and
            // searches again.
            Debug.LogError("cap cuu cap cuu khong tim duoc bots sao danh");
        }
    }

    /// <summary>
    /// Cancels polling, clears the search, match and accept handlers and disables the search
    /// timeout. Member, slot and start handlers stay set so events from a joined room still arrive.
    /// </summary>
    [Show]
    public void StopSearch()
    {
        CancelInvoke("Search");
        MultiManager._Instance.OnSearchRoomCallback = null;
        MultiManager._Instance.OnExistMatch = null;
        MultiManager._Instance.OnAcceptRoomGachiCallback = null;
        searching = false;
        timeout = -1;
    }

    /// <summary>
    /// The server paired this player with an enemy, so this side stops searching and creates the
    /// room as host.
    /// </summary>
    [Show]
    public void OnExistMatchEnemy(ExistMatchEnemyGachiMsg existMatchEnemy)
    {
        StopSearch();

        AutoCreateRoom(existMatchEnemy);
        EnableButtonQuit = false;
        SearchInfo = GameDefine.ARENA_SEARCH_MATCHING_MSG;
        loadingIcon.speed = 0;
    }

    /// <summary>
    /// Entry point for every member change event.
    /// </summary>
    void QueueUpdateMember(List<PlayerDto> players)
    {
        if (!executingUpdateMember)
        {
            OnUpdateUsers(players);
        }
        else
        {
            updateMemberQueue.Enqueue(players);
        }
    }

    /// <summary>
    /// Recurses on queued snapshots until the queue is empty. The ready count always comes from
    /// MultiManager.RoomMembers rather than the list passed in. For example, host ready plus guest
    /// ready gives 2, so the host starts the battle.
    /// </summary>
    public void OnUpdateUsers(List<PlayerDto> players)
    {

        if (updateMemberQueue.Count > 0)
        {
            OnUpdateUsers(updateMemberQueue.Dequeue());
            return;
        }

        executingUpdateMember = false;
        
        int countTeam = GetReadyCount(MultiManager._Instance.RoomMembers);

        if (isHost && countTeam >= 2)
        {
            MultiManager._Instance.StartBattle(-1);
        }
    }



    /// <summary>
    /// Each member's CustomData is deserialized to read its ready flag; for example two members
    /// with one ready gives 1.
    /// </summary>
    public int GetReadyCount(List<PlayerDto> team)
    {
        int readyCount = 0;
        for (int i = 0; i < team.Count; ++i)
        {

            PlayerData playerData = PlayerData.Deserialize(team[i].CustomData);
            if (playerData.IsReady)
                readyCount++;
        }
        return readyCount;
    }

    /// <summary>
    /// Any team other than TeamA is recorded under quitTeamB.
    /// </summary>
    public void OnUserLeft(PlayerTeam team, string userName)
    {
        if (team == PlayerTeam.TeamA)
        {
            quitTeamA.Add(userName);
        }
        else
        {
            quitTeamB.Add(userName);
        }
    }

    /// <summary>
    /// A closed room sends this player back to searching with a fresh timeout.
    /// </summary>
    public void OnCloseRoom()
    {
        ReSearch();
     
    }

    /// <summary>
    /// Clears the host wait, suppresses system dialogs for the transition and drops room handlers
    /// before building battle data.
    /// </summary>
    public void OnStartBattle()
    {
        createRoomTimeout = -1;
        waittingForGuest = false;
        
        SceneManager.Instance.SkipShowSystemDialog = true;
        MultiManager._Instance.ClearQuitRoomCache(false);
        RemoveAllEventListener();

        monsters = new Dictionary<AppData.UserMonster, string>();

        // Sorting by slot ascending (slots 2, 1 become 1, 2) keeps the monster map and the player
        // list in seat order.
        MultiManager._Instance.RoomMembers.Sort((x, y) => Comparer<uint>.Default.Compare(x.Slot, y.Slot));
        AddMonster(MultiManager._Instance.RoomMembers);

        List<PlayerDto> players = new List<PlayerDto>(MultiManager._Instance.RoomMembers);
        // If the opponent has already gone, this player quits and searches again, but not while a
        // message dialog is showing.
        if (players.Count <= 1)
        {
            if (!SceneManager.Instance.CheckShowingDialog(ContextEnum.DIALOG_MESSAGE))
            {
                MultiManager._Instance.QuitRoom();
                ReSearch();
            }

            return;
        }

        AppData.UserAchievementWrapper.Instance().TotalGachiProMode++;

        string roomId = string.Empty;
        if (MultiManager._Instance.CurRoomMsg != null && MultiManager._Instance.CurRoomMsg.Room != null)
        {
            roomId = MultiManager._Instance.CurRoomMsg.Room.Id;
        }
        // The battle is reported to the service matching the room type, with the room Id or an
        // empty string when no room message exists.
        if (roomType == RoomType.PVP_GACHI)
        {
            SF.Get<ArenaService>().PlayArena(0, roomId);
        }
        else
        {
            SF.Get<ArenaOfflineService>().PlayArena(0, roomId);
        }

        try
        {
            // Arena matching.
            if(arenaMatchingAction != null)
            {
                arenaMatchingAction.EntryResult = ArenaMatchingResult.SUCCESS;
                arenaMatchingAction.RoomId = roomId;
                // The last member whose Id differs from the log's user is recorded as the
                // opponent, and isPlayOff is set if any such member is in PLAYOFF.
                foreach (var item in players)
                {
                    if (!string.IsNullOrEmpty(item.Id) && item.Id != arenaMatchingAction.UserId)
                    {
                        arenaMatchingAction.UserMacthId = item.Id;

                        // Check player is playoff
                        if (!string.IsNullOrEmpty(item.StatusLeague))
                        {
                            if (item.StatusLeague == ArenaLeagueTypeEnum.PLAYOFF.ToString())
                            {
                                arenaMatchingAction.isPlayOff = true;
                            }
                        }
                    }
                }

            }
        }
        catch (System.Exception)
        {
        }

        // currentGachiEvent comes from the last IsHaveEvent call in BeforeShow or Search.
        SceneManager.Instance.SwitchState(ContextEnum.SCENE_BATTLE, Battle.BattleType.PVP, 
            isHost, monsters, players, true, currentGachiEvent.Id);
    }

    /// <summary>
    /// Null players are skipped; each monster in a player's custom data is converted to the app
    /// model and keyed to that player's Id.
    /// </summary>
    public void AddMonster(List<PlayerDto> team)
    {
        foreach (var player in team)
        {
            if (player != null)
            {
                PlayerData playerData = PlayerData.Deserialize(player.CustomData);
                for (int i = 0; i < playerData.ListUserMonster.Count; i++)
                {
                    UserMonster pulicMonster = playerData.ListUserMonster[i];
                    AppData.UserMonster monster = LanbetoProtoBufUltis.ConvertUserMonster(pulicMonster);
                    monsters.Add(monster, player.Id);
                }
            }
        }
    }

    /// <summary>
    /// Detaches this scene's search, match, member, start and close-room handlers from the shared
    /// multiplayer manager.
    /// </summary>
    private void RemoveAllEventListener()
    {
        MultiManager._Instance.OnSearchRoomCallback = null;
        MultiManager._Instance.OnExistMatchEnemyGachi = null;
        MultiManager._Instance.OnMemberUpdateCallback = null;
        MultiManager._Instance.OnMemberQuitCallback = null;
        MultiManager._Instance.OnStartGameCallback = null;
        MultiManager._Instance.OnCloseRoomCallback = null;
        MultiManager._Instance.OnCloseRoomCallback = null;
    }

    void ShowText1()
    {
        Text = GameDefine.PVP_AUTOJOIN_TEXT1;
        Invoke("ShowText2", 7);
    }

    void ShowText2()
    {
        Text = GameDefine.PVP_AUTOJOIN_TEXT2;
        Invoke("ShowText3", 6);
    }

    void ShowText3()
    {
        Text = GameDefine.PVP_AUTOJOIN_TEXT3;
    }

    /// <summary>
    /// Updates the moving member's slot and team and writes the element back into the list, so the
    /// change holds even if PlayerDto is a value type. Once this player has a slot above 0 it sends
    /// ready. A recount is then queued.
    /// </summary>
    public void OnMemberChangeSlot(Gameprotobuf.ChangeSlotMsg msg)
    {
        for (int i = 0; i < MultiManager._Instance.RoomMembers.Count; i++)
        {
            PlayerDto p = MultiManager._Instance.RoomMembers[i];
            if (p.Id == msg.UserId)
            {
                p.Slot = msg.Slot;
                p.Team = msg.Team;

                MultiManager._Instance.RoomMembers[i] = p;
                PlayerDto myDto = MultiManager._Instance.GetMyPlayerDto();
                if (myDto != null && myDto.Slot > 0)
                    MultiManager._Instance.SendReady(true);
            }
        }
        QueueUpdateMember(MultiManager._Instance.RoomMembers);
    }

    /// <summary>
    /// A changed custom data entry may flip a ready flag, so the ready count is re-checked.
    /// </summary>
    public void OnMemberUpdateCustomData(Gameprotobuf.UserCustomDataMsg msg)
    {
        QueueUpdateMember(MultiManager._Instance.RoomMembers);
    }

    /// <summary>
    /// Restores the searching UI. With time left it detaches itself from the socket-open event and
    /// restarts the search; otherwise it reports no result.
    /// </summary>
    public void OnReconnectOK()
    {
        EnableButtonQuit = true;
        SearchInfo = GameDefine.ARENA_SEARCH_MSG;
        loadingIcon.speed = 1;

        if (timeout > 0)
        {
            MultiManager._Instance.OnWebsoketOpen = null;
            StartSearch();
        }
        else
        {
            StopSearch();
            OnNoResult();
        }

    }
    /// <summary>
    /// Loads the season into currentUser, which PassParams and BeforeShow rely on. The description
    /// is formatted with the score from the matching service's CalcArenaPoint(currentUser, 0), and
    /// left unchanged when no season exists.
    /// </summary>
    public void SetShowInfo()
    {
        currentUser = getUserArenaSeason();

       
        if(currentUser != null)
        {
            if (currentUser.isOfflineSeason())
            {

                int myScore = arenaOfflineService.CalcArenaPoint(currentUser, 0);
                DescriptionText = string.Format(GameDefine.AUTOJOIN_INFO_TEXT_NONE_ITEM, myScore);
            }
            else
            {

                int myScore = arenaService.CalcArenaPoint(currentUser, 0);
                DescriptionText = string.Format(GameDefine.AUTOJOIN_INFO_TEXT_NONE_ITEM, myScore);
            }
        }
        

    }
    /// <summary>
    /// The scene slides out to the left by MOVE_DISTANCE.
    /// </summary>
    public override Vector3 HideAnchorPosition()
    {
        return new Vector3(-MOVE_DISTANCE, 0, 0);
    }


    /// <summary>
    /// On regaining focus while shown, a closed or missing socket stops the search and offers the
    /// network retry dialog.
    /// </summary>
    private void OnApplicationFocus(bool focus)
    {
        if (Status == ContextStatus.SHOW && focus)
        {
            if (MultiManager._Instance.Service == null || MultiManager._Instance.Service.IsOpen == false)
            {
                StopSearch();
                SceneManager.Instance.ShowCustomDialog(ContextEnum.DIALOG_CONFIRM_ARENA,
                    DialogContext.CreateCallBacks(ReSearch, CancelSearchCallback),
                    GameDefine.ARENA_SEARCH_NET_ERR_TITLE, GameDefine.ARENA_SEARCH_NET_ERR_MSG,
                    GameDefine.BTN_RESEARCH, GameDefine.BTN_CANCELSEARCH_NET_ERR
                );
            }
        }
    }


}
