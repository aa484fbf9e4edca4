/*
 * Classifies passive results; PRE is zero and so the default.
 */
namespace Battle
{
	public enum PassiveResultTypeEnum 
	{
		PRE,
		POST,
		IN,//攻撃した時のアイテムドロップパッシブ
        MONSTER_ITEM,//モンスターのアイテム装着時のドロップパッシブ
        EFFECT_PASSIVE,//スキル等による
        NEXT_WAVE,
	}
}
