/*
 * Defines a retrying, GUI-flagged request to the verify-restored address, sent with before-login
 * headers. The reply is reduced to its "body" dictionary.
 */
using System.Collections.Generic;

public class APIVerifyRestored : APIBase<Dictionary<string, object>>
{
    public APIVerifyRestored(string googleToken, string customerId)
    {
        // ParameterHelper builds Body from the token and the customer id.
        Body = ParameterHelper.VerifyRestoredParams(googleToken, customerId);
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
        return SettingHelper.VerifyRestored();
    }


    public override Dictionary<string, string> GetHeader()
    {
        return HeaderHelper.BeforeLogin();
    }


    public override Dictionary<string, object> PreProcess(Dictionary<string, object> dict)
    {
        // null is the fallback passed to GetDict when reading "body".
        Dictionary<string, object> body = JsonParser.GetDict(dict, "body", null);
        return body;
    }
}
