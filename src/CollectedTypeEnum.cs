/// <summary>
/// Collection completion states NONE, NORMAL_COMPLETE and FULL_COMPLETE, numbered zero to two.
/// </summary>
public enum CollectedTypeEnum
{
	NONE,
	NORMAL_COMPLETE,
	FULL_COMPLETE
}
