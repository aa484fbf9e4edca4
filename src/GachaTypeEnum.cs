/// <summary>
/// NONE is 0. The trailing Japanese comments are display labels only and have no effect on values.
/// </summary>
public enum GachaTypeEnum
{
	NONE,
	FRIEND_GACHA,			// ガチャ
	RARE_MONSTER_GACHA,		// レアモンスターガチャ
	RARE_SKILL_GACHA,		// レアスキル専用ガチャ
	MULTI_SKILL_GACHA,      // ガチャ × n
	RARE_MEDAL,             // ガチャ
    FREE_GACHA,
	GACHA_STEPUP,
	GACHA_CAMPAIGN_MONSTER,
	GACHA_CAMPAIGN_SKILL
}
