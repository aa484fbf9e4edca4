/// <summary>
/// Four arena tip kinds; BATTLE_WIN is zero, so it is the default value.
/// </summary>
public enum ArenaTipTypeEnum
{
	BATTLE_WIN,
	BATTLE_LOSE,
	BATTLE_GIVE_UP,
	ARENA_TOP
}
