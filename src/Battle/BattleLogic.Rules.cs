using System;
using System.Collections.Generic;
using System.Linq;
using AppData;

namespace Battle
{
	/// <summary>
	/// The battle rules the other parts of BattleLogic call: building skill and passive results,
	/// applying them (HP, parameters, statuses), burn damage, roulette items, fever, continues and
	/// the Heroes Challenge wave score. Results are built first and applied by DoSkill, one result
	/// type at a time, in the order SkillUtils calls them.
	/// </summary>
	public partial class BattleLogic
	{
		/// <summary>
		/// Applies the turn's results of the given type that are not applied yet: HP changes
		/// (clamped to 0..maxHp), timed parameter changes, added and removed statuses.
		/// </summary>
		public static void DoSkill(Battle model, Turn turn, ResultTypeEnum doType = ResultTypeEnum.SKILL)
		{
			if (doType == ResultTypeEnum.SKILL)
			{
				FillCoop(model, turn);
			}
			foreach (EffectResult effect in turn.effects.Where(e => e.ResultType == doType && e.target != null).ToList())
			{
				if (effect.isDisable)
				{
					continue;
				}
				switch (effect.parameter)
				{
					case ParameterEnum.HP:
						UpdateOverKillBonus(model, effect);
						if (effect.value < 0 && effect.curCharacter != null)
						{
							effect.curCharacter.TotalDamage -= effect.value;
							effect.curCharacter.HighestDamage = Math.Max(effect.curCharacter.HighestDamage, -effect.value);
						}
						bool wasAlive = effect.target.hp > 0;
						effect.target.hp = Math.Max(0, effect.target.hp + effect.value);
						effect.target.hp = Math.Min(effect.target.hp, effect.target.maxHp);
						model.TotalHpEffect += effect.value;
						if (wasAlive && effect.target.hp <= 0 && effect.curCharacter != null)
						{
							effect.curCharacter.TotalKill++;
							if (turn.info.skillType == SkillTypeEnum.Normal)
							{
								effect.curCharacter.TotalKillWithNormalSkill++;
							}
						}
						if (effect.skillEffect != null && effect.skillEffect.IsAtkEffect)
						{
							// An attack wakes the target.
							effect.target.StatusList.RemoveAll(s => s.masterStateEffect.StatusType == StatusTypeEnum.SLEEP);
						}
						UpdateFeverGauge(model, effect);
						break;
					case ParameterEnum.ATK:
					case ParameterEnum.DEF:
					case ParameterEnum.SPD:
					case ParameterEnum.CRIT:
						effect.target.ListChangeParameters.Add(new ChangeParameter(effect.parameter, effect.numCycle, (int)effect.value, effect.isDisable));
						effect.target.ClearCacheParameter();
						break;
				}
				if (effect.addState != null && effect.addState.Count > 0 && effect.isSuccessRate && effect.target.hp > 0)
				{
					// A status already on the target is replaced, not stacked.
					var types = effect.addState.Select(s => s.masterStateEffect.StatusType).ToList();
					effect.target.StatusList.RemoveAll(s => types.Contains(s.masterStateEffect.StatusType));
					effect.target.StatusList.AddRange(effect.addState);
				}
				if (effect.removeStateType.Count > 0)
				{
					effect.target.StatusList.RemoveAll(s => effect.removeStateType.Contains(s.masterStateEffect.StatusType));
				}
				if (effect.gold > 0)
				{
					model.FeverGold += effect.gold;
				}
				effect.isDisable = true;
			}
			// Applied results stay in the turn for the view; the flag only keeps them from being
			// applied twice.
			foreach (EffectResult effect in turn.effects.Where(e => e.ResultType == doType))
			{
				effect.isDisable = false;
			}
		}

