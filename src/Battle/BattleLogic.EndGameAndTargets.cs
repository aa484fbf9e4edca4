/*
 * Ends a battle, decides whether a wipe-out ends the game or moves to the next wave, orders
 * character turns by speed, and chooses targets and random status details. Turn processing calls
 * PreDoSkill at the start of a character's action and PostDoSkill after it. DefineTeamWin sets the
 * turn type to EndGame or NextWave, and EndGame then records rewards, durations and score bonuses
 * and writes the result logs. Every random choice is seeded by GetRandomSeed from the battle start
 * time, the turn total and a per-purpose BattleSeed. The same seed inputs therefore give the same
 * picks.
 */
using AppData;
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
namespace Battle
{
  	public partial class BattleLogic
  	{
  		/// <summary>
  		/// Finalises the result for the team in turn.info.team. When TeamA wins, FeverGold is added
  		/// to the drop rewards as a gold reward.
  		/// </summary>
  		public static void EndGame(Battle model, Turn turn)
  		{
  			if (turn.info.team == TeamEnum.TeamA)
  			{
  				CommonObj.Reward reward = new CommonObj.Reward
  				{
  					RewardType = RewardTypeEnum.GOLD,
  					Num = model.FeverGold
                };

  				model.lstDropReward.Add(reward);
  			}

  			model.BattleResult.TeamWin = turn.info.team;

  			// Adds the time spent in the current turn to the battle duration. A turn that ran
  			// longer than 300000 ms is counted as only 20000 ms.
  			if (model.curTurn != null && model.curTurn.StartTurnDate != 0)
  			{
  				long currentTurnDuration = TimeHelper.CurrentTimeStamp() - model.curTurn.StartTurnDate;
  				if (currentTurnDuration > 300 * 1000) // more than 5 mins
  				{
  					currentTurnDuration = 20 * 1000; // add 20s
                }

  				model.BattleResult.Duration += currentTurnDuration;
  				Logger.LogMe(string.Format("Log Duration: {0}, Start Turn: {1}", model.BattleResult.Duration, model.curTurn.StartTurnDate));
  			}

  			// Auto-play time is capped in the same way. StartAutoDate is reset to 0 so that the
  			// same span is not counted again.
  			if (model.StartAutoDate != 0)
  			{
  				long currentAutoDuration = TimeHelper.CurrentTimeStamp() - model.StartAutoDate;
  				if (currentAutoDuration > 300 * 1000) // more than 5 mins
  				{
  					currentAutoDuration = 20 * 1000; // add 20s
                }
  				model.BattleResult.AutoDuration += currentAutoDuration;
  				model.StartAutoDate = 0;
  			}

  			// The multi-battle time quest is only checked for a real finish: no give-up and a
  			// winning team set.
  			if (!model.BattleResult.IsGiveUp && model.BattleResult.TeamWin != TeamEnum.None)
  			{
  				if (model.BattleInfo == BattleType.MULTI ||
                model.BattleInfo == BattleType.MULTI_BOT)
  				{
  					SF.Get<MissionService>().CompleteQuestClearMultiConditionTime(model.HostPlayer.IsMine, turn.info.team == TeamEnum.TeamA);
  				}
  			}

  			if (model.HostPlayer.IsMine)
  			{
  				var tm = SF.Get<TeamService>();
  				var team = tm.GetCurrentLeader();
  				if (team != null)
  					SF.Get<PopupShopService>().UnlockPopup(model.stage.Id, model.BattleResult.TeamWin == TeamEnum.TeamA, team.AttributeType);
  			}

  			// Score-battle bonuses apply only when TeamA wins and the challenge config exists.
  			// Each bonus is scaled by the stage's HeroChallengeFigureScore percent when a stage is
  			// present.
  			if (model.IsScoreBattle && model.BattleResult.TeamWin == TeamEnum.TeamA)
  			{
  				var config = SF.Get<MasterAppSettingService>().GetConfig<HeroesChallengeConfig>();
  				if (config != null)
  				{
  					// alives holds TeamA's living members, and allMembers also includes the dead
  					// ones. The turn-count, distinct-monster and highest-damage bonuses use
  					// allMembers.
  					var alives = model.Characters(TeamEnum.TeamA, true);
  					var allMembers = model.Characters(TeamEnum.TeamA, true, true);

  					// Example for the turn bonus: TurnBonus 10, highest CountTurn 6 and
  					// CrushingTurnBonus 50 give 200, clamped at 0 if negative. For the HP bonus,
  					// two survivors at 50% and 100% HP with HpBonus 40 give 40*150/4 = 1500 before
  					// rounding. The divisor is fixed at 4 whatever the team size.
  					if (alives.Count > 0)
  					{
  						// bonus 1
  						int maxTurn = allMembers.Max(s => s.CountTurn);
  						// score = (bonus_turn - max_turn) * crushing_turn_bonus
  						model.FinalResult.CrushingTurnBonus = Math.Max((config.TurnBonus - maxTurn) * config.CrushingTurnBonus, 0);
  						// bonus 2
  						model.FinalResult.AliveMonsterPoint = alives.Count * config.NoDieBonus;
  						// bonus 3
  						// ROUND((Hp 怪物 1 + Hp 怪物 2 + Hp 怪物 3 + Hp 怪物 4)*hp_bonus/400)
  						model.FinalResult.HpBonus = PrimitiveHelper.RoundNumber(config.HpBonus * alives.Sum(s => 100.0f * s.hp / s.maxHp) / 4);

  						if (model.stage != null)
  						{
  							model.FinalResult.CrushingTurnBonus = PrimitiveHelper.RoundNumber(model.FinalResult.CrushingTurnBonus * model.stage.HeroChallengeFigureScore / 100.0);
  							model.FinalResult.AliveMonsterPoint = PrimitiveHelper.RoundNumber(model.FinalResult.AliveMonsterPoint * model.stage.HeroChallengeFigureScore / 100.0);
  							model.FinalResult.HpBonus = PrimitiveHelper.RoundNumber(model.FinalResult.HpBonus * model.stage.HeroChallengeFigureScore / 100.0);
  						}
  					}

  					// bonus 4
  					int distinctMemeberCount = allMembers.Select(s => s.masterMonster.Id).Distinct().Count();
  					// This bonus needs at least four different masterMonster Ids among all TeamA
  					// members, dead or alive.
  					if (distinctMemeberCount >= 4)
  					{
  						model.FinalResult.DifferentMonsterBonus = config.DifferentMonsterBonus;
  						if (model.stage != null)
  						{
  							model.FinalResult.DifferentMonsterBonus = PrimitiveHelper.RoundNumber(model.FinalResult.DifferentMonsterBonus * model.stage.HeroChallengeFigureScore / 100.0);
  						}
  					}
  					// bonus 5
  					var max = allMembers.Max(s => s.HighestDamage);
  					// The highest single hit among members is divided by HighestDamageBonus. The
  					// check above keeps this from dividing by zero when the config value is 0 or
  					// negative.
  					if(config.HighestDamageBonus > 0)
  					{
  						model.FinalResult.HighestDamageBonus = PrimitiveHelper.RoundNumber(max / (double)config.HighestDamageBonus);
  						if (model.stage != null)
  						{
  							model.FinalResult.HighestDamageBonus = PrimitiveHelper.RoundNumber(model.FinalResult.HighestDamageBonus * model.stage.HeroChallengeFigureScore / 100.0);
  						}
  					}
  				}
  			}

  			// TotalScore is the summed score, capped at HeroChallengeMaxScore only when that cap
  			// is positive. Example: SumScore 1200 with a cap of 1000 gives 1000.
  			if (model.IsScoreBattle)
  			{
  				model.FinalResult.TotalScore = model.FinalResult.SumScore;
  				if (model.stage != null && model.stage.HeroChallengeMaxScore > 0 && model.FinalResult.SumScore > model.stage.HeroChallengeMaxScore)
  				{
  					model.FinalResult.TotalScore = model.stage.HeroChallengeMaxScore;
  				}
  			}

  			model.BattleResult.actionType = model.IsScoreBattle ? ActionLogType.HERO_CHALLENGE_BATTLE_RESULT_END : ActionLogType.BATTLE_RESULT_END;

  			// Simulated battles skip the timestamp, the action log and the analytics event. Each
  			// serialized result field becomes one key/value pair of the BATTLE_RESULT_END event.
  			if (!model.IsSimualtion)
  			{
  				model.BattleResult.time = TimeHelper.CurrentTimeStamp();
  				ActionWriter.InitWithAction(model.BattleResult).Write();
  				var dicInfo = model.BattleResult.Serialize();
  				var logEndBattle = new GarveTec.LANBETOLogBuilder();
  				logEndBattle.SetName ("BATTLE_RESULT_END");
  				foreach (var item in dicInfo)
  				{
  					logEndBattle.Append (item.Key,item.Value);
  				}
  				GarveTec.LANBETOLog.LogEvent (logEndBattle);
  			}
  		}

