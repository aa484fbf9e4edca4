/// <summary>
/// Four reward kinds; FIRST_CLEAR is 0, while NONE sits last at 3.
/// </summary>
public enum FirstClearRewardType
{
	FIRST_CLEAR,
	SINGLE,
	NO_CONTINUE,
	NONE,
}
