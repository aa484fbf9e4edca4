/*
 * Holds one active state effect from a master record, with a slip value, a remaining turn count
 * that defaults to 1000, and lists of affected skills and points.
 */
using UnityEngine;
using System.Collections.Generic;

namespace Battle
{
	/// <summary>
	/// 状態データ
	/// </summary>
	[System.Serializable]
	public class State
	{
		public string name;
		public AppData.MasterStateEffect masterStateEffect;
		public int slipValue;
		public int countCycle = 1000;  //残りターン
		public List<Skill> effectedSkills = new List<Skill>();
		public List<int> effectedPoint = new List<int>();

		public State(AppData.MasterStateEffect masterState)
		{
			this.masterStateEffect = masterState;
		}

		public State()
		{

		}
	}
}