  		/// <summary>
  		/// The acting team is the current turn's team, or TeamA when there is no current turn.
  		/// Nothing changes unless one side has no living characters left.
  		/// </summary>
  		public static void DefineTeamWin(Battle model, Turn turn)
  		{
  			TeamEnum t = TeamEnum.TeamA;
  			if (model.curTurn != null)
  			{
  				t = model.curTurn.info.team;
  			}

  			bool winBattle = model.Characters(t.EnemyTeam()).Count == 0;
  			bool loseBattle = model.Characters(t).Count == 0;

  			// no one is die
  			if (!winBattle && !loseBattle)
  				return;

  			bool endGame = false;
  			// PvP ends on any wipe-out. Other modes end only when no waves remain or TeamA is
  			// wiped out. Otherwise the turn becomes NextWave, which brings in the next enemy wave.
  			if (model.BattleInfo == BattleType.PVP)
  			{
  				endGame = true;
  			}
  			else if (model.waves.Count == 0 || model.Characters(TeamEnum.TeamA).Count == 0)
  			{
  				endGame = true;
  			}

  			if (endGame)
  			{
  				turn.info.type = TurnEnum.EndGame;
  				// For Hisory pvp
  				turn.info.team = winBattle ? t : t.EnemyTeam();
  				// If both sides are wiped out in a non-PvP battle, the game ends through TeamA
  				// being empty. If waves still remain, TeamB is named the winner instead of the
  				// acting team.
  				if (model.BattleInfo != BattleType.PVP && winBattle && loseBattle && model.waves.Count > 0)
  				{
  					turn.info.team = TeamEnum.TeamB;
  				}
  			}
  			else
  			{
  				turn.info.type = TurnEnum.NextWave;
  			}
  		}

