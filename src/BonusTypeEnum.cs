/// <summary>
/// Bonus kinds: NONE at zero, then coin, exp, drop rate, stamina and point, up to five.
/// </summary>
public enum BonusTypeEnum
{
	NONE,
	INCREASE_COIN,
	INCREASE_EXP,
	INCREASE_DROP_RATE,
	DECREASE_STAMINA,
	INCREASE_POINT
}
