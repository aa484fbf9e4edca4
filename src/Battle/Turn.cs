/*
 * Records one battle turn: the acting character, targets, skill used, roulette result and the
 * effect, skill and passive results it produced. Its properties query the effects list to report
 * burn and chaotic damage, which targets failed or resisted status effects, who was cured and
 * whether a rainbow skill fired. IsMiss and the status checks read useSkill, so it must be set
 * before they are used. Clone gives a shallow copy that shares every list and referenced object
 * with the original.
 */
namespace Battle
{
    using System;
    using System.Collections.Generic;
    using System.Linq;

    public class Turn
    {
        public TurnInfo info = new TurnInfo();
        public Character character = new Character();
        public List<EffectResult> effects = new List<EffectResult>();
        public List<SkillResult> skills = new List<SkillResult>();
        public List<PassiveEffectResult> passiveEffects = new List<PassiveEffectResult>();
        public Character targetEnemy;                       //対象敵キャラ
        public Character targetAlly;                       //対象味方キャラ
        public Roulette.Result rouletteResult;
        public bool iSkip;
        public bool iFullCoop;                             // 協力攻撃MAX発生するか 
        public Skill useSkill;
        public int RouletteCycle;                          // ルーレットインデックス [0がファーストスロット] 
        public string overStar = string.Empty;             // 上部星
        public ItemTypeEnum ItemType;                      // アイテムの種類
        public AppData.MasterSummonMonster SummonMonster;  //出現敵
        public long StartTurnDate;         // ターンの時間

        public Turn()
        {
            // Stamped once at construction; a clone keeps the original's stamp.
            this.StartTurnDate = TimeHelper.CurrentTimeStamp();

        }

        /// <summary>
        /// Lets the acting character use its roulette this turn: its own disable cycles and those
        /// of its preparation reaction are dropped.
        /// </summary>
        public void RemoveDisableCycle()
        {
            if (character == null)
            {
                return;
            }
            character.DisableCycle = 0;
            // The preparation reaction's cycle is reset only when that reaction exists and its
            // cycle is positive.
            if (character.PreparationReaction != null && character.PreparationReaction.DisableCycle > 0)
            {
                character.PreparationReaction.DisableCycle = 0;
            }
        }

        /**
         * 技がミスかどうか
         */ 
        public bool IsMiss
        {
            get
            {
                // Throws if useSkill or its masterSkill is null.
                return useSkill.masterSkill.IsMiss;
            }
        }

        /**
         * 減少したvalue
         **/
        public long BurnDamage
        {
            get
            {
                // Only the first BURN result counts: with burns of 30 and then 20 this returns 30,
                // and 0 when there is none.
                EffectResult effect = this.effects.FirstOrDefault(s => s.ResultType == ResultTypeEnum.BURN);
                if(effect != null)
                {
                    return effect.value;
                }
                return 0;
            }
        }

        /**
         * カオスダメージ
         **/
        public long ChaoticDamage
        {
            get
            {
                // Same rule as BurnDamage, applied to CHAOTIC results.
                EffectResult effect = this.effects.FirstOrDefault(s => s.ResultType == ResultTypeEnum.CHAOTIC);
                if (effect != null)
                {
                    return effect.value;
                }
                return 0;
            }
        }

        /**
         * スキル発動又は毒などのステータス効果が含まれるていか 
         */ 
        private bool IsHasAddStateEffect
        {
            get
            {
                // Any effect whose skill effect adds a state switches on the miss checks below.
                return this.effects.Any(s => s.skillEffect != null && s.skillEffect.EffectType == EffectTypeEnum.ADD_STATE_EFFECT);
            }
        }

        /**
         * ミスか 
         */ 
        public List<Character> CharacterMissBadStatus 
        {
            get {
                List<Character> result = new List<Character>();
                // Without an add-state effect the list stays empty, whatever the results say.
                if(IsHasAddStateEffect)
                {
                    // Groups skill, passive and monster-item passive results by target, including
                    // results that are not state additions.
                    IEnumerable<IGrouping<Character, EffectResult>> effects = this.effects.Where(s => s != null && s.target != null && (s.ResultType == ResultTypeEnum.SKILL || s.ResultType == ResultTypeEnum.PASSIVE_SKILL || s.ResultType == ResultTypeEnum.PASSIVE_SKILL_MONSTER_ITEM)).GroupBy(s => s.target);
                    foreach (IGrouping<Character, EffectResult> chars in effects)
                    {
                        if (chars != null)
                        {
                            //判定失敗かスキルレジスト発動した場合
                            if (chars.All(s => s.isSuccessRate == false))
                            {
                                // A target counts only if every grouped result failed: one false
                                // and one true result for the same target leave it out.
                                result.Add(chars.Key);
                            }
                        }
                    }
                }
                return result;
            }       
        }

