/*
 * Requests get_my_guild with after-login headers, and PreProcess keeps only the "body" dictionary
 * of the response. The constructor sets no Body. It returns false from IsRetry and IsUseGuildSW
 * and true from IsGUI, and is grouped as API_GUILD, with the same settings as APIActiveMyGuild.
 */
using System.Collections.Generic;
public class APIGetMyGuild : APIBase<Dictionary<string, object>>
{
    #region public

    public const string API_URL = "{0}/api/guild/get_my_guild";

    public APIGetMyGuild()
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
