/*
 * Records one friend operation as an action log entry that holds the other user's id and the
 * operation.
 */
using System.Collections.Generic;

/// <summary>
/// Logs a friend operation (request, accept, reject, remove, favourite) on one user.
/// </summary>
public class FriendAction : ActionBase
{
    public enum FriendType
    {
        RESQUEST,
        ACCEPT,
        REJECT,
        REMOVE,
        FAVORITE
    }

    public FriendType Type { get; private set; }
    public string Friendid { get; private set; }

    public FriendAction(FriendType type, string friendId)
    {
        actionType = ActionLogType.FRIEND;
        Type = type;
        Friendid = friendId;
    }

    public override Dictionary<string, object> Serialize()
    {
        // type is logged as the enum member name, such as "ACCEPT", so renaming a member changes
        // the logged value.
        Dictionary<string, object> dictRet = new Dictionary<string, object>() {
            { "friend_id", Friendid },
            { "type", Type.ToString() },
        };
        return dictRet;
    }
}
