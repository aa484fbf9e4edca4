/// <summary>
/// Battle type filter in which ALL is zero and NONE comes last, at three.
/// </summary>
public enum BattleTypeEnum
{
	ALL,
	MULTI,
	SINGLE,
	NONE
}
