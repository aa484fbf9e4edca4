using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using AppData;
using UnityEngine;

namespace Battle
{
	/// <summary>
	/// The choices the game makes instead of a player: where an auto or bot roulette stops (the
	/// skill worth most against the field as it stands), where an enemy's roulette stops (its
	/// scripted scenarios first, then by the same worth, as sharp as its difficulty), how the
	/// special skill minigame is tapped, and whole battles played out for the cheat screen.
	/// The choices draw from their own random source, never from the battle's seeded one, so the
	/// members of a room, who all ask, keep the same battle; only the master acts on them.
	/// </summary>
	public static class BattleAI
	{
		// Points of the roulette (24 points of 15 degrees).
		const int POINTS = 24;
		// A simulated battle stops after this many turns.
		const int MAX_SIMULATION_TURN = 500;

		static readonly System.Random random = new System.Random();
		// Scenarios marked one-time that were used already, by fighter code.
		static readonly Dictionary<string, List<MasterEnemy.SkillScenario>> usedScenarios = new Dictionary<string, List<MasterEnemy.SkillScenario>>();
		static readonly Regex conditionRegex = new Regex(@"^\s*([A-Za-z_]+)\s*(>=|<=|==|!=|=|>|<)\s*(-?\d+)\s*%?\s*$");

		/// <summary>
		/// Forgets what was used in the last battle (one-time scenarios).
		/// </summary>
		public static void Reset()
		{
			usedScenarios.Clear();
		}

		#region Roulette choices

		/// <summary>
		/// The point the auto (or bot) roulette of character stops on: -1 when the special skill
		/// is ready in a skill turn (the caller starts it), else a point inside the best skill.
		/// </summary>
		public static int AutoAttack(Battle model, Character character)
		{
			if (character == null)
			{
				return 0;
			}
			if (model != null && model.curTurn != null && model.curTurn.info.type == TurnEnum.Skill && character.IsCanSpecSkill())
			{
				return -1;
			}
			Skill best = BestSkill(model, character, character.activeSkills);
			return best == null ? RandomPoint() : SkillPoint(best);
		}

		/// <summary>
		/// The point an enemy's roulette stops on: the skills of the first scenario whose
		/// conditions hold, else all its skills; the best of them is taken with the enemy's
		/// difficulty as chance (100 always), otherwise the roulette stops where a spin would.
		/// </summary>
		public static int CustomTatic(Battle model, Character character)
		{
			if (character == null || character.activeSkills.Count == 0)
			{
				return RandomPoint();
			}
			List<Skill> candidates = character.activeSkills;
			MasterEnemy.SkillScenario scenario = FindScenario(model, character);
			if (scenario != null)
			{
				List<Skill> slots = ScenarioSkills(character, scenario);
				if (slots.Count > 0)
				{
					candidates = slots;
					if (scenario.IsOneTime)
					{
						if (!usedScenarios.ContainsKey(character.code))
						{
							usedScenarios[character.code] = new List<MasterEnemy.SkillScenario>();
						}
						usedScenarios[character.code].Add(scenario);
					}
					Skill pick = BestSkill(model, character, candidates);
					return SkillPoint(pick ?? candidates[random.Next(candidates.Count)]);
				}
			}
			int difficulty = Difficulty(character);
			if (random.Next(100) < difficulty)
			{
				Skill best = BestSkill(model, character, candidates);
				if (best != null)
				{
					return SkillPoint(best);
				}
			}
			return RandomPoint();
		}

		/// <summary>
		/// A point inside skill with chance rate (1 always), otherwise a point outside it.
		/// </summary>
		public static int RandomSkillIdx(Battle model, Skill skill, float rate)
		{
			if (skill == null || skill.numPoint <= 0)
			{
				return RandomPoint();
			}
			if (rate >= 1f || random.NextDouble() < rate || skill.numPoint >= POINTS)
			{
				return (skill.startPoint + random.Next(skill.numPoint)) % POINTS;
			}
			int outside = random.Next(POINTS - skill.numPoint);
			return (skill.startPoint + skill.numPoint + outside) % POINTS;
		}