  		/// <summary>
  		/// Example: a StartDate ending in 345, a seed that casts to 3, and TotalTurn 4 give 3*5*345
  		/// = 5175. A StartDate ending in 000 uses 1 in place of 0 so the seed is not zero. The long
  		/// product is truncated to int.
  		/// </summary>
  		public static int GetRandomSeed(Battle model, BattleSeed seed = BattleSeed.DEFAULT)
  		{
  			long mod = model.StartDate % 1000;
  			long val = (int)seed * (model.BattleResult.TotalTurn + 1) * Math.Max(mod, 1);
  			return (int)val;
  		}

  		/// <summary>
  		/// Returns the character owning the fastest speed slot that has not acted yet in the
  		/// current round. model.sortTurn holds the slot keys already taken, and model.allSortTurn
  		/// holds the full ordered list of slots.
  		/// </summary>
  		private static Character SortNextTurn(Battle model)
  		{
  			Character nextCharacter = null;

  			//remove die char
  			List<Character> lstChar = model.Characters(TeamEnum.None);

  			//sort same speed 
  			Character c = null;
  			// Swaps whenever the earlier CollectionNo is smaller, leaving living characters in
  			// descending CollectionNo before the speed sort.
  			int num = lstChar.Count;
  			for (int i = 0; i < num - 1; i++)
  			{
  				for (int j = (i + 1); j < num; j++)
  				{
  					if (lstChar[i].masterMonster.CollectionNo.CompareTo(lstChar[j].masterMonster.CollectionNo) < 0)
  					{
  						c = lstChar[i];
  						lstChar[i] = lstChar[j];
  						lstChar[j] = c;
  					}
  				}
  			}

  			Dictionary<string, long> speedBySlot = new Dictionary<string, long>();

  			foreach (var item in lstChar)
  			{
  				// Tie-break random speeds are rolled only at the start of a round, when sortTurn
  				// is empty or already covers at least as many slots as there are characters.
  				if (model.sortTurn.Count == 0 || model.sortTurn.Count >= (lstChar.Count))
  				{
  					item.randomSpeed = RandomService.RandomRange(1, 10000, GetRandomSeed(model, BattleSeed.SPEED_MONSTER));
  				}

  				// Each character has slot "_1", plus "_2" and "_3" when Spd2 or Spd3 is positive,
  				// so a fast character can act up to three times per round. Keys must be unique, so
  				// a repeated character code would make Add throw.
  				speedBySlot.Add(item.code + "_1", item.speed);
  				if (item.Spd2 > 0)
  				{
  					speedBySlot.Add(item.code + "_2", item.speed2);
  				}
  				if (item.Spd3 > 0)
  				{
  					speedBySlot.Add(item.code + "_3", item.speed3);
  				}
  			}

  			List<KeyValuePair<string, long>> sortedSlots = new List<KeyValuePair<string, long>>(speedBySlot);
  			// Sorts slots by descending speed. On equal speed, the two-character suffix is
  			// stripped to look up both characters, and the higher randomSpeed goes first.
  			sortedSlots.Sort((firstPair, nextPair) =>
  			{
  			var val = nextPair.Value.CompareTo(firstPair.Value);
  			if (val == 0)
  			{
  				var nextcode = nextPair.Key.Remove(nextPair.Key.Length - 2, 2);
  				var nextchar = model.CharacterByCode(nextcode);
  				var firstcode = firstPair.Key.Remove(firstPair.Key.Length - 2, 2);
  				var firstchar = model.CharacterByCode(firstcode);
  				if (firstchar != null && nextchar != null)
  					return nextchar.randomSpeed.CompareTo(firstchar.randomSpeed);
  			}
  			return val;
  			});

  			model.allSortTurn.Clear();
  			foreach (var item in sortedSlots)
  			{
  				model.allSortTurn.Add(item.Key);
  			}

  			//reset sortTurn
  			int actedCount = 0;
  			for (int i = 0; i < model.allSortTurn.Count; i++)
  			{
  				if (model.sortTurn.Contains(model.allSortTurn[i]))
  				{
  					actedCount++;
  				}
  			}

  			// Once every current slot appears in sortTurn, the round is over and sortTurn is
  			// cleared so all slots can act again.
  			if (actedCount == model.allSortTurn.Count)
  			{
  				model.sortTurn.Clear();
  			}

  			//get sortTurn
  			List<string> waitingSlots = new List<string>();
  			for (int i = 0; i < model.allSortTurn.Count; i++)
  			{
  				if (!model.sortTurn.Contains(model.allSortTurn[i]))
  				{
  					waitingSlots.Add(model.allSortTurn[i]);
  				}
  			}

  			// The first waiting slot is marked as taken, and its suffix is stripped to find the
  			// character. If no slot is waiting, null is returned.
  			string monsterCode = waitingSlots.FirstOrDefault();
  			if (!string.IsNullOrEmpty(monsterCode))
  			{
  				model.sortTurn.Add(monsterCode);
  				monsterCode = monsterCode.Remove(monsterCode.Length - 2, 2);
  				nextCharacter = model.CharacterByCode(monsterCode);
  			}

  			return nextCharacter;
  		}