		/// <summary>
		/// The roulette stop of a normal skill turn of a player's team (team A, either team in PvP) toggles the
		/// stopped skill's parts of the team's co-op gauge (lit unless all are lit already, then cleared: the
		/// removed gauge the tutorial explains). The stop that lights the whole gauge marks the turn iFullCoop; the
		/// next turn is then the team's co-op summon. A skip or a miss lights nothing.
		/// </summary>
		static void FillCoop(Battle model, Turn turn)
		{
			if (turn.info == null || turn.info.type != TurnEnum.Skill || turn.info.skillType != SkillTypeEnum.Normal || turn.iSkip || turn.character == null)
			{
				return;
			}
			if (model.BattleInfo != BattleType.PVP && turn.character.team != TeamEnum.TeamA)
			{
				return;
			}
			Skill skill = turn.rouletteResult != null ? turn.rouletteResult.skill : null;
			Team team = model.TeamOf(turn.character.team);
			if (skill == null || team == null || (skill.masterSkill != null && skill.masterSkill.IsMiss))
			{
				return;
			}
			team.CoopFill(skill.startPoint, skill.startPoint + skill.numPoint);
			turn.iFullCoop = team.IsCoopFull();
		}

		/// <summary>
		/// The reset step before results of the given type are applied: a RESET_PARAMETER result
		/// clears the matching rank changes of its target, a REMOVE_STATE_EFFECT result takes the
		/// named status off.
		/// </summary>
		public static void RemoveEffect(Battle model, Turn turn, ResultTypeEnum type)
		{
			foreach (EffectResult effect in turn.effects.Where(e => e.ResultType == type && e.skillEffect != null && e.target != null))
			{
				switch (effect.skillEffect.EffectType)
				{
					case EffectTypeEnum.RESET_PARAMETER:
						switch (effect.skillEffect.ResetType)
						{
							case ResetTypeEnum.RANK_GREATER_THAN_0:
								effect.target.ListChangeParameters.RemoveAll(p => p.value > 0);
								break;
							case ResetTypeEnum.RANK_LESS_THAN_0:
								effect.target.ListChangeParameters.RemoveAll(p => p.value < 0);
								break;
							default:
								effect.target.ListChangeParameters.Clear();
								break;
						}
						effect.target.ClearCacheParameter();
						break;
					case EffectTypeEnum.REMOVE_STATE_EFFECT:
						if (!effect.removeStateType.Contains(effect.skillEffect.RemoveStateEffectType))
						{
							effect.removeStateType.Add(effect.skillEffect.RemoveStateEffectType);
						}
						break;
				}
			}
		}

		/// <summary>
		/// Damage of one attack effect from its attacker to its target, scaled by factor; the
		/// value is negative (HP lost).
		/// </summary>
		public static EffectResult DamageEnemy(Battle model, EffectResult effect, float factor, bool isAuto)
		{
			var skillEffect = effect.skillEffect;
			var attribute = skillEffect != null ? skillEffect.AttributeType : AttributeTypeEnum.NONE;
			var damage = DamageFormular.CalcDamage(model, effect.curCharacter, effect.target, 0, attribute, skillEffect, isAuto);
			effect.parameter = ParameterEnum.HP;
			effect.value = -(long)(damage.Damage * factor);
			effect.isCritical = damage.IsCritical;
			effect.resistanceAttribute = damage.ResistanceAttribute;
			return effect;
		}

		/// <summary>
		/// The results of the turn's skill: one result per effect and target, damage for attack
		/// effects, recovery, rank changes and statuses for the others.
		/// </summary>
		public static List<EffectResult> SkillLogic(Battle model, Turn turn)
		{
			var skill = turn.useSkill;
			if (skill == null || skill.masterSkill == null || turn.character == null)
			{
				return null;
			}
			var results = new List<EffectResult>();
			float factor = skill.damageFactor;
			foreach (var skillEffect in skill.masterSkill.ListMasterSkillEffect)
			{
				var targets = DefineTarget(model, turn, skillEffect.ScopeType, skillEffect.AttributeType, turn.character);
				foreach (var target in targets)
				{
					var result = new EffectResult
					{
						curCharacter = turn.character,
						target = target,
						skill = skill.masterSkill,
						skillEffect = skillEffect,
						ResultType = ResultTypeEnum.SKILL,
					};
					result.isSuccessRate = skillEffect.SuccessRate == 0 || RandomSuccess(model, skillEffect.SuccessRate);
					if (skillEffect.IsAtkEffect)
					{
						DamageEnemy(model, result, factor, false);
					}
					else
					{
						ApplyEffectValue(model, result, skillEffect);
					}
					results.Add(result);
				}
			}
			return results;
		}