		/// <summary>
		/// Whole turns of the auto roulette before it stops: two or three, one for a slow
		/// roulette (a third speed slot fighter gets one more).
		/// </summary>
		public static int GetAutoCycle(Character character)
		{
			int cycle = 2 + random.Next(2);
			if (character != null && character.StatusList.Any(s => s.masterStateEffect != null && s.masterStateEffect.StatusType == StatusTypeEnum.CHAOTIC))
			{
				cycle = 1;
			}
			return cycle;
		}

		/// <summary>
		/// Seconds between the taps of the special skill minigame, over its play time: quick for
		/// a plain tap, slower where the action must be exact or timed; each gap varies a little.
		/// </summary>
		public static List<float> TapSpecialSKill(Battle model, SpecialActionEnum actionType)
		{
			List<float> times = new List<float>();
			float min, max;
			switch (actionType)
			{
				case SpecialActionEnum.TAP:
					min = 0.12f; max = 0.22f;
					break;
				case SpecialActionEnum.TAP_EXACTLY:
					min = 0.3f; max = 0.45f;
					break;
				case SpecialActionEnum.SWIPE_EXACTLY:
					min = 0.35f; max = 0.55f;
					break;
				case SpecialActionEnum.SPIRAL:
					min = 0.2f; max = 0.3f;
					break;
				case SpecialActionEnum.TIMING_TAP:
					min = 0.8f; max = 1.2f;
					break;
				default:
					return times;
			}
			float total = 0f;
			float playTime = PlayerSpecialSkill.PLAY_TIME;
			while (true)
			{
				float gap = min + (float)random.NextDouble() * (max - min);
				if (total + gap >= playTime)
				{
					break;
				}
				total += gap;
				times.Add(gap);
			}
			return times;
		}

		#endregion

		#region Worth of a skill

		static int RandomPoint()
		{
			return random.Next(POINTS);
		}

		static int SkillPoint(Skill skill)
		{
			return (skill.startPoint + Math.Max(0, skill.numPoint - 1) / 2) % POINTS;
		}

		static int Difficulty(Character character)
		{
			if (character.masterEnemy != null && character.masterEnemy.DegreeOfDifficulty > 0)
			{
				return Mathf.Clamp(character.masterEnemy.DegreeOfDifficulty, 0, 100);
			}
			// Without a set difficulty an enemy takes its best skill half of the time.
			return 50;
		}

		/// <summary>
		/// The skill of candidates worth most now; null when none is worth anything.
		/// </summary>
		static Skill BestSkill(Battle model, Character character, List<Skill> candidates)
		{
			Skill best = null;
			double bestValue = 0;
			foreach (Skill skill in candidates)
			{
				double value = SkillValue(model, character, skill);
				if (value > bestValue)
				{
					best = skill;
					bestValue = value;
				}
			}
			return best;
		}

