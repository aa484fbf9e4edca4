/// <summary>
/// Four style values; NONE, at 0, is what an unset field holds.
/// </summary>
public enum CutinStyleTypeEnum
{
	NONE,
	LEFT,
	RIGHT,
	MIDDLE
}
