/*
 * Parses one arena bot team group from a server dictionary: texts, a win condition count, a team
 * power value, a list of bot team ids, a condition id read from the key bots_condition_id, and a
 * bot type read through GetEnum with TRAINING passed as its default. Two master lookups are
 * resolved lazily and cached until ResetRef: the bot team records, with ids that have no record
 * left out, and the single bots condition record.
 */
using System;
using System.Collections.Generic;

namespace AppData
{
	public class MasterGroupBotTeam : JsonSerializer {

		public MasterGroupBotTeam() {}

		/// <summary>
		/// Get ID
		/// </summary>
		public string Id { get; private set; }
		
		/// <summary>
		/// Get Title
		/// </summary>
		public string Title { get; private set; }

		/// <summary>
		/// Get Description
		/// </summary>
		public string Description { get; private set; }

		/// <summary>
		/// TrainingArenaWinCondition
		/// </summary>
		public int TrainingArenaWinCondition { get; private set; }

		/// <summary>
		/// TeamPowerTip
		/// </summary>
		public int TeamPowerTip { get; private set; }

		/// <summary>
		/// BotTeamList
		/// </summary>
		public List<CommonObj.Item> BotTeamList { get; private set; }

		/// <summary>
		/// BotConditionId
		/// </summary>
		public string BotConditionId { get; private set; }
		
		/// <summary>
		/// BotType
		/// </summary>
		public ArenaGroupBotType BotType { get; private set; }

		/// <summary>
		/// Get Object Id
		/// </summary>
		public string GetId()
		{
			return Id;
		}
		
		/// <summary>
		/// Save data
		/// </summary>
		public string Serialize()
		{
			// Returns the stored serialized form for Id, not the current property values.
			return CRUDFactory.GetCRUDByModel<MasterGroupBotTeam>().GetSerializeFromDB(Id);
		}
		
		/// <summary>
		/// Deserialize data
		/// </summary>
		public void Deserialize( Dictionary<string, object> dict )
		{
			ParseObject( dict );
		}
		
		/// <summary>
		/// Deserialize data
		/// </summary>
		public void Deserialize( string json )
		{
			var structure = MiniJSON.Json.Deserialize(json) as Dictionary<string, object>;
			if (structure != null)
			{
				ParseObject(structure);
			}
		}
		
		/// <summary>
		/// Parse Server Data to Model
		/// </summary>
		void ParseObject(Dictionary<string, object> data)
		{
			if (data == null)
				return ;
			
			Id = JsonParser.GetString(data, "id");
			Title = JsonParser.GetString(data, "title");
			Description = JsonParser.GetString(data, "description");
			TrainingArenaWinCondition = JsonParser.GetInt(data, "training_arena_win_condition");
			TeamPowerTip = JsonParser.GetInt(data, "team_power_tip");
			BotTeamList = CommonObj.Item.ParseList(JsonParser.GetListDict (data, "bot_team_list"));
			BotConditionId = JsonParser.GetString(data, "bots_condition_id");
			BotType = JsonParser.GetEnum<ArenaGroupBotType>(data, "bot_type", ArenaGroupBotType.TRAINING);
		}

		#region MasterData
		private List<MasterBotTeam> _masterBotTeamList;
		private MasterArenaBotsCondition _masterArenaBotsCondition;
		
		/// <summary>
		/// Get MasterBotTeam
		/// </summary>
		public List<MasterBotTeam> MasterBotTeamList {
			get 
			{
				if (_masterBotTeamList == null)
				{
					_masterBotTeamList = new List<MasterBotTeam>();
					// A null BotTeamList gives an empty list rather than null; ids with no master
					// record are left out, so the result can be shorter than BotTeamList.
					if (BotTeamList != null)
					{
						foreach (var item in BotTeamList) {
							var master = CRUDFactory.GetCRUDByModel<MasterBotTeam>().FindById(item.Id);
							if (master != null)
							{
								_masterBotTeamList.Add(master);
							}
						}
					}
				}
				
				return _masterBotTeamList;
			}
		}
		
		/// <summary>
		/// Get MasterArenaBotsCondition
		/// </summary>
		public MasterArenaBotsCondition MasterArenaBotsCondition {
			get 
			{
				// An empty BotConditionId skips the lookup and returns null. A null lookup result
				// is not cached, so each read repeats the lookup until a record is found.
				if (_masterArenaBotsCondition == null && !string.IsNullOrEmpty(BotConditionId))
				{
					_masterArenaBotsCondition = CRUDFactory.GetCRUDByModel<MasterArenaBotsCondition>().FindById(BotConditionId);
				}
				return _masterArenaBotsCondition;
			}
		}
		
		/// <summary>
		/// reset
		/// </summary>
		public void ResetRef()
		{
			// Clears both caches, so the next read looks them up again from the current ids.
			_masterBotTeamList = null;
			_masterArenaBotsCondition = null;
		}
		#endregion
	}
}
