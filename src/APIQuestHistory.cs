/*
 * Defines a request for quest history at SERVER_URL plus /api/quest/questhistory, with after-login
 * headers, retry off and GUI on. The reply is reduced to its "body" dictionary.
 */
using UnityEngine;
using System.Collections.Generic;

public class APIQuestHistory : APIBase<Dictionary<string, object>>
{
    public const string API_REQUEST_QUEST_HISTORY = "{0}/api/quest/questhistory";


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
        return string.Format(API_REQUEST_QUEST_HISTORY, SettingHelper.SERVER_URL);
    }


    public override Dictionary<string, string> GetHeader()
    {
        return HeaderHelper.AfterLogin();
    }


    public override Dictionary<string, object> PreProcess(Dictionary<string, object> dict)
    {
        // null is the fallback passed to GetDict when reading "body".
        return JsonParser.GetDict(dict, "body", null);
    }
}
