/// <summary>
/// Three campaign kinds with ordinals 0 to 2; GACHA_MONSTER_BATCH is the default.
/// </summary>
public enum GachaCampaignTypeEnum
{
	GACHA_MONSTER_BATCH,
    GACHA_SKILL_FREE,
	GACHA_SKILL_BATCH
}
