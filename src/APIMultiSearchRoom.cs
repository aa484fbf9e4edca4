/*
 * Asks the server whether a matching multiplayer room exists and turns the reply into a bool. The
 * seven constructor arguments become Body through ParameterHelper, and the call retries with
 * after-login headers. The result is read from "roomExist" inside the reply's "body".
 */
using UnityEngine;
using System.Collections.Generic;

public class APIMultiSearchRoom : APIBase<bool>
{
    public APIMultiSearchRoom(bool isAlpha, long minPoint, long maxPoint, long userPoint, string passCode, bool checkFriend, string lobby)
    {
        Body = ParameterHelper.MultiSearchRoomParams(isAlpha, minPoint, maxPoint, userPoint, passCode, checkFriend, lobby);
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
        return SettingHelper.GetMultiSearchRoomApi();
    }


    public override Dictionary<string, string> GetHeader()
    {
        return HeaderHelper.AfterLogin();
    }


    public override bool PreProcess(Dictionary<string, object> dict)
    {
        Dictionary<string, object> body = JsonParser.GetDict(dict, "body", null);
        // A reply with no "body" object, or a body without "roomExist", comes out as false.
        if (body != null)
        {
            return JsonParser.GetBool(body, "roomExist", false);
        }
        return false;
    }
}
