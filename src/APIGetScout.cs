/*
 * Posts a guild id to scout_by_master, with the constructor storing it in Body under "guild_id".
 * PreProcess turns the reply into a flat list of per-player dictionaries. The request uses
 * after-login headers and the API_GUILD group, returns false for IsRetry and IsUseGuildSW, and
 * returns true for IsGUI.
 */
using System.Collections.Generic;
public class APIGetScout : APIBase<List<Dictionary<string, object>>>
{
    #region public

    public const string API_URL = "{0}/api/guild/scout_by_master";

    public APIGetScout(string guildId)
    {
        Body = new Dictionary<string, object> {{ "guild_id", guildId }};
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

    public override List<Dictionary<string, object>> PreProcess(Dictionary<string, object> dict)
    {
        var body = JsonParser.GetDict(dict, "body");
        var result = new List<Dictionary<string, object>>();

        // Each "guild_scout" entry nests the player data under "client_info_common", and only that
        // inner dictionary is kept, so the entry's other keys are dropped.
        var invitedList = JsonParser.GetListDict(body, "guild_scout");

        foreach (Dictionary<string, object> scout in invitedList)
        {
            var userData = JsonParser.GetDict(scout, "client_info_common");
            // Inner dictionaries that come back null are skipped. For example, three entries with
            // one null give a two-item list in reply order.
            if (userData != null)
            {
                result.Add(userData);
            }
        }

        return result;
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
