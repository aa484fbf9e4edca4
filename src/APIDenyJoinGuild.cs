/*
 * Calls deny_request with HeaderHelper.AfterLogin headers, and PreProcess returns only the reply's
 * "body" dictionary. No Body is set on construction. This request answers false to IsRetry and
 * true to IsGUI and sits in API_GUILD. IsUseGuildSW is not overridden, which matches
 * APIApproveJoinGuild.
 */
using System.Collections.Generic;
public class APIDenyJoinGuild : APIBase<Dictionary<string, object>>
{
    #region public

    public const string API_URL = "{0}/api/guild/deny_request";

    public APIDenyJoinGuild()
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
