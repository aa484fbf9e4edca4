/*
 * Describes the arena get_mvp_list call: API_URL is formatted with the server root,
 * HeaderHelper.AfterLogin supplies headers, and PreProcess returns the reply's "body" dictionary.
 */
using UnityEngine;
using System.Collections.Generic;

public class APIArenaMvp : APIBase<Dictionary<string, object>>
{
    public const string API_URL = @"{0}/api/arena/get_mvp_list";

    public APIArenaMvp() { }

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
        // Whatever list the body holds stays inside the returned dictionary; nothing is unpacked
        // here.
        return JsonParser.GetDict(dict, "body");
    }
}
