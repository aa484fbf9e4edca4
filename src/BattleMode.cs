/// <summary>
/// Battle modes; NORMAL is zero and the default, and SCORE_BATTLE is one.
/// </summary>
public enum BattleMode
{
	NORMAL,
	SCORE_BATTLE
}
