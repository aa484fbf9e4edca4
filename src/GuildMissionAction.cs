/*
 * Records a GUILD_MISSION_ACTION. The constructor keeps the user guild action and whether it was
 * sent or received, and Serialize turns them into a dictionary for the action log.
 */
using System.Collections.Generic;
using AppData;

/// <summary>
/// Logs a guild mission action sent by this user or received from a guild member.
/// </summary>
public class GuildMissionAction : ActionBase
{
    public enum GuildActionTypeEnum
    {
        SEND,
        RECEIVE
    }

    private UserGuildAction UserAction;
    private GuildActionTypeEnum GuildActionType;

    public GuildMissionAction(UserGuildAction userAction, GuildActionTypeEnum guildActionType)
    {
        actionType = ActionLogType.GUILD_MISSION_ACTION;
        UserAction = userAction;
        GuildActionType = guildActionType;
    }

    public override Dictionary<string, object> Serialize()
    {
        Dictionary<string, object> dictRet = new Dictionary<string, object>();
        // The direction is always logged by name, as SEND or RECEIVE.
        dictRet.Add("guild_action_type", GuildActionType.ToString());
        // When no user action was given, the nested user_guild_action dictionary is left out
        // rather than logged as null.
        if (UserAction != null)
        {
            dictRet.Add("user_guild_action", UserAction.ToDict());
        }
        return dictRet;
    }
}
