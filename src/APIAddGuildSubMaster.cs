/*
 * Sends the promote_submaster guild request with after-login headers, and PreProcess unwraps the
 * reply to its "body" dictionary. The constructor sets no Body. IsRetry is false, IsGUI is true
 * and the group is API_GUILD. IsUseGuildSW keeps the APIBase value because this class does not
 * override it.
 */
using System.Collections.Generic;
public class APIAddGuildSubMaster : APIBase<Dictionary<string, object>>
{
    #region public

    public const string API_URL = "{0}/api/guild/promote_submaster";

    public APIAddGuildSubMaster()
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
