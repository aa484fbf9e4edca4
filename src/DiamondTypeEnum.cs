/// <summary>
/// Two diamond sources; FREE is 0 and therefore the default of unset fields.
/// </summary>
public enum DiamondTypeEnum
{
	FREE,
	BOUGHT
}
