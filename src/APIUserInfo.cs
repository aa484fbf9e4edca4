/*
 * Defines a request to SERVER_URL plus /api/userinfo/getuserinfocommon with after-login headers,
 * retry off and GUI on.
 */
using UnityEngine;
using System.Collections.Generic;

public class APIUserInfo : APIBase<Dictionary<string, object>>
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


    public override Dictionary<string, object> PreProcess(Dictionary<string, object> dict)
    {
        // The reply dictionary is returned whole, the same as APIRankingLegend, which shares this
        // address.
        return dict;
    }
}
