/*
 * Holds one gacha master record parsed from JSON and keeps the source text in RawData, which
 * Serialize returns unchanged. ParseObject maps keys to properties with typed fallbacks and
 * converts five nested arrays into ExtraBox, GachaBox, ItemBox, PvpTime and CommonObj.Item lists.
 * GetMutliSkillGacha and GetCampaignGacha instead fill an instance from app-setting config or a
 * campaign record and give it Id "0". Background, step-up, reward and diamond-package records load
 * lazily through CRUDFactory and stay cached until ResetRef, while UserGachaStepUp is looked up
 * afresh on every read.
 */
using MiniJSON;
using System;
using System.Collections.Generic;
namespace AppData
{
    public class MasterGacha : JsonSerializer
    {
        public MasterGacha() { }


		/// <summary>
		/// Null until a Deserialize overload runs. After that it holds either the input string or
		/// the dictionary re-encoded by Json.Serialize.
		/// </summary>
		public string RawData{get; private set;}

		public string Id {get; private set;}

		public bool IsPopupGacha {get; private set;}

		public string Title {get; private set;}

		public GachaTypeEnum GachaType {get; private set;}

		public int Price {get; private set;}

		public DiscountTypeEnum DiscountType {get; private set;}

		public int DiscountPrice {get; private set;}

		public int ResetDay {get; private set;}

		public int BatchQuantity {get; private set;}

		public int BatchPrice {get; private set;}

		public string Description {get; private set;}

		public string ImageId {get; private set;}

		public string ImageOffId {get; private set;}

		public int ExtraNumber {get; private set;}


		public List<ExtraBox> ExtraBoxList {get; private set;}

		public List<GachaBox> GachaBoxList {get; private set;}

		public List<ItemBox> FirstTimeExtraBoxList {get; private set;}

		public long StartDate {get; private set;}

		public long EndDate {get; private set;}

		public List<MasterAppSetting.PvpTime> TimeList {get; private set;}

		public int Priority {get; private set;}

		public string GachaBackgroundId {get; private set;}

		public string PageId {get; private set;}

		public string BackgroundImageId {get; private set;}

		public bool IsForSpecialShop {get; private set;}

		public bool IsForTicket {get; private set;}

		public bool IsForGachaCampaign {get; private set;}

		public string ImagePopupCampaignId {get; private set;}

		public string IconCampaignId {get; private set;}

		public string DescriptionConfirm {get; private set;}

		public List<CommonObj.Item> UserFilterList {get; private set;}

		public LimitBuyTypeEnum LimitBuyType {get; private set;}

		public int LimitBuyTime {get; private set;}

		public bool IsGachaGuarantee {get; private set;}

		public string GachaStepUpId {get; private set;}

		public FeatureTypeEnum FeatureType {get; private set;}

		public bool IsForceFirstTimeExtraBox {get; private set;}

		public string RewardStepUpBonus {get; private set;}

		public GachaPriceTypeEnum GachaPriceType {get; private set;}

		public string DiamondPackageAdrId {get; private set;}

		public string DiamondPackageIosId {get; private set;}


		/// <summary>
		/// Returns RawData, so changes made by SetImageOffId, GetMutliSkillGacha or
		/// GetCampaignGacha do not appear in the output.
		/// </summary>
		public string Serialize()
		{
			return RawData;
		}

		/// <summary>
		/// Throws before any parse or builder call has set Id.
		/// </summary>
		public string GetId() 
		{
			return Id.ToString();
		}

		/// <summary>
		/// Outside parsing and the two builder methods, this is the only way to change ImageOffId.
		/// </summary>
		public void SetImageOffId(string id)
		{
			ImageOffId = id;
		}

		/// <summary>
		/// Overwrites Id, title, images, dates, priority and type from MultiSkillConfig; if that
		/// config is null, nothing changes. Fields not listed here, such as prices and box lists,
		/// keep whatever values they already had.
		/// </summary>
		public void GetMutliSkillGacha()
		{
			var config = SF.Get<MasterAppSettingService>().GetConfig<MultiSkillConfig>();
			if(config != null)
			{
				// gacha_id = 0
				Id = "0";
				Title = config.Title;
				ImageId = config.ImageId;
				ImageOffId = config.ImageOffId;
				StartDate = config.StartDate;
				EndDate = config.EndDate;
				Priority = config.Priority;
				GachaType = GachaTypeEnum.MULTI_SKILL_GACHA;
			}
		}

