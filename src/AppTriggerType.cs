/// <summary>
/// App trigger kinds; NONE is zero, and the named milestones follow in order.
/// </summary>
public enum AppTriggerType
{
	NONE,
	CLEAR_TUTORIAL,
	CLEAR_MISSION_1_13,
	RANK_20,
	MONSTER_EVENT_OVER_LIMIT_30,
	MONSTER_EVENT_OVER_LIMIT_60,
	MONSTER_EVENT_OVER_LIMIT_LIMIT,
	CLEAR_ALL_CHALLENGE_MISSION,
	CLEAR_ARENA_TRAINING
}
