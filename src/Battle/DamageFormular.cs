/*
 * Computes the damage one character deals to another in a battle and returns it in a DamageResult
 * with the amount, whether it was a critical, and the attribute multiplier. CalcDamage picks a
 * base value and resolves a critical through the rank-based probability helpers. It scales the
 * attack and defence stats by GetRankRate, then multiplies in a random spread, a same-attribute
 * bonus, GetResitAttribute, KillerEffectValue and passive reductions. When
 * BattleService.IsApplyArenaRule is true for the battle, the rank, critical and attribute tables
 * read the model's PvpConfig instead of fixed values or BattleConfig. All random draws pass
 * through BattleLogic.GetRandomSeed with the DAMAGE_FORMULA seed.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using AppData;

namespace Battle
{
    public static class DamageFormular
    {
        /// <summary>
        /// Result object returned by CalcDamage; the parameterless constructor leaves Damage at 0,
        /// IsCritical false and ResistanceAttribute at 0.
        /// </summary>
        public class DamageResult
        {
            public DamageResult()
            {
            }
            /// <summary>
            /// CalcDamage calls this with (0, false, 1f), so an early return for an invincible
            /// defender reports no damage and a neutral attribute multiplier.
            /// </summary>
            public DamageResult(long _damage, bool _crit, float _resis)
            {
                Damage = _damage;
                IsCritical = _crit;
                ResistanceAttribute = _resis;
            }
            // Hien thi Damage => cong 1 lan, k di tru nua
            public long Damage { get; set; }
            // IsCritical
            public bool IsCritical { get; set; }
            // he so nguyen to bi khac che
            public float ResistanceAttribute { get; set; }

        }

        #region Damage
        /// <summary>
        /// A non-zero damageValue replaces the skill's DamageValue as the base power. isAuto skips
        /// the critical roll and narrows the random spread.
        /// </summary>
        public static DamageResult CalcDamage(Battle model, Character attacker, Character defender, int damageValue, AttributeTypeEnum skillAttribute = AttributeTypeEnum.NONE, MasterSkillEffect curSkillEffect = null, bool isAuto = false)
        {
            // This starting result of 0 damage and multiplier 1 is returned unchanged when the
            // defender is invincible.
            DamageResult dropDamage = new DamageResult(0, false, 1f);

            if (defender.IsInvicible)
            {
                return dropDamage;
            }
            // Factor1 to Factor4 from the single app setting row feed the core formula further
            // down.
            var appSetting = CRUDFactory.GetCRUDByModel<MasterAppSetting>().FindOne();
            int levelPlayer = (int)attacker.Level;
            float damage;
            // Base power is chosen in order: the explicit damageValue, then the skill effect's
            // DamageValue, otherwise 0. A base of 0 zeroes the level term of the formula and
            // leaves only Factor4 scaled by critical and dice.
            if (damageValue != 0)
            {
                damage = damageValue;

            }
            else if (curSkillEffect != null)
            {
                // The attacker's CHANGE_SKILL_DAMAGE passives are summed as percentages. For
                // example, 20 and 10 give 0.3, so a DamageValue of 100 becomes 130. The multiplier
                // is floored at 0.1, so a sum of -150 still leaves 10% of the value.
                float changeDamage = attacker.MasterPassiveEffect.Where(p => p.EffectType == PassiveEffectTypeEnum.CHANGE_SKILL_DAMAGE).Sum(s => s.SkillDamage) / 100f;
                damage = curSkillEffect.DamageValue * Mathf.Max(1 + changeDamage, 0.1f);
                Logger.LogMe("Passive Effect: " + changeDamage + "-" + damage + "-" +
                    attacker.MasterPassiveEffect.Count(p => p.EffectType == PassiveEffectTypeEnum.CHANGE_SKILL_DAMAGE));
            }
            else
            {
                damage = 0;
            }
            // ty le critical
            float critical = 1;
            dropDamage.IsCritical = false;

            // Any DISABLE_CRITICAL passive on the defender rules out a critical, whatever the
            // attacker's rank.
            var cirticalPassives = defender.MasterPassiveEffect.Where(p => p.EffectType == PassiveEffectTypeEnum.DISABLE_CRITICAL);
            bool disableCrit = false;
            if (cirticalPassives.Any())
            {
                disableCrit = true;
            }

            // A CRIT parameter change flagged as disabled on the attacker also suppresses
            // criticals, and so does an attacker whose code is null.
            var effectDisableCrits = attacker.ListChangeParameters.Where(p => p.parameter == ParameterEnum.CRIT && p.isDisable);
            if (attacker.code == null || effectDisableCrits.Any())
            {
                disableCrit = true;
            }

            if (!disableCrit)
            {
                // The skill's critical rank counts only for attack effects. It is added to the
                // attacker's RankCrit before the probability lookup.
                int criticalRank = curSkillEffect != null && curSkillEffect.IsAtkEffect ? curSkillEffect.CriticalRank : 0;
                criticalRank = criticalRank + attacker.RankCrit;

                // AoE effects read their own probability table, and both tables are keyed by the
                // summed rank.
                float ratioCrit = curSkillEffect != null && curSkillEffect.IsAoeEffect ? GetCriticalProbabilityAoe(criticalRank, model) : GetCriticalProbability(criticalRank, model);
                bool isCrit = false;
                // A probability of 1 or more is a guaranteed critical and uses no random draw.
                if (ratioCrit >= 1)
                {
                    isCrit = true;

                }
                else
                {
                    // In auto mode no roll is made, so a probability below 1 never produces a
                    // critical. The attempt is still counted in the statistics below.
                    if (!isAuto)
                    {
                        if (GameSetting.IsUseImproveCodeBattleCritical())
                        {
                            // Draws a point on a 0 to 1 scale in steps of 0.0001 and a window
                            // start between 0 and 1 - ratioCrit. A critical happens when the point
                            // falls inside a window of width ratioCrit. Example: ratioCrit 0.3
                            // allows offsets up to 0.7; with an offset of 0.2, a buff between 0.2
                            // and 0.5 is a critical.
                            var buff = (float)RandomService.RandomRange(0, 10000, BattleLogic.GetRandomSeed(model, BattleSeed.DAMAGE_FORMULA)) / 10000;
                            var offset = (float)RandomService.RandomRange(0, (int)((1 - ratioCrit) * 100), BattleLogic.GetRandomSeed(model, BattleSeed.DAMAGE_FORMULA)) / 100;
                            if (buff >= offset && buff <= ratioCrit + offset)
                            {
                                isCrit = true;
                            }
                        }
                        else
                        {
                            // Roll in hundredths compared with the probability. For example,
                            // ratioCrit 0.25 gives a critical for draws of 0.25 or less.
                            float percentCrit = (float)RandomService.RandomRange(0, 100, BattleLogic.GetRandomSeed(model, BattleSeed.DAMAGE_FORMULA)) / 100;
                            if (percentCrit <= ratioCrit)
                            {
                                isCrit = true;
                            }
                        }
                    }
                    // Per-battle statistics keyed by the probability value: dicNumRadomCrit counts
                    // attempts and dicNumRadomCritSusscess counts criticals. A new probability
                    // gets both entries together, starting at 1 attempt and 0 successes. Any
                    // exception here is caught and ignored, so this bookkeeping does not change
                    // the damage result.
                    try
                    {
                        if (model.BattleResult.dicNumRadomCrit.ContainsKey(ratioCrit))
                        {
                            model.BattleResult.dicNumRadomCrit[ratioCrit]++;
                            if (isCrit)
                            {
                                model.BattleResult.dicNumRadomCritSusscess[ratioCrit]++;
                            }

                        }
                        else
                        {
                            model.BattleResult.dicNumRadomCrit.Add(ratioCrit, 1);
                            model.BattleResult.dicNumRadomCritSusscess.Add(ratioCrit, 0);
                            if (isCrit)
                            {
                                model.BattleResult.dicNumRadomCritSusscess[ratioCrit]++;
                            }
                        }
                    }
                    catch (Exception)
                    {

                    }
                }
                if (isCrit)
                {
                    // A critical multiplies the core of the formula by 1.5. The value 1.5 is
                    // compared again later to decide how ranks are clamped.
                    critical = 1.5f;
                    dropDamage.IsCritical = true;
                }
                else
                {
                    critical = 1;
                }
            }

            float parameter = 0f;
            var rankUp = 1;
            if (curSkillEffect != null)
            {
                float attackParameter = 0f;
                // Non-attack effects, and attack effects on ATK, scale from attack. DEF or SPD
                // attack effects use that stat with its own rate and rank instead. If no branch
                // matches, attackParameter stays 0 and rankUp stays 1.
                if (curSkillEffect.EffectParamType == ParameterTypeEnum.ATK || !curSkillEffect.IsAtkEffect)
                {
                    attackParameter = ((long)attacker.Atk * attacker.AtkRate);
                    rankUp = attacker.RankAtk;
                }
                else if (curSkillEffect.EffectParamType == ParameterTypeEnum.DEF)
                {
                    attackParameter = ((long)attacker.Def * attacker.DefRate);
                    rankUp = attacker.RankDef;
                }
                else if (curSkillEffect.EffectParamType == ParameterTypeEnum.SPD)
                {
                    attackParameter = ((long)attacker.Spd * attacker.SpdRate);
                    rankUp = attacker.RankSpeed;
                }
                // On a critical, negative attacker ranks are raised to 0, so debuffs are ignored.
                // For example, rank -2 becomes 0 and the rate becomes GetRankRate(0).
                if (critical == 1.5f)
                {
                    rankUp = Math.Max(0, rankUp);
                }
                parameter = attackParameter * GetRankRate(rankUp, model);
            }
            else if (damageValue > 0)
            {
                // Without a skill effect, a positive explicit damageValue scales from ATK with the
                // unclamped RankAtk. A negative damageValue leaves parameter at 0.
                parameter = ((long)attacker.Atk * attacker.AtkRate) * GetRankRate(attacker.RankAtk, model);
            }

            // Defence mirrors the attack side. On a critical, positive defender ranks drop to 0,
            // so defence buffs are ignored. For example, RankDef +2 gives a rate of 1 instead of 2
            // outside the arena.
            float defencePara = (long)defender.Def * defender.DefRate;
            var rankDown = defender.RankDef;
            if (critical == 1.5f)
            {

                rankDown = Math.Min(0, rankDown);

            }
            float defence = defencePara * GetRankRate(rankDown, model);
            // Random spread: a draw from 85 upward toward 100, divided by 100, gives roughly 0.85
            // to 1.0, or 0.99 to 1.0 in auto mode.
            var randomless = 85;
            if (isAuto)
            {
                randomless = 99;
            }
            var dice = RandomService.RandomRange(randomless, 100, BattleLogic.GetRandomSeed(model, BattleSeed.DAMAGE_FORMULA)) / 100f;

            float nguyentoBonus = 1;
            // The same-attribute bonus of 1.5 applies only when an attacker with a code uses an
            // attack effect whose attribute matches its own.
            if (attacker.code != null)
            {
                if (curSkillEffect != null && curSkillEffect.AttributeType == attacker.attribute && curSkillEffect.IsAtkEffect)
                {
                    nguyentoBonus = 1.5f;

                }
            }
            float resitAttribute = 1;
            // The attribute multiplier applies only to attack effects; otherwise it stays neutral
            // at 1 and is reported as 1.
            if (curSkillEffect != null && curSkillEffect.IsAtkEffect)
            {
                resitAttribute = GetResitAttribute(curSkillEffect.AttributeType, defender.attribute, model);
            }

            dropDamage.ResistanceAttribute = resitAttribute;

            var killerR = KillerEffectValue(curSkillEffect, defender);
            float reductionDamageR = 0;
            // Relief passives on the defender count only for skill-based hits without an explicit
            // damageValue. Matching attribute, class or monster reliefs are summed as percentages.
            if (curSkillEffect != null && attacker.code != null && damageValue == 0)
            {
                reductionDamageR = defender.MasterPassiveEffect.Where(p => (p.EffectType == PassiveEffectTypeEnum.ATTRIBUTE_RELIEF && p.AttributeType == curSkillEffect.AttributeType)
                    || (p.EffectType == PassiveEffectTypeEnum.CLASS_RELIEF && p.ClassId == attacker.classId)
                    || (p.EffectType == PassiveEffectTypeEnum.MONSTER_RELIEF && p.MonsterReliefIds.Contains(attacker.masterMonster.Id))).Sum(s => s.EffectValue) / 100f;
            }
            // Example: reliefs of 30 and 50 give 0.8, which leaves 0.2 of the damage. A total of
            // 90 or more is floored at 0.1.
            float reductionDamage = Mathf.Max(1 - reductionDamageR, 0.1f);

            // Core formula, worked with hypothetical settings Factor1 2, Factor2 10, Factor3 50
            // and Factor4 2, plus level 10, damage 100, parameter 200 and defence 100.
            // (10*2+10)*100*200/100/50 + 2 = 122. With a critical (1.5) and a dice of 0.9 the
            // result is 164.7, truncated to 164.
            long result = (long)((((levelPlayer * appSetting.Factor1 + appSetting.Factor2) * damage * parameter / defence / appSetting.Factor3 + appSetting.Factor4) * critical * dice));
            // Arena rules scale the core by a percentage from PvpConfig, picking the special-skill
            // factor from the current turn's skill type. They also replace the 1.5 or 1 attribute
            // bonus with configured percentages; for example, 130 becomes 1.3.
            if (BattleService.IsApplyArenaRule(model))
            {
                EvrarioConfig config = model.PvpConfig;
                if (model.curTurn.info.skillType == SkillTypeEnum.Special)
                {
                    result = (long)(result * config.SpecialSkillDamageFactor / 100f);
                }
                else
                {
                    result = (long)(result * config.FinalDamageFactor / 100f);
                }

                if (nguyentoBonus == 1.5f)
                {
                    nguyentoBonus = config.MonsterSameSkillAttribute / 100f;
                }
                else
                {
                    nguyentoBonus = config.MonsterDiffSkillAttribute / 100f;
                }
            }
            // The remaining multipliers are applied after the core has been truncated to long, and
            // the product is truncated again.
            dropDamage.Damage = (long)(result * nguyentoBonus * resitAttribute * killerR * reductionDamage);
            return dropDamage;
        }

        /// <summary>
        /// Multiplier for killer skills. It is 1 unless an attack effect's killer condition matches
        /// the defender, in which case it is KillerEffectRate as a percentage; for example, 200
        /// gives 2.0. Only the condition for the effect's own EffectType is checked.
        /// </summary>
        public static float KillerEffectValue(MasterSkillEffect curSkillEffect, Character defender)
        {
            float killerResult = 1;
            if (curSkillEffect != null && curSkillEffect.IsAtkEffect)
            {
                if (curSkillEffect.EffectType == EffectTypeEnum.KILLER_ATTRIBUTE)
                {
                    if (curSkillEffect.KillerAttributeType == defender.attribute)
                    {
                        killerResult = curSkillEffect.KillerEffectRate / 100f;
                    }
                }
                else if (curSkillEffect.EffectType == EffectTypeEnum.KILLER_CLASS)
                {
                    if (curSkillEffect.KillerClassId == defender.classId)
                    {
                        killerResult = curSkillEffect.KillerEffectRate / 100f;
                    }
                }
                else if (curSkillEffect.EffectType == EffectTypeEnum.KILLER_MONSTER)
                {
                    if (curSkillEffect.KillerMonsterIds.Contains(defender.masterMonster.Id))
                    {
                        killerResult = curSkillEffect.KillerEffectRate / 100f;
                    }
                }
                else if (curSkillEffect.EffectType == EffectTypeEnum.KILLER_STATE)
                {
                    // The defender's status types are compared by enum name with the Type strings
                    // of the skill's killer states. Any overlap triggers the bonus.
                    List<StatusTypeEnum> enemyState = defender.StatusList.Select(s => s.masterStateEffect.StatusType).ToList();
                    IEnumerable<string> effectStatus = curSkillEffect.KillerStateList.Select(s => s.Type);
                    if (enemyState.Any(killerState => effectStatus.Contains(killerState.ToString())))
                    {
                        killerResult = curSkillEffect.KillerEffectRate / 100f;
                    }
                }
            }
            return killerResult;
        }

        /// <summary>
        /// Maps a summed critical rank to a probability. Ranks below -2 share the N3 entry and
        /// ranks above 2 share the 3 entry. Config values are divided by 10000, so 2500 means 0.25.
        /// </summary>
        private static float GetCriticalProbability(int criticalRank, Battle model)
        {
            float result = 0;
            if (criticalRank < -2)
            {
                result = BattleService.IsApplyArenaRule(model) ? model.PvpConfig.CriticalRankFactorN3 / 10000f : model.BattleConfig.CriticalRankFactorN3 / 10000f;
            }
            else if (criticalRank > 2)
            {
                result = BattleService.IsApplyArenaRule(model) ? model.PvpConfig.CriticalRankFactor3 / 10000f : model.BattleConfig.CriticalRankFactor3 / 10000f;
            }
            else
            {
                switch (criticalRank)
                {
                    case -1:
                        result = BattleService.IsApplyArenaRule(model) ? model.PvpConfig.CriticalRankFactorN1 / 10000f : model.BattleConfig.CriticalRankFactorN1 / 10000f;
                        break;
                    case -2:
                        result = BattleService.IsApplyArenaRule(model) ? model.PvpConfig.CriticalRankFactorN2 / 10000f : model.BattleConfig.CriticalRankFactorN2 / 10000f;
                        break;
                    case 0:
                        result = BattleService.IsApplyArenaRule(model) ? model.PvpConfig.CriticalRankFactor0 / 10000f : model.BattleConfig.CriticalRankFactor0 / 10000f;
                        break;
                    case 1:
                        result = BattleService.IsApplyArenaRule(model) ? model.PvpConfig.CriticalRankFactor1 / 10000f : model.BattleConfig.CriticalRankFactor1 / 10000f;
                        break;
                    case 2:
                        result = BattleService.IsApplyArenaRule(model) ? model.PvpConfig.CriticalRankFactor2 / 10000f : model.BattleConfig.CriticalRankFactor2 / 10000f;
                        break;

                }
            }

            return result;
        }

        /// <summary>
        /// Same rank mapping as GetCriticalProbability, but it reads the AoE columns. CalcDamage
        /// uses it when the skill effect is an AoE effect.
        /// </summary>
        private static float GetCriticalProbabilityAoe(int criticalRank, Battle model)
        {
            float result = 0;
            if (criticalRank < -2)
            {
                result = BattleService.IsApplyArenaRule(model) ? model.PvpConfig.CriticalRankAoeFactorN3 / 10000f : model.BattleConfig.CriticalRankAoeFactorN3 / 10000f;
            }
            else if (criticalRank > 2)
            {
                result = BattleService.IsApplyArenaRule(model) ? model.PvpConfig.CriticalRankAoeFactor3 / 10000f : model.BattleConfig.CriticalRankAoeFactor3 / 10000f;
            }
            else
            {
                switch (criticalRank)
                {
                    case -1:
                        result = BattleService.IsApplyArenaRule(model) ? model.PvpConfig.CriticalRankAoeFactorN1 / 10000f : model.BattleConfig.CriticalRankAoeFactorN1 / 10000f;
                        break;
                    case -2:
                        result = BattleService.IsApplyArenaRule(model) ? model.PvpConfig.CriticalRankAoeFactorN2 / 10000f : model.BattleConfig.CriticalRankAoeFactorN2 / 10000f;
                        break;
                    case 0:
                        result = BattleService.IsApplyArenaRule(model) ? model.PvpConfig.CriticalRankAoeFactor0 / 10000f : model.BattleConfig.CriticalRankAoeFactor0 / 10000f;
                        break;
                    case 1:
                        result = BattleService.IsApplyArenaRule(model) ? model.PvpConfig.CriticalRankAoeFactor1 / 10000f : model.BattleConfig.CriticalRankAoeFactor1 / 10000f;
                        break;
                    case 2:
                        result = BattleService.IsApplyArenaRule(model) ? model.PvpConfig.CriticalRankAoeFactor2 / 10000f : model.BattleConfig.CriticalRankAoeFactor2 / 10000f;
                        break;

                }
            }

            return result;
        }

        /// <summary>
        /// Stat multiplier for a rank, with the rank clamped to -6..6 first. Outside the arena the
        /// fixed table rises by 0.5 per rank above 0 (1.5 at +1, up to 4 at +6) and follows about
        /// 2/(2-rank) below 0 (0.667 at -1, down to 0.25 at -6). Arena values are PvpConfig entries
        /// divided by 1000, so 1500 means 1.5.
        /// </summary>
        public static float GetRankRate(int rank, Battle model)
        {
            rank = Mathf.Clamp(rank, -6, 6);
            switch (rank)
            {
                case -6:
                    return BattleService.IsApplyArenaRule(model) ? model.PvpConfig.ParameterRankFactorN6 / 1000f : 0.25f;
                case -5:
                    return BattleService.IsApplyArenaRule(model) ? model.PvpConfig.ParameterRankFactorN5 / 1000f : 0.285f;
                case -4:
                    return BattleService.IsApplyArenaRule(model) ? model.PvpConfig.ParameterRankFactorN4 / 1000f : 0.333f;
                case -3:
                    return BattleService.IsApplyArenaRule(model) ? model.PvpConfig.ParameterRankFactorN3 / 1000f : 0.4f;
                case -2:
                    return BattleService.IsApplyArenaRule(model) ? model.PvpConfig.ParameterRankFactorN2 / 1000f : 0.5f;
                case -1:
                    return BattleService.IsApplyArenaRule(model) ? model.PvpConfig.ParameterRankFactorN1 / 1000f : 0.667f;
                case 0:
                    return BattleService.IsApplyArenaRule(model) ? model.PvpConfig.ParameterRankFactor0 / 1000f : 1; // 100% 
                case 1:
                    return BattleService.IsApplyArenaRule(model) ? model.PvpConfig.ParameterRankFactor1 / 1000f : 1.5f;
                case 2:
                    return BattleService.IsApplyArenaRule(model) ? model.PvpConfig.ParameterRankFactor2 / 1000f : 2f;
                case 3:
                    return BattleService.IsApplyArenaRule(model) ? model.PvpConfig.ParameterRankFactor3 / 1000f : 2.5f;
                case 4:
                    return BattleService.IsApplyArenaRule(model) ? model.PvpConfig.ParameterRankFactor4 / 1000f : 3f;
                case 5:
                    return BattleService.IsApplyArenaRule(model) ? model.PvpConfig.ParameterRankFactor5 / 1000f : 3.5f;
                case 6:
                    return BattleService.IsApplyArenaRule(model) ? model.PvpConfig.ParameterRankFactor6 / 1000f : 4f;
                default:
                    return rank < 0 ? 2 / ((float)(2 - rank)) : (2 + (float)rank) / 2f;
            }
        }

        /// <summary>
        /// Attribute multiplier for a skill hitting a defender. TREE on FIRE, FIRE on WATER and
        /// WATER on TREE give 0.5. The reverse pairs, and LIGHT and DARK against each other, give
        /// 2. Every other pairing gives 1. In the arena the values are PvpConfig percentages, so 50
        /// means 0.5.
        /// </summary>
        public static float GetResitAttribute(AttributeTypeEnum skillAttribute, AttributeTypeEnum defenderAttribute, Battle model = null)
        {

            if ((skillAttribute == AttributeTypeEnum.TREE && defenderAttribute == AttributeTypeEnum.FIRE)
                || (skillAttribute == AttributeTypeEnum.FIRE && defenderAttribute == AttributeTypeEnum.WATER)
                || (skillAttribute == AttributeTypeEnum.WATER && defenderAttribute == AttributeTypeEnum.TREE))
            {
                return BattleService.IsApplyArenaRule(model) ? model.PvpConfig.ResistAttributeWeaken / 100f : 0.5f;
            }
            else if (
                (skillAttribute == AttributeTypeEnum.FIRE && defenderAttribute == AttributeTypeEnum.TREE)
                || (skillAttribute == AttributeTypeEnum.TREE && defenderAttribute == AttributeTypeEnum.WATER)
                || (skillAttribute == AttributeTypeEnum.WATER && defenderAttribute == AttributeTypeEnum.FIRE)
                || (skillAttribute == AttributeTypeEnum.DARK && defenderAttribute == AttributeTypeEnum.LIGHT)
                || (skillAttribute == AttributeTypeEnum.LIGHT && defenderAttribute == AttributeTypeEnum.DARK))
            {
                return BattleService.IsApplyArenaRule(model) ? model.PvpConfig.ResistAttributeStrengthen / 100f : 2;
            }
            else
            {
                return BattleService.IsApplyArenaRule(model) ? model.PvpConfig.ResistAttributeNeutral / 100f : 1;
            }
        }

        /// <summary>
        /// Overload that returns a paired attribute: TREE to FIRE, FIRE to WATER, WATER to TREE.
        /// For these three, the result is the defender on which that attribute's skill gets 0.5
        /// above. LIGHT and DARK map to each other, and for them the result is the defender that
        /// gets 2. Any other attribute yields ALMIGHTY.
        /// </summary>
        public static AttributeTypeEnum GetResitAttribute(AttributeTypeEnum attribute)
        {
            if (attribute == AttributeTypeEnum.TREE)
            {
                return AttributeTypeEnum.FIRE;
            }
            else if (attribute == AttributeTypeEnum.FIRE)
            {
                return AttributeTypeEnum.WATER;
            }
            else if (attribute == AttributeTypeEnum.WATER)
            {
                return AttributeTypeEnum.TREE;
            }
            else if (attribute == AttributeTypeEnum.LIGHT)
            {
                return AttributeTypeEnum.DARK;
            }
            else if (attribute == AttributeTypeEnum.DARK)
            {
                return AttributeTypeEnum.LIGHT;
            }
            else
            {
                return AttributeTypeEnum.ALMIGHTY;
            }

        }

        #endregion


    }
}
