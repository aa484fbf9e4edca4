/*
 * Keeps the local friend records in step with the server and answers friend queries from them.
 * Query methods read every stored UserFriend through crudDB and filter by FriendStatusType;
 * incoming requests are REQUEST records with IsInvited true. Add, Confirm, Remove and Favourite
 * send a request through FriendService with a completion callback and OnError. On status 200 a
 * private helper updates the record, writes a FriendAction through ActionWriter, logs a
 * FRIEND_ACTION event and hands a FriendResult to the caller's callback. ProcessSyn methods run
 * the same local helpers from a payload dictionary with no server call.
 */
#define LOGGER
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using AppData;
using UnityEngine;
using GarveTec;

/// <summary>
/// UserFriend Service
/// </summary>
public class UserFriendService : DomainService<UserFriend>, BriteLix.IService
{
    /// <summary>
    /// Static, so one value is shared by every instance of the service.
    /// </summary>
    public static bool IsDemo = false;

    /// <summary>
    /// Resolved in Init through SF.Get; turns a user_info_common payload into a stored
    /// UserInfoCommon, and Search uses it to look up users by customer id.
    /// </summary>
    private UserInfoCommonService userInfoCommonService;

    /// <summary>
    /// Resolved in Init; stores the Leader monster of a friend or searched user after that user's
    /// UserInfoCommon is saved.
    /// </summary>
    private UserMonsterCollectionService userMonsterCollectionService;

    /// <summary>
    /// Resolved in Init; receives friend count changes after accepted requests and removals.
    /// </summary>
    private UserInfoService userInfoService;


    /// <summary>
    /// Runs Init at construction so crudDB and the three services are set before any query or
    /// action method touches them.
    /// </summary>
    public UserFriendService()
    {
        Init();
    }

    /// <summary>
    /// Public, so it can be called again; each call replaces the storage handle and all three
    /// service references.
    /// </summary>
    public void Init()
    {
        crudDB = CRUDFactory.GetCRUDByModel<UserFriend>();
        userInfoCommonService = SF.Get<UserInfoCommonService>();
        userMonsterCollectionService = SF.Get<UserMonsterCollectionService>();
        userInfoService = SF.Get<UserInfoService>();
    }

    //get number user friend
    public int GetNumberUserFriend()
    {
        // Reads every stored record and counts only FRIEND ones; REQUEST, CANCEL and REMOVED
        // records are not counted.
        List<UserFriend> allUser = crudDB.GetListAll();
        IEnumerable<UserFriend> lstFriendEnumerble = allUser.Where((UserFriend friend) =>
        {
            return friend.FriendStatusType == FriendStatusTypeEnum.FRIEND;
        });
        List<UserFriend> lstFriend = new List<UserFriend>();
        lstFriend = lstFriendEnumerble.ToList();
        return lstFriend.Count;

    }

