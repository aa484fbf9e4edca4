/*
 * Defines a request to SERVER_URL plus /api/data/process_delta_data with after-login headers,
 * retry off and GUI on.
 */
using UnityEngine;
using System.Collections.Generic;


public class APIProcessDeltaData : APIBase<Dictionary<string, object>>
{
    public const string API_PROCESS_DELTA_DATA = "{0}/api/data/process_delta_data";
    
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
        return string.Format(API_PROCESS_DELTA_DATA, SettingHelper.SERVER_URL);
    }


    public override Dictionary<string, string> GetHeader()
    {
        return HeaderHelper.AfterLogin();
    }


    public override Dictionary<string, object> PreProcess(Dictionary<string, object> dict)
    {
        // The whole reply dictionary passes through, not only the "body" entry that several
        // sibling requests return.
        return dict;
    }
}
