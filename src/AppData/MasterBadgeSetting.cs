/*
 * Holds the shop badge settings read from JSON. For each place a badge can appear (shop, special
 * shop, gacha, several exchanges, the rune shop) there is a flag for showing the sale or new
 * badge. Each flag is paired with a list of date items parsed by CommonObj.ItemDateTime.ParseList.
 * ParseObject fills all pairs in one pass. This record looks up no other master data.
 */
using System.Collections.Generic;
using Master;
using MiniJSON;
using UnityEngine;

namespace AppData
{
	public class MasterBadgeSetting : JsonSerializer
	{
		public MasterBadgeSetting ()
		{
		}
		public string Id { get; private set; }
		/// <summary>
		/// Unlike Id, this flag and every other flag and list pair has a public setter, so code
		/// outside ParseObject can change them after loading.
		/// </summary>
		public bool IsShowBadgeSaleInShop { get; set; }
		public List<CommonObj.ItemDateTime> ShowBadgeSaleInShopDateList { get; set; }
		public bool IsShowBadgeNewInShop { get; set; }
		public List<CommonObj.ItemDateTime> ShowBadgeNewInShopDateList { get; set; }
		public bool IsShowBadgeSaleInSpecialShop { get; set; }
		public List<CommonObj.ItemDateTime> ShowBadgeSaleInSpecialShopDateList { get; set; }
		public bool IsShowBadgeNewInSpecialShop { get; set; }
		public List<CommonObj.ItemDateTime> ShowBadgeNewInSpecialShopDateList { get; set; }
		public bool IsShowBadgeNewInGacha { get; set; }
		public List<CommonObj.ItemDateTime> ShowBadgeNewInGachaDateList { get; set; }
		public bool IsShowBadgeNewInExchangeTicket { get; set; }
		public List<CommonObj.ItemDateTime> ShowBadgeNewInExchangeTicketDateList { get; set; }
		public bool IsShowBadgeNewInExchangeStamp { get; set; }
		public List<CommonObj.ItemDateTime> ShowBadgeNewInExchangeStampDateList { get; set; }
		public bool IsShowBadgeNewInExchangeArenaMedal { get; set; }
		public List<CommonObj.ItemDateTime> ShowBadgeNewInExchangeArenaMedalDateList { get; set; }
		/// <summary>
		/// The rare medal pair is read from keys named medal_exchange, not from keys that follow
		/// this property name.
		/// </summary>
		public bool IsShowBadgeNewInExchangeRareMedal { get; set; }
		public List<CommonObj.ItemDateTime> ShowBadgeNewInExchangeRareMedalDateList { get; set; }
		public bool IsShowBadgeNewInRuneShop { get; set; }
		public List<CommonObj.ItemDateTime> ShowBadgeNewInRuneShopDateList { get; set; }
		public bool IsShowBadgeNewInExchangeHeroesChallengeMedal { get; set; }
		public List<CommonObj.ItemDateTime> ShowBadgeNewInExchangeHeroesChallengeMedalDateList { get; set; }
		/// <summary>
		/// Id is set only by ParseObject; before that it is null and this call throws.
		/// </summary>
		public string GetId ()
		{
			return Id.ToString ();
		}

		public string Serialize ()
		{
			return CRUDFactory.GetCRUDByModel<MasterBadgeSetting> ().GetSerializeFromDB (Id);
		}

		public void Deserialize (Dictionary<string, object> dict)
		{
			ParseObject (dict);
		}

		/// <summary>
		/// Text that does not parse to a JSON object is ignored, and all flags and lists keep their
		/// values.
		/// </summary>
		public void Deserialize (string json)
		{

			Dictionary<string, object> dict = Json.Deserialize (json) as Dictionary<string, object>;
			if (dict != null) {
				ParseObject (dict);
			}

		}

