/*
 * Represents one challenge mission from master data. It holds texts, a help page, a link type,
 * reward references, a condition type with its parameters (rune and ticket items, an effort total,
 * an over-limit level, and source, rarity and difficulty filters) and a priority. After
 * ParseObject fills the fields, lazy properties link the mission to its group, found by scanning
 * every group for one that lists this Id, to the user's progress record, and to the game reward
 * named by RewardId. StatusType reports NEW when no user record exists. The title and content
 * getters insert an event name for four condition types, and ResetRef drops the three cached
 * lookups.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;
using MiniJSON;

namespace AppData
{
	/// <summary>
	/// マスター社内チャレンジミッション
	/// </summary>
	public class MasterChallengeMission : JsonSerializer
	{
		/// <summary>
		/// 社内チャレンジミッション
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
		/// ミッション内容
		/// </summary>
		public string MissionContent 
		{ 
			get;
			private set;  
		}
		/// <summary>
		/// ヘルプページ（カーソル合わせてときのヘルプ）
		/// </summary>
		public string HelpPageId 
		{ 
			get;
			private set;  
		}
		/// <summary>
		/// 上級リンク種別
		/// </summary>
		public LinkMissionType LinkMissionType
		{ 
			get;
			private set;
		}

		/// <summary>
		/// リワードID
		/// </summary>
		public string RewardId 
		{ 
			get;
			private set;  
		}
		/// <summary>
		/// リワード画像ポップアップ種別
		/// </summary>
		public string RewardImageId 
		{ 
			get;
			private set;  
		}
		/// <summary>
		/// リワード画像
		/// </summary>
		public string RewardDetailImageId 
		{ 
			get;
			private set;  
		}
		/// <summary>
		/// リワードをもう一度表示するかどうか
		/// </summary>
		public bool IsNotReshowPopup 
		{ 
			get;
			private set;  
		}
		/// <summary>
		/// ミッション条件データ
		/// </summary>
		public ChallengeMissionConditionTypeEnum ConditionType 
		{ 
			get;
			private set;  
		}
		/// <summary>
		/// ルーン
		/// </summary>
		public List<CommonObj.Item> RuneList 
		{ 
			get;
			private set;  
		}
		/// <summary>
		/// jslist「ticket_list」から読み込み
		/// </summary>
		public List<CommonObj.Item> TicketList 
		{ 
			get;
			private set;  
		}
		/// <summary>
		/// 有効に割り振られたパワーの合計の数値
		/// </summary>
		public int TotalEffort 
		{ 
			get;
			private set;  
		}
		/// <summary>
		/// 限界突破レベル
		/// </summary>
		public int OverlimitLevel 
		{ 
			get;
			private set;  
		}
		/// <summary>
		/// ソース種別
		/// </summary>
		public List<MonsterSourceTypeEnum> SourceTypeList 
		{ 
			get;
			private set;  
		}
		/// <summary>
		/// レア度
		/// </summary>
		public List<RarityTypeEnum> RarityTypeList 
		{ 
			get;
			private set;  
		}
		/// <summary>
		/// 難易度
		/// </summary>
		public List<DifficultTypeEnum> DifficultTypeList 
		{ 
			get;
			private set;  
		}
		/// <summary>
		/// プライオリティ
		/// </summary>
		public int Priority 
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
			// Returns the CRUD store's text for Id rather than an encoding of these properties.
			return CRUDFactory.GetCRUDByModel<MasterChallengeMission> ().GetSerializeFromDB (this.Id);
		}

		public void Deserialize(Dictionary<string, object> dict) {
			this.ParseObject (dict);
		}

		public void Deserialize(string json)
		{
			// JSON whose root is not an object gives null here, and ParseObject then changes
			// nothing.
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
			this.MissionContent = JsonParser.GetString(data, "mission_content", string.Empty);
			this.HelpPageId = JsonParser.GetString(data, "help_page_id", string.Empty);
            // The enum fields are parsed from their string form; an absent key passes an empty
            // string to ParseEnumDefault.
            this.LinkMissionType = JsonParser.ParseEnumDefault<LinkMissionType>(JsonParser.GetString(data, "link_mission_type", string.Empty));

			this.RewardId = JsonParser.GetString(data, "reward_id", string.Empty);
			this.RewardImageId = JsonParser.GetString(data, "reward_image_id", string.Empty);
			this.RewardDetailImageId = JsonParser.GetString(data, "reward_detail_image_id", string.Empty);
			// A missing flag defaults to false.
			this.IsNotReshowPopup = JsonParser.GetBool(data, "is_not_reshow_popup", false);
			this.ConditionType = JsonParser.ParseEnumDefault<ChallengeMissionConditionTypeEnum>(JsonParser.GetString(data, "condition_type", string.Empty));
			this.RuneList = CommonObj.Item.ParseList(JsonParser.GetListDict(data, "rune_list", null));
			this.TicketList = CommonObj.Item.ParseList(JsonParser.GetListDict(data, "ticket_list", null));
			this.TotalEffort = JsonParser.GetInt(data, "total_effort", 0);
			this.OverlimitLevel = JsonParser.GetInt(data, "overlimit_level", 0);
			// The three filter lists use GetListEnum with a null fallback, so GetListEnum decides
			// what an absent key yields.
			this.SourceTypeList = JsonParser.GetListEnum<MonsterSourceTypeEnum>(data, "source_type_list", null);
			this.RarityTypeList = JsonParser.GetListEnum<RarityTypeEnum>(data, "rarity_type_list", null);
			this.DifficultTypeList = JsonParser.GetListEnum<DifficultTypeEnum>(data, "difficult_type_list", null);
			this.Priority = JsonParser.GetInt(data, "priority", 0);


			}

		}

		public MasterGroupChallengeMission MasterGroupChallengeMission { 
			get {

				// A group with a null mission list is skipped instead of being dereferenced. If no
				// group lists this Id, the cache stays null and the full scan runs again on the
				// next access.
				if (this._masterGroupChallengeMission == null) {
					
					// Every group record is loaded on each uncached access. When several groups
					// list this Id, the first one in store order is used.
					var list = CRUDFactory.GetCRUDByModel<MasterGroupChallengeMission> ().GetListAll ();
					this._masterGroupChallengeMission = list.FirstOrDefault (s => s.ChallengeMissionList != null && s.ChallengeMissionList.Any (i => i.Id == this.Id));
				}
				return this._masterGroupChallengeMission;
			}
		}

		private MasterGroupChallengeMission _masterGroupChallengeMission = null;
		 
		public UserChallengeMission UserChallengeMission {
			get {
				if (this._userChallengeMission == null)
					this._userChallengeMission = CRUDFactory.GetCRUDByModel<UserChallengeMission> ().FindById (this.Id, true);

				return this._userChallengeMission;
			}
		}

		public MissionStatusTypeEnum StatusType {
			get {
				// Without a user record the mission counts as NEW. The second read of
				// UserChallengeMission hits the cache once a record has been found.
				if (this.UserChallengeMission != null)
					return this.UserChallengeMission.StatusType;

				return MissionStatusTypeEnum.NEW;
			}
		}

		private MasterGameReward _masterGameReward = null;

		public MasterGameReward MasterGameReward { 
			get {
				// A null result is not cached, so an unknown RewardId is looked up again on each
				// access.
				if (this._masterGameReward == null)
					this._masterGameReward = CRUDFactory.GetCRUDByModel<MasterGameReward> ().FindById (this.RewardId);
				return this._masterGameReward;
			}
		}

		/// <summary>
		/// Backing cache for UserChallengeMission; null means the record is not resolved yet or was
		/// not found.
		/// </summary>
		private UserChallengeMission _userChallengeMission = null;

		/// <summary>
		/// ミッション名を取得
		/// </summary>
		public string TitleChallengeMission {
			get {
				var title = this.Title;

				// Only these four condition types get the event name substituted; other titles are
				// returned as stored, placeholder included. Example: "Raise {0}" with an event
				// name "X" becomes "Raise X".
				if (this.ConditionType == ChallengeMissionConditionTypeEnum.EQUIP_RUNE_INIT_MONSTER || this.ConditionType == ChallengeMissionConditionTypeEnum.INIT_MONSTER_TOTAL_EFFORT || this.ConditionType == ChallengeMissionConditionTypeEnum.MAX_LEVEL_INIT_MONSTER_AFTER_REBIRTH || this.ConditionType == ChallengeMissionConditionTypeEnum.REBIRTH_INIT_MONSTER) {
					// Only the literal {0} triggers formatting, so a title that uses only {1}, or
					// no placeholder at all, is returned unchanged.
					if (title.Contains ("{0}")) {
						try {
							// string.Format throws FormatException on stray braces or on an index
							// above zero; the catch logs the error and the unformatted title is
							// returned.
							title = string.Format (title, CommonLogicManager.Instance.Event_Init_Name);
						} catch {
							Logger.Log ("Setting Wrong Format!!!", string.Empty, string.Empty);
						}
					}
				}
				return title;
			}
		}

		/// <summary>
		/// ミッション内容を取得
		/// </summary>
		public string ContentChallengeMission {
			get {
				var content = this.MissionContent;

				// Applies the same condition-type rule as TitleChallengeMission, this time to
				// MissionContent.
				if (this.ConditionType == ChallengeMissionConditionTypeEnum.EQUIP_RUNE_INIT_MONSTER || this.ConditionType == ChallengeMissionConditionTypeEnum.INIT_MONSTER_TOTAL_EFFORT || this.ConditionType == ChallengeMissionConditionTypeEnum.MAX_LEVEL_INIT_MONSTER_AFTER_REBIRTH || this.ConditionType == ChallengeMissionConditionTypeEnum.REBIRTH_INIT_MONSTER) {
					if (content.Contains ("{0}")) {
						try {
							// On a format error the message is logged and the raw content is
							// returned.
							content = string.Format (content, CommonLogicManager.Instance.Event_Init_Name);
						} catch {
							Logger.Log ("Setting Wrong Format!!!", string.Empty, string.Empty);
						}
					}
				}
				return content;
			}
		}
		/// <summary>
		/// Clears the user status, reward and group caches; call it after user progress or master
		/// data change so that the next access reloads them.
		/// </summary>
		public void ResetRef ()
		{
			this._userChallengeMission = null;
			this._masterGameReward = null;
			this._masterGroupChallengeMission = null;
		}
	}
}
