/*
 * Defines a retrying, GUI-flagged upload of the user database to its address, sent with
 * after-login headers.
 */
using MiniJSON;
using System.Collections.Generic;
using UnityEngine;

public class APIUploadUserDB : APIBase<string>
{
    public APIUploadUserDB(string googlePlusToken)
    {
        // ParameterHelper builds Body from the token argument.
        Body = ParameterHelper.UploadUserDBParams(googlePlusToken);
    }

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
        return SettingHelper.UploadUserDB();
    }


    public override Dictionary<string, string> GetHeader()
    {
        return HeaderHelper.AfterLogin();
    }


    public override string PreProcess(Dictionary<string, object> data)
    {
        // The reply is discarded; string.Empty is returned every time.
        return string.Empty;
    }
}
