using System;

/// <summary>
/// Enum the amount of characters image in assetbundle for 1 character
/// </summary>
public enum MonsterImageEnum
{
	/// <summary>
	/// Ten image kinds per character, indexed 0 (THUMBNAIL) to 9 (NEW_MONSTER).
	/// </summary>
	THUMBNAIL, TEAM_MENU, SKILL_ROULLETE, CUT_IN, SPECIAL, ENEMY_SPECIAL, CHAIN_CUT_IN, DIE, DETAIL, NEW_MONSTER
}
