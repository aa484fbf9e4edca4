/*
 * Runs a WebSocket link for monster rental sessions between a host who lends a monster and a
 * client who rents it. Outgoing requests are protobuf messages that SendMessage wraps in a
 * RentalPackage envelope. Incoming binary frames are unwrapped in ProcessBinaryMessage and handed,
 * inside a MultiRentalResult, to the public callback for their message type. Connect must run
 * before any send, and once the socket opens a repeating PING runs until it closes or errors.
 * LeaseFinish and RentalFinish record a finished exchange locally for the host and client side,
 * and MultiRentalError pairs error texts with numbered codes.
 */
using System;
using System.Collections.Generic;
using GADefine;
using BriteLix;
using Rentalprotobuf;
using WebSocketSharp;
using AppData;
using RentalHelperProto;

using Debug = UnityEngine.Debug;



public class MultiRentalService : IService
{

    /// <summary>
    /// socket client 便利客戶端
    /// </summary>
    private WebSocket mMultiWS;

    /// <summary>
    /// Handle of the repeating PING started in OnMultiOpen, kept so OnMultiClose and OnMultiError
    /// can abort it.
    /// </summary>
    private Run runPing;

    /// <summary>
    /// Message callbacks, one per incoming message type; ProcessBinaryMessage invokes each only
    /// when it is non-null, so an unassigned one silently drops that message.
    /// </summary>
    public Action<MultiRentalResult> OnHostSessionCallBack;
    public Action<MultiRentalResult> OnSearchCallBack;
    public Action<MultiRentalResult> OnJoinSessionHostCallBack;
    public Action<MultiRentalResult> OnJoinSessionClientCallBack;
    public Action<MultiRentalResult> OnFinishSessionCallBack;
    public Action<MultiRentalResult> OnQuitCallBack;
    public Action<MultiRentalResult> OnCloseSessionCallBack;
    public Action<MultiRentalResult> OnSessionTimeOutCallBack;
    public Action<MultiRentalResult> OnErrorCallBack;

    //固有事件 onError
    public Action<ErrorEventArgs> OnAppErrorCallBack;
    //固有事件 onClose
    public Action OnWebsocketClose;
    /// <summary>
    /// Raised after the ping loop has been started, from inside the open handler's
    /// ForceRunMainThread block.
    /// </summary>
    public Action onWebSocketOpen;

    //lease 
    private UserMonsterService userMonsterService;
    private UserLeaseService userLeaseService;

    //rental  
    private UserRentalService userRentalService;
    private UserInfoService userInfoService;
    private UserMonsterCollectionService userMonsterCollectionService;
    private UserInfoCommonService userInfoCommonService;
    private AppData.UserAchievementWrapper userAchievementWrapper;
    private AchievementService achivementService;
    private CRUD<AppData.UserInfo> userInfoCrud;

    /// <summary>
    /// Sentinel for "no coordinates": CreateSession and SearchRental copy lat and lng into the
    /// message only when both are below this value, so the defaults leave the position unset.
    /// </summary>
    private const double INVALID_POSITION = 1000d;

    /// <summary>
    /// Result holder passed to every message callback; each message fills at most one field and
    /// leaves the rest null.
    /// </summary>
    public class MultiRentalResult
    {
        /// <summary>
        /// Filled for SESSION_INFO.
        /// </summary>
        public RentalSession HostReceiveCreateSessionObj;
        public JoinSessionMsg HostReceiveJoinSessionMsgObj;
        /// <summary>
        /// Filled for SEARCH_RESULT.
        /// </summary>
        public SearchRentalResultMsg ClientSearchRentalResultMsgObj;
        public AcceptJoinMsg ClientReceiveJoinSessionMsgObj;
        /// <summary>
        /// Filled for QUIT_SESSION.
        /// </summary>
        public QuitRentalMsg QuitRentalMsgObj;
        public FinishSessionMsg FinishSessionMsgObj;
        /// <summary>
        /// Filled for ERROR; CLOSED_SESSION and SESSION_TIME_OUT fill nothing.
        /// </summary>
        public ErrorMsg errorMsgObj;
    }

    /// <summary>
    /// Host-side record of a lease: the local monster lent out and the common info of the client
    /// who took it.
    /// </summary>
    public class HostInfo
    {
        public string SessionId;
        public RentalHelperProto.UserInfoCommon ClientInfoObj;
        public AppData.UserMonster UserMonsterObj;
        public long rental_at;
        public long release_at;
    }

