using System;
using AppData;

namespace Battle
{
	/// <summary>
	/// One co-op attack stop: who attacked and with which skill; the co-op gauge is worked out from
	/// the list of these in a turn.
	/// </summary>
	[Serializable]
	public class SkillResult
	{
		public Character attacker;
		public MasterSkill skill;
	}
}
