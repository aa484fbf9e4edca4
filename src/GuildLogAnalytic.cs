using GarveTec;

/// <summary>
/// One guild action for the event log: the guild, the member acted on (empty when none) and the
/// action (a GuildActionLogEnum name), sent as a GUILD event.
/// </summary>
public class GuildLogAnalytic
{
    const string GUILD_EVENT_NAME = "GUILD";

    private readonly string guildId;
    private readonly string targetId;
    private readonly string action;

    public GuildLogAnalytic(string guildId, string targetId, string action)
    {
        this.guildId = guildId;
        this.targetId = targetId;
        this.action = action;
    }

    public void WriteLog()
    {
        LANBETOLogBuilder builder = new LANBETOLogBuilder();
        builder.SetName(GUILD_EVENT_NAME);
        builder.Append("guild_id", guildId)
            .Append("target_id", targetId)
            .Append("guild_action", action);
        LANBETOLog.LogEvent(builder);
    }
}
