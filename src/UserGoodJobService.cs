/*
 * Handles the server reply to a friend vote request. A status-200 reply has its body's
 * user_info_common block merged into the locally stored record for that friend, and the outcome is
 * reported through the callback. Any other status reports FAIL with the status and message. fda is
 * assigned in the constructor.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

public class UserGoodJobService : DomainService<AppData.UserInfoCommon>
{
    public UserGoodJobService()
    {
        fda = CRUDFactory.GetCRUDByModel<AppData.UserInfoCommon>();
    }

    public void OnRequestVoteFriendComplete(string friendId, Dictionary<string, object> body, bool isVote
                                            , Action<GoodJobResult> callBackFunct)
    {
        int status = JsonParser.GetInt(body, "status");
        // If status is 200 but the body or the user_info_common block is missing, the callback is
        // never called.
        if (status == 200)
        {
            
            var replyBody = JsonParser.GetDict(body, "body");
           
            if (replyBody != null)
            {
                var user = JsonParser.GetDict(replyBody, "user_info_common");
                if (user != null)
                {
					UpdateFriendUserCommon(friendId, user, callBackFunct);
				}
               
            }
           
        } else
        {
            
            var message = JsonParser.GetString(body, "message");
            GoodJobResult result = new GoodJobResult();
            result.result = BusinessResult.FAIL;
            result.errorMessage = string.Format("User with friendId = {0} [Error:{1}, Message:{2}]", friendId, status, message);
            callBackFunct(result);
        }
        
    }
    
	void UpdateFriendUserCommon(string friendId, Dictionary<string, object> data, Action<GoodJobResult> callBackFunct)
	{
		// Starts from the stored record, or a new one when none exists, and ParseObject overlays
		// the server data on it.
		AppData.UserInfoCommon friendInfo = fda.FindById(friendId);
		if (friendInfo == null)
		{
			friendInfo = new AppData.UserInfoCommon();
		}

		friendInfo.ParseObject(data);
		GoodJobResult result = new GoodJobResult();
		if (friendInfo != null)
		{
            // If the parsed data carries no id, the record is stored under the requested friendId.
            if (String.IsNullOrEmpty(friendInfo.Id))
            {
                friendInfo.Id = friendId;
            }
            fda.Update(friendInfo);

			result.result = BusinessResult.SUCCESS;
            result.userInfoCommon = friendInfo;
        }
		else
		{
			result.result = BusinessResult.FAIL;
			result.errorCode = GoodJobResult.ERROR_USER_NOT_EXISTED_DB;
			result.errorMessage = string.Format("User with userId = {0} is not existed in db", friendId);
        }
        callBackFunct(result);
	}

    /// <summary>
    /// Reports the message as FAIL without setting an error code.
    /// </summary>
    public void OnError(string message, Action<GoodJobResult> callBackFunct)
    {
        GoodJobResult result = new GoodJobResult();
        result.result = BusinessResult.FAIL;
        result.errorMessage = message;
        callBackFunct(result);
    }

    /// <summary>
    /// Carries the vote outcome plus optional friend data; the two static codes give error reasons.
    /// </summary>
    public class GoodJobResult : BusinessResult
    {
        public AppData.UserFriend userFriend;
        public List<AppData.UserFriend> userFriendList;
        public AppData.UserInfoCommon userInfoCommon;

        public static readonly int ERROR_USER_INVALID = 1;
        public static readonly int ERROR_USER_NOT_EXISTED_DB = 2;
    }
}
