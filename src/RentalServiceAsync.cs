/*
 * Thin wrappers over the rental endpoints. Each method creates one API object, fills the body from
 * its arguments and sends it. On completion it passes the raw body, the original arguments and
 * callBackFunct to onComplete; on error it passes the API object, the reason and callBackFunct to
 * onErrorGUI. Carrying the arguments in the closures lets RentalService's handlers know which
 * session or monster a reply belongs to without keeping state. No method here dispatches to the
 * main thread; requests are sent from the calling thread.
 */
using System;
using System.Collections.Generic;

public static class RentalServiceAsync
{
	/// <summary>
	/// Sends user_monster_id, and onComplete gets that same id back with the body.
	/// </summary>
	public static void Lease(string userMonsterId, Action<string, Dictionary<string, object>, Action<RentalService.RentalServiceResult>> onComplete, Action<APIBase<Dictionary<string, object>>, string,	Action<RentalService.RentalServiceResult>> onErrorGUI, Action<RentalService.RentalServiceResult> callBackFunct)
	{
		APIRentalLease api = new APIRentalLease();
		api.OnComplete = delegate (Dictionary<string, object> body) 
		{
			onComplete(userMonsterId, body, callBackFunct);
		};

		api.OnErrorGUI = delegate(APIBase<Dictionary<string, object>> apiRef, string reason)
		{
			onErrorGUI(apiRef, reason, callBackFunct);
		};

		api.Body = new Dictionary<string, object>()
		{
			{ "user_monster_id", userMonsterId }
		};

		api.Request();
	}

	/// <summary>
	/// Sends an empty body, so there is no argument for onComplete to pass back.
	/// </summary>
	public static void Search(Action<Dictionary<string, object>, Action<RentalService.RentalServiceResult>> onComplete, Action<APIBase<Dictionary<string, object>>, string, Action<RentalService.RentalServiceResult>> onErrorGUI, Action<RentalService.RentalServiceResult> callBackFunct)
	{
		APIRentalSearch api = new APIRentalSearch();
		api.OnComplete = delegate (Dictionary<string, object> body) 
		{
			onComplete(body, callBackFunct);
		};

		api.OnErrorGUI = delegate(APIBase<Dictionary<string, object>> apiRef, string reason)
		{
			onErrorGUI(apiRef, reason, callBackFunct);
		};

		api.Body = new Dictionary<string, object>();
		api.Request();
	}

	/// <summary>
	/// Sends session_id, and onComplete gets it back for its error message.
	/// </summary>
	public static void Select(string sessionId, Action<string, Dictionary<string, object>, Action<RentalService.RentalServiceResult>> onComplete, Action<APIBase<Dictionary<string, object>>, string,	Action<RentalService.RentalServiceResult>> onErrorGUI, Action<RentalService.RentalServiceResult> callBackFunct)
	{
		APIRentalSelect api = new APIRentalSelect();
		api.OnComplete = delegate (Dictionary<string, object> body) 
		{
			onComplete(sessionId, body, callBackFunct);
		};

		api.OnErrorGUI = delegate(APIBase<Dictionary<string, object>> apiRef, string reason)
		{
			onErrorGUI(apiRef, reason, callBackFunct);
		};

		api.Body = new Dictionary<string, object>()
		{
			{ "session_id", sessionId }
		};
		api.Request();
	}

	/// <summary>
	/// The action goes into the body as its enum name, for example "ACCEPT_RENT"; only sessionId is
	/// passed back to onComplete.
	/// </summary>
	public static void Accept(string sessionId, RentalService.AcceptActionEnum action, Action<string, Dictionary<string, object>, Action<RentalService.RentalServiceResult>> onComplete, Action<APIBase<Dictionary<string, object>>, string, Action<RentalService.RentalServiceResult>> onErrorGUI, Action<RentalService.RentalServiceResult> callBackFunct)
	{
		APIRentalAccept api = new APIRentalAccept();
		api.OnComplete = delegate (Dictionary<string, object> body) 
		{
			onComplete(sessionId, body, callBackFunct);
		};

		api.OnErrorGUI = delegate(APIBase<Dictionary<string, object>> apiRef, string reason)
		{
			onErrorGUI(apiRef, reason, callBackFunct);
		};

		api.Body = new Dictionary<string, object>()
		{
			{ "session_id", sessionId },
			{ "action", action.ToString() }
		};
		api.Request();
	}

