/*
 * Posts to dissmiss_submaster, with the path spelled as the constant has it, using the server base
 * and after-login headers, and unwraps the reply to "body". The constructor sets no Body. IsRetry
 * is false, IsGUI is true and the group is API_GUILD. IsUseGuildSW comes from APIBase, as in
 * APIAddGuildSubMaster.
 */
using System.Collections.Generic;
public class APIDissmissSubmaster : APIBase<Dictionary<string, object>>
{
    #region public

    public const string API_URL = "{0}/api/guild/dissmiss_submaster";

    public APIDissmissSubmaster()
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
