/*
 * Plain data holders: EffectResult carries the outcome of a skill or item effect on a target, and
 * BadStatus wraps an enum whose only member is None.
 */
using System;
using System.Collections.Generic;
using AppData;


namespace Battle
{
    [Serializable]
    public class EffectResult {
        public Character curCharacter;
        public Character                target;
        public MasterSkill          skill;
        public MasterSkillEffect    skillEffect;
        public long                 value;
        public int numCycle;
        public int gold;
        public int specialSkillTurn;    // turn specialSkill start when be deactive
        public bool isCritical;
        public bool isDisable;
        public bool isPreparation;
        public ItemTypeEnum ItemEffectType;
        public Skill UnFrezzeSkill;
        public Skill RainbowSkill;
        public bool IsRebirth;
        public bool skipShowDamage;
        public bool IsSkipShowEffect;
        public int MinusHp;

        /// <summary>
        /// These lists are created with each instance, so producers can add entries without a null
        /// check.
        /// </summary>
        public List<PassiveEffectResult> passiveEffect = new List<PassiveEffectResult>();
        public ParameterEnum parameter = ParameterEnum.NONE;
        public List<State> addState = new List<State>();

        public List<StatusTypeEnum> removeStateType = new List<StatusTypeEnum>();

        /// <summary>
        /// Defaults to true, so a result counts as a hit unless something sets it false.
        /// </summary>
        public bool isSuccessRate = true;     ////Hit
        public float resistanceAttribute = 1f;
        public List<int> FilledRainBow = new List<int>();

        /// <summary>
        /// Stays SKILL unless the producer sets another ResultTypeEnum.
        /// </summary>
        public ResultTypeEnum ResultType = ResultTypeEnum.SKILL;
    }

    public class BadStatus
    {
        public BadStatusType type;

        public enum BadStatusType
        {
            None = 0,    //Không có
        }

    }
}
