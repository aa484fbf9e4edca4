/*
 * Keeps one WebSocket connection to the multiplayer room server, sends room requests over it and
 * turns each binary message it receives into a call to one of the public callback fields. Connect
 * has to run before anything is sent, because Send uses mMultiWS directly. A received frame is
 * decoded into a MessagePackage and handed to ThreadUtil.ForceRunMainThread. There the sender is
 * checked against mMultiWS, so events from a replaced socket are dropped, and the message code
 * picks the payload type to decode and the callback to raise. Each request method fills a message
 * class from Gameprotobuf, serializes it and passes it to SendMessage, which wraps it in a
 * MessagePackage with PackageType.ROOM and drops it while isAllowSentMsg is false. The connections
 * dictionary ties each socket to its HeartBeat; Connect and all three close methods stop and
 * remove that HeartBeat.
 */
#region DEFINITIONS

#define LOGGER

#endregion

using System;
using System.Collections.Generic;
using Battle;
using Gameprotobuf;
using BriteLix;
using UnityEngine;
using WebSocketSharp;

/// <summary>
/// Service lưu giữ kết nối dịch vụ của multi
/// </summary>
public class MultiService : IService
{
    /// <summary>
    /// Socket kết nối tới server multi
    /// /// </summary>
    private WebSocket mMultiWS;

    /// <summary>
    /// Các sự kiện xảy ra trên socket multi
    /// </summary>
    public Action<MultiResult> OnAcceptCallBack;
    /// <summary>
    /// This field and the other MultiResult-typed callbacks (search, quit, error, disconnect, start
    /// game, close room) get a new MultiResult for each message. Only the field that matches the
    /// message code is filled, and every other field is null.
    /// </summary>
    public Action<MultiResult> OnObserverAcceptRoomCallBack;

    /// <summary>
    /// Raised for SEARCH_ROOM_RESULT, with searchRoomResultMsgObj set. The observer variant below
    /// is raised only for OBSERVER_SEARCH_ROOM_RESULT, with observerSearchRoomResultMsgObj set.
    /// </summary>
    public Action<MultiResult> OnSearchRoomCallBack;
    public Action<MultiResult> OnObserverSearchRoomCallBack;

    public Action<MultiResult> OnQuitRoomCallBack;
    /// <summary>
    /// Raised for the server's ERROR message code. Socket-level errors go to OnAppErrorCallBack
    /// instead, and local decoding failures go to OnProcessMessageError.
    /// </summary>
    public Action<MultiResult> OnErrorCallBack;
    /// <summary>
    /// Raised for the server's DISCONNECTED message code, which arrives as data over a socket that
    /// is still open. The socket actually closing is reported through OnWebsocketClose instead.
    /// </summary>
    public Action<MultiResult> OnDisconnectedCallBack;

    public Action<MultiResult> OnStartGameCallback;

    public Action<MultiResult> OnCloseRoomCallback;
    /// <summary>
    /// From this field down, callbacks with a message type get the decoded payload itself, not a
    /// MultiResult. Some get only one field of the payload, as noted where they are raised.
    /// </summary>
    public Action<GameTalkMsg> OnGameTalkCallback;
    public Action<ErrorEventArgs> OnAppErrorCallBack;
    public Action<ChangeSlotMsg> OnChangeSlotCallback;
    public Action<BlockJoinMsg> OnBlockJoinCallback;
    /// <summary>
    /// Takes no arguments because the UNBLOCK_JOIN case raises it without decoding any payload.
    /// </summary>
    public Action OnUnBlockJoinCallback;
    /// <summary>
    /// Receives only the TeamInfos list from the ServerUpdateTeamMsg, not the whole message.
    /// </summary>
    public Action<List<TeamInfo>> OnServerUpdateTeamCallback;
    public Action<ChangeMaxPlayer> OnChangeMaxPlayerCallback;
    public Action<UserCustomDataMsg> OnUserUpdateCustomData;
    public Action<TeamOkMsg> OnTeamOKCallback;
    public Action<KickRoomMsg> OnKickCallback;
    public Action<PlayerInfosMsg> OnGetPlayerInfos;
    /// <summary>
    /// Receives only the MasterId string taken from ChangeMasterMsg.
    /// </summary>
    public Action<string> OnChangeMaster;
    public Action<RoomCustomDataMsg> OnUpdateRoomCustomData;
    public Action<BeginTickMsg> OnBeginTick;

    /// <summary>
    /// Raised for EXIST_MATCH. No payload is decoded for this code.
    /// </summary>
    public Action OnExistMatch;
    /// <summary>
    /// Called directly inside OnMultiMessage's catch block, not through
    /// ThreadUtil.ForceRunMainThread, unlike every other callback in this class.
    /// </summary>
    public Action OnProcessMessageError;

    public Action<ExistMatchEnemyGachiMsg> OnExistMatchEnemyGachi;
    /// <summary>
    /// Raised when GOTO_MACHING_GACHI arrives. GotoMatching sends that same code to the server with
    /// an empty body.
    /// </summary>
    public Action OnGotoMatching;
    public Action<AcceptBattleResultGachiMsg> OnAcceptBattleResultCallback;
    /// <summary>
    /// Receives only the Message string of the decoded EndGachiMsg.
    /// </summary>
    public Action<string> OnEndGachiCallback;

    public Action OnNoBot;
    /// <summary>
    /// These two report socket-level open and close. They fire only for the socket currently held
    /// in mMultiWS.
    /// </summary>
    public Action OnWebsocketClose;
    public Action OnWebsoketOpen;
    public Action<BotInfoMatchingMsg> OnGetBotInfo;


    /// <summary>
    /// Các kết nối vào server multi
    /// </summary>
    private Dictionary<WebSocket, HeartBeat> connections = new Dictionary<WebSocket, HeartBeat>();

    /// <summary>
    /// Cho phép gửi tin nhắn hay không
    /// </summary>
    public bool isAllowSentMsg = true;


    /// <summary>
    /// Does nothing here. The socket, its event handlers and its HeartBeat are all set up by
    /// Connect.
    /// </summary>
    public void Init()
    {
    }

    /// <summary>
    /// Lớp mô tả trả về trong sự kiện multi
    /// </summary>
    public class MultiResult
    {
        /// <summary>
        /// Set only for ACCEPT_ROOM and passed to OnAcceptCallBack.
        /// </summary>
        public AcceptRoomMsg acceptRoomMsgObj;
        /// <summary>
        /// Set only for OBSERVER_ACCEPT_ROOM. Note that this field has no Obj suffix, unlike the
        /// others.
        /// </summary>
        public ObserverAcceptRoomMsg observerAcceptRoomMsg;

        /// <summary>
        /// The player and observer search results come from different message codes. At most one of
        /// these two fields is filled in any result.
        /// </summary>
        public SearchRoomResultMsg searchRoomResultMsgObj;
        public ObserverSearchRoomResultMsg observerSearchRoomResultMsgObj;

        /// <summary>
        /// Set for QUIT_ROOM. A MultiResult is never reused, so this cannot carry over from an
        /// earlier message.
        /// </summary>
        public QuitRoomMsg quitRoomMsgObj;
        public ErrorMsg errorMsgObj;
        public DisconnectedMsg disconnectedMsgObj;

        /// <summary>
        /// Set for the START_GAME message that the server sends back; StartGame sends a message
        /// with the same code.
        /// </summary>
        public StartGameMsg startGameMsgObj;

        /// <summary>
        /// Set for CLOSE_ROOM and passed to OnCloseRoomCallback.
        /// </summary>
        public CloseRoomMsg closeRoomMsgObj;
    }

    /// <summary>
    /// Lấy kết nối
    /// </summary>
    public WebSocket WebSocket
    {
        get
        {
            // Null until the first Connect. After a close it still returns the closed socket,
            // because no close method clears mMultiWS.
            return mMultiWS;
        }
    }

    /// <summary>
    /// Apps party đã mở websocket hay chưa
    /// </summary>
    public bool IsOpen
    {
        get
        {
            // The null check comes first, so the property returns false instead of throwing before
            // any Connect. A socket that is still Connecting also counts as not open.
            return this.WebSocket != null
                && this.WebSocket.ReadyState == WebSocketState.Open;
        }
    }

    public bool IsOpenOrConnecting
    {
        get
        {
            // Also true during the handshake, for example right after ConnectAsync returns. Use it
            // to avoid starting a second connection while one is pending.
            return this.WebSocket != null
                && (this.WebSocket.ReadyState == WebSocketState.Open || this.WebSocket.ReadyState == WebSocketState.Connecting);
        }
    }

