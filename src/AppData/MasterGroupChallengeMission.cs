using System.Collections.Generic;
using System.Linq;

namespace AppData
{
	/// <summary>
	/// Challenge mission group parsed from JSON. It is linked to the user's progress record, its
	/// missions and its reward.
	/// </summary>
	public class MasterGroupChallengeMission : JsonSerializer {

		public MasterGroupChallengeMission() { }

		/// <summary>
		/// Get Group ID
		/// </summary>
		public string Id { get; private set; }
		
		/// <summary>
		/// Get Title
		/// </summary>
		public string Title { get; private set; }

		/// <summary>
		/// Get UserFilterList
		/// </summary>
		public List<CommonObj.Item> UserFilterList { get; private set; }
		
		/// <summary>
		/// Get ChallengeMissionList
		/// </summary>
		public List<CommonObj.Item> ChallengeMissionList { get; private set; }
		
		/// <summary>
		/// Get RewardId
		/// </summary>
		public string RewardId { get; private set; }

		/// <summary>
		/// Get RewardImageId
		/// </summary>
		public string RewardImageId { get; private set; }

		/// <summary>
		/// Get RewardDetailImageId
		/// </summary>
		public string RewardDetailImageId { get; private set; }

		/// <summary>
		/// RewardAnimationImageId
		/// </summary>
		public string RewardAnimationImageId { get; private set; }

		/// <summary>
		/// Get RewardDescription
		/// </summary>
		public string RewardDescription { get; private set; }

		/// <summary>
		/// Get Priority
		/// </summary>
		public int Priority { get; private set; }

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
			return CRUDFactory.GetCRUDByModel<MasterGroupChallengeMission>().GetSerializeFromDB(this.Id);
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
			UserFilterList = CommonObj.Item.ParseList(JsonParser.GetListDict (data, "user_filter_list"));
			ChallengeMissionList = CommonObj.Item.ParseList(JsonParser.GetListDict (data, "challenge_mission_list"));
			RewardId = JsonParser.GetString(data, "reward_id");
			RewardImageId = JsonParser.GetString(data, "reward_image_id");
			RewardDetailImageId = JsonParser.GetString(data, "reward_detail_image_id");
			RewardAnimationImageId = JsonParser.GetString(data, "reward_animation_image_id");
			RewardDescription = JsonParser.GetString(data, "reward_description");
			Priority = JsonParser.GetInt(data, "priority");
		}

		#region MasterData
		UserGroupChallengeMission _userGroupChallengeMission;
		List<MasterChallengeMission> _lstMasterChallengeMissions;
		MasterGameReward _masterGameReward;

		public UserGroupChallengeMission UserGroupChallengeMission
		{
			get 
			{
				if (_userGroupChallengeMission == null)
				{
					// Null when the user has no record for this group. StatusType then works out
					// the status from the missions.
					_userGroupChallengeMission = CRUDFactory.GetCRUDByModel<UserGroupChallengeMission> ().FindById (Id, true);
				}
				return _userGroupChallengeMission;
			}
		}

		public MissionStatusTypeEnum StatusType
		{
			get 
			{
				if (UserGroupChallengeMission != null)
				{
					return UserGroupChallengeMission.StatusType;

				} else {
					// With no user record, the group counts as COMPLETED when every mission is COMPLETED
					// or DONE. This is also true when the mission list is empty.
					if (ListMasterChallengeMissions.All(s => s.StatusType == MissionStatusTypeEnum.DONE || s.StatusType == MissionStatusTypeEnum.COMPLETED))
					{
						return MissionStatusTypeEnum.COMPLETED;
					}
					return  MissionStatusTypeEnum.NEW;
				}				
			}
		}
		
		public List<MasterChallengeMission> ListMasterChallengeMissions
		{
			get
			{
				if (_lstMasterChallengeMissions == null) {
					_lstMasterChallengeMissions = new List<MasterChallengeMission> ();
					var crud = CRUDFactory.GetCRUDByModel<MasterChallengeMission> ();
					
					foreach (var item in ChallengeMissionList) {
						// Missions with no master record are dropped, so TotalChallengeMission
						// counts only the ones that were found.
						var masterChallengeMission = crud.FindById (item.Id,true);
						if (masterChallengeMission != null) {
							_lstMasterChallengeMissions.Add (masterChallengeMission);
						}
					}
				}
				return _lstMasterChallengeMissions;
			}
		}
		
		public int TotalChallengeMission
		{
			get{ return ListMasterChallengeMissions.Count; }
		}
		
		public int ProgressChallengeMission
		{
			// Counts missions that are COMPLETED or DONE, the same two states that StatusType
			// treats as done. For example, 3 of 5 missions in those states gives 3 out of 5.
			get{ return ListMasterChallengeMissions.Count(s => s.StatusType == MissionStatusTypeEnum.DONE || s.StatusType == MissionStatusTypeEnum.COMPLETED); }
		}

		public MasterGameReward MasterGameReward
		{
			get 
			{
				if (_masterGameReward == null)
				{
					// A failed lookup is not cached, so it is retried on every access.
					_masterGameReward = CRUDFactory.GetCRUDByModel<MasterGameReward> ().FindById(RewardId);
				}
				return _masterGameReward;
			}
		}

		public System.String TitleGroupChallengeMission
		{
			get 
			{
				// Throws if Title is null.
				string title = Title;
				if (title.Contains("{0}"))
				{
					try
					{
						// Any "{0}" in the title is replaced with the event name. A bad format
						// string is logged and the raw title is returned instead.
						title = string.Format(title, CommonLogicManager.Instance.Event_Init_Name);
					}
					catch { Logger.Log("Setting Wrong Format!!!"); }
				}
				return title;
			}
		}

		/// <summary>
		/// reset reference
		/// </summary>
		public void ResetRef()
		{
			// Clears the cached user record, missions and reward so the next access reloads them.
			_masterGameReward = null;
			_lstMasterChallengeMissions = null;
			_userGroupChallengeMission = null;
		}
		#endregion

	}

}
