/*
 * Follows the same pattern as the other-app service, for this app's serial codes. It filters
 * stored master entries by date window and sends a code to the server through
 * SerialCodeServiceAsync. The reply, or a call failure, is turned into a SerialCodeResult and
 * passed to the caller's callback. SerialCodeResultInfo separately pulls a type and an error code
 * out of a URL's query string.
 */
using AppData;
using BriteLix;
using System;
using System.Collections.Generic;
using System.Linq;

public class SerialCodeService : DomainService<MasterSerialCode>, IService
{
    public SerialCodeService()
    {
        Init();
    }

    public static bool IsDemo = false;

    public class SerialCodeResult : BusinessResult
    {
        public SerialCodeResult()
        {

        }
    }

    public void Init()
    {
        fda = CRUDFactory.GetCRUDByModel<MasterSerialCode>();
       
    }

    /// <summary>
    /// Returns null when the store returns null; otherwise returns the entries inside their date
    /// window, possibly none.
    /// </summary>
    public List<MasterSerialCode> GetAllSerialCodeAvailable()
    {
        List<MasterSerialCode> data = fda.GetListAll();
        List<MasterSerialCode> list = null;
        if (data != null)
        {
            var lstMasterSerialCode = from val in data
                                      where TimeHelper.InDate(val.StartDate, val.EndDate)
                                      select val;

            list = lstMasterSerialCode.ToList();
        }
        return list;
    }

    public void GetSerialCode(string code, Action<SerialCodeResult> callBackFunct)
    {
        SerialCodeServiceAsync.GetSerialCode(code, OnGetSerialCode, OnError, callBackFunct);
    }

    public void OnGetSerialCode(Dictionary<string, object> body, Action<SerialCodeResult> callBackFunct)
    {
        SerialCodeResult result = new SerialCodeResult();
        int status = JsonParser.GetInt(body, "status");

        // As in the other-app service, every response reaches the callback, with a non-200 status
        // turned into FAIL, here plus the status and server message.
        if (status == 200)
        {
            result.result = BusinessResult.SUCCESS;
        }
        else
        {
            string message = JsonParser.GetString(body, "message");
            result.errorCode = status;
            result.result = BusinessResult.FAIL;
            // For example, status 404 with message "not found" gives "SerialCode [Error:404,
            // Message:not found]".
            result.errorMessage = string.Format("SerialCode [Error:{0}, Message:{1}]", status, message);
        }


        // One callback call covers both branches, so the caller gets exactly one result per
        // delivered response.
        callBackFunct(result);
    }

    public static void OnError(APIBase<Dictionary<string, object>> apiRef, string message, Action<SerialCodeResult> callBackFunct)
    {
        SerialCodeResult result = new SerialCodeResult();
        result.result = BusinessResult.FAIL;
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

    public class SerialCodeResultInfo
    {
        public SerialCodeResultInfo(string url)
        {
            // Expects a '?' in the URL; without one, index 1 does not exist and the constructor
            // throws. Only the text after the first '?' is examined, split into '&'-separated
            // pairs.
            var urlSplit = url.Split('?')[1].Split('&');
            foreach (var item in urlSplit)
            {
                if (item.Contains("type="))
                {
                    TypeSerial = item.Split('=')[1];
                }
                else if (item.Contains("error_code="))
                {
                    // Int32.Parse throws if the value is not a whole number.
                    ErrorCode = Int32.Parse(item.Split('=')[1]);
                }
            }
        }

        public string TypeSerial { get; set; }

        public int ErrorCode { get; set; }
    }
}