		/// <summary>
		/// The worth of stopping on skill: the damage it deals (a kill counts the whole HP left,
		/// plus a bonus), the HP it restores to hurt allies, and a share of the attacker's power
		/// for a raise, a lowered enemy or a status; nothing for a miss or a frozen/sealed skill.
		/// </summary>
		static double SkillValue(Battle model, Character character, Skill skill)
		{
			if (skill == null || skill.masterSkill == null || skill.masterSkill.IsMiss || skill.numPoint <= 0)
			{
				return 0;
			}
			if (skill.skillStatus.Contains(StatusTypeEnum.FREEZED))
			{
				// Stopping on a frozen skill only thaws it.
				return 1;
			}
			if (skill.skillStatus.Contains(StatusTypeEnum.SEALED) || skill.skillStatus.Contains(StatusTypeEnum.DARKNESS) || skill.skillStatus.Contains(StatusTypeEnum.PARALYSED))
			{
				return 0;
			}
			List<Character> enemies = model.Characters(character.team.EnemyTeam());
			List<Character> allies = model.Characters(character.team);
			double power = Math.Max(1L, (long)character.Atk);
			double value = 0;
			foreach (MasterSkillEffect effect in skill.masterSkill.ListMasterSkillEffect)
			{
				double rate = effect.SuccessRate <= 0 ? 1.0 : Math.Min(100, (int)effect.SuccessRate) / 100.0;
				if (effect.IsAtkEffect)
				{
					List<Character> targets = Targets(effect.ScopeType, character, enemies, allies);
					if (effect.ScopeType == ScopeTypeEnum.ONE_ENEMY)
					{
						value += targets.Count == 0 ? 0 : targets.Max(t => DamageValue(model, character, t, effect, skill.damageFactor));
					}
					else
					{
						value += targets.Where(t => t.team != character.team).Sum(t => DamageValue(model, character, t, effect, skill.damageFactor));
					}
					continue;
				}
				switch (effect.EffectType)
				{
					case EffectTypeEnum.RECOVERY:
						{
							List<Character> targets = Targets(effect.ScopeType, character, enemies, allies).Where(t => t.team == character.team).ToList();
							IEnumerable<double> heals = targets.Select(t =>
							{
								double amount = effect.RecoveryType == RecoveryTypeEnum.PERCENT ? (double)(long)t.maxHp * effect.Recovery / 100.0 : effect.Recovery;
								return Math.Min(amount, (long)t.maxHp - (long)t.hp);
							});
							value += effect.ScopeType == ScopeTypeEnum.ONE_ALLY ? (heals.Any() ? heals.Max() : 0) : heals.Sum();
						}
						break;
					case EffectTypeEnum.CHANGE_PARAMETER:
					case EffectTypeEnum.CHANGE_CRITICAL:
						value += power * 0.3 * rate;
						break;
					case EffectTypeEnum.ADD_STATE_EFFECT:
						{
							int targets = Targets(effect.ScopeType, character, enemies, allies).Count(t => t.team != character.team);
							value += power * 0.5 * rate * Math.Max(1, targets);
						}
						break;
					case EffectTypeEnum.REMOVE_STATE_EFFECT:
						if (allies.Any(a => a.StatusList.Any(s => s.masterStateEffect != null && s.masterStateEffect.StatusType == effect.RemoveStateEffectType)))
						{
							value += power * 0.5;
						}
						break;
					case EffectTypeEnum.ADD_GOLD:
						value += 1;
						break;
				}
			}
			return value;
		}

		static List<Character> Targets(ScopeTypeEnum scope, Character character, List<Character> enemies, List<Character> allies)
		{
			switch (scope)
			{
				case ScopeTypeEnum.SELF:
					return new List<Character> { character };
				case ScopeTypeEnum.ONE_ENEMY:
				case ScopeTypeEnum.ALL_ENEMIES:
					return enemies;
				case ScopeTypeEnum.ONE_ALLY:
				case ScopeTypeEnum.ALL_ALLIES:
					return allies;
				case ScopeTypeEnum.ALL:
					return enemies.Concat(allies).ToList();
			}
			return new List<Character>();
		}

		/// <summary>
		/// Damage of one attack effect on target by the game's own formula, capped at the HP left;
		/// a kill is worth a quarter more. The formula runs on a private random source (and the
		/// battle's critical tally is kept), so asking changes nothing in the battle.
		/// </summary>
		static double DamageValue(Battle model, Character attacker, Character target, MasterSkillEffect effect, float factor)
		{
			Dictionary<int, System.Random> saved = RandomService.RandomDict;
			Dictionary<float, int> savedCrit = null;
			Dictionary<float, int> savedCritSuccess = null;
			if (model.BattleResult != null)
			{
				savedCrit = new Dictionary<float, int>(model.BattleResult.dicNumRadomCrit);
				savedCritSuccess = new Dictionary<float, int>(model.BattleResult.dicNumRadomCritSusscess);
			}
			RandomService.RandomDict = new Dictionary<int, System.Random>();
			try
			{
				var damage = DamageFormular.CalcDamage(model, attacker, target, 0, effect.AttributeType, effect, true);
				double value = damage.Damage * factor;
				long hp = target.hp;
				if (value >= hp)
				{
					return hp * 1.25;
				}
				return value;
			}
			catch (Exception)
			{
				return 0;
			}
			finally
			{
				RandomService.RandomDict = saved;
				if (model.BattleResult != null)
				{
					model.BattleResult.dicNumRadomCrit = savedCrit;
					model.BattleResult.dicNumRadomCritSusscess = savedCritSuccess;
				}
			}
		}

