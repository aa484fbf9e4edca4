/*
 * Pulls the user's friend ids and pending-request ids from the server and reconciles the local
 * UserFriend and UserInfoCommon records with them. On success the callback checks the status and
 * parses two comma-separated id strings into sets. It then rewrites friend statuses through
 * updates, deletes and inserts. Next it prunes cached user info and fetches info for request ids
 * not yet cached. SyncFriend lets a coroutine wait on the static finishSyncFriend flag, which both
 * the success callback and the error callback set.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using AppData;


using Foundation.Databinding;

public class SyncUserFriend
{
    /// <summary>
    /// Shared completion flag polled by SyncFriend; OnSyncUserFriend and OnError both set it,
    /// whatever the outcome.
    /// </summary>
    private static bool finishSyncFriend = false;

    public SyncUserFriend() { }

    /// <summary>
    /// Starts the same request as SyncFriend but returns at once; nothing here waits for
    /// completion.
    /// </summary>
    public static void Sync()
    {
        SyncUserFriendFromServer(OnSyncUserFriend, OnError);
    }

    /// <summary>
    /// Wraps APISyncUserFriend, forwarding its success body and its error callback to the given
    /// handlers, then sends the request.
    /// </summary>
    static void SyncUserFriendFromServer(System.Action<Dictionary<string, object>> onComplete,
        System.Action<APIBase<Dictionary<string, object>>, string> onErrorGUI)
    {
        //Sync
        APISyncUserFriend api = new APISyncUserFriend();

        //Event
        api.OnComplete = (body) =>
        {
            onComplete(body);
        };
        api.OnErrorGUI = (apiRef, reason) =>
        {
            onErrorGUI(apiRef, reason);
        };

        //Send request
        api.Request();
    }

    public static IEnumerator SyncFriend()
    {
        // Reset first so that a flag left true by an earlier sync does not end the wait at once.
        finishSyncFriend = false;
        SyncUserFriendFromServer(OnSyncUserFriend, OnError);
        // Yields one step per pass until either callback sets the flag, then yields once more.
        while (!finishSyncFriend)
        {
            yield return null;
        }
        yield return null;
    }

    static void OnSyncUserFriend(Dictionary<string, object> body)
    {
        // Only status 200 applies the server data; any other status still ends the wait.
        int statusCode = JsonParser.GetInt(body, "status");
        string errMsg = string.Empty;
        if (statusCode == 200)
        {
            UpdateUserFriendFromServer(body);
        }
        else
        {
            string message = JsonParser.GetString(body, "message");
            errMsg = string.Format("OnSyncUserFriend [Error:{0}, Message:{1}]", statusCode, message);
        }
        finishSyncFriend = true;
    }

    static void OnError(APIBase<Dictionary<string, object>> apiRef, string message)
    {
        string ErrorMsg = string.Format("OnSyncUserFriend [Error:{0}, Message:{1}]", apiRef.StatusCode, message);
        finishSyncFriend = true;
    }

    static void UpdateUserFriendFromServer(Dictionary<string, object> body)
    {
        // The server lists sit under body, in its request and friend fields, as comma-separated id
        // strings.
        Dictionary<string, object> friendList = JsonParser.GetDict(body, "body");
        string strRequest = JsonParser.GetString(friendList, "request");
        string strFriend = JsonParser.GetString(friendList, "friend");
        // Prase drops malformed and repeated ids, so each set holds distinct 24-character hex ids.
        HashSet<string> lstRequest = Prase(strRequest);
        HashSet<string> lstFriend = Prase(strFriend);

        if (lstRequest.Count > 0 ||
            lstFriend.Count > 0)
        {
            // UpdateFriendList gets copies because it removes matched ids from its sets, while
            // CleanUserInfoCommon needs the full sets.
            UpdateFriendList(CloneArray(lstRequest), CloneArray(lstFriend));
            CleanUserInfoCommon(lstRequest, lstFriend);
        }
        else if (lstRequest.Count == 0 && lstFriend.Count == 0)
        {
            //when friend list empty, still need clear data
            CleanUserInfoCommon(lstRequest, lstFriend);
        }
    }

    /// <summary>
    /// Reconciles local UserFriend rows with the server sets. A row whose id is in lstRequest or
    /// lstFriend takes that status, which is written only when it changes. Any other row is
    /// deleted, and ids with no local row become new rows.
    /// </summary>
    static void UpdateFriendList(HashSet<string> lstRequest, HashSet<string> lstFriend)
    {
        CRUD<UserFriend> userFriendCRUD = CRUDFactory.GetCRUDByModel<UserFriend>();

        List<UserFriend> friendToDelete = new List<UserFriend>();
        List<UserFriend> friendToUpdate = new List<UserFriend>();
        List<UserFriend> newFriendToInsert = new List<UserFriend>();

        List<UserFriend> lstLocalFriends = userFriendCRUD.GetListAll();
        if (lstLocalFriends != null)
        {
            foreach (UserFriend friend in lstLocalFriends)
            {
                string friendID = friend.GetId();
                // Each matched id is removed from its set, so after the loop the sets hold only
                // ids without a local row.
                if (lstRequest.Contains(friendID))
                {//Update status
                    if (friend.FriendStatusType != FriendStatusTypeEnum.REQUEST)
                    {
                        friend.FriendStatusType = FriendStatusTypeEnum.REQUEST;
                        friendToUpdate.Add(friend);
                    }

                    //Remove data in request
                    lstRequest.Remove(friendID);
                }
                else if (lstFriend.Contains(friendID))
                {//Update status
                    if (friend.FriendStatusType != FriendStatusTypeEnum.FRIEND)
                    {
                        friend.FriendStatusType = FriendStatusTypeEnum.FRIEND;
                        friendToUpdate.Add(friend);
                    }

                    //Remove data in friend
                    lstFriend.Remove(friendID);
                }
                else
                {
                    // Rows whose id appears in neither server set are queued for local deletion.
                    friendToDelete.Add(friend);
                }
            }

            //Add new item
            if (lstRequest.Count > 0)
            {
                // Leftover ids become new rows flagged IsNew and IsInvited, with created and
                // modified dates set to the same timestamp.
                foreach (string friendID in lstRequest)
                {
                    UserFriend friend = new UserFriend();
                    friend.Id = friendID;
                    friend.FriendStatusType = FriendStatusTypeEnum.REQUEST;
                    friend.IsInvited = true;
                    friend.ModifiedDate = friend.CreatedDate = TimeHelper.CurrentTimeStamp();
                    friend.IsNew = true;
                    newFriendToInsert.Add(friend);
                }
            }

            if (lstFriend.Count > 0)
            {
                foreach (string friendID in lstFriend)
                {
                    UserFriend friend = new UserFriend();
                    friend.Id = friendID;
                    friend.FriendStatusType = FriendStatusTypeEnum.FRIEND;
                    friend.IsInvited = true;
                    friend.ModifiedDate = friend.CreatedDate = TimeHelper.CurrentTimeStamp();
                    friend.IsNew = true;
                    newFriendToInsert.Add(friend);
                }
            }

            //Update DB
            userFriendCRUD.UpdateList(friendToUpdate);
            // Rows collected in the loop are deleted as one batch, after the status updates and
            // before the new rows are inserted.
            userFriendCRUD.DeleteList(friendToDelete);
            userFriendCRUD.InsertList(newFriendToInsert);
        }
    }

    /// <summary>
    /// Deletes cached UserInfoCommon rows for anyone who is neither a request nor a friend, keeping
    /// the current user's own row, then fetches info for request ids with no cached row. For
    /// example, with requests {A,B}, friends {C} and cached {A,C,D,me}: D is deleted, A is removed
    /// from the clone, and only B is fetched.
    /// </summary>
    static void CleanUserInfoCommon(HashSet<string> lstRequest, HashSet<string> lstFriend)
    {
        //Clean UserInfoCommon for columns not in request
        CRUD<UserInfoCommon> userInfoCommonCRUD = CRUDFactory.GetCRUDByModel<UserInfoCommon>();
        List<UserInfoCommon> lstUserInfoCommons = userInfoCommonCRUD.GetListAll();
        if (lstUserInfoCommons != null)
        {
            // A copy is consumed below so the caller's set stays intact.
            HashSet<string> lstRequestClone = CloneArray(lstRequest);
            List<UserInfoCommon> lstFriendToDel = new List<UserInfoCommon>();
            CRUD<UserInfo> myInfoCRUD = CRUDFactory.GetCRUDByModel<UserInfo>();
            UserInfo myInfo = myInfoCRUD.FindOne();
            string myId = string.Empty;
            if (myInfo != null)
            {
                myId = myInfo.Id;
            }

            foreach (UserInfoCommon userInfoCommon in lstUserInfoCommons)
            {
                string userId = userInfoCommon.GetId();
                //Ignore record of this user
                if (myId.Equals(userId))
                {
                    // The current user's own cached info is kept even though that id is in neither
                    // set.
                    continue;
                }

                if (!lstRequestClone.Contains(userId))
                {
                    //Delete data
                    if (!lstFriend.Contains(userId))
                    {
                        // Friend ids keep their cached info; only ids in neither set are queued
                        // for deletion.
                        lstFriendToDel.Add(userInfoCommon);
                    }
                }
                else
                {//Remove item should not remove from local db
                    // Removing cached request ids leaves the clone holding only the ids whose info
                    // must be fetched.
                    lstRequestClone.Remove(userId);
                }
            }

            //Delete records db
            if (lstFriendToDel.Count > 0)
            {
                userInfoCommonCRUD.DeleteList(lstFriendToDel);
            }

            //Update friend information
            if (lstRequestClone != null
                && lstRequestClone.Count > 0)
            {
                UpdateFriendUserInfoCommon(lstRequestClone);
            }
        }
    }

    /// <summary>
    /// Turns the id set into one argument string through GetAllUserId and starts an asynchronous
    /// fetch, whose results UserInfoService.OnGetUserInfoCommon handles.
    /// </summary>
    static void UpdateFriendUserInfoCommon(HashSet<string> lstRequest)
    {
        System.Action<UserInfoService.UserInfoResult> OnGetComplete = (UserInfoService.UserInfoResult res) =>
        {
        };

        //Get list userId needed
        string lstUserReqStr = SF.Get<UserInfoCommonService>().GetAllUserId(lstRequest.ToList());

        //Request API to get user infoCommon
        UserInfoServiceAsync.GetUserInfoCommon(
            lstUserReqStr,
            UserInfoService.OnGetUserInfoCommon,
            OnGetError,
            OnGetComplete);
    }

    static void OnGetError(APIBase<Dictionary<string, object>> api, string str, System.Action<UserInfoService.UserInfoResult> res)
    {
    }

    /// <summary>
    /// Element-by-element copy of the set; a null input gives null.
    /// </summary>
    static HashSet<string> CloneArray(HashSet<string> data)
    {
        if (data != null)
        {
            HashSet<string> clone = new HashSet<string>();
            foreach (string str in data)
            {
                clone.Add(str);
            }
            return clone;
        }
        return null;
    }

    /// <summary>
    /// Splits on commas, trims each piece and keeps the distinct pieces that pass IsUserIdFormat.
    /// Null or empty input gives an empty set.
    /// </summary>
    static HashSet<string> Prase(string data)
    {
        HashSet<string> lstData = new HashSet<string>();
        if (!string.IsNullOrEmpty(data))
        {
            string[] arrData = data.Split(',');
            foreach (string str in arrData)
            {
                string userId = str.Trim();
                if (IsUserIdFormat(userId))
                {
                    if (!lstData.Contains(userId))
                    {
                        lstData.Add(userId);
                    }
                }
            }
        }

        return lstData;
    }

    /// <summary>
    /// Accepts exactly 24 characters, each a hex digit in either case; null, empty, any other
    /// length or any other character fails.
    /// </summary>
    static bool IsUserIdFormat(string userId)
    {
        if (string.IsNullOrEmpty(userId))
        {
            return false;
        }

        int len = userId.Length;
        if (len != 24)
        {
            return false;
        }

        char[] charList = userId.ToCharArray();
        for (int i = 0; i < len; ++i)
        {
            char c = charList[i];
            if ((c < '0' || c > '9') &&
                (c < 'a' || c > 'f') &&
                (c < 'A' || c > 'F'))
            {
                return false;
            }
        }

        return true;
    }
}
