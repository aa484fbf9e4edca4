using System;

namespace Battle
{
	/// <summary>
	/// Outcome of a special-skill action: the acting fighter's control, the skill it fires, its
	/// target, and in a big fight the side that won it.
	/// </summary>
	public class SpecialSkillResult
	{
		public CharacterControl charControl;
		public Skill skill;
		public Character target;
		public TeamEnum bigFight;
	}
}