    /// <summary>
    /// Client-side record of a rental: the host's common info and the monster in its protobuf form
    /// rather than the local AppData form.
    /// </summary>
    public class ClientInfo
    {
        public string SessionId;
        public RentalHelperProto.UserInfoCommon HostInfoObj;
        public RentalHelperProto.UserMonster UserMonsterObj;
        public long rental_at;
        public long release_at;
    }

    public MultiRentalService()
    {
        // Dependencies are resolved at construction, so the services must already be obtainable
        // through SF.Get by then.
        Init();
    }

    public void Init()
    {
        // Init can be called again to re-resolve every dependency; each field is simply
        // overwritten.
        userMonsterService = SF.Get<UserMonsterService>();
        userLeaseService = SF.Get<UserLeaseService>();
        userRentalService = SF.Get<UserRentalService>();
        userInfoService = SF.Get<UserInfoService>();
        userMonsterCollectionService = SF.Get<UserMonsterCollectionService>();
        userInfoCommonService = SF.Get<UserInfoCommonService>();
        achivementService = SF.Get<AchievementService>();
        userInfoCrud = CRUDFactory.GetCRUDByModel<AppData.UserInfo>();
    }

    /// <summary>
    /// Records, on the host side, that a monster has been lent: marks it rented, logs the lease,
    /// bumps the current rental count and the be-rented achievement total, then stores the client's
    /// info. Any exception is logged and swallowed, so steps done before the throw stay applied.
    /// </summary>
    public void LeaseFinish(HostInfo info)
    {
        try
        {
            // The achievement wrapper is re-fetched on each call before its counter is
            // incremented.
            userAchievementWrapper = achivementService.FindOne();

            var userInfo = userInfoCrud.FindOne();
            Dictionary<int, string> custom_dims = new Dictionary<int, string>();
            custom_dims.Add(CustomDimemsions.USER_RANK, Format.Rank(userInfo.Rank));

            // mark monster as rented out
            userMonsterService.UpdateRentalStatus(info.UserMonsterObj.GetId(), RentalStatusTypeEnum.BE_RENTAL);

            //save lease log
            userLeaseService.CreateUserLease(info);

            // increment user rental count
            userInfoService.IncrementCurrentRental();

            //update total retalled on AchivementParameter
            userAchievementWrapper.TotalBeRetal++;

            //Set History UserInfo
            if (info != null)
            {
                // Keeps the renter's common info so it can appear in the user's history.
                userInfoCommonService.SaveInfoCommonFromRental(info.ClientInfoObj);
            }

        }
        catch (Exception e)
        {
            Debug.LogError("~~~~~" + e.Message);

        }

    }

    /// <summary>
    /// Records, on the client side, that a rental has finished: logs the rental, updates the
    /// monster collection, increments the rented achievement total and stores the host's info. As
    /// in LeaseFinish, exceptions are logged and swallowed.
    /// </summary>
    public void RentalFinish(ClientInfo info)
    {
        try
        {
            userAchievementWrapper = achivementService.FindOne();

            var userInfo = userInfoCrud.FindOne();
            Dictionary<int, string> custom_dims = new Dictionary<int, string>();
            custom_dims.Add(CustomDimemsions.USER_RANK, Format.Rank(userInfo.Rank));

            //save Rental log
            userRentalService.CreateUserRental(info);

            //Update monster collection
            if (info != null)
            {
                // Saves the rented monster's id into the collection with the value 2.
                userMonsterCollectionService.Save(info.UserMonsterObj.MonsterId, 2);
            }

            //update total retalled on AchivementParameter
            userAchievementWrapper.TotalRetal++;

            //Set History UserInfo
            userInfoCommonService.SaveInfoCommonFromRental(info.HostInfoObj);

        }
        catch (Exception e)
        {
            Debug.LogError("~~~~~" + e.Message);

        }


    }

    #region WebSocket


    /// <summary>
    /// False when Connect has never been called; otherwise the same Connecting-or-Open test as
    /// CheckWBConnect.
    /// </summary>
    public bool CheckConnect()
    {
        if (mMultiWS == null)
        {
            return false;
        }
        else
        {
            return CheckWBConnect();
        }
    }

