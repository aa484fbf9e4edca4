/*
 * Holds per-team battle data: fever gauge and its 150 maximum, 24 coop fill flags, roulette
 * results and a first-turn flag.
 */
using UnityEngine;
using System.Collections.Generic;

namespace Battle
{
	[System.Serializable]
	public class Team
	{
		public string name;
		public TeamEnum team;
		public int feverGauge;
		public int feverGaugeMax = 150;
		public bool[] coopFilled = new bool[24];
		public bool isFever = true;
		public bool isCoop = true;
		public List<RouletteItemResult> RouletteItems = new List<RouletteItemResult>();
		public bool IsFirstTurn = true;
	}
}