		/// <summary>
		/// Id, Title and Priority are always copied, so masterCampaign must be non-null. ImageOffId
		/// and GachaType are set only for the monster-batch and skill-batch types, and other types
		/// leave both untouched. With a null CommonResource config, the type is still set but
		/// ImageOffId keeps its old value.
		/// </summary>
		public void GetCampaignGacha(MasterGachaCampaign masterCampaign)
		{
			// gacha_id = 0
			Id = "0";
			Title = masterCampaign.Title;
			Priority = masterCampaign.Priority;

			var config = SF.Get<MasterAppSettingService>().GetConfig<CommonResource>();
			if(masterCampaign.GachaCampaignType == GachaCampaignTypeEnum.GACHA_MONSTER_BATCH)
			{
				if(config != null)
				{
					ImageOffId = config.CampaignMonsterImageOff;
				}	
				GachaType = GachaTypeEnum.GACHA_CAMPAIGN_MONSTER;
			}
			else if(masterCampaign.GachaCampaignType == GachaCampaignTypeEnum.GACHA_SKILL_BATCH)
			{
				if(config != null)
				{
					ImageOffId = config.CampaignSkillImageOff;
				}	
				GachaType = GachaTypeEnum.GACHA_CAMPAIGN_SKILL;
			}
		}

        public void Deserialize(Dictionary<string, object> dict)
        {
            // Re-encoding keeps RawData in step with the dictionary, so Serialize returns JSON
            // text whichever overload was used.
            RawData = Json.Serialize(dict);
            ParseObject(dict);
        }

        public void Deserialize(string json)
        {
            // RawData is stored even when the text does not yield a dictionary; in that case the
            // parsed fields keep their previous values.
            RawData = json;
            var dict = Json.Deserialize(json) as Dictionary < string, object>;
            if (dict != null) ParseObject(dict);
        }

        /// <summary>
        /// Some property names differ from their keys: RewardStepUpBonus reads reward_stepup_bonus
        /// and GachaStepUpId reads gacha_stepup_id. Enum fields are read as strings and mapped with
        /// ParseEnumDefault. The five list keys pass a null fallback to ParseList, which iterates
        /// it, so those keys are expected to be present.
        /// </summary>
        private void ParseObject(Dictionary<string, object> data)
        {
            if (data != null)
            {
				Id = JsonParser.GetString(data, "id", string.Empty);

				IsPopupGacha = JsonParser.GetBool(data, "is_popup_gacha", false);

				Title = JsonParser.GetString(data, "title", string.Empty);

				GachaType = JsonParser.ParseEnumDefault<GachaTypeEnum>(JsonParser.GetString(data, "gacha_type", String.Empty));

				Price = JsonParser.GetInt(data, "price", 0);

				DiscountType = JsonParser.ParseEnumDefault<DiscountTypeEnum>(JsonParser.GetString(data, "discount_type", String.Empty));

				DiscountPrice = JsonParser.GetInt(data, "discount_price", 0);

				ResetDay = JsonParser.GetInt(data, "reset_day", 0);

				BatchQuantity = JsonParser.GetInt(data, "batch_quantity", 0);

				BatchPrice = JsonParser.GetInt(data, "batch_price", 0);

				Description = JsonParser.GetString(data, "description", string.Empty);

				ImageId = JsonParser.GetString(data, "image_id", string.Empty);

				ImageOffId = JsonParser.GetString(data, "image_off_id", string.Empty);

				ExtraNumber = JsonParser.GetInt(data, "extra_number", 0);


				ExtraBoxList = ExtraBox.ParseList(JsonParser.GetListDict(data, "extra_box_list",null));

				GachaBoxList = GachaBox.ParseList(JsonParser.GetListDict(data, "gacha_box_list",null));

				FirstTimeExtraBoxList = ItemBox.ParseList(JsonParser.GetListDict(data, "first_time_extra_box_list",null));

				StartDate = JsonParser.GetLong(data, "start_date", 0);

				EndDate = JsonParser.GetLong(data, "end_date", 0);

				// Time windows reuse the PvpTime parser from MasterAppSetting rather than a type
				// of their own.
				TimeList = MasterAppSetting.PvpTime.ParseList(JsonParser.GetListDict(data, "time_list",null));

				Priority = JsonParser.GetInt(data, "priority", 0);

				GachaBackgroundId = JsonParser.GetString(data, "gacha_background_id", string.Empty);

				PageId = JsonParser.GetString(data, "page_id", string.Empty);

				BackgroundImageId = JsonParser.GetString(data, "background_image_id", string.Empty);

				IsForSpecialShop = JsonParser.GetBool(data, "is_for_special_shop", false);

				IsForTicket = JsonParser.GetBool(data, "is_for_ticket", false);

				IsForGachaCampaign = JsonParser.GetBool(data, "is_for_gacha_campaign", false);

				ImagePopupCampaignId = JsonParser.GetString(data, "image_popup_campaign_id", string.Empty);

				IconCampaignId = JsonParser.GetString(data, "icon_campaign_id", string.Empty);

				DescriptionConfirm = JsonParser.GetString(data, "description_confirm", string.Empty);

				UserFilterList = CommonObj.Item.ParseList(JsonParser.GetListDict(data, "user_filter_list",null));

				LimitBuyType = JsonParser.ParseEnumDefault<LimitBuyTypeEnum>(JsonParser.GetString(data, "limit_buy_type", String.Empty));

				LimitBuyTime = JsonParser.GetInt(data, "limit_buy_time", 0);

				IsGachaGuarantee = JsonParser.GetBool(data, "is_gacha_guarantee", false);


				FeatureType = JsonParser.ParseEnumDefault<FeatureTypeEnum>(JsonParser.GetString(data, "feature_type", String.Empty));

				IsForceFirstTimeExtraBox = JsonParser.GetBool(data, "is_force_first_time_extra_box", false);

				RewardStepUpBonus = JsonParser.GetString(data, "reward_stepup_bonus", string.Empty);

				GachaPriceType = JsonParser.ParseEnumDefault<GachaPriceTypeEnum>(JsonParser.GetString(data, "gacha_price_type", String.Empty));

				DiamondPackageAdrId = JsonParser.GetString(data, "diamond_package_adr_id", string.Empty);

				DiamondPackageIosId = JsonParser.GetString(data, "diamond_package_ios_id", string.Empty);

				GachaStepUpId = JsonParser.GetString(data, "gacha_stepup_id", string.Empty);
			}
		}