        /**
         * ミスかルーレット(スキルレジスト)
         */ 
        public List<Character> CharacterMissBadStatusByPassiveSkill
        {
            get
            {
                List<Character> result = new List<Character>();
                if (IsHasAddStateEffect)
                {
                    // Unlike CharacterMissBadStatus, monster-item passive results are left out
                    // here.
                    IEnumerable<IGrouping<Character, EffectResult>> effects = this.effects.Where(s => s != null && s.target != null && (s.ResultType == ResultTypeEnum.SKILL || s.ResultType == ResultTypeEnum.PASSIVE_SKILL)).GroupBy(s => s.target);
                    foreach (IGrouping<Character, EffectResult> chars in effects)
                    {
                        if (chars != null)
                        {
                            //判定失敗かスキルレジスト発動した場合
                            if (chars.Any(s => s.isSuccessRate == false && s.passiveEffect.Any(p => p.passiveEffect.EffectType == PassiveEffectTypeEnum.STATE_TOLERANCE)))
                            {
                                // Here a single failed result carrying a STATE_TOLERANCE passive
                                // is enough; such a result's passiveEffect list must not be null.
                                result.Add(chars.Key);
                            }
                        }
                    }
                }
                return result;
            }
            
        }

        /**
         * アイテム発動した人
         */ 
        public List<Character> CharactersActiveItem
        {
            get
            {
                // Each character appears once even if several of its passive results carry a
                // monster item.
                return this.passiveEffects.Where(s => s != null && s.MonsterItem != null).Select(s => s.character).Distinct().ToList();
            }
        }

        /**
         *　ターンのクローン作る
         * */ 
        public Turn Clone()
        {
            // MemberwiseClone copies fields only: the clone shares info, character and all result
            // lists, so adding an effect through either turn changes both.
            return (Turn) this.MemberwiseClone();
        }


		/// <summary>
		/// These four status checks are true only for normal skills whose useSkill.skillStatus
		/// holds the matching status.
		/// </summary>
		public bool isParalysed {
			get {
				return this.info.skillType == SkillTypeEnum.Normal && this.useSkill.skillStatus.Contains(StatusTypeEnum.PARALYSED);
			}
		}

		public bool isDarkness {
			get {
				return this.info.skillType == SkillTypeEnum.Normal && this.useSkill.skillStatus.Contains(StatusTypeEnum.DARKNESS);
			}
		}

		public bool isSealed {
			get {
				return this.info.skillType == SkillTypeEnum.Normal && this.useSkill.skillStatus.Contains(StatusTypeEnum.SEALED);
			}
		}

		public bool isChaotic {
			get {
				return this.info.skillType == SkillTypeEnum.Normal && this.useSkill.skillStatus.Contains(StatusTypeEnum.CHAOTIC);
			}
		}

        /**
         * 虹スキル発動するか 
         */ 
        public EffectResult RainbowSkill
        {
            get
            {
                // Returns null when no roulette item result carries a rainbow skill.
                return this.effects.FirstOrDefault(s => s.RainbowSkill != null && s.ResultType == ResultTypeEnum.ROULETTE_ITEM);
            }
        }

        /**
         * 状態異常を治療
         **/
        public List<Character> RemoveStateEffect
        {
            get
            {
                // Lists each cured target once, however many removal results it has.
                return this.effects.Where(s => s != null && s.skillEffect != null && s.skillEffect.EffectType == EffectTypeEnum.REMOVE_STATE_EFFECT).Select(s => s.target).Distinct().ToList();
            }
        }

        /***
         * これはステータス効果のみ
         */
        public bool IsOnlyAddState()
        {
            return false;
        }
    }

    /// <summary>
    /// Turn type, skill type and team, plus the characters revived this turn.
    /// </summary>
    [System.Serializable]
    public class TurnInfo
    {
        public TurnEnum type;
        public SkillTypeEnum skillType;
        public TeamEnum team;
        public List<Character> revivalChars = new List<Character>();

        public TurnInfo()
        {
        }

        public TurnInfo Clone()
        {
            // Shallow: the clone and the original share the revivalChars list.
            return (TurnInfo)this.MemberwiseClone();
        }
    }

    [System.Serializable]
    public class TurnResult
    {
        public Character attacker;
        public Roulette.Result roltResult;
    }
}
