/*
 * Defines a request to SERVER_URL plus /api/rental/set_reward, the path held in
 * API_RENTAL_SET_REWARD. It uses after-login headers, retry off and GUI on.
 */
using UnityEngine;
using System.Collections.Generic;

public class APISetRewardFromQuest : APIBase<Dictionary<string, object>>
{
    public const string API_RENTAL_SET_REWARD = "{0}/api/rental/set_reward";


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
        return string.Format(API_RENTAL_SET_REWARD, SettingHelper.SERVER_URL);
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
