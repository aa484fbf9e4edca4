/*
 * Defines a request to SERVER_URL plus /api/rental/reset_current_rental, under /api/rental rather
 * than /api/userrental. It uses after-login headers, retry off and GUI on.
 */
using System.Collections.Generic;

public class APIResetCurrentRental : APIBase<Dictionary<string, object>>
{
    public const string API_RESET_CURRENT_RENTAL = "{0}/api/rental/reset_current_rental";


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
        return string.Format(API_RESET_CURRENT_RENTAL, SettingHelper.SERVER_URL);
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
