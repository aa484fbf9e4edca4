/*
 * Captures one battle character's end-of-match statistics and identity as a flat, settable record
 * for the per-player result lists, copying values from the character and its master monster when
 * constructed.
 */
using AppData;
using UnityEngine;
using static DataTable;
using Gameprotobuf;

namespace PvPData
{
	public class EvrarioMonsterDetail
	{
		public EvrarioMonsterDetail(Battle.Character character, string classId)
		{
			Name = character.masterMonster.Title;
			TotalDamage = character.TotalDamage;
			HighestDamage = character.HighestDamage;
			// RouletteTimes and TotalTurn are both read from TotalCycle, so the two always start
			// out equal.
			RouletteTimes = character.TotalCycle;
			MissTimes = character.TotalMiss;
			TotalTurn = character.TotalCycle;
			KillTimes = character.TotalKill;
			Icon = character.masterMonster.ThumbnailImageId;
			MonsterData = character.userMonster;
			IconClass = classId;
		}

		public AppData.UserMonster MonsterData { get; set; }
		public string Name { get; set; }
		public long TotalDamage { get; set; }
		public long HighestDamage { get; set; }
		public int RouletteTimes { get; set; }
		public int MissTimes { get; set; }
		public int TotalTurn { get; set; }
		public int KillTimes { get; set; }
		public string Icon { get; set; }
		public string IconClass { get; set; }
	}
}
