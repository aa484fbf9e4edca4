/*
 * Manages locally stored UserInfoCommon records. It finds them by customer id, builds comma-joined
 * id lists, parses server replies into saved records, and assembles the current player's own
 * record from UserInfo and leader monster data. Lookups read the whole list from fda and filter in
 * memory. A server fetch runs GetUserInfoCommonFromServer, then
 * UserInfoServiceAsync.GetUserInfoCommon, then the static OnGetUserInfoCommon or OnError, then the
 * caller's callback. The success path calls UpdateUserInfoCommonServer, which writes inside a
 * StorageHelper Begin/Commit pair and also prunes the player's FriendHelpedList.
 */
using System;
using System.Collections.Generic;
using AppData;
using System.Text;
using BriteLix;
using System.Linq;

public class UserInfoCommonService : DomainService<AppData.UserInfoCommon>, IService
{
    public static readonly string NUM_GOOD_JOB = "NUM_GOOD_JOB";

    public UserInfoCommonService()
    {
        Init();
    }

    public void Init()
    {
        fda = CRUDFactory.GetCRUDByModel<AppData.UserInfoCommon>();
    }

	public List<AppData.UserInfoCommon> GetAllUserInfoCommon()
	{
        return fda.GetListAll();
	}

    /// <summary>
    /// Returns null for an empty id or when nothing matches; otherwise it returns the first stored
    /// record whose CustomerId equals it.
    /// </summary>
    public AppData.UserInfoCommon getUserByCustommerId(string customerId)
    {
        if (string.IsNullOrEmpty(customerId))
        {
            return null;
        }

        List<AppData.UserInfoCommon> userInfoLst = GetAllUserInfoCommon();
        AppData.UserInfoCommon userInfo = null;
        if (userInfoLst != null)
        {
            var matches = userInfoLst.Where(user => user.CustomerId == customerId);
            userInfo = matches.FirstOrDefault();
        }

        return userInfo;
    }

    /// <summary>
    /// A null list means all stored ids. For example, ["a","b"] gives "a,b", and an empty list
    /// gives "". The trailing comma is trimmed only when the builder holds more than one character,
    /// so a single empty id yields ",".
    /// </summary>
    public string GetAllUserId(List<string> userIdList = null)
    {
        if (userIdList == null)
        {
            userIdList = GetAllUserInfoCommon().Select(s => s.Id).ToList();
        }
        StringBuilder userId = new StringBuilder();
        if (userIdList.Count > 0)
        {
            foreach (string id in userIdList)
            {
                userId.Append(id).Append(",");
            }
            if (userId.Length > 1)
            {
                userId.Length -= 1;
            }
        }
        return userId.ToString();
    }

    /// <summary>
    /// Parses body.user_info_common_list without saving anything.
    /// </summary>
    public List<AppData.UserInfoCommon> GetListUserInfoCommonRankingServer(Dictionary<string, object> data)
	{
		Dictionary<string, object> body = JsonParser.GetDict(data, "body");
        return AppData.UserInfoCommon.ParseList(JsonParser.GetListDict(body, "user_info_common_list"));
	}

