using System;
using System.Collections.Generic;

namespace Battle
{
	/// <summary>
	/// A fighter's preparation (charging) state: the skill it prepares, the codes of the fighters
	/// that reacted to it, and the cycles it stays unable to act (counted down each cycle; the
	/// state is dropped once below zero).
	/// </summary>
	[Serializable]
	public class PreparationEffect
	{
		public int DisableCycle { get; set; }
		public List<string> EffectReaction { get; set; }
		public Skill UsedSkill { get; set; }

		public PreparationEffect()
		{
			EffectReaction = new List<string>();
		}
	}
}
