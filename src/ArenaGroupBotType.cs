/// <summary>
/// Arena bot groups: TRAINING at zero as the default, then MAIN and OFF_SEASON.
/// </summary>
public enum ArenaGroupBotType
{
	TRAINING,
	MAIN,
	OFF_SEASON
}
