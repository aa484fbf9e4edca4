/// <summary>
/// Buff filter type with a single member, NONE, equal to zero.
/// </summary>
public enum BuffFilterTypeEnum
{
	NONE
}
