/// <summary>
/// Three alert states: NONE at zero, then ALERT and BANNED.
/// </summary>
public enum AlertStatus
{
	NONE,
	ALERT,
	BANNED
}
