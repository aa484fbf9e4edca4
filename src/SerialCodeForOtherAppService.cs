/*
 * Reads locally stored serial-code entries for another app and asks a server for a code, reporting
 * the outcome through a callback the caller supplies. GetCode hands the request to
 * SerialCodeServiceAsync along with two handlers: OnGetCode for a delivered response and OnError
 * for a failed call. Both handlers build a SerialCodeForOtherAppResult and pass it to that same
 * callback. GetAllSerialCodeAvailable reads the store obtained in Init, which the constructor
 * runs, so fda is set before any query.
 */
using AppData;
using BriteLix;
using System;
using System.Collections.Generic;
using System.Linq;

public class SerialCodeForOtherAppService : DomainService<MasterSerialCodeForOtherApp>, IService
{
    public SerialCodeForOtherAppService()
    {
        Init();
    }

    public static bool IsDemo = false;
    public class SerialCodeForOtherAppResult : BusinessResult
    {
        public SerialCodeForOtherAppResult()
        {

        }
        /// <summary>
        /// Filled only on a SUCCESS response; on FAIL it stays null.
        /// </summary>
        public string code;
    }
    public void Init()
    {
        fda = CRUDFactory.GetCRUDByModel<MasterSerialCodeForOtherApp>();
    }

    /// <summary>
    /// Returns null when the store gives back null. Otherwise it returns only the entries whose
    /// StartDate to EndDate window TimeHelper.InDate accepts, which can be an empty list.
    /// </summary>
    public List<MasterSerialCodeForOtherApp> GetAllSerialCodeAvailable()
    {
        List<MasterSerialCodeForOtherApp> data = fda.GetListAll();
        List<MasterSerialCodeForOtherApp> list = null;
        if (data != null)
        {
            var lstMasterSerialCode = from val in data
                                      where TimeHelper.InDate(val.StartDate, val.EndDate)
                                      select val;

            list = lstMasterSerialCode.ToList();
        }
        return list;
    }

    public void GetCode(string serialCodeForOtherAppId, Action<SerialCodeForOtherAppResult> callBackFunct)
    {
        SerialCodeServiceAsync.GetCode(serialCodeForOtherAppId, OnGetCode, OnError, callBackFunct);
    }

    public void OnGetCode(Dictionary<string, object> body, Action<SerialCodeForOtherAppResult> callBackFunct)
    {
        SerialCodeForOtherAppResult result = new SerialCodeForOtherAppResult();

        int status = JsonParser.GetInt(body, "status");

        // Status 200 reaches the caller as SUCCESS; any other status in a delivered response
        // reaches the caller as FAIL.
        if (status == 200)
        {                            
            result.result = BusinessResult.SUCCESS;
            // The code sits one level down, under the "body" key inside the response's own "body"
            // dictionary.
            Dictionary<string, object> innerBody = JsonParser.GetDict(body, "body");
            result.code = JsonParser.GetString(innerBody, "code");
            callBackFunct(result);
        }
        else
        {
            result.result = BusinessResult.FAIL;
            callBackFunct(result);
        }
    }

    public static void OnError(APIBase<Dictionary<string, object>> apiRef, string message, Action<SerialCodeForOtherAppResult> callBackFunct)
    {
        SerialCodeForOtherAppResult result = new SerialCodeForOtherAppResult();
        result.result = BusinessResult.FAIL;
        // Failures take their error code from the API object's StatusCode and keep the transport
        // message unchanged.
        result.errorCode = apiRef.StatusCode;
        result.errorMessage = message;
        callBackFunct(result);
    }

    public static Dictionary<string, string> GetHeader()
    {
        string contentType = "application/json";
        string x_token = "YOUR_X_TOKEN";
        string appVersion = "1";
        string appId = "YOUR_APP_ID";
        string deviceType = "IOS";
        // A new dictionary is built on each call, so a caller may add or change headers without
        // affecting later requests.
        Dictionary<string, string> header = new Dictionary<string, string>()
        {
            {"Content-Type", contentType},
            {"x-appversion", appVersion},
            {"x-appid", appId},
            {"x-devicetype", deviceType},
            {"x-token", x_token},
        };
        return header;
    }
}
