/*
 * Defines a request for the CRM get-event address. Both retry and GUI flags are true, it sends
 * after-login headers, and the reply is reduced to its "body" dictionary.
 */
using MiniJSON;
using System.Collections.Generic;

public class APICRMGetEvent : APIBase<Dictionary<string, object>>
{
    public override bool IsRetry()
    {
        return true;
    }

    public override bool IsGUI()
    {
        return true;
    }


    public override string GetUrl()
    {
        return SettingHelper.GetCRMGetEventApi();
    }


    public override Dictionary<string, string> GetHeader()
    {
        return HeaderHelper.AfterLogin();
    }


    public override Dictionary<string, object> PreProcess(Dictionary<string, object> dict)
    {
        // null is the fallback passed to GetDict.
        return JsonParser.GetDict(dict, "body", null);
    }
}
