/*
 * Checks a guild mark change through check_change_guild_mark, using a URL of
 * SettingHelper.SERVER_URL plus that path and HeaderHelper.AfterLogin headers. PreProcess hands
 * back only the reply's "body" dictionary. The constructor puts nothing in Body. IsRetry and
 * IsUseGuildSW return false, IsGUI returns true, and the API group is API_GUILD.
 */
using System.Collections.Generic;
public class APICheckChangeGuildMark : APIBase<Dictionary<string, object>>
{
    #region public

    public const string API_URL = "{0}/api/guild/check_change_guild_mark";

    public APICheckChangeGuildMark()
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
