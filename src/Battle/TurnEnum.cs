namespace Battle
{
	/// <summary>
	/// Turn kinds numbered from zero; BigFight is last at six, after EndGame.
	/// </summary>
	public enum TurnEnum {
		None, Skill, Fever, Coop, NextWave, EndGame,
		BigFight,
	}
}