  		/// <summary>
  		/// Runs only when the acting character completes a full cycle. It advances all cycle-based
  		/// counters for that character and for its team's roulette items.
  		/// </summary>
  		public static void PreDoSkill(Battle model)
  		{
  			var character = model.curTurn.character;

  			//complete a full cycle
  			if (BattleService.IsCompleteCycle(model, character))
  			{
  				var lstRouletteItem = model.TeamOf(character.team).RouletteItems;

  				var members = model.Characters(character.team);
  				foreach (var item in lstRouletteItem)
  				{
  					// Only item2 roulette items with cycles left are tracked. An item loses one
  					// EffectCycle once every living team member has completed a cycle since its
  					// last decrement, and its member record is then cleared.
  					if (!item.IsItem2 || item.EffectCycle <= 0) continue;

  					if (!item.EffectedMemers.Contains(character.code))
  					{
  						item.EffectedMemers.Add(character.code);
  					}

  					int count = 0;
  					foreach (var mem in members)
  					{
  						if (item.EffectedMemers.Contains(mem.code))
  						{
  							count++;
  						}
  					}

  					if (count == members.Count)
  					{
  						item.EffectedMemers.Clear();
  						item.EffectCycle--;
  					}
  				}

  				// Status, parameter-change and disable counters drop by one per cycle. PostDoSkill
  				// later removes entries whose countCycle has reached 0 or below.
  				foreach (var item in character.StatusList)
  				{
  					item.countCycle--;
  				}

  				character.TotalCycle++;

  				if (character.DisableCycle > 0)
  				{
  					character.DisableCycle--;
  				}

  				if (character.PreparationReaction != null)
  				{
  					character.PreparationReaction.DisableCycle--;
  				}

  				foreach (var item in character.ListChangeParameters)
  				{
  					item.countCycle--;
  				}
  			}
  		}

