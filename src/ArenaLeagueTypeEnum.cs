/// <summary>
/// Three arena league kinds; MAIN is zero, so it is the default value.
/// </summary>
public enum ArenaLeagueTypeEnum
{
	MAIN,
	MASTER,
	PLAYOFF
}