    /// <summary>
    /// Gets all user friend.
    /// </summary>
    /// <returns>The all user friend.</returns>
    /// <param name="sortType">Sort type</param>
    /// <param name="filterAtt">Filter by attribute</param>
    /// <param name="isFavouriteOnly">If set to <c>true</c> fav only.</param>
    public List<UserFriend> GetAllUserFriend(FriendSortEnum sortType = FriendSortEnum.NONE, List<AttributeTypeEnum> filterAtt = null, bool isFavouriteOnly = false, List<string> filterClass = null, List<StatusTypeEnum> passiveEffect = null)
    {
        // Each Where below only wraps the previous sequence. The passive-effect step forces
        // evaluation with ToList, and everything else runs at the final ToList. A null result from
        // storage yields an empty list, not null.
        List<UserFriend> results = crudDB.GetListAll();
        List<UserFriend> userFriendList = new List<UserFriend>();
        if (results != null)
        {
            IEnumerable<UserFriend> lstFriendEnumerble = results.Where((UserFriend friend) =>
            {
                return friend.FriendStatusType == FriendStatusTypeEnum.FRIEND;
            });

            // filter
            if (isFavouriteOnly)
            {
                // All filters are combined with AND, so applying this one first does not change
                // which friends remain.
                lstFriendEnumerble = lstFriendEnumerble.Where(o => o.IsFavorite == true);
            }

            // A null or empty list skips attribute filtering. With one attribute in filterAtt,
            // only friends whose FriendMonster master data has that AttributeType remain.
            if (filterAtt != null && filterAtt.Count > 0)
            {
                // A friend with no monster or master monster data cannot match and is left out.
                lstFriendEnumerble = lstFriendEnumerble.Where(o => o.FriendMonster != null && o.FriendMonster.MasterMonster != null && filterAtt.Contains(o.FriendMonster.MasterMonster.AttributeType));
            }

            // Same shape as the attribute filter but matches ClassId strings; friends lacking
            // monster or master monster data are dropped here too.
            if (filterClass != null && filterClass.Count > 0)
            {
                lstFriendEnumerble = lstFriendEnumerble.Where(o => o.FriendMonster != null && o.FriendMonster.MasterMonster != null && filterClass.Contains(o.FriendMonster.MasterMonster.ClassId));
            }

            // A null or empty passiveEffect skips this step. Otherwise a friend stays only when
            // one of its passive effects is a STATE_TOLERANCE with no conditions and a StatusType
            // listed in passiveEffect.
            if (passiveEffect != null && passiveEffect.Count > 0)
            {
                // If anything throws while reading a friend's monster, passive skill or effect
                // lists, the exception is logged and lstFriendEnumerble keeps only the earlier
                // filters. The partly built isolation list is discarded, so no passive filtering
                // is applied at all.
                try
                {

                    List<UserFriend> listPlayerIsolation = new List<UserFriend>();

                    // ToList runs the earlier filters once, here, before the loop walks the
                    // friends.
                    foreach (UserFriend userFriend in lstFriendEnumerble.ToList())
                    {
                       if (userFriend.FriendMonster.PassiveSkill.ListMasterPassiveEffect.Count > 0)
                        {
                            foreach (MasterPassiveEffect masterEffect in userFriend.FriendMonster.PassiveSkill.ListMasterPassiveEffect)
                            {
                                // Only unconditional tolerance effects count: an effect with any
                                // entry in ConditionList is passed over even if its StatusType
                                // matches.
                                if (masterEffect.EffectType == PassiveEffectTypeEnum.STATE_TOLERANCE)
                                {
                                    if (masterEffect.ConditionList.Count == 0)
                                        if (passiveEffect.Contains(masterEffect.StatusType))
                                        {
                                            // break leaves the effect loop after the first match,
                                            // so a friend with two matching effects is added only
                                            // once.
                                            listPlayerIsolation.Add(userFriend);
                                            break;
                                        }
                                }
                            }
                        }
                    }

                    // Where(o => true) turns the list back into a sequence so the sort switch
                    // below can chain onto it as in the other paths.
                    lstFriendEnumerble = listPlayerIsolation.Where(o => true);
                }
                catch (Exception ex)
                {
                    Logger.Log("Error " + ex.Message);
                }               
            }

            // After its main key, every branch uses IsFavorite descending (true first) and last
            // play date descending (newest first) as tie-breakers. Example with HP: friends with
            // HP 500, 500 and 300, where only the second 500 is a favourite, come out as the
            // favourite 500, the other 500, then 300.
            switch (sortType)
            {
                case FriendSortEnum.ATTRIBUTE:
                    {
                        // ATTRIBUTE is the only ascending primary key, ordered by the enum's
                        // underlying value. Friends whose attribute cannot be read get
                        // AttributeTypeEnum.NONE from getMonsterAttribute.
                        lstFriendEnumerble = lstFriendEnumerble.OrderBy(o => getMonsterAttribute(o))
                            .ThenByDescending(o => o.IsFavorite)
                            .ThenByDescending(o => getUserInfoLastPlay(o));
                        break;
                    }

                case FriendSortEnum.HP:
                    {
                        // Highest HP first. The ATK, DEF and SPEED cases below follow the same
                        // pattern with their own stat.
                        lstFriendEnumerble = lstFriendEnumerble.OrderByDescending(o => o.FriendMonster.HP)
                            .ThenByDescending(o => o.IsFavorite)
                            .ThenByDescending(o => getUserInfoLastPlay(o));
                        break;
                    }

                case FriendSortEnum.ATK:
                    {
                        lstFriendEnumerble = lstFriendEnumerble.OrderByDescending(o => o.FriendMonster.ATK)
                            .ThenByDescending(o => o.IsFavorite)
                            .ThenByDescending(o => getUserInfoLastPlay(o));
                        break;
                    }

                case FriendSortEnum.DEF:
                    {
                        lstFriendEnumerble = lstFriendEnumerble.OrderByDescending(o => o.FriendMonster.DEF)
                            .ThenByDescending(o => o.IsFavorite)
                            .ThenByDescending(o => getUserInfoLastPlay(o));
                        break;
                    }

                case FriendSortEnum.SPEED:
                    {
                        lstFriendEnumerble = lstFriendEnumerble.OrderByDescending(o => o.FriendMonster.SPEED)
                            .ThenByDescending(o => o.IsFavorite)
                            .ThenByDescending(o => getUserInfoLastPlay(o));
                        break;
                    }

                case FriendSortEnum.FAVOURITE:
                    {
                        // FAVOURITE has only two keys: favourites first, then the most recently
                        // played.
                        lstFriendEnumerble = lstFriendEnumerble.OrderByDescending(o => o.IsFavorite)
                            .ThenByDescending(o => getUserInfoLastPlay(o));
                        break;
                    }

                case FriendSortEnum.LAST_PLAY:
                    {
                        // LAST_PLAY swaps the usual tie-breakers. Last play date leads, and
                        // IsFavorite only orders friends whose timestamps are equal.
                        lstFriendEnumerble = lstFriendEnumerble.OrderByDescending(o => getUserInfoLastPlay(o))
                            .ThenByDescending(o => o.IsFavorite);
                        break;
                    }

                case FriendSortEnum.RARITY:
                    {
                        // Ordered by the numeric value of RarityType, highest first.
                        lstFriendEnumerble = lstFriendEnumerble.OrderByDescending(o => o.FriendMonster.MasterMonster.RarityType)
                            .ThenByDescending(o => o.IsFavorite)
                            .ThenByDescending(o => getUserInfoLastPlay(o));

                        break;
                    }

                case FriendSortEnum.RANK:
                    {
                        // Rank comes from UserCommon, the friend's common user info, highest
                        // first.
                        lstFriendEnumerble = lstFriendEnumerble.OrderByDescending(o => o.UserCommon.Rank)
                            .ThenByDescending(o => o.IsFavorite)
                            .ThenByDescending(o => getUserInfoLastPlay(o));
                        break;
                    }

                case FriendSortEnum.LEAGUE_RANK:
                    {
                        // Uses the same key chain as RANK, so both give the same order.
                        lstFriendEnumerble = lstFriendEnumerble.OrderByDescending(o => o.UserCommon.Rank)
                            .ThenByDescending(o => o.IsFavorite)
                            .ThenByDescending(o => getUserInfoLastPlay(o));
                        break;
                    }

                default:
                    {
                        // NONE, and any value without its own case, lands here. It sorts by
                        // attribute in descending order, the reverse of the ATTRIBUTE case.
                        lstFriendEnumerble = lstFriendEnumerble.OrderByDescending(o => getMonsterAttribute(o))
                            .ThenByDescending(o => o.IsFavorite)
                            .ThenByDescending(o => getUserInfoLastPlay(o));
                        break;
                    }
            }
            // All deferred filters and the chosen sort are evaluated here.
            userFriendList = lstFriendEnumerble.ToList();
        }
        return userFriendList;
    }

