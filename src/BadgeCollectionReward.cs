/// <summary>
/// Badge collection reward states, from NONE at zero up to OVER_LIMIT at five.
/// </summary>
public enum BadgeCollectionReward
{
	NONE,
	NORMAL_COMPLETE,
	FULL_COMPLETE,
	NEW,
	LIMIT,
	OVER_LIMIT
}
