/// <summary>
/// Three processing states; NORMAL is value 0 and so the default of any unset field.
/// </summary>
public enum ContextProcessType
{
	NORMAL,
	IN_BUSSINESS_LOGIC,
	IN_TRANSITION
}
