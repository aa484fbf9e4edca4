/// <summary>
/// DONE is 0, so a default-initialised status reads as DONE, not NEW.
/// </summary>
public enum MissionStatusTypeEnum
{
	DONE,
	COMPLETED,
	NEW,
	VIEWED,
	EXPIRED,
	PRECOMPLETED,
	NOT_COMPLETED,
	// The finished state (reward taken) as most readers name it; same value as DONE.
	NONE = DONE
}