    public List<AppData.UserInfoCommon> UpdateUserInfoCommonServer(Dictionary<string, object> body)
    {
        Dictionary<string, object> data = JsonParser.GetDict(body, "body");
        List<AppData.UserInfoCommon> userInfoCommonList = AppData.UserInfoCommon.ParseList(JsonParser.GetListDict(data, "user_info_common_list"));

        if (userInfoCommonList != null && userInfoCommonList.Count > 0)
        {
            CRUD<AppData.UserInfo> userCrud = CRUDFactory.GetCRUDByModel<AppData.UserInfo>();
            // The player record is loaded once, and its FriendHelpedList edits build up across the
            // loop before being saved once after it.
            AppData.UserInfo user = userCrud.FindOne();
            StorageHelper.Begin(true);
            foreach (AppData.UserInfoCommon userInfoCommonObj in userInfoCommonList)
            {
                AppData.UserInfoCommon userOld = fda.FindById(userInfoCommonObj.Id);
                //NV-3250: clear help friend 
                if (userOld != null && user.Id != userInfoCommonObj.Id)
                {
                    if (userOld.LastPlayQuest != userInfoCommonObj.LastPlayQuest || userOld.LastPlayDate != userInfoCommonObj.LastPlayDate)
                    {
                        user.FriendHelpedList.RemoveAll(f => f == userInfoCommonObj.Id);
                    }
                }
               
                //fix bug ch_style don't show
                AppData.UserFriend userFriend = userInfoCommonObj.UserFriend;
                if (userFriend != null)
                {
                    // The nested UserFriend has ResetRef called before the record is saved.
                    userFriend.ResetRef();
                }
                fda.Update(userInfoCommonObj);
            }
            //save new list help
            userCrud.Update(user);
            StorageHelper.Commit(true);
        }
        return userInfoCommonList;
    }

    /// <summary>
    /// Inserts without checking for an existing record with the same id.
    /// </summary>
    public AppData.UserInfoCommon createNew(Dictionary<string, object> data)
    {
        AppData.UserInfoCommon userInfoCommonObj = new AppData.UserInfoCommon();
        userInfoCommonObj.ParseObject(data);
        
		fda.Insert(userInfoCommonObj);
		return userInfoCommonObj;
	}

    /// <summary>
    /// Returns null when customer_id is missing. An empty store, or no record with that customer
    /// id, inserts a newly parsed record. A match is passed to Update as already stored, without
    /// the incoming data being parsed into it.
    /// </summary>
    public AppData.UserInfoCommon CreateNewOrUpdate(Dictionary<string, object> data)
    {
        string customerId = JsonParser.GetString(data, "customer_id");
        if (string.IsNullOrEmpty(customerId))
        {
            return null;
        }
        AppData.UserInfoCommon userInfo = null;
        List<AppData.UserInfoCommon> userInfoLst = fda.GetListAll();
        if (userInfoLst == null || userInfoLst.Count == 0)
        {
            userInfo = new AppData.UserInfoCommon();
            userInfo.ParseObject(data);
            fda.Insert(userInfo);
            return userInfo;
        }
        
        userInfo = userInfoLst.Where(info => info.CustomerId == customerId).FirstOrDefault();
        if (userInfo == null)
        {
            userInfo = new AppData.UserInfoCommon();
            userInfo.ParseObject(data);
            fda.Insert(userInfo);
        }
        else
        {
            fda.Update(userInfo);
        }
        return userInfo;
    }

    /// <summary>
    /// Only inserts records not yet stored locally; an existing record is left unchanged.
    /// </summary>
    public void SaveInfoCommonFromRental(RentalHelperProto.UserInfoCommon rentalUserInfoCommon)
    {
        AppData.UserInfoCommon userInfoCommon = RentalHelper.ConverUserInfoCommonFromHelper(rentalUserInfoCommon);
        if (userInfoCommon == null)
        {
            return;
        }
        var localUserInfoCommon = fda.FindById(userInfoCommon.Id);

        if (localUserInfoCommon == null)
        {
            Logger.Log("~~~~~ Insert UserInfoCommon: " + userInfoCommon.Id, string.Empty, string.Empty);
            fda.Insert(userInfoCommon);
        }
    }

    public void UpdateUserInfoCommon(AppData.UserInfoCommon u)
    {
        fda.Update(u);
    }