    /// <summary>
    /// Sort key helper. Any exception while reading UserCommon.LastPlayDate is logged and 0 is
    /// returned. Such friends then sort as least recently played in the descending orders, and the
    /// sort as a whole still completes.
    /// </summary>
    private long getUserInfoLastPlay(UserFriend friend)
    {
        try
        {
            return friend.UserCommon.LastPlayDate;

        }
        catch (Exception ex)
        {
            Logger.Log("Error " + ex.Message);
        }

        return 0;
    }

    /// <summary>
    /// Same fallback as getUserInfoLastPlay for the attribute key: a failed read is logged and
    /// returns AttributeTypeEnum.NONE, which sorts by that enum's value.
    /// </summary>
    private AttributeTypeEnum getMonsterAttribute(UserFriend friend)
    {
        try
        {
            return friend.FriendMonster.MasterMonster.AttributeType;

        }
        catch (Exception ex)
        {
            Logger.Log("Error " + ex.Message);
        }

        return AttributeTypeEnum.NONE;
    }
    /// <summary>
    /// Gets all request user.
    /// </summary>
    /// <returns>The all request user.</returns>
    /// <param name="date">Date sorting</param>
    public List<UserFriend> GetAllRequestUser(DateSorting date = DateSorting.DESC)
    {
        // Returns null, not an empty list, when storage returns null. Only incoming requests
        // (REQUEST with IsInvited true) are kept; the outgoing ones stored by CreateNewFriend have
        // IsInvited false and are left out.
        List<UserFriend> results = crudDB.GetListAll();
        List<UserFriend> userFriend = null;
        if (results != null)
        {
            IEnumerable<UserFriend> lstFriendEnumerble = results.Where((UserFriend friend) => {
                bool isInvited = true;
                return friend.FriendStatusType == FriendStatusTypeEnum.REQUEST && friend.IsInvited == isInvited;
            });

            // Any value other than DESC, here ASC, sorts oldest first. CreatedDate is reset
            // whenever a request record is rewritten, so a repeated request moves to the newest
            // position.
            if (date == DateSorting.DESC)
            {
                lstFriendEnumerble = lstFriendEnumerble.OrderByDescending(user => user.CreatedDate);
            }
            else
            {
                lstFriendEnumerble = lstFriendEnumerble.OrderBy(user => user.CreatedDate);
            }

            userFriend = lstFriendEnumerble.ToList<UserFriend>();
        }
        return userFriend;
    }

    /// <summary>
    /// True when at least one incoming request is stored; uses the same filter as GetAllRequestUser
    /// but does no sorting.
    /// </summary>
    public bool CheckFriendRequest()
    {
        List<UserFriend> results = crudDB.GetListAll();
        List<UserFriend> userFriend = null;
        if (results != null)
        {
            var lstFriend = results.Where((UserFriend friend) =>
            {
                bool isInvited = true;
                return friend.FriendStatusType == FriendStatusTypeEnum.REQUEST && friend.IsInvited == isInvited;
            });

            userFriend = lstFriend.ToList<UserFriend>();
        }
        return userFriend.Count > 0;
    }
    /// <summary>
    /// Add the specified friendId.
    /// </summary>
    /// <param name="friendId">Friend identifier.</param>
    /// <param name="callBackFunct">Call back funct.</param>
    public void Add(string friendId, Action<FriendResult> callBackFunct)
    {
        //send request add friend to Server
        FriendService.InviteFriend(friendId, OnRequestAddFriendComplete, OnError, callBackFunct);
    }

    /// <summary>
    /// Completion handler that Add passes to FriendService.InviteFriend. A 200 status stores an
    /// outgoing request, with IsInvited false, for friendId.
    /// </summary>
    public void OnRequestAddFriendComplete(string friendId, Dictionary<string, object> body, Action<FriendResult> callBackFunct)
    {
        int status = JsonParser.GetInt(body, "status");
        if (status == 200)
        {
            CreateNewFriend(friendId, false, callBackFunct);
        }
        else
        {
            // On any other status, a stored record with this id is deleted outright whatever its
            // status, and the caller gets FAIL. Example message for id abc, status 400 and message
            // dup: User with friendId = abc [Error:400, Message:dup].
            UserFriend userFriend = crudDB.FindById(friendId);
            if (userFriend != null)
            {
                crudDB.Delete(userFriend);
            }
            string message = JsonParser.GetString(body, "message", string.Empty);
            FriendResult results = new FriendResult();
            results.result = BusinessResult.FAIL;
            results.errorMessage = string.Format("User with friendId = {0} [Error:{1}, Message:{2}]", friendId, status, message);
            callBackFunct(results);
        }
    }

    /// <summary>
    /// get list friend id
    /// </summary>
    /// <returns></returns>
    public List<string> GetListFriendId()
    {
        // Collects the Id of every FRIEND record, in the order storage returns them.
        List<string> lstFriendId = new List<string>();
        List<UserFriend> results = crudDB.GetListAll();
        IEnumerable<UserFriend> lstFriendEnumerble = results.Where((UserFriend friend) =>
        {
            return friend.FriendStatusType == FriendStatusTypeEnum.FRIEND;
        });

        foreach (UserFriend userFriend in lstFriendEnumerble.ToList())
        {
            lstFriendId.Add(userFriend.Id);
        }
        return lstFriendId;
    }