  		//Phase: After Attack
  		public static void PostDoSkill(Battle model)
  		{
  			Turn turn = model.curTurn;
  			if (turn.info.type != TurnEnum.Skill && turn.info.type != TurnEnum.NextWave) return;

  			// After a special skill, the only cleanup is dropping a preparation reaction whose
  			// DisableCycle has gone below zero. All other cleanup runs only for the other skill
  			// types or NextWave.
  			if (turn.info.skillType == SkillTypeEnum.Special && turn.info.type != TurnEnum.NextWave)
  			{
  				if (turn.character.PreparationReaction != null && turn.character.PreparationReaction.DisableCycle < 0)
  				{
  					turn.character.PreparationReaction = null;
  				}
  			}
  			else
  			{
  				// Each living character loses passive effects that came from a now-dead character
  				// or are HP_RECOVERY. The two LAST_* parameter effects are never removed here.
  				var dieChar = model.Characters(TeamEnum.None, false, true);
  				foreach (var item in model.Characters(TeamEnum.None))
  				{
  					item.PassiveEffectList.RemoveAll(p => p.passiveEffect.EffectType != PassiveEffectTypeEnum.LAST_CHANGE_PARAMETER
                                                          && p.passiveEffect.EffectType != PassiveEffectTypeEnum.LAST_CHANGE_RANK_PARAMETER
                                                          && (
                                                              dieChar.Contains(p.character) || p.passiveEffect.EffectType == PassiveEffectTypeEnum.HP_RECOVERY
                                                          ));

  					foreach (var ef in turn.passiveEffects)
  					{
  						// Items with limited action time that were triggered this turn are taken
  						// from whichever of the character's two item slots holds the same Id.
  						if (ef.character != null && ef.character.code == item.code && ef.MonsterItem != null && ef.MonsterItem.IsLimitActionTime)
  						{
  							if (item.monsterItem != null && item.monsterItem.Id == ef.MonsterItem.Id)
  								item.monsterItem = null;
  							if (item.monsterItem2 != null && item.monsterItem2.Id == ef.MonsterItem.Id)
  								item.monsterItem2 = null;
  						}
  					}
  				}

  				// A roulette item is used up only when the turn was not skipped and was a real
  				// skill turn. item2 entries whose EffectCycle has reached 0 are then purged.
  				if (!turn.iSkip && turn.info.type != TurnEnum.NextWave)
  				{
  					var usedItem = BattleService.GetRouletteItem(model, turn, -1);
  					model.TeamOf(turn.info.team).RouletteItems.Remove(usedItem);

  					model.TeamOf(turn.info.team).RouletteItems.RemoveAll(s => s.IsItem2 && s.EffectCycle == 0);
  				}

  				{
  					// Expired statuses are kept in RemoveStatusList before removal, so that later
  					// code can read which statuses ended. The parameter cache is cleared before
  					// expired parameter changes are dropped.
  					turn.character.RemoveStatusList = turn.character.StatusList.Where(s => s.countCycle <= 0).ToList();

  					turn.character.StatusList.RemoveAll(s => s.countCycle <= 0);

  					if (turn.character.ListChangeParameters.Any(s => s.countCycle <= 0))
  					{
  						turn.character.ClearCacheParameter();
  						turn.character.ListChangeParameters.RemoveAll(s => s.countCycle <= 0);
  					}

  					var statusList = turn.character.StatusList.Select(s => s.masterStateEffect.StatusType);
  					foreach (var skill in turn.character.activeSkills)
  					{
  						// The condition groups as (status no longer present and not FREEZED) or
  						// PARALYSED. FREEZED marks therefore stay on skills, and PARALYSED is
  						// always cleared and re-rolled below for each remaining paralysis.
  						skill.skillStatus.RemoveAll(s => !statusList.Contains(s) && s != StatusTypeEnum.FREEZED || s == StatusTypeEnum.PARALYSED);
  					}

  					var paralysedStatus = turn.character.StatusList.Where(s => s.masterStateEffect.StatusType == StatusTypeEnum.PARALYSED);

  					foreach (var item in paralysedStatus)
  					{
  						var indexes = RandomUniqueIndex(turn.character.activeSkills.Count, item.masterStateEffect.DisableSkillNumber, GetRandomSeed(model, BattleSeed.PARALYSED));
  						foreach (var index in indexes)
  						{
  							turn.character.activeSkills[index].skillStatus.Add(StatusTypeEnum.PARALYSED);
  						}
  					}
  				}
  			}

  			// CountTurn advances for normal turns, unless the team's coop gauge is full, or its
  			// fever gauge is full and the skill was an attack. While IsForceFever is set,
  			// CountTurn does not advance at all.
  			if (turn.info.type != TurnEnum.EndGame && turn.info.type != TurnEnum.NextWave)
  			{
  				TeamEnum team = TeamEnum.TeamA;
  				if (model.curTurn != null)
  				{
  					team = model.curTurn.info.team;
  				}

  				if (!model.IsForceFever)
  				{
  					if (model.curTurn != null && model.TeamOf(team).IsCoopFull())
  					{
  						return;
  					}

  					if (model.curTurn != null && model.TeamOf(team).IsFeverFull()
  						&& model.curTurn.useSkill != null && model.curTurn.useSkill.masterSkill.IsAttack)
  					{
  						return;
  					}
  					foreach (var item in model.Characters(TeamEnum.None))
  					{
  						// In PvP, only the acting team's characters count the turn. Otherwise
  						// every living character counts it, but only on TeamA's turns.
  						if (model.BattleInfo == BattleType.PVP)
  						{
  							if (turn.info.team == item.team)
  								item.CountTurn++;
  						}
  						else
  						{
  							if (turn.info.team == TeamEnum.TeamA)
  								item.CountTurn++;
  						}
  					}
  				}
  			}
  		}

