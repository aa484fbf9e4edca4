using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Battle
{
	/// <summary>
	/// The turn order of the round as the battle screen shows it: every turn slot of the round in
	/// acting order (model.allSortTurn), the slot acting now marked. Rebuilt at each skill turn
	/// and at each new wave.
	/// </summary>
	public class InfoBattle : MonoBehaviour
	{
		public List<InfoCharacter> infoChars = new List<InfoCharacter>();
		public bool isMultiMode;

		/// <summary>
		/// A skill turn of charCtr starts: the order is read again, the last slot taken this round
		/// (the one that acts now) is the current one.
		/// </summary>
		public void NextSkill(BattleControl battle, CharacterControl charCtr)
		{
			string curCode = battle.model.sortTurn.LastOrDefault();
			if (charCtr != null && (curCode == null || curCode.Remove(curCode.Length - 2, 2) != charCtr.character.code))
			{
				// The current slot is the first slot of this fighter still to come.
				curCode = battle.model.allSortTurn.FirstOrDefault(c => c.Remove(c.Length - 2, 2) == charCtr.character.code);
			}
			Build(battle, curCode);
		}

		/// <summary>
		/// A new wave: new fighters, no slot acting yet.
		/// </summary>
		public void NextWave(BattleControl battle)
		{
			Build(battle, null);
		}

		void Build(BattleControl battle, string curCode)
		{
			isMultiMode = battle.model.BattleInfo == BattleType.MULTI || battle.model.BattleInfo == BattleType.MULTI_BOT;
			infoChars.Clear();
			foreach (string turnCode in battle.model.allSortTurn)
			{
				string code = turnCode.Remove(turnCode.Length - 2, 2);
				CharacterControl ctr = battle.teams.CharacterByCode(code);
				if (ctr == null)
				{
					continue;
				}
				infoChars.Add(new InfoCharacter
				{
					turnCode = turnCode,
					charCtr = ctr,
					isMine = !ctr.isEnemy && ctr.Player != null && ctr.Player.IsMine,
					iCur = turnCode == curCode,
				});
			}
		}
	}
}