		#endregion

		#region Scenarios

		/// <summary>
		/// The first scenario of the enemy whose conditions all hold, one-time ones only once.
		/// </summary>
		static MasterEnemy.SkillScenario FindScenario(Battle model, Character character)
		{
			List<MasterEnemy.SkillScenario> scenarios = character.SkillScenarios;
			if (scenarios == null || scenarios.Count == 0)
			{
				return null;
			}
			List<MasterEnemy.SkillScenario> used;
			usedScenarios.TryGetValue(character.code ?? string.Empty, out used);
			foreach (MasterEnemy.SkillScenario scenario in scenarios)
			{
				if (scenario == null || (scenario.IsOneTime && used != null && used.Contains(scenario)))
				{
					continue;
				}
				if (scenario.ConditionList == null || scenario.ConditionList.All(c => CheckCondition(model, character, c)))
				{
					return scenario;
				}
			}
			return null;
		}

		/// <summary>
		/// The skills a scenario names: its slots are the 1-based places of the skills on the
		/// roulette, in any separator (",", "|", " "...); 0 among them means 0-based.
		/// </summary>
		static List<Skill> ScenarioSkills(Character character, MasterEnemy.SkillScenario scenario)
		{
			List<Skill> res = new List<Skill>();
			if (string.IsNullOrEmpty(scenario.SkillSlots))
			{
				return res;
			}
			List<int> slots = Regex.Matches(scenario.SkillSlots, @"\d+").Cast<Match>().Select(m => int.Parse(m.Value)).ToList();
			int offset = slots.Contains(0) ? 0 : 1;
			List<Skill> ordered = character.activeSkills.OrderBy(s => s.startPoint).ToList();
			foreach (int slot in slots)
			{
				int idx = slot - offset;
				if (idx >= 0 && idx < ordered.Count && !res.Contains(ordered[idx]))
				{
					res.Add(ordered[idx]);
				}
			}
			return res;
		}

		/// <summary>
		/// A condition "NAME OP VALUE": HP (own HP in percent), ENEMY_HP (lowest living opponent's
		/// HP in percent), ALLY_HP (lowest living ally's), TURN (own turns so far, this one
		/// included), ALLY / ENEMY (living fighters on each side), WAVE (wave in fight, from 1).
		/// Anything else does not hold.
		/// </summary>
		static bool CheckCondition(Battle model, Character character, string condition)
		{
			if (string.IsNullOrEmpty(condition))
			{
				return true;
			}
			Match m = conditionRegex.Match(condition);
			if (!m.Success)
			{
				return false;
			}
			long left;
			List<Character> allies = model.Characters(character.team);
			List<Character> enemies = model.Characters(character.team.EnemyTeam());
			switch (m.Groups[1].Value.ToUpperInvariant())
			{
				case "HP":
					left = Percent(character);
					break;
				case "ENEMY_HP":
					left = enemies.Count == 0 ? 0 : enemies.Min(c => Percent(c));
					break;
				case "ALLY_HP":
					left = allies.Count == 0 ? 0 : allies.Min(c => Percent(c));
					break;
				case "TURN":
					left = character.CountTurn + 1;
					break;
				case "ALLY":
					left = allies.Count;
					break;
				case "ENEMY":
					left = enemies.Count;
					break;
				case "WAVE":
					left = model.removed_waves.Count;
					break;
				default:
					return false;
			}
			long right = long.Parse(m.Groups[3].Value);
			switch (m.Groups[2].Value)
			{
				case ">=": return left >= right;
				case "<=": return left <= right;
				case ">": return left > right;
				case "<": return left < right;
				case "!=": return left != right;
				default: return left == right;
			}
		}

		static long Percent(Character c)
		{
			long max = c.maxHp;
			return max <= 0 ? 0 : (long)c.hp * 100 / max;
		}

