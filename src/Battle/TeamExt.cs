/*
 * Query and state helpers for battle teams and characters. The Characters overloads flatten
 * TeamControl lists into CharacterControl lists filtered by team and by alive or dead, and the
 * code lookups build on them. Team helpers read and reset the fever gauge and the coopFilled slot
 * array, whose ranges are half-open [start, end). The last two methods send roulette item work to
 * the player or enemy UI by side.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;
using System;
using AppData;
namespace Battle
{
	public static class TeamExt
	{
		/// <summary>
		/// A null battle gives the fixed text instead of a dereference.
		/// </summary>
		public static string Detail(this BattleControl battle)
		{
			return battle != null ? 
				string.Format(" Battle Mode {0} -- Stage {1}", battle.model.BattleInfo, battle.model.stage.Id) : 
				"Not In Battle";
		}

		/// <summary>
		/// Per-team results are concatenated in list order; TeamEnum.None lets every team through.
		/// </summary>
		public static List<CharacterControl> Characters(this List<TeamControl> teams , TeamEnum team = TeamEnum.None, bool iLive = true, bool iDie = false)
		{
			List<CharacterControl> all = new List<CharacterControl>();
			foreach(TeamControl tCtr in teams)
			{
				all.AddRange(tCtr.Characters(team, iLive, iDie));
			}
			return all;
		}


		public static List<CharacterControl> Characters(this BattleControl battleCtr, Player p)
		{
			var teams = battleCtr.teams;
			// Players are matched to characters by ordinal comparison of Id and playerId, under
			// the default filter of living characters only.
			return (from c in teams.Characters() where c.character != null where string.CompareOrdinal(p.Id,  c.character.playerId) == 0 select c).ToList();
		}

		public static List<CharacterControl> Characters(this BattleControl battleCtr, Player p, bool iLive, bool iDie)
		{
			var teams = battleCtr.teams;
			return (from c in teams.Characters(TeamEnum.None, iLive,iDie) where c.character != null where string.CompareOrdinal(p.Id,  c.character.playerId) == 0 select c).ToList();
		}

		public static List<CharacterControl> Characters(this TeamControl teamCtr, TeamEnum team = TeamEnum.None, bool iLive = true, bool iDie = false)
		{
			List<CharacterControl> lst = new List<CharacterControl>();
			// A character is kept when hp > 0 with iLive set, or hp <= 0 with iDie set; with both
			// flags false the list is empty.
			if  (team == TeamEnum.None || teamCtr.team.team == team)
			{
				foreach(CharacterControl c in teamCtr.characters)
				{
					if (c != null && c.character != null )
					{
						if  ((iLive && c.character.hp > 0) || (iDie && c.character.hp <= 0))
							lst.Add(c);

					}
				}
			}

			return lst;
		}


		/// <summary>
		/// iDie defaults to true here, so living and dead characters are both searched; the first
		/// ordinal code match is returned, and a miss logs a warning and returns null.
		/// </summary>
		public static CharacterControl CharacterByCode(this List<TeamControl> teams, string code, TeamEnum team = TeamEnum.None, bool iLive = true, bool iDie = true)
		{
			List<CharacterControl> all = teams.Characters(team, iLive, iDie);
			foreach(CharacterControl cc in all)
			{
				if (cc.character == null)
					continue;

				if ( string.Compare(cc.character.code, code, StringComparison.Ordinal) == 0)
				{
					return cc;
				}
			}
			Logger.LogWarningFormat(null, "Not Find CharacterByCode {0} - Team {1} - Live {2} - Die {3}", code, team, iLive, iDie);
			return null;
		}

		public static TeamEnum EnemyTeam(this TeamEnum team)
		{
			// None maps to None, TeamA to TeamB, and any other value to TeamA.
			return team == TeamEnum.None ? TeamEnum.None :
				(team == TeamEnum.TeamA ? TeamEnum.TeamB : TeamEnum.TeamA);
		}

		public static List<Character> Characters(this List<Character> lstChar, TeamEnum team = TeamEnum.None, bool iLive = true, bool iDie = false)
		{
			List<Character> lst = new List<Character>();
			foreach(Character c in lstChar)
			{
				if  (team == TeamEnum.None || c.team == team)
				{
					// Here the dead test is hp == 0, so a character with negative hp matches
					// neither flag.
					if  ((iLive && c.hp > 0) || (iDie && c.hp == 0))
						lst.Add(c);
				}
			}
			return lst;
		}


		/// <summary>
		/// A code with no match adds a null entry, so the result keeps the count and order of
		/// chars.
		/// </summary>
		public static List<CharacterControl> Characters(this List<TeamControl> teams, List<Character> chars)
		{
			List<CharacterControl> cc = new List<CharacterControl>();

			foreach (Character c in chars)
			{
				cc.Add(CharacterByCode(teams, c.code));
			}
			return cc;
		}

		public static CharacterControl Character(this List<TeamControl> teams, Character _char)
		{
			return CharacterByCode(teams, _char.code);
		}

		public static bool IsFeverFull(this Team team)
		{
			if (team == null)
				return false;
			if (team.isFever == false)
				return false;
			// Full only when fever is enabled and the gauge has reached its max, e.g. 100 of 100.
			return team.feverGauge >= team.feverGaugeMax;
		}

		public static void ActiveFever(this Team team)
		{
			team.feverGauge = 0;
		}

		public static bool IsCoopFull(this Team team)
		{
			// An empty coopFilled array also yields true.
			if (team == null)
				return false;
			foreach(bool b in team.coopFilled)
			{
				if (b == false)
					return false;
			}
			return true;
		}

		public static void ActiveCoop(this Team team)
		{
			for(int i = 0; i < team.coopFilled.Length; i++)
			{
				team.coopFilled[i] = false;
			}
		}

		public static bool CoopCheckFill(this Team team, int start, int end)
		{
			for(int i = start; i < end; i++)
			{
				if (team.coopFilled[i] == false )
					return false;
			}
			return true;
		}
		public static void CoopFill(this Team team, int start, int end)
		{
			// Toggles the range: if every slot in [start, end) is already filled they are all
			// cleared, otherwise all are set; nothing changes when coop is off.
			if ( team.isCoop )
				CoopFill(team, start, end, ! team.CoopCheckFill(start, end) );
		}

		public static void CoopFill(this Team team, int start, int end, bool value)
		{
			for(int i = start; i < end; i++)
			{
				team.coopFilled[i] = value;
			}
		}

        /// <summary>
        /// True when every unfilled slot lies in [start, end) or in [startRainbow, endRainbow); the
        /// -1 defaults make the second range empty. Example: 6 slots with 0-3 filled, start 4, end
        /// 6 gives true.
        /// </summary>
        public static bool CoopCheckFull(this Team team, int start, int end, int startRainbow = -1, int endRainbow = -1)
        {
            for (int i = 0; i < team.coopFilled.Length; i++)
            {
                if (team.coopFilled[i] == false)
                {
                    if ((i < start || i >= end) && (i < startRainbow || i >= endRainbow))
                    {
                        return false;
                    }
                }
            }

            return true;
        }

        public static Team TeamOf(this List<Team> teams, TeamEnum team)
		{
			foreach(Team t in teams)
			{
				if (t.team == team)
					return t;
			}
			return null;
		}
		public static Team TeamOf(this Battle battle, TeamEnum team)
		{
			return battle.teams.TeamOf(team);
		}


		public static TeamControl TeamOf(this List<TeamControl> teams, TeamEnum team)
		{
			foreach(TeamControl t in teams)
			{
				if (t.team.team == team)
					return t;
			}
			return null;
		}
		/// <summary>
		/// A positive stored priority wins; otherwise a code containing one of the listed
		/// substrings gives that entry's number from 1 to 3 (e.g. a code containing "M2" gives 2),
		/// and no match logs an error and returns 1.
		/// </summary>
		public static int Priority(this Character _char)
		{
			if  (_char.priority > 0)
				return _char.priority;

			Dictionary<string, int> priorityByCode = new Dictionary<string, int>();
			priorityByCode.Add("E1", 1);
			priorityByCode.Add("E2", 2);
			priorityByCode.Add("E3", 3);
			priorityByCode.Add("M1", 1);
			priorityByCode.Add("M2", 2);
			priorityByCode.Add("M3", 3);
			foreach(var pair in priorityByCode)
			{
				if  (_char.code.Contains(pair.Key))
				{
					return priorityByCode[pair.Key];
				}
			}
			Logger.LogErrorFormat(null, "Enemy Priority Found {0}", _char.code);
			return 1;
		}

        public static bool IsNpc(this CharacterControl _char)
        {
            return _char.character != null ? IsNpc(_char.character) : true;
        }

        public static bool IsNpc(this Character _char)
		{
			// A null or empty playerId marks the character as an NPC; a control with no character
			// counts as one too.
			return string.IsNullOrEmpty(_char.playerId);
		}

		public static float PercentFerver(this Team team)
		{
			// Fraction of the gauge, e.g. 30 of 120 gives 0.25; 0 when fever is off.
			return team.isFever ? (float)team.feverGauge / (float)team.feverGaugeMax : 0f;
		}

		public static RouletteItemCtrs GetItemControl(this TeamControl teamControl)
		{
			var teamEnum = teamControl.team.team;
			var battle = Ref.Battle();
			// Teams equal to battle.MyTeam() use the player roulette's item control; every other
			// team uses the enemy roulette.
			return teamEnum == battle.MyTeam() ? 
				battle.battleUI.playerRoulette.itemControl : 
				battle.battleUI.enemyRoulette.itemControl;
		}

		public static void RunPen(this TeamControl teamControl, int from, int count, Action onfinish)
		{
			var itemCtr = teamControl.GetItemControl();
			itemCtr.RunPen(from, count, teamControl, onfinish);
		}
	}
}
