/*
 * Sends friend-related requests to the server, with one method per action. Each method builds a
 * fresh API object and wraps the caller's success and error handlers, so that they also receive
 * the request's own arguments and the callBackFunct passed in. It then fills the request body and
 * starts the request. Handlers are set before Request is called, and results reach the caller only
 * through these handlers.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using MiniJSON;
using AppData;

public static class FriendService {

	public static void InviteFriend(string friendId, 
		Action<string, Dictionary<string, object>, Action<UserFriendService.FriendResult>> onComplete,
		Action<APIBase<Dictionary<string, object>>, string, Action<UserFriendService.FriendResult>> onErrorGUI,
        Action<UserFriendService.FriendResult> callBackFunct){

		var api = new APIInviteFriend();
        // The success wrapper hands friendId back along with the response body, so the handler
        // knows which friend the result concerns and can forward it to callBackFunct.
        api.OnComplete = ((Dictionary<string, object> body) =>
        {
            onComplete(friendId, body, callBackFunct);
        });
        // The error wrapper passes the API object and the reason on unchanged and adds only
        // callBackFunct.
        api.OnErrorGUI = ((APIBase<Dictionary<string, object>> apiRef, string reason) => {
			onErrorGUI(apiRef, reason, callBackFunct);
        });
        api.Body = new Dictionary<string, object> {
			{"friend_id", friendId},
        };
        api.Request();
    }

    public static void ResponseFriend(string friendId, bool isAccept, 
		Action<string, Dictionary<string, object>, bool, Action<UserFriendService.FriendResult>> onComplete, 
		Action<APIBase<Dictionary<string, object>>, string, Action<UserFriendService.FriendResult>> onErrorGUI,
        Action<UserFriendService.FriendResult> callBackFunct)
    {

        var api = new APIResponseFriend();
        api.OnComplete = ((Dictionary<string, object> body) =>
        {
            // isAccept is passed back so the handler can tell an accepted answer from a declined
            // one without reading the body.
            onComplete(friendId, body, isAccept, callBackFunct);
        });
        api.OnErrorGUI = ((APIBase<Dictionary<string, object>> apiRef, string reason) => {
            onErrorGUI(apiRef, reason, callBackFunct);
        });
        // The body carries both the answer and the friend it applies to, and the answer is sent as
        // a boolean.
        api.Body = new Dictionary<string, object> {
            {"is_accept", isAccept},
            {"friend_id", friendId},
        };
        api.Request();
    }

    public static void RemoveFriend(string friendId, 
		Action<string, Dictionary<string, object>, Action<UserFriendService.FriendResult>> onComplete, 
		Action<APIBase<Dictionary<string, object>>, string, Action<UserFriendService.FriendResult>> onErrorGUI,
        Action<UserFriendService.FriendResult> callBackFunct)
    {

        var api = new APIRemoveFriend();
        api.OnComplete = ((Dictionary<string, object> body) =>
        {
            // The success wrapper takes the same shape as the one in InviteFriend, so one handler
            // can serve both actions.
            onComplete(friendId, body, callBackFunct);
        });
        api.OnErrorGUI = ((APIBase<Dictionary<string, object>> apiRef, string reason) => {
            onErrorGUI(apiRef, reason, callBackFunct);
        });
        api.Body = new Dictionary<string, object> {
            {"friend_id", friendId},
        };
        api.Request();
    }
    
    public static void FavoriteFriend(string friendId, bool isAddNotRemove, 
		Action<string, Dictionary<string, object>, bool, Action<UserFriendService.FriendResult>> onComplete,
		Action<APIBase<Dictionary<string, object>>, string, Action<UserFriendService.FriendResult>> onErrorGUI,
        Action<UserFriendService.FriendResult> callBackFunct)
    {

        var api = new APIFavouriteFriend();
        api.OnComplete = ((Dictionary<string, object> body) =>
        {
            onComplete(friendId, body, isAddNotRemove, callBackFunct);
        });
        api.OnErrorGUI = ((APIBase<Dictionary<string, object>> apiRef, string reason) => {
            onErrorGUI(apiRef, reason, callBackFunct);
        });

        // The add flag becomes the method field: true sends ADD and false sends DELETE.
        string method = isAddNotRemove ? "ADD" : "DELETE";
        api.Body = new Dictionary<string, object> {
            {"friend_id", friendId},
            {"method", method},
        };
        api.Request();
    }

    public static void SearchFriend(string customerId,
        Action<string, Dictionary<string, object>, Action<UserFriendService.FriendResult>> onComplete,
        Action<APIBase<Dictionary<string, object>>, string, Action<UserFriendService.FriendResult>> onErrorGUI,
        Action<UserFriendService.FriendResult> callBackFunct)
    {

        var api = new APISearchFriend();
        api.OnComplete = ((Dictionary<string, object> body) =>
        {
            // Here the first argument to onComplete is the searched customerId rather than a
            // friend id.
            onComplete(customerId, body, callBackFunct);
        });
        api.OnErrorGUI = ((APIBase<Dictionary<string, object>> apiRef, string reason) => {
            onErrorGUI(apiRef, reason, callBackFunct);
        });
        api.Body = new Dictionary<string, object> {
            {"customer_id", customerId}
        };
        api.Request();
    }

    public static void GetVenturer(int numVenturer,
        Action<string, Dictionary<string, object>, Action<UserFriendService.FriendResult>> onComplete,
        Action<APIBase<Dictionary<string, object>>, string, Action<UserFriendService.FriendResult>> onErrorGUI,
        Action<UserFriendService.FriendResult> callBackFunct)
    {

        var api = new APIVenturer();
        api.OnComplete = ((Dictionary<string, object> body) =>
        {
            // numVenturer is turned into a string to fit the string first parameter that the other
            // handlers share, so 5 becomes "5". The body below still sends it as an int.
            onComplete(numVenturer.ToString(), body, callBackFunct);
        });
        api.OnErrorGUI = ((APIBase<Dictionary<string, object>> apiRef, string reason) => {
            onErrorGUI(apiRef, reason, callBackFunct);
        });
        api.Body = new Dictionary<string, object> {
            {"num_venturer", numVenturer}
        };
        api.Request();
    }

}