        /// <summary>
        /// Caches only a non-null result; an unresolved GachaBackgroundId is looked up again on
        /// each read.
        /// </summary>
        private MasterGachaBackground _masterGachaBackground = null;
		public MasterGachaBackground MasterGachaBackground 
		{
			get 
			{
				if (_masterGachaBackground == null)
				{
					_masterGachaBackground = CRUDFactory.GetCRUDByModel<MasterGachaBackground>().FindById(GachaBackgroundId);
				}
				return _masterGachaBackground;
			}
		}
			
        /// <summary>
        /// Resolved from GachaStepUpId, the same id UserGachaStepUp uses, but cached here.
        /// </summary>
        private MasterGachaStepUp _masterGachaStepUp = null;
		public MasterGachaStepUp MasterGachaStepUp 
		{
			get 
			{
				if (_masterGachaStepUp == null)
				{
					_masterGachaStepUp = CRUDFactory.GetCRUDByModel<MasterGachaStepUp>().FindById(GachaStepUpId);
				}
				return _masterGachaStepUp;
			}
		}
			
        /// <summary>
        /// Looked up by the RewardStepUpBonus string as a MasterGameReward id.
        /// </summary>
        private MasterGameReward _rewardStepUp = null;
		public MasterGameReward RewardStepUp 
		{
			get 
			{
				if (_rewardStepUp == null)
				{
					_rewardStepUp = CRUDFactory.GetCRUDByModel<MasterGameReward>().FindById(RewardStepUpBonus);
				}
				return _rewardStepUp;
			}
		}
			
        private MasterDiamondPackage _diamondPackage = null;
		/// <summary>
		/// Resolved from DiamondPackageAdrId; DiamondPackageIosId plays no part in this lookup.
		/// </summary>
		public MasterDiamondPackage DiamondPackage 
		{
			get 
			{
				if (_diamondPackage == null)
				{
					_diamondPackage = CRUDFactory.GetCRUDByModel<MasterDiamondPackage>().FindById(DiamondPackageAdrId);
				}
				return _diamondPackage;
			}
		}
			
		/// <summary>
		/// There is no backing field, so every read issues a fresh FindById, and ResetRef has
		/// nothing to clear for it.
		/// </summary>
		public UserGachaStepUp UserGachaStepUp 
		{
			get 
			{
					return CRUDFactory.GetCRUDByModel<UserGachaStepUp>().FindById(GachaStepUpId);
			}
		}

		/// <summary>
		/// After clearing, each of the four cached properties queries CRUDFactory again on its next
		/// read.
		/// </summary>
		public void ResetRef()
		{
			_masterGachaBackground = null;
			_diamondPackage = null;
			_rewardStepUp = null;
			_masterGachaStepUp = null;
		}

