/*
 * Collects hero challenge scoring: each wave result totals its seven score parts, and the final
 * result adds its own five bonuses to the sum of the wave totals. ToDict flattens both into
 * string-keyed dictionaries, nesting the waves as a list. TotalScore is a stored field exported
 * beside the computed SumScore, and nothing here keeps the two equal.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Battle
{
	[Serializable]
	public class HeroChallengeFinalResult
	{
		public List<HeroChallengeWaveResult> WaveResults = new List<HeroChallengeWaveResult>();
		public int TotalScore;
		
		public int AliveMonsterPoint;
		public int CrushingTurnBonus;
		public int HpBonus;
		public int DifferentMonsterBonus;
		public int HighestDamageBonus;

		/// <summary>
		/// Sums each wave's TotalScore, giving 0 when there are no waves.
		/// </summary>
		public int TotalWaveScore
		{
			get
			{
				return WaveResults.Sum(s => s.TotalScore);
			}
		}

		/// <summary>
		/// Adds the five final bonuses to TotalWaveScore; e.g. bonuses totalling 100 and two waves
		/// scoring 300 and 200 give 600.
		/// </summary>
		public int SumScore
		{
			get
			{
				return AliveMonsterPoint + CrushingTurnBonus + HpBonus + DifferentMonsterBonus + HighestDamageBonus + TotalWaveScore;
			}
		}

		public Dictionary<string, object> ToDict()
		{
			return new Dictionary<string, object>()
			{
				{"total_score", TotalScore},
				{"sum_score", SumScore},
				{"alive_monster_point", AliveMonsterPoint},
				{"crushing_turn_bonus", CrushingTurnBonus},
				{ "hp_bonus", HpBonus },
				{ "different_monster_bonus", DifferentMonsterBonus },
				{ "highest_damage_bonus", HighestDamageBonus },
				{ "wave_results", HeroChallengeWaveResult.ToList(WaveResults)}
			};
		}
	}

	[Serializable]
	public class HeroChallengeWaveResult
	{
		public int WaveId;
		public int BattleScore;
		public int CoopFinishPoint;
		public int FourthPlayerFinishBonus;
		public int SpecialSkillFinishBonus;
		public int CriticalFinishBonus;
		public int OverKillBonus;
		public int BattleItemBonus;

		public int TotalScore
		{
			get
			{
				return BattleScore + CoopFinishPoint + FourthPlayerFinishBonus + SpecialSkillFinishBonus + CriticalFinishBonus + OverKillBonus + BattleItemBonus;
			}
		}

		public Dictionary<string, object> ToDict()
		{
			return new Dictionary<string, object>(){
				{ "total_wave_score", TotalScore },
				{ "wave_id", WaveId },
				{ "battle_score", BattleScore },
				{ "coop_finish_point", CoopFinishPoint },
				{ "fourth_player_finish_bonus", FourthPlayerFinishBonus },
				{ "special_skill_finish_bonus", SpecialSkillFinishBonus },
				{ "critical_finish_bonus", CriticalFinishBonus },
				{ "over_kill_bonus", OverKillBonus },
				{ "battle_item_bonus", BattleItemBonus },
			};
		}

		/// <summary>
		/// Maps each wave through ToDict and keeps the list order; a null list throws.
		/// </summary>
		public static List<object> ToList(List<HeroChallengeWaveResult> list)
		{
			var jsonList = new List<object>();
			foreach (var item in list)
			{
				jsonList.Add(item.ToDict());
			}
			return jsonList;
		}
	}
}