    /// <summary>
    /// Kết nối mạng một cách đồng bộ
    /// </summary>
    /// <param name="url"></param>
    public void Connect(String url)
    {
        // Blocking form: control returns only after the WebSocket's Connect call finishes.
        this.Connect(url, false);
    }
    /// <summary>
    /// Kết nối mạng một các bất đồng bộ (không đóng băng UI)
    /// </summary>
    /// <param name="url"></param>
    public void ConnectAsync(String url)
    {
        // Non-blocking form: the open event arrives later through OnMultiOpen.
        this.Connect(url, true);
    }
    /// <summary>
    /// Kết nối mạng
    /// </summary>
    /// <param name="url"></param>
    /// <param name="async"></param>
    public void Connect(string url, bool async)
    {
        // Stops and drops the HeartBeat of the previous socket before the field is replaced.
        // Events the old socket raises afterwards are dropped by the sender checks in the
        // handlers.
        LeakConnection(this.mMultiWS);
        this.mMultiWS = new WebSocket(url);
        if (this.mMultiWS != null)
        {
            // The handlers are attached before connecting, so an open event raised during a
            // blocking Connect is not missed.
            this.mMultiWS.OnOpen += this.OnMultiOpen;
            this.mMultiWS.OnClose += this.OnMultiClose;
            this.mMultiWS.OnError += this.OnMultiError;
            this.mMultiWS.OnMessage += this.OnMultiMessage;
        }
        // Registers a HeartBeat for the new socket before the connection attempt starts.
        AddConnection(this.mMultiWS);
        // The async flag only chooses between ConnectAsync and the blocking Connect. Setup before
        // this point is the same in both cases.
        if (async)
        {
            this.mMultiWS.ConnectAsync();
        }
        else
        {
            this.mMultiWS.Connect();
        }
    }

    /// <summary>
    /// Khi websocket multi được mở, dọn dẹp cũng như khởi tạo các listener
    /// </summary>
    /// <param name="sender"></param>
    /// <param name="e"></param>
    public void OnMultiOpen(object sender, EventArgs e)
    {
        // The sender check runs inside the lambda, so it compares against mMultiWS as it is when
        // the lambda runs. An open event from a socket that Connect has since replaced is ignored.
        ThreadUtil.ForceRunMainThread(() =>
        {
            if (sender != this.mMultiWS)
            {
                return;
            }

            ActionUtils.Exec(this.OnWebsoketOpen);
        });
    }

    /// <summary>
    /// Thêm kết nối
    /// </summary>
    public void AddConnection(WebSocket ws)
    {
        // Does nothing for null or for a socket already in the dictionary, so each socket has at
        // most one HeartBeat.
        if (ws != null && !this.connections.ContainsKey(ws))
        {
            // The HeartBeat is created with this service, the socket's URL as text and the socket
            // itself.
            var hb = HeartBeat.Create("HeartBeat", this, ws.Url.ToString(), ws);
            this.connections.Add(ws, hb);
        }
    }

    /// <summary>
    /// Hủy kết nối đảm bảo an toàn
    /// </summary>
    public void LeakConnection(WebSocket ws)
    {
        // Only repeats the guard and delegates. Passing null or a socket that is not registered
        // does nothing.
        if (ws != null && this.connections.ContainsKey(ws))
        {
            this.RemoveConnection(ws);
        }
    }

    /// <summary>
    /// Xóa kết nối
    /// </summary>
    public void RemoveConnection(WebSocket ws)
    {
        if (ws != null && this.connections.ContainsKey(ws))
        {
            // The HeartBeat is stopped before its dictionary entry is removed; removing the entry
            // by itself would not stop it.
            var hb = this.connections[ws];
            hb.StopPing();
            this.connections.Remove(ws);
        }
    }

    /// <summary>
    /// Khi websocket multi bị đóng
    /// </summary>
    /// <param name="sender"></param>
    /// <param name="args"></param>
    public void OnMultiClose(object sender, CloseEventArgs args)
    {
        // mMultiWS is kept after CloseConnection, so closing the current socket on purpose still
        // passes this check and raises OnWebsocketClose.
        ThreadUtil.ForceRunMainThread(() =>
        {
            if (sender != this.mMultiWS)
            {
                return;
            }
            ActionUtils.Exec(this.OnWebsocketClose);
        });
    }

    /// <summary>
    /// Khi websocket multi có lỗi
    /// </summary>
    /// <param name="sender"></param>
    /// <param name="args"></param>
    public void OnMultiError(object sender, ErrorEventArgs args)
    {
        // Socket errors are filtered by the same sender check as open and close events.
        ThreadUtil.ForceRunMainThread(() =>
        { 
            if (sender != this.mMultiWS)
            {
                return;
            }
            // The WebSocket's ErrorEventArgs are passed on unchanged to OnAppErrorCallBack.
            ActionUtils.Exec(this.OnAppErrorCallBack , args);
        });
    }

    /// <summary>
    /// Khi websocket multi nhận được tin nhắn
    /// </summary>
    /// <param name="sender"></param>
    /// <param name="args"></param>
    public void OnMultiMessage(object sender, MessageEventArgs args)
    {
        // Only binary frames are handled. Text frames are ignored, with no callback and no log.
        if (args.IsBinary)
            {
                try
                {
                    this.ProcessBinaryMessage(args.RawData , sender);
                }
                catch (Exception ex)
                {
                    // A decode failure is logged and reported through OnProcessMessageError. The
                    // exception is not thrown again, so the socket keeps receiving.
                    Logger.Log("Error occured when process message that received from server: " + ex , "" , "");
                    if (this.OnProcessMessageError != null)
                    {
                        this.OnProcessMessageError();
                    }
                }
            }
    }

    /// <summary>
    /// Gửi tin nhắn 
    /// </summary>
    /// <param name="data"></param>
    public void Send(byte[] data)
    {
        // Fire-and-forget send with no completion callback. Unlike SendMessage, it does not check
        // isAllowSentMsg. Calling it before any Connect throws NullReferenceException because
        // mMultiWS is null.
        this.mMultiWS.SendAsync(data, null);
    }

    /// <summary>
    /// Gửi blocking
    /// </summary>
    /// <param name="data"></param>
    public void SendNonAsync(byte[] data) {
        // Blocking counterpart of Send. It also skips the isAllowSentMsg check and needs a prior
        // Connect.
        this.mMultiWS.Send(data);
    }

