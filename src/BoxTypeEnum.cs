/// <summary>
/// Box kinds NONE, MONSTER, SKILL and MATERIAL, numbered zero to three.
/// </summary>
public enum BoxTypeEnum
{
	NONE,
	MONSTER,
	SKILL,
	MATERIAL
}
