/// <summary>
/// Arena condition kinds: REQUIRE is zero and the default, and FORBID is one.
/// </summary>
public enum ArenaConditionTypeEnum
{
	REQUIRE,
	FORBID
}