    /// <summary>
    /// get list request friend id
    /// </summary>
    /// <returns></returns>
    public List<string> GetListRequestFriendId()
    {
        // Ids of incoming requests only, using the same filter as GetAllRequestUser, in storage
        // order with no date sorting.
        List<string> lstFriendId = new List<string>();
        List<UserFriend> results = crudDB.GetListAll();
        IEnumerable<UserFriend> lstFriendEnumerble = results.Where((UserFriend friend) =>
        {
            bool isInvited = true;
            return friend.FriendStatusType == FriendStatusTypeEnum.REQUEST && friend.IsInvited == isInvited;
        });

        foreach (UserFriend userFriend in lstFriendEnumerble.ToList())
        {
            lstFriendId.Add(userFriend.Id);
        }
        return lstFriendId;
    }

    /// <summary>
    /// Upserts a REQUEST record for friendId. An existing record of any status is reused and
    /// overwritten; otherwise a new one with that Id is inserted. Unlike
    /// CreateNewFriendAndCommonInfo, it leaves IsNew untouched and stores no user info.
    /// </summary>
    private void CreateNewFriend(string friendId, bool isInvited, Action<FriendResult> callBackFunct)
    {
        //save friend into db
        FriendResult results = new FriendResult();
        UserFriend userFriend = crudDB.FindById(friendId);

        bool isNew = false;
        if (userFriend == null)
        {
            userFriend = new UserFriend();
            userFriend.Id = friendId;
            isNew = true;
        }
        userFriend.FriendStatusType = FriendStatusTypeEnum.REQUEST;
        userFriend.IsInvited = isInvited;
        // CreatedDate and ModifiedDate get the same timestamp, so re-requesting an existing record
        // resets its creation time too.
        userFriend.CreatedDate = userFriend.ModifiedDate = TimeHelper.CurrentTimeStamp();
        if (isNew)
        {
            crudDB.Insert(userFriend);
        }
        else
        {
            crudDB.Update(userFriend);
        }

        // The action is written and the event logged only after the record is saved, so the stored
        // state is already current when they run.
        FriendAction friendAction = new FriendAction(FriendAction.FriendType.RESQUEST, friendId);
        ActionWriter actionWriter = ActionWriter.InitWithAction(friendAction);

        actionWriter.Write();
        // logger
        LANBETOLogBuilder builder = new LANBETOLogBuilder();
        builder.SetName("FRIEND_ACTION")
            .Append("friend_id", friendId)
            .Append("type", FriendAction.FriendType.RESQUEST);
        LANBETOLog.LogEvent(builder);

        results.result = BusinessResult.SUCCESS;
        results.userFriend = userFriend;

        // The callback gets SUCCESS with the saved record; this method has no failure path of its
        // own.
        callBackFunct(results);
    }

    /// <summary>
    /// Applies an incoming request from a payload without contacting the server. Null data reports
    /// FAIL. Otherwise friend_id is read and the record is stored as invited, meaning a request
    /// received from that user.
    /// </summary>
    public void ProcessSynRequestFriend(Dictionary<string, object> data, Action<UserFriendService.FriendResult> callBackFunct)
    {
        if (data == null)
        {
            FriendResult results = new FriendResult();
            results.result = BusinessResult.FAIL;
            results.errorMessage = string.Format("Data is null");
            callBackFunct(results);
            return;
        }

        string friendId = JsonParser.GetString(data, "friend_id");
        CreateNewFriendAndCommonInfo(friendId, data, true, callBackFunct);
    }

    /// <summary>
    /// Like CreateNewFriend, but it also marks the record IsNew, which counts it in
    /// GetNewBadgeCount, and stores the sender's user_info_common from data.
    /// </summary>
    public void CreateNewFriendAndCommonInfo(string friendId, Dictionary<string, object> data, bool isInvited, Action<FriendResult> callBackFunct)
    {
        //save friend into db
        FriendResult results = new FriendResult();
        UserFriend userFriend = crudDB.FindById(friendId);

        bool isNew = false;
        if (userFriend == null)
        {
            userFriend = new UserFriend();
            userFriend.Id = friendId;
            isNew = true;
        }
        userFriend.FriendStatusType = FriendStatusTypeEnum.REQUEST;
        userFriend.IsInvited = isInvited;
        userFriend.CreatedDate = userFriend.ModifiedDate = TimeHelper.CurrentTimeStamp();
        userFriend.IsNew = true;
        if (isNew)
        {
            crudDB.Insert(userFriend);
        }
        else
        {
            crudDB.Update(userFriend);
        }

        FriendAction friendAction = new FriendAction(FriendAction.FriendType.RESQUEST, friendId);
        ActionWriter actionWriter = ActionWriter.InitWithAction(friendAction);

        actionWriter.Write();

        // UpdateUserInfoCommon writes into results, and its result value is replaced by SUCCESS a
        // few lines below. Any errorCode, errorMessage or userInfoCommon it set stays on results
        // for the callback.
        UpdateUserInfoCommon(friendId, data, results);
        // logger
        LANBETOLogBuilder builder = new LANBETOLogBuilder();
        builder.SetName("FRIEND_ACTION")
            .Append("friend_id", friendId)
            .Append("type", FriendAction.FriendType.RESQUEST);
        LANBETOLog.LogEvent(builder);
        results.result = BusinessResult.SUCCESS;
        results.userFriend = userFriend;

        callBackFunct(results);
    }
    /// <summary>
    /// Reports through the passed results instead of a return value. A missing or empty
    /// user_info_common dictionary gives FAIL with ERROR_USER_INVALID; a null from
    /// CreateNewOrUpdate gives FAIL with no error code.
    /// </summary>
    private void UpdateUserInfoCommon(string friendId, Dictionary<string, object> data, FriendResult results)
    {
        if (data == null)
        {
            results.result = BusinessResult.FAIL;
            results.errorMessage = string.Format("Data null!");
            return;
        }

        Dictionary<string, object> userInfoCommonDict = JsonParser.GetDict(data, "user_info_common");
        if (userInfoCommonDict != null && userInfoCommonDict.Count > 0)
        {
            UserInfoCommon userInfoCommon = userInfoCommonService.CreateNewOrUpdate(userInfoCommonDict);
            if (userInfoCommon == null)
            {
                results.result = BusinessResult.FAIL;
                results.errorMessage = string.Format("Insert of Update userinfocommon is wrong!");
            }
            else
            {
                results.result = BusinessResult.SUCCESS;
                results.userInfoCommon = userInfoCommon;
                // A user with a Leader also has that monster's id saved to the monster collection.
                if (userInfoCommon.Leader != null)
                {
                    //save monster collection to db
                    userMonsterCollectionService.Save(userInfoCommon.Leader.MonsterId.ToString(), 2);
                }
            }
        }
        else
        {
            results.result = BusinessResult.FAIL;

            results.errorCode = FriendResult.ERROR_USER_INVALID;
            results.errorMessage = string.Format("User with friendId = {0} is not exited", friendId);
        }
    }

