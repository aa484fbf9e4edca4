/*
 * Defines a request to SERVER_URL plus /api/userrental/release with after-login headers, retry off
 * and GUI on. APIRental with API_RENTAL_RELEASE reaches the same path.
 */
using System.Collections.Generic;

internal class APIRentalRelease : APIBase<Dictionary<string, object>>
{
    public const string API_RENTAL_RELEASE = "{0}/api/userrental/release";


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
        return string.Format(API_RENTAL_RELEASE, SettingHelper.SERVER_URL);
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
