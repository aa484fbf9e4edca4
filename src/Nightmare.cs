using Battle;

/// <summary>
/// Names of the battle's values under the battle engine's own name. Team: the sides of a battle, as
/// Battle.TeamEnum; NONE is the winner of a battle that nobody has won (yet).
/// </summary>
public static class Nightmare
{
    public static class Team
    {
        public const TeamEnum NONE = TeamEnum.None;
    }
}