    /// <summary>
    /// Xử lý khi nhận được tin nhắn type dạng binary (MessagePackage)
    /// </summary>
    /// <param name="rawData"></param>
    private void ProcessBinaryMessage(byte[] rawData , object sender)
    {
        // The outer envelope is decoded before the thread hop. If it decodes to null, nothing is
        // dispatched.
        MessagePackage pack = MessagePackage.Deserialize(rawData);
        if (pack != null)
        {
            ThreadUtil.ForceRunMainThread(() =>
            {
                // Messages from a socket that is no longer current are dropped before any payload
                // is decoded.
                if (sender != this.mMultiWS)
                {
                    return;
                }
                // A new result is made for every message, even for codes whose callback does not
                // take a MultiResult.
                MultiResult _MultiResult = new MultiResult();

                // pack.Type picks both the payload class used to decode pack.Msg and the callback
                // to raise. A callback that is null just means the message is decoded and then
                // discarded.
                switch (pack.Type)
                {
                    case MessagePackage.MessageCode.ACCEPT_ROOM:
                        var acceptRoomMsg= AcceptRoomMsg.Deserialize(pack.Msg);
                        _MultiResult.acceptRoomMsgObj = acceptRoomMsg;
                        if (this.OnAcceptCallBack != null)
                        {
                            this.OnAcceptCallBack(_MultiResult);
                        }
                        break;
                    case MessagePackage.MessageCode.SEARCH_ROOM_RESULT:
                        var searchRoomResult = SearchRoomResultMsg.Deserialize(pack.Msg);
                        _MultiResult.searchRoomResultMsgObj = searchRoomResult;
                        if (this.OnSearchRoomCallBack != null)
                        {
                            this.OnSearchRoomCallBack(_MultiResult);
                        }
                        break;
                    case MessagePackage.MessageCode.QUIT_ROOM:
                        var quitRoomMsg = QuitRoomMsg.Deserialize(pack.Msg);
                        _MultiResult.quitRoomMsgObj = quitRoomMsg;
                        if (this.OnQuitRoomCallBack != null)
                        {
                            this.OnQuitRoomCallBack(_MultiResult);
                        }
                        break;
                    case MessagePackage.MessageCode.DISCONNECTED:
						var disconnectedMsg = DisconnectedMsg.Deserialize (pack.Msg);
						_MultiResult.disconnectedMsgObj = disconnectedMsg;
						if (this.OnDisconnectedCallBack != null)
						{
							this.OnDisconnectedCallBack(_MultiResult);
						}
						break;
					case MessagePackage.MessageCode.ERROR:
						var error = ErrorMsg.Deserialize (pack.Msg);
						_MultiResult.errorMsgObj = error;
						if (this.OnErrorCallBack != null)
						{
							this.OnErrorCallBack(_MultiResult);
						}
						break;
					case MessagePackage.MessageCode.START_GAME:
                        var startGameMsg = StartGameMsg.Deserialize(pack.Msg);
                        _MultiResult.startGameMsgObj = startGameMsg;
                        if (this.OnStartGameCallback != null)
                        {
                            this.OnStartGameCallback(_MultiResult);
                        }
                        break;
                    // The GameTalkMsg is passed on as decoded, without a MultiResult wrapper.
                    case MessagePackage.MessageCode.GAMETALK:
                        var gametalk = GameTalkMsg.Deserialize(pack.Msg);
                        if (this.OnGameTalkCallback != null)
                        {
                            this.OnGameTalkCallback(gametalk);
                        }
                        break;
                    case MessagePackage.MessageCode.CLOSE_ROOM:
                        CloseRoomMsg closeRoomMsg = CloseRoomMsg.Deserialize(pack.Msg);
                        _MultiResult.closeRoomMsgObj = closeRoomMsg;
                        if (this.OnCloseRoomCallback != null)
                        {
                            this.OnCloseRoomCallback(_MultiResult);
                        }
                        break;
                    case MessagePackage.MessageCode.CHANGE_SLOT:
                        var changeSlotMsg = ChangeSlotMsg.Deserialize(pack.Msg);
                        if(this.OnChangeSlotCallback != null)
                        {
                            this.OnChangeSlotCallback(changeSlotMsg);
                        }
                        break;
                    case MessagePackage.MessageCode.BLOCK_JOIN:
                        var blockJoinMsg = BlockJoinMsg.Deserialize(pack.Msg);
                        if (this.OnBlockJoinCallback != null)
                        {
                            this.OnBlockJoinCallback(blockJoinMsg);
                        }
                        break;
                    // The local name TeamInfoMsg holds a ServerUpdateTeamMsg. Only its TeamInfos
                    // list reaches the callback.
                    case MessagePackage.MessageCode.SERVER_UPDATE_TEAM:
                        var TeamInfoMsg = ServerUpdateTeamMsg.Deserialize(pack.Msg);
                        if (this.OnServerUpdateTeamCallback != null)
                        {
                            this.OnServerUpdateTeamCallback(TeamInfoMsg.TeamInfos);
                        }
                        break;
                    case MessagePackage.MessageCode.CHANGE_MAX_PLAYER:
                        var changeMaxPlayerMsg = ChangeMaxPlayer.Deserialize(pack.Msg);
                        if (this.OnChangeMaxPlayerCallback != null)
                        {
                            this.OnChangeMaxPlayerCallback(changeMaxPlayerMsg);
                        }
                        break;
                    case MessagePackage.MessageCode.USER_CUSTOM_DATA:
                        var userUpdateCustomDataMsg = UserCustomDataMsg.Deserialize(pack.Msg);
                        if (this.OnUserUpdateCustomData != null)
                        {
                            this.OnUserUpdateCustomData(userUpdateCustomDataMsg);
                        }
                        break;
                    case MessagePackage.MessageCode.TEAM_OK:
                        var teamOkMsg = TeamOkMsg.Deserialize(pack.Msg);

                        if (this.OnTeamOKCallback != null)
                        {
                            this.OnTeamOKCallback(teamOkMsg);
                        }
                        break;
                    case MessagePackage.MessageCode.KICK:
                        var kickMsg = KickRoomMsg.Deserialize(pack.Msg);

                        if(this.OnKickCallback != null)
                        {
                            this.OnKickCallback(kickMsg);
                        }
                        break;
                    case MessagePackage.MessageCode.GET_PLAYER_INFOS:
                        var getPlayerInfosMsg = PlayerInfosMsg.Deserialize(pack.Msg);
                        if(this.OnGetPlayerInfos != null)
                        {
                            this.OnGetPlayerInfos(getPlayerInfosMsg);
                        }
                        break;
                    // The master change is reduced to the new master's id string.
                    case MessagePackage.MessageCode.CHANGE_MASTER:
                        var changeMasterMsg = ChangeMasterMsg.Deserialize(pack.Msg);
                        if(this.OnChangeMaster != null)
                        {
                            this.OnChangeMaster(changeMasterMsg.MasterId);
                        }
                        break;
                    case MessagePackage.MessageCode.ROOM_CUSTOM_DATA:
                        var roomDataMsg = RoomCustomDataMsg.Deserialize(pack.Msg);
                        if(this.OnUpdateRoomCustomData != null)
                        {
                            this.OnUpdateRoomCustomData(roomDataMsg);
                        }
                        break;
                    case MessagePackage.MessageCode.BEGIN_TICK:
                        var beginTickMsg = BeginTickMsg.Deserialize(pack.Msg);
                        if (this.OnBeginTick != null)
                        {
                            this.OnBeginTick(beginTickMsg);
                        }
                        break;
                    // EXIST_MATCH carries no payload that is read here, so pack.Msg is ignored.
                    case MessagePackage.MessageCode.EXIST_MATCH:
                        if (this.OnExistMatch != null)
                        {
                            this.OnExistMatch();
                        }
                        break;
                    // UNBLOCK_JOIN is handled like EXIST_MATCH: pack.Msg is not decoded.
                    case MessagePackage.MessageCode.UNBLOCK_JOIN:
                        if (this.OnUnBlockJoinCallback != null)
                        {
                            this.OnUnBlockJoinCallback();
                        }
                        break;
                    case MessagePackage.MessageCode.OBSERVER_ACCEPT_ROOM:
                        var observerAcceptRoomMsg = ObserverAcceptRoomMsg.Deserialize(pack.Msg);
                        _MultiResult.observerAcceptRoomMsg = observerAcceptRoomMsg;
                        if (this.OnObserverAcceptRoomCallBack != null)
                        {
                            this.OnObserverAcceptRoomCallBack(_MultiResult);
                        }
                        break;
                    case MessagePackage.MessageCode.OBSERVER_SEARCH_ROOM_RESULT:
                        var observerSearchRoomResult = ObserverSearchRoomResultMsg.Deserialize(pack.Msg);
                        _MultiResult.observerSearchRoomResultMsgObj = observerSearchRoomResult;
                        if (this.OnObserverSearchRoomCallBack != null)
                        {
                            this.OnObserverSearchRoomCallBack(_MultiResult);
                        }
                        break;
                    case MessagePackage.MessageCode.EXIST_MATCH_ENEMY_GACHI:
                        var existMatchEnemyGachi = ExistMatchEnemyGachiMsg.Deserialize(pack.Msg);
                        if (this.OnExistMatchEnemyGachi != null)
                        {
                            this.OnExistMatchEnemyGachi(existMatchEnemyGachi);
                        }
                        break;
                    // The code has the same spelling as the one GotoMatching sends. No payload is
                    // decoded.
                    case MessagePackage.MessageCode.GOTO_MACHING_GACHI:
                        if (this.OnGotoMatching != null)
                        {
                            this.OnGotoMatching();
                        }
                        break;
                    case MessagePackage.MessageCode.ACCEPT_BATTLE_RESULT_GACHI:
                        var acceptBattleResultGachi = AcceptBattleResultGachiMsg.Deserialize(pack.Msg);
                        if (this.OnAcceptBattleResultCallback != null)
                        {
                            this.OnAcceptBattleResultCallback(acceptBattleResultGachi);
                        }
                        break;
                        
                    // Only the Message text of EndGachiMsg is forwarded.
                    case MessagePackage.MessageCode.END_GACHI:
                        var endGachi = EndGachiMsg.Deserialize(pack.Msg);
                        if (OnEndGachiCallback != null)
                        {
                            OnEndGachiCallback(endGachi.Message);
                        }
                        break;
                    case MessagePackage.MessageCode.BOT_INFO_MATCHING:
                        BotInfoMatchingMsg botInfoMatching = BotInfoMatchingMsg.Deserialize(pack.Msg);
                        if (this.OnGetBotInfo != null)
                        {
                            this.OnGetBotInfo(botInfoMatching);
                        }
                        break;
                    case MessagePackage.MessageCode.NO_BOT:
                        if (this.OnNoBot != null)
                        {
                            this.OnNoBot();
                        }
                        break;
                    // Message codes not listed above are dropped silently, with no log and no
                    // callback.
                    default:
                        break;
                }
            });
        }
    }
    /// <summary>
    /// Thông báo cho server phòng đấu
    /// </summary>
    /// <param name="roomName">Tên phòng</param>
    /// <param name="passCode">Mã số</param>
    /// <param name="stageId">Id Stage</param>
    /// <param name="roomType">Loại phòng</param>
    /// <param name="isLock">Có khóa hay không</param>
    /// <param name="minPoint">Điểm số tối thiểu</param>
    /// <param name="maxPoint">Điểm số tối đa</param>
    /// <param name="customData">Dữ liệu tùy ý</param>
    /// <param name="maxPlayer">Số người tối đa</param>
    /// <param name="userPoint">Điểm số của user</param>
    /// <param name="pointType">Loại điểm số của user</param>
    /// <param name="attributes">List thủy thuần</param>
    /// <param name="userMonster">Special quái</param>
	public void CreateRoom(RoomType roomType, string roomName, string passCode, bool checkFriend, long minPoint, long maxPoint,  
        ulong userPoint, string pointType, int winRate, string stageId, int maxTeamA, int maxTeamB, 
        byte[] leaderMonster, byte[] userMonster, byte[] custom = null, List<string> attributes = null, int gachiStar = 0, 
        bool isLegend = false, string eventId = null, long startEventTime = 0, long endEventTime = 0, long statisticTime = 0, 
        long startBlockTime = 0, long endBlockTime = 0, int atLeastPlayer = 0, string message = "", bool isRealMatching1v1 = false, 
        bool roomForBot = false, int boostItem = 0, int arenaRank = 0, string arenaClass = null
        , bool checkGuild = false, string guildId = null, bool isPvpArenaRule = false, bool isHeroChallengeMode = false, string statusLeague = "")
    {
        // lobbyId is always null here, so SerializeFromCreateRoom never sets LobbyId on room
        // creation.
        string lobbyId = null;
        
        // custom becomes the room's custom data and userMonster becomes the creator's custom data.
        // An empty array for either is treated as absent later on.
        byte[] roomCustomData = custom;
        byte[] userCustomData = userMonster;

        // The argument order here does not match CreateRoom's own parameter order; for example,
        // roomType moves to third place and maxTeamA/maxTeamB become maxPlayerA/maxPlayerB. Any
        // new parameter must go in at the matching position.
        byte[] bytes = this.SerializeFromCreateRoom(roomName, passCode, roomType, checkFriend, minPoint, maxPoint, 
            maxTeamA, maxTeamB, userPoint, pointType, winRate, lobbyId
            , stageId, roomCustomData, userCustomData, attributes, 
            gachiStar, isLegend, eventId, startEventTime, endEventTime, statisticTime, 
            startBlockTime, endBlockTime, atLeastPlayer, message, 
            isRealMatching1v1, roomForBot, boostItem, arenaRank, arenaClass, checkGuild, guildId, isPvpArenaRule, isHeroChallengeMode, statusLeague);
        this.SendMessage(MessagePackage.MessageCode.CREATE_ROOM, MessagePackage.PackageType.ROOM, bytes);
    }