		/// <summary>
		/// Fills a non-attack result from its master effect.
		/// </summary>
		static void ApplyEffectValue(Battle model, EffectResult result, MasterSkillEffect skillEffect)
		{
			int cycle = skillEffect.EffectCycleNumberObj != null
				? RandomService.RandomRange(skillEffect.EffectCycleNumberObj.From, skillEffect.EffectCycleNumberObj.To, GetRandomSeed(model, BattleSeed.DEFAULT))
				: 1;
			switch (skillEffect.EffectType)
			{
				case EffectTypeEnum.RECOVERY:
					result.parameter = ParameterEnum.HP;
					result.value = skillEffect.RecoveryType == RecoveryTypeEnum.PERCENT
						? result.target.maxHp * skillEffect.Recovery / 100
						: skillEffect.Recovery;
					break;
				case EffectTypeEnum.CHANGE_PARAMETER:
					result.parameter = skillEffect.EffectParamType == ParameterTypeEnum.ATK ? ParameterEnum.ATK
						: skillEffect.EffectParamType == ParameterTypeEnum.DEF ? ParameterEnum.DEF : ParameterEnum.SPD;
					result.value = skillEffect.EffectValue;
					result.numCycle = cycle;
					break;
				case EffectTypeEnum.CHANGE_CRITICAL:
					result.parameter = ParameterEnum.CRIT;
					result.value = skillEffect.CriticalRank;
					result.numCycle = cycle;
					break;
				case EffectTypeEnum.ADD_STATE_EFFECT:
					if (result.isSuccessRate && skillEffect.MasterAddStateEffect != null)
					{
						result.addState.Add(GenerateState(model, skillEffect.MasterAddStateEffect, result.target));
					}
					break;
				case EffectTypeEnum.REMOVE_STATE_EFFECT:
					result.removeStateType.Add(skillEffect.RemoveStateEffectType);
					break;
				case EffectTypeEnum.ADD_GOLD:
					result.gold = skillEffect.EffectValue;
					break;
			}
		}

		/// <summary>
		/// Burn and poison: every living fighter of the acting team with such a status loses a
		/// part of its maximum HP at the end of the turn.
		/// </summary>
		public static void BurnDamage(Battle model, Turn turn)
		{
			foreach (var character in model.Characters(turn.info.team))
			{
				var burn = character.StatusList.FirstOrDefault(s => s.masterStateEffect.StatusType == StatusTypeEnum.BURNED);
				if (burn == null)
				{
					continue;
				}
				// Burn takes a tenth of the maximum HP, at least 1, never the last point.
				long damage = Math.Max(1, character.maxHp / 10);
				damage = Math.Min(damage, Math.Max(0, character.hp - 1));
				var result = new EffectResult
				{
					curCharacter = character,
					target = character,
					parameter = ParameterEnum.HP,
					value = -damage,
					ResultType = ResultTypeEnum.BURN,
				};
				turn.effects.Add(result);
			}
			DoSkill(model, turn, ResultTypeEnum.BURN);
		}

		/// <summary>
		/// Passive skills of every living fighter that trigger at this point of the turn.
		/// </summary>
		public static void PassiveSkill(Battle model, Turn turn, PassiveResultTypeEnum type)
		{
			foreach (var character in model.Characters(TeamEnum.None))
			{
				IEnumerable<MasterPassiveEffect> effects;
				MasterMonsterItem item = null;
				if (type == PassiveResultTypeEnum.MONSTER_ITEM)
				{
					item = character.getFirstMonsterItem();
					effects = new[] { character.monsterItem, character.monsterItem2 }.Where(i => i != null).SelectMany(i => i.ListMasterPassiveEffect);
				}
				else
				{
					effects = character.passiveSkills.SelectMany(p => p.ListMasterPassiveEffect);
				}
				foreach (var passive in effects)
				{
					if (!IsPassiveTurn(passive, type))
					{
						continue;
					}
					if (passive.SuccessRate > 0 && !RandomSuccess(model, passive.SuccessRate))
					{
						continue;
					}
					turn.passiveEffects.Add(new PassiveEffectResult
					{
						character = character,
						target = character,
						passiveEffect = passive,
						MonsterItem = item,
						ResultType = type,
					});
				}
			}
		}

