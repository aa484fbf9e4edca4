/*
 * Records a gacha guarantee event as an action log entry: the constructor tags it with the
 * GACHA_GUARANTEE type and stores the point change, turn count and reward lists, which Serialize
 * turns into a snake_case keyed dictionary.
 */
using System;
using System.Collections.Generic;

public class GachaGuaranteeAction : ActionBase 
{
	public GachaGuaranteeAction (string gachaId, GachaTypeEnum gachaTypeEnum, int oldPoint, int newPoint, int numberOfTurnGacha, List <string> monsterList, List <string> skillList)
	{
		// Sets the inherited actionType field.
		actionType = ActionLogType.GACHA_GUARANTEE;
		GachaId = gachaId;
		GachaType = gachaTypeEnum;
		OldPoint = oldPoint;
		NewPoint = newPoint;
		NumberOfTurnGacha = numberOfTurnGacha;
		MonsterList = monsterList;
		SkillList = skillList;
	}

	public String GachaId { get; set; }
	public GachaTypeEnum GachaType { get; set; }
	public int OldPoint { get; set; }
	public int NewPoint { get; set; }
	public int NumberOfTurnGacha { get; set; }
	public List <String> MonsterList;
	public List <String> SkillList;

	public override Dictionary<string, object> Serialize ()
	{
		Dictionary<string, object> dict = new Dictionary <string, object> ();
		dict.Add ("gacha_id", GachaId);
		// The enum is written by its name, not its numeric value.
		dict.Add ("gacha_type", GachaType.ToString ());
		dict.Add ("old_point", OldPoint);
		dict.Add ("new_point", NewPoint);
		dict.Add ("number_of_turn_gacha", NumberOfTurnGacha);

		// The key is left out when the list is null or empty, so a reader must treat a missing key
		// as no monsters.
		if (MonsterList != null && MonsterList.Count > 0) {
			dict.Add ("monster_list", MonsterList);
		}

		// The same omission rule applies to skills.
		if (SkillList != null && SkillList.Count > 0) {
			dict.Add ("skill_list", SkillList);
		}

		return dict;
	}
}
