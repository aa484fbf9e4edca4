/// <summary>
/// Category kinds, from NONE at zero and EVENT at one up to ADVENT at nine.
/// </summary>
public enum CategoryTypeEnum
{
	NONE,
	EVENT,
	OTHER,
	BUG,
	CAMPAIGN,
	UPDATE,
	MAINTENANCE,
	IMPORTANT,
	GACHA,
	ADVENT
}