		/// <summary>
		/// Recovery works at the start of a turn (PRE) and after a wave (NEXT_WAVE); parameter,
		/// critical and state passives while a skill runs (EFFECT_PASSIVE); monster items at their
		/// own step; reward passives last (POST).
		/// </summary>
		static bool IsPassiveTurn(MasterPassiveEffect passive, PassiveResultTypeEnum type)
		{
			switch (passive.EffectType)
			{
				case PassiveEffectTypeEnum.HP_RECOVERY:
					return type == PassiveResultTypeEnum.PRE || type == PassiveResultTypeEnum.NEXT_WAVE || type == PassiveResultTypeEnum.MONSTER_ITEM;
				case PassiveEffectTypeEnum.CHANGE_RANK_PARAMETER:
				case PassiveEffectTypeEnum.CHANGE_CRITICAL:
					return type == PassiveResultTypeEnum.EFFECT_PASSIVE || type == PassiveResultTypeEnum.MONSTER_ITEM || type == PassiveResultTypeEnum.NEXT_WAVE;
				default:
					return type == PassiveResultTypeEnum.POST && passive.RewardType != PassiveRewardTypeEnum.NONE;
			}
		}

		/// <summary>
		/// Turns the passives that fired at this step into results (of the matching result type)
		/// that DoSkill then applies.
		/// </summary>
		public static void ExecutePassiveSkillEffect(Battle model, Turn turn, PassiveResultTypeEnum type)
		{
			var resultType = type == PassiveResultTypeEnum.MONSTER_ITEM ? ResultTypeEnum.PASSIVE_SKILL_MONSTER_ITEM
				: type == PassiveResultTypeEnum.NEXT_WAVE ? ResultTypeEnum.NEXT_WAVE : ResultTypeEnum.PASSIVE_SKILL;
			foreach (var passiveResult in turn.passiveEffects.Where(p => p.ResultType == type && p.IsNew).ToList())
			{
				var passive = passiveResult.passiveEffect;
				var targets = passive.ScopeType == ScopeTypeEnum.SELF || passive.ScopeType == ScopeTypeEnum.NONE
					? new List<Character> { passiveResult.character }
					: DefineTarget(model, turn, passive.ScopeType, AttributeTypeEnum.ALMIGHTY, passiveResult.character);
				foreach (var target in targets)
				{
					var result = new EffectResult
					{
						curCharacter = passiveResult.character,
						target = target,
						ResultType = resultType,
					};
					result.passiveEffect.Add(passiveResult);
					switch (passive.EffectType)
					{
						case PassiveEffectTypeEnum.HP_RECOVERY:
							result.parameter = ParameterEnum.HP;
							result.value = passive.RecoveryType == RecoveryTypeEnum.PERCENT ? target.maxHp * passive.Recovery / 100 : passive.Recovery;
							break;
						case PassiveEffectTypeEnum.CHANGE_RANK_PARAMETER:
							result.parameter = passive.ParameterType == ParameterTypeEnum.ATK ? ParameterEnum.ATK
								: passive.ParameterType == ParameterTypeEnum.DEF ? ParameterEnum.DEF : ParameterEnum.SPD;
							result.value = passive.ParameterValue;
							result.numCycle = 1;
							break;
						case PassiveEffectTypeEnum.CHANGE_CRITICAL:
							result.parameter = ParameterEnum.CRIT;
							result.value = passive.CriticalValue;
							result.numCycle = 1;
							break;
						default:
							continue;
					}
					turn.effects.Add(result);
				}
				passiveResult.IsNew = false;
			}
		}

		/// <summary>
		/// Heroes Challenge: damage beyond the target's remaining HP scores OverKillBonus points
		/// per 100 HP of excess.
		/// </summary>
		public static void UpdateOverKillBonus(Battle model, EffectResult effect)
		{
			if (!model.IsScoreBattle || model.CurWaveResult == null || effect.target == null || effect.value >= 0 || effect.target.team != TeamEnum.TeamB)
			{
				return;
			}
			long over = -effect.value - effect.target.hp;
			if (effect.target.hp > 0 && over > 0)
			{
				model.CurWaveResult.OverKillBonus += (int)(over * HeroesConfig().OverKillBonus / 100);
			}
		}

