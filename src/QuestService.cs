/*
 * Wraps the quest and stage history API calls. Each method creates an API object, sets OnComplete
 * and OnErrorGUI, fills a body and sends it. The getters do not parse responses. They pass the raw
 * body, together with caller context such as helper lists, stage ids and counts, to an onComplete
 * handler, and that handler is handed the final callBack. GetVenturer and the three history
 * getters send through ThreadUtil.ForceRunMainThread. The insert and clear calls send directly and
 * ignore their results.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using AppData;

public static class QuestService
{
	/// <summary>
	/// The response body goes to onComplete unchanged. onError is optional; when it is given it
	/// receives the API status code and the reason text.
	/// </summary>
	public static void GetVenturer(int numVenturer, Action<Dictionary<string, object>> onComplete, Action<int, string> onError = null)
	{
		APIVenturer api = new APIVenturer();
		api.OnComplete = delegate (Dictionary<string, object> body)
		{
			onComplete (body);
		};

		api.OnErrorGUI = delegate (APIBase<Dictionary<string, object>> apiRef, string reason)
		{
			if (onError != null)
			{
				onError(apiRef.StatusCode, reason);
			}
		};

		api.Body = new Dictionary<string, object>()
		{
			{ "num_venturer", numVenturer }
		};

		// The request is made inside ForceRunMainThread, so callers can start it from a non-main
		// thread.
		ThreadUtil.ForceRunMainThread(delegate () {
			api.Request();
		});
	}

	/// <summary>
	/// Fire and forget: both handlers are empty, so the caller gets no signal of success or
	/// failure.
	/// </summary>
	public static void CompleteStage(string userId, MasterAdminReward reward)
	{
		APIClearStage api = new APIClearStage();
		api.OnComplete = delegate (Dictionary<string, object> body)
		{

		};

		api.OnErrorGUI = delegate (APIBase<Dictionary<string, object>> apiRef, string reason)
		{

		};

		api.Body = new Dictionary<string, object>()
		{
			{ "user_id", userId },
			{ "reward", reward.Serialize() }
		};

		api.Request();
	}

	/// <summary>
	/// This method only carries lstHelper and callBack across the asynchronous call to onComplete.
	/// On an API error nothing is invoked, so callBack is not reached.
	/// </summary>
	public static void GetHistoryHelper(string stageConditionId, int numHistoryHelper, Action<Dictionary<string, object>, List<UserInfoCommon>, Action<List<UserInfoCommon>>> onComplete, List<UserInfoCommon> lstHelper, Action<List<UserInfoCommon>> callBack)
	{
		APIQuestHistory api = new APIQuestHistory();
		api.OnComplete = delegate (Dictionary<string, object> body)
		{
			onComplete(body, lstHelper, callBack);
		};

		api.OnErrorGUI = delegate (APIBase<Dictionary<string, object>> apiRef, string reason)
		{

		};

		api.Body = new Dictionary<string, object>()
		{
			{ "num", numHistoryHelper },
			{ "stage_condition_id", stageConditionId },
		};

		ThreadUtil.ForceRunMainThread(delegate () {
			api.Request();
		});
	}

	/// <summary>
	/// Fire and forget: the serialized helper info is stored against the stage condition, and the
	/// outcome is ignored.
	/// </summary>
	public static void InsertHistoryHelper(string stageConditionId, UserInfoCommon userInfo)
	{
		APIInsertQuestHistory api = new APIInsertQuestHistory();
		api.OnComplete = delegate (Dictionary<string, object> body)
		{

		};

		api.OnErrorGUI = delegate (APIBase<Dictionary<string, object>> apiRef, string reason)
		{

		};

		api.Body = new Dictionary<string, object>()
		{
			{ "user_info_common", userInfo.Serialize() },
			{ "stage_condition_id", stageConditionId }
		};

		api.Request();
	}

	/// <summary>
	/// Fire and forget: attributeType is placed in the body next to the serialized user info and
	/// the stage id.
	/// </summary>
	public static void InsertStageHistory(string stageId, UserInfoCommon userInfo, AttributeTypeEnum attributeType)
	{
		APIInsertStageHistory api = new APIInsertStageHistory();
		api.OnComplete = delegate (Dictionary<string, object> body)
		{

		};

		api.OnErrorGUI = delegate (APIBase<Dictionary<string, object>> apiRef, string reason)
		{

		};

		api.Body = new Dictionary<string, object>()
		{
			{ "user_info_common", userInfo.Serialize() },
			{ "stage_id", stageId },
			{ "attribute_type", attributeType }
		};

		api.Request();
	}

	/// <summary>
	/// Unlike the other getters, the error path also calls onComplete, with an empty dictionary.
	/// This means callBack still runs on failure, so the handler must cope with a body that has no
	/// data.
	/// </summary>
	public static void GetStageHistory(string stageId, int num, Action<Dictionary<string, object>, Action<List<UserInfoCommon>>, AttributeTypeEnum, int> onComplete, Action<List<UserInfoCommon>> callBack, AttributeTypeEnum attributeType)
	{
		APIStageHistory api = new APIStageHistory();
		api.OnComplete = delegate (Dictionary<string, object> body)
		{
			onComplete(body, callBack, attributeType, num);
		};

		api.OnErrorGUI = delegate (APIBase<Dictionary<string, object>> apiRef, string reason)
		{
			onComplete(new Dictionary<string, object>(), callBack, attributeType, num);
		};

		api.Body = new Dictionary<string, object>()
		{
			{ "num", num },
			{ "stage_id", stageId },
		};

		ThreadUtil.ForceRunMainThread(delegate () {
			api.Request();
		});
	}

	/// <summary>
	/// Uses the same APIQuestHistory endpoint as GetHistoryHelper. stageId is not sent in the
	/// request; it is only passed through to onComplete. On an API error nothing is called.
	/// </summary>
	public static void GetStageConditionHistory(string stageConditionId, string stageId, int num, Action<Dictionary<string, object>, string, int, Action<List<UserInfoCommon>>> onComplete, Action<List<UserInfoCommon>> callBack)
	{
		APIQuestHistory api = new APIQuestHistory();
		api.OnComplete = delegate (Dictionary<string, object> body)
		{
			onComplete(body, stageId, num, callBack);
		};

		api.OnErrorGUI = delegate (APIBase<Dictionary<string, object>> apiRef, string reason)
		{

		};

		api.Body = new Dictionary<string, object>()
		{
			{ "num", num },
			{ "stage_condition_id", stageConditionId },
		};

		ThreadUtil.ForceRunMainThread(delegate () {
			api.Request();
		});
	}
}
