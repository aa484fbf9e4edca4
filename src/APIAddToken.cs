/*
 * Describes one server call whose URL comes from SettingHelper.AddTokenApi and whose headers come
 * from HeaderHelper.AfterLogin; the reply is reduced to a single boolean.
 */
using UnityEngine;
using System.Collections.Generic;

public class APIAddToken : APIBase<bool>
{
    public APIAddToken() { }

    public override bool IsRetry() { return false; }
    public override bool IsGUI() { return true; }
    // APIのURLを取得
    public override string GetUrl() { return SettingHelper.AddTokenApi(); }
    // HTTPヘッダを取得
    public override Dictionary<string, string> GetHeader() { return HeaderHelper.AfterLogin(); }
    // サーバからの返答を解釈し、返却する値に変換
    public override bool PreProcess(Dictionary<string, object> dict) {
        Dictionary<string, object> body = JsonParser.GetDict(dict, "body");
        // The flag is read from the "success" entry inside the reply's nested "body" object.
        return JsonParser.GetBool(body, "success");
    }
}
