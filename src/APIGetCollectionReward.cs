/*
 * Defines a request for the collection-reward endpoint with after-login headers. Retry is off, GUI
 * is on, and the reply is reduced to its "body" dictionary.
 */
using UnityEngine;
using System.Collections.Generic;

public class APIGetCollectionReward : APIBase<Dictionary<string, object>>
{
    public const string API_URL = "{0}/api/collection/get_collection_reward";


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
        // SERVER_URL fills {0}, so a base B yields B/api/collection/get_collection_reward.
        return string.Format(API_URL, SettingHelper.SERVER_URL);
    }


    public override Dictionary<string, string> GetHeader()
    {
        return HeaderHelper.AfterLogin();
    }


    public override Dictionary<string, object> PreProcess(Dictionary<string, object> dict)
    {
        return JsonParser.GetDict(dict, "body", null);
    }
}
