using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// Brings the user tables up to date with the changes the server made (gifts, friends, commands
/// ...), segment by segment, like the master sync: each request sends the last server data version
/// stored (StorageManager.GetServerDataVersion) and each reply carries the records of the next
/// segment ("data", "data_total", "next_segment", "end_of_data"), which UserDataDownloader
/// stores. The stored version moves to next_segment after each segment.
/// </summary>
public class ServerDataService
{
	public const int MAX_RETRY = 2;

	private static bool isSyncing = false;

	public static IEnumerator Sync(Action onComplete, Action<Action, Error> onErrorGUI, Action<long, long, int, int> onUpdate)
	{
		if (isSyncing || string.IsNullOrEmpty(HeaderHelper.Token))
		{
			yield break;
		}
		isSyncing = true;

		GameObject go = new GameObject();
		go.name = "ServerDataAPIObject";
		HTTPRequest com = go.AddComponent<HTTPRequest>();

		bool retry = true;
		bool guiError = false;
		int countRetry = 0;
		int segmentNo = 0;
		long itemCount = 0;
		Dictionary<string, object> body = null;

		Action resume = delegate()
		{
			guiError = false;
			countRetry = 0;
		};

		Action<Error, string> errorCallback = delegate(Error errorAPI, string errorString)
		{
			Logger.Log("ServerDataService Error in calling api reason " + errorAPI + ", " + errorString);
			if (SceneManager.Instance.HandleErrorCode((int)errorAPI, null, errorString))
			{
				retry = false;
				return;
			}
			++countRetry;
			if (countRetry >= MAX_RETRY)
			{
				guiError = true;
				if (onErrorGUI != null)
				{
					onErrorGUI(resume, errorAPI);
				}
			}
		};

		Action<string> successCallback = delegate(string content)
		{
			content = SecurityService.DecryptStringFromBase64(content);
			Dictionary<string, object> tmp = MiniJSON.Json.Deserialize(content) as Dictionary<string, object>;
			int status = JsonParser.GetInt(tmp, "status", 0);
			if (status / 100 == 2 || status == 0)
			{
				body = JsonParser.GetDict(tmp, "body", null);
				SceneManager.Instance.HandleResponse(body);
			}
			else if (SceneManager.Instance.HandleErrorCode(status, tmp, null))
			{
				retry = false;
			}
			else
			{
				SceneManager.Instance.IsUnHandleError(status, tmp);
			}
		};

		while (retry)
		{
			long version = StorageManager.GetServerDataVersion();
			string param = MiniJSON.Json.Serialize(new Dictionary<string, object>()
			{
				{"segment_key", version}
			});
			param = SecurityService.EncryptStringToBase64(param);
			yield return com.StartCoroutine(com.WWWPOST(SettingHelper.SyncServerData(), param, HeaderHelper.AfterLogin(), successCallback, errorCallback));

			if (body != null)
			{
				Dictionary<string, object> segment = body;
				body = null;
				List<object> data = JsonParser.GetListDict(segment, "data", null);
				long dataTotal = JsonParser.GetLong(segment, "data_total", 0);
				long nextSegment = JsonParser.GetLong(segment, "next_segment", version);
				bool endOfData = JsonParser.GetBool(segment, "end_of_data", true);
				bool stored = false;
				yield return com.StartCoroutine(UserDataDownloader.ParseUserData(MiniJSON.Json.Serialize(segment), (ok) => { stored = ok; }));
				if (stored)
				{
					segmentNo++;
					itemCount += data != null ? data.Count : 0;
					StorageManager.SetServerDataVersion(nextSegment);
					if (onUpdate != null)
					{
						onUpdate(itemCount, dataTotal, segmentNo, endOfData ? segmentNo : segmentNo + 1);
					}
					// A server that does not move the version on has nothing more to send.
					if (endOfData || nextSegment == version)
					{
						retry = false;
						if (onComplete != null)
						{
							onComplete();
						}
					}
				}
				else
				{
					guiError = true;
					if (onErrorGUI != null)
					{
						onErrorGUI(resume, Error.INVALID_DATA);
					}
				}
			}

			while (guiError)
			{
				yield return null;
			}
		}

		com.DestroyWhenDone();
		isSyncing = false;
	}

	/// <summary>
	/// Drops the server command records already carried out, so the table does not grow.
	/// </summary>
	public static void GarbageCollectionCommand()
	{
		CRUD<AppData.UserCommandStatus> crud = CRUDFactory.GetCRUDByModel<AppData.UserCommandStatus>();
		List<string> done = new List<string>();
		foreach (AppData.UserCommandStatus status in crud.GetListAll())
		{
			if (status.IsSuccess)
			{
				done.Add(status.GetId());
			}
		}
		if (done.Count > 0)
		{
			crud.DeleteList(done);
		}
	}
}
