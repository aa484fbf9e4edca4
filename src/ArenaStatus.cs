/// <summary>
/// NONE is zero; the later members follow declaration order.
/// </summary>
public enum ArenaStatus
{
	NONE,
	RECEIVED_REWARD,
	SHOW_POPUP,
	DONE
}
