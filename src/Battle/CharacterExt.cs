/*
 * Extension predicates on Character: whether its special skill may be used outside tutorials, and
 * checks on the DisableCycle counters of the character and its PreparationReaction.
 */
using UnityEngine;
namespace Battle
{
    public static class CharacterExt
    {
		public static bool IsCanSpecSkill(this Character _char)
		{
			return _char.IsActiveSpecialSkill && !TutorialService.IsTutorial() && !Ref.Battle().DisableSpecialSkill;
		}

		public static bool IsDisableCycle(this Character character)
		{
			return character.DisableCycle > 0 || (character.PreparationReaction != null && character.PreparationReaction.DisableCycle > 0);
		}

        public static bool IsSkillDisableCycle(this Character character)
        {
            // True only when a PreparationReaction exists and its counter is zero or below;
            // without one it returns false.
            return character.PreparationReaction != null && character.PreparationReaction.DisableCycle <= 0;
        }
    }


}