		/// <summary>
		/// Fever gauge: a team that deals damage gains a little, a team that takes damage gains
		/// more, and killing a fighter gains most. PvP uses the larger second set of values.
		/// </summary>
		public static void UpdateFeverGauge(Battle model, EffectResult effect)
		{
			if (effect.curCharacter == null || effect.target == null || effect.value >= 0 || effect.curCharacter.team == effect.target.team)
			{
				return;
			}
			bool pvp = model.IsPvP;
			var attackTeam = effect.curCharacter.team.TeamOf(model);
			var damagedTeam = effect.target.team.TeamOf(model);
			if (attackTeam != null && attackTeam.isFever)
			{
				attackTeam.feverGauge += pvp ? BattleConstant.FEVER_GAUGE_TEAM_ATTACK_2 : BattleConstant.FEVER_GAUGE_TEAM_ATTACK_1;
				if (effect.target.hp <= 0)
				{
					attackTeam.feverGauge += pvp ? BattleConstant.FEVER_GAUGE_MONSTER_DIE_2 : BattleConstant.FEVER_GAUGE_MONSTER_DIE_1;
				}
				attackTeam.feverGauge = Math.Min(attackTeam.feverGauge, attackTeam.feverGaugeMax);
			}
			if (damagedTeam != null && damagedTeam.isFever)
			{
				damagedTeam.feverGauge += pvp ? BattleConstant.FEVER_GAUGE_TEAM_DAMAGED_2 : BattleConstant.FEVER_GAUGE_TEAM_DAMAGED_1;
				damagedTeam.feverGauge = Math.Min(damagedTeam.feverGauge, damagedTeam.feverGaugeMax);
			}
		}

		/// <summary>
		/// A continue: every fighter of team A comes back with full HP and no statuses.
		/// </summary>
		public static List<EffectResult> RecoveryAll(Battle model)
		{
			return Revive(model, model.Characters(TeamEnum.TeamA, true, true), ResultTypeEnum.CONTINUE, 100);
		}

		/// <summary>
		/// The rebirth item: fallen fighters of team A come back with half their HP.
		/// </summary>
		public static List<EffectResult> RebirthItem(Battle model)
		{
			return Revive(model, model.Characters(TeamEnum.TeamA, false, true), ResultTypeEnum.ROULETTE_ITEM_REBIRTH, 50);
		}

		static List<EffectResult> Revive(Battle model, List<Character> characters, ResultTypeEnum type, int percent)
		{
			var results = new List<EffectResult>();
			foreach (var character in characters)
			{
				long target = character.maxHp * percent / 100;
				var result = new EffectResult
				{
					curCharacter = character,
					target = character,
					parameter = ParameterEnum.HP,
					value = Math.Max(0, target - character.hp),
					IsRebirth = character.hp <= 0,
					ResultType = type,
				};
				result.removeStateType.AddRange(character.StatusList.Select(s => s.masterStateEffect.StatusType).Distinct());
				if (model.curTurn != null && character.hp <= 0)
				{
					model.curTurn.info.revivalChars.Add(character);
				}
				results.Add(result);
			}
			return results;
		}

		/// <summary>
		/// PvP co-op finish: the co-op attack hits every living enemy for a fifth of its maximum HP.
		/// </summary>
		public static List<EffectResult> CoopPvp(Battle model)
		{
			var results = new List<EffectResult>();
			var turn = model.curTurn;
			var team = turn != null ? turn.info.team : TeamEnum.TeamA;
			foreach (var enemy in model.Characters(team.EnemyTeam()))
			{
				results.Add(new EffectResult
				{
					curCharacter = turn != null ? turn.character : null,
					target = enemy,
					parameter = ParameterEnum.HP,
					value = -Math.Max(1, enemy.maxHp / 5),
					ResultType = ResultTypeEnum.SKILL,
				});
			}
			return results;
		}

