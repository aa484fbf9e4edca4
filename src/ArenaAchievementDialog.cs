/// <summary>
/// Callback index of the arena achievement dialog: closing answers the first callback.
/// </summary>
public enum ArenaAchievementDialog
{
    CLOSE = 0,
}