		#endregion

		#region Simulation

		/// <summary>
		/// team1 against team2 (PvP rules), played out count times by the AI on both sides.
		/// </summary>
		public static List<SimulationResult> SimulationBattle(List<UserMonster> team1, List<UserMonster> team2, int count, bool isAuto)
		{
			List<SimulationResult> results = new List<SimulationResult>();
			for (int i = 0; i < Math.Max(1, count); i++)
			{
				Battle model = new Battle();
				model.BattleInfo = BattleType.PVP;
				Dictionary<UserMonster, string> monsters = new Dictionary<UserMonster, string>();
				foreach (UserMonster m in team1.Where(m => m != null))
				{
					monsters[m] = "TeamA/TeamA";
				}
				foreach (UserMonster m in team2.Where(m => m != null))
				{
					monsters[m] = "TeamB/TeamB";
				}
				model.stage = new MasterStage();
				foreach (Team team in model.teams)
				{
					team.isFever = false;
					team.isCoop = false;
				}
				Map(model, monsters);
				results.Add(Simulate(model, 0, isAuto));
			}
			return results;
		}

		/// <summary>
		/// team against the waves of the stage, played out count times; up to limitContinue
		/// continues are taken when the team falls.
		/// </summary>
		public static List<SimulationResult> SimulationSingle(List<UserMonster> team, string stageId, int count, int limitContinue, bool advanceAuto)
		{
			List<SimulationResult> results = new List<SimulationResult>();
			MasterStage stage = CRUDFactory.GetCRUDByModel<MasterStage>().FindById(stageId);
			if (stage == null)
			{
				Logger.Log("Simulation: no stage " + stageId);
				return results;
			}
			for (int i = 0; i < Math.Max(1, count); i++)
			{
				Battle model = new Battle();
				model.BattleInfo = BattleType.SINGLE;
				model.stage = stage;
				model.waves = new List<MasterStage.Wave>(SF.Get<StageService>().GetWaves(stage.Id));
				Dictionary<UserMonster, string> monsters = new Dictionary<UserMonster, string>();
				foreach (UserMonster m in team.Where(m => m != null))
				{
					monsters[m] = "TeamA/TeamA";
				}
				Map(model, monsters);
				BattleMapping.EnemyMapping(model);
				results.Add(Simulate(model, limitContinue, advanceAuto));
			}
			return results;
		}

		/// <summary>
		/// The battle saved in folder (a check point) played on from where it stopped, count
		/// times; the results are written to the log.
		/// </summary>
		public static List<SimulationResult> SimulationSingle(string folder, string stageId, int count, int limitContinue, bool advanceAuto)
		{
			List<SimulationResult> results = new List<SimulationResult>();
			for (int i = 0; i < Math.Max(1, count); i++)
			{
				Battle model = BattleService.ImportBattle(folder);
				if (model == null)
				{
					Logger.Log("Simulation: no saved battle in " + folder);
					break;
				}
				SimulationResult result = Simulate(model, limitContinue, advanceAuto);
				Logger.Log(string.Format("Simulation {0}: win {1} turn {2} continue {3}", i + 1, result.TeamWin, result.TotalTurn, result.TotalContinue));
				results.Add(result);
			}
			return results;
		}

		static void Map(Battle model, Dictionary<UserMonster, string> monsters)
		{
			model.StartDate = TimeHelper.CurrentTimeStamp();
			model.IsSimualtion = true;
			model.BattleResult = new BattleResultAction();
			model.Players = new List<Player>
			{
				new Player { Id = "TeamA", Name = "TeamA", Master = true, IsMine = true, IsNpc = true, team = TeamEnum.TeamA },
				new Player { Id = "TeamB", Name = "TeamB", IsNpc = true, team = TeamEnum.TeamB },
			};
			GameObject go = new GameObject("BattleSimulation");
			try
			{
				BattleMapping mapping = go.AddComponent<BattleMapping>();
				mapping.battleModels = model;
				mapping.MappingCharacter(monsters);
			}
			finally
			{
				UnityEngine.Object.Destroy(go);
			}
		}

