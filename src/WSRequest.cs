/*
 * Sends an API call through MultiGuildService instead of HTTP by overriding WWWPOST, and reports
 * through the same success and error callbacks. A reply handler, an error handler and a per-frame
 * timeout loop race each other, and the shared _isResponseFinish flag lets only the first of them
 * report. The reply's status code picks the callback.
 */
using Guildprotobuf;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

internal class WSRequest : APIRequest
{
    /// <summary>
    /// Nothing here resets this flag, so an instance serves one request; the timeout loop polls it.
    /// </summary>
    private bool _isResponseFinish = false;

    public WSRequest()
    {
    }

    /// <summary>
    /// A null reply and any status code not defined in Error both map to Error.CONNECTION.
    /// </summary>
    public static Error ErrorCode(GuildApiResponseMessage dataResponse)
    {
        if (dataResponse == null)
        {
            return Error.CONNECTION;
        }
        else
        {
            if (Enum.IsDefined(typeof(Error), dataResponse.StatusCode))
            {
                return (Error)dataResponse.StatusCode;
            }
            else
            {
                return Error.CONNECTION;
            }
        }
    }


    public override IEnumerator WWWPOST(string url, string param,
        Dictionary<string, string> headers, Action<string> successCallback, Action<Error, string> errorCallback)
    {
		Logger.LogMe("WS URL" + url);

        Action<byte[]> onFinish = (responseBytes) =>
        {
            if (_isResponseFinish == false)
            {
                _isResponseFinish = true;

                // The raw bytes become a GuildApiResponseMessage. Its StatusCode picks the branch,
                // and its Data string is what the success callback gets.
                GuildApiResponseMessage dataResponse = GuildApiResponseMessage.Deserialize(responseBytes);

                if (dataResponse.StatusCode >= 400)
                {
                    Error errorCode = Error.None;
                    try
                    {
                        errorCode = (Error)dataResponse.StatusCode;
                    }
                    catch
                    {
                        errorCode = Error.UNKNOWN_EXCEPTION;
                    }

                    // Enum ToString gives the member name, or the digits for a code with no Error
                    // member, so 499 would become "499".
                    string message = errorCode.ToString();
                    errorCallback(errorCode, message);
                }
                else
                {
                    Logger.Log(string.Format("<color=green>WS {0}</color> :{1} -> {2}", url, param, dataResponse.Data));
                    successCallback(dataResponse.Data);
                }
            }
            DestroyWhenDone();
        };

        Action<Error> onError = (err) =>
        {
            if (_isResponseFinish == false)
            {
                _isResponseFinish = true;

                string message = err.ToString();
                Logger.Log(string.Format("WS Error <color=red>{0}</color> :{1} -> {2}", url, param, message));

                errorCallback(err, message);
            }
            DestroyWhenDone();
        };

        MultiGuildService._Instance.SendGuildApiRequestMessage(url, param, onFinish, onError);

        yield return StartCoroutine(HandleTimeout(errorCallback));
    }

    IEnumerator HandleTimeout(Action<Error, string> errorCallback)
    {
        float startTime = Time.time;
        // TimeOut is compared in Time.time seconds, which follow Unity's time scale.
        while (!_isResponseFinish)
        {
            if (Time.time - startTime > TimeOut)
            {
                // The flag is set before yielding, so a reply landing in the next frame is dropped
                // and only the timeout error is reported.
                _isResponseFinish = true;
                yield return null;
                errorCallback(Error.TIME_OUT, "Time out exception");
                yield break;
            }
            yield return null;
        }
        // After a normal finish, waits one more frame before DestroyWhenDone.
        yield return null;
        DestroyWhenDone();
    }
}