	/// <summary>
	/// Sends session_id only, and passes it back to onComplete.
	/// </summary>
	public static void Cancel(string sessionId, Action<string, Dictionary<string, object>, Action<RentalService.RentalServiceResult>> onComplete, Action<APIBase<Dictionary<string, object>>, string, Action<RentalService.RentalServiceResult>> onErrorGUI, Action<RentalService.RentalServiceResult> callBackFunct)
	{
		APIRentalCancel api = new APIRentalCancel();
		api.OnComplete = delegate (Dictionary<string, object> body) 
		{
			onComplete(sessionId, body, callBackFunct);
		};

		api.OnErrorGUI = delegate(APIBase<Dictionary<string, object>> apiRef, string reason)
		{
			onErrorGUI(apiRef, reason, callBackFunct);
		};

		api.Body = new Dictionary<string, object>()
		{
			{ "session_id", sessionId }
		};
		api.Request();
	}

	/// <summary>
	/// Only session_id is sent. isOwner travels in the closure to onComplete and never reaches the
	/// server.
	/// </summary>
	public static void Get(string sessionId, bool isOwner, Action<string, bool, Dictionary<string, object>, Action<RentalService.RentalServiceResult>> onComplete, Action<APIBase<Dictionary<string, object>>, string, Action<RentalService.RentalServiceResult>> onErrorGUI, Action<RentalService.RentalServiceResult> callBackFunct)
	{
		APIRentalGet api = new APIRentalGet();
		api.OnComplete = delegate (Dictionary<string, object> body) 
		{
			onComplete(sessionId, isOwner, body, callBackFunct);
		};

		api.OnErrorGUI = delegate(APIBase<Dictionary<string, object>> apiRef, string reason)
		{
			onErrorGUI(apiRef, reason, callBackFunct);
		};

		api.Body = new Dictionary<string, object>()
		{
			{ "session_id", sessionId }
		};
		api.Request();
	}

	/// <summary>
	/// rental_data is sent as given. For example, ReleaseHost passes an empty string and
	/// ReturnRental passes the serialized UserRental. Both values are passed back to onComplete.
	/// </summary>
	public static void Release(string sessionId, string rentalData, Action<string, string, Dictionary<string, object>, Action<RentalService.RentalServiceResult>> onComplete, Action<APIBase<Dictionary<string, object>>, string, Action<RentalService.RentalServiceResult>> onErrorGUI, Action<RentalService.RentalServiceResult> callBackFunct)
	{
		APIRentalRelease api = new APIRentalRelease();
		api.OnComplete = delegate (Dictionary<string, object> body) 
		{
			onComplete(sessionId, rentalData, body, callBackFunct);
		};

		api.OnErrorGUI = delegate(APIBase<Dictionary<string, object>> apiRef, string reason)
		{
			onErrorGUI(apiRef, reason, callBackFunct);
		};

		api.Body = new Dictionary<string, object>()
		{
			{ "session_id", sessionId },
			{ "rental_data", rentalData }
		};
		api.Request();
	}

	/// <summary>
	/// Both session_id and user_status are sent, and both are passed back so the handler can pick
	/// the side to finish.
	/// </summary>
	public static void GetTransaction(string sessionId, string userStatus, Action<string, string, Dictionary<string, object>, Action<RentalService.RentalServiceResult>> onComplete, Action<APIBase<Dictionary<string, object>>, string, Action<RentalService.RentalServiceResult>> onErrorGUI, Action<RentalService.RentalServiceResult> callBackFunct)
	{
		APIRentalTransaction api = new APIRentalTransaction();
		api.OnComplete = delegate (Dictionary<string, object> body) 
		{
			onComplete(sessionId, userStatus, body, callBackFunct);
		};

		api.OnErrorGUI = delegate(APIBase<Dictionary<string, object>> apiRef, string reason)
		{
			onErrorGUI(apiRef, reason, callBackFunct);
		};

		api.Body = new Dictionary<string, object>()
		{
			{ "session_id", sessionId },
			{ "user_status", userStatus }
		};
		api.Request();
	}

	/// <summary>
	/// The whole body comes from rewardFromQuest.ToDict(), and the same object is passed back to
	/// onComplete for its error message.
	/// </summary>
	public static void SetRewardFromQuest(UserRentalService.RewardFromQuest rewardFromQuest, Action<UserRentalService.RewardFromQuest, Dictionary<string, object>, Action<RentalService.RentalServiceResult>> onComplete, Action<APIBase<Dictionary<string, object>>, string, Action<RentalService.RentalServiceResult>> onErrorGUI, Action<RentalService.RentalServiceResult> callBackFunct)
	{
		APISetRewardFromQuest api = new APISetRewardFromQuest();
		api.OnComplete = delegate (Dictionary<string, object> body) 
		{
			onComplete(rewardFromQuest, body, callBackFunct);
		};

		api.OnErrorGUI = delegate(APIBase<Dictionary<string, object>> apiRef, string reason)
		{
			onErrorGUI(apiRef, reason, callBackFunct);
		};

		api.Body = rewardFromQuest.ToDict();
		api.Request();
	}
}
