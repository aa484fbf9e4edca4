/// <summary>
/// Three data kinds with ordinals 0 to 2; CARD is the default.
/// </summary>
public enum DataTypeEnum
{
	CARD,
	COIN,
	DIAMOND
}
