/*
 * A coroutine that posts an encrypted empty JSON body to the rental sync endpoint, decrypts the
 * reply and hands it to UserDataDownloader.ParseUserData. It loops until a parse succeeds or the
 * error handler stops it. Failed requests are counted. When the count reaches MAX_RETRY, the
 * caller's error GUI is shown and the loop waits until the supplied resume action clears the
 * block.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

public class RentalDataServer
{
	/// <summary>
	/// Cleared whenever a sync response is decrypted. RentalService.CheckDataRental only starts a
	/// sync while this is true.
	/// </summary>
	public static bool isRentalTransaction = false;
	public const int MAX_RETRY = 2;

	/// <summary>
	/// A static loop flag shared by every running Sync. It is reset to true when a Sync starts and
	/// set to false by success or a handled error code.
	/// </summary>
	public static bool retry = true;

	public static IEnumerator Sync(Action onComplete, Action<Action, Error> onErrorGUI)
	{
		GameObject go = new GameObject();
		go.name = "DownloadRentalDataAPIObject";

		HTTPRequest com = go.AddComponent<HTTPRequest>();

		retry = true;
		bool guiError = false;
		int countRetry = 0;

		string contentToParse = string.Empty;

		// Passed to onErrorGUI. Calling it releases the wait loop below and restarts the retry
		// count.
		Action resume = delegate() {
			guiError = false;
			countRetry = 0;
		};

		Action<Error, string> errorCallback = delegate(Error errorAPI, string errorString)
		{
			Logger.Log("UserDataDownloader Error in calling api reason " + errorAPI + ", " + errorString);
			// When HandleErrorCode reports the code as handled, the loop ends without calling
			// onComplete.
			if(SceneManager.Instance.HandleErrorCode((int)errorAPI, null, errorString))
			{
				guiError = false;
				retry = false;
			}
			else
			{
				++countRetry;
				// With MAX_RETRY 2, the first failure retries at once and the second opens the
				// error GUI.
				if(countRetry >= MAX_RETRY)
				{
					guiError = true;
					onErrorGUI(resume, errorAPI);
				}
			}
		};

		Action<string> successCallback = delegate(string content)
		{
			contentToParse = SecurityService.DecryptStringFromBase64(content);
			Logger.Log("Decrypt API: " + contentToParse);
			isRentalTransaction = false;
		};

		while(retry)
		{

			string url = SettingHelper.SyncRentalData();
			
			string body = "{}";
			Dictionary<string, string> head = HeaderHelper.AfterLogin();

			body = SecurityService.EncryptStringToBase64(body);
			Logger.Log("Encrypt API: " + body);

			yield return com.StartCoroutine(com.WWWPOST(url, body, head, successCallback, errorCallback));

			// Empty content means the request failed, so parsing is skipped. The parse callback
			// resets contentToParse, so a failed parse is followed by a fresh request.
			if(!string.IsNullOrEmpty(contentToParse))
			{
				yield return com.StartCoroutine(UserDataDownloader.ParseUserData(contentToParse, delegate(bool success) {
					contentToParse = null;

					if(success)
					{
						retry = false;

						GameObject.Destroy(go);
						onComplete();
					}
				}));
			}

			// Holds the loop while the error GUI is open, until resume clears guiError.
			while(guiError)
			{
				yield return null;
			}
		}

		com.DestroyWhenDone();
	}
}
