/// <summary>
/// Eighteen effect kinds with NONE at 0 and MISS last at 17; reordering members changes their
/// stored integers.
/// </summary>
public enum EffectTypeEnum
{
	NONE,
	KILLER_MONSTER,
	ATTACK_ATTRIBUTE,
	KILLER_ATTRIBUTE,
	KILLER_CLASS,
	KILLER_STATE,
	FIXATION_DAMAGE,
	ADD_STATE_EFFECT,
	RECOVERY,
	REMOVE_STATE_EFFECT,
	REACTION_PREPARATION,
	CHANGE_PARAMETER,
	CHANGE_CRITICAL,
	DISABLE_CRITICAL,
	REBIRTH,
	ADD_GOLD,
	RESET_PARAMETER,
	MISS,
}
