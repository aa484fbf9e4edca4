/*
 * Holds one user's record of stage progress, quests, rewards and growth flags, and converts it to
 * and from a MiniJSON dictionary. The constructor seeds every string field with "0" or "LOSE".
 * ToDict adds the record's snake_case keys on top of the base fields from GetDefaultDict.
 * ParseObject reads the same keys back after ParseDefaultData. Both Deserialize overloads go
 * through ParseObject, so the parsing rules live in one place, and Serialize is just ToDict passed
 * through Json.Serialize.
 */
using System.Collections.Generic;
using MiniJSON;
using Debug = UnityEngine.Debug;

namespace AppData
{
	/// <summary>
	/// ユーザー -> 次元.
	/// </summary>
	public class UserDimension : BaseModel, JsonSerializer, UserModel 
	{
        /// <summary>
        /// Seeds a fresh record so a user with no saved data serializes to fixed placeholders:
        /// strings become "0", result fields become "LOSE", and the list is empty rather than null.
        /// The growth flags from IsStrengthened to IsRebirthed are not assigned here, so they start
        /// as false.
        /// </summary>
        public UserDimension()
        {
            this.Id = "0";
            this.UserClass = GADefine.UserClass.FREE_USER;
            this.HighestArea = "0";
            this.HighestStage = "0";
            this.HighestStageResult = "LOSE";
            this.HighestNormalStage = "0";
            this.HighestNormalStageResult = "LOSE";
            this.LatestArea = "0";
            this.LatestStage = "0";
            this.LatestStageResult = "LOSE";
            this.LatestStageClear = "0";
            this.LatestNormalStage = "0";
            this.LatestNormalStageResult = "LOSE";
            this.HighestUnlockNormalStage = "0";
            this.HighestUnlockNormalStageResult = "LOSE";
            this.QuestMode = "0";
            this.QuestEventType = "0";
            this.EvrarioPvPID = "0";
            this.QuestID = "0";
            this.RewardType = "0";
            this.RewardName = "0";
            this.RewardItemType = "0";
            this.RewardItem = "0";
            this.IsFirstInstance = "0";
            this.IsUsedDiamond = false;
            this.PlayedStagesList = new List<string>();
        }

        /// <summary>
        /// Most string setters are internal, so outside this assembly they change only through
        /// Deserialize; the bool flags and PlayedStagesList have public setters.
        /// </summary>
        public string UserClass { get; internal set; }
        public string HighestArea { get; internal set; }
		public string HighestStage { get; internal set; }
		public string HighestStageResult { get; internal set; }
		public string HighestNormalStage { get; internal set; }
		public string HighestNormalStageResult { get; internal set; }
		public string LatestArea { get; internal set; }
		public string LatestStage { get; internal set; }
		public string LatestStageResult { get; internal set; }
		public string LatestNormalStage { get; internal set; }
		public string LatestNormalStageResult { get; internal set; }
		public string LatestStageClear { get; internal set; }
		public string HighestUnlockNormalStage { get; internal set; }
		public string HighestUnlockNormalStageResult { get; internal set; }
		public string QuestMode { get; internal set; }
		public string QuestEventType { get; internal set; }
		public string EvrarioPvPID { get; internal set; }
     	public string QuestID { get; internal set; }
		public string RewardType { get; internal set; }
		public string RewardName { get; internal set; }
		public string RewardItemType { get; internal set; }
		public string RewardItem { get; internal set; }
		public string IsFirstInstance { get; internal set; }
		public bool IsUsedDiamond { get; set; }
		public bool IsStrengthened { get; set; }
		public bool IsEvolutioned { get; set; }
		public bool IsFusioned { get; set; }
		public bool IsTransformFusioned { get; set; }
		public bool IsTransformEvolutioned { get; set; }
		public bool IsRebirthed { get; set; }
		public List<string> PlayedStagesList { get; set; }

		public string GetId()
		{
			return this.Id;
		}
		
		public string Serialize()
		{	
			return Json.Serialize (this.ToDict());
		}

