/// <summary>
/// Buff stat kinds: NONE at zero, then HP, MP, ATK, DEF and PWR.
/// </summary>
public enum BuffTypeEnum
{
	NONE,
	HP,
	MP,
	ATK,
	DEF,
	PWR
}