    /// <summary>
    /// Thông báo cho server cần tìm phòng đấu
    /// </summary>
    /// <param name="myInfor"></param>
    /// <param name="maxPoint"></param>
    /// <param name="minPoint"></param>
    /// <param name="lobbyId"></param>
	public void SearchRoom(string userId, ulong userPoint, string pointType, string passCode, RoomType type, 
        bool checkFriend, long minPoint, long maxPoint, 
        bool autoMatch, List<SortedField> sortedFields, 
        int winRate, byte[] customData, List<string> attributes, string leaderAttribute = null, 
        int gachiStar = 0, bool isLegend = false, int maxTeamA = 0, int maxTeamB = 0, 
        string eventId = null, long startEventTime = 0, long endEventTime = 0, long statisticTime = 0, 
        long startBlockTime = 0, long endBlockTime = 0, bool requireBot = false, bool pushMission = false, 
        bool firstTimesMatching = false , bool checkGuid = false , string guildId = null, bool isPvpArenaRule = false , bool allowBotRule1 = false, bool allowBotRule2 = false)
    {
        // lobbyId is always null, so the search message never carries a LobbyId.
        var lobbyId = (string)null;

        // Every optional argument is passed explicitly, so the serializer's own defaults (maxTeamA
        // = 1, maxTeamB = 1) never apply from here. SearchRoom's default of 0 for each team
        // reaches the message instead. The checkGuid argument fills the checkGuild parameter.
        byte[] bytes = this.SerializeFromSearchRoom(userId, userPoint, pointType, lobbyId, type, passCode, checkFriend, minPoint, 
            maxPoint, autoMatch, sortedFields, winRate, customData, attributes, leaderAttribute,
            gachiStar, isLegend, maxTeamA, maxTeamB, eventId, startEventTime, endEventTime, statisticTime, startBlockTime, endBlockTime, 
            requireBot, pushMission, firstTimesMatching, checkGuid, guildId, isPvpArenaRule, allowBotRule1, allowBotRule2);
        this.SendMessage(MessagePackage.MessageCode.SEARCH_ROOM, MessagePackage.PackageType.ROOM, bytes);
    }

    /// <summary>
    /// Tìm phòng cho người xem
    /// </summary>
    /// <param name="UserId"></param>
    /// <param name="roomType"></param>
    public void SearchObserverRoom(string userId , RoomType type)
    {
        RoomType roomType = type;
        // Only the user id and room type are sent for an observer search. The reply comes back as
        // OBSERVER_SEARCH_ROOM_RESULT.
        byte[] bytes = this.SerializeFromSearchObserverRoom(userId, roomType);
        this.SendMessage(MessagePackage.MessageCode.OBSERVER_SEARCH_ROOM, MessagePackage.PackageType.ROOM, bytes);
    }
    /// <summary>
    /// Tham gia phòng
    /// </summary>
    /// <param name="roomId"></param>
    /// <param name="passCode"></param>
    /// <param name="userPoint"></param>
    /// <param name="pointType"></param>
    /// <param name="customData"></param>
    /// <param name="gachiStar"></param>
    /// <param name="autoJoin"></param>
	public void JoinRoom(string roomId, string passCode, ulong userPoint, string pointType, byte[] userMonster, bool skipPasscode, int gachiStar, 
        bool autoJoin, int boostItem, int arenaRank, string arenaClass, string statusLeague = "")
	{
        // userMonster is sent as the joining player's custom data, and only when it is not null
        // and not empty.
        var customData = userMonster;

        byte[] bytes = this.SerializeFromJoinRoom(roomId, passCode, userPoint, pointType, customData, skipPasscode, gachiStar, autoJoin, boostItem, arenaRank, arenaClass, statusLeague);
        // The server's answer arrives as ACCEPT_ROOM and is routed to OnAcceptCallBack.
        this.SendMessage(MessagePackage.MessageCode.JOIN_ROOM, MessagePackage.PackageType.ROOM, bytes);
    }

    /// <summary>
    /// Joins as an observer. It sends only the room id and order, with no passcode or points.
    /// </summary>
    public void JoinObserverRoom(string roomId, int order)
    {
        byte[] bytes = this.SerializeFromJoinObserverRoom(roomId, order);
        this.SendMessage(MessagePackage.MessageCode.OBSERVER_JOIN_ROOM, MessagePackage.PackageType.ROOM, bytes);
    }

    /// <summary>
    /// Để thoát khỏi phòng
    /// </summary>
    public void QuitRoom()
    {
        // QUIT_ROOM has no body, so an empty array is sent as the payload.
        this.SendMessage(MessagePackage.MessageCode.QUIT_ROOM, MessagePackage.PackageType.ROOM, new byte[0]);
    }

    /// <summary>
    /// Kick người chơi khỏi phòng
    /// </summary>
    /// <param name="_hostId"></param>
    /// <param name="_userId"></param>
    public void KickUser(string _hostId , string _userId)
    {
        // The host's id goes in KickedByUserId and the target in UserId. The server's KICK reply
        // is routed to OnKickCallback.
        var kickBytes = KickRoomMsg.SerializeToBytes(new KickRoomMsg() {
            KickedByUserId = _hostId,
            UserId = _userId
        });
        this.SendMessage(MessagePackage.MessageCode.KICK, MessagePackage.PackageType.ROOM, kickBytes);
    }

