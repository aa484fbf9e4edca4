/*
 * Fetches game settings from the startup endpoint before login and retries until a response is
 * accepted. A temporary GameObject carries the HTTPRequest component, which posts the encrypted
 * device id and a request id. The success and error callbacks share the retry, guiError and
 * countRetry flags with the loop at the end. A first error that SceneManager does not handle is
 * re-sent at once. A second one raises onErrorGUI and pauses the loop until the resume action it
 * receives clears the pause.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using MiniJSON;
using AppData;

public class GameSettingService
{

    public static IEnumerator FetchDataFromServer(Action onComplete, Action<Action, Error, string> onErrorGUI)
    {
        Logger.LogMe("GameSettingService FetchDataFromServer");
        var goAPI = new GameObject();
        goAPI.name = "APIGameSetting";
        var com = goAPI.AddComponent<HTTPRequest>();
        bool guiError = false;
        int countRetry = 0;
        bool retry = true;
        var api_id = GuidService.GetGUID();

        // Resume clears the pause and restarts the count, which allows two more tries before
        // onErrorGUI is raised again.
        Action resume = () =>
        {
            guiError = false;
            countRetry = 0;
        };

        Action<Error, string> errorCallback = (Error errorAPI, string errorString) =>
        {

            // When SceneManager handles the error code itself, the loop pauses without counting a
            // retry or calling onErrorGUI.
            if (SceneManager.Instance.HandleErrorCode((int)errorAPI, null, errorString))
            {
                guiError = true;
            }
            else
            {
                countRetry++;
                if (countRetry >= 2)
                {
                    guiError = true;
                    onErrorGUI(resume, errorAPI, errorString);
                }
            }
        };

        Action<string> successCallback = (string content) =>
        {

            // Decrypt content from API
            content = SecurityService.DecryptStringFromBase64(content);
            Logger.Log("Decrypt API: " + content);

            var contentDict = Json.Deserialize(content) as Dictionary<string, object>;
            var status = JsonParser.GetInt(contentDict, "status", 0);

            // Accepted statuses are any 2xx (for example 204 / 100 == 2), 0 (which also covers a
            // missing status) and FORCE_UPDATE_APP. Anything else goes to error handling.
            if ((status / 100 == 2) || (status == 0) || (status == (int)Error.FORCE_UPDATE_APP))
            {
                var body = JsonParser.GetDict(contentDict, "body");

                // Handle response that involve sysNoti
                if (SceneManager.Instance.HandleResponse(body, api_id))
                {

                    GameSetting.ParseObject(body);

                    if (status == (int)Error.FORCE_UPDATE_APP)
                    {
						// special case, read from parameter
						var newVerion = new NewVersionInfo();
						newVerion.ParseObject(contentDict);
						GameSetting.NewVerion = newVerion;
                    }
                    else
                    {
                        // NewVerion is cleared on normal statuses, so force-update info from an
                        // earlier response does not remain.
                        GameSetting.NewVerion = null;
                    }
                    // Clearing retry ends the loop once the current post returns.
                    retry = false;
                    onComplete();
                }
                else
                {
                    // A body that HandleResponse rejects for this api_id is treated as invalid
                    // data and counts toward the retries.
                    errorCallback(Error.INVALID_DATA,"api_id error");
                }
            }
            else
            {
                if (!SceneManager.Instance.HandleErrorCode(status, contentDict, null))
                {
                    // If IsUnHandleError takes the error, the invalid-data error is raised only
                    // later through its callback. Otherwise it is raised right away below.
                    if (SceneManager.Instance.IsUnHandleError(status, contentDict, new BaseContext.Callback((object[] callBack) =>
                    {
                        errorCallback(Error.INVALID_DATA, string.Empty);
                    })))
                    {
                        return;
                    }
                    errorCallback(Error.INVALID_DATA, string.Empty);
                }
            }
        };

        string paramStr = Json.Serialize(new Dictionary<string, object> {
            { "device_id", UserDataManager.Instance.GetDeviceId() },
            { "api_id", api_id }
        });

        // Encrypt param send to API
        string paramStrSend = paramStr;

        var url = SettingHelper.StartupApi();

        while (retry)
        {
            // The parameters are encrypted again on each attempt.
            paramStrSend = SecurityService.EncryptStringToBase64(paramStr);
            Logger.Log("Game setting encrypt " + paramStrSend);
            Logger.LogMe("While Retry");
            // call batch
            yield return com.StartCoroutine(com.WWWPOST(url, paramStrSend, HeaderHelper.BeforeLogin(), successCallback, errorCallback));

            // While guiError is set, the coroutine waits one frame at a time instead of posting
            // again.
            while (guiError)
            {
                yield return null;
            }
        }

        com.DestroyWhenDone();
    }
}