		/// <summary>
		/// Plays the battle turn by turn with the game's own rules, the AI choosing every stop.
		/// </summary>
		static SimulationResult Simulate(Battle model, int limitContinue, bool advanceAuto)
		{
			SimulationResult result = new SimulationResult();
			Reset();
			for (int n = 0; n < MAX_SIMULATION_TURN; n++)
			{
				BattleLogic.NextTurn(model);
				Turn turn = model.curTurn;
				if (turn.info.type == TurnEnum.EndGame)
				{
					if (turn.info.team != TeamEnum.TeamA && model.BattleInfo != BattleType.PVP && result.TotalContinue < limitContinue)
					{
						model.IsContinue = true;
						result.TotalContinue++;
						result.Steps.Add(string.Format("Turn {0}: continue {1}", model.BattleResult.TotalTurn, result.TotalContinue));
						continue;
					}
					result.TeamWin = turn.info.team;
					result.Steps.Add(string.Format("Turn {0}: {1} wins", model.BattleResult.TotalTurn, turn.info.team));
					break;
				}
				if (turn.info.type == TurnEnum.NextWave)
				{
					result.Steps.Add(string.Format("Turn {0}: next wave", model.BattleResult.TotalTurn));
					continue;
				}
				if (turn.character == null)
				{
					continue;
				}
				PlayTurn(model, turn, advanceAuto);
				result.Steps.Add(Describe(model, turn));
			}
			result.TotalTurn = model.BattleResult.TotalTurn;
			return result;
		}

		static void PlayTurn(Battle model, Turn turn, bool advanceAuto)
		{
			Character character = turn.character;
			switch (turn.info.type)
			{
				case TurnEnum.Skill:
					if (advanceAuto && character.IsCanSpecSkill())
					{
						turn.info.skillType = SkillTypeEnum.Special;
						BattleLogic.SkillUtils(model, turn, BattleLogic.SpecialSkill, BattleLogic.DoSpecialSkill);
						return;
					}
					turn.info.skillType = SkillTypeEnum.Normal;
					int point = character.team == TeamEnum.TeamB && model.BattleInfo != BattleType.PVP
						? CustomTatic(model, character)
						: AutoAttack(model, character);
					turn.useSkill = SkillAt(character, point);
					turn.rouletteResult = new Roulette.Result { idxStop = point, idxStopAt = point, skill = turn.useSkill };
					BattleLogic.SkillUtils(model, turn, BattleLogic.Skill, BattleLogic.DoSkill);
					break;
				case TurnEnum.Fever:
					turn.info.skillType = SkillTypeEnum.None;
					turn.useSkill = BestSkill(model, character, character.activeSkills.Where(s => s.masterSkill != null && s.masterSkill.IsAttack).ToList());
					BattleLogic.SkillUtils(model, turn, BattleLogic.Skill, BattleLogic.DoSkill);
					break;
				case TurnEnum.Coop:
				case TurnEnum.BigFight:
					BattleLogic.SkillUtils(model, turn, BattleLogic.Chain, BattleLogic.DoChain);
					break;
			}
		}

		static Skill SkillAt(Character character, int point)
		{
			foreach (Skill skill in character.activeSkills)
			{
				int d = ((point - skill.startPoint) % POINTS + POINTS) % POINTS;
				if (d < skill.numPoint)
				{
					return skill;
				}
			}
			return character.activeSkills.FirstOrDefault();
		}

		static string Describe(Battle model, Turn turn)
		{
			string skill = turn.useSkill != null && turn.useSkill.masterSkill != null ? turn.useSkill.masterSkill.Title : turn.info.skillType.ToString();
			string effects = string.Join(", ", turn.effects.Where(e => e != null && e.target != null && e.parameter == ParameterEnum.HP)
				.Select(e => e.target.code + " " + e.value));
			string hp = string.Join(" ", model.characters.Select(c => c.code + ":" + (long)c.hp));
			return string.Format("Turn {0}: {1} {2} [{3}] {4}", model.BattleResult.TotalTurn, turn.character.code, skill, effects, hp);
		}

		#endregion
	}
}
