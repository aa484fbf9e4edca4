/*
 * Wraps the multiplayer websocket service in a singleton that tracks the current room, its members
 * and its bot players, and relays server events to the screens. Connect creates the service once
 * and wires each server message to a handler. Each handler updates curRoomMsg and roomMembers,
 * then fires the matching Action property and the dispatcher listeners. Disconnect(true) or
 * ResetAllCallback drop the service, so the next Connect builds and wires a new one. The join,
 * create and search methods pack the local user's monsters and profile into serialized PlayerData
 * bytes and send them. Room invites from scanned codes or links are parsed, gated by mission
 * progress, and either cached for CheckStart or acted on at once.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;
using System.Text;
using System.Linq;
using System.Text.RegularExpressions;
using BattleProto;
using Gameprotobuf;
using BriteLix;
using Battle;
using WebSocketSharp;
using Firebase.Messaging;
using Player = BattleProto.Player;
using MasterStage = AppData.MasterStage;
using MasterArenaSeason = AppData.MasterArenaSeason;
using MasterArenaSeasonOffline = AppData.MasterArenaSeasonOffline;

#region OPERATION

public class MultiManager : Singleton<MultiManager> {
    #region VAR

    /// <summary>
    /// Point-type tags sent with a point value. LV goes with the leader monster's level in multi
    /// rooms. WPT goes with TotalEvraRioPlayTimes in ordinary PvP, and GPT replaces WPT for
    /// PVP_GACHI and PVP_GACHI_OFFLINE.
    /// </summary>
    public const string POINT_TYPE_LV = "LV";
    public const string POINT_TYPE_WPT = "EVRARIO_PLAY_TIMES";
    public const string POINT_TYPE_GPT = "GACHI_PLAY_TIMES";

    private TeamService teamService;
    private AchievementService achievementService;
    private UserShougouService userShougou;
    private MultiService service;

    /// <summary>
    /// Last room accepted through OnAcceptJoinRoom. The reconnect, bot and slot-limit helpers read
    /// its Room, and QuitRoom, ClearCache and ResetAllCallback set it back to null.
    /// </summary>
    private AcceptRoomMsg curRoomMsg;
    private ObserverAcceptRoomMsg curObserverRoomMsg;
    /// <summary>
    /// Local copy of the room's members. Accept, quit and player-info events replace the whole
    /// list, while custom-data updates patch single entries in place.
    /// </summary>
    private List<PlayerDto> roomMembers = new List<PlayerDto>();
    /// <summary>
    /// Set by KeepConnection, cleared by Reconnect, and readable through IsKeepConnection.
    /// </summary>
    bool keepConnection;
    bool isContinue;
    /// <summary>
    /// Gates the verbose log lines in the handlers; it starts false and nothing in this class
    /// changes it.
    /// </summary>
    bool enableLog;
    //cache
    List<GameTalkMsg> gameTalkCache = new List<GameTalkMsg>();
    /// <summary>
    /// Each cache records its kind of message only while its enable flag is true. The Get...Message
    /// readers return a copy, empty the cache and turn the flag off. The join and create methods
    /// turn the chat and quit flags back on, so buffering resumes with each new room.
    /// </summary>
    bool enableGameTalkCache = true;
    List<QuitRoomMsg> quitRoomCache = new List<QuitRoomMsg>();
    /// <summary>
    /// Start-game events are stored as null entries, so only the number that arrived is recorded.
    /// </summary>
    List<object> startGameCache = new List<object>();
    bool enableQuitRoomCache = true;
    bool enableStartGameCache = true;

    // state listener
    public Dispatcher dispatcher = new Dispatcher();

    //Multi-bots
    bool fetchingBotData;
    /// <summary>
    /// tmpBots holds bots staged by the bot callbacks. bots holds the ones published in the room's
    /// custom data and is what GetBots converts. fetchingBotData, declared above, is true while
    /// CreateBots waits for a fetch.
    /// </summary>
    List<Player> tmpBots = new List<Player>();
    List<Player> bots = new List<Player>();

    /// <summary>
    /// Sent with each PvP search and switched off after the first auto-match search, so only that
    /// first auto-match request carries true.
    /// </summary>
    bool firstTimesMatching = true;

    public bool canSynrou = true;

    /// <summary>
    /// Room invite received while the app was on a startup scene; CheckStart acts on it once both
    /// fields are set.
    /// </summary>
    private RoomSetting cachedRoomSetting;
    private MultiData.RoomInfo cachedRoomInfo;
    #endregion

    #region GETTER SETTER

    /// <summary>
    /// Resolved from the service locator on first use and then reused. UserShougou follows the same
    /// pattern, while UserCommonService looks its service up on every access.
    /// </summary>
    public TeamService TeamService {
        get {
            if (teamService == null) {
                teamService = SF.Get<TeamService>();
            }
            return teamService;
        }
    }

    public UserShougouService UserShougou {
        get {
            if (userShougou == null) {
                userShougou = SF.Get<UserShougouService>();
            }
            return userShougou;
        }
    }

    public UserInfoCommonService UserCommonService {
        get {
            return SF.Get<UserInfoCommonService>();
        }
    }

    public MultiService Service {
        get { 
            return service;
        }
        private set { 
            service = value;
        }
    }

    /// <summary>
    /// Static access to the shared singleton instance; the invite handlers use it to reach room
    /// state and to store invite data.
    /// </summary>
    public static MultiManager _Instance {
        get {
            return Singleton<MultiManager>.mInstance;
        }

        set {
            Singleton<MultiManager>.mInstance = value;
        }
    }

    /// <summary>
    /// False before the first Connect and after the service has been dropped; true while the socket
    /// is open or still connecting.
    /// </summary>
    public bool IsConnected {
        get {
            return service != null && service.IsOpenOrConnecting;
        }
    }

    public AcceptRoomMsg CurRoomMsg {
        get {
            return curRoomMsg;
        }

        set {
            curRoomMsg = value;
        }
    }

    public ObserverAcceptRoomMsg CurObserverRoomMsg {
        get {
            return curObserverRoomMsg;
        }

        set {
            curObserverRoomMsg = value;
        }
    }

    public List<PlayerDto> RoomMembers {
        get {
            if (roomMembers == null) {
                return null;
            }
            return roomMembers;
        }
    }

    public bool IsKeepConnection {
        get {
            return keepConnection;
        }

        set {
            keepConnection = value;
        }
    }

    public bool IsContinue {
        get {
            return isContinue;
        }

        set {
            isContinue = value;
        }
    }

    /// <summary>
    /// Asks the arena service on every read instead of caching a season.
    /// </summary>
    public MasterArenaSeason CurrentArenaSeason {
        get {
            return SF.Get<ArenaService>().GetCurrentSeason(false);
        }
    }

    /// <summary>
    /// Hooks set by the active screen, each invoked from the matching service handler wired in
    /// Connect. Disconnect(true) and ResetAllCallback set most of them back to null.
    /// </summary>
    public Action OnStartGameCallback {
        get;
        set;
    }

    public Action<ShownRoom> OnSearchRoomCallback {
        get;
        set;
    }

    public Action<ShownRoom> OnObserverSearchRoomCallback
    {
        get;
        set;
    }

    public Action<GameTalkMsg> OnGameTalkCallback {
        get;
        set;
    }

    public Action<List<PlayerDto>> OnMemberUpdateCallback {
        get;
        set;
    }

    public Action<string> OnDisconnectCallback {
        get;
        set;
    }

    public Action<List<PlayerDto>> OnQuitCallback {
        get;
        set;
    }

    public Action OnCloseRoomCallback {
        get;
        set;
    }

    public Action<uint> OnErrorCallBack {
        get;
        set;
    }

    public Action OnWebsocketClose {
        get;
        set;
    }

    public Action OnWebsoketOpen {
        get;
        set;
    }

    public Action<string> OnMemberQuitCallback {
        get;
        set;
    }

    public Action<PlayerTeam, string> OnMemberNameQuitCallback {
        get;
        set;
    }

    public Action<ChangeSlotMsg> OnChangeSlotCallback {
        get;
        set;
    }

    public Action<KickRoomMsg> OnKickCallback {
        get;
        set;
    }

    public Action<BlockJoinMsg> OnBlockJoinCallback {
        get;
        set;
    }

    public Action OnUnBlockJoinCallback {
        get;
        set;
    }

    public Action<List<TeamInfo>> OnServerUpdateTeamCallback {
        get;
        set;
    }

    public Action<ChangeMaxPlayer> OnChangeMaxPlayerCallback {
        get;
        set;
    }

    public Action<Gameprotobuf.UserCustomDataMsg> OnUserUpdateCustomData {
        get;
        set;
    }

    public Action<TeamOkMsg> OnTeamOKCallback {
        get;
        set;
    }

    public Action<List<PlayerDto>> OnGetPlayerInfos {
        get;
        set;
    }

    public Action<string> OnChangeMaster {
        get;
        set;
    }

    public Action<int> OnUpdateTime {
        get;
        set;
    }

    public Action OnAcceptRoomCallback {
        get;
        set;
    }

    public Action<AcceptRoomMsg> OnAcceptRoomGachiCallback {
        get;
        set;
    }

    public Action OnObserverAcceptRoomCallback {
        get;
        set;
    }

    public Action OnExistMatch {
        get;
        set;
    }

    public Action OnSearchRoomNoResult {
        get;
        set;
    }

    public Action OnObserverSearchRoomNoResult {
        get;
        set;
    }

    public Action<ExistMatchEnemyGachiMsg> OnExistMatchEnemyGachi {
        get;
        set;
    }

    public Action OnQuitAndJoinGachi {
        get;
        set;
    }

    public Action OnGotoMatching {
        get;
        set;
    }

    public Action<AcceptBattleResultGachiMsg> OnAcceptBattleResultGachi {
        get;
        set;
    }

    public Action<string> OnEndGachiCallback {
        get;
        set;
    }

    public Action<RoomCustomDataMsg> UpdateRoomCustomData
    {
        get;
        set;
    }

    public Action OnAppError
    {
        get;
        set;
    }

    /// <summary>
    /// Counts staged bots in tmpBots, not the bots already published to the room.
    /// </summary>
    public int BotCount {
        get {
            if (tmpBots != null) {
                return tmpBots.Count;
            }
            return 0;
        }
    }

    /// <summary>
    /// Reads the stored user record on every access; several methods read it more than once per
    /// call.
    /// </summary>
    public AppData.UserInfo Me {
        get {
            return CRUDFactory.GetCRUDByModel<AppData.UserInfo>().FindOne();
        }
    }

    /// <summary>
    /// The service is cached on first use, but the achievement record is fetched on each read, so
    /// play and win counts are current.
    /// </summary>
    public AppData.UserAchievementWrapper MyAchievement {
        get {
            if (achievementService == null) {
                achievementService = SF.Get<AchievementService>();
            }
            return achievementService.FindOne();
        }
    }

    /// <summary>
    /// Finds the local user's member entry by matching Me.Id. Returns null when the list is empty
    /// or the user is not in it. SendReady relies on this to find the custom data to edit.
    /// </summary>
    public Gameprotobuf.PlayerDto GetMyPlayerDto() {
        if (RoomMembers == null || RoomMembers.Count == 0) {
            return null;
        }
        foreach (Gameprotobuf.PlayerDto player in RoomMembers) {
            if (player.Id == Me.Id) {
                return player;
            }
        }
        return null;
    }

    #endregion

    #region CONNECTION

    /// <summary>
    /// Resets room state and the three message caches. The cache enable flags, the callbacks and
    /// the connection are left as they are.
    /// </summary>
    public void ClearCache() {
        roomMembers.Clear();
        curRoomMsg = null;
        quitRoomCache.Clear();
        gameTalkCache.Clear();
        startGameCache.Clear();
    }

    /// <summary>
    /// Builds the service and wires its handlers only when none exists, so handlers are attached
    /// once per service instance. Every call then closes any open or connecting socket before
    /// opening a new one. Calling it while in a room therefore drops the current connection.
    /// </summary>
    public void Connect(bool connectAsync = false, bool forceNewConnection = false) {
        if (service == null) {
            service = new MultiService();
            // Open and close events go to the single hook first and then to each dispatcher
            // listener.
            service.OnWebsoketOpen = () => {
                if (OnWebsoketOpen != null) {
                    OnWebsoketOpen();
                }
                dispatcher.listeners.ForEach(l => l.OnNetworkOpen.Exec());
            };
            service.OnWebsocketClose = () => {
                if (OnWebsocketClose != null) {
                    OnWebsocketClose();
                }
                dispatcher.listeners.ForEach(l => l.OnNetworkClose.Exec());
            };

            service.OnAppErrorCallBack = args =>
            {
                if (OnAppError != null)
                {
                    OnAppError();
                }
            };

            // The decoded accept message is handed to OnAcceptJoinRoom, which stores it and
            // notifies listeners.
            service.OnAcceptCallBack = res => {
                OnAcceptJoinRoom(res.acceptRoomMsgObj);
                if (enableLog) {
                    Logger.Log("Accept join room");
                }
            };
            service.OnObserverAcceptRoomCallBack = res => {
                OnObserverAcceptRoom(res.observerAcceptRoomMsg);
                if (enableLog) {
                    Logger.Log("Observer accept join room");
                }
            };
            // A quit message carries the remaining member list. It replaces roomMembers and is
            // assigned to the current room as well, so both refer to the same list. Listeners then
            // receive the new list, the leaving user's id, and their team and name.
            service.OnQuitRoomCallBack = res => {
                QuitRoomMsg quitRoomMsg = res.quitRoomMsgObj;
                if (quitRoomMsg != null) {
                    roomMembers = quitRoomMsg.Members;
                    if (curRoomMsg != null) {
                        curRoomMsg.Members = roomMembers;
                    }
                    OnQuitCallback.Exec(quitRoomMsg.Members);
                    OnMemberQuitCallback.Exec(quitRoomMsg.UserId);
                    dispatcher.listeners.ForEach(l => l.OnQuit.Exec(quitRoomMsg.UserId));
                    OnMemberNameQuitCallback.Exec(quitRoomMsg.UserTeam, quitRoomMsg.UserName);

                    if (enableLog) {
                        Logger.LogWarningFormat(gameObject, Time.realtimeSinceStartup + " - QUIT ROOM\nUserId: {0}, UserName: {1}\n", quitRoomMsg.UserId, quitRoomMsg.UserName);
                    }

                    // Stored after the listeners run, so GetQuitRoomMessage can return it later.
                    if (enableQuitRoomCache) {
                        quitRoomCache.Add(quitRoomMsg);
                    }
                }
            };
            // Only the numeric error code reaches the hooks and listeners; the message text is
            // just logged.
            service.OnErrorCallBack = res => {
                ErrorMsg errorMsg = res.errorMsgObj;
                OnErrorCallBack.Exec(errorMsg.Code);
                dispatcher.listeners.ForEach(l => l.OnError.Exec(errorMsg.Code));
                Logger.LogErrorFormat(gameObject, "ERROR\nCode: {0}, Message: {1}\n", errorMsg.Code, errorMsg.Msg);

            };
            // Reports rooms one at a time through OnSearchRoomCallback and skips rooms without
            // custom data. Example: three rooms, one lacking custom data, give two callback calls.
            // An empty or missing list fires OnSearchRoomNoResult, while a missing result message
            // fires nothing.
            service.OnSearchRoomCallBack = res => {
                SearchRoomResultMsg result = res.searchRoomResultMsgObj;
                if (result != null) {
                    List<ShownRoom> rooms = result.Rooms;
                    if (rooms != null && rooms.Count > 0) {
                        foreach (ShownRoom room in rooms)
                        {
                            if (room.CustomData != null)
                            {
                                Logger.LogFormat(gameObject, "SEARCH ROOM\nRoomId: {0}\nName: {1}\nStatus: {2}\nPlayer: {3}\nCustomData: {4}", room.RoomId, room.RoomName, room.Status, room.NoCurrentPlayers, room.CustomData.Length);
                                OnSearchRoomCallback.Exec(room);
                            }
                        }
                    }
                    else {
                        OnSearchRoomNoResult.Exec();
                    }
                }
            };
            // Same filtering as the normal search, reported through the observer hooks.
            service.OnObserverSearchRoomCallBack = res => {
                ObserverSearchRoomResultMsg result = res.observerSearchRoomResultMsgObj;
                if (result != null) {
                    List<ShownRoom> rooms = result.Rooms;
                    if (rooms != null && rooms.Count > 0) {
                        foreach (ShownRoom room in rooms) {
                            if (room.CustomData != null) {

                                Logger.LogFormat(gameObject, "SEARCH ROOM\nRoomId: {0}\nName: {1}\nStatus: {2}\nPlayer: {3}\nCustomData: {4}", room.RoomId, room.RoomName, room.Status, room.NoCurrentPlayers, room.CustomData.Length);
                                OnObserverSearchRoomCallback.Exec(room);
                            }
                        }
                    }
                    else {
                        OnObserverSearchRoomNoResult.Exec();
                    }
                }
            };
            // A disconnect only reports the user who dropped; the member list is left unchanged.
            service.OnDisconnectedCallBack = res => {
                DisconnectedMsg disConnectMsg = res.disconnectedMsgObj;
                OnDisconnectCallback.Exec(disConnectMsg.UserId);
                dispatcher.listeners.ForEach(l => l.OnDisconnect.Exec(disConnectMsg.UserId));
                Logger.LogWarningFormat(gameObject, Time.realtimeSinceStartup + " - DISCONNECT\nUserId: {0}, UserName: {1}\n", disConnectMsg.UserId, disConnectMsg.UserName);
            };
            // Empties the member list in place before notifying, so any other holder of that list
            // object, such as the current room message, also sees it empty.
            service.OnCloseRoomCallback = res => {
                RoomMembers.Clear();
                CloseRoomMsg pCloseRoomMsg = res.closeRoomMsgObj;
                Logger.LogWarningFormat(gameObject, "CLOSE ROOM: {0}", pCloseRoomMsg.RoomId);
                OnCloseRoomCallback.Exec();
                dispatcher.listeners.ForEach(l => l.OnCloseRoom.Exec());
            };
            // Start events are counted in startGameCache while buffering is enabled, for
            // GetStartGameMessage.
            service.OnStartGameCallback = x => {
                OnStartGameCallback.Exec();
                if (enableStartGameCache) {
                    startGameCache.Add(null);
                }
            };
            service.OnGameTalkCallback = msg => {
                OnGameTalkCallback.Exec(msg);
                dispatcher.listeners.ForEach(l => l.OnGameTalk.Exec(msg));
                if (enableGameTalkCache) {
                    gameTalkCache.Add(msg);
                }
            };
            service.OnChangeSlotCallback = msg => {
                Logger.Log(msg.UserId + " select slot " + msg.Slot);
                OnChangeSlotCallback.Exec(msg);
            };
            service.OnBlockJoinCallback = msg => {
                Logger.Log("Host block join!");
                OnBlockJoinCallback.Exec(msg);
            };
            service.OnUnBlockJoinCallback = () => {
                Logger.Log("Host unblock join!");
                OnUnBlockJoinCallback.Exec();
            };
            service.OnServerUpdateTeamCallback = infos => {
                Logger.Log("Server update team!");
                OnServerUpdateTeamCallback.Exec(infos);
            };
            // Keeps the current room's team caps in step with the server, so GetMaxMemberNum and
            // the selection math use the new values.
            service.OnChangeMaxPlayerCallback = msg => {
                if (CurRoomMsg != null) {
                    CurRoomMsg.Room.MaxPlayerA = msg.MaxPlayerA;
                    CurRoomMsg.Room.MaxPlayerB = msg.MaxPlayerB;
                }
                if (enableLog) {
                    Logger.LogFormat(gameObject, "Change max player: {0} - {1}", msg.MaxPlayerA, msg.MaxPlayerB);
                }
                OnChangeMaxPlayerCallback.Exec(msg);
            };
            // The member's custom data is patched before the hook runs, so handlers reading
            // RoomMembers see the new bytes.
            service.OnUserUpdateCustomData = msg => {
                if (enableLog) {
                    Logger.LogFormat(gameObject, "User {0} update custom data", msg.UserId);
                }
                UpdateCustomDataCallback(msg);
                OnUserUpdateCustomData.Exec(msg);
            };
            service.OnKickCallback = msg => {
                if (enableLog) {
                    Logger.LogFormat(gameObject, "User {0} be kicked by {1}", msg.UserId, msg.KickedByUserId);
                }

                if (OnKickCallback != null) {
                    OnKickCallback(msg);
                }
            };
            // The server's full member list replaces the local one.
            service.OnGetPlayerInfos = msg => {
                if (enableLog) {
                    Logger.Log("Get player infos");
                }
                roomMembers = msg.Members;
                if (OnGetPlayerInfos != null) {
                    OnGetPlayerInfos(msg.Members);
                }
            };
            // The room's master id is updated before the hook and listeners run.
            service.OnChangeMaster = (masterId) => {
                if (enableLog) {
                    Logger.Log("Change master: " + masterId);
                }
                if (CurRoomMsg != null) {
                    CurRoomMsg.Room.Master = masterId;
                }
                OnChangeMaster.Exec(masterId);
                dispatcher.listeners.ForEach(l => l.OnChangeMaster.Exec(masterId));
            };
            // Remaining seconds are Duration minus the time that passed between TickAt and
            // ServerTime. Both timestamps come from the server, so the device clock plays no part.
            // Example: Duration 60 with TickAt 15 seconds before ServerTime gives 45. Nothing is
            // computed when no OnUpdateTime hook is set.
            service.OnBeginTick = (msg) => {
                if (OnUpdateTime != null) {
                    TimeSpan timer = JsonParser.DateTimeFromJavaTimestamp(msg.ServerTime).Subtract(JsonParser.DateTimeFromJavaTimestamp(msg.TickAt));       
                    int sec = (int)(msg.Duration - timer.TotalSeconds);
                    if (enableLog) {
                        Logger.Log("Update time: " + sec);
                    }
                    OnUpdateTime(sec);
                }
            };
            service.OnExistMatch = () => {
                if (enableLog) {
                    Logger.Log("Exist macth!");
                }
                if (OnExistMatch != null) {
                    OnExistMatch();
                }
            };
            service.OnExistMatchEnemyGachi = (ExistMatchEnemyGachiMsg existMatchEnemy) => {
                if (enableLog) {
                    Logger.Log("Exist match enemy!");
                }
                if (OnExistMatchEnemyGachi != null) {
                    OnExistMatchEnemyGachi(existMatchEnemy);
                }
            };
            service.OnGotoMatching = () => {
                if (enableLog) {
                    Logger.Log("Goto matching!");
                }
                if (OnGotoMatching != null) {
                    OnGotoMatching();
                }
            };
            service.OnAcceptBattleResultCallback = (AcceptBattleResultGachiMsg msg) => {
                if (enableLog) {
                    Logger.Log("Accept battle result!");
                }
                if (OnAcceptBattleResultGachi != null) {
                    OnAcceptBattleResultGachi(msg);
                }
                dispatcher.listeners.ForEach(l => l.OnResultGachi.Exec(msg));
            };
            service.OnEndGachiCallback = (string msg) => {
                if (enableLog) {
                    Logger.Log("Force end gachi battle!");
                }
                if (OnEndGachiCallback != null) {
                    OnEndGachiCallback(msg);
                }
                dispatcher.listeners.ForEach(l => l.OnEndGachi.Exec(msg));
            };

            // For MULTI and PVP_NORMAL rooms the room custom data carries the bot list. ParseBots
            // stores it, and OnMemberUpdateCallback is then called with null instead of a member
            // list.
            service.OnUpdateRoomCustomData = msg => {
                if (enableLog)
                {
                    Logger.Log("Update room!");
                }
                if (UpdateRoomCustomData != null)
                {
                    UpdateRoomCustomData(msg);
                }

                if (curRoomMsg != null)
                {
                    if (curRoomMsg.Room.RoomType == RoomType.MULTI || curRoomMsg.Room.RoomType == RoomType.PVP_NORMAL)
                    {
                        ParseBots(msg.Data);
                        if (OnMemberUpdateCallback != null)
                        {
                            OnMemberUpdateCallback(null);
                        }
                    }
                }
            };

            // A server bot goes to GetBotPvPCallback. When the server has none, OnNoBot passes
            // null, and that method builds a bot locally.
            service.OnGetBotInfo = botInfo => {
                if (enableLog)
                {
                    Logger.Log("Get bot for PvP");
                }
                GetBotPvPCallback(botInfo);
            };
            service.OnNoBot = () => {
                GetBotPvPCallback(null);
            };
        }

        if (service != null) {
            if (service != null && service.IsOpenOrConnecting) {
                service.CloseConnection();
            }
            // An empty nickname, or the one literal nickname listed here, aborts the connect. The
            // freshly wired service is discarded, so the next Connect builds and wires a new one.
            if (string.IsNullOrEmpty(Me.Nickname) || "MonsterDrive".Equals(Me.Nickname)) {
                service = null;
                Logger.Log("Wrong nick name!");
                return;
            }
            Logger.Log(gameObject, "New connection! Nickname: " + Me.Nickname);
            // The websocket URL is built from the nickname; connectAsync picks the non-blocking
            // connect.
            string url = SettingHelper.GetMultiWSURL(Me.Nickname);
            if (connectAsync) {
                service.ConnectAsync(url);
            }
            else {
                service.Connect(url);
            }
        }
    }

    #endregion

    #region EVENT CALLBACK

    /// <summary>
    /// Stores the room and members only when the message contains a room, then parses bots from the
    /// room's custom data. The accept hooks and dispatcher listeners are notified even when Room is
    /// null. CreateMutliBotsRoom also calls this with locally built messages to simulate members
    /// joining.
    /// </summary>
    public void OnAcceptJoinRoom(AcceptRoomMsg acceptRoom) {
        if (acceptRoom.Room != null) {
            curRoomMsg = acceptRoom;
            roomMembers = acceptRoom.Members;
            if (enableLog) {
                Logger.LogFormat(gameObject, "ROOM INFO\nRoomId: {0}\nStage: {1}\nStatus: {2}\nMember: {3}\nMaster: {4}\nPass: {5}\nCheckFriend: {6}", acceptRoom.Room.Id, acceptRoom.Room.StageId, acceptRoom.Room.Status, acceptRoom.Members.Count, acceptRoom.Room.Master, acceptRoom.Room.Passcode, acceptRoom.Room.CheckFriend);
                // Member monster lists are decoded here only to build the log line.
                foreach (PlayerDto player in roomMembers) {
                    PlayerData data = PlayerData.Deserialize(player.CustomData);
                    List<AppData.UserMonster> userMonsters = new List<AppData.UserMonster>();
                    List<string> strMonsters = new List<string>();
                    for (int i = 0; i < data.ListUserMonster.Count; i++) {
						AppData.UserMonster convertedUserMon = LanbetoProtoBufUltis.ConvertUserMonster(data.ListUserMonster[i]);
						userMonsters.Add(convertedUserMon);
						strMonsters.Add(convertedUserMon.MonsterId);
                    }
                    Logger.LogFormat(gameObject, "MEMBER INFO\nId: {0}\nName: {1}\nReady: {2}\nMonster: {3}\nSlot: {4}\nTeam: {5}", player.Id, player.Name, player.Ready, string.Join(",", strMonsters.ToArray()), player.Slot, player.Team);
                }
            }
            ParseBots(acceptRoom.Room.CustomData);
            OnMemberUpdateCallback.Exec(roomMembers);
        }
        OnAcceptRoomCallback.Exec();
        if (OnAcceptRoomGachiCallback != null) {
            OnAcceptRoomGachiCallback(acceptRoom);
            Logger.Log(acceptRoom.UserName + "_" + acceptRoom.IsTeam) ;
        }
        dispatcher.listeners.ForEach(l => l.OnAcceptRoom.Exec());
    }

    /// <summary>
    /// Observer version: it stores the room in curObserverRoomMsg, leaves curRoomMsg untouched and
    /// does not parse bots.
    /// </summary>
    public void OnObserverAcceptRoom(ObserverAcceptRoomMsg observerAcceptRoomMsg) {
        if (observerAcceptRoomMsg.Room != null) {
            curObserverRoomMsg = observerAcceptRoomMsg;
            roomMembers = observerAcceptRoomMsg.Members;
            if (enableLog) {
                Logger.LogFormat(gameObject, "ROOM INFO\nRoomId: {0}\nStage: {1}\nStatus: {2}\nMember: {3}\nMaster: {4}\nPass: {5}\nCheckFriend: {6}", curObserverRoomMsg.Room.Id, curObserverRoomMsg.Room.StageId, curObserverRoomMsg.Room.Status, curObserverRoomMsg.Members.Count, curObserverRoomMsg.Room.Master, curObserverRoomMsg.Room.Passcode, curObserverRoomMsg.Room.CheckFriend);
                foreach (PlayerDto player in roomMembers) {
                    PlayerData data = PlayerData.Deserialize(player.CustomData);
                    List<AppData.UserMonster> userMonsters = new List<AppData.UserMonster>();
                    List<string> strMonsters = new List<string>();
                    for (int i = 0; i < data.ListUserMonster.Count; i++) {
						AppData.UserMonster convertedUserMon = LanbetoProtoBufUltis.ConvertUserMonster(data.ListUserMonster[i]);
						userMonsters.Add(convertedUserMon);
						strMonsters.Add(convertedUserMon.MonsterId);
                    }
                    Logger.LogFormat(gameObject, "MEMBER INFO\nId: {0}\nName: {1}\nReady: {2}\nMonster: {3}\nSlot: {4}\nTeam: {5}", player.Id, player.Name, player.Ready, string.Join(",", strMonsters.ToArray()), player.Slot, player.Team);
                }
            }
            OnMemberUpdateCallback.Exec(roomMembers);
        }
        OnObserverAcceptRoomCallback.Exec();
        dispatcher.listeners.ForEach(l => l.OnObserverAcceptRoom.Exec());
    }

    /// <summary>
    /// Finds the member by id and swaps in the new custom data bytes; an unknown id changes
    /// nothing.
    /// </summary>
    public void UpdateCustomDataCallback(UserCustomDataMsg msg) {
        for (int i = 0; i < RoomMembers.Count; i++) {
            if (RoomMembers[i].Id == msg.UserId) {
                roomMembers[i].CustomData = msg.Data;
                break;
            }
        }
    }

    #endregion

    #region ACTION

	/// <summary>
	/// Needs a service created by Connect, because its WebSocket is read before any null check.
	/// Needs at least two monsters, because GetPlayerDataProto converts exactly two. The leader's
	/// level is sent as the LV point. Published bots are cleared first, so GetBots starts empty for
	/// this room.
	/// </summary>
	public void JoinRoomMulti(string roomId, string passCode, List<AppData.UserMonster> userMonsters, bool skipPasscode)
    {
        bots.Clear();
        if (string.IsNullOrEmpty(roomId) || userMonsters == null) {
            return;
        }
        Logger.Log("~~~ User common service: " + UserCommonService);
        Logger.Log("~~~ List user monster: " + userMonsters);
        Logger.Log("~~~~ Websocket: " + service.WebSocket);
        if(service.WebSocket != null)
        {
            Logger.Log("~~~~ Connect state: " + service.WebSocket.ReadyState);
        }

        // Set for multi
        quitRoomCache.Clear();
        // Turns chat and quit buffering back on for the new room, after emptying the quit cache so
        // quits from the old room are not returned.
        enableGameTalkCache = true;
        enableQuitRoomCache = true;

        // Copies the profile fields other members see into the payload: the title pair, good-job
        // count, gachi rank and star, arena class icon and, when the user has a guild, the guild
        // fields.
        PlayerData playerData = GetPlayerDataProto(userMonsters, 2);
        playerData.Shougou = UserShougou.GetHeadTitle() + " " + UserShougou.GetTailTitle();

        Logger.Log("~~~ MeUserCustomerID: " + Me.CustomerId);
        AppData.UserInfoCommon infoCommon = UserCommonService.GetCurentUserInfoConmmon();
        Logger.Log("~~~ UserInfoCommon: " + (infoCommon != null ? infoCommon.Nickname : "NULLLLL"));

        playerData.GoodJobNum = infoCommon.GoodJob;
        playerData.GachiRank = infoCommon.GachiRank;
        playerData.GachiStar = infoCommon.GachiStar;
        playerData.ArenaClassIcon = infoCommon.ClassIcon;
        
        AppData.UserGuild currentGuild = SF.Get<GuildService>().GetMyGuildInData();
        if (currentGuild != null)
        {
            playerData.GuildId = currentGuild.Id;
            playerData.GuildMark = currentGuild.MarkIconId;
            playerData.GuildName = currentGuild.Name;
        }


        byte[] bPlayerData = PlayerData.SerializeToBytes(playerData);
        service.JoinRoom(roomId, passCode, (ulong)userMonsters[0].Level, POINT_TYPE_LV, bPlayerData, skipPasscode, 0, false, 0, 0, null, string.Empty);
    }

    /// <summary>
    /// PvP join that packs three monsters, each given arenaDameFactor as its ArenaLimitFactor. It
    /// sends TotalEvraRioPlayTimes under WPT. For PVP_GACHI and PVP_GACHI_OFFLINE it sends GPT with
    /// the current gachi star instead.
    /// </summary>
    public void JoinRoomPvP(RoomType pvpType, string roomId, string passCode, List<AppData.UserMonster> userMonsters, bool skipPasscode, bool autoJoin, int boostItem = 0, int arenaRank = 0, string arenaClass = null, string statusLeague = "", float arenaDameFactor = 1.0f) {
        if (string.IsNullOrEmpty(roomId)) {
            return;
        }

        // Set for pvp
        quitRoomCache.Clear();
        enableGameTalkCache = true;
        enableQuitRoomCache = true;
        // Unlike the multi join, this also turns start-game buffering back on.
        enableStartGameCache = true;

        PlayerData playerData = GetPlayerDataProto(userMonsters, 3);

        foreach (var userMonster in playerData.ListUserMonster)
        {
            userMonster.ArenaLimitFactor = arenaDameFactor;
        }

        playerData.Shougou = UserShougou.GetHeadTitle() + " " + UserShougou.GetTailTitle();
        playerData.Rank = Me.Rank;

        AppData.UserInfoCommon infoCommon = UserCommonService.GetCurentUserInfoConmmon();
        playerData.GoodJobNum = infoCommon.GoodJob;
        playerData.GachiRank = infoCommon.GachiRank;
        playerData.GachiStar = infoCommon.GachiStar;
        playerData.ArenaClassIcon = infoCommon.ClassIcon;
        AppData.UserGuild currentGuild = SF.Get<GuildService>().GetMyGuildInData();
        if (currentGuild != null) {
            playerData.GuildId = currentGuild.Id;
            playerData.GuildMark = currentGuild.MarkIconId;
            playerData.GuildName = currentGuild.Name;
        }
        byte[] bPlayerData = PlayerData.SerializeToBytes(playerData);
        string pointType = POINT_TYPE_WPT;
        int starNumber = 0;
        if (pvpType == RoomType.PVP_GACHI || pvpType == RoomType.PVP_GACHI_OFFLINE) {
            pointType = POINT_TYPE_GPT;
            starNumber = GetCurrentGachiStar();
        }
        ulong heart = (ulong)MyAchievement.TotalEvraRioPlayTimes;
        service.JoinRoom(roomId, passCode, heart, pointType, bPlayerData, skipPasscode, starNumber, autoJoin, boostItem, arenaRank, arenaClass, statusLeague);
    }

    /// <summary>
    /// Matching version: the same profile payload without guild fields, sent through
    /// JoinRoomMatching with no passcode or point.
    /// </summary>
    public void JoinRoomEvrarioMatching(string roomId, List<AppData.UserMonster> userMonsters) {
        if (string.IsNullOrEmpty(roomId)) {
            return;
        }
        
        // Set for multi
        quitRoomCache.Clear();
        enableGameTalkCache = true;
        enableQuitRoomCache = true;

        PlayerData playerData = GetPlayerDataProto(userMonsters, 3);

        playerData.Shougou = UserShougou.GetHeadTitle() + " " + UserShougou.GetTailTitle();

        AppData.UserInfoCommon infoCommon = UserCommonService.GetCurentUserInfoConmmon();
        playerData.GoodJobNum = infoCommon.GoodJob;
        playerData.GachiRank = infoCommon.GachiRank;
        playerData.GachiStar = infoCommon.GachiStar;
        playerData.Rank = Me.Rank;
        playerData.ArenaClassIcon = infoCommon.ClassIcon;

        byte[] bPlayerData = PlayerData.SerializeToBytes(playerData);

        service.JoinRoomMatching(roomId, bPlayerData);
    }

    /// <summary>
    /// Rejoins the room remembered in curRoomMsg with the given order. Does nothing when there is
    /// no room or its id is empty.
    /// </summary>
    public void JoinRoomReconnect(int order) {
        if (curRoomMsg == null || string.IsNullOrEmpty(curRoomMsg.Room.Id)) {
            return;
        }
        service.JoinRoom(curRoomMsg.Room.Id, order);
    }

    /// <summary>
    /// The observer join sends only the room id and order; chat and quit buffering are turned back
    /// on as for a player join.
    /// </summary>
    public void JoinObserverRoom(string roomId, int order)
    {
        quitRoomCache.Clear();
        enableGameTalkCache = true;
        enableQuitRoomCache = true;

        service.JoinObserverRoom(roomId, order);

    }

    /// <summary>
    /// Creates a multi room hosted by the local user. The leader monster is serialized on its own,
    /// apart from the two-monster PlayerData, and the same PlayerData bytes fill two argument
    /// positions. Errors from serialization or the send are logged and swallowed, so the caller
    /// gets no failure signal.
    /// </summary>
    public void CreateRoomMulti(string roomName, string passCode, bool checkFriend, long minPoint,
        long maxPoint, string stageId, List<AppData.UserMonster> userMonsters, List<string> attributes,
        int maxPlayer = 4, int atLeastPlayer = 0, string message = "", bool checkGuild = false, bool isHeroChallengeMode = false) {
        if (userMonsters == null) {
            return;
        }

        enableGameTalkCache = true;
        enableQuitRoomCache = true;
        UserMonster leaderMonster = GetBattleProto(userMonsters[0]);
        byte[] bLeaderMonster = UserMonster.SerializeToBytes(leaderMonster);
        PlayerData playerData = GetPlayerDataProto(userMonsters, 2);
        playerData.Shougou = UserShougou.GetHeadTitle() + " " + UserShougou.GetTailTitle();
        AppData.UserInfoCommon infoCommon = UserCommonService.GetCurentUserInfoConmmon();
        playerData.GachiRank = infoCommon.GachiRank;
        playerData.GachiStar = infoCommon.GachiStar;
        playerData.GoodJobNum = infoCommon.GoodJob;
        // The number of stored multi records goes out with the profile; IsNewbie compares the same
        // count against 100.
        playerData.UserMultiCount = CRUDFactory.GetCRUDByModel<AppData.UserMulti>().Count();
        playerData.ArenaClassIcon = infoCommon.ClassIcon;
            
        string guildId = null;
        AppData.UserGuild currentGuild = SF.Get<GuildService>().GetMyGuildInData();
        if (currentGuild != null) {
            guildId = currentGuild.GuildId;
            playerData.GuildId = guildId;
            playerData.GuildMark = currentGuild.MarkIconId;
            playerData.GuildName = currentGuild.Name;
        }
        else {
            // Guild filtering is forced off when the user has no guild, because there is no guild
            // id to match.
            checkGuild = false;
        }

        try {
            byte[] bPlayerData = PlayerData.SerializeToBytes(playerData);
            service.CreateRoom(RoomType.MULTI, roomName, passCode, checkFriend, minPoint, maxPoint, userMonsters[0].Level, POINT_TYPE_LV,
                0, stageId, maxPlayer, 0, bLeaderMonster, bPlayerData, bPlayerData, attributes, 0, false, null, 0, 0, 0, 0, 0, atLeastPlayer, message, false, false, 0, 0, null, checkGuild, guildId, false, isHeroChallengeMode, string.Empty);
        }
        catch (Exception ex) {
            Logger.Log("Create room multi error: " + ex);
        }
    }

    /// <summary>
    /// Creates a PvP room. It converts userMonsters[0] and then exactly three monsters, so the list
    /// needs at least three entries. The play count sets the point window, and gachi types add
    /// season data.
    /// </summary>
    public void CreateRoomPvP(RoomType pvpType, string roomName, string passCode, List<AppData.UserMonster> userMonsters,
        int maxTeamA, int maxTeamB, bool isRealMatching1v1, bool roomForBot, int boostItem = 0, int arenaRank = 0, string arenaClass = null, bool isPvpArenaRule = false, string statusLeague = "", float arenaDameFactor = 1.0f) {

        enableGameTalkCache = true;
        enableQuitRoomCache = true;
        UserMonster leaderMonster = GetBattleProto(userMonsters[0]);
        Logger.Log("leaderMonster~~~~~~~~~~" + leaderMonster);
        byte[] bLeaderMonster = UserMonster.SerializeToBytes(leaderMonster);
        PlayerData playerData = GetPlayerDataProto(userMonsters, 3);
        Logger.Log("playerData~~~~~~~~~~~~~~ " + playerData);
        Logger.Log("Me~~~~~~ " + Me);

        playerData.Shougou = UserShougou.GetHeadTitle() + " " + UserShougou.GetTailTitle();
        playerData.Rank = Me.Rank;

        AppData.UserInfoCommon infoCommon = UserCommonService.GetCurentUserInfoConmmon();
        playerData.GoodJobNum = infoCommon.GoodJob;
        playerData.GachiRank = infoCommon.GachiRank;
        playerData.GachiStar = infoCommon.GachiStar;
        playerData.ArenaClassIcon = infoCommon.ClassIcon;

        foreach (var userMonster in playerData.ListUserMonster)
        {
            userMonster.ArenaLimitFactor = arenaDameFactor;
        }

        AppData.UserGuild currentGuild = SF.Get<GuildService>().GetMyGuildInData();
        string guildId = null;
        if (currentGuild != null) {
            playerData.GuildId = currentGuild.Id;
            guildId = currentGuild.Id;
            playerData.GuildMark = currentGuild.MarkIconId;
            playerData.GuildName = currentGuild.Name;
        }
        byte[] bPlayerData = PlayerData.SerializeToBytes(playerData);

        Logger.Log("MyAchievement~~~~~~ " + MyAchievement) ;
        // The play count doubles as the point. minPoint is 10 below it but never under 0, and the
        // maximum sent below is 10 above it. Example: 5 plays give 0 to 15, and 40 plays give 30
        // to 50.
        long heart = MyAchievement.TotalEvraRioPlayTimes;        
        long minPoint = heart - 10;
        if (minPoint < 0) {
            minPoint = 0;
        }
        // Integer percentage, computed only when there are plays so the division cannot be by
        // zero. Example: 7 wins in 20 plays give 35.
        int winRate = 0;
        if (MyAchievement.TotalEvraRioPlayTimes > 0) {
            winRate = MyAchievement.TotalWinEvraRioMode * 100 / MyAchievement.TotalEvraRioPlayTimes;
        }
        string pointType = POINT_TYPE_WPT;
        int starNumber = 0;
        bool isAllowBot = false;
        long startTime = 0;
        long endTime = 0;
        long matchingStartTime = 0;
        long matchingEndTime = 0;
        string seasonId = "-1";
        // Gachi rooms use GPT, the current gachi star, and the active season's id and dates. The
        // online and offline types read different season services. Without an active season the
        // times stay 0 and the id stays "-1".
        if (pvpType == RoomType.PVP_GACHI) {
            pointType = POINT_TYPE_GPT;
            starNumber = GetCurrentGachiStar();
            MasterArenaSeason masterArenaSeason = CurrentArenaSeason;
            if (masterArenaSeason != null) {
                startTime = masterArenaSeason.StartDate;
                endTime = masterArenaSeason.EndSeasonDate;
                seasonId = masterArenaSeason.Id;
            }
        }
        else if(pvpType == RoomType.PVP_GACHI_OFFLINE)
        {
            pointType = POINT_TYPE_GPT;
            starNumber = GetCurrentGachiStar();
            MasterArenaSeasonOffline masterArenaSeason = SF.Get<ArenaOfflineService>().GetCurrentSeason();
            if (masterArenaSeason != null) {
                startTime = masterArenaSeason.StartDate;
                endTime = masterArenaSeason.EndSeasonDate;
                seasonId = masterArenaSeason.Id;
            }
        }

        // endTime fills two consecutive time arguments, and the point range is the minPoint and
        // heart + 10 window computed above.
        service.CreateRoom(pvpType, roomName, passCode, false, minPoint, heart + 10, (ulong)heart,
            pointType, winRate, "0", maxTeamA, maxTeamB, bLeaderMonster, bPlayerData, bPlayerData, null, starNumber,
            isAllowBot, seasonId, startTime, endTime, endTime, matchingStartTime, matchingEndTime, 0, string.Empty, isRealMatching1v1, roomForBot, boostItem, arenaRank, arenaClass, false, guildId, isPvpArenaRule, false, statusLeague);
    }

    /// <summary>
    /// Searches multi rooms by the current team's leader level under LV. Nothing is sent when the
    /// service is missing. A null roomSetting becomes a default LV setting, and isRemovePassCode
    /// sends a null passcode instead of the setting's. Any exception is logged and swallowed.
    /// </summary>
    public void SearchRoom(RoomSetting roomSetting, bool isRemovePassCode = false, AppData.UserTeam CurTeam = null) {
        if (service == null) {
            return;
        }

        if (roomSetting == null) {
            roomSetting = new RoomSetting(POINT_TYPE_LV);
        }

        try { 
        if (CurTeam == null) CurTeam= TeamService.GetCurrentTeam();

            // A team that fails validation ends the search quietly, with no callback.
            if (TeamService.IsValidTeam(CurTeam.Id,false).result != BusinessResult.SUCCESS) return;
            bool checkGuild = roomSetting.CheckGuild;
            // The leader's attribute type name, held in level, is sent with the search next to the
            // setting's attribute list.
            string level = CurTeam.UserMonsterList[0].AttributeType.ToString();

            string guildId = null;
            AppData.UserGuild currentGuild = SF.Get<GuildService>().GetMyGuildInData();
            if (currentGuild != null) {
                guildId = currentGuild.GuildId;
            }
            else {
                checkGuild = false;
            }
            string sendPassCODE = isRemovePassCode ? null : roomSetting.PassCode;
            service.SearchRoom(Me.Id, CurTeam.UserMonsterList[0].Level, POINT_TYPE_LV, sendPassCODE, RoomType.MULTI,
                roomSetting.CheckFriend, roomSetting.MinPoint, roomSetting.MaxPoint, false, null,
                0, null, roomSetting.Attributes, level, 0, false, 0, 0, null, 0, 0, 0, 0, 0, false, false, false, checkGuild, guildId, false, false, false);
        }
        catch (Exception ex) {
            Logger.Log("Unhandle exception: " + ex);
        }
    }

    /// <summary>
    /// The observer search is limited to PVP_NORMAL rooms and sends only the user id.
    /// </summary>
    public void SearchObserverRoom()
    {
        if (service == null)
        {
            return;
        }
        try
        {
            service.SearchObserverRoom(Me.Id, RoomType.PVP_NORMAL);
        }
        catch (Exception ex)
        {
            Logger.Log("Unhandle exception: " + ex);
        }
    }

    /// <summary>
    /// PvP search that picks point type and season data as CreateRoomPvP does, except the season id
    /// stays null when there is no season. It also sends the team's summed stats as sort keys, the
    /// win rate and the serialized three-monster PlayerData.
    /// </summary>
    public void SearchRoomPvP(RoomType pvpType, RoomSetting roomSetting, bool autoMatch, List<AppData.UserMonster> userMonsters, int maxTeamA = 1, int maxTeamB = 1, bool requireBot = false, bool pushMission = false, bool isPvpArenaRule = false, bool allowBotRule1 = false, bool allowBotRule2 = false) {
        if (service == null) {
            return;
        }

        string pointType = POINT_TYPE_WPT;
        int star = 0;
        bool checkStar = false;
        long startTime = 0;
        long endTime = 0;
        long matchingStartTime = 0;
        long matchingEndTime = 0;
        string seasonId = null;

        if (pvpType == RoomType.PVP_GACHI )
        {
            pointType = POINT_TYPE_GPT;
            star = GetCurrentGachiStar();
            MasterArenaSeason msSeason = CurrentArenaSeason;
            if (msSeason != null) {
                startTime = msSeason.StartDate;
                endTime = msSeason.EndSeasonDate;
                seasonId = msSeason.Id;
            }
        }
        else if (pvpType == RoomType.PVP_GACHI_OFFLINE)
        {
            pointType = POINT_TYPE_GPT;
            star = GetCurrentGachiStar();

            MasterArenaSeasonOffline msSeason = SF.Get<ArenaOfflineService>().GetCurrentSeason();
            if (msSeason != null) {
                startTime = msSeason.StartDate;
                endTime = msSeason.EndSeasonDate;
                seasonId = msSeason.Id;
            }
        }

        if (roomSetting == null) {
            roomSetting = new RoomSetting(pointType);
        }
        // Five sort keys taken from the current team: HP, DEF, ATK, SPD and their sum. Example: HP
        // 1000, ATK 500, DEF 400 and speed 100 give TOTAL 2000.
        List<SortedField> sortedField = new List<SortedField>();

        // Stats come from the current team, but the payload monsters come from userMonsters, so
        // the two differ when the caller passes another list.
        AppData.UserTeam CurTeam = TeamService.GetCurrentTeam();

        long hp = CurTeam.TotalHP;
        long atk = CurTeam.TotalATK;
        long def = CurTeam.TotalDEF;
        long speed = CurTeam.TotalSpeed;
        long total = hp + atk + def + speed;

        sortedField.Add(CreateSortedField("HP", hp));
        sortedField.Add(CreateSortedField("DEF", def));
        sortedField.Add(CreateSortedField("ATK", atk));
        sortedField.Add(CreateSortedField("SPD", speed));
        sortedField.Add(CreateSortedField("TOTAL", total));

        int winRate = 0;
        if (MyAchievement.TotalEvraRioPlayTimes > 0) {
            winRate = MyAchievement.TotalWinEvraRioMode * 100 / MyAchievement.TotalEvraRioPlayTimes;
        }

        PlayerData playerData = GetPlayerDataProto(userMonsters, 3);

        playerData.GoodJobNum = UserCommonService.GetCurentUserInfoConmmon().GoodJob;
        playerData.Rank = Me.Rank;
        
        byte[] bPlayerData = PlayerData.SerializeToBytes(playerData);

        Logger.Log("Search and require bot... " + requireBot);

        service.SearchRoom(Me.Id, (ulong)MyAchievement.TotalEvraRioPlayTimes, pointType, roomSetting.PassCode, pvpType,
            false, 0, 999, autoMatch, sortedField, winRate, bPlayerData, null, null, star, checkStar, maxTeamA, maxTeamB,
            seasonId, startTime, endTime, long.MaxValue, matchingStartTime, matchingEndTime, requireBot, pushMission, firstTimesMatching, false, null, isPvpArenaRule, allowBotRule1, allowBotRule2);

        if (autoMatch) {
            firstTimesMatching = false;
        }
    }

    public SortedField CreateSortedField(string key, long value) {
        return new SortedField() {
            Key = key,
            Value = value
        };
    }

    /// <summary>
    /// These host controls call the service directly and need the service created by Connect; they
    /// do not check for null.
    /// </summary>
    public void BlockJoin(List<string> listUsers) {
        service.BlockJoin(listUsers);
    }

    public void UnblockJoin() {
        service.UnBlockJoin();
    }

    /// <summary>
    /// Both overloads cast the slot to uint, so a negative int would wrap to a large value.
    /// </summary>
    public void ChangeSlot(PvPData.PvPRoomMember member) {
        Logger.Log(member.Id + " change slot");
        service.ChangeSlot(member.Id, (uint)member.Slot, member.Team);
    }

    public void ChangeSlot(string id, int slot, PlayerTeam team) {
        Logger.Log(id + " change slot");
        service.ChangeSlot(id, (uint)slot, team);
    }

    /// <summary>
    /// Puts the local user in slot 1 of team A.
    /// </summary>
    public void SelectSlot1() {
        Logger.Log("Host select slot 1");
        service.ChangeSlot(Me.Id, 1, PlayerTeam.TeamA);
    }

    public void UpdateSlot(List<TeamInfo> teamInfo) {
        service.UpdateSlot(teamInfo);
    }

    /// <summary>
    /// Stamps the sender's customer id and nickname onto the message before sending, overwriting
    /// whatever the caller set.
    /// </summary>
    public void SendGameTalk(GameTalkMsg msg) {
        msg.SenderId = Me.CustomerId;
        msg.SenderName = Me.Nickname;
        service.GameTalk(msg);
    }

    /// <summary>
    /// Local room state is cleared whether or not a service exists.
    /// </summary>
    public void QuitRoom() {
        if (service != null) {
            service.QuitRoom();
        }
        CurRoomMsg = null;
        if (RoomMembers != null) {
            RoomMembers.Clear();
        }
    }

    public void KickUser(string _hostId, string _userId) {
        if (service != null) {
            service.KickUser(_hostId, _userId);
        }
    }

    /// <summary>
    /// Switches rooms in one request. Nothing is sent unless there is a service and both room ids
    /// are non-empty. Profile extras are added only when the common user info exists, and the title
    /// comes from that record rather than from UserShougou.
    /// </summary>
    public void QuitAndJoinRoom(string roomToQuit, string roomToJoin, string passCode, List<AppData.UserMonster> userMonsters) {
        if (service != null && !string.IsNullOrEmpty(roomToQuit) && !string.IsNullOrEmpty(roomToJoin)) {
            PlayerData playerData = GetPlayerDataProto(userMonsters, 2);
            AppData.UserInfoCommon temp = UserCommonService.GetCurentUserInfoConmmon();
            if (temp != null) {
                playerData.GoodJobNum = temp.GoodJob;
                playerData.Shougou = temp.Shougo;
                playerData.ArenaClassIcon = temp.ClassIcon;

                AppData.UserGuild currentGuild = SF.Get<GuildService>().GetMyGuildInData();
                if (currentGuild != null) {
                    playerData.GuildId = currentGuild.Id;
                    playerData.GuildMark = currentGuild.MarkIconId;
                    playerData.GuildName = currentGuild.Name;
                }
            }
            byte[] bPlayerData = PlayerData.SerializeToBytes(playerData);
            service.QuitAndJoin(roomToQuit, roomToJoin, passCode, userMonsters[0].Level, POINT_TYPE_LV,
                bPlayerData, true);
        }
    }

    public void ClearMemberCache() {
        if (roomMembers != null) {
            roomMembers.Clear();
        }
    }

    public void StopBattle() {
        service.StopGame();
    }

    /// <summary>
    /// resetService false only closes the socket and keeps the service, its handlers and the hooks.
    /// true clears the hooks and the member list, closes the socket and drops the service.
    /// UpdateRoomCustomData and OnAppError are not among the hooks cleared.
    /// </summary>
    public void Disconnect(bool resetService = true) {
        if (!resetService) {
            try {
                Logger.LogWarningFormat(gameObject, "Close web socket");
                if (service != null) {
                    service.CloseConnection();
                }
            }
            catch (Exception ex) {
                Logger.Log(ex);
            }
        }
        else {
            OnStartGameCallback = null;
            OnSearchRoomCallback = null;
            OnObserverSearchRoomCallback = null;
            OnGameTalkCallback = null;
            OnMemberUpdateCallback = null;
            OnDisconnectCallback = null;
            OnQuitCallback = null;
            OnCloseRoomCallback = null;
            OnErrorCallBack = null;
            OnWebsocketClose = null;
            OnWebsoketOpen = null;
            OnMemberQuitCallback = null;
            OnMemberNameQuitCallback = null;
            OnChangeSlotCallback = null;
            OnKickCallback = null;
            OnBlockJoinCallback = null;
            OnUnBlockJoinCallback = null;
            OnServerUpdateTeamCallback = null;
            OnChangeMaxPlayerCallback = null;
            OnUserUpdateCustomData = null;
            OnTeamOKCallback = null;
            OnGetPlayerInfos = null;
            OnChangeMaster = null;
            OnUpdateTime = null;
            OnAcceptRoomCallback = null;
            OnAcceptRoomGachiCallback = null;
            OnObserverAcceptRoomCallback = null;
            OnExistMatch = null;
            OnSearchRoomNoResult = null;
            OnObserverSearchRoomNoResult = null;
            OnExistMatchEnemyGachi = null;
            OnQuitAndJoinGachi = null;
            OnGotoMatching = null;
            OnAcceptBattleResultGachi = null;
            OnEndGachiCallback = null;

            roomMembers.Clear();
            if (service != null) {
                service.CloseConnection();
            }
            service = null;
        }
    }

    /// <summary>
    /// Same hook reset as Disconnect(true), plus clearing CurRoomMsg; the member list is left as it
    /// is.
    /// </summary>
    public void ResetAllCallback() {
        OnStartGameCallback = null;
        OnSearchRoomCallback = null;
        OnObserverSearchRoomCallback = null;
        OnGameTalkCallback = null;
        OnMemberUpdateCallback = null;
        OnDisconnectCallback = null;
        OnQuitCallback = null;
        OnCloseRoomCallback = null;
        OnErrorCallBack = null;
        OnWebsocketClose = null;
        OnWebsoketOpen = null;
        OnMemberQuitCallback = null;
        OnMemberNameQuitCallback = null;
        OnChangeSlotCallback = null;
        OnKickCallback = null;
        OnBlockJoinCallback = null;
        OnUnBlockJoinCallback = null;
        OnServerUpdateTeamCallback = null;
        OnChangeMaxPlayerCallback = null;
        OnUserUpdateCustomData = null;
        OnTeamOKCallback = null;
        OnGetPlayerInfos = null;
        OnChangeMaster = null;
        OnUpdateTime = null;
        OnAcceptRoomCallback = null;
        OnAcceptRoomGachiCallback = null;
        OnObserverAcceptRoomCallback = null;
        OnExistMatch = null;
        OnSearchRoomNoResult = null;
        OnObserverSearchRoomNoResult = null;
        OnExistMatchEnemyGachi = null;
        OnQuitAndJoinGachi = null;
        OnGotoMatching = null;
        OnAcceptBattleResultGachi = null;
        OnEndGachiCallback = null;
        CurRoomMsg = null;
        // The socket is closed before the service is dropped.
        if (service != null) {
            service.CloseConnection();
        }
        service = null;
    }

    /// <summary>
    /// Uses the room's AtLeastPlayer unless a count other than -1 is passed. Example: a room
    /// minimum of 2 with StartBattle(3) sends 3. The quit cache is emptied first, so quits from
    /// before the start are dropped.
    /// </summary>
    public void StartBattle(int playerNumToStart = -1) {
        if (curRoomMsg == null) {
            return;
        }
        int atLeastPlayer = curRoomMsg.Room.AtLeastPlayer;
        if (playerNumToStart != -1) {
            atLeastPlayer = playerNumToStart;
        }
        quitRoomCache.Clear();
        if (service != null) {
            service.StartGame(atLeastPlayer);
        }
    }

    public void AllowSearch(bool allow) {
        Logger.Log("Host allow room visible");
        service.AllowSearch(allow);
    }

    public void ChangeMaxPlayer(int maxA, int maxB) {
        service.HostChangeMaxPlayer(maxA, maxB);
    }

    /// <summary>
    /// Sets IsReady in the local user's stored custom data and sends it. Nothing is sent when the
    /// user is not in the member list.
    /// </summary>
    public void SendReady(bool ready) {
        Logger.Log("Send ready: " + ready);
        PlayerDto player = GetMyPlayerDto();
        if (player == null) {
            return;
        }
        PlayerData playerData = PlayerData.Deserialize(player.CustomData);
        playerData.IsReady = ready;
        byte[] bPlayerData = PlayerData.SerializeToBytes(playerData);
        service.UserUpdateCustomData(player.Id, bPlayerData);
    }

    public void SendTime(int time) {
        service.SendTick(time);
    }

    public void GetTick() {
        service.GetTick();
    }

    public void SetQuitOnDisconnect(bool allow) {
        service.SetQuitOnDisconnect(allow);
    }

    public void SendGotoGachi() {
        service.GotoMatching();
    }

    /// <summary>
    /// Gachi version of QuitAndJoinRoom. It has no room id checks, packs two monsters and appends
    /// the current gachi star.
    /// </summary>
    public void QuitAndJoinRoomGachi(string roomToQuit, string roomToJoin, string passCode, List<AppData.UserMonster> userMonsters) {
        if (service != null) {
           
            PlayerData playerData = GetPlayerDataProto(userMonsters, 2);
            playerData.GoodJobNum = UserCommonService.GetCurentUserInfoConmmon().GoodJob;


            playerData.ArenaClassIcon = UserCommonService.GetCurentUserInfoConmmon().ClassIcon;

            byte[] bPlayerData = PlayerData.SerializeToBytes(playerData);
            service.QuitAndJoinGachi(roomToQuit, roomToJoin, passCode, userMonsters[0].Level, POINT_TYPE_LV,
                bPlayerData, true, GetCurrentGachiStar());
        }
    }

    /// <summary>
    /// Needs an active arena season, because its id is read directly.
    /// </summary>
    public void SendBattleResultGachi(List<string> winers, List<string> losers, List<string> drawers) {
        service.SendBattleResultGachi(CurrentArenaSeason.Id, winers, losers, drawers);
    }

    /// <summary>
    /// Result and give-up share the UpdateBattleResultGachiMsg payload and differ only in message
    /// code.
    /// </summary>
    public void SentArenaResult(Gameprotobuf.UpdateBattleResultGachiMsg msg)
    {
        service.SendMessage(Gameprotobuf.MessagePackage.MessageCode.UPDATE_BATTLE_RESULT_GACHI, Gameprotobuf.MessagePackage.PackageType.ROOM, Gameprotobuf.UpdateBattleResultGachiMsg.SerializeToBytes(msg));
    }

    public void SentArenaGiveUp(Gameprotobuf.UpdateBattleResultGachiMsg msg)
    {
        service.SendMessage(Gameprotobuf.MessagePackage.MessageCode.END_ARENA_BATTLE, Gameprotobuf.MessagePackage.PackageType.ROOM, Gameprotobuf.UpdateBattleResultGachiMsg.SerializeToBytes(msg));
    }
    #endregion

    /// <summary>
    /// Empties the chat buffer and stops further buffering until a join or create method turns it
    /// back on.
    /// </summary>
    private void ClearGameTalkCache() {
        gameTalkCache.Clear();
        enableGameTalkCache = false;
    }

    /// <summary>
    /// Returns a snapshot of buffered chat, then clears and disables the buffer, so a second call
    /// returns an empty list.
    /// </summary>
    public List<GameTalkMsg> GetGameTalkMessage() {
        List<GameTalkMsg> msgs = new List<GameTalkMsg>(gameTalkCache);
        ClearGameTalkCache();
        return msgs;
    }

    public void GetPlayerInfos() {
        service.GetPlayerInfos();
    }

    /// <summary>
    /// Writes the selected monster indexes into the user's custom data, sends it and keeps the new
    /// bytes locally. Only the first member with that id is changed.
    /// </summary>
    public void UserSelectMonster(string userId, List<int> selectedMonster, bool forceReady = false) {
        for (int i = 0; i < RoomMembers.Count; i++) {
            PlayerDto player = RoomMembers[i];
            if (player.Id == userId) {
                PlayerData playerData = PlayerData.Deserialize(player.CustomData);
                playerData.SelectMonster = selectedMonster;
                byte[] bPlayerData = PlayerData.SerializeToBytes(playerData);
                service.UserUpdateCustomData(userId, bPlayerData);
                player.CustomData = bPlayerData;
                RoomMembers[i] = player;
                break;
            }
        }
    }

    /// <summary>
    /// Client-side test of whether the local team may join a listed room. The leader's level must
    /// lie within MinPoint..MaxPoint, and the attribute filter must be empty or list the leader's
    /// attribute. The master must be a friend if the room requires it, and the guild must match if
    /// the room requires it. Example: MinPoint 10, MaxPoint 50, a level-30 FIRE leader and filter
    /// [FIRE] pass the first two tests. A room with no filter list, or a team without monsters,
    /// never matches.
    /// </summary>
    public bool IsMatchingRoom(ShownRoom room, AppData.UserTeam userTeam = null) {
        if (room.AttributeTypeFilter == null) {
            return false;
        }
        if (userTeam == null) {
            userTeam = SF.Get<TeamService>().GetCurrentTeam();
        }
        AppData.UserMonster leaderMonster = userTeam.UserMonsterList.FirstOrDefault();
        if (leaderMonster == null) {
            return false;
        }
        string guildId = null;
        AppData.UserGuild currentGuild = SF.Get<GuildService>().GetMyGuildInData();
        if (currentGuild != null) {
            guildId = currentGuild.GuildId;
        }
        return (room.MinPoint <= leaderMonster.Level && leaderMonster.Level <= room.MaxPoint)
            && (room.AttributeTypeFilter.Count == 0 || room.AttributeTypeFilter.Contains(leaderMonster.AttributeType.ToString()))
            && (!room.CheckFriend || SF.Get<UserFriendService>().IsFriend(room.MasterId))
            && (!room.CheckGuild || guildId == room.GuildId);
    }

    /// <summary>
    /// Replaces the local user's monster list, up to three, in custom data, sends it to everyone
    /// and stores the bytes locally.
    /// </summary>
    public void UserUpdateTeam(List<AppData.UserMonster> monsters) {
        for (int i = 0; i < RoomMembers.Count; i++) {
            PlayerDto player = RoomMembers[i];
            if (player.Id == Me.Id) {
                // update player data
                List<UserMonster> userMonsters = GetUserMonsterProto(monsters, 3);
                PlayerData playerData = PlayerData.Deserialize(player.CustomData);
                playerData.ListUserMonster = userMonsters;
                byte[] bPlayerData = PlayerData.SerializeToBytes(playerData);
                // send everyone
                service.UserUpdateCustomData(Me.Id, bPlayerData);
                RoomMembers[i].CustomData = bPlayerData;
                break;
            }
        }
    }

    /// <summary>
    /// Always empties the cache; disableCache also stops further recording.
    /// </summary>
    public void ClearQuitRoomCache(bool disableCache) {
        if (disableCache) {
            enableQuitRoomCache = false;
        }

        quitRoomCache.Clear();
    }

    public void ClearStartGameCache(bool disableCache) {
        if (disableCache) {
            enableStartGameCache = false;
        }
        startGameCache.Clear();
    }

    /// <summary>
    /// Snapshot, then clear and disable, as with chat.
    /// </summary>
    public List<QuitRoomMsg> GetQuitRoomMessage() {
        List<QuitRoomMsg> msgs = new List<QuitRoomMsg>(quitRoomCache);
        ClearQuitRoomCache(true);
        return msgs;
    }

    public List<object> GetStartGameMessage() {
        List<object> msgs = new List<object>(startGameCache);
        ClearStartGameCache(true);
        return msgs;
    }

    /// <summary>
    /// Converts exactly num monsters by direct indexing, so a list shorter than num, or null,
    /// throws. The callers pass 2 for multi and 3 for PvP.
    /// </summary>
    public static PlayerData GetPlayerDataProto(List<AppData.UserMonster> userMonsters, int num) {
        PlayerData playerData = new PlayerData();
        List<UserMonster> pUserMonsters = new List<UserMonster>();
        Logger.Log("userMonsters : " + (userMonsters != null ? userMonsters.Count.ToString() : "NULLL"));
        for (int i = 0; i < num; i++) {
            Logger.Log("Convert monster: " + userMonsters[i]);
            UserMonster userMonster = LanbetoProtoBufUltis.ConvertUserMonster(userMonsters[i]);
            pUserMonsters.Add(userMonster);
        }

        playerData.ListUserMonster = pUserMonsters;

        return playerData;
    }

    /// <summary>
    /// Converts up to num monsters, skipping indexes past the end of the list and null conversions,
    /// so the result can be shorter. Example: two monsters with num 3 give two entries.
    /// </summary>
    public static List<UserMonster> GetUserMonsterProto(List<AppData.UserMonster> userMonsters, int num) {
        List<UserMonster> pUserMonsters = new List<UserMonster>();
        for (int i = 0; i < num; i++) {
            if (i < userMonsters.Count) {
                UserMonster userMonster = LanbetoProtoBufUltis.ConvertUserMonster(userMonsters[i]);
                if (userMonster != null) {
                    pUserMonsters.Add(userMonster);
                }
            }
        }
        
        return pUserMonsters;
    }

    public static UserMonster GetBattleProto(AppData.UserMonster userMonster) {
        return LanbetoProtoBufUltis.ConvertUserMonster(userMonster);
    }

	/// <summary>
	/// Returns null when the custom data holds no monsters, otherwise one converted monster per
	/// entry.
	/// </summary>
	public static List<AppData.UserMonster> GetUserMonsterList(Gameprotobuf.PlayerDto player) {
        PlayerData playerData = PlayerData.Deserialize(player.CustomData);
        if (playerData == null || playerData.ListUserMonster == null || playerData.ListUserMonster.Count == 0) {
            return null;
        }
        List<AppData.UserMonster> userMonsters = new List<AppData.UserMonster>();
        for (int i = 0; i < playerData.ListUserMonster.Count; i++) {
			AppData.UserMonster userMonster = LanbetoProtoBufUltis.ConvertUserMonster(playerData.ListUserMonster[i]);
            userMonsters.Add(userMonster);
        }
        return userMonsters;
    }

    /// <summary>
    /// Returns the first monster in a room's custom data, or null when there is none. Only
    /// UnityException is caught, so other decoding errors still propagate.
    /// </summary>
    public static AppData.UserMonster GetUserMonster(ShownRoom room) {
        AppData.UserMonster userMonster = null;
        if (room.CustomData != null) {
            try {
                PlayerData playerData = PlayerData.Deserialize(room.CustomData);
                UserMonster pUserMonster = playerData.ListUserMonster[0];
                userMonster = LanbetoProtoBufUltis.ConvertUserMonster(pUserMonster);
            }
            catch (UnityException ex) {
                Logger.Log("Parse error, maybe old app! " + ex);
            }
        }
        return userMonster;
    }

    /// <summary>
    /// Unlike GetUserMonster, there is no null or error handling: the room must carry custom data
    /// with at least one monster.
    /// </summary>
    public static AppData.UserMonster GetUserMonsterPvP(ShownRoom room) {
        PlayerData playerData = PlayerData.Deserialize(room.CustomData);
        return LanbetoProtoBufUltis.ConvertUserMonster(playerData.ListUserMonster[0]);
    }

    /// <summary>
    /// Unity calls this when the object is destroyed; the socket is closed, but the service
    /// reference is kept.
    /// </summary>
    void OnDestroy() {
        if (service != null) {
            service.CloseConnection();
        }
    }

    public PlayerDto GetMember(string id) {
        PlayerDto pl = null;
        foreach (PlayerDto player in RoomMembers) {
            if (player.Id == id) {
                pl = player;
                break;
            }
        }
        return pl;
    }

    #region HANDLE NETWORK DISCONNECTION

    /// <summary>
    /// Needs a service. Removes the close hook so a dropped socket does not notify the screen, and
    /// saves the battle type under room_type. Then tells the service to keep the connection and
    /// caches the room id and passcode.
    /// </summary>
    public void KeepConnection(BattleType type, string passCode) {        
        OnWebsocketClose = null;
        PlayerPrefs.SetString("room_type", type.ToString());
        PlayerPrefs.Save();
        keepConnection = true;
        service.KeepConnection();
        CacheRoom(passCode);
    }

    /// <summary>
    /// Clears the keep flag and runs a full Connect, which closes any socket still open.
    /// </summary>
    public void Reconnect(bool connectAsync = false) {
        keepConnection = false;
        Connect(connectAsync);
    }

    /// <summary>
    /// Writes the time, room id and passcode together; HasCachedHost relies on last_host being
    /// written along with tmp_room.
    /// </summary>
    public void CacheRoom(string passCode) {
        if (CurRoomMsg != null) {
            // Cache infomation
            PlayerPrefs.SetString("last_host", TimeHelper.GetJPTime().ToString());
            PlayerPrefs.SetString("tmp_room", CurRoomMsg.Room.Id);
            PlayerPrefs.SetString("pass_code", passCode);
            PlayerPrefs.Save();
        }
    }

    /// <summary>
    /// A cached room counts only if it was saved within 120 seconds of the time
    /// TimeHelper.GetJPTime now returns. Example: saved 90 seconds ago is valid, 150 seconds ago is
    /// not. Expired entries are left in place.
    /// </summary>
    public bool HasCachedHost() {
        string room = PlayerPrefs.GetString("tmp_room");
        if (string.IsNullOrEmpty(room)) {
            return false;
        }
        string lastHost = PlayerPrefs.GetString("last_host");
        DateTime d = DateTime.Parse(lastHost);
        if (TimeHelper.GetJPTime().Subtract(d).TotalSeconds > 120) {
            // Expired, should clear cache
            return false;
        }
        return true;
    }

    /// <summary>
    /// Returns the cached room id; clear empties it, so HasCachedHost reports false afterwards.
    /// </summary>
    public string GetCachedHost(bool clear) {
        string tmpRoom = PlayerPrefs.GetString("tmp_room");
        if (clear) {
            PlayerPrefs.SetString("tmp_room", string.Empty);
            PlayerPrefs.Save();
        }
        return tmpRoom;
    }

    #endregion

    public void ChangePasscode(string passCode) {
        Logger.Log("Host change passcode: " + passCode);
        service.ChangePasscode(passCode);
    }

    public void ChangeGuildId(string guildId) {
        Logger.Log("Host change guildId: " + guildId);
        service.ChangeGuildIdcode(guildId);
    }

    public void ChangeCheckFriend(bool needCheck) {
        Logger.Log("Host change CheckFriend: " + needCheck);
        service.ChangeCheckFriend(needCheck);
    }

    /// <summary>
    /// Total monsters selected across all members, decoded from each member's custom data.
    /// </summary>
    public int GetSelectedNum() {
        int selectedNum = 0;
        for (int i = 0; i < RoomMembers.Count; i++) {
            PlayerDto player = RoomMembers[i];
            var data = PlayerData.Deserialize(player.CustomData);
            selectedNum += data.SelectMonster.Count;
        }
        return selectedNum;
    }

    /// <summary>
    /// How many monsters a member may select. With a team cap of 3, each member gets 1, and the
    /// strongest also gets the open slots: with 2 members, the strongest gets 2 and the other 1. A
    /// cap of 1 gives 3. Other caps give 3 while slots are open; when full, the strongest gets 2
    /// and the rest 1. Returns 0 when no strongest member is found, which includes rooms with one
    /// or no members.
    /// </summary>
    public int GetSelectableNum(string id, PlayerTeam team) {
        int maxMemberNum = GetMaxMemberNum(team);
        int leftMemberNum = GetLeftMemberNum(team);
        string strongestMember = GetStrongestMemberInTeam(team);
        if (string.IsNullOrEmpty(strongestMember)) {
            return 0;
        }
        int result = 0;
        if (maxMemberNum == 3) {
            result = 1;
            if (id == strongestMember) {
                result += leftMemberNum;
            }
            return result;
        }
        if (maxMemberNum == 1) {
            // evrario
            return 3;
        }
        if (leftMemberNum == 0) {
            if (id != strongestMember) {
                result = 1;
            }
            else {
                result = 2;
            }
        }
        else {
            result = 3;
        }
        return result;
    }

    /// <summary>
    /// Returns 0 without a room, otherwise the cap of the given team; any team other than TeamA
    /// reads MaxPlayerB.
    /// </summary>
    public int GetMaxMemberNum(PlayerTeam team) {
        if (CurRoomMsg == null) {
            return 0;
        }

        int maxMemberNum = 0;
        if (team == PlayerTeam.TeamA) {
            maxMemberNum = CurRoomMsg.Room.MaxPlayerA;
        }
        else {
            maxMemberNum = CurRoomMsg.Room.MaxPlayerB;
        }

        return maxMemberNum;
    }

    /// <summary>
    /// Open slots in a team are the cap minus the members on that team. Example: a cap of 3 with 2
    /// members gives 1. A room with one or no members reports 0.
    /// </summary>
    public int GetLeftMemberNum(PlayerTeam team) {
        if (RoomMembers == null || RoomMembers.Count <= 1) {
            return 0;
        }

        int maxMemberNum = GetMaxMemberNum(team);
        int leftNum = 0;
        for (int i = 0; i < RoomMembers.Count; i++) {
            if (RoomMembers[i].Team == team) {
                leftNum++;
            }
        }
        return maxMemberNum - leftNum;
    }

    /// <summary>
    /// When the team is full, returns the member with the lowest slot at or below 7, and ties go to
    /// the later entry. Otherwise returns a member with the highest Rank in its custom data. Ties
    /// are broken after seeding UnityEngine.Random with the tie count, which also resets the shared
    /// random state for later callers. Example: one candidate gives Range(0, 0), which returns 0.
    /// </summary>
    public string GetStrongestMemberInTeam(PlayerTeam teamType) {
        if (RoomMembers == null || RoomMembers.Count <= 1) {
            return null;
        }
        List<PlayerDto> clone = new List<PlayerDto>(RoomMembers);
        List<PlayerDto> temp = new List<PlayerDto>();
        for (int i = 0; i < clone.Count; i++) {
            if (clone[i].Team == teamType) {
                temp.Add(clone[i]);
            }
        }
        // Team is full, return master in this team
        if (GetLeftMemberNum(teamType) == 0) {
            uint masterSlot = 7;
            int index = -1;

            for (int i = 0; i < temp.Count; i++) {
                if (temp[i].Slot <= masterSlot) {
                    masterSlot = temp[i].Slot;
                    index = i;
                }
            }
            return temp[index].Id;
        }
        // Found max rank
        int maxRank = -1;
        for (int i = 0; i < temp.Count; i++) {
            PlayerData data = PlayerData.Deserialize(temp[i].CustomData);
            int rank = data.Rank;
            if (rank > maxRank) {
                maxRank = rank;
            }
        }
        // Get player with max rank
        List<PlayerDto> mostLevelMembers = new List<PlayerDto>();
        foreach (PlayerDto player in temp) {
            PlayerData data = PlayerData.Deserialize(player.CustomData);
            int rank = data.Rank;
            if (rank == maxRank) {
                mostLevelMembers.Add(player);
            }
        }
        // If more than 2, random it
        UnityEngine.Random.seed = mostLevelMembers.Count;
        int pickedIndex = UnityEngine.Random.Range(0, mostLevelMembers.Count - 1);
        if (pickedIndex < mostLevelMembers.Count && mostLevelMembers.Count > 0) {
            return mostLevelMembers[pickedIndex].Id;
        }
        return null;
    }

    #region GOODJOB

    /// <summary>
    /// goodjobCache maps a user id to a fetched good-job count; getGoodjobCallbackCache holds at
    /// most one pending callback per user id.
    /// </summary>
    Dictionary<string, int> goodjobCache = new Dictionary<string, int>();
    Dictionary<string, Action<int>> getGoodjobCallbackCache = new Dictionary<string, Action<int>>();

    /// <summary>
    /// Answers synchronously when the count is cached. Otherwise stores the callback and starts a
    /// fetch. The stored callback replaces any earlier pending one for the same user, so only the
    /// latest caller receives the result.
    /// </summary>
    public void GetGoodjob(string userId, Action<int> result) {
        if (goodjobCache.ContainsKey(userId)) {
            
            result(goodjobCache[userId]);
            return;
        }

        if (getGoodjobCallbackCache.ContainsKey(userId)) 
        {
            getGoodjobCallbackCache[userId] = result;
        }
        else 
        {
            getGoodjobCallbackCache.Add(userId, result);
        }
        CacheGoodjob(userId);
    }

    /// <summary>
    /// Lets callers seed or overwrite a count without a fetch.
    /// </summary>
    public void CacheGoodjob(string userId, int num) {
        if (goodjobCache.ContainsKey(userId)) {
            goodjobCache[userId] = num;
        }
        else {
            goodjobCache.Add(userId, num);
        }
    }

    private void CacheGoodjob(string userId) {
        UserInfoServiceAsync.GetUserInfoCommon(userId, OnGetGoodjobComplete, OnGetGoodjobError, OnGetGoodjobCallback);
    }

    /// <summary>
    /// Parses the raw response and forwards it to OnGetGoodjobCallback.
    /// </summary>
    public void OnGetGoodjobComplete(string str, Dictionary<string, object> dict, Action<UserInfoService.UserInfoResult> res) {
        UserInfoService.OnGetUserInfoCommon(str, dict, OnGetGoodjobCallback);
    }

    /// <summary>
    /// Uses only the first returned user. Its count is cached under its own id, and the pending
    /// callback for that id runs once and is removed.
    /// </summary>
    public void OnGetGoodjobCallback(UserInfoService.UserInfoResult u) {
        if (u != null && u.userInfoCommonLst != null && u.userInfoCommonLst.Count > 0) 
        {
            AppData.UserInfoCommon info = u.userInfoCommonLst[0];

            if (goodjobCache.ContainsKey(info.Id)) 
            {
                goodjobCache[info.Id] = info.GoodJob;
            }
            else 
            {
                goodjobCache.Add(info.Id, info.GoodJob);
            }

            if (getGoodjobCallbackCache.ContainsKey(info.Id)) 
            {
                getGoodjobCallbackCache[info.Id](info.GoodJob);
                getGoodjobCallbackCache.Remove(info.Id);
            }
        }
    }

    /// <summary>
    /// Nothing is done on error, so the pending callback stays stored until a later successful
    /// fetch for that user.
    /// </summary>
    public void OnGetGoodjobError(APIBase<Dictionary<string, object>> api, string str, Action<UserInfoService.UserInfoResult> res) {
    }
    #endregion

    #region MULTI-BOTS

    /// <summary>
    /// Simulates a multi room locally. A room with a new GUID and the local user as ready master in
    /// slot 1 is passed straight to OnAcceptJoinRoom. Three generated users then join one at a
    /// time, each delay growing by a random 0.5 to 1.5 seconds. The third therefore arrives between
    /// 1.5 and 4.5 seconds. Returns the scheduled Run handles.
    /// </summary>
    public List<Run> CreateMutliBotsRoom(string stageId) {
        RoomDto pRoom = new RoomDto {
            Id = GuidService.GetGUID(),
            StageId = stageId,
            Master = Me.CustomerId,
            Status = RoomStatus.Available,
            RoomType = RoomType.MULTI
        };
        List<PlayerDto> players = new List<PlayerDto> {
            CreatePlayer(Me, TeamService.GetCurrentTeam().UserMonsterList, 2, 1, PlayerTeam.TeamA, true, true)
        };
        AcceptRoomMsg acceptRoomMsg = new AcceptRoomMsg {
            Room = pRoom,
            Members = players
        };

        // Fake online member
        OnAcceptJoinRoom(acceptRoomMsg);
        float time = UnityEngine.Random.Range(0.5f, 1.5f);
        List<Run> action = new List<Run>();
        for (int i = 0; i < 3; i++) {
            // time is read when each run is scheduled, so the later increments do not change
            // earlier delays.
            action.Add(Run.After(time, () => {
                AppData.UserInfoCommon tmp = SF.Get<StageService>().GenerateTempUser(1, AttributeTypeEnum.NONE, AttributeTypeEnum.FIRE).FirstOrDefault();
                // Each fake member takes the next slot (2, 3, then 4) and two copies of its friend
                // monster. The whole shared list is announced again through OnAcceptJoinRoom each
                // time.
                players.Add(CreatePlayer(tmp, new List<AppData.UserMonster> { tmp.FriendMonster, tmp.FriendMonster }, 2, players.Count + 1, PlayerTeam.TeamA, false, true));
                AcceptRoomMsg test = new AcceptRoomMsg {
                    Room = pRoom,
                    Members = players
                };
                OnAcceptJoinRoom(test);
            }));
            time += UnityEngine.Random.Range(0.5f, 1.5f);
        }
        return action;
    }
    public void ClearBots()
    {
        tmpBots.Clear();
        bots.Clear();

    }

    /// <summary>
    /// Handles bot user data from the stage history or the offline fallback. It does nothing once
    /// fetchingBotData is false, so a server reply arriving after the fallback is discarded. Needs
    /// at least three users, because the first bot borrows the second user's friend monster. The
    /// bots fill team A slots 2 to 4 with titles cleared, converted to Player records with the team
    /// stored as an int.
    /// </summary>
    void GetBotCallback(List<AppData.UserInfoCommon> listUser) {
        if (!fetchingBotData) {
            return;
        }
        tmpBots.Clear();
        bots.Clear();
        for (int i = 0; i < 3; i++) {
            AppData.UserInfoCommon botInfo = listUser[i];
            botInfo.HeadTitle = string.Empty;
            botInfo.TailTitle = string.Empty;
            PlayerDto player = null;
            if (i == 0) {
                player = CreatePlayer(botInfo, new List<AppData.UserMonster> { botInfo.FriendMonster, listUser[i + 1].FriendMonster }, 2, i + 2, PlayerTeam.TeamA, false, true);
            }
            else {
                player = CreatePlayer(botInfo, new List<AppData.UserMonster> { botInfo.FriendMonster, botInfo.FriendMonster }, 2, i + 2, PlayerTeam.TeamA, false, true);
            }
            Player p = new Player {
                Id = player.Id,
                CustomData = player.CustomData,
                Master = player.Master,
                Name = player.Name,
                Point = player.Point,
                Ready = player.Ready,
                Slot = player.Slot,
                Team = (int)player.Team
            };
            tmpBots.Add(p);
        }
        fetchingBotData = false;
    }

    /// <summary>
    /// Replaces the staged bots with the single given player.
    /// </summary>
    public void GetBotArenaTraning(Player player)
    {
        tmpBots.Clear();
        bots.Clear();
        tmpBots.Add(player);
    }
    /// <summary>
    /// Stages one PvP bot with id BOT in slot 2 of team 2. Server bot data is decoded and encoded
    /// again unchanged. Without it, a bot is built from three generated users, one monster each.
    /// Its rank and good-job count are random integers near the local user's; Random.Range excludes
    /// the maximum, so rank 50 gives 40 to 59.
    /// </summary>
    public void GetBotPvPCallback(BotInfoMatchingMsg botInfo) {
        tmpBots.Clear();
        bots.Clear();
        // Get bot character
        if (botInfo != null) {
            PlayerData botData = PlayerData.Deserialize(botInfo.BotData);
            Player player = new Player {
                Id = "BOT",
                Master = false,
                Name = botInfo.UserName,
                Point = 0,
                Ready = false,
                Slot = 2,
                Team = 2,
                CustomData = PlayerData.SerializeToBytes(botData)
            };
            tmpBots.Add(player);
        }
        else {
            StageService ss = SF.Get<StageService>();
            List<AppData.UserInfoCommon> temps = ss.GenerateTempUser(3, Battle.DamageFormular.GetResitAttribute(AttributeTypeEnum.NONE), AttributeTypeEnum.NONE);
            PlayerDto botPlayer = CreatePlayer(temps[0], new List<AppData.UserMonster> { temps[0].FriendMonster, temps[1].FriendMonster, temps[2].FriendMonster }, 3, 2, PlayerTeam.TeamB, false, true);
            PlayerData botData = PlayerData.Deserialize(botPlayer.CustomData);
            botData.Rank = UnityEngine.Random.Range(Me.Rank - 10, Me.Rank + 10);
            botData.GoodJobNum = UnityEngine.Random.Range(Me.GoodJob - 10, Me.GoodJob + 10);
            botData.SelectMonster = new List<int> { 0, 1, 2 };
            botPlayer.CustomData = PlayerData.SerializeToBytes(botData);
            Player player = new Player {
                Id = "BOT",
                Master = false,
                Name = RandomService.GenerateJpName(),
                Point = 0,
                Ready = false,
                Slot = 2,
                Team = 2,
                CustomData = botPlayer.CustomData
            };
            tmpBots.Add(player);
        }
    }
           

    /// <summary>
    /// Offline fallback. Three users are generated against the resist attribute of the stage's
    /// recommended attribute. They go to GetBotCallback while fetchingBotData is still true, so
    /// they are accepted.
    /// </summary>
    void GenBotsOffline(string stageId) {
        Logger.Log("Cannot get any bots from server, creating offline bot...");
        AttributeTypeEnum resitAttribute;
        StageService ss = SF.Get<StageService>();
        MasterStage ms = ss.GetMasterStage(stageId);
        resitAttribute = ms.AttributeMonsterRecommend;
        List<AppData.UserInfoCommon> temps = new List<AppData.UserInfoCommon>();
        temps.AddRange(ss.GenerateTempUser(3, Battle.DamageFormular.GetResitAttribute(resitAttribute), AttributeTypeEnum.NONE));
        GetBotCallback(temps);
        fetchingBotData = false;
    }

    /// <summary>
    /// Coroutine that requests bot data for a stage and waits frame by frame. Stage ids 451, 453,
    /// 455, 457 and 459 are looked up as the id one lower; every other id is used unchanged.
    /// </summary>
    public IEnumerator CreateBots(string _stageId) {
        string stageID = string.Empty;
        switch (_stageId) {
            case "451":
                stageID = "450";
                break;
            case "453":
                stageID = "452";
                break;
            case "455":
                stageID = "454";
                break;
            case "457":
                stageID = "456";
                break;
            case "459":
                stageID = "458";
                break;
            default:
                stageID = _stageId;
                break;
        }
        UnityEngine.Debug.Log("Create Bots: Stage " + stageID);
        fetchingBotData = true;
        SF.Get<StageService>().GetStageHistory(stageID, 3, GetBotCallback);
        float time = 0;
        while (fetchingBotData) {
            yield return null;
            time += Time.deltaTime;
            // time sums Time.deltaTime once per frame, so the 6-second limit follows scaled game
            // time. Past it, offline bots are built and the loop ends.
            if (time > 6) {
                GenBotsOffline(stageID);
                break;
            }
        }
    }

    /// <summary>
    /// Stores the room's custom data bytes on curRoomMsg and takes its bot list as the published
    /// bots. Null data, or no room, changes nothing.
    /// </summary>
    void ParseBots(byte[] data) {
        if (data != null && curRoomMsg != null)
        {
            PlayerData roomData = PlayerData.Deserialize(data);
            curRoomMsg.Room.CustomData = data;
            bots = roomData.Bots;
        }
    }

    /// <summary>
    /// Converts published bots to member records, appending NPC to each id and marking them as
    /// bots; returns an empty list without a room.
    /// </summary>
    public List<PlayerDto> GetBots() {
        if (curRoomMsg == null) {
            return new List<PlayerDto>();
        }
        List<PlayerDto> players = new List<PlayerDto>();

        for (int i = 0; i < bots.Count; i++) {
            PlayerDto player = new PlayerDto {
                Id = bots[i].Id + "NPC",
                CustomData = bots[i].CustomData,
                Name = bots[i].Name,
                Master = bots[i].Master,
                Point = bots[i].Point,
                Ready = bots[i].Ready,
                Slot = bots[i].Slot,
                Team = (PlayerTeam)bots[i].Team,
                Bot = true
            };
            players.Add(player);
        }
        return players;
    }

    /// <summary>
    /// Publishes the staged PvP bot locally and needs a room and at least one staged bot. bots
    /// becomes the same list object as tmpBots, and the room's custom data is rewritten with it.
    /// The first bot is appended to the members, and the first member is forced into slot 1 of team
    /// A.
    /// </summary>
    public void UpdateBotPvP() {
        bots = tmpBots;
        PlayerData data = PlayerData.Deserialize(curRoomMsg.Room.CustomData);
        data.Bots = tmpBots;
        curRoomMsg.Room.CustomData = PlayerData.SerializeToBytes(data);
        roomMembers.Add(_Instance.GetBots()[0]);
        roomMembers[0].Slot = 1;
        roomMembers[0].Team = PlayerTeam.TeamA;
    }

    // REGION CHANGE BOT BY TIME INTERVAL

	public List<Run> UpdateBots(int botNum)
	{
        // Schedules bot i to appear i seconds from now, for at most botNum and the number staged.
        // Each run sets the shared object's bot list to its own snapshot of the first i+1 bots
        // before serializing, because the loop keeps adding to that list. Example: botNum 3 with
        // two staged bots sends [b0] at once and [b0, b1] after 1 second.
        List<Run> action = new List<Run>();
        List<Player> listBots = new List<Player>(tmpBots);
        if (service != null && curRoomMsg != null)
        {
            PlayerData roomCustomData = PlayerData.Deserialize(curRoomMsg.Room.CustomData);
            roomCustomData.Bots = new List<Player>();
            for (int i = 0; i < botNum; i++)
            {
                // fake online bots
                if (i < listBots.Count)
                {
                    roomCustomData.Bots.Add(listBots[i]);
                    List<Player> cloneBot = new List<Player>(roomCustomData.Bots);
                    // Send a update bots message to server
                    if (listBots.Count > i)
                    {
                        // The delay is i seconds: the first bot is sent at once, and each further
                        // one a second later.
                        action.Add(Run.After(i, () =>
                        {
                            roomCustomData.Bots = cloneBot;
                            if (curRoomMsg != null)
                                service.UpdateRoomCustomData(curRoomMsg.Room.Id, PlayerData.SerializeToBytes(roomCustomData));
                        }));
                    }
                        
                }
            }
        }
		return action;
	}

	#endregion MULTI-BOTS

	#region STATIC

	/// <summary>
	/// True while fewer than 100 multi records are stored.
	/// </summary>
	public bool IsNewbie() {
        return CRUDFactory.GetCRUDByModel<AppData.UserMulti>().Count() < 100;
    }

    /// <summary>
    /// True with no member list or with at most one non-bot member.
    /// </summary>
    public bool IsAlone() {
        if (roomMembers == null) {
            return true;
        }
        int cnt = 0;
        for (int i = 0; i < roomMembers.Count; i++) {
            if (!roomMembers[i].Bot) {
                cnt++;
            }
        }
        return cnt <= 1;
    }

    /// <summary>
    /// Counts non-bot members; a missing list returns 3.
    /// </summary>
    public int RealUserCount() {
        if (roomMembers == null) {
            return 3;
        }
        int cnt = 0;
        for (int i = 0; i < roomMembers.Count; i++) {
            if (!roomMembers[i].Bot) {
                cnt++;
            }
        }
        return cnt;
    }

    /// <summary>
    /// Builds a member record whose custom data holds up to monsterNum monsters plus rank, good-job
    /// count and title. This overload takes the title from Shougo; the UserInfo overload below
    /// takes it from GetShougou.
    /// </summary>
    public static PlayerDto CreatePlayer(AppData.UserInfoCommon userInfo, List<AppData.UserMonster> userMonsters,
        int monsterNum, int slot, PlayerTeam team, bool iMaster, bool iReady) {
        PlayerDto player = new PlayerDto {
            Id = userInfo.Id,
            Name = userInfo.Nickname,
            Team = team,
            Master = iMaster,
            Slot = (uint)slot,
            Ready = iReady
        };
        List<UserMonster> pUserMonsters = GetUserMonsterProto(userMonsters, monsterNum);
        PlayerData playerData = new PlayerData {
            ListUserMonster = pUserMonsters,
            Rank = userInfo.Rank,
            GoodJobNum = userInfo.GoodJob,
            Shougou = userInfo.Shougo
        };
        player.CustomData = PlayerData.SerializeToBytes(playerData);
        return player;
    }

    public static PlayerDto CreatePlayer(AppData.UserInfo userInfo, List<AppData.UserMonster> userMonsters,
        int monsterNum, int slot, PlayerTeam team, bool iMaster, bool iReady)
    {
        PlayerDto player = new PlayerDto {
            Id = userInfo.Id,
            Name = userInfo.Nickname,
            Team = team,
            Master = iMaster,
            Slot = (uint)slot,
            Ready = iReady
        };
        List<UserMonster> pUserMonsters = GetUserMonsterProto(userMonsters, monsterNum);
        PlayerData playerData = new PlayerData {
            ListUserMonster = pUserMonsters,
            Rank = userInfo.Rank,
            GoodJobNum = userInfo.GoodJob,
            Shougou = userInfo.GetShougou
        };
        player.CustomData = PlayerData.SerializeToBytes(playerData);
        return player;
    }
    #endregion

    /// <summary>
    /// Read from the common user info on every call rather than cached.
    /// </summary>
    public int GetCurrentGachiStar() {
        return UserCommonService.GetCurentUserInfoConmmon().GachiStar;
    }

    public void CancelMatching()
    {
        service.SendCancelMatching();
    }

    public RoomSetting CachedRoomSetting { 
        get {
            return cachedRoomSetting;
        }
        set {
            cachedRoomSetting = value;
        }
    }

    public MultiData.RoomInfo CachedRoomInfo { 
        get {
            return cachedRoomInfo;
        }
        set {
            cachedRoomInfo = value;
        }
    }

    /// <summary>
    /// Both halves of an invite cached at startup must be present.
    /// </summary>
    public bool HasCachedRoom {
        get {
            return cachedRoomSetting != null && cachedRoomInfo != null;
        }
    }

    /// <summary>
    /// Reads cachedRoomInfo directly, so check HasCachedRoom first.
    /// </summary>
    public BattleType CachedRoomType {
        get {
            return cachedRoomInfo.BattleType;
        }
    }

    /// <summary>
    /// Acts on an invite cached at startup and returns true when it joins. With a fresh cached host
    /// for a different room, nothing happens. For the same room, or when no fresh host is cached,
    /// it joins through JoinRoomFromOutside. Without a cached invite it returns false.
    /// </summary>
    public bool CheckStart() {
        Logger.Log("room info: " + cachedRoomInfo);
        Logger.Log("room setting: " + cachedRoomSetting);
        bool isInSameRoom = false;
        if (_Instance.HasCachedRoom) {
            if (HasCachedHost()) {
                
                // A different room: nothing is joined, and the cached invite stays.
                if (GetCachedHost(false) != CachedRoomInfo.Id)
				{
					
                }
                else {
                    JoinRoomFromOutside();
                    isInSameRoom = true;
                }
            }
            else {
                JoinRoomFromOutside();
                isInSameRoom = true;
            }
        }
        else if (HasCachedHost()) {
        }
        return isInSameRoom;
    }

    /// <summary>
    /// Multi invites go to JoinMulti; every other battle type goes to JoinPvP.
    /// </summary>
    public void JoinRoomFromOutside() {
        if (CachedRoomType == BattleType.MULTI) {
            JoinMulti();
        }
        else {
            JoinPvP();
        }
    }

    #region MULTI QR CODE

    /// <summary>
    /// Handles a scanned room code and ignores it during a tutorial. On the StartGame scene the
    /// parsed room is cached for CheckStart. Otherwise battle scenes show an invite-blocked dialog.
    /// Multi invites are dropped while a game controller exists, a room is held or the room scene
    /// is open; they then pass mission checks before connecting and opening team selection. PvP
    /// invites follow a similar chain with their own missions and the arena training check.
    /// </summary>
    public void ReceiveQRCallback(string qrcodeVal) {
        if (TutorialService.IsTutorial()) {
            return;
        }

        var curState = SceneManager.Instance.CurrentState;
        Logger.Log("~~~DidScanQRCodeOuput: " + qrcodeVal);
        MultiData.RoomInfo roomInfo = GetRoomInfoFromURL(qrcodeVal);
        // The passcode comes from the parsed room info; multi joins set it to null again before
        // use.
        RoomSetting roomSetting = new RoomSetting(string.Empty, roomInfo.PassCode, false, false, 0, 99, roomInfo.PointType, null);
        bool isCache = false;
        if (Application.loadedLevelName == "StartGame") {
            //Cache data and join room right before it change screen
            Logger.Log("~~~Cache room");
            _Instance.CachedRoomInfo = roomInfo;
            _Instance.CachedRoomSetting = roomSetting;
            isCache = true;
        }
        if (!isCache) {
            if (curState != null && curState.ContextEnum == ContextEnum.SCENE_BATTLE) {
                SceneManager.Instance.ShowDialogWithoutHandle(ContextEnum.DIALOG_BLOCK_INVITED);
                return;
            }
            GameController gameController = Battle.GameController.FindObjectOfType<GameController>();
            if (roomInfo.BattleType == BattleType.MULTI) {
                if (gameController != null || _Instance == null || _Instance.CurRoomMsg != null || (curState != null && curState.ContextEnum == ContextEnum.SCENE_ROOM)) {
                    return;
                }

                // With push mission v2, both listed missions must be done; otherwise mission 4
                // must be done. Each failure shows its dialog and stops.
                if (VersionControl.IsApplyPushMissionV2) {
                    if (!IsFinishMission(GameDefine.MISSION_VER2_9)) {
                        SceneManager.Instance.ShowDialogWithoutHandle(ContextEnum.DIALOG_MESSAGE_PUSH_MISSION, null, GameDefine.BLOCK_MULTI_MISSION_9, GameDefine.BLOCK_MULTI_MISSION_9_MSG, SF.Get<MissionService>().FindById(GameDefine.MISSION_VER2_9));
                        return;
                    }
                    else if (!IsFinishMission(GameDefine.MISSION_VER2_13)) {
                        SceneManager.Instance.ShowDialogWithoutHandle(ContextEnum.DIALOG_MESSAGE_PUSH_MISSION, null, GameDefine.CANNOT_JOIN_ROOM_NOT_FINISH_MISSION_V2, GameDefine.CANNOT_JOIN_ROOM_NOT_FINISH_MISSION__V2_MSG, SF.Get<MissionService>().FindById(GameDefine.MISSION_VER2_13));
                        return;
                    }
                }
                else {
                    if (!IsFinishMission(GameDefine.MISSION_4)) {
                        _Instance.Mission4And6NotYetCompleted();
                        return;
                    }
                }

                // Connect closes any current socket, so the join starts on a fresh connection.
                roomSetting.PassCode = null;
                _Instance.Connect();
                // Already on multi team selection: the new room is passed into that screen instead
                // of switching scenes.
                if (curState != null && curState.ContextEnum == ContextEnum.SCENE_SELECT_TEAM_MULTI) {
                    curState.Context.PassParams(roomInfo.Type, roomSetting, roomInfo.Id, MultiRole.GUEST, roomInfo.StageId);
                    SceneSelectTeamMultiViewModel selectTeamMulti = curState.Context as SceneSelectTeamMultiViewModel;
                    if (selectTeamMulti != null) {
                        selectTeamMulti.scrControl.scrollRect.horizontal = true;
                    }
                }
                else {
                    if (curState != null && SceneManager.Instance.IsSceneAnimation(curState.ContextEnum)) {
                        SceneManager.Instance.ForceDestroySceneContext(curState.ContextEnum);
                    }
                    if (curState != null && curState.ContextEnum != ContextEnum.SCENE_ROOM && curState.ContextEnum != ContextEnum.SCENE_MONSTER_DETAIL) {
                        SceneManager.Instance.SwitchState(ContextEnum.SCENE_SELECT_TEAM_MULTI, roomInfo.Type, roomSetting, roomInfo.Id, MultiRole.GUEST, roomInfo.StageId);
                    }
                }
            }
            else if (roomInfo.BattleType == BattleType.PVP) {
                if (gameController != null || _Instance.CurRoomMsg != null) {
                    return;
                }

                if (VersionControl.IsApplyPushMissionV2) {
                    if (!IsFinishMission(GameDefine.MISSION_VER2_18)) {
                        SceneManager.Instance.ShowForceMessageDialog(GameDefine.BLOCK_PVP_MISSION_13, GameDefine.BLOCK_PVP_MISSION_13_MSG, null);
                        return;
                    }
                }
                else {
                    if (!IsFinishMission(GameDefine.MISSION_5) && !VersionControl.IsApplyLockFeature) {
                        Mission4And6NotYetCompleted();
                        return;
                    }
                    if (!IsFinishMission(GameDefine.MISSION_EVOLUTION_MONSTER) && VersionControl.IsApplyLockFeature) {
                        SceneManager.Instance.ShowDialogWithoutHandle(ContextEnum.DIALOG_MESSAGE, null, GameDefine.BLOCK_PVP_MAX_LEVEL_TITLE, GameDefine.BLOCK_PVP_MAX_LEVEL_MSG);
                        return;
                    }
                }

                // From VERSION_3_0_0 on, PvP invites are also blocked while the
                // IS_NEVER_ENTER_SCENE_GUILD_BEFORE preference is true, its default, or while
                // arena training is not COMPLETED. The message then comes from a coroutine behind
                // a loading screen.
                if (VersionControl.IsBetweenVersion(VersionControl.VERSION_3_0_0, string.Empty)) {
                    if (SF.Get<UserPreferenceService>().GetBool(GameDefine.IS_NEVER_ENTER_SCENE_GUILD_BEFORE, true)) {
                        SceneManager.Instance.ShowLoading(true);
                        StartCoroutine(ShowPopupCannotJoinEvrarioViaQRLine());
                        return;
                    }
                    else {
                        TrainingArenaService tutorialService = SF.Get<TrainingArenaService>();
                        TrainingArenaTutorialStageEnum step = tutorialService.CurrentStep;
                        if (step != TrainingArenaTutorialStageEnum.COMPLETED) {
                            SceneManager.Instance.ShowLoading(true);
                            StartCoroutine(ShowPopupCannotJoinEvrarioViaQRLine());
                            return;
                        }
                    }
                }

                _Instance.Connect();

                if (curState != null && SceneManager.Instance.IsSceneAnimation(curState.ContextEnum))
                {
                    SceneManager.Instance.ForceDestroySceneContext(curState.ContextEnum);
                }


                SceneManager.Instance.SwitchState(ContextEnum.SCENE_SELECT_TEAM_PVP, roomInfo.Id, roomSetting, roomInfo.IsPvpArenaRule);
            }
        }
    }

    /// <summary>
    /// Checks every 0.1 seconds until the current scene context is shown. Then, after 2.5 seconds,
    /// it shows the blocking message and hides the loading screen.
    /// </summary>
    IEnumerator ShowPopupCannotJoinEvrarioViaQRLine() {
        while (SceneManager.Instance.CurrentState.Context.Status != BaseContext.ContextStatus.SHOW) {
            yield return new WaitForSeconds(0.1f);
        }
        yield return null;
        Run.After(2.5f, () => {
            SceneManager.Instance.ShowForceMessageDialog(GameDefine.BLOCK_EVRARIO_BEFORE_FINISH_ARENA_TRAINING_TITLE, GameDefine.BLOCK_EVRARIO_BEFORE_FINISH_ARENA_TRAINING_MSG, null);
            SceneManager.Instance.HideLoading();
        });
    }

    /// <summary>
    /// Same flow as ReceiveQRCallback for invite links, with some differences. Empty links are
    /// ignored, and caching also happens on the Title and Loading scenes. No game controller check
    /// is made, and an animating scene is not force-destroyed before switching.
    /// </summary>
    public void ReceiveInviteJoinRoom(string urlInvite) {
        //Forbid joining room when going through tutorial
        if (TutorialService.IsTutorial()) {
            return;
        }

        var curState = SceneManager.Instance.CurrentState;
        if (String.IsNullOrEmpty(urlInvite)) {
            return;
        }

        Logger.Log("~~~DidReceiveInviteJoinRoom: " + urlInvite);
        MultiData.RoomInfo roomInfo = GetRoomInfoFromURL(urlInvite);
        RoomSetting roomSetting = new RoomSetting(string.Empty, roomInfo.PassCode, false, false, 0, 99, roomInfo.PointType, null);
        bool isCache = false;
        if (Application.loadedLevelName == "StartGame" || Application.loadedLevelName == "Title" || Application.loadedLevelName == "Loading") {
            Logger.Log("~~~Cache room");
            _Instance.CachedRoomInfo = roomInfo;
            _Instance.CachedRoomSetting = roomSetting;
            isCache = true;
        }
        if (!isCache) {
            if (curState != null && curState.ContextEnum == ContextEnum.SCENE_BATTLE) {
                SceneManager.Instance.ShowDialogWithoutHandle(ContextEnum.DIALOG_BLOCK_INVITED);
                return;
            }

            if (roomInfo.BattleType == BattleType.MULTI) {
                if (_Instance == null || _Instance.CurRoomMsg != null || curState.ContextEnum == ContextEnum.SCENE_ROOM) {
                    return;
                }

                if (VersionControl.IsApplyPushMissionV2) {
                    if (!IsFinishMission(GameDefine.MISSION_VER2_9)) {
                        SceneManager.Instance.ShowDialogWithoutHandle(ContextEnum.DIALOG_MESSAGE_PUSH_MISSION, null, GameDefine.BLOCK_MULTI_MISSION_9, GameDefine.BLOCK_MULTI_MISSION_9_MSG, SF.Get<MissionService>().FindById(GameDefine.MISSION_VER2_9));
                        return;
                    }
                    else if (!IsFinishMission(GameDefine.MISSION_VER2_13)) {
                        SceneManager.Instance.ShowDialogWithoutHandle(ContextEnum.DIALOG_MESSAGE_PUSH_MISSION, null, GameDefine.CANNOT_JOIN_ROOM_NOT_FINISH_MISSION_V2, GameDefine.CANNOT_JOIN_ROOM_NOT_FINISH_MISSION__V2_MSG, SF.Get<MissionService>().FindById(GameDefine.MISSION_VER2_13));
                        return;
                    }
                }
                else {
                    if (!IsFinishMission(GameDefine.MISSION_4)) {
                        _Instance.Mission4And6NotYetCompleted();
                        return;
                    }
                }

                roomSetting.PassCode = null;
                _Instance.Connect();
                if (curState != null && curState.ContextEnum == ContextEnum.SCENE_SELECT_TEAM_MULTI) {
                    curState.Context.PassParams(roomInfo.Type, roomSetting, roomInfo.Id, MultiRole.GUEST, roomInfo.StageId);
                    SceneSelectTeamMultiViewModel selectTeamMulti = curState.Context as SceneSelectTeamMultiViewModel;
                    if (selectTeamMulti != null) {
                        selectTeamMulti.scrControl.scrollRect.horizontal = true;
                    }
                }
                else if (curState != null && curState.ContextEnum != ContextEnum.SCENE_ROOM && curState.ContextEnum != ContextEnum.SCENE_MONSTER_DETAIL) {
                    SceneManager.Instance.SwitchState(ContextEnum.SCENE_SELECT_TEAM_MULTI, roomInfo.Type, roomSetting, roomInfo.Id, MultiRole.GUEST, roomInfo.StageId);
                }
            }
            else if (roomInfo.BattleType == BattleType.PVP) {
                if ( _Instance.CurRoomMsg != null) {
                    return;
                }

                if (VersionControl.IsApplyPushMissionV2) {
                    if (!IsFinishMission(GameDefine.MISSION_VER2_18)) {
                        SceneManager.Instance.ShowForceMessageDialog(GameDefine.BLOCK_PVP_MISSION_13, GameDefine.BLOCK_PVP_MISSION_13_MSG, null);
                        return;
                    }
                }
                else {
                    if (!IsFinishMission(GameDefine.MISSION_5) && !VersionControl.IsApplyLockFeature) {
                        Mission4And6NotYetCompleted();
                        return;
                    }
                    if (!IsFinishMission(GameDefine.MISSION_EVOLUTION_MONSTER) && VersionControl.IsApplyLockFeature) {
                        SceneManager.Instance.ShowDialogWithoutHandle(ContextEnum.DIALOG_MESSAGE, null, GameDefine.BLOCK_PVP_MAX_LEVEL_TITLE, GameDefine.BLOCK_PVP_MAX_LEVEL_MSG);
                        return;
                    }
                }

                if (VersionControl.IsBetweenVersion(VersionControl.VERSION_3_0_0, string.Empty)) {
                    if (SF.Get<UserPreferenceService>().GetBool(GameDefine.IS_NEVER_ENTER_SCENE_GUILD_BEFORE, true)) {
                        SceneManager.Instance.ShowLoading(true);
                        StartCoroutine(ShowPopupCannotJoinEvrarioViaQRLine());
                        return;
                    }
                    else {
                        TrainingArenaService tutorialService = SF.Get<TrainingArenaService>();
                        TrainingArenaTutorialStageEnum step = tutorialService.CurrentStep;
                        if (step != TrainingArenaTutorialStageEnum.COMPLETED) {
                            SceneManager.Instance.ShowLoading(true);
                            StartCoroutine(ShowPopupCannotJoinEvrarioViaQRLine());
                            return;
                        }
                    }
                }

                _Instance.Connect();
                SceneManager.Instance.SwitchState(ContextEnum.SCENE_SELECT_TEAM_PVP, roomInfo.Id, roomSetting, roomInfo.IsPvpArenaRule);
            }
        }
    }

    /// <summary>
    /// Splits the text on &amp; and tests each piece by substring in a fixed order. point_type= is
    /// therefore matched before the broader type= test. A value is the text after the first = up to
    /// any next one. Example: room_id=R1&amp;point_type=LV&amp;type=multi&amp;arena=true gives id
    /// R1, point LV, type upper-cased to MULTI for enum parsing, and arena rule true. Missing keys
    /// keep their defaults: EVERYONE, MULTI and false. An unparsable arena value is ignored.
    /// </summary>
    public MultiData.RoomInfo GetRoomInfoFromURL(string url) {
        string id = string.Empty;
        string point = string.Empty;
        string stageId = string.Empty;
        bool isPvpArenaRule = false;
        MultiType from = MultiType.EVERYONE;
        BattleType battleType = BattleType.MULTI;

        string[] arrInfo = Regex.Split(url, "&");
        foreach (string str in arrInfo) {
            if (str.Contains("room_id=")) {
                id = Regex.Split(str, "=")[1];
            }
            else if (str.Contains("point_type=")) {
                point = Regex.Split(str, "=")[1];
            }
            else if (str.Contains("from=")) {
                from = JsonParser.ParseEnum<MultiType>(Regex.Split(str, "=")[1].ToUpper());
            }
            else if (str.Contains("type=")) {
                battleType = JsonParser.ParseEnum<BattleType>(Regex.Split(str, "=")[1].ToUpper());
            }
            else if (str.Contains("stage_id=")) {
                stageId = Regex.Split(str, "=")[1];
            }
            else if (str.Contains("arena=")) {
                try {
                    string arena = Regex.Split(str, "=")[1];
                    isPvpArenaRule = Boolean.Parse(arena);
                }
                catch {
                }
            }
        }
        MultiData.RoomInfo roomInfo = new MultiData.RoomInfo(id, null, point, from, battleType, isPvpArenaRule);
        roomInfo.StageId = stageId;
        return roomInfo;
    }

    /// <summary>
    /// Mission gates as in the invite handlers, but failures go through IncompleteMissionCallback,
    /// which clears the cached invite. On success it connects and, 0.5 seconds later, runs
    /// SwitchToSelectTeamMulti by name through Invoke. Renaming that method breaks this call
    /// without a compile error.
    /// </summary>
    public void JoinMulti() {
        if (VersionControl.IsApplyPushMissionV2) {
            if (!IsFinishMission(GameDefine.MISSION_VER2_9)) {
                SceneManager.Instance.ShowDialogWithoutHandle(ContextEnum.DIALOG_MESSAGE_PUSH_MISSION, DialogContext.CreateCallBacks(IncompleteMissionCallback), GameDefine.BLOCK_MULTI_MISSION_9, GameDefine.BLOCK_MULTI_MISSION_9_MSG, SF.Get<MissionService>().FindById(GameDefine.MISSION_VER2_9));
                return;
            }
            else if (!IsFinishMission(GameDefine.MISSION_VER2_13)) {
                SceneManager.Instance.ShowDialogWithoutHandle(ContextEnum.DIALOG_MESSAGE_PUSH_MISSION, DialogContext.CreateCallBacks(IncompleteMissionCallback), GameDefine.CANNOT_JOIN_ROOM_NOT_FINISH_MISSION_V2, GameDefine.CANNOT_JOIN_ROOM_NOT_FINISH_MISSION__V2_MSG, SF.Get<MissionService>().FindById(GameDefine.MISSION_VER2_13));
                return;
            }
        }
        else {
            if (!IsFinishMission(GameDefine.MISSION_4)) {
                _Instance.Mission4And6NotYetCompleted();
                return;
            }
        }

        Logger.Log("~~~~~~Join Multi room from start game");
        Connect();
        Invoke("SwitchToSelectTeamMulti", 0.5f);
    }

    /// <summary>
    /// PvP gates as in the invite handlers, with failures going through IncompleteMissionCallback.
    /// On success it connects and runs SwitchToSelectTeamPvP by name through Invoke after 0.5
    /// seconds.
    /// </summary>
    public void JoinPvP() {
        if (VersionControl.IsApplyPushMissionV2) {
            if (!IsFinishMission(GameDefine.MISSION_VER2_18)) {
                SceneManager.Instance.ShowForceMessageDialog(GameDefine.BLOCK_PVP_MISSION_13, GameDefine.BLOCK_PVP_MISSION_13_MSG, new BaseContext.Callback(IncompleteMissionCallback));
                return;
            }
        }
        else {
            if (!IsFinishMission(GameDefine.MISSION_5) && !VersionControl.IsApplyLockFeature) {
                Mission4And6NotYetCompleted();
                return;
            }
            if (!IsFinishMission(GameDefine.MISSION_EVOLUTION_MONSTER) && VersionControl.IsApplyLockFeature) {
                SceneManager.Instance.ShowDialogWithoutHandle(ContextEnum.DIALOG_MESSAGE, DialogContext.CreateCallBacks(IncompleteMissionCallback), GameDefine.BLOCK_PVP_MAX_LEVEL_TITLE, GameDefine.BLOCK_PVP_MAX_LEVEL_MSG);
                return;
            }
        }

        Logger.Log("~~~~~~Join PvP room from start game");
        Connect();
        Invoke("SwitchToSelectTeamPvP", 0.5f);
    }

    /// <summary>
    /// Consumes the cached invite. Opens multi team selection as guest on the MY_PAGE scene and
    /// clears cachedRoomInfo, which makes HasCachedRoom false.
    /// </summary>
    void SwitchToSelectTeamMulti() {
        cachedRoomSetting.PassCode = null;
        SceneManager.Instance.SwitchRealScene(RealSceneDefine.MY_PAGE, ContextEnum.SCENE_SELECT_TEAM_MULTI, cachedRoomInfo.Type, cachedRoomSetting, cachedRoomInfo.Id, MultiRole.GUEST, cachedRoomInfo.StageId);
        cachedRoomInfo = null;
    }

    /// <summary>
    /// Repeats the VERSION_3_0_0 arena training gate, sending the user to my page on failure.
    /// Otherwise opens PvP team selection for the cached room, or my page if the cache is gone.
    /// </summary>
    void SwitchToSelectTeamPvP() {
        Logger.Log(cachedRoomInfo + "_" + cachedRoomInfo.Id + "_" + SceneManager.Instance);

        if (VersionControl.IsBetweenVersion(VersionControl.VERSION_3_0_0, string.Empty)) {
            if (SF.Get<UserPreferenceService>().GetBool(GameDefine.IS_NEVER_ENTER_SCENE_GUILD_BEFORE, true)) {
                SceneManager.Instance.ShowForceMessageDialog(GameDefine.BLOCK_EVRARIO_BEFORE_FINISH_ARENA_TRAINING_TITLE, GameDefine.BLOCK_EVRARIO_BEFORE_FINISH_ARENA_TRAINING_MSG, delegate {
                    SceneManager.Instance.SwitchRealScene(RealSceneDefine.MY_PAGE, ContextEnum.SCENE_MYPAGE);
                });
                return;
            }
            else {
                TrainingArenaService tutorialService = SF.Get<TrainingArenaService>();
                TrainingArenaTutorialStageEnum step = tutorialService.CurrentStep;
                if (step != TrainingArenaTutorialStageEnum.COMPLETED) {
                    SceneManager.Instance.ShowForceMessageDialog(GameDefine.BLOCK_EVRARIO_BEFORE_FINISH_ARENA_TRAINING_TITLE, GameDefine.BLOCK_EVRARIO_BEFORE_FINISH_ARENA_TRAINING_MSG, delegate {
                        SceneManager.Instance.SwitchRealScene(RealSceneDefine.MY_PAGE, ContextEnum.SCENE_MYPAGE);
                    });
                    return;
                }
            }
        }

        if (cachedRoomInfo != null && cachedRoomSetting != null) {
            string roomId = cachedRoomInfo.Id;
            SceneManager.Instance.SwitchRealScene(RealSceneDefine.MY_PAGE, ContextEnum.SCENE_SELECT_TEAM_PVP, roomId, cachedRoomSetting, false);
            cachedRoomInfo = null;
        }
        else {
            SceneManager.Instance.SwitchRealScene(RealSceneDefine.MY_PAGE, ContextEnum.SCENE_MYPAGE);
        }
    }
    #endregion

    #region MISSION

    /// <summary>
    /// Counts a mission as finished unless the mission service is missing, or the mission record
    /// exists with a status other than COMPLETED. A mission with no record counts as finished.
    /// </summary>
    bool IsFinishMission(string mission) {
        var missionService = SF.Get<MissionService>();
        if (missionService == null) {
            return false;
        }
        AppData.UserMission missionData = missionService.GetUserMission(mission);
        if (missionData != null && missionData.StatusType != MissionStatusTypeEnum.COMPLETED) {
            Logger.Log("IsFinishMission -- cachedRoomSetting=null -- " + mission);
            return false;
        }
        return true;
    }

    /// <summary>
    /// Shows the generic unfinished-mission dialog with IncompleteMissionCallback attached.
    /// </summary>
    public void Mission4And6NotYetCompleted() {
        SceneManager.Instance.ShowDialogWithoutHandle(ContextEnum.DIALOG_MESSAGE, DialogContext.CreateCallBacks(IncompleteMissionCallback), GameDefine.CANNOT_JOIN_ROOM_NOT_FINISH_MISSION, GameDefine.CANNOT_JOIN_ROOM_NOT_FINISH_MISSION_MSG);
    }

    /// <summary>
    /// Drops the cached invite and returns to my page: a full scene switch when another Unity scene
    /// is loaded, or a state switch within Mypage.
    /// </summary>
    void IncompleteMissionCallback(params object[] args) {
        cachedRoomSetting = null;
        cachedRoomInfo = null;
        if (Application.loadedLevelName != "Mypage") {
            SceneManager.Instance.SwitchRealScene(RealSceneDefine.MY_PAGE, ContextEnum.SCENE_MYPAGE);
        }
        else {
            SceneState curState = SceneManager.Instance.CurrentState;
            if (curState != null && curState.ContextEnum != ContextEnum.SCENE_MYPAGE) {
                SceneManager.Instance.SwitchState(ContextEnum.SCENE_MYPAGE);
            }
        }
    }
    #endregion
}
#endregion
