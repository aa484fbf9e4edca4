/// <summary>
/// Arena matching outcomes: NONE at zero, then SUCCESS, CANCEL, TIME_OUT and OTHER.
/// </summary>
public enum ArenaMatchingResult
{
	NONE,
	SUCCESS,
	CANCEL,
	TIME_OUT,
	OTHER
}