		/// <summary>
		/// The co-op chain: each member's co-op stop attacks with its skill; the gauge (from
		/// GaugeCalculate) scales the damage.
		/// </summary>
		public static void Chain(Battle model, Turn turn)
		{
			float factor = Math.Max(1, GaugeCalculate(turn)) / 100f + 1f;
			// The summoned monster (DefineMonster) attacks with its own skill effects, as CallSummon shows it.
			turn.SummonMonster = DefineMonster(model, turn);
			var summon = turn.SummonMonster == null ? null : new Character { Level = turn.SummonMonster.Level, Atk = turn.SummonMonster.Attack, team = turn.info.team };
			foreach (var skillEffect in summon == null ? new List<MasterSkillEffect>() : turn.SummonMonster.ListMasterSkillEffect.Where(s => s.IsAtkEffect).ToList())
				foreach (var target in DefineTarget(model, turn, skillEffect.ScopeType, skillEffect.AttributeType, summon))
					turn.effects.Add(DamageEnemy(model, new EffectResult { curCharacter = summon, target = target, skillEffect = skillEffect, ResultType = ResultTypeEnum.SKILL }, factor, false));
			foreach (var skillResult in turn.skills)
			{
				if (skillResult.skill == null || skillResult.attacker == null || skillResult.skill.IsMiss)
				{
					continue;
				}
				foreach (var skillEffect in skillResult.skill.ListMasterSkillEffect.Where(s => s.IsAtkEffect))
				{
					foreach (var target in DefineTarget(model, turn, skillEffect.ScopeType, skillEffect.AttributeType, skillResult.attacker))
					{
						var result = new EffectResult
						{
							curCharacter = skillResult.attacker,
							target = target,
							skill = skillResult.skill,
							skillEffect = skillEffect,
							ResultType = ResultTypeEnum.SKILL,
						};
						turn.effects.Add(DamageEnemy(model, result, factor, false));
					}
				}
			}
		}

		/// <summary>
		/// A roulette item stop: the item's kind decides its result for the acting fighter.
		/// </summary>
		public static void RouletteItem(Battle model, Turn turn)
		{
			var item = BattleService.GetRouletteItem(model, turn);
			if (item == null || turn.character == null)
			{
				return;
			}
			var character = turn.character;
			var result = new EffectResult
			{
				curCharacter = character,
				target = character,
				ItemEffectType = item.Item,
				ResultType = ResultTypeEnum.ROULETTE_ITEM,
			};
			int level = Math.Max(1, item.ItemLevel);
			switch (item.Item)
			{
				case ItemTypeEnum.HEART:
				case ItemTypeEnum.HEART_2:
					result.parameter = ParameterEnum.HP;
					result.value = character.maxHp * 10 * level / 100;
					break;
				case ItemTypeEnum.SWORD:
				case ItemTypeEnum.SWORD_2:
					result.parameter = ParameterEnum.ATK;
					result.value = level;
					result.numCycle = 1;
					break;
				case ItemTypeEnum.SHIELD:
				case ItemTypeEnum.SHIELD_2:
					result.parameter = ParameterEnum.DEF;
					result.value = level;
					result.numCycle = 1;
					break;
				case ItemTypeEnum.FEATHER:
				case ItemTypeEnum.FEATHER_2:
					result.parameter = ParameterEnum.SPD;
					result.value = level;
					result.numCycle = 1;
					break;
				case ItemTypeEnum.CLOCK:
				case ItemTypeEnum.CLOCK_2:
					character.CurrentTurnNum = Math.Max(0, character.CurrentTurnNum - level);
					break;
				case ItemTypeEnum.CAPSULE:
				case ItemTypeEnum.CAPSULE_2:
					result.removeStateType.AddRange(character.StatusList.Select(s => s.masterStateEffect.StatusType).Distinct());
					break;
				case ItemTypeEnum.RESET_PARAMETER:
					character.ListChangeParameters.RemoveAll(p => p.value < 0);
					character.ClearCacheParameter();
					break;
				case ItemTypeEnum.RESET_GAUGE:
					var enemyTeam = character.team.EnemyTeam().TeamOf(model);
					if (enemyTeam != null)
					{
						enemyTeam.feverGauge = 0;
					}
					break;
				case ItemTypeEnum.MAX_POWER:
					var team = character.team.TeamOf(model);
					if (team != null)
					{
						team.feverGauge = team.feverGaugeMax;
					}
					break;
				case ItemTypeEnum.SUDDEN_DEATH:
					foreach (var enemy in model.Characters(character.team.EnemyTeam()))
					{
						turn.effects.Add(new EffectResult
						{
							curCharacter = character,
							target = enemy,
							parameter = ParameterEnum.HP,
							value = -Math.Min(enemy.hp, (long)BattleConstant.SUICIDE_DAMAGE * level),
							ItemEffectType = item.Item,
							ResultType = ResultTypeEnum.ROULETTE_ITEM,
						});
					}
					break;
			}
			turn.effects.Add(result);
			if (!item.IsItem2)
			{
				character.team.TeamOf(model).RouletteItems.Remove(item);
			}
		}

