namespace Battle
{
	/// <summary>
	/// Side lookups written from the side: curTeam.TeamOf(model) gives the battle's Team of that
	/// side (null when the battle has none).
	/// </summary>
	public static class TeamEnumExt
	{
		public static Team TeamOf(this TeamEnum team, Battle battle)
		{
			return battle.teams.TeamOf(team);
		}
	}
}
