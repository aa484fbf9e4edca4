/// <summary>
/// Campaign kinds: NONE at zero, then the stamina, drop rate, exp and gold effects.
/// </summary>
public enum CampaignTypeEnum
{
	NONE,
	HALF_STAMINA_COST,
	DOUBLE_DROP_RATE,
	DOUBLE_EXP,
	DOUBLE_GOLD
}