    public void Connect(string url, bool isAsync = false)
    {
        // Handlers are attached before connecting so the open event cannot fire before OnMultiOpen
        // is subscribed.
        mMultiWS = new WebSocket(url);

        if (mMultiWS != null)
        {
            mMultiWS.OnOpen += OnMultiOpen;
            mMultiWS.OnClose += OnMultiClose;
            mMultiWS.OnError += OnMultiError;
            mMultiWS.OnMessage += OnMultiMessage;
        }
        // With isAsync true the call returns at once and readiness is reported through
        // onWebSocketOpen; otherwise Connect is called in its place.
        if (isAsync)
        {
            mMultiWS.ConnectAsync();
        }
        else
        {
            mMultiWS.Connect();
        }

    }

    public void OnMultiOpen(object sender, EventArgs e)
    {
        ThreadUtil.ForceRunMainThread(() =>
        {
            Debug.Log("WS is Openned");
            // Starts the keep-alive: a PING envelope with an empty payload sent through
            // SendMessage on each tick until runPing is aborted.
            runPing = Run.Every(0, 1,
                () =>
                {
                    SendMessage(RentalPackage.MessageCode.PING, new byte[0]);
                }
                );
            if (onWebSocketOpen != null)
            {
                onWebSocketOpen.Invoke();
            }
        }
        );

    }

    public void OnMultiClose(object sender, CloseEventArgs args)
    {
        // The close callback is raised before the ping loop is aborted, both inside the same
        // ForceRunMainThread block.
        ThreadUtil.ForceRunMainThread(() =>
        {
            if (OnWebsocketClose != null)
            {
                OnWebsocketClose.Invoke();
            }
            Debug.LogWarning("WS is Closed");
            if (runPing != null)
            {
                runPing.Abort();
            }
        }

        );

    }
    public void OnMultiError(object sender, ErrorEventArgs args)
    {
        ThreadUtil.ForceRunMainThread(() =>
        {
            // The ping loop is stopped on error as well as on close, so no PING is sent after a
            // socket failure.
            if (runPing != null)
            {
                runPing.Abort();
            }
            Debug.LogError("WS's Errors" + args.Message);

            if (OnAppErrorCallBack != null)
            {
                OnAppErrorCallBack.Invoke(args);
            }

        }

        );
    }

    /// <summary>
    /// Only binary frames are decoded; a text frame is logged and otherwise ignored.
    /// </summary>
    public void OnMultiMessage(object sender, MessageEventArgs args)
    {
        Debug.Log("WS Received MSG: " + args.Data);
        if (args.IsBinary)
        {
            ProcessBinaryMessage(args.RawData);
        }
    }


    public void Send(byte[] data)
    {
        // Logs the size in approximate kilobytes: 2048 bytes times 0.00098 logs about 2.0 KB.
        Logger.LogFormat(null, "WS Send Size {0} KB", data.Length * 0.00098f);
        // Sent asynchronously with no completion callback; mMultiWS must be non-null, so Connect
        // has to run first.
        mMultiWS.SendAsync(data, null);
    }

    public void CloseConnection()
    {
        // A socket still Connecting also counts as connected here, so CloseConnection closes it
        // too.
        if (CheckWBConnect())
        {
            mMultiWS.Close();
        }
    }

    /// <summary>
    /// Treats both Connecting and Open as connected; Closing and Closed count as not connected.
    /// </summary>
    public bool CheckWBConnect()
    {
        if (mMultiWS != null)
        {
            //socket exist but weton connect 
            if (
                mMultiWS.ReadyState == WebSocketState.Connecting
                || mMultiWS.ReadyState == WebSocketState.Open
                )
            {
                return true;
            }
            else
            {
                return false;
            }
        }
        else
        {
            return false;
        }
    }
    #endregion

