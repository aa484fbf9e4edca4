/*
 * Posts the caller-built dictionary as Body to cheat_checkin with after-login headers. Unlike most
 * guild calls here, it returns true from IsRetry and sets no API group. Its string result is
 * always empty because PreProcess never reads the reply.
 */
using System.Collections.Generic;
public class APICheatCheckIn : APIBase<string>
{
    #region public

    public const string API_URL = "{0}/api/guild/cheat_checkin";

    public APICheatCheckIn(Dictionary<string, object> msg)
    {
        Body = msg;
    }

    public override bool IsRetry()
    {
        return true;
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

    public override string PreProcess(Dictionary<string, object> dict)
    {
        return string.Empty;
    }

    #endregion
}
