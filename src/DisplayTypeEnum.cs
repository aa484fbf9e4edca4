/// <summary>
/// Three display moments; NONE is 0, the default of an unset field.
/// </summary>
public enum DisplayTypeEnum
{
	NONE,
	START_QUEST,
	END_QUEST
}