  		public static void SpecialSkill(Battle model, Turn turn)
  		{
  			Skill(model, turn);
  		}

  		public static void DoSpecialSkill(Battle model, Turn turn, ResultTypeEnum doType = ResultTypeEnum.SKILL)
  		{
  			DoSkill(model, turn, ResultTypeEnum.SKILL);
  			turn.character.CurrentTurnNum = turn.character.MaxTurnNum;
  		}

  		//Random status affect to target
  		public static bool RandomSuccess(Battle model, int rate)
  		{
  			return RandomService.RandomRange(1, 100, GetRandomSeed(model, BattleSeed.DEFAULT)) <= rate;
  		}

  		/// <summary>
  		/// Draws up to number distinct indices from 0..totalIndex-1, leaving out any in
  		/// lstExceptIndx, and stops early when the pool runs out. Example: total 5, number 2,
  		/// except {1} gives the pool {0,2,3,4}. Each pick is removed from the pool, so two
  		/// different indices are returned.
  		/// </summary>
  		public static List<int> RandomUniqueIndex(int totalIndex, int number, int seed = 0, List<int> lstExceptIndx = null)
  		{
  			List<int> tgReffIds = new List<int>();
  			List<int> tmpList = new List<int>();

  			for (int j = 0; j < totalIndex; j++)
  			{
  				tmpList.Add(j);
  			}

  			//get list except except idx
  			if (lstExceptIndx != null)
  			{
  				List<int> tmpListEx = new List<int>();
  				for (int j = 0; j < tmpList.Count; j++)
  				{
  					if (lstExceptIndx.Contains(tmpList[j]))
  						continue;

  					tmpListEx.Add(tmpList[j]);
  				}
  				tmpList = tmpListEx;
  			}

  			for (int j = 0; j < number; j++)
  			{
  				if (tmpList.Count == 0) break;

  				int rand = RandomService.RandomRange(0, (tmpList.Count - 1), seed);

  				tgReffIds.Add(tmpList[rand]);

  				tmpList.RemoveAt(rand);
  			}

  			return tgReffIds;
  		}

