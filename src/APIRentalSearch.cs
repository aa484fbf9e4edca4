/*
 * Defines a request to SERVER_URL plus /api/userrental/search with after-login headers, retry off
 * and GUI on. APIRental with API_RENTAL_SEARCH_MONSTER reaches the same path.
 */
using System.Collections.Generic;

internal class APIRentalSearch : APIBase<Dictionary<string, object>>
{
    public const string API_RENTAL_SEARCH = "{0}/api/userrental/search";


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
        return string.Format(API_RENTAL_SEARCH, SettingHelper.SERVER_URL);
    }


    public override Dictionary<string, string> GetHeader()
    {
        return HeaderHelper.AfterLogin();
    }


    public override Dictionary<string, object> PreProcess(Dictionary<string, object> dict)
    {
        return dict;
    }


    /// <summary>
    /// Among these rental requests, only this one overrides AddApiID, and it returns false.
    /// </summary>
    public override bool AddApiID()
    {
        return false;
    }
}
