/*
 * Reports a CRM event by id. The constructor stores the id in Body under "event_id", and the URL
 * comes whole from SettingHelper.GetCRMEUpdatEventApi rather than from a formatted constant. The
 * reply is reduced to its "body" dictionary. IsRetry is true here, and no API group is overridden.
 */
using System.Collections.Generic;

public class APICRMUpdateEvent : APIBase<Dictionary<string, object>>
{
    #region public

    public APICRMUpdateEvent(string event_id)
    {
        Body = new Dictionary<string, object> {{ "event_id", event_id }};
    }

    public override bool IsRetry()
    {
        return true;
    }

    public override bool IsGUI() {
        return true;
    }

    #endregion

    #region protected

    public override string GetUrl()
    {
        return SettingHelper.GetCRMEUpdatEventApi();
    }

    public override Dictionary<string, string> GetHeader() {
        return HeaderHelper.AfterLogin();
    }
    
    public override Dictionary<string, object> PreProcess(Dictionary<string, object> dict)
    {
        return JsonParser.GetDict(dict, "body");
    }

    #endregion
}
