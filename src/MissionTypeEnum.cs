/// <summary>
/// NONE at 0, then five mission kinds from NORMAL_MISSION to PUSH_MISSION.
/// </summary>
public enum MissionTypeEnum
{
	NONE,
	NORMAL_MISSION,
	DAILY_MISSION,
	WEEKLY_MISSION,
	EVENT_MISSION,
	PUSH_MISSION
}
