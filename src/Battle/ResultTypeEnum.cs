namespace Battle
{
	/// <summary>
	/// The default 0 is ROULETTE_ITEM_REBIRTH, and there is no none value.
	/// </summary>
	public enum ResultTypeEnum {
		ROULETTE_ITEM_REBIRTH,//協力プレイ
		ROULETTE_ITEM,//ルーレット
		SKILL,//スキルの結果
		NEXT_WAVE,
        CONTINUE,
        CHAOTIC,
        BURN,//火傷のダメージ表示
        PASSIVE_SKILL,//パッシブ効果
        PASSIVE_SKILL_MONSTER_ITEM,//パッシブ効果
    }
}