    public void GetUserInfoCommonFromServer(List<string> userId, Action<UserInfoService.UserInfoResult> callBackFunct)
    {
        // A null or empty list sends no request, so the callback is never called. The ids are
        // joined the same way as in GetAllUserId.
        if (userId != null && userId.Count > 0)
        {
            StringBuilder userIdStr = new StringBuilder();
            foreach (string id in userId)
            {
                userIdStr.Append(id).Append(",");
            }
            if (userIdStr.Length > 1)
            {
                userIdStr.Length -= 1;
            }
            UserInfoServiceAsync.GetUserInfoCommon(userIdStr.ToString(), OnGetUserInfoCommon, OnError, callBackFunct);
        }
    }

    /// <summary>
    /// On status 200, the reply is saved and the saved list is returned as SUCCESS. Any other
    /// status becomes FAIL, with the status used as the error code. A null callback is tolerated
    /// here but not in OnError.
    /// </summary>
    public static void OnGetUserInfoCommon(string userList, Dictionary<string, object> body, Action<UserInfoService.UserInfoResult> callBackFunct)
    {
		UserInfoService.UserInfoResult result = new UserInfoService.UserInfoResult();
        int status = JsonParser.GetInt(body, "status");
        if (status == 200)
        {
            result.result = BusinessResult.SUCCESS;
            result.userInfoCommonLst = SF.Get<UserInfoCommonService>().UpdateUserInfoCommonServer(body);
        }
        else
        {
            var message = JsonParser.GetString(body, "message");
            result.errorCode = status;
            result.result = BusinessResult.FAIL;
            result.errorMessage = string.Format("UserInfoCommon [Error:{0}, Message:{1}]", status, message);
        }
        if (callBackFunct != null)
        {
            callBackFunct(result);
        }
    }

    public static void OnError(APIBase<Dictionary<string, object>> apiRef, string message, Action<UserInfoService.UserInfoResult> callBackFunct)
	{
		UserInfoService.UserInfoResult result = new UserInfoService.UserInfoResult();
		result.result = BusinessResult.FAIL;
		result.errorCode = apiRef.StatusCode;
        result.errorMessage = string.Format("UserInfoCommon [Error:{0}, Message:{1}]", apiRef.StatusCode, message);
        callBackFunct(result);
	}

    /// <summary>
    /// Gets up to date userinfocommon for current user
    /// </summary>
    /// <returns>The curent user info conmmon.</returns>
    public AppData.UserInfoCommon GetCurentUserInfoConmmon()
	{
		var master = SF.Get<UserInfoService> ();
		var userInfo = master.FindOne ();
        if (userInfo == null) {
            return null;
        }
		var userInfoCommon = FindById (userInfo.Id);
		if (userInfoCommon == null) {
			userInfoCommon = new AppData.UserInfoCommon
            {
                Nickname = userInfo.Nickname,
				IconId = userInfo.LeaderMonster != null ? userInfo.LeaderMonster.ThumbnailImageId : null,
				Rank = userInfo.Rank,
				LastPlayDate = userInfo.LastPlayDate,
				CustomerId = userInfo.CustomerId,
                GoodJob = userInfo.GoodJob,
                HeadTitle = userInfo.HeadTitle,
                TailTitle = userInfo.TailTitle,
                LastPlayQuest = userInfo.LastPlayDate,
                CountGoodJob = userInfo.CountGoodJob
            };
		}

		if (userInfoCommon.Rank != userInfo.Rank) {
			userInfoCommon.Rank = userInfo.Rank;
		}

		var leader = SF.Get<UserMonsterService> ().FindById (userInfo.MonsterLeaderId);
		if (leader == null) {
			var team = SF.Get<TeamService> ().FindById("1");
			if (team != null && team.UserMonsterList != null) {
				leader = team.UserMonsterList.FirstOrDefault();
				if (leader != null) {
					userInfo.MonsterLeaderId = leader.GetId ();
					SF.Get<UserInfoCrud> ().Update (userInfo);
				}
			}
		}
        if (leader != null) {
            userInfoCommon.Leader = new AppData.UserInfoCommon.LeaderItem(leader.ToDict());
        }
		return userInfoCommon;
	}
}
