/// <summary>
/// Eight tiers with NONE at 0, then EASY upward, and EXCELLENT last at 7.
/// </summary>
public enum DifficultTypeEnum
{
	NONE,
	EASY, 
	NORMAL, 
	HARD, 
	VERY_HARD,
	ULTIMATE,
	KINGBOSS,
	EXCELLENT
}