    /// <summary>
    /// Decodes the outer RentalPackage, then decodes pack.Msg with the type matching pack.Type and
    /// hands a fresh MultiRentalResult to that type's callback; a null package is dropped and
    /// unknown types fall through the default case.
    /// </summary>
    void ProcessBinaryMessage(byte[] rawData)
    {
        RentalPackage pack = RentalPackage.Deserialize(rawData);
        if (pack != null)
        {
            // Deserialization of the envelope runs on the receiving thread; the per-type decoding
            // and every callback run inside ForceRunMainThread.
            ThreadUtil.ForceRunMainThread(() =>
            {
                Logger.LogFormat(null, "WS receive Size {1} KB - Type {0} ", pack.Type.ToString(), rawData.Length * 0.00098f);
                MultiRentalResult result = new MultiRentalResult();
                switch (pack.Type)
                {
                    case RentalPackage.MessageCode.SESSION_INFO:
                        var sessionData = RentalSession.Deserialize(pack.Msg);
                        result.HostReceiveCreateSessionObj = sessionData;
                        if (OnHostSessionCallBack != null)
                        {
                            OnHostSessionCallBack.Invoke(result);
                        }
                        break;
                    case RentalPackage.MessageCode.SEARCH_RESULT:
                        var searchResult = SearchRentalResultMsg.Deserialize(pack.Msg);
                        result.ClientSearchRentalResultMsgObj = searchResult;
                        if (OnSearchCallBack != null)
                        {
                            OnSearchCallBack.Invoke(result);
                        }
                        break;
                    case RentalPackage.MessageCode.JOIN_SESSION:
                        var joinSessionMsg = JoinSessionMsg.Deserialize(pack.Msg);
                        result.HostReceiveJoinSessionMsgObj = joinSessionMsg;
                        if (OnJoinSessionHostCallBack != null)
                        {
                            OnJoinSessionHostCallBack.Invoke(result);
                        }
                        break;
                    case RentalPackage.MessageCode.ACCEPT_JOIN:
                        var joinMsg = AcceptJoinMsg.Deserialize(pack.Msg);
                        result.ClientReceiveJoinSessionMsgObj = joinMsg;
                        if (OnJoinSessionClientCallBack != null)
                        {
                            OnJoinSessionClientCallBack.Invoke(result);
                        }
                        break;
                    case RentalPackage.MessageCode.FINISH_SESSION:
                        var finishSessionMsg = FinishSessionMsg.Deserialize(pack.Msg);
                        result.FinishSessionMsgObj = finishSessionMsg;
                        if (OnFinishSessionCallBack != null)
                        {
                            OnFinishSessionCallBack.Invoke(result);
                        }
                        break;
                    case RentalPackage.MessageCode.QUIT_SESSION:
                        var quitMsg = QuitRentalMsg.Deserialize(pack.Msg);
                        result.QuitRentalMsgObj = quitMsg;
                        if (OnQuitCallBack != null)
                        {
                            OnQuitCallBack.Invoke(result);
                        }
                        break;
                    // Carries no payload, so the callback gets an empty result.
                    case RentalPackage.MessageCode.CLOSED_SESSION:
                        if (OnCloseSessionCallBack != null)
                        {
                            OnCloseSessionCallBack.Invoke(result);
                        }
                        break;
                    case RentalPackage.MessageCode.SESSION_TIME_OUT:
                        if (OnSessionTimeOutCallBack != null)
                        {
                            OnSessionTimeOutCallBack.Invoke(result);
                        }
                        break;
                    case RentalPackage.MessageCode.ERROR:
                        var error = ErrorMsg.Deserialize(pack.Msg);
                        result.errorMsgObj = error;
                        if (OnErrorCallBack != null)
                        {
                            OnErrorCallBack.Invoke(result);
                        }
                        break;
                    default:
                        break;
                }

            }
            );

        }
    }
    #region Send methods
    /// <summary>
    /// Sends CREATE_SESSION for a host offering a monster: the monster and the host's common info
    /// are converted and serialized into the message, along with the accept timeout and the monster
    /// id.
    /// </summary>
    public void CreateSession(AppData.UserMonster userMonster, AppData.UserInfoCommon userInfoCommon, int sessionTimeOut, double lat = INVALID_POSITION, double lng = INVALID_POSITION)
    {
        //Convert local Monster to Client Monster Obj
        var byteMonster = RentalHelper.CreateUserMonster(userMonster);
        var userCommon = RentalHelper.ConvertUserInfoCommon(userInfoCommon);
        var byteInfoCommon = RentalHelperProto.UserInfoCommon.SerializeToBytes(userCommon);

        // Create session
        var msg = new CreateSessionMsg
        {
            UserMonster = byteMonster,
            UserCustomData = byteInfoCommon,
            AcceptTtl = (uint)sessionTimeOut,
            MonsterId = userMonster.MonsterId,
        };

        // Users from leases awaiting release are listed in RentUsers; with no such leases
        // RentUsers is left unset.
        List<AppData.UserLease> listLeaseWait = SF.Get<UserLeaseService>().GetUserLeaseRelease();
        if (listLeaseWait != null && listLeaseWait.Count > 0)
        {
            msg.RentUsers = new List<string>();
            for (int i = 0; i < listLeaseWait.Count; i++)
            {
                msg.RentUsers.Add(listLeaseWait[i].UserRentId);
            }
        }

        // Both coordinates must be real: lat 25.0 and lng 121.5 are sent, while a lng left at 1000
        // keeps both out of the message.
        if (lat < INVALID_POSITION && lng < INVALID_POSITION)
        {
            msg.Lat = lat;
            msg.Lng = lng;
        }

        var rawData = CreateSessionMsg.SerializeToBytes(msg);
        SendMessage(RentalPackage.MessageCode.CREATE_SESSION, rawData);
    }

