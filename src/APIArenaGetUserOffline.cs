/*
 * Describes the arena get_achivement_offline call, the offline counterpart of the user request,
 * with the same logged-in headers and the same "body"-only result.
 */
using UnityEngine;
using System.Collections.Generic;

public class APIArenaGetUserOffline : APIBase<Dictionary<string, object>>
{
    public const string API_URL = @"{0}/api/arena/get_achivement_offline";

    public APIArenaGetUserOffline() { }

    public override bool IsRetry() { return false; }

    public override bool IsGUI() { return true; }

    // APIのURLを取得
    public override string GetUrl()
    {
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
        // No field checks happen here, so any shape of "body" is passed straight to the caller.
        return JsonParser.GetDict(dict, "body");
    }
}
