/*
 * Defines a request to SERVER_URL plus /api/userrental/gettransaction with after-login headers,
 * retry off and GUI on. APIRental's map has no entry for this path.
 */
using System.Collections.Generic;

public class APIRentalTransaction : APIBase<Dictionary<string, object>>
{
    public const string API_RENTAL_TRANSACTION = "{0}/api/userrental/gettransaction";

    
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
        return string.Format(API_RENTAL_TRANSACTION, SettingHelper.SERVER_URL);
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