    /// <summary>
    /// response friend request.
    /// </summary>
    /// <param name="friendId">Friend identifier.</param>
    /// <param name="isAccept">If set to <c>true</c> is accept.</param>
    /// <param name="callBackFunct">Call back funct.</param>
    public void Confirm(string friendId, bool isAccept, Action<FriendResult> callBackFunct)
    {
        //send request confirm friend to Server
        FriendService.ResponseFriend(friendId, isAccept, OnResponseAddFriendComplete, OnError, callBackFunct);
    }

    /// <summary>
    /// Completion handler that Confirm passes to FriendService.ResponseFriend. On 200 the local
    /// records are updated; on any other status nothing local changes and the caller gets FAIL with
    /// the status and message.
    /// </summary>
    public void OnResponseAddFriendComplete(string friendId, Dictionary<string, object> body, bool isAccept, Action<FriendResult> callBackFunct)
    {
        int status = JsonParser.GetInt(body, "status");
        if (status == 200)
        {
            UpdateFriend(friendId, isAccept, callBackFunct);
        }
        else
        {
            string message = JsonParser.GetString(body, "message", string.Empty);
            FriendResult results = new FriendResult();
            results.result = BusinessResult.FAIL;
            results.errorMessage = string.Format("User with friendId = {0} [Error:{1}, Message:{2}]", friendId, status, message);
            callBackFunct(results);
        }
    }

    /// <summary>
    /// Applies a response to a request from a payload, with no server call. UpdateFriend runs first
    /// and invokes the callback. The user info is stored afterwards into a throwaway FriendResult,
    /// so its outcome never reaches the caller and its exceptions are only logged.
    /// </summary>
    public void ProcessSynResponseFriend(Dictionary<string, object> data, Action<UserFriendService.FriendResult> callBackFunct)
    {
        if (data == null)
        {
            FriendResult results = new FriendResult();
            results.result = BusinessResult.FAIL;
            results.errorMessage = string.Format("Data is null");
            callBackFunct(results);
        }
        else
        {
            // Writes the whole payload, serialized with MiniJSON, to the Unity log at error level.
            Debug.LogError(string.Format("Resopnse friend data {0}", MiniJSON.Json.Serialize(data)));

            string friendId = JsonParser.GetString(data, "friend_id");
            // is_accept decides, in UpdateFriend, whether the records become FRIEND or CANCEL.
            bool isAccept = JsonParser.GetBool(data, "is_accept");
            UpdateFriend(friendId, isAccept, callBackFunct);

            try
            {
                UpdateUserInfoCommon(friendId, data, new FriendResult());
            }
            catch (System.Exception ex)
            {
                Logger.Log(ex.ToString());
            }
        }
    }

    /// <summary>
    /// Accepts one id or several joined by commas; for example, a,b updates two records and writes
    /// one FriendAction for each. Each id is looked up or, if absent, built as a new UserFriend
    /// with that Id. Status becomes FRIEND on accept and CANCEL on reject, ModifiedDate is
    /// refreshed, and IsNew is set.
    /// </summary>
    private void UpdateFriend(string strFriendIdLst, bool isAccept, Action<FriendResult> callBackFunct)
    {
        //save/remove friend into db
        FriendResult results = new FriendResult();


        // Split keeps empty entries, so a,,b yields three ids, one of them empty.
        List<string> friendIdLst = strFriendIdLst.Split(new string[] { "," }, StringSplitOptions.None).ToList();

        List<UserFriend> userFriends = new List<UserFriend>();
        List<FriendAction> friendActions = new List<FriendAction>();

        if (friendIdLst == null || friendIdLst.Count == 0)
        {
            results.result = BusinessResult.FAIL;
            results.errorCode = FriendResult.ERROR_USER_INVALID;
            results.errorMessage = "User is empty";
        }
        else
        {
            foreach (string friendId in friendIdLst)
            {
                UserFriend userFriend = crudDB.FindById(friendId);
                if (userFriend == null)
                {
                    userFriend = new UserFriend();
                    userFriend.Id = friendId;
                }
                userFriend.FriendStatusType = isAccept ? FriendStatusTypeEnum.FRIEND : FriendStatusTypeEnum.CANCEL;
                userFriend.ModifiedDate = TimeHelper.CurrentTimeStamp();

                userFriend.IsNew = true;

                userFriends.Add(userFriend);


                FriendAction.FriendType friendType = isAccept ? FriendAction.FriendType.ACCEPT : FriendAction.FriendType.REJECT;

                FriendAction friendAction = new FriendAction(friendType, friendId);
                friendActions.Add(friendAction);
            }

            // userFriends and friendActions are filled in the same loop, so index i pairs each
            // record with its action.
            int i = 0;
            foreach (UserFriend userFriend in userFriends)
            {
                // The record is saved before the try, so a failure while writing or logging the
                // action does not undo the update.
                crudDB.Update(userFriend);

                try
                {
                    FriendAction friendAction = friendActions[i];
                    // i advances right after the read and before anything that might throw, so a
                    // caught exception cannot shift later records onto the wrong action.
                    i++;

                    ActionWriter actionWriter = ActionWriter.InitWithAction(friendAction);

                    actionWriter.Write();

                    // logger
                    LANBETOLogBuilder builder = new LANBETOLogBuilder();
                    builder.SetName("FRIEND_ACTION")
                        .Append("friend_id", friendAction.Friendid)
                        .Append("type", friendAction.Type);
                    LANBETOLog.LogEvent(builder);
                }
                catch (Exception ex)
                {
                    Logger.Log(ex.ToString());
                }
            }

            if (isAccept)
            {
                // On accept, SetFriend gets the number of ids just processed, for example 2 for
                // a,b; RemoveFriend passes -1 instead.
                userInfoService.SetFriend(userFriends.Count);
            }

            results.result = BusinessResult.SUCCESS;
            results.userFriendList = userFriends;
        }

        // Called once for the whole batch, with every updated record in userFriendList.
        callBackFunct(results);
    }

