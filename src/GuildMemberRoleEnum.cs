/// <summary>
/// Roles with NONE at 0, which puts MASTER at 1, unlike GuildRole where MASTER is 0.
/// </summary>
public enum GuildMemberRoleEnum
{
    NONE,
    MASTER,
    SUBMASTER,
    MEMBER
}
