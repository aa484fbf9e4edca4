/*
 * Uploads locally stored ActionWriter records to the server and deletes them once the upload
 * succeeds. AddEntry creates a persistent host GameObject with an AsyncComponent on its first
 * call, then calls TriggerSync. TriggerSync starts the Sync coroutine whenever records exist and
 * starts it again after each pass while records remain. Sync reads every record through
 * ThreadUtil.ForceRun, sends them with APIUploadActionLog and checks a done flag once per frame.
 * The static isSyncing flag keeps passes from overlapping, and _retry counts failed uploads.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class ActionLogSyncService
{
	private const int MAX_ACTION = 10;
	private static GameObject hostObject = null;
	private static AsyncComponent asyncComponent;
	private const long TTL = 604800L;
	private const long lastTime = 0L;
	private const int TRIGGER_ACTION = 3;
	private const float MAX_TIME = 20.0f;

	private static bool isSyncing = false;

	private const int MAX_RETRY = 2;
	private static int _retry = 0;

	public static void AddEntry(ActionWriter action)
	{
		// Each new entry resets the failure count, so a sync that stopped after errors is tried
		// again.
		_retry = 0;
		if (hostObject == null)
		{
			hostObject = new GameObject("~ActionLogSyncService");
			MonoBehaviour.DontDestroyOnLoad(hostObject);
			asyncComponent = hostObject.AddComponent<AsyncComponent>();
			asyncComponent.mainAction = () =>
			{
				asyncComponent.StartCoroutine(Sync(() =>
				{
					asyncComponent.completeAction();
				}));
			};
		}

		TriggerSync();
	}

	private static void TriggerSync()
	{
		// With no token nothing is scheduled, and the records stay stored until a later AddEntry
		// call.
		if (string.IsNullOrEmpty(HeaderHelper.Token))
		{
			Logger.Log("Pending log, waiting for get token!");
			return;
		}
		long countAll = CRUDFactory.GetCRUDByModel<ActionWriter>().GetListAll().Count;
		if (countAll > 0)
		{
			// The callback counts the records again after the pass, so records added during an
			// upload are sent by the next TriggerSync call.
			asyncComponent.StartCoroutine(Sync(() =>
			{
				countAll = CRUDFactory.GetCRUDByModel<ActionWriter>().GetListAll().Count;
				if (countAll > 0)
				{
					TriggerSync();
				}
			}));
		}
	}

	private static IEnumerator Sync(Action onComplete)
	{
		Logger.Log("SessionId: " + (string.IsNullOrEmpty(HeaderHelper.SessionId) ? "empty" : "set"));
		// With MAX_RETRY = 2, the third failure makes _retry 3, and every later pass stops here.
		// onComplete is not called in that case, so the TriggerSync chain ends.
		if (string.IsNullOrEmpty(HeaderHelper.Token) || string.IsNullOrEmpty(HeaderHelper.SessionId) || _retry > MAX_RETRY)
		{
			Logger.Log("Cancel call action log");
			yield break;
		}
		Logger.Log("SyncLog");
		// If a pass is already running, this one ends without calling onComplete, and the running
		// pass's callback checks the store again.
		if (!isSyncing)
		{
			isSyncing = true;

			bool done = false;
			Dictionary<string, object> body = null;
			List<ActionWriter> actions = null;
			CRUD<ActionWriter> actionCrud = CRUDFactory.GetCRUDByModel<ActionWriter>();

			ThreadUtil.ForceRun(() =>
			{
				actions = actionCrud.GetListAll();

				var objs = new List<object>();
				foreach (var action in actions)
				{
					objs.Add(action.ToDict());
				}

				body = new Dictionary<string, object>
				{
					{"actions", objs}
				};
			}, () =>
			{
				// Every branch must set done, or the wait loop below never exits.
				if (actions != null && actions.Count > 0)
				{
					var api = new APIUploadActionLog();
					api.OnComplete = (res) =>
					{
						Logger.LogMe("START SYNC ACTION LOG time: " + body.ToString());
						// Only this batch's records are deleted, between Begin and Commit, so
						// entries written in the meantime stay stored.
						ThreadUtil.Run(() =>
						{
							StorageHelper.Begin();
							foreach (var action in actions)
							{
								actionCrud.Delete(action);
							}
							StorageHelper.Commit();
							Logger.LogMe("END SYNC ACTION LOG time: " + body.ToString());
						}, () =>
						{
							done = true;
						});
					};
					api.OnErrorGUI = (apiBase, reason) =>
					{
						Logger.LogMe(string.Format("SYNC ERROR! apiRef: {0}, reason: {1}", apiBase.ToString(), reason.ToString()));
						// The records are not deleted, so a later pass sends them again.
						_retry++;
						done = true;
					};
					api.Body = body;
					api.Request();
				}
				else
				{
					done = true;
				}
			});

			while (!done)
			{
				yield return null;
			}

			isSyncing = false;
			onComplete();
		}
		yield return null;
	}
}

/// <summary>
/// Update runs mainAction when isStarted is set and no earlier run is still processing.
/// completeAction clears isProcessing so the next run can start.
/// </summary>
public class AsyncComponent : MonoBehaviour
{
	public Action mainAction;
	public bool isStarted = false;
	public bool isProcessing = false;
	public Action completeAction;

	private void Start()
	{
		isProcessing = false;
		completeAction = () =>
		{
			isProcessing = false;
		};
	}

	private void Update()
	{
		if (isStarted && !isProcessing && mainAction != null)
		{
			isProcessing = true;
			mainAction();
		}
	}
}
