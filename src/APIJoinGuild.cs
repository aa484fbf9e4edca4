/*
 * Sends the guild join request to the server base plus "/api/guild/join" with logged-in headers,
 * and PreProcess unwraps the response to its "body" dictionary. The constructor sets no Body.
 * IsRetry is false, IsGUI is true and IsUseGuildSW is false, as for APICancelRequestGuild, and the
 * group is API_GUILD.
 */
using System.Collections.Generic;
public class APIJoinGuild : APIBase<Dictionary<string, object>>
{
    #region public

    public const string API_URL = "{0}/api/guild/join";

    public APIJoinGuild()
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

    protected override bool IsUseGuildSW()
    {
        return false;
    }

    #endregion
}
