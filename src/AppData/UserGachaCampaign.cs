/*
 * Holds a user's state in a daily gacha campaign: whether it is active or expired, the current
 * day, which days have been bought, a per-day list of gacha ids and a list of expired package ids.
 * MasterGachaSkillFree combines these to decide whether today's gacha can still be drawn.
 * GetExpirePackageCount counts the filled expired-package slots. The lists round-trip through
 * MiniJSON, and the campaign master record is loaded lazily by Id and cached until ResetRef.
 */
using System.Collections.Generic;
using MiniJSON;
using System;
using Debug = UnityEngine.Debug;

namespace AppData
{
	/// <summary>
	/// ユーザー -> ガチャキャンペーン情報
	/// </summary>
	public class UserGachaCampaign : BaseModel, JsonSerializer, UserModel
	{
		private MasterGachaCampaign _masterGachaCampaign;

        public UserGachaCampaign()
        {
            this.CurrentDay = 0;
            this.IsExpired = false;
            this.ListTimeAvailable = new List<long>();
            // Starts with five empty slots, so GetExpirePackageCount returns 0 for a fresh
            // campaign; only non-empty entries are counted.
            this.ListExpiredPackageId = new List<string>() { string.Empty, string.Empty, string.Empty, string.Empty, string.Empty };
            this.ListBuyGachaDay = new List<int>();
            this.ListGachaUser = new List<string>();
        }

        public bool IsActived { get; set; }
        public int CurrentDay { get; set; }
        public bool IsExpired { get; set; }
		public List<long> ListTimeAvailable { get; set; }
		public List<string> ListExpiredPackageId { get; set; }
		public List<int> ListBuyGachaDay { get; set; }
        public List<string> ListGachaUser { get; set; }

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
			var dict = GetDefaultDict ();
			dict.Add ("id", Id);
			dict.Add ("is_actived", IsActived);
            dict.Add ("current_day", CurrentDay);
            dict.Add ("list_time_available", ListTimeAvailable);
            dict.Add ("list_expired_package_id", ListExpiredPackageId);
            dict.Add ("is_expired", IsExpired);
            dict.Add("list_buy_gacha_day", ListBuyGachaDay);
            dict.Add("list_gacha_user", ListGachaUser);
		   return dict;
		}
		
		public void Deserialize(Dictionary<string, object> dict)
		{
			ParseObject(dict);
		}
		
		public void Deserialize(string json)
		{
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
            ParseDefaultData(data);
            Id = JsonParser.GetString(data, "id", string.Empty);
            IsActived = JsonParser.GetBool(data, "is_actived", false);
			CurrentDay = JsonParser.GetInt(data, "current_day", 0);
			// Each list passes null as its fallback and replaces the empty list the constructor
			// created.
			ListTimeAvailable = JsonParser.GetListLong(data, "list_time_available", null);
			ListExpiredPackageId = JsonParser.GetListString(data, "list_expired_package_id", null);
			IsExpired = JsonParser.GetBool(data, "is_expired", false);
			ListBuyGachaDay = JsonParser.GetListInt(data, "list_buy_gacha_day", null);
            ListGachaUser = JsonParser.GetListString(data, "list_gacha_user", null);
        }

		public MasterGachaCampaign MasterGachaCampaign
		{
			get {
				if (_masterGachaCampaign == null)
				{
                    _masterGachaCampaign = CRUDFactory.GetCRUDByModel<MasterGachaCampaign>().FindById(Id);
				}
				return this._masterGachaCampaign;
			}
		}

        /// <summary>
        /// 今日ガチャを引いていない場合はマスターガチャを返却、引いている場合はnull返却。
        /// </summary>
        /// <returns>今引けるガチャの情報</returns>
        public MasterGacha MasterGachaSkillFree()
        {
            MasterGacha masterGacha = null;

            /// パッケージが有効で、 有効日数内で本日ガチャを引いていない場合
            ///  -> 本日のマスターガチャを返す。
            if (this.IsActived && this.IsExpired == false
                && this.ListBuyGachaDay.Contains(this.CurrentDay) == false
                && 0 < this.CurrentDay
                && ListGachaUser[this.CurrentDay - 1] != null)
            {
				return SF.Get<GachaService>().FindById(ListGachaUser[this.CurrentDay - 1]);
            }

            // Still null here, so any failed condition yields null.
            return masterGacha;
        }


        /// <summary>
        /// 有効切れのパッケージID数を取得
        /// </summary>
        /// <returns>パッケージID数</returns>
        public int GetExpirePackageCount()
        {
            int count = 0;
            // For example, slots "", "p1", "", "p2", "" give a count of 2.
            for (int i = 0; i < this.ListExpiredPackageId.Count; i++)
            {
                if (string.IsNullOrEmpty(this.ListExpiredPackageId[i]) == false)
                {
                    count++;
                }
            }
            return count;
        }


        public void ResetRef()
		{
			// Makes the next MasterGachaCampaign read query the store again.
			_masterGachaCampaign = null;
		}
	}
}
