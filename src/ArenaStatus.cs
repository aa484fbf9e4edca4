/// <summary>
/// NONE is zero; the later members follow declaration order.
/// </summary>
public enum ArenaStatus
{
	NONE,
	RECEIVED_REWARD,
	SHOW_POPUP,
	DONE,
	// A season record is created with the default status and takes the server's data only while
	// in progress, so the online (PROGRESSING) and offline (DOING) names both stand for zero.
	PROGRESSING = NONE,
	DOING = NONE
}
