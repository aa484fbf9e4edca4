/*
 * Defines a retrying, GUI-flagged request to the validate-backup address, sent with before-login
 * headers. The reply is reduced to its "body" dictionary.
 */
using System.Collections.Generic;

public class APIValidateBackup : APIBase<Dictionary<string, object>>
{
    public APIValidateBackup(string userId, string googlePlusToken)
    {
        // Body is built by ParameterHelper.DownloadUserDBParams from the user id and the token.
        Body = ParameterHelper.DownloadUserDBParams(userId, googlePlusToken);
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
        return SettingHelper.ValidateBackup();
    }


    public override Dictionary<string, string> GetHeader()
    {
        return HeaderHelper.BeforeLogin();
    }


    public override Dictionary<string, object> PreProcess(Dictionary<string, object> dict)
    {
        return JsonParser.GetDict(dict, "body", null);
    }
}
