/// <summary>
/// NONE at 0, then three gacha sources and three event sources.
/// </summary>
public enum FamilySourceTypeEnum
{
	NONE,
	GACHA_NORMAL,
	GACHA_LIMITED,
	GACHA_REVOLUTION,
	EVENT_NORMAL,
	EVENT_SUPER,
	EVENT_REVOLUTION
}