    /// <summary>
    /// Asks the server for rentals, optionally near a position; results arrive as SEARCH_RESULT
    /// through OnSearchCallBack.
    /// </summary>
    public void SearchRental(double lat = INVALID_POSITION, double lng = INVALID_POSITION)
    {
        var msg = new SearchRentalMsg();

        if (lat < INVALID_POSITION && lng < INVALID_POSITION)
        {
            msg.Lat = lat;
            msg.Lng = lng;
        }
        var rawData = SearchRentalMsg.SerializeToBytes(msg);

        SendMessage(RentalPackage.MessageCode.SEARCH_RENTAL, rawData);
    }

    /// <summary>
    /// Requests to join the given session as the renter, sending the user's converted info; the
    /// host learns of it through a JOIN_SESSION message.
    /// </summary>
    public void JoinSession(string session_id, AppData.UserInfoCommon userInfoCommon)
    {
        var msg = new JoinSessionMsg
        {
            SessionId = session_id,
            RentUser = RentalHelper.CreateUserInfo(userInfoCommon)
        };
        var rawData = JoinSessionMsg.SerializeToBytes(msg);

        SendMessage(RentalPackage.MessageCode.JOIN_SESSION, rawData);
    }

    /// <summary>
    /// Carries an empty payload, so the message names no session.
    /// </summary>
    public void AcceptRental()
    {
        var rawData = new byte[0];
        SendMessage(RentalPackage.MessageCode.ACCEPT_RENTAL, rawData);
    }

    /// <summary>
    /// Carries an empty payload; QUIT_SESSION is also the code the server uses for incoming quit
    /// notices.
    /// </summary>
    public void QuitRental()
    {
        var rawData = new byte[0];
        SendMessage(RentalPackage.MessageCode.QUIT_SESSION, rawData);
    }

    /// <summary>
    /// Every outgoing message goes through here: the payload is wrapped with its type and a version
    /// that defaults to 1, serialized and passed to Send.
    /// </summary>
    private void SendMessage(RentalPackage.MessageCode type, byte[] byteArr, int version = 1)
    {
        var pack = new RentalPackage();
        pack.Type = type;
        pack.Msg = byteArr;
        pack.Version = version;
        var pkg = RentalPackage.SerializeToBytes(pack);
        Send(pkg);
    }
    #endregion
}

/// <summary>
/// Holds a table of error texts and a numbered enum of error codes.
/// </summary>
public class MultiRentalError
{
    /// <summary>
    /// Fourteen texts in the same order as the enum, which starts at 1, so a code's text sits at
    /// index code minus 1: FULL_ROOM is 3 and maps to index 2, "Room is full".
    /// </summary>
    public string[] arrMessage = new string[]
    {
        "Wrong passcode",
        "Room is playing",
        "Room is full",
        "Your point is invalid",
        "Fail join room. Your point is invalid",
        "Fail to create room. Point is invalid",
        "Room does not exist",
        "You are not a master",
        "not support action",
        "can't create or join more than one room",
        "lobby does not exist",
        "max number is wrong",
        "room_type is wrong",
        "Room block join"
    };

    /// <summary>
    /// Codes run from 1 to 14 without gaps, matching the fourteen entries of arrMessage.
    /// </summary>
    public enum ErrorMessage
    {
        WRONG_CODE = 1,
        PLAYING_ROOM = 2,
        FULL_ROOM = 3,
        LOBBY_INVALID_JOINED_POINT = 4,
        ROOM_INVALID_JOINED_POINT = 5,
        ROOM_INVALID_CREATED_POINT = 6,
        ROOM_NOT_EXIST = 7,
        NOT_A_MASTER = 8,
        NOT_SUPPORT_ACTION = 9,
        LIMIT_ROOM = 10,
        LOBBY_NOT_EXIST = 11,
        MAX_PLAYER_WRONG = 12,
        ROOM_TYPE_WRONG = 13,
        BLOCK_JOIN = 14
    }
}
