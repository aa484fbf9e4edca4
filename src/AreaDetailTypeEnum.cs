/// <summary>
/// Two area detail kinds: NONE as zero and KILLER_MONSTER as one.
/// </summary>
public enum AreaDetailTypeEnum
{
	NONE,
	KILLER_MONSTER
}
