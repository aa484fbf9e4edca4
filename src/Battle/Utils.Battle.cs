using System;
using System.Collections.Generic;
using UnityEngine;

namespace Battle
{
    /// <summary>
    /// The helpers of Utils that work on the battle model and master data: buff/debuff marks,
    /// the kind of a monster item, the roulette items of the acting team.
    /// </summary>
    public static partial class Utils
    {
        /// <summary>Seconds a buff or debuff mark stays.</summary>
        public const float BUFF_TIME = 1.5f;

        /// <summary>The raise mark of a parameter (its child named after the parameter) played once.</summary>
        public static void Buff(AddChild effect, BuffType type)
        {
            PlayBuffMark(effect, type);
        }

        /// <summary>The lowered mark of a parameter played once.</summary>
        public static void Debuff(AddChild effect, BuffType type)
        {
            PlayBuffMark(effect, type);
        }

        static void PlayBuffMark(AddChild effect, BuffType type)
        {
            if (effect == null)
            {
                return;
            }
            GameObject mark = effect.AddOnce();
            if (mark == null)
            {
                return;
            }
            string name = type.ToString();
            foreach (Transform child in mark.transform)
            {
                child.gameObject.SetActive(string.Equals(child.name, name, StringComparison.OrdinalIgnoreCase));
            }
            mark.SetActive(false);
            mark.SetActive(true);
            Run.After(BUFF_TIME, () =>
            {
                if (mark != null)
                {
                    mark.SetActive(false);
                }
            });
        }

        /// <summary>
        /// What a monster item does, from its first passive effect: the kind the battle shows an
        /// icon or effect for.
        /// </summary>
        public static MonsterItemType GetMonsterItemType(AppData.MasterMonsterItem monsterItem)
        {
            if (monsterItem == null || monsterItem.ListMasterPassiveEffect == null || monsterItem.ListMasterPassiveEffect.Count == 0)
            {
                return MonsterItemType.None;
            }
            AppData.MasterPassiveEffect effect = monsterItem.ListMasterPassiveEffect[0];
            bool byClass = !string.IsNullOrEmpty(effect.ClassId);
            bool byAttribute = effect.AttributeType != AttributeTypeEnum.NONE && effect.AttributeType != AttributeTypeEnum.ALMIGHTY;
            switch (effect.EffectType)
            {
                case PassiveEffectTypeEnum.HP_RECOVERY:
                case PassiveEffectTypeEnum.HP_REGENERATING:
                    return MonsterItemType.HpRecovery;
                case PassiveEffectTypeEnum.STATE_TOLERANCE:
                    return MonsterItemType.RemoveBadStatus;
                case PassiveEffectTypeEnum.QUEST_REWARD_UP:
                    return effect.RewardType == PassiveRewardTypeEnum.GOLD ? MonsterItemType.GoldUp : MonsterItemType.ExpUp;
                case PassiveEffectTypeEnum.CHANGE_SKILL_DAMAGE:
                    return byClass ? MonsterItemType.SkillDamageUpClass : byAttribute ? MonsterItemType.SkillDamageUpAttr : MonsterItemType.ChangeSkillDame;
                case PassiveEffectTypeEnum.CHANGE_PARAMETER:
                case PassiveEffectTypeEnum.CHANGE_RANK_PARAMETER:
                case PassiveEffectTypeEnum.LAST_CHANGE_PARAMETER:
                case PassiveEffectTypeEnum.LAST_CHANGE_RANK_PARAMETER:
                    if (byClass)
                    {
                        return MonsterItemType.ParameterUpClass;
                    }
                    if (byAttribute)
                    {
                        return MonsterItemType.ParameterUpAttr;
                    }
                    return effect.ParameterType == ParameterTypeEnum.ATK ? MonsterItemType.ParameterChangeAtk
                        : effect.ParameterType == ParameterTypeEnum.DEF ? MonsterItemType.ParameterChangeDef
                        : MonsterItemType.ParameterChange;
                case PassiveEffectTypeEnum.CLASS_RELIEF:
                    return MonsterItemType.ClassRelief;
                case PassiveEffectTypeEnum.ATTRIBUTE_RELIEF:
                    return MonsterItemType.AttributeRelief;
            }
            return MonsterItemType.MonsterItemTypeNoIcon;
        }

        /// <summary>
        /// The roulette items of the acting team that the acting fighter can land on (items kept
        /// for another member are left out).
        /// </summary>
        public static List<RouletteItemResult> GetCurTeamItems(Battle model)
        {
            if (model == null || model.curTurn == null || model.curTurn.character == null)
            {
                return new List<RouletteItemResult>();
            }
            Team team = model.curTurn.info.team.TeamOf(model);
            if (team == null || team.RouletteItems == null)
            {
                return new List<RouletteItemResult>();
            }
            string code = model.curTurn.character.code;
            return team.RouletteItems.FindAll(i => string.IsNullOrEmpty(i.EffectMember) || i.EffectMember == code);
        }
    }
}
