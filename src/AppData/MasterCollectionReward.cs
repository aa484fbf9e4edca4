/*
 * Describes one collection series reward: texts, a series type, an over-limit unlock condition,
 * the monster families in the series with their priorities, icons, popup texts, a background sound
 * and a priority. ParseObject fills the fields from a dictionary. Three lazy properties then
 * derive data: ListFamily orders the family ids, NormalCompleteReward resolves the reward record,
 * and GetOverLimitSetting clamps the condition into a usable value.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;
using MiniJSON;

namespace AppData
{
	/// <summary>
	/// コレクション報酬情報
	/// </summary>
	public class MasterCollectionReward : JsonSerializer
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
		/// 説明分
		/// </summary>
		public string Description 
		{ 
			get;
			private set;  
		}
		/// <summary>
		/// シリーズ区分
		/// </summary>
		public CollectionSeriesTypeEnum SeriesType 
		{ 
			get;
			private set;  
		}
		/// <summary>
		/// 限界突破開放条件
		/// </summary>
		public int OverLimitCondition 
		{ 
			get;
			private set;  
		}
		/// <summary>
		/// 属するモンスター家系LIST
		/// </summary>
		public List<CommonObj.ItemContentPriority> SeriesFamily 
		{ 
			get;
			private set;  
		}
		/// <summary>
		/// シリーズアイコン
		/// </summary>
		public string SeriesIcon 
		{ 
			get;
			private set;  
		}
		/// <summary>
		/// ノーマルコンプリート報酬
		/// </summary>
		public string NormalCompleteRewardId 
		{ 
			get;
			private set;  
		}
		/// <summary>
		/// 報酬アイコン
		/// </summary>
		public string RewardIcon 
		{ 
			get;
			private set;  
		}
		/// <summary>
		/// ポップアップ報酬画像
		/// </summary>
		public string PopupRewardImageId 
		{ 
			get;
			private set;  
		}
		/// <summary>
		/// ポップアップ報酬文言
		/// </summary>
		public string TextPopupReward 
		{ 
			get;
			private set;  
		}
		/// <summary>
		/// ポップアップ報酬の下の吹き出し文言
		/// </summary>
		public string TextBottomPopupReward 
		{ 
			get;
			private set;  
		}
		/// <summary>
		/// コレクション詳細の背景音
		/// </summary>
		public string CollectionBgSound 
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
			return this.Id.ToString ();
		}

		public string Serialize ()
		{
			// Returns the stored text for Id from the CRUD layer rather than encoding these
			// properties.
			return CRUDFactory.GetCRUDByModel<MasterCollectionReward> ().GetSerializeFromDB (this.Id);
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
			// The series type is parsed from its string form; a missing key passes an empty string
			// to ParseEnumDefault.
			this.SeriesType = JsonParser.ParseEnumDefault<CollectionSeriesTypeEnum>(JsonParser.GetString(data, "series_type", string.Empty));
			this.OverLimitCondition = JsonParser.GetInt(data, "over_limit_condition", 0);
			this.SeriesFamily = CommonObj.ItemContentPriority.ParseList(JsonParser.GetListDict(data, "series_family", null));
			this.SeriesIcon = JsonParser.GetString(data, "series_icon", string.Empty);
			// NormalCompleteRewardId reads the key normal_complete_reward, which has no _id
			// suffix.
			this.NormalCompleteRewardId = JsonParser.GetString(data, "normal_complete_reward", string.Empty);
			this.RewardIcon = JsonParser.GetString(data, "reward_icon", string.Empty);
			this.PopupRewardImageId = JsonParser.GetString(data, "popup_reward_image_id", string.Empty);
			this.TextPopupReward = JsonParser.GetString(data, "text_popup_reward", string.Empty);
			this.TextBottomPopupReward = JsonParser.GetString(data, "text_bottom_popup_reward", string.Empty);
			// CollectionBgSound reads the key collection_detail_bg_sound.
			this.CollectionBgSound = JsonParser.GetString(data, "collection_detail_bg_sound", string.Empty);
			this.Priority = JsonParser.GetInt(data, "priority", 0);


			}

		}

		private List<string> _listFamily;
		public List<string> ListFamily {
			get {
				// Built once and reused until ResetRef. SeriesFamily must already be parsed,
				// because the getter enumerates it.
				if (this._listFamily == null) {
					this._listFamily = new List<string> ();
					// Sorts by Priority, then by Id converted to an integer, so ids compare as
					// numbers and "10" follows "9". Example: (id 10, p1), (id 9, p1), (id 3, p0)
					// gives 3, 9, 10.
					var list = this.SeriesFamily.OrderBy (s => s.Priority).ThenBy (m => PrimitiveHelper.StringToInt (m.Id));
					foreach (var item in list) {
						this._listFamily.Add (item.Id);
					}
				}
				return this._listFamily;
			}
		}

		private MasterGameReward _normalCompleteReward = null;
		public MasterGameReward NormalCompleteReward {
			get {
				// A missing reward is not cached, so the lookup repeats on each access.
				if (this._normalCompleteReward == null) {
					this._normalCompleteReward = CRUDFactory.GetCRUDByModel<MasterGameReward> ().FindById (this.NormalCompleteRewardId);
				}
				return this._normalCompleteReward;
			}
		}

		/// <summary>
		/// Zero marks the value as not yet computed. A computed value is always at least 1, so it
		/// is worked out only once.
		/// </summary>
		private int _getOverLimitSetting = 0;
		public int GetOverLimitSetting {
			get {
				if (this._getOverLimitSetting <= 0) {
					// Values outside 1 to 98 become 99. Example: 0 gives 99, 120 gives 99, and 5
					// gives 5.
					if (this.OverLimitCondition <= 0 || this.OverLimitCondition >= 99) {
						this._getOverLimitSetting = 99;
					} else {
						this._getOverLimitSetting = this.OverLimitCondition;
					}
				}
				return this._getOverLimitSetting;
			}
		}

		/// <summary>
		/// Clears the family list and the reward cache. The computed over-limit value is kept, so
		/// it still reflects OverLimitCondition as it was first read.
		/// </summary>
		public void ResetRef ()
		{
			this._listFamily = null;
			this._normalCompleteReward = null;
		}
	}
}