    /// <summary>
    /// Bắt đầu chiến đấu
    /// </summary>
    /// <param name="atLeastPlayer"></param>
    public void StartGame(int atLeastPlayer)
    {
        // atLeastPlayer travels as AtLeastPlayerClient, the only field this start request sets.
        var startGameMsg = new StartGameMsg()
        {
            AtLeastPlayerClient = atLeastPlayer
        };
        byte[] bytes = StartGameMsg.SerializeToBytes(startGameMsg);
        this.SendMessage(MessagePackage.MessageCode.START_GAME, MessagePackage.PackageType.ROOM, bytes);
    }
    /// <summary>
    /// Ngưng chiến đấu (Kết thúc chiến đấu sớm)
    /// </summary>
    public void StopGame()
    {
        // STOP_GAME is sent with an empty body.
        this.SendMessage(MessagePackage.MessageCode.STOP_GAME, MessagePackage.PackageType.ROOM, new byte[0]);
    }
    /// <summary>
    /// Yêu cầu server chuyển tiếp đoạn tin nhắn gametalk
    /// </summary>
    /// <param name="msg"></param>
    public void GameTalk(GameTalkMsg msg)
    {
        // The caller's GameTalkMsg is serialized unchanged; SerializeFromGameTalk adds no fields.
        byte[] bytes = this.SerializeFromGameTalk(msg);
        this.SendMessage(MessagePackage.MessageCode.GAMETALK, MessagePackage.PackageType.ROOM, bytes);
    }

    /// <summary>
    /// Bộ chỉnh cho sphere
    /// </summary>
    /// <param name="allow"></param>
	public void AllowSearch(bool allow)
	{
		// Sends the allow flag as the only field of AllowSearchMsg.
		byte[] bytes = this.SerializeFromAllowSearch(allow);
		this.SendMessage(MessagePackage.MessageCode.ALLOW_SEARCH, MessagePackage.PackageType.ROOM, bytes);
	}
	/// <summary>
	/// Thay đổi trạng thái khóa cho phép người khác vào phòng
	/// </summary>
	/// <param name="allow"></param>
    public void BlockJoin(List<string> users)
    {
        // The list of user ids is sent as given, and the list may be empty.
        byte[] bytes = this.SerializeFromBlockJoin(users);
        this.SendMessage(MessagePackage.MessageCode.BLOCK_JOIN, MessagePackage.PackageType.ROOM, bytes);
    }

    /// <summary>
    /// Mở khóa phòng , cho sphere
    /// </summary>
    public void UnBlockJoin()
    {
        // UNBLOCK_JOIN is sent with an empty body. The server's UNBLOCK_JOIN is routed to
        // OnUnBlockJoinCallback.
        this.SendMessage(MessagePackage.MessageCode.UNBLOCK_JOIN, MessagePackage.PackageType.ROOM, new byte[0]);
    }

    /// <summary>
    /// Đổi slot 
    /// </summary>
    public void ChangeSlot(string userId , uint slot , PlayerTeam team)
    {
        // The user id, slot number and team are sent in one ChangeSlotMsg.
        byte[] bytes = this.SerializeFromChangeSlot(userId , slot , team);
        this.SendMessage(MessagePackage.MessageCode.CHANGE_SLOT, MessagePackage.PackageType.ROOM, bytes);
    }

    /// <summary>
    /// Update Slot
    /// </summary>
    /// <param name="slot"></param>
    /// <param name="team"></param>
    public void UpdateSlot(List<TeamInfo> teamInfo)
    {
        // Sends UPDATE_SLOTS with an UpdateSlots message. Team updates from the server arrive
        // under a different code, SERVER_UPDATE_TEAM.
        byte[] bytes = this.SerializeFromTeamInfo(teamInfo);
        this.SendMessage(MessagePackage.MessageCode.UPDATE_SLOTS, MessagePackage.PackageType.ROOM, bytes);
    }

    /// <summary>
    /// Gui ban tin quy dinh so nguoi mooi doi
    /// </summary>
    /// <param name="maxPlayer"></param>
    public void HostChangeMaxPlayer(int maxPlayerA , int maxPlayerB)
    {
        // Both team limits are always sent together, even if only one of them changed.
        var bytes = this.SerializeFromChangeMaxPlayer(maxPlayerA, maxPlayerB);
        this.SendMessage(MessagePackage.MessageCode.CHANGE_MAX_PLAYER, MessagePackage.PackageType.ROOM, bytes);
    }

    /// <summary>
    /// gui ban tin user update
    /// </summary>
    public void UserUpdateCustomData(string userId, byte[] customData)
    {
        // The same message code is used to receive other players' updates through
        // OnUserUpdateCustomData.
        var bytes = this.SerializeFromUserCustomData(userId, customData);
        this.SendMessage(MessagePackage.MessageCode.USER_CUSTOM_DATA, MessagePackage.PackageType.ROOM, bytes);
    }

    /// <summary>
    /// Gửi thông điệp user ready
    /// </summary>
    public void SendTeamOK(string userId, bool ok)
    {
        // Reports whether userId is ready, using the ok flag. The server echoes TEAM_OK through
        // OnTeamOKCallback.
        byte[] bytes = this.SerializeFromTeamOK(userId, ok);
        this.SendMessage(MessagePackage.MessageCode.TEAM_OK, MessagePackage.PackageType.ROOM, bytes);
    }
    /// <summary>
    /// Giữ cho room không bị xóa do không có trafic
    /// </summary>
    public void KeepConnection()
    {
        // KEEP_CONNECT has no body. It is a room-level message, separate from the HeartBeat
        // attached to the socket.
        this.SendMessage(MessagePackage.MessageCode.KEEP_CONNECT, MessagePackage.PackageType.ROOM, new byte[0]);
    }

    /// <summary>
    /// Gửi thông điệp thay đổi passcode
    /// </summary>
    /// <param name="passCode"></param>
	public void ChangePasscode(string passCode)
	{
		// The new passcode is sent as given, and null is not filtered out here.
		var msgBytestToSend = this.SerializeFromChangePasscode(passCode);
		this.SendMessage(MessagePackage.MessageCode.CHANGE_PASSCODE, MessagePackage.PackageType.ROOM, msgBytestToSend);
    }

    /// <summary>
    /// Gửi thông điệp thay đổi guild id code
    /// </summary>
    /// <param name="newGuildIdCode"></param>
    public void ChangeGuildIdcode(string newGuildIdCode)
    {
        // Builds ChangeGuildIdMsg inline instead of through a Serialize helper.
        byte[] bytes = ChangeGuildIdMsg.SerializeToBytes(
            new ChangeGuildIdMsg()
            {
                GuildId = newGuildIdCode,
            }
        );
        this.SendMessage(MessagePackage.MessageCode.CHANGE_GUILD_ID, MessagePackage.PackageType.ROOM, bytes);
    }

    /// <summary>
    /// Thông điệp thay đổi check friend
    /// </summary>
    /// <param name="needCheck"></param>
    public void ChangeCheckFriend(bool needCheck)
    {
        // Builds ChangeCheckFriendMsg inline, like ChangeGuildIdcode above.
        byte[] bytes = ChangeCheckFriendMsg.SerializeToBytes(
            new ChangeCheckFriendMsg()
            {
                CheckFriend = needCheck,
            }
        );
        this.SendMessage(MessagePackage.MessageCode.CHANGE_CHECK_FRIEND, MessagePackage.PackageType.ROOM, bytes);
    }

    /// <summary>
    /// Lấy toàn bộ thông tin của các player trong phòng
    /// </summary>
    public void GetPlayerInfos()
    {
        // The reply arrives as GET_PLAYER_INFOS and is routed to OnGetPlayerInfos.
        this.SendMessage(MessagePackage.MessageCode.GET_PLAYER_INFOS, MessagePackage.PackageType.ROOM, new byte[0]);
    }

    /// <summary>
    /// Gửi tin nhắn giới hạn thời gian
    /// </summary>
    /// <param name="tick"></param>
    public void SendTick(int tick)
    {
        // The tick value is stored as the Duration field of BeginTickMsg.
        var bytes = this.SerializeFromBeginTick(tick);
        this.SendMessage(MessagePackage.MessageCode.BEGIN_TICK, MessagePackage.PackageType.ROOM, bytes);
    }

    /// <summary>
    /// Lấy giới hạn thời gian
    /// </summary>
    public void GetTick()
    {
        // GET_TICK is sent with an empty body.
        this.SendMessage(MessagePackage.MessageCode.GET_TICK, MessagePackage.PackageType.ROOM, new byte[0]);
    }

    /// <summary>
    /// nhắc nhở server nguy co out se quit
    /// </summary>
    /// <param name="allow"></param>
    public void SetQuitOnDisconnect(bool allow)
    {
        // serialize nó
        byte[] bytes = this.SerializeFromSetQuitOnDisconnect(allow);

        // gửi nó
        this.SendMessage(MessagePackage.MessageCode.QUIT_WHEN_DISCONNECTED, MessagePackage.PackageType.ROOM, bytes);
    }

