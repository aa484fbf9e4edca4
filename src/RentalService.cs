/*
 * Client side of monster rental. One player leases out a monster; another searches, selects and
 * accepts it; later the rental is released and the lender is rewarded. Public request methods
 * optionally validate locally, then call the matching RentalServiceAsync method with their own On*
 * handler plus OnError. Each handler reads "status" from the response, builds a
 * RentalServiceResult and calls the caller's callback. Accepted, released and finished sessions
 * update local stores through the CRUD objects and services gathered in Init. Notices about
 * automatically returned monsters are kept in user preferences under GameDefine.AUTO_RETURN_RENTAL
 * and shown later by CheckAutoReturnRental.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using AppData;
using UnityEngine;
using BriteLix;

public class RentalService : DomainService<UserMonster>, IService
{
    /// <summary>
    /// These store handles and services are all fetched in Init. The methods below use them without
    /// null checks, except GetUserRetalIsRental, so they rely on the constructor having called
    /// Init.
    /// </summary>
    private CRUD<UserTeam> userTeamCrud = null;
    private CRUD<UserRental> userRentalCrud = null;
    private CRUD<UserInfo> userInfoCrud = null;
    private CRUD<UserInfoCommon> userInfoCommonCrud = null;
    private CRUD<UserMonster> userMonsterCrud = null;
    private UserMonsterService userMonsterService = null;
    private UserLeaseService userLeaseService = null;
    private UserRentalService userRentalService = null;
    private UserInfoService userInfoService = null;
    private TeamService teamService = null;
    private UserGiftService userGiftService = null;
    private UserMonsterCollectionService userMonsterCollectionService = null;
    private AchievementService achivementService = null;
    /// <summary>
    /// Loaded in ProcessAcceptStatus from the achievement service, which then increments its rental
    /// counters on this object.
    /// </summary>
    UserAchievementWrapper userAchievementWrapper = null;
    private UserInfoCommonService userInfoCommonService = null;
    public static bool IsDemo = false;

    /// <summary>
    /// The result handed to the callbacks and returned by SendGift. Handlers create a new one per
    /// response and fill only the fields that apply, such as SessionId for lease, select, accept
    /// and cancel, RentalObj for session reads, or UserGiftLst and EXP for rewards. Other fields
    /// keep their initial values.
    /// </summary>
    public class RentalServiceResult:BusinessResult{
        //Error Code
        public static readonly int ERROR_CODE_RENTAL_NOT_READY = 10000;
        public static readonly string ERROR_MESSAGE_RENTAL_NOT_READY = "The monster is not ready at the moment!";
        public static readonly int ERROR_CODE_RENTAL_IN_TEAM = 10001;
        public static readonly string ERROR_MESSAGE_RETAL_IN_TEAM = "The monster is in the deck";
        public static readonly int ERROR_CODE_RENTAL_MONSTER_LIMIT = 10002;
        public static readonly string ERROR_MESSAGE_RETAL_MONSTER_LIMIT = "Monster is rent too much!";

        public static readonly int ERROR_CODE_RENTAL_REWARD_INVALID = 10002;
        public static readonly string ERROR_MESSAGE_RETAL_REWARD_INVALID = "Reward info of user is not valid !";

        public SessionRental SessionRentalObj = null;
        public SessionRental.Rental RentalObj = null;
        public RentalSessionStatus SessionStatus;
        public string SessionId=null;
        public UserLease UserLeaseObj = null;
        public List<UserGift> UserGiftLst = null;
        public long EXP=0;
        public bool isOwner = false;
    }

    /// <summary>
    /// Sent to the accept endpoint by name through ToString(), for example "ACCEPT_LEASE".
    /// </summary>
    public enum AcceptActionEnum {
        ACCEPT_RENT, ACCEPT_LEASE
    }

    public RentalService(){
        Init();
    }
    /// <summary>
    /// this.crud is the base DomainService store for UserMonster. userMonsterCrud is a second
    /// handle obtained the same way and is used directly by OnTransaction.
    /// </summary>
    public void Init(){
        this.crud = CRUDFactory.GetCRUDByModel<UserMonster>();
        this.userTeamCrud = CRUDFactory.GetCRUDByModel<UserTeam>();
        this.userRentalCrud = CRUDFactory.GetCRUDByModel<UserRental>();
        this.userInfoCrud = CRUDFactory.GetCRUDByModel<UserInfo>();
        this.userInfoCommonCrud = CRUDFactory.GetCRUDByModel<UserInfoCommon>();
        this.userMonsterCrud = CRUDFactory.GetCRUDByModel<UserMonster>();        
        this.userMonsterService = SF.Get<UserMonsterService>();
        this.userLeaseService = SF.Get<UserLeaseService>();
        this.userRentalService = SF.Get<UserRentalService>();
        this.userInfoService = SF.Get<UserInfoService>();
        this.teamService = SF.Get<TeamService>();
        this.userGiftService = SF.Get<UserGiftService>();
        this.userMonsterCollectionService = SF.Get<UserMonsterCollectionService>();
        this.achivementService = SF.Get<AchievementService>();
        this.userInfoCommonService = SF.Get<UserInfoCommonService>();
    }

    /// <summary>
    /// Returns the first local UserRental whose status is RENTAL, or null if there is none or the
    /// store was not obtained. ReturnRental uses this to find the rental to hand back.
    /// </summary>
    public virtual UserRental GetUserRetalIsRental()
    {
        if (userRentalCrud == null)
        {
            return null;
        }
        return userRentalCrud.GetListAll().FirstOrDefault(u => u.StatusType == UserRentalStatusEnum.RENTAL);
    }
    /// <summary>
    /// Lease the specified userMonsterId and callBackFunct.
    /// </summary>
    /// <param name="userMonsterId">User monster identifier.</param>
    /// <param name="callBackFunct">Call back funct.</param>
    public void Lease(string userMonsterId,Action<RentalServiceResult> callBackFunct){
        // Validate writes its outcome into result. On failure the callback gets the specific error
        // code at once and no request is sent.
        RentalServiceResult result = GetRetalServiceResult();
        bool isValid = Validate(userMonsterId,result);
        if (result.result == BusinessResult.FAIL)
        {
            callBackFunct(result);
            return;
        }else{
            // OnLease handles the server reply and OnError handles transport failures; either one
            // ends by calling callBackFunct.
            RentalServiceAsync.Lease(userMonsterId, this.OnLease, this.OnError, callBackFunct);
        }
    }
    /// <summary>
    /// Status 200 gives SUCCESS and the server's session id. Any other status gives FAIL with a
    /// message such as "UserMonsterId = m1 [Error:409, Message:...]", built from the monster id,
    /// the status and the server message.
    /// </summary>
    public void OnLease(string userMonsterId, Dictionary<string, object> body, Action<RentalServiceResult> callBackFunct) {
        RentalServiceResult result = new RentalServiceResult();
        int error = JsonParser.GetInt(body, "status");
        if (error == 200) {
            result.result = BusinessResult.SUCCESS;
            result.SessionId = JsonParser.GetString(body, "session_id");
        } else {
            string message = JsonParser.GetString(body, "message");
            result.result = BusinessResult.FAIL;
            result.errorMessage = String.Format("UserMonsterId = {0} [Error:{1}, Message:{2}]", userMonsterId, error, message);
        }
        callBackFunct(result);
    }
    /// <summary>
    /// The result starts as FAIL and becomes SUCCESS only after every check passes, so each early
    /// return leaves FAIL with its own code. The checks run in order: the id is present and the
    /// monster exists, the monster is not fusion material, its rental status is NONE, and it is in
    /// no team.
    /// </summary>
    private bool Validate(string userMonsterId, RentalServiceResult result){
        result.result = BusinessResult.FAIL;
        UserMonster userMonster=null;
        // The assignment inside the condition loads the monster only when the id is non-empty, so
        // an empty id never reaches MonsterService.
        if (String.IsNullOrEmpty(userMonsterId) || (userMonster=SF.Get<MonsterService>().GetUserMonsterById(userMonsterId))==null){
            result.errorCode =BusinessResult.ERROR_CODE_USER_MONSTER_INVALID;
            result.errorMessage = BusinessResult.ERROR_MESSAGE_USER_MONSTER_INVALID;
            return false;
        }
        if (userMonster.MasterMonster.MonsterType == MonsterType.MATERIAL_FUSION){
            result.errorCode = BusinessResult.ERROR_CODE_DATA_INVALID;
            result.errorMessage = BusinessResult.ERROR_MESSAGE_DATA_INVALID;
            return false;
        }
        if (userMonster.RentalStatusType != RentalStatusTypeEnum.NONE){
            result.errorCode =RentalServiceResult.ERROR_CODE_RENTAL_NOT_READY;
            result.errorMessage =RentalServiceResult.ERROR_MESSAGE_RENTAL_NOT_READY;
            return false;
        }
        List<UserTeam> userTeamList = userTeamCrud.GetListAll();
        // A null or empty team list skips this check. Otherwise, a match in any team's id list
        // rejects the lease with ERROR_CODE_RENTAL_IN_TEAM.
        if (userTeamList!=null&&userTeamList.Count>0){
            foreach (UserTeam userTeamItem in userTeamList){
                if (userTeamItem.UserMonsterIdList.Exists(id=>id.Equals(userMonsterId))){
                    result.errorCode = RentalServiceResult.ERROR_CODE_RENTAL_IN_TEAM;
                    result.errorMessage = RentalServiceResult.ERROR_MESSAGE_RETAL_IN_TEAM;
                    return false;
                }
            }
        }
        result.result = BusinessResult.SUCCESS;
        return true;
    }
    /// <summary>
    /// Search the specified callBackFunct.
    /// </summary>
    /// <param name="callBackFunct">Call back funct.</param>
    public void Search(Action<RentalServiceResult> callBackFunct){
        // The search request has no parameters. The outcome arrives through OnSearch or OnError.
        RentalServiceAsync.Search(this.OnSearch, this.OnError, callBackFunct);
    }

    /// <summary>
    /// Raises the search event.
    /// </summary>
    /// <param name="body">Body.</param>
    /// <param name="callBackFunct">Call back funct.</param>
    public void OnSearch(Dictionary<string, object> body, Action<RentalServiceResult> callBackFunct) {
        int error = JsonParser.GetInt(body, "status");
        if (error == 200) {
            this.ListTempUserMonster(body, callBackFunct);
            
        } else {
            string message = JsonParser.GetString(body, "message");
            RentalServiceResult result = new RentalServiceResult();
            result.result = BusinessResult.FAIL;
            result.errorMessage = String.Format("[Error:{0}, Message:{1}]", error, message);
            callBackFunct(result);
        }
    }

    /// <summary>
    /// Converts the temporary user monster.
    /// </summary>
    /// <param name="body">Body.</param>
    /// <param name="callBackFunct">Call back funct.</param>
    private void ListTempUserMonster(Dictionary<string, object> body, Action<RentalServiceResult> callBackFunct) {
        // Reports SUCCESS even when "body" is missing or empty. In that case SessionRentalObj
        // stays null, so callers must check it to tell that no session was found.
        RentalServiceResult result = new RentalServiceResult();
        result.result = BusinessResult.SUCCESS;
        Dictionary<string, object> bodyDict = JsonParser.GetDict(body, "body");
        if (bodyDict != null && bodyDict.Count > 0) {
            SessionRental sessionRental = new SessionRental();
            sessionRental.ParseObjectFromSearch(bodyDict);
            result.SessionRentalObj = sessionRental;
        }
        callBackFunct(result);
    }


    /// <summary>
    /// Select the specified sesionId and callBackFunct.
    /// </summary>
    /// <param name="sessionId">Session identifier.</param>
    /// <param name="callBackFunct">Call back funct.</param>
    public void Select(string sessionId,Action<RentalServiceResult> callBackFunct){
        // Sends the chosen session id. OnSelect receives the same id back so it can name it in an
        // error message.
        RentalServiceAsync.Select(sessionId, this.OnSelect, this.OnError, callBackFunct);
    }

    /// <summary>
    /// Raises the select event.
    /// </summary>
    /// <param name="body">Body.</param>
    /// <param name="callBackFunct">Call back funct.</param>
    public void OnSelect(string sessionId, Dictionary<string, object> body, Action<RentalServiceResult> callBackFunct) {
        RentalServiceResult result = new RentalServiceResult();
        int error = JsonParser.GetInt(body, "status");
        if (error == 200) {
            result.result = BusinessResult.SUCCESS;
            result.SessionId = JsonParser.GetString(body, "session_id");
        } else {
            string message = JsonParser.GetString(body, "message");
            result.result = BusinessResult.FAIL;
            result.errorMessage = String.Format("SessionId = {0} [Error:{1}, Message:{2}]", sessionId, error, message);
        }
        callBackFunct(result);
    }


    /// <summary>
    /// Accept the specified sessionId and callBackFunct.
    /// </summary>
    /// <param name="sessionId">Session identifier.</param>
    /// <param name="callBackFunct">Call back funct.</param>
    public void Accept(string sessionId,AcceptActionEnum action ,Action<RentalServiceResult> callBackFunct){
        // action tells the server which side of the session is accepting. The local effects of an
        // accepted session happen later, when Get sees ACCEPT.
        RentalServiceAsync.Accept(sessionId, action, this.OnAccept, this.OnError, callBackFunct);
    }

    /// <summary>
    /// Raises the accept event.
    /// </summary>
    /// <param name="body">Body.</param>
    /// <param name="callBackFunct">Call back funct.</param>
    public void OnAccept(string sessionId, Dictionary<string, object> body, Action<RentalServiceResult> callBackFunct) {
        RentalServiceResult result = new RentalServiceResult();
        int error = JsonParser.GetInt(body, "status");
        if (error == 200) {
            result.result = BusinessResult.SUCCESS;
            result.SessionId = JsonParser.GetString(body, "session_id");
        } else {
            string message = JsonParser.GetString(body, "message");
            result.result = BusinessResult.FAIL;
            result.errorMessage = String.Format("SessionId = {0} [Error:{1}, Message:{2}]", sessionId, error, message);
        }
        callBackFunct(result);
    }

    /// <summary>
    /// Cancel the specified sessionId and callBackFunct.
    /// </summary>
    /// <param name="sessionId">Session identifier.</param>
    /// <param name="callBackFunct">Call back funct.</param>
    public void Cancel(string sessionId,Action<RentalServiceResult> callBackFunct){
        RentalServiceAsync.Cancel(sessionId, this.OnCancel, this.OnError, callBackFunct);
    }

    /// <summary>
    /// Raises the cancel event.
    /// </summary>
    /// <param name="body">Body.</param>
    /// <param name="callBackFunct">Call back funct.</param>
    public void OnCancel(string sessionId, Dictionary<string, object> body, Action<RentalServiceResult> callBackFunct) {
        RentalServiceResult result = new RentalServiceResult();
        int error = JsonParser.GetInt(body, "status");
        if (error == 200) {
            result.result = BusinessResult.SUCCESS;
            result.SessionId = JsonParser.GetString(body, "session_id");
        } else {
            string message = JsonParser.GetString(body, "message");
            result.result = BusinessResult.FAIL;
            result.errorMessage = String.Format("SessionId = {0} [Error:{1}, Message:{2}]", sessionId, error, message);
        }
        callBackFunct(result);
    }

    /// <summary>
    /// Get the specified sessionId and callBackFunct.
    /// </summary>
    /// <param name="sessionId">Session identifier.</param>
    /// <param name="callBackFunct">Call back funct.</param>
    public void Get(string sessionId,bool isOwner,Action<RentalServiceResult> callBackFunct){
        // isOwner is not sent to the server. It is carried through to OnGet so ProcessSession
        // knows which side's local records to update.
        RentalServiceAsync.Get(sessionId,isOwner, this.OnGet, this.OnError, callBackFunct);
    }

    /// <summary>
    /// Raises the get.
    /// </summary>
    /// <param name="body">Body.</param>
    /// <param name="callBackFunct">Call back funct.</param>
    public void OnGet(string sessionId,bool isOwner, Dictionary<string, object> body, Action<RentalServiceResult> callBackFunct) {
        RentalServiceResult result = new RentalServiceResult();
        int error = JsonParser.GetInt(body, "status");
        if (error == 200) {
            this.ProcessSession(isOwner,body, callBackFunct);
        } else {
            string message = JsonParser.GetString(body, "message");
            result.result = BusinessResult.FAIL;
            result.errorMessage = String.Format("SessionId = {0} [Error:{1}, Message:{2}]", sessionId, error, message);
            callBackFunct(result);
        }
    }

    /// <summary>
    /// Processes the session.
    /// </summary>
    /// <param name="body">Body.</param>
    /// <param name="callBackFunct">Call back funct.</param>
    private void ProcessSession(bool isOwner,Dictionary<string, object> body, Action<RentalServiceResult> callBackFunct) {

        Dictionary<string, object> bodyDict = JsonParser.GetDict(body, "body");
        if (bodyDict != null && bodyDict.Count > 0) {
            SessionRental sessionRental = new SessionRental();
            // ParseObjectFromGet fills RentalObj, and its SessionStatus picks the handler below.
            sessionRental.ParseObjectFromGet(bodyDict);
            SessionRental.Rental rentalObj = sessionRental.RentalObj;
            // Only these four session statuses are processed. Any other status, or an empty
            // body, gives a failure result.
            if (rentalObj.SessionStatus == RentalSessionStatus.INIT) {
                this.ProcessInitStatus(rentalObj, callBackFunct);
            } else if (rentalObj.SessionStatus == RentalSessionStatus.WAITING_ACCEPT) {
                this.ProcessWaitingAcceptStatus(isOwner,rentalObj, callBackFunct);
            } else if (rentalObj.SessionStatus == RentalSessionStatus.ACCEPT) {
                ProcessAcceptStatus(isOwner,rentalObj, callBackFunct);
            } else if (rentalObj.SessionStatus == RentalSessionStatus.CANCEL) {
                this.ProcessCancelStatus(isOwner,rentalObj, callBackFunct);
            } else {
                RentalServiceResult result = new RentalServiceResult();
                result.result = BusinessResult.FAIL;
                callBackFunct(result);
            }
        } else {
            RentalServiceResult result = new RentalServiceResult();
            result.result = BusinessResult.FAIL;
            callBackFunct(result);
        }
    }

    /// <summary>
    /// Processes the init status.
    /// </summary>
    /// <param name="rentalObj">Rental.</param>
    /// <param name="callBackFunct">Call back funct.</param>
    private void ProcessInitStatus(SessionRental.Rental rentalObj, Action<RentalServiceResult> callBackFunct) {
        // INIT only reports the rental and its status. isOwner is not copied, and no local data is
        // changed.
        RentalServiceResult result = new RentalServiceResult();
        result.RentalObj = rentalObj;
        result.result = BusinessResult.SUCCESS;
        result.SessionStatus = RentalSessionStatus.INIT;
        callBackFunct(result);
    }

    /// <summary>
    /// Processes the wait accept status.
    /// </summary>
    /// <param name="rentalObj">Rental.</param>
    /// <param name="callBackFunct">Call back funct.</param>
    private void ProcessWaitingAcceptStatus(bool isOwner,SessionRental.Rental rentalObj, Action<RentalServiceResult> callBackFunct) {
        // Reports the session as WAITING_ACCEPT with the caller's side; no local data is changed.
        RentalServiceResult result = new RentalServiceResult();
        result.RentalObj = rentalObj;
        result.isOwner = isOwner;
        result.result = BusinessResult.SUCCESS;
        result.SessionStatus = RentalSessionStatus.WAITING_ACCEPT;
        callBackFunct(result);
    }

    /// <summary>
    /// Processes the cancel status.
    /// </summary>
    /// <param name="rentalObj">Rental.</param>
    /// <param name="callBackFunct">Call back funct.</param>
    private void ProcessCancelStatus(bool isOwner,SessionRental.Rental rentalObj, Action<RentalServiceResult> callBackFunct) {
        // Reports the session as CANCEL with the caller's side; no local data is changed.
        RentalServiceResult result = new RentalServiceResult();
        result.RentalObj = rentalObj;
        result.isOwner=isOwner;
        result.result = BusinessResult.SUCCESS;
        result.SessionStatus = RentalSessionStatus.CANCEL;
        callBackFunct(result);
    }
    /// <summary>
    /// Processes the accept status.
    /// </summary>
    /// <param name="rentalObj">Rental.</param>
    /// <param name="callBackFunct">Call back funct.</param>
    private void ProcessAcceptStatus(bool isOnwer,SessionRental.Rental rentalObj, Action<RentalServiceResult> callBackFunct) {
        // ACCEPT is the only session status that changes local data. On the owner side, the
        // monster is marked BE_RENTAL, a UserLease is created, the current rental count and
        // TotalBeRetal go up, and a RentalAction plus a "RENTAL_ACTION" log event are written. On
        // the renter side, a local copy of the monster is created with RENTAL status, a UserRental
        // record and a collection entry are saved, and TotalRetal goes up. RentalObj is not put on
        // the result.
        RentalServiceResult result = new RentalServiceResult();
        result.result = BusinessResult.SUCCESS;
        result.SessionStatus = RentalSessionStatus.ACCEPT;
        result.isOwner=isOnwer;
        this.userAchievementWrapper = this.achivementService.FindOne ();
        UserInfo info = this.userInfoCrud.FindOne ();
        Dictionary<int,string> customData = new Dictionary<int, string> ();
        customData.Add (GADefine.CustomDimemsions.USER_RANK,GADefine.Format.Rank(info.Rank));
        if (isOnwer){
            // This update uses rentalObj.Id as the monster to mark BE_RENTAL.
            userMonsterService.UpdateRentalStatus(rentalObj.Id,RentalStatusTypeEnum.BE_RENTAL);
            userLeaseService.CreateUserLease(rentalObj);
            userInfoService.IncrementCurrentRental();
            this.userAchievementWrapper.TotalBeRetal++;
            if (rentalObj != null) {
                string userMonsterId = rentalObj.MonsterObj.GetId();
                string monsterId = string.Empty;
                string monsterName = string.Empty;
                if (rentalObj.MonsterObj != null) {
                    monsterId = rentalObj.MonsterObj.MonsterId;
                    monsterName = rentalObj.MonsterObj.MasterMonster.Title;
                }

                // The same session, lease, rental, monster and time fields go both into the action
                // record written by ActionWriter and into the "RENTAL_ACTION" log event below.
                RentalAction action = new RentalAction(rentalObj.UuidSession, rentalObj.UserLeaseId, rentalObj.UserRentalId,
                    userMonsterId, monsterId, monsterName, rentalObj.SessionTime);
                ActionWriter writer = ActionWriter.InitWithAction(action);
                writer.Write();

                GarveTec.LANBETOLogBuilder logBuilder = new GarveTec.LANBETOLogBuilder();
                logBuilder.SetName("RENTAL_ACTION")
                    .Append("session_id", rentalObj.UuidSession)
                    .Append("user_lease", rentalObj.UserLeaseId)
                    .Append("user_rental", rentalObj.UserRentalId)
                    .Append("user_monster_id", userMonsterId)
                    .Append("monster_id", monsterId)
                    .Append("monster_name", monsterName)
                    .Append("session_time", rentalObj.SessionTime);
                GarveTec.LANBETOLog.LogEvent (logBuilder);
            }
        }else{
            userMonsterService.CreateUserMonsterFromRental(rentalObj,RentalStatusTypeEnum.RENTAL);
            userRentalService.CreateUserRental(rentalObj);
            if (rentalObj != null) {
                userMonsterCollectionService.Save(rentalObj.MonsterObj.MonsterId, 2);
            }
			
            this.userAchievementWrapper.TotalRetal++;
        }
        callBackFunct(result);
    }

    /// <summary>
    /// Claims the monster host automatical.
    /// </summary>
    public void HostClaimMonster(){
         // Goes through the local leases and, for each one whose time has run out, sends a host
         // release. Results go to CallBackHostRelease, which discards them. A null lease list
         // means there is nothing to do.
         List<UserLease> listUserLease = userLeaseService.GetUserLease();
        if (listUserLease == null) {
            return;
        }
            
        for(int i = 0; i < listUserLease.Count; i++) {
            bool checkTime = CheckTimeRental(listUserLease[i]);
            if(checkTime) {
                // The lease id is passed as both sessionId and uuid.
                this.ReleaseHost(listUserLease[i].Id, listUserLease[i].Id, CallBackHostRelease);
            }
        }
        
    }
    /// <summary>
    /// Checks the time rental.
    /// </summary>
    /// <returns><c>true</c>, if time rental was checked, <c>false</c> otherwise.</returns>
    /// <param name="userLease">User lease.</param>
    public bool CheckTimeRental(UserLease userLease) {
        // The app-wide RentalExpireTime is multiplied by 1000 before being added to the lease's
        // RentalDate. For example, RentalDate 5,000,000 with RentalExpireTime 3600 gives an end
        // time of 8,600,000. The lease counts as expired once TimeHelper reports zero or fewer
        // full minutes left.
        long time = CRUDFactory.GetCRUDByModel<MasterAppSetting>().FindOne().RentalExpireTime;
        long time1 = userLease.RentalDate + (time*1000);
        int timeL = TimeHelper.RemainFullMinutesRental(time1);
        if (timeL <= 0) {
            return true;
        }
        return false;
    }

    /// <summary>
    /// Receives host release results and does nothing with them.
    /// </summary>
    public void CallBackHostRelease(RentalServiceResult result)
    {

    }

    /// <summary>
    /// Release the specified sessionId and callBackFunct.
    /// </summary>
    /// <param name="sessionId">Session identifier.</param>
    /// <param name="uuid">Uuid.</param>
    /// <param name="callBackFunct">Call back funct.</param>
    public void ReleaseHost(string sessionId,string uuid,Action<RentalServiceResult> callBackFunct){
        // Sends the release with empty rental data. The uuid parameter is not forwarded.
        RentalServiceAsync.Release(sessionId, string.Empty, this.OnReleaseHost, this.OnError, callBackFunct);
    }

    /// <summary>
    /// Raises the release event.
    /// </summary>
    /// <param name="uuid">Uuid.</param>
    /// <param name="body">Body.</param>
    /// <param name="callBackFunct">Call back funct.</param>
    public void OnReleaseHost(string sessionId, string uuid, Dictionary<string, object> body, Action<RentalServiceResult> callBackFunct)
    {
        // On status 200, result.result is not assigned, so it keeps the value a new
        // RentalServiceResult starts with. Other statuses give FAIL. No local data is changed
        // either way.
        RentalServiceResult result = new RentalServiceResult();
        int error = JsonParser.GetInt(body, "status");
        if (error == 200) {
            
        } else {
            string message = JsonParser.GetString(body, "message");
            result.result = BusinessResult.FAIL;
            result.errorMessage = String.Format("sessionId = {0} [Error:{1}, Message:{2}]", sessionId, error, message);
        }
        callBackFunct(result);
    }

    /// <summary>
    /// Release the specified sessionId and callBackFunct.
    /// </summary>
    /// <param name="sessionId">Session identifier.</param>
    /// <param name="rentalData">Rental data.</param>
    /// <param name="callBackFunct">Call back funct.</param>
    public void Release(string sessionId,string rentalData,Action<RentalServiceResult> callBackFunct){
        // Runs UserDataSyncService.InvokeIfNeeded before the release request is sent.
        UserDataSyncService.InvokeIfNeeded();
        RentalServiceAsync.Release(sessionId, rentalData, this.OnRelease, this.OnError, callBackFunct);
    }

    /// <summary>
    /// Raises the release event.
    /// </summary>
    /// <param name="sessionId">Session identifier.</param>
    /// <param name="body">Body.</param>
    /// <param name="callBackFunct">Call back funct.</param>
    public void OnRelease(string sessionId, string rentalData, Dictionary<string, object> body, Action<RentalServiceResult> callBackFunct) {
        // On status 200 the local rental is first marked RELEASE and then read back by the same
        // id. If it is found, the borrowed monster copy is deleted, rental data is synced, and the
        // monster is removed from any team.
        RentalServiceResult result = new RentalServiceResult();
        int error = JsonParser.GetInt(body, "status");
        if (error == 200) {
            result.result = BusinessResult.SUCCESS;
            userRentalService.UpdateUserRental (sessionId, UserRentalStatusEnum.RELEASE);

            UserRental userRentalObj = userRentalCrud.FindById(sessionId);
            if(userRentalObj != null) {
                // Remove User Monster of Rental
                userMonsterService.DeleteUserMonster(userRentalObj.MonsterObj.Id);
                UserDataSyncService.SyncForLogic(DataLogicType.RENTAL);
                teamService.ReleaseMonsterInTeam(userRentalObj.MonsterObj.Id);
            }
        }
        else {
            string message = JsonParser.GetString(body, "message");
            result.result = BusinessResult.FAIL;
            result.errorMessage = String.Format("sessionId = {0} [Error:{1}, Message:{2}]", sessionId, error, message);
        }
        callBackFunct(result);
    }


    /// <summary>
    /// Syns the release client.
    /// </summary>
    /// <param name="data">Data.</param>
    /// <param name="callBackFunct">Call back funct.</param>
    public void SynReleaseClient(Dictionary<string, object> data, Action<RentalServiceResult> callBackFunct){
        // Handles a server-driven release on the renter side. Null data, or data that cannot be
        // turned into a rental, fails. Otherwise the monster is saved as an auto-return notice,
        // rental data is synced, the monster is taken out of teams, and the rental record is
        // updated.
        RentalServiceResult result = new RentalServiceResult();
        if(data == null) {
            result.result = BusinessResult.FAIL;
            result.errorMessage = String.Format("Data is null");
        }
        else {
            UserRental userRentalObj = UserRentalService.CreateTempUserLeaseFromSyn(data);
            if(userRentalObj == null) {
                result.result = BusinessResult.FAIL;
                result.errorMessage = String.Format("Sysn data is invalid");
            }
            else {
                // The serialized monster stored here is what CheckAutoReturnRental later
                // deserializes to show the return dialog.
                SetAutoReturnRental(userRentalObj.MonsterObj.Serialize());
                UserDataSyncService.SyncForLogic(DataLogicType.RENTAL);
                teamService.ReleaseMonsterInTeam(userRentalObj.UserMonsterId);
                CRUDFactory.GetCRUDByModel<UserRental>().Update(userRentalObj, null, null);
                result.result = BusinessResult.SUCCESS;
            }
        }
        callBackFunct(result);
    }

    /// <summary>
    /// Syns the release.
    /// </summary>
    /// <param name="data">Data.</param>
    /// <param name="callBackFunct">Call back funct.</param>
    public void SynRelease(Dictionary<string, object> data, Action<RentalServiceResult> callBackFunct){
        // Handles a server-driven release on the lender side. Only when UserLeaseRewardService
        // still validates the reward does it send gifts, save a UserLeaseReward copy of the
        // lease's rewards and points, and mark the lease RELEASE with IsReward false. A failed
        // SendGift returns its own result at once, which skips the log line at the end.
        RentalServiceResult result = new RentalServiceResult();
        if(data == null) {
            result.result = BusinessResult.FAIL;
            result.errorMessage = String.Format("Data is null");
        }
        else {
            UserLease userLeaseObj = userLeaseService.CreateTempUserLeaseFromSyn(data);
            if(userLeaseObj == null) {
                result.result = BusinessResult.FAIL;
                result.errorMessage = String.Format("Sysn data is invalid");
            }
            else {
                if (SF.Get<UserLeaseRewardService>().ValidateRewardRental(userLeaseObj.Id)) {
                    RentalServiceResult giftResult = SF.Get<RentalService>().SendGift(userLeaseObj);
                    if (giftResult.result == BusinessResult.FAIL) {
                        callBackFunct(giftResult);
                        return;
                    }

                    UserLeaseReward leaseReward = new UserLeaseReward();
                    leaseReward.Id = userLeaseObj.Id;
                    leaseReward.UserRentId = userLeaseObj.UserRentId;
                    leaseReward.UserMonsterID = userLeaseObj.UserMonsterId;
                    leaseReward.RewardList = new List<UserLease.Reward>();
                    leaseReward.RewardList = userLeaseObj.RewardList;
                    leaseReward.RentalPoint = userLeaseObj.RentalPoint;
                    SF.Get<UserLeaseRewardService>().UpdateUserLeaseReward(leaseReward);


                    // This runs after SendGift, so the lease record saved here holds RELEASE and
                    // IsReward false.
                    userLeaseObj.StatusType = UserRentalStatusEnum.RELEASE;
                    userLeaseObj.IsReward = false;
                    CRUDFactory.GetCRUDByModel<UserLease>().Update(userLeaseObj, null, null);

                    result.result = BusinessResult.SUCCESS;
                    result.errorMessage = String.Format("Success");
                } else {
                    result.result = BusinessResult.FAIL;
                    result.errorMessage = String.Format("Invalid Reward Rental"); 
                }
            }
        }
        callBackFunct(result);
        Logger.Log("---Result : "+result.result+"\n---ErrMessage : "+result.errorMessage, "", "");
    }

    /// <summary>
    /// Sends the reward of rental(From active).
    /// </summary>
    public RentalServiceResult SendGift(UserLease userLeaseObj){
        // Rejects a null lease, a lease already rewarded, or one still in RENTAL status, and also
        // rejects a lease whose monster is not found locally, all with
        // ERROR_CODE_RENTAL_REWARD_INVALID. On success it sends gifts, writes a reward action and
        // log event, updates the lease reward, syncs rental data, and returns the gifts, EXP and
        // lease.
        RentalServiceResult result = new RentalServiceResult();

        if (userLeaseObj == null || userLeaseObj.IsReward || userLeaseObj.StatusType==UserRentalStatusEnum.RENTAL){
            result.result = BusinessResult.FAIL;
            result.errorCode = RentalService.RentalServiceResult.ERROR_CODE_RENTAL_REWARD_INVALID;
            result.errorMessage = RentalService.RentalServiceResult.ERROR_MESSAGE_RETAL_REWARD_INVALID;
            return result;
        }
            
        StrengthenBL strengthenBl = new StrengthenBL();
        UserMonster userMonster = SF.Get<MonsterService>().GetUserMonsterById(userLeaseObj.UserMonsterId);
        if(userMonster == null) {
            result.result = BusinessResult.FAIL;
            result.errorCode = RentalService.RentalServiceResult.ERROR_CODE_RENTAL_REWARD_INVALID;
            result.errorMessage = RentalService.RentalServiceResult.ERROR_MESSAGE_RETAL_REWARD_INVALID;
            return result;
        }

        // Levels a clone whose UnlockSkillList is replaced by an empty list, instead of the stored
        // monster, to work out how much of RentalPoint the monster can absorb.
        UserMonster newUserMonsterForCalulate = userMonster.MemberClone() as UserMonster;
        newUserMonsterForCalulate.UnlockSkillList = new List<string>();

        var strengthenBLResult = strengthenBl.MonsterLevelUp(newUserMonsterForCalulate, userLeaseObj.RentalPoint, false);
        // exp is the part of RentalPoint that leveling uses, and the excess (OverExp) becomes
        // friend points. For example, RentalPoint 5000 with OverExp 1234 gives exp 3766 and 123
        // friend points.
        long exp = userLeaseObj.RentalPoint - strengthenBLResult.OverExp;

        // Ten excess points make one friend point, rounded with Math.Round's default to-even rule
        // (15 gives 2, 25 gives 2). The total is capped at 2000, so an OverExp of 25,000 yields
        // 2000 rather than 2500.
        int friendPoint = (int)Math.Round(strengthenBLResult.OverExp / 10d);
        int cappedFriendPoint = friendPoint >= 2000 ? 2000 : friendPoint;

        List<UserGift> listUserReward = userGiftService.SendGift(userLeaseObj, cappedFriendPoint, false);

        string userMonsterId = string.Empty;
        string monsterId = string.Empty;
        string monsterName = string.Empty;
        if (userLeaseObj.MonsterObj != null) {
            userMonsterId = userLeaseObj.MonsterObj.GetId();
            monsterId = userLeaseObj.MonsterObj.MasterMonster.GetId();
            monsterName = userLeaseObj.MonsterObj.MasterMonster.Title;
        }

        RentalRewardAction action = new RentalRewardAction(userLeaseObj.Id, userLeaseObj.UserRentId,
                                        userMonsterId, monsterId, monsterName, userLeaseObj.MonsterReturnTime,
                                        cappedFriendPoint, userLeaseObj.RewardList);
        ActionWriter writer = ActionWriter.InitWithAction(action);
        writer.Write();

        GarveTec.LANBETOLogBuilder logBuilder = new GarveTec.LANBETOLogBuilder();
        logBuilder.SetName("RENTAL_REWARD")
            .Append("session_id", userLeaseObj.Id)
            .Append("user_rental", userLeaseObj.UserRentId)
            .Append("user_monster_id", userMonsterId)
            .Append("monster_id", monsterId)
            .Append("monster_name", monsterName)
            .Append("return_time", userLeaseObj.MonsterReturnTime)
            .Append("friend_point", cappedFriendPoint);
        // The reward list is added to the log event only when it has entries; each entry is added
        // as its ToDict form.
        if (userLeaseObj.RewardList != null && userLeaseObj.RewardList.Count > 0) {
            List<object> rewardList = new List<object>();
            foreach (UserLease.Reward reward in userLeaseObj.RewardList) {
                rewardList.Add(reward.ToDict());
            }
            logBuilder.Append("reward_list", rewardList);
        }

        GarveTec.LANBETOLog.LogEvent (logBuilder);

        userLeaseService.UpdateReward(userLeaseObj.Id);

        UserDataSyncService.SyncForLogic(DataLogicType.RENTAL);
        result.result = BusinessResult.SUCCESS;
        result.UserGiftLst = listUserReward;
        result.EXP = exp;
        result.UserLeaseObj = userLeaseObj;
        return result;
    }


    /// <summary>
    /// Syns the first reward rental.
    /// </summary>
    /// <param name="data">Data.</param>
    /// <param name="callBackFunct">Call back funct.</param>
    public void SynFirstRewardRental(Dictionary<string, object> data, Action<RentalServiceResult> callBackFunct){
        // Parses the first-reward data into a RentalFirstReward and has the gift service create
        // gifts from it. Null data fails with "Data is null".
        RentalServiceResult result = new RentalServiceResult();
        if(data == null) {
            result.result = BusinessResult.FAIL;
            result.errorMessage = String.Format("Data is null");
        }
        else {
            RentalFirstReward objFirstReward = new RentalFirstReward();
            objFirstReward.ParseObject(data);

            if(objFirstReward == null) {
                result.result = BusinessResult.FAIL;
                result.errorMessage = String.Format("Sysn data is invalid");
            }
            else {
                userGiftService.CreateUserGiftFromFirstReward(objFirstReward);
                result.result = BusinessResult.SUCCESS;
            }
        }
        callBackFunct(result);
    }

    /// <summary>
    /// Raises the error event.
    /// </summary>
    /// <param name="apiRef">API reference.</param>
    /// <param name="message">Message.</param>
    /// <param name="callBackFunct">Call back funct.</param>
    public void OnError(APIBase<Dictionary<string,object>> apiRef,string message, Action<RentalServiceResult> callBackFunct) {
        // The shared transport error handler for the RentalServiceAsync calls. It copies the API
        // status code into errorCode, sets FAIL, and passes the reason text through as
        // errorMessage.
        RentalServiceResult result = new RentalServiceResult();
        result.errorCode = apiRef.StatusCode;
        result.result = BusinessResult.FAIL;
        result.errorMessage = message;
        callBackFunct(result);
    }

    private RentalServiceResult GetRetalServiceResult(){
        return new RentalServiceResult();
    }

    /// <summary>
    /// Gets the reward point (From active rent) .
    /// </summary>
    /// <returns>The reward point.</returns>
    /// <param name="friendPoint">Friend point.</param>
    /// <param name="reward">Reward.</param>
    private string GetRewardGA(int friendPoint,List<UserLease.Reward> reward){
        // Builds "key:count" pairs joined by "-": friend points first when above zero, then each
        // reward of a known type in list order, with unknown types skipped. For example, 50 friend
        // points and 100 gold become FRIEND_POINT:50-GOLD:100, written with the GADefine format
        // strings. The trailing "-" is removed, and an empty result becomes DEFAULT_STRING_VALUE.
        StringBuilder sb = new StringBuilder ();
        if (friendPoint > 0) {
            sb.Append (GADefine.Format.FRIEND_POINT).Append (":").Append (friendPoint).Append ("-");
        }
        if (reward != null && reward.Count > 0) {
            foreach (UserLease.Reward rewardObj in reward) {
                if (rewardObj.RewardType == RewardTypeEnum.MONSTER) {
                    sb.Append (GADefine.Format.Monster(rewardObj.MonsterId)).Append (":").Append (rewardObj.Num).Append ("-");
                } else if (rewardObj.RewardType == RewardTypeEnum.JEWEL) {
                    sb.Append (GADefine.Format.Jewel(rewardObj.JewelId)).Append (":").Append (rewardObj.Num).Append ("-");
                } else if (rewardObj.RewardType == RewardTypeEnum.MATERIAL) {
                    sb.Append (GADefine.Format.Material(rewardObj.MaterialId)).Append (":").Append (rewardObj.Num).Append ("-");
                } else if (rewardObj.RewardType == RewardTypeEnum.TICKET) {
                    sb.Append (GADefine.Format.QuestTicket(rewardObj.TicketId)).Append (":").Append (rewardObj.Num).Append ("-");
                } else if (rewardObj.RewardType == RewardTypeEnum.GOLD) {
                    sb.Append (GADefine.Format.GOLD).Append (":").Append (rewardObj.Num).Append ("-");
                } else if (rewardObj.RewardType == RewardTypeEnum.DIAMOND) {
                    sb.Append (GADefine.Format.DIAMOND).Append (":").Append (rewardObj.Num).Append ("-");
                }
            }
        }
        if (sb.Length >= 1) {
            sb.Length = sb.Length - 1;
        }
        if(sb.Length==0){
            return GADefine.Format.DEFAULT_STRING_VALUE;
        }
        return sb.ToString ();
    }

    /// <summary>
    /// Gets the header.
    /// </summary>
    /// <returns>The header.</returns>
    public static Dictionary<string, string> GetHeader() {
        // Returns a new dictionary of fixed JSON content type, app version, app id, device type
        // and token headers on every call.
        string contentType = "application/json";
        string accessToken = "YOUR_ACCESS_TOKEN";
        string appVersion = "1";
        string appID = "YOUR_APP_ID";
        string deviceType = "IOS";

        Dictionary<string, string> header = new Dictionary<string, string>() {
                { "Content-Type", contentType },
                { "x-appversion", appVersion },
                { "x-appid", appID },
                { "x-devicetype", deviceType },
                { "x-token", accessToken }
            };

        return header;
    }

    /// <summary>
    /// Holds the rental being returned between ReturnRental and its callback. A second ReturnRental
    /// before the first reply overwrites it.
    /// </summary>
    UserRental userRental = null;
    /// <summary>
    /// Returns the rental.
    /// </summary>
    public void ReturnRental(){
        // Does nothing when no local rental is in RENTAL status. Otherwise it releases that
        // rental, sending its serialized form as rental data.
        userRental = this.GetUserRetalIsRental ();
        if (userRental != null) {
            this.Release (userRental.Id, userRental.Serialize (), SelectCallBackFunct);
        }
    }

    /// <summary>
    /// Selects the call back funct.
    /// </summary>
    /// <param name="result">Result.</param>
    private void SelectCallBackFunct(RentalServiceResult result){
        // Only a successful release stores the returned monster as an auto-return notice.
        if (userRental != null && result!=null&& result.result == BusinessResult.SUCCESS) {
            SetAutoReturnRental (userRental.MonsterObj.Serialize());
        }
    }

    /// <summary>
    /// Checks the auto return rental.
    /// </summary>
    public bool CheckAutoReturnRental(){
        // Shows the auto-return dialog at most once per stored notice. When the preference holds a
        // serialized monster (neither empty nor RETURN_BY_HAND), the dialog is shown, the
        // preference is cleared, and true is returned.
        string autoReturnRental=this.GetAutoReturnRental ();
        if (autoReturnRental!=string.Empty&&autoReturnRental!=GameDefine.RETURN_BY_HAND) {
            UserMonster userMonsterObj = new UserMonster ();
            userMonsterObj.Deserialize (autoReturnRental);
            if (userMonsterObj != null) {
                SceneManager.Instance.ShowCustomDialog (ContextEnum.DIALOG_MONSTER_AUTO_RETURN_RENTAL,null,userMonsterObj);
                SetAutoReturnRental (string.Empty);
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// Sets the auto return rental.
    /// </summary>
    public void SetAutoReturnRental(string userMonsterObject){
        // A null argument writes nothing. If the preference currently holds RETURN_BY_HAND, an
        // empty string is written instead of the given monster, which clears that marker and means
        // no dialog follows this return.
        if (userMonsterObject != null||userMonsterObject==string.Empty) {
            if (GetAutoReturnRental () == GameDefine.RETURN_BY_HAND) {
                userMonsterObject = string.Empty;
            }
            SF.Get<UserPreferenceService> ().SetString (GameDefine.AUTO_RETURN_RENTAL, userMonsterObject);
        }
    }

    /// <summary>
    /// Gets the auto return rental.
    /// </summary>
    public string GetAutoReturnRental(){
        string autoReturnRental = string.Empty;
        // Returns the empty string when the preference has never been set.
        autoReturnRental = SF.Get<UserPreferenceService> ().GetString(GameDefine.AUTO_RETURN_RENTAL,string.Empty);
        return autoReturnRental;
    }

    /// <summary>
    /// Get the transaction of the specified sessionId and callBackFunct.
    /// </summary>
    /// <param name="sessionId">Session identifier.</param>
    /// <param name="callBackFunct">Call back funct.</param>
    public void GetTransaction(string sessionId,string userStatus,Action<RentalServiceResult> callBackFunct){
        // userStatus is sent to the server and also carried to OnTransaction, where "BE_RENTAL" or
        // "RENTAL" picks which side's records to finish.
        RentalServiceAsync.GetTransaction(sessionId, userStatus, this.OnTransaction, this.OnError, callBackFunct);
    }

    /// <summary>
    /// Raises the transaction event.
    /// </summary>
    /// <param name="body">Body.</param>
    /// <param name="callBackFunct">Call back funct.</param>
    public void OnTransaction(string sessionId, string userStatus, Dictionary<string, object> body, Action<RentalServiceResult> callBackFunct) {
        // Resolves a pending rental transaction. There are three status checks: the response
        // "status", then the session "resultStatus", then "transactionStatus". On SUCCESS it
        // stores userInfoCommon if that user is unknown, finishes the lease or rental for the
        // given side, and deletes the pending entry. FAIL or any non-200 status marks the result
        // failed and deletes the entry.
        RentalServiceResult result = new RentalServiceResult();
        int error = JsonParser.GetInt(body, "status");
        Debug.LogError("~~~ status "+error);
        if (error == 200) {
            var data = JsonParser.GetDict(body, "body");
            var rentalSession = JsonParser.GetDict(data, "rental_session");

            int statusSession = JsonParser.GetInt(rentalSession, "resultStatus");
            string messageSession = JsonParser.GetString(rentalSession, "resultMessage");

            string transactionStatus = JsonParser.GetString(rentalSession, "transactionStatus");
            string userMonsterId = JsonParser.GetString(rentalSession, "userMonsterId");

            Debug.LogError("~~~ transactionStatus "+transactionStatus);
            Debug.LogError("~~~ userMonsterId "+userMonsterId);
            Debug.LogError("~~~ statusSession "+statusSession);

            // If transactionStatus is neither "SUCCESS" nor "FAIL", or SUCCESS arrives without
            // "userMonster", the pending entry is kept and result.result is left unassigned.
            if(statusSession == 200){
                if(transactionStatus == "SUCCESS"){
                    long rentalTime = JsonParser.GetLong(rentalSession, "rentalTime");
                    long leaseTime = JsonParser.GetLong(rentalSession, "leaseTime");
                    Debug.LogError("~~~ rentalTime "+rentalTime);
                    Debug.LogError("~~~ leaseTime "+leaseTime);

                    var userInfoCommon = JsonParser.GetDict(rentalSession, "userInfoCommon");
                    UserInfoCommon userInfoCommonObj = null;
                    if (userInfoCommon != null) {
                        userInfoCommonObj = new UserInfoCommon();
                        userInfoCommonObj.Deserialize(userInfoCommon);
                        Debug.LogError("~~~ userInfoCommonObj "+userInfoCommonObj.Serialize());

                        UserInfoCommon userInfoCommonExist = userInfoCommonService.FindById(userInfoCommonObj.Id);
                        if (userInfoCommonExist == null) {
                            userInfoCommonCrud.Insert(userInfoCommonObj, null, null);
                        }
                    }

                    var userMonster = JsonParser.GetDict(rentalSession, "userMonster");
                    UserMonster userMonsterObj = null;
                    if (userMonster != null) {
                        userMonsterObj = new UserMonster();
                        userMonsterObj.Deserialize(userMonster);
                        Debug.LogError("~~~ userMonsterObj "+userMonsterObj.Serialize());
                        Debug.LogError("~~~ userStatus "+userStatus);

                        UserMonster userMonsterExist = userMonsterService.FindById(userMonsterObj.Id);
                        // The lender side calls LeaseFinish every time. The renter side inserts
                        // the monster and finishes the rental only when the monster is not already
                        // stored, so a repeated reply adds no second copy.
                        if (userStatus == "BE_RENTAL") {
                            string userRentalId = JsonParser.GetString(rentalSession, "userRentalId");
                            userLeaseService.LeaseFinish(userMonsterObj, sessionId, rentalTime, leaseTime, userRentalId);
                        } else if (userStatus == "RENTAL") {
                            string userBeRentalId = JsonParser.GetString(rentalSession, "userBeRentalId");

                            if (userMonsterExist == null) {
                                userMonsterCrud.Insert(userMonsterObj, null, null);
                                userRentalService.RentalFinish(userMonsterObj, sessionId, rentalTime, leaseTime, userBeRentalId);
                            }
                        }

                        SF.Get<UserRentalTransactionService>().DeleteStatusRental(sessionId);
                    }
                }else if(transactionStatus == "FAIL"){
                    Debug.LogError("~~~ fail "+transactionStatus);
                    setError(result, "Fail on proccess", sessionId);
                    SF.Get<UserRentalTransactionService>().DeleteStatusRental(sessionId);
                }
            } else {
                Debug.LogError("~~~ fail "+statusSession);
                setError(result, messageSession, sessionId);
                SF.Get<UserRentalTransactionService>().DeleteStatusRental(sessionId);
            }
        } else {
            Debug.LogError("~~~ fail ");
            string message = JsonParser.GetString(body, "message");
            setError(result, message, sessionId);
            SF.Get<UserRentalTransactionService>().DeleteStatusRental(sessionId);
        }
        callBackFunct(result);
    }

    /// <summary>
    /// Marks the result as failed. errorMessage and errorCode are not touched.
    /// </summary>
    private void setError(RentalServiceResult result,string message, string sessionId) {
        result.result = BusinessResult.FAIL;
    }


    /// <summary>
    /// Sets the reward from quest.
    /// </summary>
    /// <param name="rewardFromQuest">Reward from quest.</param>
    /// <param name="callBackFunct">Call back funct.</param>
    public void SetRewardFromQuest(UserRentalService.RewardFromQuest rewardFromQuest, Action<RentalServiceResult> callBackFunct) {
        // The request body is rewardFromQuest.ToDict(). This call uses its own pair of handlers
        // rather than OnError.
        RentalServiceAsync.SetRewardFromQuest(rewardFromQuest, this.OnCompleteSetRewardFromQuest, this.OnErrSetRewardFromQuest, callBackFunct);
    }


    /// <summary>
    /// Raises the error set reward from quest event.
    /// </summary>
    /// <param name="apiRef">API reference.</param>
    /// <param name="message">Message.</param>
    /// <param name="callBackFunct">Call back funct.</param>
    public void OnErrSetRewardFromQuest(APIBase<Dictionary<string, object>> apiRef, string message, Action<RentalServiceResult> callBackFunct) {
        // Same mapping as OnError: the status code becomes errorCode, the result is FAIL, and the
        // reason becomes errorMessage.
        RentalServiceResult result = new RentalServiceResult();
        result.errorCode = apiRef.StatusCode;
        result.result = BusinessResult.FAIL;
        result.errorMessage = message;
        callBackFunct(result);
    }

    /// <summary>
    /// Raises the complete set reward from quest event.
    /// </summary>
    /// <param name="rewardFromQuest">Reward from quest.</param>
    /// <param name="body">Body.</param>
    /// <param name="callBackFunct">Call back funct.</param>
    public void OnCompleteSetRewardFromQuest(UserRentalService.RewardFromQuest rewardFromQuest, Dictionary<string, object> body, Action<RentalServiceResult> callBackFunct) {
        // Status 200 gives SUCCESS with no local change. Otherwise the error message names
        // rewardFromQuest.SessionId.
        RentalServiceResult result = new RentalServiceResult();
        int error = JsonParser.GetInt(body, "status");
        if (error == 200) {
            result.result = BusinessResult.SUCCESS;
            
        } else {
            string message = JsonParser.GetString(body, "message");
            result.result = BusinessResult.FAIL;
            result.errorMessage = String.Format("sessionId = {0} [Error:{1}, Message:{2}]", rewardFromQuest.SessionId, error, message);
        }
        callBackFunct(result);
    }

    public void CheckDataRental() {
        // Syncs only while a rental transaction is flagged and the device has some network
        // reachability.
        if (RentalDataServer.isRentalTransaction && Application.internetReachability != NetworkReachability.NotReachable) {
            GetDataRentalFromServer();
        }
    }

    public void GetDataRentalFromServer() {
        // Queues the Sync coroutine on the main thread through Loom. The completion and error
        // callbacks passed to it do nothing.
        Loom.QueueOnMainThread(() => {
            Loom.Current.StartCoroutine(RentalDataServer.Sync(() => {
            }, (Action a, Error e) => {
            }));
        });
    }
}
