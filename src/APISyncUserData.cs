/*
 * Defines a request to SERVER_URL plus /api/tool/syncdeleteduserdata, the path in
 * API_SYCN_USER_DATA. It uses after-login headers, retry off and GUI on.
 */
using System.Collections.Generic;

public class APISyncUserData : APIBase<Dictionary<string, object>>
{
    public const string API_SYCN_USER_DATA = "{0}/api/tool/syncdeleteduserdata";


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
        return string.Format(API_SYCN_USER_DATA, SettingHelper.SERVER_URL);
    }


    public override Dictionary<string, string> GetHeader()
    {
        return HeaderHelper.AfterLogin();
    }


    public override Dictionary<string, object> PreProcess(Dictionary<string, object> dict)
    {
        // Returns the reply's "body" dictionary, with null as the fallback passed.
        return JsonParser.GetDict(dict, "body", null);
    }
}