  		/// <summary>
  		/// Builds a status instance for target. FREEZED and SLEEP keep the State's own countCycle,
  		/// and every other status rolls its cycle count between MinCycle and MaxCycle.
  		/// </summary>
  		private static State GenerateState(Battle model, MasterStateEffect stateEffect, Character target)
  		{
  			var state = new State(stateEffect);
  			if (stateEffect.StatusType != StatusTypeEnum.FREEZED && stateEffect.StatusType != StatusTypeEnum.SLEEP)
  			{
  				state.countCycle = RandomService.RandomRange(stateEffect.MinCycle, stateEffect.MaxCycle, GetRandomSeed(model, BattleSeed.BAD_STATUS));
  			}

  			switch (stateEffect.StatusType)
  			{
  				// These statuses pick DisableSkillNumber distinct active skills at random. The
  				// same skill cannot be chosen twice.
  				case StatusTypeEnum.PARALYSED:
  				case StatusTypeEnum.FREEZED:
  				case StatusTypeEnum.DARKNESS:
  					var ids = RandomUniqueIndex(target.activeSkills.Count, stateEffect.DisableSkillNumber, GetRandomSeed(model, BattleSeed.PARALYSED));
  					foreach (var id in ids)
  					{
  						state.effectedSkills.Add(target.activeSkills[id]);
  					}
  					break;
  				// A skill is sealed only if it matches each non-empty filter: attribute, alias,
  				// and at least one of its effect scopes. An empty filter list matches every skill.
  				case StatusTypeEnum.SEALED:
  					foreach (var item in target.activeSkills)
  					{
  						var skill = item.masterSkill;
  						if (skill == null) continue;
  						if (stateEffect.SkillAttributeList.Count > 0 && stateEffect.SkillAttributeList.All(s => s.Type != skill.AttributeType.ToString()))
  						{
  							continue;
  						}
  						if (stateEffect.SkillAliasList.Count > 0 && stateEffect.SkillAliasList.All(s => s.Type != skill.SkillAliasType.ToString()))
  						{
  							continue;
  						}
  						if (stateEffect.SkillScopeList.Count > 0 && stateEffect.SkillScopeList.All(s => skill.EffectScopeList.All(e => s.Type != e.ToString())))
  						{
  							continue;
  						}
  						state.effectedSkills.Add(item);
  					}
  					break;
  				case StatusTypeEnum.MERO_MERO:
  					// Chooses DisablePointNumber distinct points out of 24.
  					state.effectedPoint = RandomUniqueIndex(24, stateEffect.DisablePointNumber, GetRandomSeed(model, BattleSeed.MERO_MERO));
  					break;
  				case StatusTypeEnum.CHAOTIC:
  					// Disables the lowest-rarity skills first. A skill with IsMiss is treated as
  					// 10 rarity steps lower, so such skills are taken before the rest.
  					state.effectedSkills.AddRange(target.activeSkills.OrderBy(s => (RarityTypeEnum)((int)s.masterSkill.RarityType - (s.masterSkill.IsMiss ? 10 : 0))).Take((int)stateEffect.DisableSkillNumber));
  					break;
  				case StatusTypeEnum.SLIP:
  					state.slipValue = RandomService.RandomRange(stateEffect.SlipPointNumberFrom, stateEffect.SlipPointNumber, GetRandomSeed(model, BattleSeed.SLIP));
  					break;
  			}

  			return state;
  		}

  		//define target of skill    
  		public static List<Character> DefineTarget(Battle model, Turn turn, ScopeTypeEnum scope, AttributeTypeEnum attribute = AttributeTypeEnum.ALMIGHTY, 
			Character character = null, bool isLiveTargets = true, bool isDieTargets = false)
  		{
  			List<Character> lstTarget = new List<Character>();
  			if (character == null)
  			{
  				character = turn.character;
  			}

  			bool isAssign = character != turn.character;

  			switch (scope)
  			{
  				case ScopeTypeEnum.SELF:
  					{
  						lstTarget.Add(character);
  					}
  					break;
  				case ScopeTypeEnum.ONE_ENEMY:
  					{
  						if (turn.targetEnemy == null || isAssign)
  						{
  							// NPCs, and targeting of dead characters only, use the enemy rule
  							// selection. Player-side characters get the lowest-endurance choice.
  							turn.targetEnemy = AutoSelectTarget(attribute, character,
								model.Characters(character.team.EnemyTeam(), isLiveTargets, isDieTargets), model, character.IsNpc() || (!isLiveTargets && isDieTargets));
  						}
  						lstTarget.Add(turn.targetEnemy);
  					}
  					break;
  				case ScopeTypeEnum.ONE_ALLY:
  					{
  						if (turn.targetAlly == null || isAssign)
  						{
  							turn.targetAlly = AutoSelectTarget(attribute, character, 
								model.Characters(character.team, isLiveTargets, isDieTargets), model, character.IsNpc() || (!isLiveTargets && isDieTargets));
  						}
  						lstTarget.Add(turn.targetAlly);
  					}
  					break;
  				case ScopeTypeEnum.ALL_ENEMIES:
  					{
  						lstTarget.AddRange(model.Characters(character.team.EnemyTeam(), isLiveTargets, isDieTargets));
  					}
  					break;
  				case ScopeTypeEnum.ALL_ALLIES:
  					{
  						lstTarget.AddRange(model.Characters(character.team, isLiveTargets, isDieTargets));
  					}
  					break;
  				case ScopeTypeEnum.ALL:
  					{
						lstTarget.AddRange(model.Characters(TeamEnum.None, isLiveTargets, isDieTargets));
  					}
  					break;
  			}

			lstTarget.RemoveAll(s => s == null);
  			return lstTarget;
  		}