        /// <summary>
        /// An id and rate pair used for FirstTimeExtraBoxList. There is no parameterless
        /// constructor. A null dictionary leaves Id null and Rate 0.
        /// </summary>
        public class ItemBox
        {
			public ItemBox(Dictionary<string, System.Object> data)
			{
                if (data != null)
                {
					Id = JsonParser.GetString(data, "id", string.Empty);

					Rate = JsonParser.GetInt(data, "rate", 0);

				}				
			}


			public string Id {get; private set;}

			public int Rate {get; private set;}


        	/// <summary>
        	/// Each element is cast straight to Dictionary&lt;string, object&gt;, so a
        	/// non-dictionary element throws InvalidCastException, while a null element gives an
        	/// item with defaults.
        	/// </summary>
        	public static List<ItemBox> ParseList(List<object> list)
			{
				List<ItemBox> lstItem = new List<ItemBox>();
				foreach (object objInList in list)
				{
					Dictionary<String, System.Object> data = (Dictionary<String, System.Object>)objInList;
					ItemBox item = new ItemBox(data);
					lstItem.Add(item);
				}
				return lstItem;
			}

			/// <summary>
			/// Writes the same id and rate keys the constructor reads, so ToList output round-trips
			/// through ParseList.
			/// </summary>
			public Dictionary<string, System.Object> ToDict()
			{
				Dictionary<string, System.Object> data = new Dictionary<string, System.Object>
				{

				{"id", Id},

				{"rate", Rate},
				};
				return data;
			}

			public static List<object> ToList(List<ItemBox> list) {
				List<object> lstResult = new List<object>();
				foreach (var val in list)
				{
					lstResult.Add(val.ToDict());
				}
				return lstResult;
			}
        }

        /// <summary>
        /// Same id and rate layout as ItemBox, parsed from extra_box_list; a null dictionary leaves
        /// Id null and Rate 0.
        /// </summary>
        public class ExtraBox
        {
			public ExtraBox(Dictionary<string, System.Object> data)
			{
                if (data != null)
                {
					Id = JsonParser.GetString(data, "id", string.Empty);

					Rate = JsonParser.GetInt(data, "rate", 0);

				}				
			}


			public string Id {get; private set;}

			public int Rate {get; private set;}


        	/// <summary>
        	/// Carries the same cast rule as ItemBox.ParseList: every element must be a
        	/// Dictionary&lt;string, object&gt; or null.
        	/// </summary>
        	public static List<ExtraBox> ParseList(List<object> list)
			{
				List<ExtraBox> lstItem = new List<ExtraBox>();
				foreach (object objInList in list)
				{
					Dictionary<String, System.Object> data = (Dictionary<String, System.Object>)objInList;
					ExtraBox item = new ExtraBox(data);
					lstItem.Add(item);
				}
				return lstItem;
			}

			public Dictionary<string, System.Object> ToDict()
			{
				Dictionary<string, System.Object> data = new Dictionary<string, System.Object>
				{

				{"id", Id},

				{"rate", Rate},
				};
				return data;
			}

			public static List<object> ToList(List<ExtraBox> list) {
				List<object> lstResult = new List<object>();
				foreach (var val in list)
				{
					lstResult.Add(val.ToDict());
				}
				return lstResult;
			}
        }

        /// <summary>
        /// Same id and rate layout again, parsed from gacha_box_list. The three box types are
        /// separate classes, so a list of one cannot be passed to another's ToList.
        /// </summary>
        public class GachaBox
        {
			public GachaBox(Dictionary<string, System.Object> data)
			{
                if (data != null)
                {
					Id = JsonParser.GetString(data, "id", string.Empty);

					Rate = JsonParser.GetInt(data, "rate", 0);

				}				
			}


			public string Id {get; private set;}

			public int Rate {get; private set;}


        	/// <summary>
        	/// Keeps the input order; no ordering or normalisation by Rate happens during parsing.
        	/// </summary>
        	public static List<GachaBox> ParseList(List<object> list)
			{
				List<GachaBox> lstItem = new List<GachaBox>();
				foreach (object objInList in list)
				{
					Dictionary<String, System.Object> data = (Dictionary<String, System.Object>)objInList;
					GachaBox item = new GachaBox(data);
					lstItem.Add(item);
				}
				return lstItem;
			}

			public Dictionary<string, System.Object> ToDict()
			{
				Dictionary<string, System.Object> data = new Dictionary<string, System.Object>
				{

				{"id", Id},

				{"rate", Rate},
				};
				return data;
			}

			public static List<object> ToList(List<GachaBox> list) {
				List<object> lstResult = new List<object>();
				foreach (var val in list)
				{
					lstResult.Add(val.ToDict());
				}
				return lstResult;
			}
        }
	}
}
