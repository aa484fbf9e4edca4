/// <summary>
/// Two member states; NEW is 0, so an unset field reads as NEW.
/// </summary>
public enum GuildMemberNew
{
    NEW,
    NORMAN
}
