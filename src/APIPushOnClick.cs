/*
 * Defines a retrying, GUI-flagged request to the push-on-click address with after-login headers,
 * whose reply comes back as JSON text.
 */
using UnityEngine;
using MiniJSON;
using System.Collections.Generic;

public class APIPushOnClick : APIBase<string>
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
        return SettingHelper.PushOnClickApi();
    }


    public override Dictionary<string, string> GetHeader()
    {
        return HeaderHelper.AfterLogin();
    }


    public override string PreProcess(Dictionary<string, object> dict)
    {
        // MiniJSON serializes the parsed reply again, so callers receive a string.
        return Json.Serialize(dict);
    }
}