    /// <summary>
    /// Remove the specified friendId, callBackFunct.
    /// </summary>
    /// <param name="friendId">Friend identifier.</param>
    /// <param name="callBackFunct">Call back funct.</param>
    public void Remove(string friendId, Action<FriendResult> callBackFunct)
    {
        //send request remove friend to Server
        FriendService.RemoveFriend(friendId, OnRequestRemoveFriendComplete, OnError, callBackFunct);
    }
    /// <summary>
    /// Completion handler that Remove passes to FriendService.RemoveFriend; only status 200 changes
    /// local data.
    /// </summary>
    public void OnRequestRemoveFriendComplete(string friendId, Dictionary<string, object> body, Action<FriendResult> callBackFunct)
    {
        int status = JsonParser.GetInt(body, "status");
        if (status == 200)
        {
            RemoveFriend(friendId, callBackFunct);
        }
        else
        {
            string message = JsonParser.GetString(body, "message", string.Empty);
            FriendResult results = new FriendResult();
            results.result = BusinessResult.FAIL;
            results.errorMessage = string.Format("User with friendId = {0} [Error:{1}, Message:{2}]", friendId, status, message);
            callBackFunct(results);
        }
    }

    /// <summary>
    /// Payload counterpart of Remove: reads friend_id and updates local data without a server call.
    /// </summary>
    public void ProcessSynRemoveFriend(Dictionary<string, object> data, Action<UserFriendService.FriendResult> callBackFunct)
    {
        if (data == null)
        {
            FriendResult results = new FriendResult();
            results.result = BusinessResult.FAIL;
            results.errorMessage = string.Format("Data is null");
            callBackFunct(results);
        }
        else
        {
            string friendId = JsonParser.GetString(data, "friend_id");
            RemoveFriend(friendId, callBackFunct);
        }
    }

    /// <summary>
    /// Marks the record REMOVED instead of deleting it. It then drops out of every FRIEND and
    /// REQUEST query, but FindFriendById still returns it. An unknown id gives FAIL with
    /// ERROR_USER_NOT_EXISTED_DB and writes no action.
    /// </summary>
    private void RemoveFriend(string friendId, Action<UserFriendService.FriendResult> callBackFunct)
    {
        //save/remove friend into db
        FriendResult results = new FriendResult();
        UserFriend userFriend = crudDB.FindById(friendId);
        if (userFriend != null)
        {
            userFriend.FriendStatusType = FriendStatusTypeEnum.REMOVED;
            userFriend.ModifiedDate = TimeHelper.CurrentTimeStamp();
            crudDB.Update(userFriend);

            FriendAction friendAction = new FriendAction(FriendAction.FriendType.REMOVE, friendId);
            ActionWriter actionWriter = ActionWriter.InitWithAction(friendAction);

            actionWriter.Write();

            // logger
            LANBETOLogBuilder builder = new LANBETOLogBuilder();
            builder.SetName("FRIEND_ACTION")
                .Append("friend_id", friendId)
                .Append("type", FriendAction.FriendType.REMOVE);
            LANBETOLog.LogEvent(builder);

            userInfoService.SetFriend(-1);

            results.result = BusinessResult.SUCCESS;
            results.userFriend = userFriend;
        }
        else
        {
            results.result = BusinessResult.FAIL;
            results.errorCode = FriendResult.ERROR_USER_NOT_EXISTED_DB;
            results.errorMessage = string.Format("User with userId = {0} is not existed in db", friendId);
        }
        callBackFunct(results);
    }

    public void Favourite(string friendId, bool isFavourite, Action<FriendResult> callBackFunct)
    {
        //send request update favourite friend status to Server
        FriendService.FavoriteFriend(friendId, isFavourite, OnRequestFavouriteFriendComplete, OnError, callBackFunct);
    }

    /// <summary>
    /// Completion handler that Favourite passes to FriendService.FavoriteFriend; a 200 status
    /// updates the flag locally.
    /// </summary>
    public void OnRequestFavouriteFriendComplete(string friendId, Dictionary<string, object> body, bool isFavourite, Action<FriendResult> callBackFunct)
    {
        int status = JsonParser.GetInt(body, "status");
        if (status == 200)
        {
            UpdateFavouriteFriend(friendId, isFavourite, callBackFunct);
        }
        else
        {
            string message = JsonParser.GetString(body, "message", string.Empty);
            FriendResult results = new FriendResult();
            results.result = BusinessResult.FAIL;
            results.errorMessage = string.Format("User with friendId = {0} [Error:{1}, Message:{2}]", friendId, status, message);
            callBackFunct(results);
        }
    }