    /// <summary>
    /// Sends one QUIT_AND_JOIN_GACHI request that names both the room to leave and the room to
    /// join, and adds gachiStar.
    /// </summary>
    public void QuitAndJoinGachi(string roomToQuit , string roomToJoin , string passCode , ulong userPoint , string pointType , byte[] customData, bool skipPasscode, int gachiStar)
    {
        byte[] bytes = this.SerializeFromQuitAndJoinGachi(roomToQuit, roomToJoin, passCode, 
            userPoint, pointType, customData, skipPasscode , gachiStar);
        
        this.SendMessage(MessagePackage.MessageCode.QUIT_AND_JOIN_GACHI, MessagePackage.PackageType.ROOM, bytes);
    }

    /// <summary>
    /// Sends the same code that, when received from the server, raises OnGotoMatching.
    /// </summary>
    public void GotoMatching()
    {
        this.SendMessage(MessagePackage.MessageCode.GOTO_MACHING_GACHI, MessagePackage.PackageType.ROOM, new byte[0]);
    }

    /// <summary>
    /// The room id and data are sent as they are; empty data is not filtered out.
    /// </summary>
    public void UpdateRoomCustomData(string roomId, byte[] data)
    {
        byte[] bytes = this.SerializeFromUpdateRoomCustomData(roomId, data);
        
        this.SendMessage(MessagePackage.MessageCode.ROOM_CUSTOM_DATA, MessagePackage.PackageType.ROOM, bytes);
    }

    /// <summary>
    /// Builds one result entry per id, in the order winners, losers, drawers. For example, winers
    /// ["a"], losers ["b","c"] and drawers [] give a WIN, b LOSE and c LOSE. Each list must be
    /// non-null, because the foreach loops throw NullReferenceException on null.
    /// </summary>
    public void SendBattleResultGachi(string seasonId, List<string> winers, List<string> losers, List<string> drawers)
    {
        var updateBattleResult = new UpdateBattleResultGachiMsg()
        {
            Result = new List<GachiResultData>()
        };
        // SeasonId is set after construction; the Result list itself is created in the
        // initializer.
        updateBattleResult.SeasonId = seasonId;
        foreach (string id in winers)
        {
            updateBattleResult.Result.Add(new GachiResultData() { MemId = id, Win = GachiResultTeam.GACHI_RESULT_WIN });
        }
        foreach (string id in losers)
        {
            updateBattleResult.Result.Add(new GachiResultData() { MemId = id, Win = GachiResultTeam.GACHI_RESULT_LOSE });
        }
        foreach (string id in drawers)
        {
            updateBattleResult.Result.Add(new GachiResultData() { MemId = id, Win = GachiResultTeam.GACHI_RESULT_DRAW });
        }
        // Serialized inline with UpdateBattleResultGachiMsg.SerializeToBytes and sent under
        // UPDATE_BATTLE_RESULT_GACHI.
        SendMessage(MessagePackage.MessageCode.UPDATE_BATTLE_RESULT_GACHI, MessagePackage.PackageType.ROOM,  UpdateBattleResultGachiMsg.SerializeToBytes(updateBattleResult));
    }

    /// <summary>
    /// CANCEL_MATCHING is sent with an empty body.
    /// </summary>
    public void SendCancelMatching()
    {
        SendMessage(MessagePackage.MessageCode.CANCEL_MATCHING, MessagePackage.PackageType.ROOM, new byte[0]);

    }
    #region COMMON_REQUEST


    /// <summary>
    /// Chuyển thành mảng byte từ lời nhắn tạo phòng
    /// </summary>
    /// <param name="lobbyId"></param>
    /// <param name="roomName"></param>
    /// <param name="passCode"></param>
    /// <param name="stageId"></param>
    /// <param name="roomType"></param>
    /// <param name="isLock"></param>
    /// <param name="minPoint"></param>
    /// <param name="maxPoint"></param>
    /// <param name="customData"></param>
    /// <param name="maxPlayer"></param>
    /// <param name="userPoint"></param>
    /// <param name="pointType"></param>
    /// <param name="attributes"></param>
    /// <param name="userMonster"></param>
    /// <returns></returns>
    private byte[] SerializeFromCreateRoom(string roomName, string passCode, RoomType roomType, bool checkFriend , long minPoint, long maxPoint, 
        int maxPlayerA , int maxPlayerB , ulong userPoint, string pointType, int winRate, string lobbyId, 
        string stageId, byte[] roomCustomData, byte[] userCustomData, List<string> attributes, int gachiStar, bool isLegend, 
        string eventId, long startEventTime, long endEventTime, long statisticTime, long startBlockTime, long endBlockTime,
        int atLeastPlayer, string message, bool isRealMatching1v1, bool roomForBot, int boostItem, int arenaRank, string arenaClass, bool checkGuild, string guildId, bool isPvpArenaRule, bool isHeroChallengeMode, string statusLeague)
    {
        // Fills a new CreateRoomMsg field by field. Optional values that are null or empty are not
        // assigned, so the message keeps its default for them.
        var createRoomMsg = new CreateRoomMsg();
        createRoomMsg.RoomName = roomName;
        // A null passCode is not assigned, so the message keeps its default Passcode.
        if (passCode != null)
        {
            createRoomMsg.Passcode = passCode;
        }
        createRoomMsg.RoomType = roomType;
        createRoomMsg.CheckFriend = checkFriend;
        createRoomMsg.MinPoint = minPoint;
        createRoomMsg.MaxPoint = maxPoint;
        createRoomMsg.MaxPlayerA = maxPlayerA;
        if(createRoomMsg.MaxPlayerB > -1)
        {
            createRoomMsg.MaxPlayerB = maxPlayerB;
        }
       
        // From here the point, win rate, attributes and arena fields are copied as given. A null
        // attributes list is not replaced with an empty list.
        createRoomMsg.UserPoint = userPoint;
        createRoomMsg.PointType = pointType;
        createRoomMsg.WinRate = winRate;
        createRoomMsg.AttributeTypes = attributes;
        createRoomMsg.AtLeastPlayer = atLeastPlayer;
        createRoomMsg.Message = message;
        createRoomMsg.ForMatching = isRealMatching1v1;
        createRoomMsg.RoomForBot = roomForBot;
        createRoomMsg.ArenaRank = arenaRank;
        createRoomMsg.ArenaClass = arenaClass;
        createRoomMsg.BoostItem = boostItem;
        createRoomMsg.CheckGuild = checkGuild;
        createRoomMsg.GuildId = guildId;
        // The guild-notify setting is read from UserOptionService each time a room is created, not
        // passed in by the caller.
        var userOption = SF.Get<UserOptionService>().GetUserOption();
        createRoomMsg.IsNotifyInGuild = userOption.IsNotifyAction;

        if (lobbyId != null)
        {
            createRoomMsg.LobbyId = lobbyId;
        }
        if (stageId != null)
        {
            createRoomMsg.StageId = stageId;
        }
        // Both custom data arrays count as absent when they are null or empty. For example, new
        // byte[0] leaves RoomCustomData unset.
        if (roomCustomData != null && roomCustomData.Length > 0)
        {
            createRoomMsg.RoomCustomData = roomCustomData;
        }
        if (userCustomData != null && userCustomData.Length > 0)
        {
           createRoomMsg.UserCustomData = userCustomData;
        }
        // Gachi fields are copied only for PVP_GACHI and PVP_GACHI_OFFLINE. With any other room
        // type, gachiStar, eventId and the time values are dropped even if the caller passed them.
        if (roomType == RoomType.PVP_GACHI || roomType == RoomType.PVP_GACHI_OFFLINE)
        {
            createRoomMsg.GachiStar = gachiStar;
            createRoomMsg.GachiLegend = isLegend;
            createRoomMsg.SeasonId = eventId;
            createRoomMsg.StartTime = startEventTime;
            createRoomMsg.EndTime = endEventTime;
            createRoomMsg.StatisticTime = statisticTime;
            createRoomMsg.StartBlockTime = startBlockTime;
            createRoomMsg.EndBlockTime = endBlockTime;
        }
        

        // These three flags are copied for every room type, unlike the gachi block above.
        createRoomMsg.IsPvpArenaRule = isPvpArenaRule;
        createRoomMsg.IsHeroChallengeMode = isHeroChallengeMode;
        createRoomMsg.StatusLeague = statusLeague;

        return CreateRoomMsg.SerializeToBytes(createRoomMsg);
    }

