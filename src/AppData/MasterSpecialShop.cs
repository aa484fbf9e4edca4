/*
 * Holds one special shop entry parsed from a JSON dictionary. It covers what is sold (an item id
 * or a gacha list), per-platform diamond package ids with separate first-time ids, purchase
 * limits, a time window, user filters and display assets. The entry refers to a growth pack
 * through GrowthPackId; MasterGrowthPack looks it up on first read and caches it until ResetRef.
 * ParseObject replaces every property each time it runs, including the list set up by the
 * constructor.
 */
using System.Collections.Generic;

namespace AppData
{
    public class MasterSpecialShop : JsonSerializer

    {
        // Cache growth pack
        private MasterGrowthPack _masterGrowthPack;

        #region Constructors

        public MasterSpecialShop()
        {
            // Starts as an empty list so a shop built without parsing has a non-null filter list;
            // ParseObject later replaces it with the parsed one.
            UserFilterList = new List<CommonObj.Item>();
        }

        #endregion

        #region Member Variable

        public string Id { get; private set; }

        public string Title { get; private set; }

        public string Description { get; private set; }

        public int Priority { get; private set; }

        public DeviceTypeEnum DeviceType { get; private set; }

        public GoodsTypeEnum GoodsType { get; private set; }

        public string ItemSellId { get; private set; }

        public List<CommonObj.ItemPriority> GachaSellList { get; private set; }

        public bool IsSettingFirstTimeDiscount { get; private set; }

        public string DiamondPackageAdrFirstTimeId { get; private set; }

        public string DiamondPackageIosFirstTimeId { get; private set; }

        public string DiamondPackagePcFirstTimeId { get; private set; }

        public string DiamondPackageAdrId { get; private set; }

        public string DiamondPackageIosId { get; private set; }

        public string DiamondPackagePcId { get; private set; }

        public LimitBuyTypeEnum LimitBuyType { get; private set; }

        public int LimitBuyTimes { get; private set; }

        public int ExistHours { get; private set; }

        public long StartDate { get; private set; }

        public long EndDate { get; private set; }

        public List<CommonObj.Item> UserFilterList { get; private set; }

        public bool IsSettingButtonDetail { get; private set; }

        public string IconId { get; private set; }

        public string BonusImageId { get; private set; }

        public string PageDetailId { get; private set; }

        public bool IsSkipAnimeGacha { get; private set; }

        public string BannerImageId { get; private set; }

        public string GrowthPackId { get; private set; }

        #endregion

        #region JsonSerializer implement methods

        public string GetId()
        {
            // Returns the string Id unchanged; a null Id throws NullReferenceException.
            return Id.ToString();
        }

        public string Serialize()
        {
            // Looks up the stored form by Id only; it is not built from this instance's
            // properties.
            return CRUDFactory.GetCRUDByModel<MasterSpecialShop>().GetSerializeFromDB(Id);
        }

        public void Deserialize(Dictionary<string, object> dict)
        {
            ParseObject(dict);
        }
        public void Deserialize(string json)
        {
            // A JSON value that is not an object leaves all properties as they were, including the
            // empty filter list.
            Dictionary<string, object> dict = MiniJSON.Json.Deserialize(json) as Dictionary<string, object>;

            if (dict != null)
            {
                ParseObject(dict);
            }
        }

        private void ParseObject(Dictionary<string, object> data)
        {
            if (data == null)
                return;
            
            Id = JsonParser.GetString(data, "id");
            Title = JsonParser.GetString(data, "title");
            Description = JsonParser.GetString(data, "description");
            Priority = JsonParser.GetInt(data, "priority");
            DeviceType = JsonParser.ParseEnumDefault<DeviceTypeEnum> (JsonParser.GetString(data, "device_type"));
            GoodsType = JsonParser.ParseEnumDefault<GoodsTypeEnum> (JsonParser.GetString(data, "goods_type"));
            ItemSellId = JsonParser.GetString(data, "item_sell_id");
            GachaSellList = CommonObj.ItemPriority.ParseList(JsonParser.GetListDict(data, "gacha_sell_list"));
            IsSettingFirstTimeDiscount = JsonParser.GetBool(data, "is_setting_first_time_discount");
            // The JSON keys for the three first-time ids end in _first_time_discount_id, while the
            // property names end in FirstTimeId.
            DiamondPackageAdrFirstTimeId = JsonParser.GetString(data, "diamond_package_adr_first_time_discount_id");
            DiamondPackageIosFirstTimeId = JsonParser.GetString(data, "diamond_package_ios_first_time_discount_id");
            DiamondPackagePcFirstTimeId = JsonParser.GetString(data, "diamond_package_pc_first_time_discount_id");
            DiamondPackageAdrId = JsonParser.GetString(data, "diamond_package_adr_id");
            DiamondPackageIosId = JsonParser.GetString(data, "diamond_package_ios_id");
            DiamondPackagePcId = JsonParser.GetString(data, "diamond_package_pc_id");
            LimitBuyType = JsonParser.ParseEnumDefault<LimitBuyTypeEnum> (JsonParser.GetString(data, "limit_buy_type"));
            // The key is the singular limit_buy_time, while the property is LimitBuyTimes.
            LimitBuyTimes = JsonParser.GetInt(data, "limit_buy_time");
            ExistHours = JsonParser.GetInt(data, "exist_hours");
            // StartDate and EndDate are kept as raw long values, with no conversion here.
            StartDate = JsonParser.GetLong(data, "start_date");
            EndDate = JsonParser.GetLong(data, "end_date");
            // Replaces the empty list set in the constructor with whatever GetListDict yields.
            UserFilterList = CommonObj.Item.ParseList(JsonParser.GetListDict(data, "user_filter_list"));
            IsSettingButtonDetail = JsonParser.GetBool(data, "is_setting_button_detail");
            IconId = JsonParser.GetString(data, "icon_id");
            BonusImageId = JsonParser.GetString(data, "bonus_image_id");
            PageDetailId = JsonParser.GetString(data, "page_detail_id");
            IsSkipAnimeGacha = JsonParser.GetBool(data, "is_skip_anime_gacha");
            BannerImageId = JsonParser.GetString(data, "banner_image_id");
            GrowthPackId = JsonParser.GetString(data, "growth_pack_id");
        }
        #endregion

        #region refs - Use to cache ref data - call resetRef when updating when updating database

        public MasterGrowthPack MasterGrowthPack
        {
            get
            {
                if (_masterGrowthPack == null)
                {
                    // Only a found pack is cached; an unmatched GrowthPackId is looked up again on
                    // every read.
                    _masterGrowthPack = CRUDFactory.GetCRUDByModel<MasterGrowthPack>().FindById(GrowthPackId);
                }
                return _masterGrowthPack;
            }
        }

        public void ResetRef()
        {
            // Clears the only cached reference so the next read follows the current GrowthPackId.
            _masterGrowthPack = null;
        }
        #endregion

    }
}
