using System;
using System.Collections.Generic;

/// <summary>
/// Asks the server for the common profiles of a comma-separated list of user ids
/// (/api/userinfo/getuserinfocommon, body {"user_list": "id1,id2"}). The whole reply goes to
/// onSuccess together with the list and the caller's callback; a failure goes to onError. onComplete,
/// when given, runs after either of them.
/// </summary>
public static class UserInfoServiceAsync
{
    public static void GetUserInfoCommon(string userList,
        Action<string, Dictionary<string, object>, Action<UserInfoService.UserInfoResult>> onSuccess,
        Action<APIBase<Dictionary<string, object>>, string, Action<UserInfoService.UserInfoResult>> onError,
        Action<UserInfoService.UserInfoResult> callBackFunct,
        Action onComplete = null)
    {
        APIUserInfo api = new APIUserInfo();
        api.Body = new Dictionary<string, object>()
        {
            { "user_list", userList ?? string.Empty }
        };
        api.OnComplete = (reply) =>
        {
            if (onSuccess != null)
            {
                onSuccess(userList, reply, callBackFunct);
            }
            if (onComplete != null)
            {
                onComplete();
            }
        };
        api.OnErrorGUI = (apiRef, message) =>
        {
            if (onError != null)
            {
                onError(apiRef, message, callBackFunct);
            }
            if (onComplete != null)
            {
                onComplete();
            }
        };
        api.Request();
    }
}