  		/// <summary>
  		/// Returns null for no targets. Otherwise it returns either the rule-based choice or the
  		/// target with the lowest hp*Def divided by the attribute resistance.
  		/// </summary>
  		public static Character AutoSelectTarget(AttributeTypeEnum attribute, Character character, List<Character> targets, Battle model,
                                               bool isRandomSelect = false)
  		{
  			//no target to select
  			if (targets == null || targets.Count == 0)
  			{
  				return null;
  			}

  			Character selected = null;
  			if (isRandomSelect)
  			{
  				selected = EnemySelectTarget(attribute, character, targets, model);
  			}
  			else
  			{
  				var ordered = targets.OrderBy(s =>  (long)s.hp * (long)s.Def / DamageFormular.GetResitAttribute(attribute, s.attribute));
                selected = ordered.ElementAt(0);
  			}

  			return selected;
  		}

  		
		/// <summary>
		/// Rules are tried in the order listed for the character, and the first one that yields a
		/// target wins. HIGHEST_DAMAGE without a current skill, or IN_STATUS with no match, moves
		/// on to the next rule.
		/// </summary>
		private static Character EnemySelectTarget(AttributeTypeEnum attribute, Character character, List<Character> targets, Battle model)
		{
			Character selected = null;
			List<MasterEnemy.RuleSelectTarget> rules = character.RuleSelectTargets;
			foreach (var rule in rules)
			{
				switch (rule.RuleType)
				{
					case RuleType.HIGHEST_DAMAGE:
						{
							Dictionary<Character, long> damageByTarget = new Dictionary<Character, long>();
							var skill = model.curTurn.useSkill;
							if (skill != null)
							{
								foreach (var target in targets)
								{
									List<EffectResult> lstEffectResult = new List<EffectResult>();
									var skillEffects = skill.masterSkill.ListMasterSkillEffect.Where(s => s.IsAtkEffect).ToList();
									foreach (var skillEffect in skillEffects)
									{
										var effect = new EffectResult();
										effect.curCharacter = character;
										effect.target = target;
										effect.skill = skill.masterSkill;
										effect.skillEffect = skillEffect;
										// Simulates each attack effect of the current skill on
										// every target through DamageEnemy. The summed values are
										// negated so the target taking the most damage sorts
										// first.
										lstEffectResult.Add(DamageEnemy(model, effect, 1.0f, false));
									}

									long damage = -1L*lstEffectResult.Sum(s => s.value);
									damageByTarget.Add(target,damage);
								}

								var first = damageByTarget.OrderByDescending(s => s.Value).FirstOrDefault();
								return first.Key;
							}
						}
						break;
					case RuleType.HIGHEST_ENDURANCE:
						{
							return targets.OrderByDescending(s => (long)s.hp * (long)s.Def / DamageFormular.GetResitAttribute(attribute, s.attribute)).FirstOrDefault();
						}
					case RuleType.LOWEST_ENDURANCE:
						{
							return targets.OrderBy(s => (long)s.hp * (long)s.Def / DamageFormular.GetResitAttribute(attribute, s.attribute)).FirstOrDefault();
						}
					case RuleType.IN_STATUS:
						{
							List<Character> targetInStatus = targets.Where(item => item.StatusList.Select(s => s.masterStateEffect.StatusType).Any(s => rule.StatusList.Contains(s.ToString()))).ToList();
							if (targetInStatus.Any())
							{
								return ListUltis.RandomElement(targetInStatus, RandomService.GetRandom(GetRandomSeed(model, BattleSeed.SELECT_TARGET)));
							}
						}
						break;
				}
			}

			// Seeded fallback when no rule chose a target. The offset range start..start+count
			// minus start gives an index from 0 to count-1. Example: start 4000 and 3 targets give
			// an index of 0, 1 or 2.
			if (selected == null)
			{
				System.Random rd = new System.Random(GetRandomSeed(model, BattleSeed.SELECT_TARGET));
				try
				{
					int start = rd.Next(0, 10000);
					int idx = rd.Next(start, start + targets.Count) - start;
					selected = targets[idx];
				}
				catch (Exception)
				{
					var idx = rd.Next(0, targets.Count);
					selected = targets[idx];
				}
			}

			return selected;
		}
	}
}
