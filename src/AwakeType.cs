/// <summary>
/// Awake kinds: NONE at zero, then RARE_GACHA and OTHER.
/// </summary>
public enum AwakeType
{
	NONE,
	RARE_GACHA,
	OTHER
}
