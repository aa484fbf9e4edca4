/// <summary>
/// League change kinds: NONE at zero, then three named moves between leagues.
/// </summary>
public enum ArenaJustUpEnum
{
	NONE,
	MAIN_TO_PLAYOFF,
	PLAYOFF_TO_MAIN,
	PLAYOFF_TO_MASTER
}
