/*
 * Holds a player's purchase state for one special shop and converts it to and from a JSON
 * dictionary, using the same snake_case keys in both directions. The matching master shop record
 * is looked up by Id the first time it is needed and cached until ResetRef clears it. GetEndDate,
 * DiamondPackage and NormalDiamondPackage all read through that cached record. ParseObject does
 * not clear the cache, so a reload that changes Id depends on ResetRef being called.
 */
#region

using System.Collections.Generic;
using MiniJSON;

#endregion

namespace AppData
{
    public class UserSpecialShop : BaseModel, JsonSerializer, UserModel
    {
        public UserSpecialShop()
        {
        }

        public bool IsAlreadyBuy { get; set; }
        public int BuyTimes { get; set; }
        public long ShopNewbieStartDate { get; set; }
        public string LastRecommendRank { get; set; }

        public string GetId()
        {
            return Id;
        }

        public string Serialize()
        {
            // Goes through ToDict, so the string form and the dictionary form always carry the
            // same keys.
            return Json.Serialize(ToDict());
        }


        public Dictionary<string, object> ToDict()
        {
            // The base fields come first. Dictionary.Add throws if a key is already present, so
            // these keys must not overlap the keys GetDefaultDict adds.
            var dict = GetDefaultDict();
            dict.Add("id", Id);
            dict.Add("buy_times", BuyTimes);
            dict.Add("shop_newbie_start_date", ShopNewbieStartDate);
            dict.Add("is_already_buy", IsAlreadyBuy);
            dict.Add("last_recommend_rank", LastRecommendRank);
            return dict;
        }

        public void Deserialize(Dictionary<string, object> dict)
        {
            ParseObject(dict);
        }

        public void Deserialize(string json)
        {
            // The cast with "as" gives null for JSON that is not an object. In that case every
            // property keeps its current value.
            var dict = Json.Deserialize(json) as Dictionary<string, object>;
            if (dict != null) ParseObject(dict);
        }

        private void ParseObject(Dictionary<string, object> data)
        {
            if (data == null) return;
            ParseDefaultData(data);
            Id = JsonParser.GetString(data, "id", string.Empty);
            BuyTimes = JsonParser.GetInt(data, "buy_times", 0);
            ShopNewbieStartDate = JsonParser.GetLong(data, "shop_newbie_start_date", 0L);
            IsAlreadyBuy = JsonParser.GetBool(data, "is_already_buy", false);
            LastRecommendRank = JsonParser.GetString(data, "last_recommend_rank", string.Empty);
        }

        private MasterSpecialShop _masterSpecialShop;

        public MasterSpecialShop MasterSpecialShop
        {
            get
            {
                // Loaded lazily by Id. If FindById finds nothing, the field stays null and the
                // lookup runs again on the next access.
                if (_masterSpecialShop == null)
                    _masterSpecialShop = CRUDFactory.GetCRUDByModel<MasterSpecialShop>().FindById(Id);
                return _masterSpecialShop;
            }
        }

        public long GetEndDate
        {
            get
            {
                // Returns 0 when there is no master record or when the start date was never set (0
                // or negative).
                if (MasterSpecialShop != null && ShopNewbieStartDate > 0)
                {
                    var startDate = TimeHelper.ConvertTickToDayTime(ShopNewbieStartDate);
                    // The end time is the start plus ExistHours whole hours, added in
                    // milliseconds. For example, ExistHours 72 adds 72 ×
                    // TimeHelper.MILISECOND_IN_HOUR.
                    var endDate = startDate.AddMilliseconds(MasterSpecialShop.ExistHours *
                                                            TimeHelper.MILISECOND_IN_HOUR);
                    return TimeHelper.ConvertDateTimeToMiliseconds(endDate);
                }

                return 0;
            }
        }

        public MasterDiamondPackage DiamondPackage
        {
            get
            {
                if (MasterSpecialShop != null)
                {
                    // The first-time discount package is used only when the shop enables it and
                    // the player has not bought yet. Otherwise this gives the same package as
                    // NormalDiamondPackage.
                    if (MasterSpecialShop.IsSettingFirstTimeDiscount && !IsAlreadyBuy)
                        return CRUDFactory.GetCRUDByModel<MasterDiamondPackage>()
                            .FindById(MasterSpecialShop.DiamondPackageAdrFirstTimeId);
                    return CRUDFactory.GetCRUDByModel<MasterDiamondPackage>()
                        .FindById(MasterSpecialShop.DiamondPackageAdrId);
                }

                return null;
            }
        }

        public MasterDiamondPackage NormalDiamondPackage
        {
            get
            {
                // Always uses the regular package id and ignores any first-time discount.
                if (MasterSpecialShop != null)
                    return CRUDFactory.GetCRUDByModel<MasterDiamondPackage>()
                        .FindById(MasterSpecialShop.DiamondPackageAdrId);
                return null;
            }
        }

        public void ResetRef()
        {
            // The next read of MasterSpecialShop loads the record again.
            _masterSpecialShop = null;
        }
    }
}