		private void ParseObject (Dictionary<string, object> data)
		{
			if (data != null) {
				Id = JsonParser.GetString (data, "id", string.Empty);
				// Every flag defaults to false when its key is missing, so a badge shows only when
				// the data turns it on.
				IsShowBadgeSaleInShop = JsonParser.GetBool (data, "is_show_badge_sale_in_shop", false);
				// Each list key falls back to null, which is handed to ParseList. A flag and its
				// list are read independently, with no check that they agree.
				ShowBadgeSaleInShopDateList = CommonObj.ItemDateTime.ParseList (JsonParser.GetListDict (data, "show_badge_sale_in_shop_date_list", null));
				IsShowBadgeNewInShop = JsonParser.GetBool (data, "is_show_badge_new_in_shop", false);
				ShowBadgeNewInShopDateList = CommonObj.ItemDateTime.ParseList (JsonParser.GetListDict (data, "show_badge_new_in_shop_date_list", null));
				IsShowBadgeSaleInSpecialShop = JsonParser.GetBool (data, "is_show_badge_sale_in_special_shop", false);
				ShowBadgeSaleInSpecialShopDateList = CommonObj.ItemDateTime.ParseList (JsonParser.GetListDict (data, "show_badge_sale_in_special_shop_date_list", null));
				IsShowBadgeNewInSpecialShop = JsonParser.GetBool (data, "is_show_badge_new_in_special_shop", false);
				ShowBadgeNewInSpecialShopDateList = CommonObj.ItemDateTime.ParseList (JsonParser.GetListDict (data, "show_badge_new_in_special_shop_date_list", null));
				IsShowBadgeNewInGacha = JsonParser.GetBool (data, "is_show_badge_new_in_gacha", false);
				ShowBadgeNewInGachaDateList = CommonObj.ItemDateTime.ParseList (JsonParser.GetListDict (data, "show_badge_new_in_gacha_date_list", null));
				IsShowBadgeNewInExchangeTicket = JsonParser.GetBool (data, "is_show_badge_new_in_exchange_ticket", false);
				ShowBadgeNewInExchangeTicketDateList = CommonObj.ItemDateTime.ParseList (JsonParser.GetListDict (data, "show_badge_new_in_exchange_ticket_date_list", null));
				IsShowBadgeNewInExchangeStamp = JsonParser.GetBool (data, "is_show_badge_new_in_exchange_stamp", false);
				ShowBadgeNewInExchangeStampDateList = CommonObj.ItemDateTime.ParseList (JsonParser.GetListDict (data, "show_badge_new_in_exchange_stamp_date_list", null));			
				IsShowBadgeNewInExchangeArenaMedal = JsonParser.GetBool (data, "is_show_badge_new_in_exchange_arena_medal", false);
				ShowBadgeNewInExchangeArenaMedalDateList = CommonObj.ItemDateTime.ParseList (JsonParser.GetListDict (data, "show_badge_new_in_exchange_arena_medal_date_list", null));	
				// The JSON keys here say medal_exchange while the properties say
				// ExchangeRareMedal, so renaming either side does not rename the other.
				IsShowBadgeNewInExchangeRareMedal = JsonParser.GetBool (data, "is_show_badge_new_in_medal_exchange", false);
				ShowBadgeNewInExchangeRareMedalDateList = CommonObj.ItemDateTime.ParseList (JsonParser.GetListDict (data, "show_badge_new_in_medal_exchange_date_list", null));	
				IsShowBadgeNewInRuneShop = JsonParser.GetBool (data, "is_show_badge_new_in_rune_shop", false);
				ShowBadgeNewInRuneShopDateList = CommonObj.ItemDateTime.ParseList (JsonParser.GetListDict (data, "show_badge_new_in_rune_shop_date_list", null));	
				IsShowBadgeNewInExchangeHeroesChallengeMedal = JsonParser.GetBool (data, "is_show_badge_new_in_exchange_heroes_challenge_medal", false);
				ShowBadgeNewInExchangeHeroesChallengeMedalDateList = CommonObj.ItemDateTime.ParseList (JsonParser.GetListDict (data, "show_badge_new_in_exchange_heroes_challenge_medal_date_list", null));	
			}
		}
		/// <summary>
		/// Left empty because no other master record is looked up and cached here.
		/// </summary>
		public void ResetRef ()
		{
		}
	}
}
