/*
 * Defines a request to SERVER_URL plus /api/friend/response with after-login headers, retry off
 * and GUI on.
 */
using System.Collections.Generic;

public class APIResponseFriend : APIBase<Dictionary<string, object>>
{
    public const string API_RESPONSE_ADD_FRIEND = "{0}/api/friend/response";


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
        return string.Format(API_RESPONSE_ADD_FRIEND, SettingHelper.SERVER_URL);
    }


    public override Dictionary<string, string> GetHeader()
    {
        return HeaderHelper.AfterLogin();
    }


    public override Dictionary<string, object> PreProcess(Dictionary<string, object> dict)
    {
        // The reply dictionary is returned whole rather than narrowed to "body".
        return dict;
    }
}
