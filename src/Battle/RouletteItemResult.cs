using System;
using System.Collections.Generic;

namespace Battle
{
	/// <summary>
	/// A roulette item placed on a team's board: the point it starts at, its kind and level, how
	/// many points it covers, and for a lasting item (IsItem2) the member it works for and the
	/// cycles it has left.
	/// </summary>
	[Serializable]
	public class RouletteItemResult
	{
		public int RoulettePointIdx { get; set; }
		public ItemTypeEnum Item { get; set; }
		public int ItemLevel { get; set; }
		public int ItemCountTurn { get; set; }
		public int ItemWidth { get; set; }
		public bool IsItem2 { get; set; }
		public string EffectMember { get; set; }
		public int EffectCycle { get; set; }
		public List<string> EffectedMemers { get; set; }

		public RouletteItemResult()
		{
			ItemWidth = 1;
			EffectedMemers = new List<string>();
		}

		public RouletteItemResult(int roulettePointIdx, ItemTypeEnum item, int itemLevel) : this()
		{
			RoulettePointIdx = roulettePointIdx;
			Item = item;
			ItemLevel = itemLevel;
		}
	}
}
