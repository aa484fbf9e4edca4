/// <summary>
/// Phases follow declaration order; NONE is zero.
/// </summary>
public enum ArenaSeasonTime
{
	NONE,
	BATTLE_TIME,
	STATISTIC_TIME,
	REWARD_TIME,
	NEXT_SEASON,
	// Names the arena screens use for "no season running", which GetArenaSeasonTime returns as
	// NONE.
	NONE_TIME = NONE,
	NON_SEASON = NONE,
	NULL = NONE
}
