/*
 * Defines a retrying, GUI-flagged upload to the action-log address with after-login headers;
 * nothing is read from its reply.
 */
using MiniJSON;
using System.Collections.Generic;
using UnityEngine;

public class APIUploadActionLog : APIBase<long>
{
    public override bool IsRetry()
    {
        return true;
    }


    public override bool IsGUI()
    {
        return true;
    }


    public override string GetUrl()
    {
        return SettingHelper.UploadActionLogApi();
    }


    public override Dictionary<string, string> GetHeader()
    {
        return HeaderHelper.AfterLogin();
    }


    public override long PreProcess(Dictionary<string, object> dict)
    {
        // The reply is ignored and 0 is returned every time.
        return 0;
    }
}