    private byte[] SerializeFromGameTalk(GameTalkMsg msg)
    {
        // Only serializes; the message is not copied or changed.
        return GameTalkMsg.SerializeToBytes(msg);
    }
    /// <summary>
    /// Chuyển thành mảng byte của lời nhắn tìm phòng
    /// </summary>
    /// <param name="lobbyId"></param>
    /// <param name="roomType"></param>
    /// <param name="passCode"></param>
    /// <param name="minPoint"></param>
    /// <param name="maxPoint"></param>
    /// <param name="customData"></param>
    /// <param name="userId"></param>
    /// <returns></returns>
    private byte[] SerializeFromSearchRoom(string userId, ulong userPoint, string pointType, string lobbyId, RoomType roomType, string passCode, bool checkFriend, 
        long minPoint, long maxPoint, bool autoMatch, List<SortedField> sortedFields, int winRate, byte[] customData, List<string> attributes, 
        string leaderAttribute = null, int gachiStar = 0, bool isLegend = false, int maxTeamA = 1, int maxTeamB = 1, 
        string eventId = null, long startEventTime = 0, long endEventTime = 0, long statisticTime = 0, long startBlockTime = 0, long endBlockTime = 0, 
        bool requireBot = false, bool pushMission = false, bool firstTimesMatching = false, bool checkGuild = false , 
        string guildId = null, bool isPvpArenaRule = false , bool allowBotRule1 = false, bool allowBotRule2 = false)
    {
        // Unlike create, the search message sets most fields whatever their value, with only lobby
        // id and passcode skipped when null.
        var searchRoomMsg = new SearchRoomMsg();
        searchRoomMsg.UserId = userId;
        searchRoomMsg.UserPoint = userPoint;
        searchRoomMsg.PointType = pointType;
        searchRoomMsg.AutoMatch = autoMatch;

        searchRoomMsg.CheckFriend = checkFriend;
        searchRoomMsg.MinPoint = minPoint;
        searchRoomMsg.MaxPoint = maxPoint;
        searchRoomMsg.SortedFields = sortedFields;
        searchRoomMsg.WinRate = winRate;
        // Custom data is assigned even when it is null or empty; create and join both skip such
        // data.
        searchRoomMsg.UserCustomData = customData;
        searchRoomMsg.Attributes = attributes;
        searchRoomMsg.AttributeMonsterLeader = leaderAttribute;
        // The gachi star and legend fields are copied for every room type here. Creating a room
        // copies them only for gachi rooms.
        searchRoomMsg.GachiStar = gachiStar;
        searchRoomMsg.GachiLegend = isLegend;

        // Event and block times are copied for all room types as well. Their zero defaults travel
        // unchanged when the caller does not set them.
        searchRoomMsg.MaxTeamA = maxTeamA;
        searchRoomMsg.MaxTeamB = maxTeamB;
        searchRoomMsg.EventId = eventId;
        searchRoomMsg.StartTime = startEventTime;
        searchRoomMsg.EndTime = endEventTime;
        searchRoomMsg.StatisticTime = statisticTime;
        searchRoomMsg.StartBlockTime = startBlockTime;
        searchRoomMsg.EndBlockTime = endBlockTime;

        searchRoomMsg.RequireBot = requireBot;
        searchRoomMsg.PushMission = pushMission;
        searchRoomMsg.FirstSession = firstTimesMatching;

        searchRoomMsg.CheckGuild = checkGuild;
        searchRoomMsg.GuildId = guildId;

        searchRoomMsg.EnableBotRule1 = allowBotRule1;
        searchRoomMsg.EnableBotRule2 = allowBotRule2;
        // SearchRoom always passes null here, so LobbyId stays unset.
        if (lobbyId != null)
        {
            searchRoomMsg.LobbyId = lobbyId;
        }

        searchRoomMsg.RoomType = roomType;
        // A null passcode is left unset rather than sent as an empty string.
        if (passCode != null)
        {
            searchRoomMsg.PassCode = passCode;
        }

        searchRoomMsg.IsPvpArenaRule = isPvpArenaRule;

        return SearchRoomMsg.SerializeToBytes(searchRoomMsg);
    }

    private byte[] SerializeFromSearchObserverRoom(string userId, RoomType roomType)
    {
        // Only the user id and room type are set on the observer search message.
        var observerMsg = new ObserverSearchRoomMsg();
        observerMsg.UserId = userId;
        observerMsg.RoomType = roomType;

        return ObserverSearchRoomMsg.SerializeToBytes(observerMsg);
    }
    /// <summary>
    /// Chuyển thành mảng byte của lời nhắn tham gia phòng
    /// </summary>
    /// <param name="roomId"></param>
    /// <param name="passCode"></param>
    /// <param name="customData"></param>
    /// <returns></returns>
    private byte[] SerializeFromJoinRoom(string roomId, string passCode, ulong userPoint, string pointType, byte[] customData, bool skipPasscode, int gachiStar = 0, bool autoJoin = false
        , int boostItem = 0, int arenaRank = 0, string arenaClass = null, string statusLeague = "")
    {
        // Builds the full join request used by the long JoinRoom overload.
        JoinRoomMsg joinRoomMsg = new JoinRoomMsg();
        joinRoomMsg.RoomId = roomId;
        // A null passcode keeps the message default, as it does in the create serializer.
        if (passCode != null)
        {
            joinRoomMsg.Passcode = passCode;
        }
        joinRoomMsg.UserPoint = userPoint;
        joinRoomMsg.PointType = pointType;
        joinRoomMsg.GachiStar = gachiStar;
        joinRoomMsg.AutoJoin = autoJoin;
        joinRoomMsg.BoostItem = boostItem;
        joinRoomMsg.ArenaRank = arenaRank;
        joinRoomMsg.ArenaClass = arenaClass;
        joinRoomMsg.StatusLeague = statusLeague;
        // Custom data is attached only when it is not null and not empty.
        if (customData != null && customData.Length > 0)
        {
            joinRoomMsg.CustomData = customData;
        }
        // skipPasscode is always copied, so a true value lets the server skip the passcode check
        // whatever Passcode holds.
        joinRoomMsg.SkipPasscode = skipPasscode;

        return JoinRoomMsg.SerializeToBytes(joinRoomMsg);
    }

    /// <summary>
    /// Short join used by JoinRoom(roomId, order). It sets only RoomId, Order and SkipPasscode, so
    /// UserPoint, PointType and custom data keep their message defaults.
    /// </summary>
    private byte[] SerializeFromJoinRoom(string roomId, int order)
    {
        JoinRoomMsg joinRoomMsg = new JoinRoomMsg();
        joinRoomMsg.RoomId = roomId;
        joinRoomMsg.Order = order;
        joinRoomMsg.SkipPasscode = true; // skip check passcode

        return JoinRoomMsg.SerializeToBytes(joinRoomMsg);
    }

    /// <summary>
    /// Observer join uses its own message type but carries the same RoomId and Order fields as the
    /// short join.
    /// </summary>
    private byte[] SerializeFromJoinObserverRoom(string roomId, int order)
    {
        var joinRoomMsg = new ObserverJoinRoomMsg();
        joinRoomMsg.RoomId = roomId;
        joinRoomMsg.Order = order;
        return ObserverJoinRoomMsg.SerializeToBytes(joinRoomMsg);
    }

	/// <summary>
	/// Lấy ra byte từ record của sphere sau đó gửi ra server
	/// </summary>
	/// <param name="allow"></param>
	/// <returns></returns>
	private byte[] SerializeFromAllowSearch(bool allow)
	{
		// Copies the single allow flag into a new AllowSearchMsg.
		var allowSearch = new AllowSearchMsg ();
		allowSearch.Allow = allow;
		return AllowSearchMsg.SerializeToBytes (allowSearch);
	}

    /// <summary>
    /// Gửi ban tin khóa phòng lên server
    /// </summary>
    /// <param name="users"></param>
    /// <returns></returns>
    private byte[] SerializeFromBlockJoin(List<string> users)
    {
        // The user list is assigned by reference, with no copy made here.
        var blockJoin = new BlockJoinMsg();
        blockJoin.UserIds = users;
        return BlockJoinMsg.SerializeToBytes(blockJoin);
    }

    /// <summary>
    /// Đổi slot
    /// </summary>
    private byte[] SerializeFromChangeSlot(string userId, uint slot , PlayerTeam team)
    {
        // Copies user id, slot and team into a new ChangeSlotMsg.
        ChangeSlotMsg changeSlot = new ChangeSlotMsg()
        {
            UserId = userId ,
            Slot = slot,
            Team = team
        };

        return ChangeSlotMsg.SerializeToBytes(changeSlot);
    }

    /// <summary>
    ///Update Team Info
    /// </summary>
    private byte[] SerializeFromTeamInfo(List<TeamInfo> teamInfo)
    {
        // Wraps the team list in an UpdateSlots message. The list is assigned directly.
        UpdateSlots UpdateTeamInfo = new UpdateSlots()
        {
            TeamInfos = teamInfo
        };

        return UpdateSlots.SerializeToBytes(UpdateTeamInfo);
    }

