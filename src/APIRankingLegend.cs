/*
 * Defines a request that posts to the same getuserinfocommon address as APIUserInfo, with
 * after-login headers, retry off and GUI on.
 */
using UnityEngine;
using System.Collections.Generic;

public class APIRankingLegend : APIBase<Dictionary<string, object>>
{
    public const string API_REQUEST_INFO_COMMON = "{0}/api/userinfo/getuserinfocommon";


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
        return string.Format(API_REQUEST_INFO_COMMON, SettingHelper.SERVER_URL);
    }


    public override Dictionary<string, string> GetHeader()
    {
        return HeaderHelper.AfterLogin();
    }


    public override Dictionary<string, object> PreProcess(Dictionary<string, object> data)
    {
        // Returns the whole reply unchanged, just as APIUserInfo does.
        return data;
    }
}
