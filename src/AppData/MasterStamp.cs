using System.Collections.Generic;
using System.Text;

namespace AppData
{
	/// <summary>
	/// MasterStampモデル
	/// </summary>
	public class MasterStamp : JsonSerializer
	{
		/// <summary>
		/// id
		/// </summary>
		public string Id { get; private set; }

		/// <summary>
		/// タイトル
		/// </summary>
		public string Title { get; private set; }

		/// <summary>
		/// 説明
		/// </summary>
		public string Description { get; private set; }

		/// <summary>
		/// スタンプの有効開始日時
		/// </summary>
		public long StartDate { get; private set; }

		/// <summary>
		/// スタンプの有効終了日時
		/// </summary>
		public long EndDate { get; private set; }

		/// <summary>
		/// ショップ内で画像を表示して良いかどうか
		/// </summary>
		public bool IsInShop { get; private set; }

		/// <summary>
		/// 再生時に使うアイコンのID
		/// </summary>
		public string IconId { get; private set; }

		/// <summary>
		/// 価格の通貨タイプ
		/// </summary>
		public PriceTypeEnum PriceType { get; private set; }

		/// <summary>
		/// スタンプの価格
		/// </summary>
		public int Price { get; private set; }

		/// <summary>
		/// 表示順
		/// </summary>
		public int Ordering { get; private set; }

		/// <summary>
		/// IDを取得
		/// </summary>
		public string GetId()
		{
			return Id.ToString();
		}

		/// <summary>
		/// DBを参照して、Serializeした情報を生成
		/// </summary>
		public string Serialize()
		{
			return CRUDFactory.GetCRUDByModel<MasterStamp>().GetSerializeFromDB(Id);
		}

		/// <summary>
		/// Dictionaryを参照して、Deserializeする
		/// </summary>
		public void Deserialize(Dictionary<string,object> dict)
		{
			ParseObject(dict);
		}

		/// <summary>
		/// JSONを参照して、Deserializeする
		/// </summary>
		public void Deserialize(string json)
		{
			Dictionary<string,object> dict = MiniJSON.Json.Deserialize(json) as Dictionary<string, object>;
			// JSON that is not an object leaves the stamp unchanged.
			if(dict != null)
			{
				ParseObject(dict);
			}
		}

		/// <summary>
		/// データを解析する
		/// </summary>
		private void ParseObject(Dictionary<string, object> data)
		{
			if (data != null)
			{
				Id = JsonParser.GetString(data, "id", string.Empty);
				Title = JsonParser.GetString(data, "title", string.Empty);
				Description = JsonParser.GetString(data, "description", string.Empty);
				PriceType = JsonParser.ParseEnumDefault<PriceTypeEnum>(JsonParser.GetString(data, "price_type", string.Empty));
				Price = JsonParser.GetInt(data, "price", 0);
				// Start and end dates default to 0 when absent. The remaining-time properties
				// treat 0 as no end.
				StartDate = JsonParser.GetLong(data, "start_date", 0);
				EndDate = JsonParser.GetLong(data, "end_date", 0);
				Ordering = JsonParser.GetInt(data, "ordering", 0);
				IconId = JsonParser.GetString(data, "icon_id", string.Empty);
				IsInShop = JsonParser.GetBool(data, "is_in_shop", false);
			}
		}

        public bool IsOwned
        {
            get
            {
                // This is looked up on every read with no caching. A stamp counts as owned only
                // when a user record with the same id exists and is not expired.
                UserStamp userStamp = CRUDFactory.GetCRUDByModel<UserStamp>().FindById(Id);
                if (userStamp != null && !userStamp.IsExpired)
                {
                    return true;
                }
                return false;
            }
        }

		/// <summary>
		/// Returns the remain minutes.
		/// </summary>
		public int RemainMinutes
		{
			get
			{
				// An EndDate of zero or below, which is also the default when "end_date" is
				// missing, is treated as having no end. It reports 0 remaining, the same value as
				// an expired stamp.
				if (EndDate > 0)
					return TimeHelper.RemainMinutes(EndDate);
				return 0;
			}
		}
		/// <summary>
		/// Returns the remain hours.
		/// </summary>
		public int RemainHours
		{
			get
			{
				// The same rule applies here: no end date gives 0 hours.
				if (EndDate > 0)
					return TimeHelper.RemainHours(EndDate);
				return 0;
			}
		}
		/// <summary>
		/// Returns the remain days.
		/// </summary>
		public int RemainDays
		{
			get
			{
				// The same rule applies here: no end date gives 0 days.
				if (EndDate > 0)
					return TimeHelper.RemainDays(EndDate);
				return 0;
			}
		}
		/// <summary>
		/// MasterStampのキャッシュを削除する
		/// </summary>
        public void ResetRef()
        {
        }
	}
}
