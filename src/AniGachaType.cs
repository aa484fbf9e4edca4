/// <summary>
/// Three gacha kinds; FRIEND is zero, so it is the default value.
/// </summary>
public enum AniGachaType
{
	FRIEND,
	MONSTER,
	SKILL
}
