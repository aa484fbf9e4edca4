/// <summary>
/// Condition kinds: NONE at zero, ALWAYS at one and HP at two.
/// </summary>
public enum ConditionTypeEnum
{
	NONE,
	ALWAYS,
	HP
}
