/*
 * Holds the per-turn effect groupings that the battle uses to decide presentation. EffectGroup
 * pairs one skill effect master entry with its per-target results and answers questions about
 * scope, criticals, state tolerance and which animation id to play for each side.
 * PassiveEffectGroup does the same for passive effects; its static helpers scan the teams for
 * characters whose relief passives (monster, class or attribute) match the other team, or match a
 * relief effect triggered this turn. FinishedWaveData captures the remaining skeletons when a wave
 * ends, through BattleService.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using AppData;
using UnityEngine;
using Gaugep = System.Int32;
using Name = System.String;
using UnitId = System.String;
using WaveNum = System.Int32;
namespace Battle
{
    public class FinishedWaveData
    {
        /// <summary>
        /// Starts as an empty list and is then replaced in the constructor by whatever
        /// BattleService returns.
        /// </summary>
        public List<string> skeletons = new List<string>();

        public FinishedWaveData(MasterStage.Wave wave, List<MasterStage.Wave> remainWaves)
        {
            skeletons = BattleService.GetRemainSkeleton(wave, remainWaves);
        }
    }

    public class EffectGroup
    {
        public EffectGroup(MasterSkillEffect _effect, List<EffectResult> _lstResult)
        {
            effect = _effect;
            listEffectResult = _lstResult;
        }

        public MasterSkillEffect effect { set; get; }
        public List<EffectResult> listEffectResult { set; get; }
        public bool IsSkip { set; get; }

        /// <summary>
        /// True only for a reset that reaches both sides (scope ALL), not for ally-only or
        /// enemy-only resets.
        /// </summary>
        public bool IsResetParameterAll()
        {
            return effect.EffectType == EffectTypeEnum.RESET_PARAMETER && effect.ScopeType == ScopeTypeEnum.ALL;
        }

        /// <summary>
        /// Attack effects take the common UI animation from BattleService when isOpponent is set,
        /// and their own AnimationId otherwise. Six non-attack effect types choose between
        /// AnimationId and OpponentAnimationId. Any other effect type returns null, so callers must
        /// handle a null id.
        /// </summary>
        public static string GetAnimationId(MasterSkillEffect skillEffect, bool isOpponent)
        {
            // Attack use special atk animation
            if (skillEffect.IsAtkEffect)
            {
                if (isOpponent)
                {
                    return BattleService.GetCommonUISkillAnimationId(skillEffect);
                }
                return skillEffect.AnimationId;
            }

            if (skillEffect.EffectType == EffectTypeEnum.CHANGE_PARAMETER
                || skillEffect.EffectType == EffectTypeEnum.ADD_STATE_EFFECT
                || skillEffect.EffectType == EffectTypeEnum.REMOVE_STATE_EFFECT
                || skillEffect.EffectType == EffectTypeEnum.RECOVERY
                || skillEffect.EffectType == EffectTypeEnum.RESET_PARAMETER
                || skillEffect.EffectType == EffectTypeEnum.CHANGE_CRITICAL)
            {
                if (skillEffect.EffectType == EffectTypeEnum.RESET_PARAMETER)
                {
                    if (skillEffect.ScopeType == ScopeTypeEnum.ALL)
                    {
                        return skillEffect.AnimationId;
                    }
                    // An ALL_ALLIES reset flips the usual choice: with isOpponent false it returns
                    // OpponentAnimationId, while other scopes return AnimationId for the same
                    // flag.
                    if (skillEffect.ScopeType == ScopeTypeEnum.ALL_ALLIES)
                    {
                        return isOpponent ? skillEffect.AnimationId : skillEffect.OpponentAnimationId;
                    }
                    else
                    {
                        return isOpponent ? skillEffect.OpponentAnimationId : skillEffect.AnimationId;
                    }
                }

                return isOpponent ? skillEffect.OpponentAnimationId : skillEffect.AnimationId;
            }
            return null;
        }

        /// <summary>
        /// ALL counts as area-of-effect alongside the ally-wide and enemy-wide scopes.
        /// </summary>
        public static bool IsAOE(MasterSkillEffect skillEffect)
        {
            return skillEffect.ScopeType == ScopeTypeEnum.ALL
                || skillEffect.ScopeType == ScopeTypeEnum.ALL_ALLIES
                || skillEffect.ScopeType == ScopeTypeEnum.ALL_ENEMIES;
        }

        /// <summary>
        /// True when either the main effect or the extra effect adds a state.
        /// </summary>
        public static bool IsAddStateActive(MasterSkillEffect skillEffect)
        {
            return skillEffect.EffectType == EffectTypeEnum.ADD_STATE_EFFECT || 
                skillEffect.ExtraEffectType == ExtraEffectTypeEnum.ADD_STATE_EFFECT;
        }

        public static string GetFeverAnimationId(MasterSkillEffect skillEffect)
        {
            return BattleService.GetFeverEffectAnimationId(skillEffect);
        }

        // Instance methods

        public string GetAnimationId(bool isOpponent)
        {
            return GetAnimationId(effect, isOpponent);
        }

        public string GetFeverAnimationId()
        {
            return GetFeverAnimationId(effect);
        }

        public bool IsSelf()
        {
            return effect.ScopeType == ScopeTypeEnum.SELF;
        }

        /// <summary>
        /// SELF counts as an ally scope, so IsSelf implies IsAllies.
        /// </summary>
        public bool IsAllies()
        {
            return effect.ScopeType == ScopeTypeEnum.SELF 
                || effect.ScopeType == ScopeTypeEnum.ONE_ALLY 
                || effect.ScopeType == ScopeTypeEnum.ALL_ALLIES;
        }

        public bool IsAOE()
        {
            return IsAOE(effect);
        }

        /// <summary>
        /// True for change parameter, add state and change critical. Recovery, state removal and
        /// reset are excluded, even though GetAnimationId gives them animations.
        /// </summary>
        public bool IsDummy()
        {
            return effect.EffectType == EffectTypeEnum.CHANGE_PARAMETER
                || effect.EffectType == EffectTypeEnum.ADD_STATE_EFFECT
                || effect.EffectType == EffectTypeEnum.CHANGE_CRITICAL;
        }

        public bool IsAttack()
        {
            return effect.IsAtkEffect;
        }

        public bool IsCritical()
        {
            return listEffectResult.Any(item => item.isCritical);
        }

        /// <summary>
        /// Counts the results flagged critical, e.g. three results with two criticals returns 2,
        /// and an empty list returns 0.
        /// </summary>
        public int numCritical()
        {
            var count = 0;
            foreach(var item in listEffectResult) {
                if (item.isCritical) {
                    count += 1;
                }
            }
            
            return count;
        }

        public bool IsAddStateActive()
        {
            return IsAddStateActive(effect);
        }

        /// <summary>
        /// Looks for a tolerance entry only when the result has passive effects and failed its
        /// success rate. It returns the first STATE_TOLERANCE entry, skipping entries with a null
        /// passiveEffect. It returns null when there is none or when the conditions are not met.
        /// </summary>
        public static PassiveEffectResult PassiveSkillStateTolerance(EffectResult effectResult)
        {
            if (effectResult.passiveEffect != null && !effectResult.isSuccessRate)
            {
                return effectResult.passiveEffect.FirstOrDefault(passive =>
                    passive.passiveEffect != null && passive.passiveEffect.EffectType == PassiveEffectTypeEnum.STATE_TOLERANCE);
            }
            return null;
        }

        public string GetSoundId()
        {
            return effect.SoundEffectId;
        }
    }

    public class PassiveEffectGroup
    {
        public PassiveEffectGroup(Character _character, MasterPassiveEffect _effect, MasterMonsterItem _monsterItem,
            List<PassiveEffectResult> _lstResult)
        {
            character = _character;
            effect = _effect;
            monsterItem = _monsterItem;
            listEffectResult = _lstResult;
        }

        public Character character;
        public MasterPassiveEffect effect { set; get; }
        public MasterMonsterItem monsterItem;
        public List<PassiveEffectResult> listEffectResult { set; get; }

        public bool IsMonsterItem
        {
            get { return !(monsterItem == null); }
        }

        /// <summary>
        /// Text is shown only for non-stage characters whose passive did not come from a monster
        /// item and whose effect is a rank change, critical change or HP recovery.
        /// </summary>
        public static bool IsActivePassiveSkillShowText(PassiveEffectResult passiveResult)
        {
            return !passiveResult.character.IsStageCharacter &&
                   passiveResult.passiveEffect != null &&
                   passiveResult.MonsterItem == null &&
                   (passiveResult.passiveEffect.EffectType == PassiveEffectTypeEnum.CHANGE_RANK_PARAMETER ||
                    passiveResult.passiveEffect.EffectType == PassiveEffectTypeEnum.CHANGE_CRITICAL ||
                    passiveResult.passiveEffect.EffectType == PassiveEffectTypeEnum.HP_RECOVERY);
        }

        /// <summary>
        /// Checks each member of one team against the other team. For every emitter, only the first
        /// passive effect of each relief kind across all its passive skills is tested. An emitter
        /// can be added up to three times, once per matching kind, so the list may hold duplicates.
        /// </summary>
        public static List<Character> ActiveMonsterRelief(Battle model)
        {
            var result = new List<Character>();

            List<Character> teamAChar = model.Characters(TeamEnum.TeamA, true, false);
            List<Character> teamBChar = model.Characters(TeamEnum.TeamB, true, false);
            foreach(var emitter in teamAChar) {
                var effectMonsterRelief = emitter.passiveSkills.SelectMany(s => s.ListMasterPassiveEffect)
                    .FirstOrDefault(s => s.EffectType == PassiveEffectTypeEnum.MONSTER_RELIEF);
                
                // Monster relief matches when any opposing character's master monster id is in the
                // effect's MonsterReliefIds.
                if (effectMonsterRelief != null && teamBChar.Any( character => effectMonsterRelief.MonsterReliefIds.Contains( character.masterMonster.Id ) )) {
                    result.Add(emitter);
                }

                var effectClassRelief = emitter.passiveSkills.SelectMany(s => s.ListMasterPassiveEffect)
                    .FirstOrDefault(s => s.EffectType == PassiveEffectTypeEnum.CLASS_RELIEF);
                
                // Class relief matches on an exact class id of any opposing character.
                if (effectClassRelief != null && teamBChar.Any( character => effectClassRelief.ClassId == character.classId )) {
                    result.Add(emitter);
                }
                
                var effectAttributeRelief = emitter.passiveSkills.SelectMany(s => s.ListMasterPassiveEffect)
                    .FirstOrDefault(s => s.EffectType == PassiveEffectTypeEnum.ATTRIBUTE_RELIEF);
                
                if (effectAttributeRelief != null && teamBChar.Any( character => effectAttributeRelief.AttributeType == character.masterMonster.AttributeType )) {
                    result.Add(emitter);
                }
            }

            // Same three checks in the other direction, with team B as emitters and team A as
            // targets.
            foreach(var emitter in teamBChar) {
                var effectMonsterRelief = emitter.passiveSkills.SelectMany(s => s.ListMasterPassiveEffect)
                    .FirstOrDefault(s => s.EffectType == PassiveEffectTypeEnum.MONSTER_RELIEF);
                
                if (effectMonsterRelief != null && teamAChar.Any( character => effectMonsterRelief.MonsterReliefIds.Contains( character.masterMonster.Id ) )) {
                    result.Add(emitter);
                }
                
                var effectClassRelief = emitter.passiveSkills.SelectMany(s => s.ListMasterPassiveEffect)
                    .FirstOrDefault(s => s.EffectType == PassiveEffectTypeEnum.CLASS_RELIEF);
                
                if (effectClassRelief != null && teamAChar.Any( character => effectClassRelief.ClassId == character.classId )) {
                    result.Add(emitter);
                }
                
                var effectAttributeRelief = emitter.passiveSkills.SelectMany(s => s.ListMasterPassiveEffect)
                    .FirstOrDefault(s => s.EffectType == PassiveEffectTypeEnum.ATTRIBUTE_RELIEF);
                
                if (effectAttributeRelief != null && teamAChar.Any( character => effectAttributeRelief.AttributeType == character.masterMonster.AttributeType )) {
                    result.Add(emitter);
                }
            }

            return result;
        }
        
        /// <summary>
        /// Returns the teammates that carry the same relief effect types that this character
        /// triggered in the current turn.
        /// </summary>
        public static List<Character> ActiveRelief(Battle model, Character character)
        {
            var result = new List<Character>();

            // Without a current turn or its effects list, nothing is checked and an empty list is
            // returned.
            if (model.curTurn == null || model.curTurn.effects == null)
            {
                return result;
            }
            
            // check if character has a new relief/resist effect
            var passiveEffect = model.curTurn.passiveEffects
                .Where(s => s.character == character && s.passiveEffect.IsReliefEffect).Select(s => s.passiveEffect.EffectType)
                .ToList();
            
            // For example, if this character triggered CLASS_RELIEF this turn, every teammate
            // holding a CLASS_RELIEF effect is returned. This can include the character itself, if
            // the team list contains it.
            if (passiveEffect.Any())
            {
                var characters = model.Characters(character.team, true, false);
                foreach(var chara in characters) {
                
                    // A teammate matches through either its own MasterPassiveEffect list or the
                    // effects of any of its passive skills.
                    if (chara.MasterPassiveEffect.Any(s => passiveEffect.Contains(s.EffectType)) ||
                        chara.passiveSkills.Any( s => s.ListMasterPassiveEffect.Any(p => passiveEffect.Contains(p.EffectType)))) {
                        result.Add(chara);
                    }
                }
            }

            return result;
        }
    }
}
