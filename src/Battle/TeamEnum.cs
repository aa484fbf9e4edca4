/*
 * None is 0, TeamA 1 and TeamB 2, the same values as Gameprotobuf.PlayerTeam.
 */
namespace Battle
{
    public enum TeamEnum
    {
        None, TeamA, TeamB,
    }
}
