/*
 * Defines a request that joins a CRM event. The constructor fills Body, the call goes to the CRM
 * join-event address with after-login headers, and the reply is reduced to its "body" dictionary.
 */
using MiniJSON;
using System.Collections.Generic;

public class APICRMJoinEvent : APIBase<Dictionary<string, object>>
{
    public APICRMJoinEvent(string event_id, MasterCRMEventType fromCrmEventType)
    {
        // The enum argument goes in under "source" as the enum value itself, not converted to text
        // or a number here.
        Body = new Dictionary<string, object>
        {
            {"event_id", event_id},
            {"source", fromCrmEventType},
        };
    }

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
        return SettingHelper.GetCRMJoinEventApi();
    }


    public override Dictionary<string, string> GetHeader()
    {
        return HeaderHelper.AfterLogin();
    }


    public override Dictionary<string, object> PreProcess(Dictionary<string, object> dict)
    {
        return JsonParser.GetDict(dict, "body", null);
    }
}
