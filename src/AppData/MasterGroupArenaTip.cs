/*
 * Parses one arena tip group from a server dictionary into read-only properties: texts, two enums
 * read from strings, a win count, a team power difference and three id lists. Derived values are
 * computed on first read and cached: the master tip records for the tip ids, whether any mission
 * status is NOT_COMPLETED, and priorities taken from the first mission status entry and the first
 * bot team entry. Parsing does not clear these caches, so ResetRef must be called after a re-parse
 * for the derived values to follow the new data.
 */
using System.Collections.Generic;
using System.Linq;

namespace AppData
{
	public class MasterGroupArenaTip : JsonSerializer {
		
		public MasterGroupArenaTip() { }
		
		/// <summary>
		/// Get Group ID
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
		/// Get TipType
		/// </summary>
		public ArenaTipTypeEnum TipType { get; private set; }

		/// <summary>
		/// Get WinTime
		/// </summary>
		public int WinTime { get; private set; }

		/// <summary>
		/// Get OperationType
		/// </summary>
		public FilterConstraintTypeEnum OperationType { get; private set; }

		/// <summary>
		/// Get DiffTeamPower
		/// </summary>
		public int DiffTeamPower { get; private set; }
        
		/// <summary>
		/// Get MissionStatusList
		/// </summary>
		public List<CommonObj.ItemTypeId> MissionStatusList { get; private set; }

		/// <summary>
		/// Get BotTeamList
		/// </summary>
		public List<CommonObj.Item> BotTeamList { get; private set; }

		/// <summary>
		/// Get Tiplist
		/// </summary>
		public List<CommonObj.Item> Tiplist { get; private set; }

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
			// As in the other master classes, returns the stored serialized form for Id, not the
			// current property values.
			return CRUDFactory.GetCRUDByModel<MasterGroupArenaTip>().GetSerializeFromDB(this.Id);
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
			TipType = JsonParser.ParseEnumDefault<ArenaTipTypeEnum>(JsonParser.GetString(data, "tip_type"));
			WinTime = JsonParser.GetInt(data, "win_time");
			OperationType = JsonParser.ParseEnumDefault<FilterConstraintTypeEnum>(JsonParser.GetString(data, "operation_type"));
			DiffTeamPower = JsonParser.GetInt(data, "diff_team_power");
			MissionStatusList = CommonObj.ItemTypeId.ParseList(JsonParser.GetListDict (data, "mission_status_list"));
			BotTeamList = CommonObj.Item.ParseList(JsonParser.GetListDict (data, "bot_team_list"));
			Tiplist = CommonObj.Item.ParseList(JsonParser.GetListDict(data, "tip_list"));
		}

		#region MasterData
		private List<MasterArenaTip> _masterArenaTips;
		/// <summary>
		/// Nullable caches, where null means not computed yet; this keeps a cached false or zero
		/// apart from an unset value.
		/// </summary>
		private bool? _isShowChallengeMission;
		private int? _missionPriority;
		private int? _botTeamPriority;
		
		/// <summary>
		/// Get MasterArenaTip
		/// </summary>
		public List<MasterArenaTip> MasterArenaTips {
			get 
			{
				// Tip ids with no master record are skipped, so this list can be shorter than
				// Tiplist; a null Tiplist gives an empty list.
				if (_masterArenaTips == null)
				{
					_masterArenaTips = new List<MasterArenaTip>();
					if (Tiplist != null)
					{
						foreach (var item in Tiplist) {
							var master = CRUDFactory.GetCRUDByModel<MasterArenaTip>().FindById(item.Id);
							if (master != null)
							{
								_masterArenaTips.Add(master);
							}
						}
					}
				}
				
				return _masterArenaTips;
			}
		}
		
		/// <summary>
		/// Get IsShowChallengeMission
		/// </summary>
		public bool IsShowChallengeMission
		{
			get
			{
				if (_isShowChallengeMission == null)
				{
					// An empty MissionStatusList gives false.
					_isShowChallengeMission = MissionStatusList.Any(s => s.ItemType == MissionStatusTypeEnum.NOT_COMPLETED);
				}
				return (bool)_isShowChallengeMission;
			}
		}
		
		/// <summary>
		/// Get MissionPriority
		/// </summary>
		public int MissionPriority
		{
			get
			{
				if (_missionPriority == null)
				{
					// Only the first status entry counts, and its Id is converted with
					// StringToInt. A first entry with Id "4" gives 4, and an empty list leaves
					// int.MaxValue.
					_missionPriority = int.MaxValue;
					var item = MissionStatusList.FirstOrDefault();
					if (item != null)
					{
						_missionPriority = item.Id.StringToInt();	
					}
				}
				return (int)_missionPriority;
			}
		}
		
		/// <summary>
		/// Get BotTeamPriority
		/// </summary>
		public int BotTeamPriority
		{
			get
			{
				if (_botTeamPriority == null)
				{
					// Same rule as MissionPriority, applied to the first BotTeamList entry.
					_botTeamPriority = int.MaxValue;
					var item = BotTeamList.FirstOrDefault();
					if (item != null)
					{
						_botTeamPriority = item.Id.StringToInt();	
					}
				}
				return (int)_botTeamPriority;
			}
		}

		/// <summary>
		/// Show badge TipsIcon
		/// </summary>
		public bool IsShowTipsBadge
		{
			// Exact string comparison, computed on every read and never cached; an Id such as "02"
			// does not match.
			get { return (Id == "2" || Id == "3"); }
		}
		
		/// <summary>
		/// reset
		/// </summary>
		public void ResetRef()
		{
			// Clears all four cached values, so the next read of each getter recomputes from the
			// current lists.
			_botTeamPriority = null;
			_isShowChallengeMission = null;
			_masterArenaTips = null;
			_missionPriority = null;
		}
		#endregion
	}
}
