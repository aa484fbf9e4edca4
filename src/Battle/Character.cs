/*
 * Models one combatant in a battle: its identity, base stats, skills, statuses and per-battle
 * statistics, plus FeverResult for a single hit and SortChangeParameter for ordering rank changes.
 * Effective values are built in layers. SumParameterRate turns passive effects into percentage
 * multipliers, CalRankParameter folds passive rank effects and timed ListChangeParameters into a
 * clamped rank, and the speed properties multiply base speed by both. Rates and ranks are cached
 * in nullable fields. In-place edits to ListChangeParameters need a ClearCacheParameter call, and
 * passive changes show only after a new PassiveEffectList instance is assigned.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using AppData;
using static CommonObj;
using UnityEngine;
using CodeStage.AntiCheat.ObscuredTypes;
using PvPData;

namespace Battle
{
	[Serializable]
	public class Character
	{
		public string code;
		public string playerId;
		public string OwnerId;
		public TeamEnum team;
		public AttributeTypeEnum attribute;
		public string classId;
		public int priority;
		public MasterMonsterItem monsterItem;
		public MasterMonsterItem monsterItem2;
		/// <summary>
		/// Held as anti-cheat obscured values; code reads them by casting, as the speed properties
		/// do with (long)Spd.
		/// </summary>
		public ObscuredLong hp;
		public ObscuredLong maxHp;
		public int randomSpeed;
		public ObscuredInt CurrentTurnNum;
		public ObscuredInt MaxTurnNum;
		public int CountTurn;
		public PreparationEffect PreparationReaction;
		public int DisableCycle = 0;
		public MasterBotMonster BotMonster = null;
		List<MasterEnemy.SkillScenario> _skillScenarios = null;
		List<MasterEnemy.RuleSelectTarget> _ruleSelectTargets = null;
		public int IdxScenarios;
		public MasterMonster masterMonster;
		public UserMonster userMonster;

		public List<Skill> activeSkills = new List<Skill>();
		public List<MasterPassiveSkill> passiveSkills = new List<MasterPassiveSkill>();
		public List<State> StatusList = new List<State>();
		public List<State> RemoveStatusList = new List<State>();
		public List<int> IgnoreIdxScenarios = new List<int>();
		public MasterEnemy masterEnemy;
		public MasterSkill specialSkill;
		public Reward DropReward;
		public bool IsBoss = false;
		public ObscuredInt Level;

		public ObscuredLong Atk;
		public ObscuredLong Def;
		public ObscuredLong Spd;
		/// <summary>
		/// Spd2 and Spd3 are extra speeds; each one above zero adds one turn to TurnPerCycle.
		/// </summary>
		public ObscuredLong Spd2;
		public ObscuredLong Spd3;
		
		public int ConsecutiveDamageUnit;
		public int ConsecutiveDamageAoe;

		List<PassiveEffectResult> _passiveEffectList = new List<PassiveEffectResult>();

		List<ChangeParameter> _changeParameters = new List<ChangeParameter>();
		List<MasterPassiveEffect> _masterPassiveEffects = null;
		float? _atkRate = null;
		float? _defRate = null;
		float? _spdRate = null;
		int? _rankAtk = null;
		int? _rankDef = null;
		int? _rankSpeed = null;
		int? _rankCrit = null;

		public ObscuredFloat PersonalityAtk = 1f;
		public ObscuredFloat PersonalityDef = 1f;
		public ObscuredFloat PersonalitySpd = 1f;
		public ObscuredFloat PersonalityHp = 1f;

		public long HighestDamage;
		public int HighestFeverHit;
		public string SkillHighestDamage;
		public int TotalCycle;
		public long TotalDamage;
		public int TotalMiss;
		public int TotalKill;
		public int TotalKillWithNormalSkill;
		public int TotalRouletteCycle;
		
		public Character()
		{
		}
		
		/// <summary>
		/// Falls back to monsterItem2 when monsterItem is null, so a character holding only
		/// monsterItem2 reports it as the first item.
		/// </summary>
		public MasterMonsterItem getFirstMonsterItem()
		{
			if (monsterItem != null)
			{
				return monsterItem;
			}
			if (monsterItem2 != null)
			{
				return monsterItem2;
			}
			return null;
		}
		
		/// <summary>
		/// Returns non-null only when both items are set; with a single item, that item counts as
		/// first and there is no second.
		/// </summary>
		public MasterMonsterItem getSecondMonsterItem()
		{
			if (monsterItem != null && monsterItem2 != null)
			{
				return monsterItem2;
			}
			return null;
		}

		/// <summary>
		/// Multiplies base speed by SpdRate and by the DamageFormular multiplier for RankSpeed, and
		/// the long cast truncates the result toward zero; e.g. Spd 100 with SpdRate 1.2 gives 120
		/// before the rank multiplier.
		/// </summary>
		public long speed
		{
			get
			{
				return (long)((long)Spd * SpdRate * DamageFormular.GetRankRate(RankSpeed, Ref.Battle().model));
			}
		}

		public long speed2
		{
			get
			{
				return (long)((long)Spd2 * SpdRate * DamageFormular.GetRankRate(RankSpeed, Ref.Battle().model));
			}
		}

		public long speed3
		{
			get
			{
				return (long)((long)Spd3 * SpdRate * DamageFormular.GetRankRate(RankSpeed, Ref.Battle().model));
			}
		}

		/// <summary>
		/// MemberwiseClone copies fields shallowly, so the clone shares every list (skills,
		/// statuses, change parameters, passive effects) with the original, along with the cached
		/// rates and ranks; mutating a shared list affects both.
		/// </summary>
		public Character Clone()
		{
			return (Character)base.MemberwiseClone();
		}

		/// <summary>
		/// Bound lazily once: masterEnemy wins over BotMonster, and an empty list is used when
		/// neither is set. Setting either source after the first read has no effect, while a null
		/// list from the source leaves the cache unset, so the next read looks again.
		/// </summary>
		public List<MasterEnemy.SkillScenario> SkillScenarios
		{
			get
			{
				if (_skillScenarios == null)
				{
					_skillScenarios = new List<MasterEnemy.SkillScenario>();

					if (masterEnemy != null)
					{
						_skillScenarios = masterEnemy.SkillScenarios;
					}
					else if (BotMonster != null)
					{
						_skillScenarios = BotMonster.SkillScenarios;
					}
				}
				return _skillScenarios;
			}
		}

		/// <summary>
		/// Resolved the same way as SkillScenarios, from the RuleSelectTargetList of masterEnemy or
		/// else of BotMonster.
		/// </summary>
		public List<MasterEnemy.RuleSelectTarget> RuleSelectTargets
		{
			get
			{
				if (_ruleSelectTargets == null)
				{
					_ruleSelectTargets = new List<MasterEnemy.RuleSelectTarget>();

					if (masterEnemy != null)
					{
						_ruleSelectTargets = masterEnemy.RuleSelectTargetList;
					}
					else if (BotMonster != null)
					{
						_ruleSelectTargets = BotMonster.RuleSelectTargetList;
					}
				}
				return _ruleSelectTargets;
			}
		}

		public string AssetBundleId
		{
			get
			{
				return masterMonster.AnimationId;
			}
		}

		/// <summary>
		/// Counts one if any active skill carries FREEZED, plus the number of distinct status types
		/// in StatusList; e.g. two SLEEP states and a frozen skill give 2. Every state here must
		/// have masterStateEffect set.
		/// </summary>
		public int CountBadState
		{
			get
			{
				int frozenCount = (activeSkills.FirstOrDefault(s => s.skillStatus.Contains(StatusTypeEnum.FREEZED)) != null) ? 1 : 0;
				var statusTypes = StatusList.Select(s => s.masterStateEffect.StatusType).Distinct();
				return frozenCount + statusTypes.Count();
			}
		}

        public List<PassiveEffectResult> PassiveEffectList
        {
            get
            {
				return _passiveEffectList;
            }
			// Reassigning invalidates the passive-effect list cache, the cached ranks and the
			// cached rates.
			set
			{
                // Compares by reference: reassigning the same list, or editing it in place, keeps
                // all caches, so changes show only after a different list instance is assigned.
                if (_passiveEffectList != value)
                {
					_passiveEffectList = value;
					_masterPassiveEffects = null;
					_atkRate = _defRate = _spdRate = null;
					ClearCacheParameter();
				}
			}
        }

		public List<ChangeParameter> ListChangeParameters
		{
			get
			{
				return _changeParameters;
			}
			// Only the rank caches depend on change parameters, so the rate caches are left
			// intact.
			set
			{
				_changeParameters = value;
				ClearCacheParameter();
			}
		}

		/// <summary>
		/// Drops the four cached ranks so the next Rank read re-runs CalRankParameter; the rate
		/// caches are untouched.
		/// </summary>
		public void ClearCacheParameter()
		{
			_rankSpeed = _rankDef = _rankCrit = null;
			_rankAtk = null;
		}

		/// <summary>
		/// Lazily projects each PassiveEffectResult to its passiveEffect; rebuilding also clears
		/// the cached rates, since they are summed from this list.
		/// </summary>
		public List<MasterPassiveEffect> MasterPassiveEffect
		{
			get
			{
				if (_masterPassiveEffects == null)
				{
					_masterPassiveEffects = new List<MasterPassiveEffect>();
					for (int i = 0; i < PassiveEffectList.Count; i++)
					{
						_masterPassiveEffects.Add(PassiveEffectList[i].passiveEffect);
					}
					_atkRate = _defRate = _spdRate = null;
				}
				
				return _masterPassiveEffects;
			}
		}

		public float AtkRate
		{
			get
			{
				if (_atkRate == null)
				{
					_atkRate = SumParameterRate(ParameterTypeEnum.ATK);
				}
				return _atkRate.Value;
			}
		}

		public float DefRate
		{
			get
			{
				if (_defRate == null)
				{
					_defRate = SumParameterRate(ParameterTypeEnum.DEF);
				}
				return _defRate.Value;
			}
		}

		/// <summary>
		/// Unlike AtkRate and DefRate, this is recomputed on every read, so each speed access
		/// re-sums the passive effects.
		/// </summary>
		public float SpdRate
		{
			get
			{
				_spdRate = SumParameterRate(ParameterTypeEnum.SPD);
				
				return _spdRate.Value;
			}
		}

		/// <summary>
		/// Stays cached until ClearCacheParameter runs or either effect list is reassigned.
		/// </summary>
		public int RankAtk
		{
			get
			{
				if (_rankAtk == null)
				{
					_rankAtk = CalRankParameter(ParameterEnum.ATK, ParameterTypeEnum.ATK);
				}
				return _rankAtk.Value;
			}
		}

		public int RankDef
		{
			get
			{
				if (_rankDef == null)
				{
					_rankDef = CalRankParameter(ParameterEnum.DEF, ParameterTypeEnum.DEF);
				}
				return _rankDef.Value;
			}
		}

		public int RankSpeed
		{
			get
			{
				if (_rankSpeed == null)
				{
					_rankSpeed = CalRankParameter(ParameterEnum.SPD, ParameterTypeEnum.SPD);
				}
				return _rankSpeed.Value;
			}
		}

		/// <summary>
		/// Passes no parameter type, which puts CalRankParameter in critical mode: CHANGE_CRITICAL
		/// effects with ParameterType NONE, their CriticalValue, and a range of -3 to 3.
		/// </summary>
		public int RankCrit
		{
			get
			{
				if (_rankCrit == null)
				{
					_rankCrit = CalRankParameter(ParameterEnum.CRIT);
				}
				return _rankCrit.Value;
			}
		}

		public bool IsInvicible
		{
			get
			{
				return ListChangeParameters.Any(p => p.parameter == ParameterEnum.INVI);
			}
		}
		
		/// <summary>
		/// Adds the ParameterValue of every CHANGE_PARAMETER or LAST_CHANGE_PARAMETER effect of
		/// this type as a percentage, then returns 1 + sum/100 with a floor of 0.1. For example,
		/// +30 and -10 give 1.2, while -95 gives 0.05 and is raised to 0.1. No matching effects
		/// gives 1.
		/// </summary>
		public float SumParameterRate(ParameterTypeEnum parameterType)
		{
			float rate = 0f;

			for (int i = 0; i < MasterPassiveEffect.Count; i++)
			{
				MasterPassiveEffect effect = MasterPassiveEffect[i];
				if ((effect.EffectType == PassiveEffectTypeEnum.CHANGE_PARAMETER || effect.EffectType == PassiveEffectTypeEnum.LAST_CHANGE_PARAMETER) )
				{
					if (effect.ParameterType == parameterType)
					{
						rate += effect.ParameterValue;
					}
				} 
			}

			rate = Mathf.Max(1f + (rate / 100f), 0.1f);

			return rate;
		}

		/// <summary>
		/// Gathers rank deltas from passive effects and from ListChangeParameters entries for
		/// parameter, orders them by TimeStamp and adds them up, clamping after each step. A
		/// parameterType of NONE selects critical mode.
		/// </summary>
		public int CalRankParameter(ParameterEnum parameter, ParameterTypeEnum parameterType = ParameterTypeEnum.NONE)
		{
			List<SortChangeParameter> sortList = new List<SortChangeParameter>();

			var isCriticalType = parameterType == ParameterTypeEnum.NONE;

            for (int i = 0; i < PassiveEffectList.Count; i++)
            {
	            PassiveEffectResult value = PassiveEffectList[i];

	            PassiveEffectTypeEnum effectType = isCriticalType ? PassiveEffectTypeEnum.CHANGE_CRITICAL : PassiveEffectTypeEnum.CHANGE_RANK_PARAMETER;
	            
	            // In rank mode, both CHANGE_RANK_PARAMETER and LAST_CHANGE_RANK_PARAMETER effects
	            // are accepted, because the expected type is switched to match the LAST kind.
	            if (value.passiveEffect.EffectType == PassiveEffectTypeEnum.LAST_CHANGE_RANK_PARAMETER &&
	                effectType == PassiveEffectTypeEnum.CHANGE_RANK_PARAMETER)
	            {
		            effectType = PassiveEffectTypeEnum.LAST_CHANGE_RANK_PARAMETER;
	            }

	            var parameterValue = isCriticalType ? value.passiveEffect.CriticalValue : value.passiveEffect.ParameterValue;
			    if (value.passiveEffect.EffectType == effectType && value.passiveEffect.ParameterType == parameterType)
			    {
				    sortList.Add(new SortChangeParameter(value.TimeStamp, parameterValue));
			    }
            }

			for (int i = 0; i < ListChangeParameters.Count; i++)
			{
				ChangeParameter value = ListChangeParameters[i];
				if (value.parameter == parameter)
				{
					sortList.Add(new SortChangeParameter(value.TimeStamp, value.value));
				}
			}

			// OrderBy is stable, so on equal timestamps passive effects stay ahead of change
			// parameters.
			sortList = sortList.OrderBy<SortChangeParameter, long>((SortChangeParameter p) => p.TimeStamp).ToList();
			int rank = 0;
			// Only the last LIMIT_PARAMETER_RANK effect counts, and its MinRank and MaxRank
			// replace the default range of -6 to 6 for non-critical ranks.
			var limitState = PassiveEffectList.LastOrDefault(s => s.passiveEffect.EffectType == PassiveEffectTypeEnum.LIMIT_PARAMETER_RANK);
			for (int i = 0; i < sortList.Count; i++)
			{
				SortChangeParameter change = sortList[i];
				// Clamping at each step makes the order matter: +4, +4, -3 within -6 to 6 runs 4,
				// 6, 3, not the plain sum of 5.
				rank += change.Value;
				if (isCriticalType)
				{
					rank = Mathf.Clamp(rank, -3, 3);
				}
				else
				{
					if (limitState != null)
					{
						rank = Mathf.Clamp(rank, limitState.passiveEffect.MinRank, limitState.passiveEffect.MaxRank);
					}
					else
					{
						rank = Mathf.Clamp(rank, -6, 6);
					}
				}
			}

			return rank;
		}

		/// <summary>
		/// Runs the same test as HasStatus(StatusTypeEnum.SLEEP); states without masterStateEffect
		/// are skipped.
		/// </summary>
		public bool HasSleepStatus()
		{
			foreach (State state in StatusList)
			{
				if (state.masterStateEffect != null && state.masterStateEffect.StatusType == StatusTypeEnum.SLEEP)
				{
					return true;
				}
			}
			return false;
		}

		public bool HasStatus(StatusTypeEnum statusType)
		{
			foreach (State state in StatusList)
			{
				if (state.masterStateEffect != null && state.masterStateEffect.StatusType == statusType)
				{
					return true;
				}
			}
			return false;
		}

		/// <summary>
		/// Counts one turn plus one for each of Spd2 and Spd3 above zero; e.g. Spd2 50 and Spd3 0
		/// give 2.
		/// </summary>
		public int TurnPerCycle
		{
			get
			{
				int turn = 1;
				if (Spd2 > 0)
					turn++;
				if (Spd3 > 0)
					turn++;
				return turn;
			}
		}

		public bool IsStageCharacter
		{
			get
			{
				return code == "SS";
			}
		}

		/// <summary>
		/// True once CurrentTurnNum has counted down to zero or below, the character is not asleep
		/// and a special skill is set.
		/// </summary>
		public bool IsActiveSpecialSkill
		{
			get
			{
				return CurrentTurnNum <= 0 && !HasSleepStatus() && specialSkill != null;
			}
		}

		public string SpecialSkillSpeech
		{
			get
			{
				// Enemies take the speech from masterEnemy; otherwise masterMonster must be set.
				return masterEnemy == null ? masterMonster.SpecialSkillSpeech : masterEnemy.SpecialSkillSpeech;
			}
		}

        /// <summary>
        /// Prefers the title of the user monster's special skill and falls back to the master
        /// monster's speech.
        /// </summary>
        public string UserSpecialSkillSpeech 
        {
            get
            {
                if(userMonster != null && userMonster.SpecialSkill != null)
                {
                    return userMonster.SpecialSkill.Title;
                }

                return masterMonster.SpecialSkillSpeech;
            }
        }

        /// <summary>
        /// Prefers the title of the enemy's special skill and falls back to SpecialSkillSpeech.
        /// </summary>
        public string EnemySpecialSkillSpeech 
        {
            get
            {
                if (masterEnemy != null && masterEnemy.MasterSkillSpecial != null)
                {
                    return masterEnemy.MasterSkillSpecial.Title;
                }

                return SpecialSkillSpeech;
            }
        }
	}

	/// <summary>
	/// Records one hit: attacker, target, damage, gold and whether it was critical.
	/// </summary>
	[Serializable]
	public class FeverResult
	{
		public Character attacker;
		public Character target;
		public long damge;
		public int gold;
		public bool isCritical;
	}

	/// <summary>
	/// Pairs a timestamp with a rank delta so that CalRankParameter can merge passive effects and
	/// change parameters into one time-ordered sequence.
	/// </summary>
	public class SortChangeParameter
	{
	    public SortChangeParameter(long time, int val)
	    {
	        TimeStamp = time;
	        Value = val;
	    }

	    public long TimeStamp { get; set; }

	    public int Value { get; set; }
	}
}
