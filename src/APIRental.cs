/*
 * Covers seven user-rental endpoints with one class. The constructor stores which action to use,
 * and GetUrl looks up that action's path template in APIGroup and fills in SERVER_URL. Headers are
 * after-login, retry is off, and replies pass through whole.
 */
using UnityEngine;
using System.Collections.Generic;

internal class APIRental : APIBase<Dictionary<string, object>>
{
    /// <summary>
    /// Key into APIGroup, set by the constructor.
    /// </summary>
    public API_RENTAL APIRentalStatus;

    /// <summary>
    /// A status missing from this map makes the indexer in GetUrl throw KeyNotFoundException.
    /// </summary>
    public Dictionary<API_RENTAL, string> APIGroup = new Dictionary<API_RENTAL, string>
    {
        { API_RENTAL.API_RENTAL_LEASE, "{0}/api/userrental/lease" },
        { API_RENTAL.API_RENTAL_SEARCH_MONSTER, "{0}/api/userrental/search" },
        { API_RENTAL.API_RENTAL_SELECT_MONSTER, "{0}/api/userrental/select" },
        { API_RENTAL.API_RENTAL_ACCEPT, "{0}/api/userrental/accept" },
        { API_RENTAL.API_RENTAL_CANCEL, "{0}/api/userrental/cancel" },
        { API_RENTAL.API_RENTAL_CHECK, "{0}/api/userrental/get" },
        { API_RENTAL.API_RENTAL_RELEASE, "{0}/api/userrental/release" }
    };


    public APIRental(API_RENTAL apiRentalStatus){
        APIRentalStatus = apiRentalStatus;
    }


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
        // For example, API_RENTAL_CHECK gives SERVER_URL followed by /api/userrental/get.
        return string.Format(APIGroup[APIRentalStatus], SettingHelper.SERVER_URL);
    }


    public override Dictionary<string, string> GetHeader()
    {
        return HeaderHelper.AfterLogin();
    }


    public override Dictionary<string, object> PreProcess(Dictionary<string, object> dict)
    {
        return dict;
    }
}
