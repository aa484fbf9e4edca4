/// <summary>
/// Six record change kinds: NONE, INSERT, DELETE, UPDATE, OVERWRITE and SYNC_ONLY.
/// </summary>
public enum ActionTypeEnum
{
	NONE,
	INSERT,
	DELETE,
	UPDATE,
	OVERWRITE,
	SYNC_ONLY
}
