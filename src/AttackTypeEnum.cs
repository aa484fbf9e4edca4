/// <summary>
/// Attack kinds: NONE at zero, then STAB, BEAT, CLAW and SLASH.
/// </summary>
public enum AttackTypeEnum
{
	NONE,
	STAB,
	BEAT,
	CLAW,
	SLASH
}
