/*
 * Describes the arena get_near_ranking call, answering IsRetry with false and IsGUI with true,
 * sent with the logged-in headers and reduced to the reply's "body" dictionary.
 */
using UnityEngine;
using System.Collections.Generic;

public class APIArenaNearRanking : APIBase<Dictionary<string, object>>
{
    public const string API_URL = @"{0}/api/arena/get_near_ranking";

    public APIArenaNearRanking() { }

    public override bool IsRetry() { return false; }

    public override bool IsGUI() { return true; }

    // APIのURLを取得
    public override string GetUrl()
    {
        // The path is fixed; SettingHelper.SERVER_URL alone decides which server is asked.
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
