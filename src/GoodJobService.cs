/*
 * Sends good-job requests to the server: voting for or un-voting a friend, resetting the user's
 * own count, and checking whether a vote exists. Each method builds a fresh API object, sets its
 * handlers and body, and then starts the request.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using MiniJSON;
using AppData;

public static class GoodJobService {

    public static void Vote(string friendId, bool isAddNotRemove,
        Action<string, Dictionary<string, object>, bool, Action<UserGoodJobService.GoodJobResult>> onComplete,
        Action<string, Action<UserGoodJobService.GoodJobResult>> onErrorGUI, 
        Action<UserGoodJobService.GoodJobResult> callBackFunct) {

        var api = new APIGoodJob();
        api.OnComplete = ((Dictionary<string, object> body) =>
        {
            // On success, UserGoodJobService's OnRequestVoteFriendComplete receives the result
            // before the caller's onComplete does.
            SF.Get<UserGoodJobService>().OnRequestVoteFriendComplete(friendId, body, isAddNotRemove, callBackFunct);
            onComplete(friendId, body, isAddNotRemove, callBackFunct);
        });
        api.OnErrorGUI = ((APIBase<Dictionary<string, object>> apiRef, string reason) => {
            // The error handler gets only the reason and callBackFunct; the API object is dropped.
            onErrorGUI(reason, callBackFunct);
        });

        // true sends ADD and false sends REMOVE.
        string action = isAddNotRemove ? "ADD" : "REMOVE";
        api.Body = new Dictionary<string, object> {
            {"friend_id", friendId},
            {"action", action},
        };
        api.Request();
    }

    public static void Reset(AppData.UserInfo userInfo)
    {
        var api = new APIGoodJob();
        api.OnComplete = ((Dictionary<string, object> body) =>
        {
            var crud = CRUDFactory.GetCRUDByModel<UserInfoCommon>();
            var userInfoCommon = crud.FindById(userInfo.Id);
            // On success, the locally stored UserInfoCommon for this user is set to zero good
            // jobs. Errors are ignored and leave it unchanged.
            userInfoCommon.CountGoodJob = 0;
            crud.Update(userInfoCommon);
        });
        api.OnErrorGUI = ((APIBase<Dictionary<string, object>> apiRef, string reason) =>
        {
        });

        string action = "RESET";
        // A reset puts the user's own id in the friend_id field.
        api.Body = new Dictionary<string, object> {
            {"friend_id", userInfo.Id},
            {"action", action},
        };
        api.Request();
    }

    public static void IsVoted(string targetUserId, Action<bool> callback)
    {
        var api = new APICheckGoodJob();
        api.OnComplete = ((Dictionary<string, object> body) =>
        {
            // has_voted is read from the dictionary nested under the body key of the response.
            var bodyDict = body["body"] as Dictionary<string, object>;
            var isVoted = (bool)bodyDict["has_voted"];
            callback(isVoted);
        });
        api.OnErrorGUI = ((APIBase<Dictionary<string, object>> apiRef, string reason) => {
            // An error reports false, the same result as not voted.
            callback(false);
        });
        api.Body = new Dictionary<string, object> {
            {"friend_id", targetUserId},
        };
        api.Request();
    }
}
