/// <summary>
/// Collection result states; ALL follows FULL_COMPLETE, so it holds the highest value, three.
/// </summary>
public enum AnimCollectedResultEnum
{
	NONE,
	NORMAL_COMPLETE,
	FULL_COMPLETE,
	ALL
}