    /// <summary>
    /// Đổi lượng người tối đa trong phong
    /// </summary>
    private byte[] SerializeFromChangeMaxPlayer(int maxPlayerA , int maxPlayerB)
    {
        // Both limits are copied as given, with no range check here.
        var msg = new ChangeMaxPlayer();
        msg.MaxPlayerA = maxPlayerA;
        msg.MaxPlayerB = maxPlayerB;

        return ChangeMaxPlayer.SerializeToBytes(msg);
    }

    private byte[] SerializeFromUserCustomData(string userId, byte[] data)
    {
        // Pairs the user id with the raw data bytes in a UserCustomDataMsg.
        var msg = new UserCustomDataMsg();
        msg.UserId = userId;
        msg.Data = data;

        return UserCustomDataMsg.SerializeToBytes(msg);
    }

    /// <summary>
    /// Gửi record user ready
    /// </summary>
    private byte[] SerializeFromTeamOK(string userId, bool ok)
    {
        // Builds the ready message: userId plus its ok flag.
        var msg = new TeamOkMsg();
        msg.UserId = userId;
        msg.Ok = ok;

        return TeamOkMsg.SerializeToBytes(msg);
    }

    /// <summary>
    /// Gửi record change passcode
    /// </summary>
    private byte[] SerializeFromChangePasscode(string code)
    {
        // Wraps the passcode string in a ChangePasscodeMsg.
        var msg = new ChangePasscodeMsg();
        msg.Passcode = code;

        return ChangePasscodeMsg.SerializeToBytes(msg);
    }

    private byte[] SerializeFromBeginTick(int duration)
    {
        // The tick count from SendTick is stored as Duration.
        var msg = new BeginTickMsg();
        msg.Duration = duration;

        return BeginTickMsg.SerializeToBytes(msg);
    }


    /// <summary>
    /// Public, unlike most serializers above; SetQuitOnDisconnect uses it before sending.
    /// </summary>
    public byte[] SerializeFromSetQuitOnDisconnect(bool allow)
    {
        var msg = new QuitWhenDisconnectedMsg();
        msg.Allow = allow;

        return QuitWhenDisconnectedMsg.SerializeToBytes(msg);
    }

    // cho real match
    public byte[] SerializeFromJoinMatching(string roomId , byte[] customData)
    {
        // Serializer for JoinRoomMatching, which sends the room id and custom data as a
        // JoinRoomMatchingMsg.
        var msg = new JoinRoomMatchingMsg();
        msg.RoomId = roomId;
        msg.CustomData = customData;

        return JoinRoomMatchingMsg.SerializeToBytes(msg);
    }

    /// <summary>
    /// Copies the quit room, join room, passcode, points and custom data into one QuitAndJoinMsg.
    /// </summary>
    public byte[] SerializeFromQuitAndJoin(string roomToQuit, string roomToJoin, string passCode, 
        ulong userPoint, string pointType, byte[] customData, bool skipPasscode)
    {
        var msg = new QuitAndJoinMsg();
        msg.RoomIdQuit = roomToQuit;
        msg.RoomId = roomToJoin;
        msg.Passcode = passCode;
        msg.UserPoint = userPoint;
        msg.PointType = pointType;
        msg.CustomData = customData;

        return QuitAndJoinMsg.SerializeToBytes(msg);
    }

    /// <summary>
    /// Same layout as SerializeFromQuitAndJoin, plus GachiStar, in a QuitAndJoinGachiMsg.
    /// </summary>
    public byte[] SerializeFromQuitAndJoinGachi(string roomToQuit, string roomToJoin, string passCode, 
        ulong userPoint, string pointType, byte[] customData, bool skipPasscode, int gachiStar)
    {
        var msg = new QuitAndJoinGachiMsg();
        msg.RoomId = roomToJoin;
        msg.RoomIdQuit = roomToQuit;
        msg.Passcode = passCode;
        msg.UserPoint = userPoint;
        msg.PointType = pointType;
        msg.CustomData = customData;
        msg.GachiStar = gachiStar;

        return QuitAndJoinGachiMsg.SerializeToBytes(msg);
    }

    /// <summary>
    /// The room id and data both go into one RoomCustomDataMsg. The same message type is decoded
    /// for incoming ROOM_CUSTOM_DATA.
    /// </summary>
    public byte[] SerializeFromUpdateRoomCustomData(string roomId, byte[] data)
    {
        var msg = new RoomCustomDataMsg();
        msg.Data = data;
        msg.RoomId = roomId;

        return RoomCustomDataMsg.SerializeToBytes(msg);
    }

    public byte[] SerializeFromUpdateBattleResultGachi(bool win)
    {
        return null;
    }
    #endregion

    #region mul_request
    /// <summary>
    /// Yêu cầu gửi tin nhắn
    /// </summary>
    /// <param name="type"></param>
    /// <param name="packageType"></param>
    /// <param name="byteArr">Mảng byteL kích thước đầy đủ từ record</param>
    public void SendMessage(MessagePackage.MessageCode type, MessagePackage.PackageType packageType, byte[] byteArr)
    {
        // While isAllowSentMsg is false, every request made through this method is dropped
        // silently and no error is raised. Send and SendNonAsync are not affected by this flag.
        if (!isAllowSentMsg)
        {
            return;
        }

        // Every request is wrapped the same way: message code, package type and the already
        // serialized payload bytes.
        MessagePackage msg = new MessagePackage();
        msg.Type = type;
        msg.package_type = packageType;
        msg.Msg = byteArr;
        this.Send(MessagePackage.SerializeToBytes(msg));
    }
    /// <summary>
    /// Yêu cầu đóng kết nối
    /// </summary>
    public void CloseConnection()
	{
        // The HeartBeat is stopped before the close starts. mMultiWS is kept, so the later close
        // event passes the sender check.
        this.RemoveConnection(this.mMultiWS);
        if (this.mMultiWS != null)
        {
            this.mMultiWS.CloseAsync();
        }
    }

    /// <summary>
    /// Hủy kết nối bất đồng bộ
    /// </summary>
    public void CloseConnectionAsync()
    {
        // Same order as CloseConnection: remove the HeartBeat first, then start a non-blocking
        // close.
        this.RemoveConnection(this.mMultiWS);
        if (this.mMultiWS != null)
        {
            this.mMultiWS.CloseAsync();
        }
    }

    /// <summary>
    /// Hủy kết nối block UI
    /// </summary>
    public void CloseConnectionEditor()
    {
        // Uses the blocking Close, so control returns only after the close step has run.
        this.RemoveConnection(this.mMultiWS);
        if (this.mMultiWS != null)
        {
            this.mMultiWS.Close();
        }
    }

    /// <summary>
    /// Join room with zero point
    /// </summary>
    /// <param name="roomId"></param>
    /// <param name="order"></param>
    public void JoinRoom(string roomId, int order)
    {
        // Sends JOIN_ROOM with only room id and order and with the passcode check skipped. Points
        // are left at their message defaults.
        byte[] bytes = this.SerializeFromJoinRoom(roomId, order);
        this.SendMessage(MessagePackage.MessageCode.JOIN_ROOM, MessagePackage.PackageType.ROOM, bytes);
    }

    // cho real Match đấu
    public void JoinRoomMatching(string roomId , byte[] customData)
    {
        // Uses its own JOIN_ROOM_MATCHING code, with a message that carries only the room id and
        // custom data.
        byte[] bytes = this.SerializeFromJoinMatching(roomId, customData);
        this.SendMessage(MessagePackage.MessageCode.JOIN_ROOM_MATCHING, MessagePackage.PackageType.ROOM, bytes);
    }

    /// <summary>
    /// Rời khỏi phòng hiện tại(roomToQuit) và join phòng roomToJois
    /// </summary>
    /// <param name="roomToQuit"></param>
    /// <param name="roomToJoin"></param>
    /// <param name="passCode"></param>
    /// <param name="userPoint"></param>
    /// <param name="pointType"></param>
    /// <param name="customData"></param>
    /// <param name="skipPasscode"></param>
    public void QuitAndJoin(string roomToQuit , string roomToJoin , string passCode , ulong userPoint , string pointType , byte[] customData , bool skipPasscode)
    {
        // One request both quits roomToQuit and joins roomToJoin, sent under QUIT_AND_JOIN.
        byte[] bytes = this.SerializeFromQuitAndJoin(roomToQuit, roomToJoin, passCode, userPoint, pointType, customData, skipPasscode);
        this.SendMessage(MessagePackage.MessageCode.QUIT_AND_JOIN, MessagePackage.PackageType.ROOM, bytes);
    }
    #endregion
}
