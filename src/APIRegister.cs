/*
 * Defines a retrying registration request sent with before-login headers, whose reply is reduced
 * to one user id string.
 */
using MiniJSON;
using System.Collections.Generic;

public class APIRegister : APIBase<string>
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
        return SettingHelper.RegisterApi();
    }


    public override Dictionary<string, string> GetHeader()
    {
        return HeaderHelper.BeforeLogin();
    }


    public override string PreProcess(Dictionary<string, object> dict)
    {
        Dictionary<string, object> body = JsonParser.GetDict(dict, "body", null);
        // Reads "user_id" from the reply's "body"; string.Empty is the fallback passed to
        // GetString.
        return JsonParser.GetString(body, "user_id", string.Empty);
    }
}
