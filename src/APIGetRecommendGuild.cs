/*
 * Fetches recommended guilds from the recommend endpoint, using the server base and
 * HeaderHelper.AfterLogin headers. PreProcess returns the reply's "body" dictionary without
 * reading into it. The constructor sets no Body. IsRetry is false, IsGUI is true, IsUseGuildSW is
 * false and the API group is API_GUILD.
 */
using System.Collections.Generic;
public class APIGetRecommendGuild : APIBase<Dictionary<string, object>>
{
    #region public

    public const string API_URL = "{0}/api/guild/recommend";

    public APIGetRecommendGuild()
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