		/// <summary>
		/// Heroes Challenge: each roulette item taken scores GetBattleItemBonus points.
		/// </summary>
		public static void UpdateBattleItemBonus(Battle model)
		{
			if (model.IsScoreBattle && model.CurWaveResult != null)
			{
				model.CurWaveResult.BattleItemBonus += HeroesConfig().GetBattleItemBonus;
			}
		}

		/// <summary>
		/// Heroes Challenge wave score after each turn: BattleScore points for each enemy down;
		/// when the last enemy falls this turn, the finish bonus of the way it fell (co-op, special
		/// skill, critical hit, or the fourth member).
		/// </summary>
		public static void UpdateWaveScore(Battle model)
		{
			if (!model.IsScoreBattle || model.CurWaveResult == null)
			{
				return;
			}
			var config = HeroesConfig();
			var enemies = model.Characters(TeamEnum.TeamB, true, true);
			int dead = enemies.Count(c => c.hp <= 0);
			model.CurWaveResult.BattleScore = dead * config.BattleScore;
			var turn = model.curTurn;
			if (turn == null || enemies.Count == 0 || dead < enemies.Count)
			{
				return;
			}
			var finishing = turn.effects.Where(e => e.target != null && e.target.team == TeamEnum.TeamB && e.value < 0).ToList();
			if (finishing.Count == 0)
			{
				return;
			}
			if (turn.info.type == TurnEnum.Coop)
			{
				model.CurWaveResult.CoopFinishPoint = config.CoopFinishBonus;
			}
			if (turn.info.skillType == SkillTypeEnum.Special)
			{
				model.CurWaveResult.SpecialSkillFinishBonus = config.SpecialSkillFinishBonus;
			}
			if (finishing.Any(e => e.isCritical))
			{
				model.CurWaveResult.CriticalFinishBonus = config.CriticalFinishBonus;
			}
			if (turn.character != null && turn.character.team == TeamEnum.TeamA && turn.character.priority == 4)
			{
				model.CurWaveResult.FourthPlayerFinishBonus = config.FourthPlayerFinishBonus;
			}
		}

		static HeroesChallengeConfig HeroesConfig()
		{
			return SF.Get<MasterAppSettingService>().GetConfig<HeroesChallengeConfig>() ?? new HeroesChallengeConfig();
		}

		/// <summary>
		/// Fighters that the turn's results brought down (alive before, HP 0 now).
		/// </summary>
		public static List<Character> GetCharacterDie(Turn turn)
		{
			return turn.effects.Where(e => e.target != null && e.target.hp <= 0 && e.value < 0).Select(e => e.target).Distinct().ToList();
		}

		public static bool CheckSpendDiamondContinue()
		{
			return SF.Get<UserInfoService>().Diamond() >= BattleConstant.DIAMOND_CONTINUE;
		}

		/// <summary>
		/// Pays the continue and marks the battle so the next turn revives team A.
		/// </summary>
		public static void SpendDiamondContinue(Battle model)
		{
			var crud = CRUDFactory.GetCRUDByModel<UserInfo>();
			var userInfo = crud.FindOne();
			userInfo.SpendDiamond(BattleConstant.DIAMOND_CONTINUE, new DiamondSendInfo());
			crud.Update(userInfo);
			model.IsContinue = true;
		}

