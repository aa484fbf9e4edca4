/*
 * Holds one banner record read from JSON: a display window, area and page targets, a battle type,
 * device and user filters, a priority, and a list of banner item ids. BannerItem wraps those
 * numeric ids and can turn them back into dictionaries. MasterBannerItemList resolves the ids to
 * MasterBannerItem records through CRUDFactory on first read and caches them; ResetRef or the
 * property's setter replaces that cache. UserArea, by contrast, queries again on every read.
 */
using System.Collections.Generic;
using Master;
using MiniJSON;
using UnityEngine;

namespace AppData
{
	/// <summary>
	/// バナーデータのクラス
	/// </summary>
	public class MasterBanner : JsonSerializer
	{
		public MasterBanner ()
		{
		}
		/// <summary>
		/// Wraps one entry of banner_item_list and keeps only its numeric id.
		/// </summary>
		public class BannerItem
		{
			public BannerItem(Dictionary<string, object> data)
			{
				if (data != null) {
					// A dictionary without an id key gives 1; a null dictionary leaves Id at 0.
					Id = JsonParser.GetInt (data, "id", 1);
				}
			}

			public int Id { get; private set; }
			public static List<BannerItem> ParseList (List<object> list)
			{
				List<BannerItem> retList = new List<BannerItem> ();
				// A null list gives an empty list; throws if an element is not a dictionary.
				if (list == null) {
					return retList;
				}
				foreach (object obj in list) {
					Dictionary<string, object> dic = (Dictionary<string, object>)obj;
					BannerItem work = new BannerItem (dic);
					retList.Add (work);
				}
				return retList;
			}

			/// <summary>
			/// Produces a dictionary with a single id key, the same shape the constructor reads.
			/// </summary>
			public Dictionary<string, object> ToDict ()
			{
				Dictionary<string, object> ret = new Dictionary<string, object> () 
				{
					{"id",Id}
				};
				return ret;
			}

			/// <summary>
			/// The list must not be null; each entry becomes one dictionary, in the same order.
			/// </summary>
			public static List<object> ToList (List<BannerItem> list)
			{
				List<object> ret = new List<object> ();
				foreach (BannerItem work in list) {
					ret.Add (work.ToDict ());
				}
				return ret;
			}
		}
		public string Id { get; private set; }
		public string Title { get; private set; }
		/// <summary>
		/// StartDate, EndDate, AreaId, PageId and ShowTime have public setters and can be changed
		/// after parsing; the other properties are set only by ParseObject.
		/// </summary>
		public long StartDate{ get; set; }
		public long EndDate{ get; set; }
		public string AreaId{ get; set; }
		public string PageId{ get; set; }
		public List<string> PageList{ get; private set; }
		public BattleTypeEnum BattleType{ get; private set; }
		public List<string> DeviceTypeList{ get; private set; }
		public List<BannerItem> BannerItemList{ get; private set; }
		public List<CommonObj.Item> UserFilterList{ get; private set; }
		public int Priority{ get; private set; }
		public bool ShowTime{ get; set; }
		public List<MasterBannerItem> MasterBannerItemList {			
			get{ 
				// Built once: each int id is turned into a string for FindById, ids with no record
				// are skipped, and list order is kept. Example: items with ids 3 and 7, where only
				// 7 exists, give a one-element list.
				if (_masterBannerItemList == null && BannerItemList != null) {
					CRUD<MasterBannerItem> crud = CRUDFactory.GetCRUDByModel<MasterBannerItem> ();
					_masterBannerItemList = new List<MasterBannerItem> ();
					for (int i = 0; i < BannerItemList.Count; i++) {
						MasterBannerItem work = crud.FindById(BannerItemList [i].Id + "");
						if (work != null) {
							_masterBannerItemList.Add (work);
						}
					}
				}
				return _masterBannerItemList;
			} 
			// Assigning null makes the next read rebuild the list from BannerItemList.
			set{
				_masterBannerItemList = value;
			}
		}
		#region CRUDTableInterface実装
		/// <summary>
		/// クラス情報をユニークにするためのキー
		/// </summary>
		/// <returns>The identifier.</returns>
		public string GetId ()
		{
			return Id.ToString ();
		}

		/// <summary>
		/// クラス変数をJSON形式に変換
		/// </summary>
		/// <returns>The serialize.</returns>
		public string Serialize ()
		{
			return CRUDFactory.GetCRUDByModel<MasterBanner> ().GetSerializeFromDB (Id);
		}

		/// <summary>
		/// Dictionaryからクラス変数に変換
		/// </summary>
		/// <param name="dict">Dictionary.</param>
		public void Deserialize (Dictionary<string, object> dict)
		{
			ParseObject (dict);
		}

		/// <summary>
		/// JSON文字列からクラス変数に変換
		/// </summary>
		/// <param name="json">Json.</param>
		public void Deserialize (string json)
		{

			Dictionary<string, object> dict = Json.Deserialize (json) as Dictionary<string, object>;
			if (dict != null) {
				ParseObject (dict);
			}

		}
		#endregion

		private void ParseObject (Dictionary<string, object> data)
		{
			if (data != null) {
				Id = JsonParser.GetString (data, "id", string.Empty);
				Title = JsonParser.GetString (data, "title", string.Empty);
				StartDate = JsonParser.GetLong (data, "start_date", 0);
				EndDate = JsonParser.GetLong (data, "end_date", 0);
				AreaId = JsonParser.GetString (data, "area_id", string.Empty);
				PageId = JsonParser.GetString (data, "page_id", string.Empty);
				PageList = JsonParser.GetListString (data, "page_list", null);
				// A missing battle_type gives BattleTypeEnum.ALL.
				BattleType = JsonParser.GetEnum<BattleTypeEnum> (data, "battle_type", BattleTypeEnum.ALL);
				DeviceTypeList = JsonParser.GetListString (data, "device_type_list", null);
				// ParseList is handed null when the key is absent and gives an empty list for a
				// banner with no banner_item_list.
				BannerItemList = BannerItem.ParseList (JsonParser.GetListDict (data, "banner_item_list", null));
				UserFilterList = CommonObj.Item.ParseList (JsonParser.GetListDict (data, "user_filter_list", null));
				Priority = JsonParser.GetInt (data, "priority", 0);
				ShowTime = JsonParser.GetBool (data, "show_time", false);
			}
		}


		/// <summary>
		/// Not cached: each read runs a fresh FindById with the current AreaId.
		/// </summary>
		public UserArea UserArea {
			get {
				return CRUDFactory.GetCRUDByModel<UserArea> ().FindById (AreaId);
			}
		}

		List<MasterBannerItem> _masterBannerItemList;



		/// <summary>
		/// Drops the cached item list so the next read rebuilds it from BannerItemList.
		/// </summary>
		public void ResetRef ()
		{
			_masterBannerItemList = null;
		}

	}
}