    /// <summary>
    /// Changes only IsFavorite and ModifiedDate and leaves the status alone, so a record that is
    /// not a friend can be flagged too. The flag drives favourite-only filtering and the IsFavorite
    /// tie-breaker in GetAllUserFriend.
    /// </summary>
    private void UpdateFavouriteFriend(string friendId, bool isFavourite, Action<FriendResult> callBackFunct)
    {
        //save favourite friend into db
        UserFriend userFriend = crudDB.FindById(friendId);
        FriendResult results = new FriendResult();
        if (userFriend != null)
        {
            userFriend.IsFavorite = isFavourite;
            userFriend.ModifiedDate = TimeHelper.CurrentTimeStamp();
            crudDB.Update(userFriend);

            FriendAction friendAction = new FriendAction(FriendAction.FriendType.FAVORITE, friendId);
            ActionWriter actionWriter = ActionWriter.InitWithAction(friendAction);

            actionWriter.Write();

            // logger
            LANBETOLogBuilder builder = new LANBETOLogBuilder();
            builder.SetName("FRIEND_ACTION")
                .Append("friend_id", friendId)
                .Append("type", FriendAction.FriendType.FAVORITE);
            LANBETOLog.LogEvent(builder);

            results.result = BusinessResult.SUCCESS;
            results.userFriend = userFriend;
        }
        else
        {

            results.result = BusinessResult.FAIL;
            results.errorCode = FriendResult.ERROR_USER_NOT_EXISTED_DB;
            results.errorMessage = string.Format("User with userId = {0} is not existed in db", friendId);
        }

        callBackFunct(results);
    }
    /// <summary>
    /// update new friend
    /// </summary>
    /// <param name="userFriend"></param>
    public void UpdateIsNewFriend(UserFriend userFriend)
    {
        // Clearing IsNew removes the record from GetNewBadgeCount; a null argument does nothing.
        if (userFriend != null)
        {
            userFriend.IsNew = false;
            crudDB.Update(userFriend);
        }
    }

    /// <summary>
    /// update new friend is Viewed
    /// </summary>
    /// <param name="UserFriendList"></param>
    public void UpdateIsViewedFriend(List<UserFriend> UserFriendList)
    {
        // Only records with IsViewed false are written, so records already viewed cause no storage
        // call. Marking them viewed lowers GetNewFriendCount.
        StorageHelper.Begin();
        foreach (UserFriend userFriend in UserFriendList)
        {
            if (!userFriend.IsViewed)
            {
                userFriend.IsViewed = true;
                crudDB.Update(userFriend);
            }
        }
        StorageHelper.Commit();
    }

    /// <summary>
    /// Search the specified customerId.
    /// </summary>
    /// <param name="customerId">Customer identifier.</param>
    /// <param name="callBackFunct">Call back funct.</param>
    public void Search(string customerId, Action<FriendResult> callBackFunct)
    {

        // Checks locally stored users first. A hit returns SUCCESS at once with no server request,
        // and only a miss calls FriendService.SearchFriend.
        UserInfoCommon User = this.userInfoCommonService.getUserByCustommerId(customerId);

        if (User == null)
        {

            FriendService.SearchFriend(customerId, OnRequestSearchFriendComplete, OnError, callBackFunct);
        }
        else
        {
            FriendResult results = new FriendResult();
            results.result = BusinessResult.SUCCESS;
            results.userInfoCommon = User;
            callBackFunct(results);
        }
    }
    /// <summary>
    /// Decides only by whether the body holds a non-empty user_info_common; the status field is not
    /// read here. It mirrors UpdateUserInfoCommon but puts customerId in its message and always
    /// invokes the callback.
    /// </summary>
    public void OnRequestSearchFriendComplete(string customerId, Dictionary<string, object> body, Action<FriendResult> callBackFunct)
    {
        FriendResult results = new FriendResult();

        Dictionary<string, object> userInfoCommonDict = JsonParser.GetDict(body, "user_info_common");
        if (userInfoCommonDict != null && userInfoCommonDict.Count > 0)
        {
            UserInfoCommon userInfoCommon = userInfoCommonService.CreateNewOrUpdate(userInfoCommonDict);
            if (userInfoCommon == null)
            {
                results.result = BusinessResult.FAIL;
                results.errorMessage = string.Format("Insert of Update userinfocommon is wrong!");
            }
            else
            {
                results.result = BusinessResult.SUCCESS;
                results.userInfoCommon = userInfoCommon;
                if (userInfoCommon.Leader != null)
                {
                    //save monster collection to db
                    userMonsterCollectionService.Save(userInfoCommon.Leader.MonsterId.ToString(), 2);
                }
            }
        }
        else
        {
            results.result = BusinessResult.FAIL;

            results.errorCode = FriendResult.ERROR_USER_INVALID;
            results.errorMessage = string.Format("User with customerId = {0} is not exited", customerId);
        }
        callBackFunct(results);
    }

    /// <summary>
    /// Shared error handler for every FriendService request in this class. errorCode takes the
    /// API's StatusCode, so that field holds either these codes or the FriendResult constants 1 and
    /// 2.
    /// </summary>
    public void OnError(APIBase<Dictionary<string, object>> apiRef, string message, Action<FriendResult> callBackFunct)
    {
        FriendResult results = new FriendResult();
        results.result = BusinessResult.FAIL;
        results.errorCode = apiRef.StatusCode;
        results.errorMessage = message;
        callBackFunct(results);
    }

