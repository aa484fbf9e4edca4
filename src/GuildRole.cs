/// <summary>
/// Roles with MASTER at 0 and NONE last at 3, so unset fields read as MASTER.
/// </summary>
public enum GuildRole
{
    MASTER,
    SUBMASTER,
    MEMBER,
    NONE
}
