/*
 * Builds a logged-in request to the guild active_guild endpoint and cuts the parsed reply down to
 * its "body" dictionary before callers see it. It is tagged API_GUILD and returns false from
 * IsRetry and IsUseGuildSW and true from IsGUI. Its constructor sets no Body.
 */
using System.Collections.Generic;
public class APIActiveMyGuild : APIBase<Dictionary<string, object>>
{
    #region public

    public const string API_URL = "{0}/api/guild/active_guild";

    public APIActiveMyGuild()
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
        // string.Format puts SettingHelper.SERVER_URL exactly where {0} stands, so a base ending
        // in a slash would give a doubled slash before "api".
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
    
    protected override bool IsUseGuildSW()
    {
        return false;
    }

    #endregion
}
