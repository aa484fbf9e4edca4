/*
 * Describes a bot team from master data: display texts, a displayed team power, profile-style
 * fields such as nickname, rank and likes, an arena class, a guild mark and a list of bot entries
 * with ids and numbers. ParseObject fills these fields from a dictionary. MasterBotMonsterList
 * then resolves the entries into MasterBotMonster records in ascending Num order and skips ids
 * that are not found. LeaderMonster and LeaderBotMonster both read element 1 of that resolved list
 * and cache it, and ResetRef clears all three caches together.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;
using MiniJSON;

namespace AppData
{
	/// <summary>
	/// Master bot team.
	/// </summary>
	public class MasterBotTeam : JsonSerializer
	{
		/// <summary>
		/// id
		/// </summary>
		public string Id
		{
			get;
			private set;	
		}
		/// <summary>
		/// タイトル
		/// </summary>
		public string Title 
		{ 
			get;
			private set;  
		}
		/// <summary>
		/// 説明
		/// </summary>
		public string Description 
		{ 
			get;
			private set;  
		}
		/// <summary>
		/// チーム名
		/// </summary>
		public string TeamName 
		{ 
			get;
			private set;  
		}
		/// <summary>
		/// パーティステータス
		/// </summary>
		public int TeamPowerDisplay 
		{ 
			get;
			private set;  
		}
		/// <summary>
		/// モンスターリスト
		/// </summary>
		public List<CommonObj.ItemNum> BotList 
		{ 
			get;
			private set;  
		}
		/// <summary>
		/// ニックネーム
		/// </summary>
		public string NickName 
		{ 
			get;
			private set;  
		}
		/// <summary>
		/// 称号
		/// </summary>
		public string Shougou 
		{ 
			get;
			private set;  
		}
		/// <summary>
		/// ユーザーランク
		/// </summary>
		public int UserRank 
		{ 
			get;
			private set;  
		}
		/// <summary>
		/// いいね
		/// </summary>
		public int GoodJob 
		{ 
			get;
			private set;  
		}

		/// <summary>
		/// アリーナクラス
		/// </summary>
		public ArenaClassType ArenaClass
		{
			get;
			set;
		}

		/// <summary>
		/// 紋章画像識別子
		/// </summary>
		public string GuildMarkId
		{
			get;
			private set;
		}

		public string GetId()
		{
			return this.Id;
		}

		public string Serialize ()
		{
			// The text comes from the CRUD store for Id, not from the property values held here.
			return CRUDFactory.GetCRUDByModel<MasterBotTeam> ().GetSerializeFromDB (this.Id);
		}

		public void Deserialize(Dictionary<string, object> dict) {
			this.ParseObject (dict);
		}

		public void Deserialize(string json)
		{
			var data = Json.Deserialize (json) as Dictionary<string, object>;
			this.ParseObject (data);
		}

		private void ParseObject(Dictionary<string, object> data)
		{

			if (data != null)
			{
				this.Id = JsonParser.GetString(data, "id", string.Empty);
				this.Title = JsonParser.GetString(data, "title", string.Empty);
				this.Description = JsonParser.GetString(data, "description", string.Empty);
				this.TeamName = JsonParser.GetString(data, "team_name", string.Empty);
				this.TeamPowerDisplay = JsonParser.GetInt(data, "team_power_display", 0);
				this.BotList = CommonObj.ItemNum.ParseList(JsonParser.GetListDict(data, "bot_list", null));
				this.NickName = JsonParser.GetString(data, "nick_name", string.Empty);
				this.Shougou = JsonParser.GetString(data, "shougou", string.Empty);
				this.UserRank = JsonParser.GetInt(data, "user_rank", 0);
				this.GoodJob = JsonParser.GetInt(data, "good_job", 0);
				// An unknown or missing arena class falls back explicitly to ArenaClassType.NONE.
				// ArenaClass has a public setter, so other code can change it after parsing.
				this.ArenaClass = JsonParser.ParseEnum<ArenaClassType> ( JsonParser.GetString ( data , "arena_class" , string.Empty ) , ArenaClassType.NONE);
				this.GuildMarkId = JsonParser.GetString(data, "guild_mark_id", string.Empty);

			}

		}

		private List<MasterBotMonster> _masterBotMonsterList = null;
		public List<MasterBotMonster> MasterBotMonsterList {
			get {
				if (this._masterBotMonsterList == null)
				{
					// Once built, the list is cached even when it is empty, and it is rebuilt only
					// after ResetRef.
					this._masterBotMonsterList = new List<MasterBotMonster> ();

					// Sorting by Num fixes the order of the list. Example: entries (a,3), (b,1),
					// (c,2) resolve as b, c, a. OrderBy is stable, so entries with equal Num keep
					// their source order.
					var botList = this.BotList.OrderBy (s => s.Num).ToList ();

					foreach (var bot in botList)
					{
						var masterBotMonster = CRUDFactory.GetCRUDByModel<MasterBotMonster> ().FindById (bot.Id);
						// Ids with no MasterBotMonster record are dropped, so later entries shift
						// down and a list index may not match Num.
						if (masterBotMonster != null)
							this._masterBotMonsterList.Add (masterBotMonster);
					}
				}
				return this._masterBotMonsterList;
			}
		}

		private MasterMonster _leaderMonster = null;
		public MasterMonster LeaderMonster {
			get {
				if (this._leaderMonster == null)
				{
					// Reads index 1, the second bot after sorting and filtering. A resolved list
					// with fewer than two entries makes the indexer throw
					// ArgumentOutOfRangeException.
					var leader = this.MasterBotMonsterList [1];
					if (leader != null)
						this._leaderMonster = leader.MasterMonster;
				}
				return this._leaderMonster;
			}
		}

		private MasterBotMonster _leaderBotMonster = null;
		public MasterBotMonster LeaderBotMonster {
			get {
				if (this._leaderBotMonster == null)
				{
					// Uses the same index as LeaderMonster, so both leader properties refer to the
					// same bot entry while the list is unchanged.
					var leader = this.MasterBotMonsterList [1];
					if (leader != null)
						this._leaderBotMonster = leader;
				}
				return this._leaderBotMonster;
			}
		}
		/// <summary>
		/// Clears the resolved list and both leader caches together, so that all three are rebuilt
		/// from current data on the next access.
		/// </summary>
		public void ResetRef ()
		{
			this._leaderMonster = null;
			this._leaderBotMonster = null;
			this._masterBotMonsterList = null;
		}
	}
}
