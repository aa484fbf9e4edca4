/// <summary>
/// Phases follow declaration order; NONE is zero.
/// </summary>
public enum ArenaSeasonTime
{
	NONE,
	BATTLE_TIME,
	STATISTIC_TIME,
	REWARD_TIME,
	NEXT_SEASON
}