		public Dictionary<string, object> ToDict()
		{
			// Starts from the base fields, then adds each property once. Dictionary.Add throws on
			// a repeated key, so a new key must not repeat one here or one GetDefaultDict already
			// holds.
			var dict = GetDefaultDict ();
			dict.Add ("id", Id);
			dict.Add ("user_class", UserClass);
			dict.Add ("highest_area", HighestArea);
			dict.Add ("highest_stage", HighestStage);
			dict.Add ("highest_stage_result", HighestStageResult);
			dict.Add ("highest_normal_stage", HighestNormalStage);
			dict.Add ("highest_normal_stage_result", HighestNormalStageResult);
			dict.Add ("latest_area", LatestArea);
			dict.Add ("latest_stage", LatestStage);
			dict.Add ("latest_stage_result", LatestStageResult);
			dict.Add ("latest_stage_clear", LatestStageClear);
			dict.Add ("latest_normal_stage", LatestNormalStage);
			dict.Add ("latest_normal_stage_result", LatestNormalStageResult);
			dict.Add ("highest_unlock_normal_stage", HighestUnlockNormalStage);
			dict.Add ("highest_unlock_normal_stage_result", HighestUnlockNormalStageResult);
			dict.Add ("quest_mode", QuestMode);
			dict.Add ("quest_event_type", QuestEventType);
			dict.Add ("evrario_pvp_id", EvrarioPvPID);
			dict.Add ("quest_id",  QuestID);
			dict.Add ("reward_type", RewardType);
			dict.Add ("reward_name", RewardName);
			dict.Add ("reward_item_type", RewardItemType);
			dict.Add ("reward_item", RewardItem);
			dict.Add ("is_first_instance", IsFirstInstance);
			dict.Add ("is_used_diamond", IsUsedDiamond);
			dict.Add ("is_strengthened", IsStrengthened);
			dict.Add ("is_evolutioned", IsEvolutioned);
			dict.Add ("is_fusioned", IsFusioned);
			// The two transform flags are written in the opposite order to their declarations; the
			// order does not matter because ParseObject looks up each key by name.
			dict.Add ("is_transform_evolutioned", IsTransformEvolutioned);
			dict.Add ("is_transform_fusioned", IsTransformFusioned);
			dict.Add ("is_rebirthed", IsRebirthed);
			// The list is stored under "played_stage_list", with "stage" singular, and ParseObject
			// must read that exact key for a round trip to keep the list.
			dict.Add ("played_stage_list", PlayedStagesList);
			return dict;
		}
		
		public void Deserialize(Dictionary<string, object> dict)
		{
			// Skips the JSON text step and parses a dictionary that is already decoded;
			// ParseObject ignores a null dictionary.
			ParseObject(dict);
		}
		
		public void Deserialize(string json)
		{
			// A result that is not a JSON object, such as an array, becomes null through the as
			// cast, and the method then returns without changing the record.
			Dictionary<string, object> data = Json.Deserialize(json) as Dictionary<string, object>;
			if (data == null)
				return;
			
			ParseObject(data);
		}

		private void ParseObject(Dictionary<string, object> data)
		{
			if (data == null) {
                return;
            }
            // Base fields are parsed first, then every key below. The fallback passed for each key
            // is string.Empty or false, not the "0" and "LOSE" placeholders the constructor uses,
            // so a parsed record can differ from a fresh one.
            ParseDefaultData(data);
			Id = JsonParser.GetString(data, "id", string.Empty);
			UserClass = JsonParser.GetString (data, "user_class", string.Empty);
			HighestArea = JsonParser.GetString (data, "highest_area", string.Empty);
			HighestStage = JsonParser.GetString (data, "highest_stage", string.Empty);
			HighestStageResult = JsonParser.GetString (data, "highest_stage_result", string.Empty);
			HighestNormalStage = JsonParser.GetString (data, "highest_normal_stage", string.Empty);
			HighestNormalStageResult = JsonParser.GetString (data, "highest_normal_stage_result", string.Empty);
			LatestArea = JsonParser.GetString (data, "latest_area", string.Empty);
			LatestStageClear = JsonParser.GetString (data, "latest_stage_clear", string.Empty);
			LatestStage = JsonParser.GetString (data, "latest_stage", string.Empty);
			LatestStageResult = JsonParser.GetString (data, "latest_stage_result", string.Empty);
			LatestNormalStage = JsonParser.GetString (data, "latest_normal_stage", string.Empty);
			LatestNormalStageResult = JsonParser.GetString (data, "latest_normal_stage_result", string.Empty);
			HighestUnlockNormalStage = JsonParser.GetString (data, "highest_unlock_normal_stage", string.Empty);
			HighestUnlockNormalStageResult = JsonParser.GetString (data, "highest_unlock_normal_stage_result", string.Empty);
			QuestMode = JsonParser.GetString (data, "quest_mode", string.Empty);
			QuestEventType = JsonParser.GetString (data, "quest_event_type", string.Empty);
			EvrarioPvPID = JsonParser.GetString (data, "evrario_pvp_id", string.Empty);
			QuestID = JsonParser.GetString (data, "quest_id", string.Empty);
			RewardType = JsonParser.GetString (data, "reward_type", string.Empty);
			RewardName = JsonParser.GetString (data, "reward_name", string.Empty);
			RewardItemType = JsonParser.GetString (data, "reward_item_type", string.Empty);
			RewardItem = JsonParser.GetString (data, "reward_item", string.Empty);
			IsFirstInstance = JsonParser.GetString (data, "is_first_instance", string.Empty);
			IsUsedDiamond = JsonParser.GetBool (data, "is_used_diamond", false);
			IsStrengthened = JsonParser.GetBool (data, "is_strengthened", false);
			IsEvolutioned = JsonParser.GetBool (data, "is_evolutioned", false);
			IsFusioned = JsonParser.GetBool (data, "is_fusioned", false);
			IsTransformEvolutioned = JsonParser.GetBool (data, "is_transform_evolutioned", false);
			IsTransformFusioned = JsonParser.GetBool (data, "is_transform_fusioned", false);
			IsRebirthed = JsonParser.GetBool (data, "is_rebirthed", false);
			// Passes null as the fallback, whereas the constructor starts with an empty list.
			PlayedStagesList = JsonParser.GetListString (data, "played_stage_list", null);
		}

		/// <summary>
		/// The record keeps no cached lookups, so there is nothing to clear.
		/// </summary>
		public void ResetRef()
		{
		}
    }
}
