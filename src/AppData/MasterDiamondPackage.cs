/*
 * Describes one diamond purchase package: store code, device type, price, diamond and bonus
 * amounts, display images, time window, priority and package type, all set by ParseObject from a
 * JSON object. Two flags are parsed into private properties. IsPopupPackage is read back only
 * through IsPackageOneTime. The manual region derives display values: TitleBonus formats the bonus
 * amount, isHaveBonus checks for a bonus image, and IsPackageOneTime picks its answer according to
 * the package type.
 */
using System.Collections.Generic;
using MiniJSON;
using UnityEngine;

namespace AppData
{
    public class MasterDiamondPackage : JsonSerializer
    {
        public MasterDiamondPackage()
        { }

        public string Id { get; private set; }
        /// <summary>
        /// IsPopupPackage is private and is read back only through IsPackageOneTime for DIAMOND
        /// packages.
        /// </summary>
        private bool IsPopupPackage { get; set; }
        public string Title { get; private set; }
        public DeviceTypeEnum DeviceType { get; private set; }
        public string PackageCode { get; private set; }
        public string Description { get; private set; }
        public string ImageId { get; private set; }
        public int Price { get; private set; }
        public int Diamond { get; private set; }
        public int BonusDiamond { get; private set; }
        public string BonusImageId { get; private set; }
        public long StartDate { get; private set; }
        public long EndDate { get; private set; }
        public int Priority { get; private set; }
        private bool IsOneTime { get; set; }
        /// <summary>
        /// This property has a public setter, and ParseObject stores the value "0" from the source
        /// as the empty string.
        /// </summary>
        public string OnceTimeCoinPackage { get; set; }
        public DiamondPackageTypeEnum DiamondPackageType { get; private set; }

        public string GetId()
        {
            return Id.ToString();
        }

        public string Serialize()
        {
            return CRUDFactory.GetCRUDByModel<MasterDiamondPackage>().GetSerializeFromDB(Id);
        }

        public void Deserialize(Dictionary<string, object> dict)
        {
            ParseObject(dict);
        }

        public void Deserialize(string json)
        {
            Dictionary<string, object> jsonDict = Json.Deserialize(json) as Dictionary<string, object>;
            if (jsonDict != null)
            {
                ParseObject(jsonDict);
            }
        }

        private void ParseObject(Dictionary<string, object> data)
        {
            if (data != null)
            {
                Id = JsonParser.GetString(data, "id", string.Empty);
                IsPopupPackage = JsonParser.GetBool(data, "is_popup_package");
                Title = JsonParser.GetString(data, "title", string.Empty);
                // DeviceType uses ParseEnumDefault, whereas MasterCRMPartner passes IOS as an
                // explicit fallback for the same key.
                DeviceType = JsonParser.ParseEnumDefault<DeviceTypeEnum>(JsonParser.GetString(data, "device_type", string.Empty));
                PackageCode = JsonParser.GetString(data, "package_code", string.Empty);
                Description = JsonParser.GetString(data, "description", string.Empty);
                ImageId = JsonParser.GetString(data, "image_id", string.Empty);
                Price = JsonParser.GetInt(data, "price");
                Diamond = JsonParser.GetInt(data, "diamond");
                BonusDiamond = JsonParser.GetInt(data, "bonus_diamond");
                BonusImageId = JsonParser.GetString(data, "bonus_image_id", string.Empty);
                StartDate = JsonParser.GetLong(data, "start_date");
                EndDate = JsonParser.GetLong(data, "end_date");
                Priority = JsonParser.GetInt(data, "priority");
                IsOneTime = JsonParser.GetBool(data, "is_one_time");
                OnceTimeCoinPackage = JsonParser.GetString(data, "once_time_coin_package", string.Empty);
                // DIAMOND is passed as the fallback package type, which sends IsPackageOneTime to
                // the IsPopupPackage flag.
                DiamondPackageType = JsonParser.ParseEnum(JsonParser.GetString(data, "diamond_package_type", string.Empty),
                    DiamondPackageTypeEnum.DIAMOND);
                // This runs after all keys are read, so a "0" value and a missing key both end up
                // as the empty string, and IsNullOrEmpty checks treat them the same way.
                if ("0".Equals(OnceTimeCoinPackage))
                {
                    OnceTimeCoinPackage = string.Empty;
                }
            }
        }

        #region Manual Code

        /// <summary>
        /// With BonusDiamond 20, GameDefine.DIAMOND_BONUS is formatted with 20 as argument 0. A
        /// bonus of 0 or less gives the empty string.
        /// </summary>
        public string TitleBonus
        {
            get
            {
                if (BonusDiamond > 0)
                {
                    return string.Format(GameDefine.DIAMOND_BONUS, this.BonusDiamond);
                }
                else
                {
                    return string.Empty;
                }
            }
        }

        /// <summary>
        /// isHaveBonus depends only on BonusImageId, not on BonusDiamond, so it can be true while
        /// TitleBonus is empty.
        /// </summary>
        public bool isHaveBonus
        {
            get
            {
                return !string.IsNullOrEmpty(BonusImageId);
            }
        }

        /// <summary>
        /// For a DIAMOND package the answer is the IsPopupPackage flag. For ONE_TIME it is true,
        /// and for any other type it is false.
        /// </summary>
        public bool IsPackageOneTime =>
            DiamondPackageType == DiamondPackageTypeEnum.DIAMOND
                ? IsPopupPackage
                : DiamondPackageType == DiamondPackageTypeEnum.ONE_TIME;

        public void ResetRef()
        { }

        #endregion
        
    } // class: MasterDiamondPackage

} // namespace: AppData
