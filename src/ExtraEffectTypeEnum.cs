/// <summary>
/// Six extra effect kinds with ordinals 0 to 5; SPEND_HP is the default.
/// </summary>
public enum ExtraEffectTypeEnum
{
    SPEND_HP,
    DISABLED_ACTION,
    ADD_STATE_EFFECT,
    EFFECT_PARAM_RANK_TYPE,
	FOCUS_POWER,
	DAMAGE_ALLIES
}