    /// <summary>
    /// Builds a new dictionary of five fixed request headers on each call, so changing one returned
    /// copy does not affect later calls.
    /// </summary>
    public static Dictionary<string, string> GetHeader()
    {
        var format = "application/json";
        var token = "YOUR_API_TOKEN";

        var version = "1";
        var appId = "Monpa";
        var deviceType = "IOS";

        Dictionary<string, string> headerDict = new Dictionary<string, string>() { { "Content-Type", format }, { "x-appversion", version }, { "x-appid", appId }, { "x-devicetype", deviceType }, { "x-token", token } };

        return headerDict;
    }
    /// <summary>
    /// find user friend
    /// </summary>
    /// <param name="friendId"></param>
    /// <returns></returns>
    public UserFriend FindFriendById(string friendId)
    {
        // A null id returns null without a storage lookup.
        if (friendId != null)
        {
            return this.crudDB.FindById(friendId);
        }
        return null;
    }

    /// <summary>
    /// get new friend count
    /// </summary>
    /// <returns></returns>
    public int GetNewFriendCount()
    {
        // Counts accepted friends that UpdateIsViewedFriend has not yet marked viewed; returns 0
        // when storage returns null.
        List<UserFriend> results = crudDB.GetListAll();

        if (results != null)
        {
            IEnumerable<UserFriend> lstFriendEnumerble = results.Where((UserFriend friend) =>
            {
                return friend.FriendStatusType == FriendStatusTypeEnum.FRIEND && friend.IsViewed == false;
            });

            return lstFriendEnumerble.ToList().Count;
        }
        return 0;
    }

    /// <summary>
    /// get new badge count
    /// </summary>
    /// <returns></returns>
    public int GetNewBadgeCount()
    {
        // Counts FRIEND or REQUEST records still flagged IsNew, whatever IsInvited holds.
        // UpdateFriend and CreateNewFriendAndCommonInfo set the flag, and UpdateIsNewFriend clears
        // it.
        List<UserFriend> results = crudDB.GetListAll();
       
        if (results != null)
        {
            IEnumerable<UserFriend> lstFriendEnumerble = results.Where((UserFriend friend) =>
            {
                return (friend.FriendStatusType == FriendStatusTypeEnum.FRIEND || friend.FriendStatusType == FriendStatusTypeEnum.REQUEST) && friend.IsNew == true;
            });

            return lstFriendEnumerble.ToList().Count;
        }
        return 0;
    }


    /// <summary>
    /// Same count as GetNumberUserFriend, returning 0 when storage returns null.
    /// </summary>
    public int GetFriendCount()
    {
        List<UserFriend> results = crudDB.GetListAll();

        if (results != null)
        {
            IEnumerable<UserFriend> lstFriendEnumerble = results.Where((UserFriend friend) =>
            {
                return friend.FriendStatusType == FriendStatusTypeEnum.FRIEND;
            });

            return lstFriendEnumerble.ToList().Count;
        }
        return 0;
    }

    /// <summary>
    /// get user friend request new
    /// </summary>
    /// <returns></returns>
    public int GetNewRequestUser()
    {
        // Counts incoming requests, but only those whose UserCommon is present, so it can be lower
        // than the length of GetListRequestFriendId.
        List<UserFriend> results = crudDB.GetListAll();

        if (results != null)
        {
            IEnumerable<UserFriend> lstFriendEnumerble = results.Where((UserFriend friend) =>
            {
                bool isInvited = true;
                return friend.FriendStatusType == FriendStatusTypeEnum.REQUEST && friend.IsInvited == isInvited;
            });

            int count = 0;
            foreach (UserFriend friend in lstFriendEnumerble.ToList())
            {
                if (friend.UserCommon != null)
                {
                    count++;
                }
            }

            return count;
        }
        return 0;
    }

    /// <summary>
    /// update user friend
    /// </summary>
    /// <param name="userFriendId"></param>
    public void UpdateFriend(string userFriendId)
    {
        // Saves the stored record again without changing it; an unknown id does nothing. This
        // public overload is separate from the private batch UpdateFriend.
        UserFriend userFriend = crudDB.FindById(userFriendId);
        if (userFriend != null)
        {
            crudDB.Update(userFriend);
        }
    }

    /// <summary>
    /// Only a stored FRIEND record counts. REQUEST, CANCEL and REMOVED records give false, and so
    /// does a null id, through FindFriendById.
    /// </summary>
    public bool IsFriend(string userId)
    {
        bool isFriend = false;
        var userFriend = FindFriendById(userId);
        if (userFriend != null && userFriend.FriendStatusType == FriendStatusTypeEnum.FRIEND)
        {
            isFriend = true;
        }

        return isFriend;
    }

    /// <summary>
    /// Outcome handed to every callback in this class. Which payload field is filled depends on the
    /// action: userFriend for single-record changes, userFriendList for UpdateFriend, and
    /// userInfoCommon for search and stored user info.
    /// </summary>
    public class FriendResult : BusinessResult
    {
        /// <summary>
        /// Error codes set by this class; OnError writes API status codes into the same errorCode
        /// field.
        /// </summary>
        public static readonly int ERROR_USER_INVALID = 1;
        public static readonly int ERROR_USER_NOT_EXISTED_DB = 2;

        public UserFriend userFriend;
        public List<UserFriend> userFriendList;
        public UserInfoCommon userInfoCommon;

        public FriendResult() { }
    }

    /// <summary>
    /// Order by CreatedDate used by GetAllRequestUser.
    /// </summary>
    public enum DateSorting
    {
        ASC, DESC
    }

    /// <summary>
    /// Sort keys for GetAllUserFriend; NONE has no case of its own and uses the default branch.
    /// </summary>
    public enum FriendSortEnum
    {
        NONE,
        ATTRIBUTE,
        HP,
        ATK,
        DEF,
        SPEED,
        FAVOURITE,
        LAST_PLAY,
        RANK,
        RARITY,
        LEAGUE_RANK,
    }
}
