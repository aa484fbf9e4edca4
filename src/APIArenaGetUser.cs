/*
 * Describes the arena get_achivement call: the URL is built from SettingHelper.SERVER_URL, headers
 * come from HeaderHelper.AfterLogin, and the reply's "body" dictionary is returned as is.
 */
using UnityEngine;
using System.Collections.Generic;

public class APIArenaGetUser : APIBase<Dictionary<string, object>>
{
    public const string API_URL = @"{0}/api/arena/get_achivement";

    public APIArenaGetUser() { }

    public override bool IsRetry() { return false; }

    public override bool IsGUI() { return true; }

    // APIのURLを取得
    public override string GetUrl()
    {
        // API_URL keeps the path exactly as written; only the {0} prefix varies with the
        // configured server.
        return string.Format(API_URL, SettingHelper.SERVER_URL);
    }

    // HTTPヘッダを取得
    public override Dictionary<string, string> GetHeader()
    {
        return HeaderHelper.AfterLogin();
    }

    // サーバからの返答を解釈し、返却する値に変換
    public override Dictionary<string, object> PreProcess(Dictionary<string, object> dict)
    {
        return JsonParser.GetDict(dict, "body");
    }
}
