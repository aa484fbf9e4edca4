using System;
using System.Collections;
using System.Collections.Generic;
using AppData;

/// <summary>
/// Uploads the player's changes to the server. Every change of a user record is queued by its store
/// as a DataSync entry; this service sends the queued entries (each with the record's current data)
/// to sync_user_data in batches and removes the entries the server accepted. Background uploads run
/// one at a time; InvokeIfNeededSynchronous waits until the queue is empty.
/// </summary>
public class UserDataSyncService
{
	public enum BackupDataResult
	{
		BACKUP_SUCCESS,
		BACKUP_ALREADY
	}

	private const int MAX_BATCH = 200;

	private static bool isUploading = false;

	/// <summary>
	/// The logic that made the last changes; sent with the next upload.
	/// </summary>
	private static DataLogicType lastLogicType = DataLogicType.NONE;

	public static bool IsInSynchronousProcess { get; private set; }

	private static CRUD<DataSync> SyncCrud
	{
		get { return CRUDFactory.GetCRUDByModel<DataSync>(); }
	}

	public static int CountPending()
	{
		return SyncCrud.Count();
	}

	/// <summary>
	/// Called after a piece of game logic changed user data: the changes go up in the background.
	/// </summary>
	public static void SyncForLogic(DataLogicType type)
	{
		lastLogicType = type;
		InvokeIfNeeded(null);
	}

	/// <summary>
	/// Starts a background upload when changes are queued and the player is logged in; onComplete
	/// runs when the upload is over (at once when there is nothing to do).
	/// </summary>
	public static void InvokeIfNeeded(Action onComplete = null)
	{
		if (isUploading || IsInSynchronousProcess || string.IsNullOrEmpty(HeaderHelper.Token) || CountPending() == 0)
		{
			if (onComplete != null)
			{
				onComplete();
			}
			return;
		}
		ThreadUtil.ForceRunMainThread(() =>
		{
			Loom.Current.StartCoroutine(Upload((ok, code) =>
			{
				if (onComplete != null)
				{
					onComplete();
				}
			}));
		});
	}

	/// <summary>
	/// True when nothing is waiting for upload, so a screen may open without a sync first.
	/// </summary>
	public static bool IsAcceptContinue()
	{
		return CountPending() == 0;
	}

	/// <summary>
	/// Uploads until the queue is empty. On a failure onSyncError gets the status code and an
	/// action that tries again.
	/// </summary>
	public static IEnumerator InvokeIfNeededSynchronous(Action onSyncCompleted, Action<int, Action> onSyncError)
	{
		IsInSynchronousProcess = true;
		while (isUploading)
		{
			yield return null;
		}
		while (CountPending() > 0)
		{
			bool done = false;
			bool success = false;
			int errorCode = 0;
			yield return Loom.Current.StartCoroutine(Upload((ok, code) =>
			{
				success = ok;
				errorCode = code;
				done = true;
			}));
			while (!done)
			{
				yield return null;
			}
			if (!success)
			{
				bool waitRetry = true;
				if (onSyncError != null)
				{
					onSyncError(errorCode, () => { waitRetry = false; });
				}
				else
				{
					waitRetry = false;
				}
				while (waitRetry)
				{
					yield return null;
				}
			}
		}
		IsInSynchronousProcess = false;
		if (onSyncCompleted != null)
		{
			onSyncCompleted();
		}
	}

	/// <summary>
	/// Sends one batch of queued entries; the callback gets whether it succeeded and the status
	/// code.
	/// </summary>
	private static IEnumerator Upload(Action<bool, int> onDone)
	{
		if (isUploading)
		{
			onDone(false, 0);
			yield break;
		}
		isUploading = true;
		List<DataSync> batch = SyncCrud.GetListAll();
		batch.Sort((a, b) => a.Time.CompareTo(b.Time));
		if (batch.Count > MAX_BATCH)
		{
			batch = batch.GetRange(0, MAX_BATCH);
		}
		var changes = new List<object>();
		foreach (DataSync entry in batch)
		{
			changes.Add(entry.ToDict());
		}

		bool done = false;
		bool success = false;
		int code = 0;
		var api = new APIUploadData();
		api.Body = new Dictionary<string, object>
		{
			{"data_sync", changes},
			{"logic_type", lastLogicType.ToString()},
			{"server_data_version", StorageManager.GetServerDataVersion()}
		};
		api.OnComplete = (lastSyncTime) =>
		{
			StorageHelper.Begin(true);
			foreach (DataSync entry in batch)
			{
				SyncCrud.Delete(entry.Id);
			}
			StorageHelper.Commit(true);
			Logger.Log("Sync user data done: " + batch.Count + ", last_sync_time: " + lastSyncTime);
			success = true;
			done = true;
		};
		api.OnErrorGUI = (apiBase, reason) =>
		{
			Logger.Log(string.Format("Sync user data error: {0}, {1}", apiBase.StatusCode, reason));
			code = apiBase.StatusCode;
			done = true;
		};
		api.Request();
		while (!done)
		{
			yield return null;
		}
		isUploading = false;
		onDone(success, code);
	}

	/// <summary>
	/// Sends a copy of all user tables to backup_data. With isForce the server keeps it even when
	/// it already holds a backup of the same data.
	/// </summary>
	public static IEnumerator BackupData(Action<BackupDataResult> onComplete, Action<int, Action> onError, bool isForce)
	{
		while (true)
		{
			var data = new Dictionary<string, object>();
			foreach (BaseCRUD crud in CRUDFactory.getAllUserCRUD())
			{
				if (crud.GetTableName() == UserModelEnum.DataSync.ToString() || crud.GetTableName() == UserModelEnum.ActionWriter.ToString())
				{
					continue;
				}
				data[crud.GetTableName()] = crud.ExportUserAll();
			}

			bool done = false;
			bool success = false;
			int code = 0;
			Dictionary<string, object> result = null;
			var api = new APIBackupData();
			api.Body = new Dictionary<string, object>
			{
				{"data", data},
				{"is_force", isForce}
			};
			api.OnComplete = (dict) =>
			{
				result = JsonParser.GetDict(dict, "body", null);
				success = true;
				done = true;
			};
			api.OnErrorGUI = (apiBase, reason) =>
			{
				code = apiBase.StatusCode;
				done = true;
			};
			api.Request();
			while (!done)
			{
				yield return null;
			}

			if (success)
			{
				if (onComplete != null)
				{
					onComplete(JsonParser.GetBool(result, "is_backup_already", false) ? BackupDataResult.BACKUP_ALREADY : BackupDataResult.BACKUP_SUCCESS);
				}
				yield break;
			}

			bool waitRetry = true;
			if (onError != null)
			{
				onError(code, () => { waitRetry = false; });
			}
			else
			{
				yield break;
			}
			while (waitRetry)
			{
				yield return null;
			}
		}
	}

	public static void LogNumberOfSync()
	{
		Logger.LogMe("Number of pending user data sync: " + CountPending());
	}
}
