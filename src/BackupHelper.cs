using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Backup of the account to a signed-in social account, and its restore on a new device.
/// Upload: backup_account with the social token and e-mail (the server keeps the synced user data
/// under that account). Restore: check_restore_status shows whose data it is (nickname, rank),
/// restore_account logs the device in as that account (its reply is a login reply), then the local
/// user data is cleared and downloaded again from the server.
/// </summary>
public static class BackupHelper
{
    /// <summary>
    /// Sends the backup request. onSuccess gets the reply body; onError the status code.
    /// </summary>
    public static void StartUploadBackup(string socialToken, string email, Action<Dictionary<string, object>> onSuccess,
        Action<int> onError, MonoBehaviour owner)
    {
        APIUploadUserDB api = new APIUploadUserDB(socialToken);
        api.Body.Add("email", email);
        // The reply carries nothing the callers read (APIUploadUserDB keeps no content); reaching
        // OnComplete is the success.
        api.OnComplete = (reply) =>
        {
            if (onSuccess != null) onSuccess(null);
        };
        api.OnErrorGUI = (apiRef, message) =>
        {
            if (onError != null) onError(apiRef.StatusCode);
        };
        api.Request();
    }

    /// <summary>
    /// Asks whose backup the customer id holds. onSuccess gets its nickname and rank; onError the
    /// status code and message.
    /// </summary>
    public static void ValidateBackup(string customerId, string socialToken, Action<string, int> onSuccess,
        Action<int, string> onError)
    {
        APIValidateBackup api = new APIValidateBackup(customerId, socialToken);
        api.OnComplete = (body) =>
        {
            if (body == null)
            {
                if (onError != null) onError(api.StatusCode, string.Empty);
                return;
            }
            if (onSuccess != null)
            {
                onSuccess(JsonParser.GetString(body, "nickname", string.Empty), JsonParser.GetInt(body, "rank", 0));
            }
        };
        api.OnErrorGUI = (apiRef, message) =>
        {
            if (onError != null) onError(apiRef.StatusCode, message);
        };
        api.Request();
    }

    /// <summary>
    /// Moves the account to this device. Ends when the server answered; onSuccess gets the reply
    /// body (a login reply), onError the status code and the server's message.
    /// </summary>
    public static IEnumerator VerifyRestored(string socialToken, string customerId, Action<Dictionary<string, object>> onSuccess,
        Action<int, string> onError)
    {
        bool wait = true;
        Dictionary<string, object> result = null;
        int errorCode = 0;
        string errorMessage = null;
        APIVerifyRestored api = new APIVerifyRestored(socialToken, customerId);
        api.OnComplete = (body) =>
        {
            result = body;
            if (body == null)
            {
                errorCode = api.StatusCode;
                errorMessage = string.Empty;
            }
            wait = false;
        };
        api.OnErrorGUI = (apiRef, message) =>
        {
            errorCode = apiRef.StatusCode;
            errorMessage = message;
            wait = false;
        };
        api.Request();
        while (wait)
        {
            yield return null;
        }
        if (result != null)
        {
            if (onSuccess != null) onSuccess(result);
        }
        else
        {
            if (onError != null) onError(errorCode, errorMessage);
        }
    }

    /// <summary>
    /// Replaces the local user data with the restored account's: clears it, then downloads it.
    /// </summary>
    public static void StartDownloadBackup(string customerId, string socialToken, Action onSuccess, Action<string> onError)
    {
        Loom.Current.StartCoroutine(DownloadBackup(customerId, onSuccess, onError));
    }

    private static IEnumerator DownloadBackup(string customerId, Action onSuccess, Action<string> onError)
    {
        bool failed = false;
        string error = null;
        StorageManager.ResetChangeDevice();
        yield return null;
        Action onComplete = () => { };
        Action<Action, Error> onFetchError = (resume, e) =>
        {
            failed = true;
            error = e.ToString();
        };
        IEnumerator fetch = UserDataDownloader.FetchData(onComplete, onFetchError);
        // Stepped here rather than waited as a whole, so a failure ends the wait without a resume.
        while (!failed)
        {
            bool more;
            try
            {
                more = fetch.MoveNext();
            }
            catch (Exception ex)
            {
                failed = true;
                error = ex.Message;
                break;
            }
            if (!more)
            {
                break;
            }
            yield return fetch.Current;
        }
        if (!failed && SF.Get<UserInfoService>().FindOne() == null)
        {
            failed = true;
            error = "no user data";
        }
        if (failed)
        {
            if (onError != null) onError(error);
        }
        else
        {
            // This device now plays as the restored account, as registration would have set it.
            UserAccountService account = SF.Get<UserAccountService>();
            account.Init();
            account.SetUserCode(customerId);
            if (onSuccess != null) onSuccess();
        }
    }
}