		/// <summary>
		/// Items appear on the board of the acting team at the start of a skill turn: with the
		/// mode's rate, one item of the stage's item kinds on a free point.
		/// </summary>
		public static void GenerateItem(Battle model, Turn turn)
		{
			if (model.stage == null || model.stage.ItemNum <= 0 || model.stage.ItemTypeList == null || model.stage.ItemTypeList.Count == 0)
			{
				return;
			}
			var team = turn.info.team.TeamOf(model);
			if (team == null || team.RouletteItems.Count(s => !s.IsItem2) >= model.stage.ItemNum)
			{
				return;
			}
			int rate = model.IsPvP ? BattleConstant.ROULETTE_ITEM_RATE_PVP1 : BattleConstant.ROULETTE_ITEM_RATE_SINGLE;
			if (!RandomSuccess(model, rate))
			{
				return;
			}
			var kinds = model.stage.ItemTypeList.Where(t => !BattleService.IsRouletteItem2(t)).ToList();
			if (kinds.Count == 0)
			{
				return;
			}
			var kind = kinds[RandomService.RandomRange(0, kinds.Count - 1, GetRandomSeed(model, BattleSeed.ROULETTE_ITEM))];
			AddRouletteItem(model, team.RouletteItems, kind);
		}

		/// <summary>
		/// Lasting items (the _2 kinds) work for the fighter whose turn it is for a few cycles.
		/// </summary>
		public static void GenerateItem2(Battle model, Turn turn)
		{
			if (model.stage == null || model.stage.ItemTypeList == null || turn.character == null)
			{
				return;
			}
			var team = turn.info.team.TeamOf(model);
			var kinds = model.stage.ItemTypeList.Where(BattleService.IsRouletteItem2).ToList();
			if (team == null || kinds.Count == 0 || team.RouletteItems.Any(s => s.IsItem2 && s.EffectMember == turn.character.code))
			{
				return;
			}
			if (!RandomSuccess(model, model.IsPvP ? BattleConstant.ROULETTE_ITEM_RATE_PVP1 : BattleConstant.ROULETTE_ITEM_RATE_SINGLE))
			{
				return;
			}
			var kind = kinds[RandomService.RandomRange(0, kinds.Count - 1, GetRandomSeed(model, BattleSeed.ROULETTE_ITEM))];
			var item = AddRouletteItem(model, team.RouletteItems, kind);
			if (item != null)
			{
				item.IsItem2 = true;
				item.ItemWidth = BattleConstant.ROULETTE_ITEM_2_WIDTH;
				item.EffectMember = turn.character.code;
				item.EffectCycle = BattleConstant.TURN_LEVEL_UP;
			}
		}

		/// <summary>
		/// Puts an item of the kind on the first free stretch of the 24-point board; null when the
		/// board has no room.
		/// </summary>
		public static RouletteItemResult AddRouletteItem(Battle model, List<RouletteItemResult> items, ItemTypeEnum itemType)
		{
			int width = BattleService.IsRouletteItem2(itemType) ? BattleConstant.ROULETTE_ITEM_2_WIDTH : 1;
			var used = new bool[24];
			foreach (var s in items)
			{
				for (int i = 0; i < Math.Max(1, s.ItemWidth); i++)
				{
					used[(s.RoulettePointIdx + i) % 24] = true;
				}
			}
			var free = new List<int>();
			for (int start = 0; start < 24; start++)
			{
				bool ok = true;
				for (int i = 0; i < width && ok; i++)
				{
					ok = !used[(start + i) % 24];
				}
				if (ok)
				{
					free.Add(start);
				}
			}
			if (free.Count == 0)
			{
				return null;
			}
			int idx = free[RandomService.RandomRange(0, free.Count - 1, GetRandomSeed(model, BattleSeed.ROULETTE_ITEM))];
			var item = new RouletteItemResult(idx, itemType, 1) { ItemWidth = width };
			items.Add(item);
			return item;
		}

		/// <summary>
		/// The big fight of a special skill: the losing side's living fighters lose a fifth of
		/// their maximum HP; a draw (None) hurts nobody.
		/// </summary>
		public static void BigFight(Battle model, TeamEnum winner)
		{
			if (winner == TeamEnum.None || model.curTurn == null)
			{
				return;
			}
			foreach (var loser in model.Characters(winner.EnemyTeam()))
			{
				model.curTurn.effects.Add(new EffectResult
				{
					curCharacter = model.curTurn.character,
					target = loser,
					parameter = ParameterEnum.HP,
					value = -Math.Max(1, loser.maxHp / 5),
					ResultType = ResultTypeEnum.SKILL,
				});
			}
		}
	}
}
