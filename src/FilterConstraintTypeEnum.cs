/// <summary>
/// NONE at 0, then six comparison operators from LESS_THAN to GREATER_THAN_OR_EQUAL.
/// </summary>
public enum FilterConstraintTypeEnum
{
	NONE,
	LESS_THAN,
	EQUAL_TO,
	NOT_EQUAL_TO,
	GREATER_THAN,
	LESS_THAN_OR_EQUAL,
	GREATER_THAN_OR_EQUAL
}
