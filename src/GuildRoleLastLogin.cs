/// <summary>
/// Three roles numbered like the first three of GuildRole: MASTER 0, SUBMASTER 1, MEMBER 2.
/// </summary>
public enum GuildRoleLastLogin
{
    MASTER,
    SUBMASTER,
    MEMBER
}
