/*
 * Defines a request to SERVER_URL plus /api/serialcode/get with after-login headers, retry off and
 * GUI on.
 */
using System.Collections.Generic;

public class APISerialCode : APIBase<Dictionary<string, object>>
{
    public const string API_SERIAL_CODE = "{0}/api/serialcode/get";


    public override bool IsRetry()
    {
        return false;
    }


    public override bool IsGUI()
    {
        return true;
    }


    public override string GetUrl()
    {
        return string.Format(API_SERIAL_CODE, SettingHelper.SERVER_URL);
    }


    public override Dictionary<string, string> GetHeader()
    {
        return HeaderHelper.AfterLogin();
    }


    public override Dictionary<string, object> PreProcess(Dictionary<string, object> dict)
    {
        // The reply passes through whole.
        return dict;
    }
}
