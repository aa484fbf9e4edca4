/// <summary>
/// Assessment kinds POSITION, DAMAGE and BUFF, numbered zero to two.
/// </summary>
public enum AssessType
{
	POSITION,
	DAMAGE,
	BUFF
}
