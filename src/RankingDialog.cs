/*
 * Declares two enums: five source scenes with OTHER last at 4, and three ranking tabs with REWARD
 * at 0.
 */
using UnityEngine;
using UnityEngine.UI;

public enum FromSceneTypeEnum {
	SCENE_ARENA_MVP,
	SCENE_ARENA_RANKING, 
	SCENE_ARENA_TOP1,
	SCENE_HEROES_CHALLENGE_RANKING,
	OTHER
}

#region ranking
public enum DialogRankingTab {
	REWARD, RANKING, HISTORY
}
#endregion
