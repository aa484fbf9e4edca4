/// <summary>
/// Animation kinds SMALL, MEDIUM, LARGE, UNIT and AOE, numbered zero to four.
/// </summary>
public enum AnimationTypeEnum
{
	SMALL,
	MEDIUM,
	LARGE,
	UNIT,
	AOE
}
