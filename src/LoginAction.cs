using System.Collections.Generic;

/// <summary>
/// Logs a login: the user id the server answered with and the user code sent.
/// </summary>
public class LoginAction : ActionBase
{
    private string UserId;
    private string UserCode;

    public LoginAction(string userId, string userCode)
    {
        actionType = ActionLogType.LOGIN;
        UserId = userId;
        UserCode = userCode;
    }

    public override Dictionary<string, object> Serialize()
    {
        Dictionary<string, object> dictRet = new Dictionary<string, object>() {
            { "user_id", UserId },
            { "user_code", UserCode },
        };
        return dictRet;
    }
}
