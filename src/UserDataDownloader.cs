using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using AppData;

/// <summary>
/// Downloads the player's data from the server and stores it in the user tables. A reply carries,
/// like the master sync, a "data" list of records {"type": user model name, "action", "id",
/// "data": record}; DELETE removes the record, any other action stores it.
/// Records read from the server are stored as they are and not queued for upload again.
/// </summary>
public class UserDataDownloader
{
	public const int MAX_RETRY = 2;

	private static readonly MethodInfo storeMethod = typeof(UserDataDownloader).GetMethod("StoreRecord", BindingFlags.NonPublic | BindingFlags.Static);

	/// <summary>
	/// Calls download_user_data until it succeeds, then stores the reply; after MAX_RETRY failures
	/// in a row onErrorGUI gets a resume action that starts the next round.
	/// </summary>
	public static IEnumerator FetchData(Action onComplete, Action<Action, Error> onErrorGUI)
	{
		return Download(SettingHelper.DownloadUserDataApi(), "{}", onComplete, onErrorGUI);
	}

	/// <summary>
	/// Restores the data a new player starts with (after a tutorial reset): the server's initial
	/// user data is downloaded and stored. The callback gets whether that worked.
	/// </summary>
	public static IEnumerator RevertToInitData(Action<bool> onComplete)
	{
		bool success = false;
		string body = MiniJSON.Json.Serialize(new Dictionary<string, object>() { { "is_init_data", true } });
		yield return Loom.Current.StartCoroutine(Download(SettingHelper.DownloadUserDataApi(), body, () => { success = true; }, (resume, error) =>
		{
			success = false;
			resume();
		}, 1));
		if (onComplete != null)
		{
			onComplete(success);
		}
	}

	private static IEnumerator Download(string url, string param, Action onComplete, Action<Action, Error> onErrorGUI, int maxRound = int.MaxValue)
	{
		GameObject go = new GameObject();
		go.name = "DownloadUserDataAPIObject";
		HTTPRequest com = go.AddComponent<HTTPRequest>();

		bool retry = true;
		bool guiError = false;
		int countRetry = 0;
		int round = 0;
		string contentToParse = null;

		Action resume = delegate()
		{
			guiError = false;
			countRetry = 0;
		};

		Action<Error, string> errorCallback = delegate(Error errorAPI, string errorString)
		{
			Logger.Log("UserDataDownloader Error in calling api reason " + errorAPI + ", " + errorString);
			if (SceneManager.Instance.HandleErrorCode((int)errorAPI, null, errorString))
			{
				guiError = false;
				retry = false;
			}
			else
			{
				++countRetry;
				if (countRetry >= MAX_RETRY)
				{
					guiError = true;
					if (onErrorGUI != null)
					{
						onErrorGUI(resume, errorAPI);
					}
				}
			}
		};

		Action<string> successCallback = delegate(string content)
		{
			contentToParse = SecurityService.DecryptStringFromBase64(content);
		};

		while (retry && round < maxRound)
		{
			round++;
			string body = SecurityService.EncryptStringToBase64(param);
			yield return com.StartCoroutine(com.WWWPOST(url, body, HeaderHelper.AfterLogin(), successCallback, errorCallback));

			if (!string.IsNullOrEmpty(contentToParse))
			{
				string content = contentToParse;
				contentToParse = null;
				yield return com.StartCoroutine(ParseUserData(content, delegate(bool success)
				{
					if (success)
					{
						retry = false;
						if (onComplete != null)
						{
							onComplete();
						}
					}
				}));
			}

			while (guiError)
			{
				yield return null;
			}
		}

		com.DestroyWhenDone();
	}

	/// <summary>
	/// Stores the records of one reply (the whole envelope, or its body) in one transaction of the
	/// user database. The callback gets false when the reply is not a success or a record fails.
	/// </summary>
	public static IEnumerator ParseUserData(string content, Action<bool> onComplete)
	{
		bool success = false;
		Dictionary<string, object> response = MiniJSON.Json.Deserialize(content) as Dictionary<string, object>;
		if (response != null)
		{
			int status = JsonParser.GetInt(response, "status", 0);
			if (status / 100 == 2 || status == 0)
			{
				Dictionary<string, object> body = JsonParser.GetDict(response, "body", null) ?? response;
				SceneManager.Instance.HandleResponse(body);
				success = StoreAll(JsonParser.GetListDict(body, "data", null));
			}
			else if (!SceneManager.Instance.HandleErrorCode(status, response, null))
			{
				SceneManager.Instance.IsUnHandleError(status, response);
			}
		}
		yield return null;
		if (onComplete != null)
		{
			onComplete(success);
		}
	}

	private static bool StoreAll(List<object> data)
	{
		if (data == null)
		{
			return true;
		}
		StorageHelper.Begin(true);
		try
		{
			foreach (object entry in data)
			{
				Dictionary<string, object> record = entry as Dictionary<string, object>;
				if (record == null)
				{
					continue;
				}
				string type = JsonParser.GetString(record, "type", string.Empty);
				UserModelEnum model = JsonParser.ParseEnumDefault<UserModelEnum>(type);
				BaseCRUD crud = model == UserModelEnum.NONE ? null : CRUDFactory.GetCRUDByModel(model);
				if (crud == null)
				{
					Logger.Log("UserDataDownloader: no table for model " + type);
					continue;
				}
				Dictionary<string, object> recordData = JsonParser.GetDict(record, "data", null);
				string id = JsonParser.GetString(record, "id", null);
				if (string.IsNullOrEmpty(id))
				{
					id = JsonParser.GetString(recordData, "id", null);
				}
				ActionTypeEnum action = JsonParser.ParseEnumDefault<ActionTypeEnum>(JsonParser.GetString(record, "action", "INSERT"));
				Type modelType = crud.GetType();
				while (modelType != null && !(modelType.IsGenericType && modelType.GetGenericTypeDefinition() == typeof(CRUD<>)))
				{
					modelType = modelType.BaseType;
				}
				if (modelType == null || string.IsNullOrEmpty(id))
				{
					continue;
				}
				storeMethod.MakeGenericMethod(modelType.GetGenericArguments()[0]).Invoke(null, new object[] { crud, id, action, recordData });
				// A lease the server ended (given back, or its time ran out) whose reward the player has not had
				// is ended on this side by the rental service: the gift, the return-complete reward record, RELEASE.
				if (model == UserModelEnum.UserLease && action != ActionTypeEnum.DELETE && !JsonParser.GetBool(recordData, "is_reward", false)
					&& JsonParser.GetString(recordData, "status_type", string.Empty) == UserRentalStatusEnum.RELEASE.ToString())
				{
					SF.Get<RentalService>().SynRelease(recordData, result => { });
				}
			}
			StorageHelper.Commit(true);
			return true;
		}
		catch (Exception e)
		{
			StorageHelper.Rollback(true);
			Logger.Log("UserDataDownloader parse error: " + e);
			return false;
		}
	}

	private static void StoreRecord<T>(CRUD<T> crud, string id, ActionTypeEnum action, Dictionary<string, object> data) where T : class, JsonSerializer, new()
	{
		if (action == ActionTypeEnum.DELETE)
		{
			crud.GetDict().Remove(id);
			StorageManager.DeleteResource(crud.GetTableName(), id, true);
			return;
		}
		T item = new T();
		item.Deserialize(data);
		crud.InsertByDrawData(id, data, item);
	}
}
