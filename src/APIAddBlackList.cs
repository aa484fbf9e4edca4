/*
 * Each instance targets add_black_list under the server base, sends HeaderHelper.AfterLogin
 * headers and is in the API_GUILD group, and its constructor leaves Body unset. IsRetry is false
 * and IsGUI is true. IsUseGuildSW is not overridden here, unlike several sibling guild requests,
 * so the APIBase value applies.
 */
using System.Collections.Generic;
/// <summary>
/// Request that adds a player to the guild's blacklist and returns the response "body" object.
/// </summary>
public class APIAddBlackList : APIBase<Dictionary<string, object>>
{
    #region public

    public const string API_URL = "{0}/api/guild/add_black_list";

    public APIAddBlackList()
    {
    }

    public override bool IsRetry() {
        return false;
    }

    public override bool IsGUI() {
        return true;
    }

    #endregion

    #region protected

    public override string GetUrl()
    {
        return string.Format(API_URL, SettingHelper.SERVER_URL);
    }

    public override Dictionary<string, string> GetHeader() {
        return HeaderHelper.AfterLogin();
    }

    public override Dictionary<string, object> PreProcess(Dictionary<string, object> dict)
    {
        return JsonParser.GetDict(dict, "body");
    }

    protected override API_GROUP_TYPE apiGroupType
    {
        get
        {
            return API_GROUP_TYPE.API_GUILD;
        }
    }

    #endregion
}
