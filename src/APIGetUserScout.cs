/*
 * Posts a client id, stored in Body under "client_id", to scout_by_user with after-login headers.
 * It converts the reply into AppData.UserGuild objects, one per scout entry that has guild
 * information. The group is API_GUILD, IsRetry and IsUseGuildSW are false, and IsGUI is true.
 */
using System.Collections.Generic;
public class APIGetUserScout : APIBase<List<AppData.UserGuild>>
{
    #region public

    public const string API_URL = "{0}/api/guild/scout_by_user";

    public APIGetUserScout(string clientId)
    {
        Body = new Dictionary<string, object> {{ "client_id", clientId }};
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

    public override List<AppData.UserGuild> PreProcess(Dictionary<string, object> dict)
    {
        var body = JsonParser.GetDict(dict, "body");
        var scoutList = new List<Dictionary<string, object>>();
        var result = new List<AppData.UserGuild>();
        var guild_scout = JsonParser.GetListDict(body, "guild_scout");
        // If "guild_scout" comes back null, the loop is skipped and callers receive the empty
        // result list rather than a null.
        if (guild_scout != null)
        {
            foreach (Dictionary<string, object> guild_scoutItem in guild_scout)
            {
                // JsonParser.Get converts each entry's "guild_info" into AppData.UserGuild, and
                // entries where that conversion gives null are left out. Four entries with one
                // null guild_info therefore give three guilds, still in reply order.
                var guildInfoData = JsonParser.Get<AppData.UserGuild>(guild_scoutItem, "guild_info");
                if (guildInfoData != null)
                {
                    result.Add(guildInfoData);
                }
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
