using System;
using System.Collections.Generic;
using System.Linq;
using AppData;
using BriteLix;

/// <summary>
/// The special shop: one UserSpecialShop per MasterSpecialShop (same id) with its buy count. An
/// offer is on sale for this device and player (user filter) within its StartDate..EndDate until
/// its buy limit is reached; the buy count is reset daily, weekly or monthly by LimitBuyType. The
/// newbie gacha offer (GACHA_NEWBIE) runs ExistHours from the time it is first shown. Buying gives
/// the goods: an item reward, gacha draws, or a growth pack.
/// </summary>
public class SpecialShopService : DomainService<UserSpecialShop>, IService
{
    private const string LAST_RESET_BUY_TIMES = "SPECIAL_SHOP_LAST_RESET_BUY_TIMES";

    private CRUD<MasterSpecialShop> _masterCrud;

    public SpecialShopService()
    {
        Init();
    }

    public void Init()
    {
        crud = CRUDFactory.GetCRUDByModel<UserSpecialShop>();
        _masterCrud = CRUDFactory.GetCRUDByModel<MasterSpecialShop>();
    }

    /// <summary>
    /// Makes the record of every offer of this device that has none yet.
    /// </summary>
    public void UpdateUserSpecialShop()
    {
        List<MasterSpecialShop> masters = _masterCrud.GetListAll().Where(m => m != null && VersionControl.CheckDeviceType(m.DeviceType)).ToList();
        StorageHelper.Begin();
        foreach (MasterSpecialShop master in masters)
        {
            if (crud.FindById(master.Id) == null)
            {
                UserSpecialShop shop = new UserSpecialShop();
                shop.Id = master.Id;
                shop.LastRecommendRank = string.Empty;
                crud.Update(shop);
            }
        }
        StorageHelper.Commit();
    }

    private static bool IsSoldOut(UserSpecialShop shop)
    {
        MasterSpecialShop master = shop.MasterSpecialShop;
        return master.LimitBuyType != LimitBuyTypeEnum.INFINITY && master.LimitBuyTimes > 0 && shop.BuyTimes >= master.LimitBuyTimes;
    }

    private static bool IsOnSale(UserSpecialShop shop)
    {
        if (shop == null || shop.MasterSpecialShop == null)
        {
            return false;
        }
        MasterSpecialShop master = shop.MasterSpecialShop;
        if (!VersionControl.CheckDeviceType(master.DeviceType))
        {
            return false;
        }
        if (master.StartDate > 0 && master.EndDate > 0 && !TimeHelper.InDate(master.StartDate, master.EndDate))
        {
            return false;
        }
        if (IsSoldOut(shop))
        {
            return false;
        }
        return SF.Get<UserFilterService>().CheckValidUser(master.UserFilterList);
    }

    private static bool IsNewbieExpired(UserSpecialShop shop)
    {
        return shop.ShopNewbieStartDate > 0 && TimeHelper.CurrentTimeStamp() >= shop.GetEndDate;
    }

    /// <summary>
    /// The offers on sale now, by priority; a newbie gacha offer whose time has run out is left
    /// out.
    /// </summary>
    public List<UserSpecialShop> GetListAvailableShop()
    {
        return crud.GetListAll().Where(s => IsOnSale(s)
            && !(s.MasterSpecialShop.GoodsType == GoodsTypeEnum.GACHA_NEWBIE && IsNewbieExpired(s)))
            .OrderBy(s => s.MasterSpecialShop.Priority).ToList();
    }

    private IEnumerable<UserSpecialShop> NewbieOffers()
    {
        return crud.GetListAll().Where(s => IsOnSale(s) && s.MasterSpecialShop.GoodsType == GoodsTypeEnum.GACHA_NEWBIE)
            .OrderBy(s => s.MasterSpecialShop.Priority);
    }

    /// <summary>
    /// The newbie gacha offer running now (shown once, within its hours, not bought), or null.
    /// </summary>
    public UserSpecialShop GetSpecialGachaNewbie()
    {
        return NewbieOffers().FirstOrDefault(s => s.ShopNewbieStartDate > 0 && !IsNewbieExpired(s));
    }

    /// <summary>
    /// A newbie gacha offer the player may have and that has not been shown yet, or null.
    /// </summary>
    public UserSpecialShop GetSpecialGachaNewbieUnlock()
    {
        return NewbieOffers().FirstOrDefault(s => s.ShopNewbieStartDate == 0);
    }

    /// <summary>
    /// The newbie gacha offer running now that the player has not bought yet, or null.
    /// </summary>
    public UserSpecialShop IsHaveNewGachaNewbie()
    {
        return NewbieOffers().FirstOrDefault(s => s.ShopNewbieStartDate > 0 && !IsNewbieExpired(s) && !s.IsAlreadyBuy);
    }

    /// <summary>
    /// Starts the hours of a newbie gacha offer the first time it is shown.
    /// </summary>
    public void SetStartTimeGachaNewbie(string specialShopId)
    {
        UserSpecialShop shop = crud.FindById(specialShopId);
        if (shop != null && shop.ShopNewbieStartDate == 0)
        {
            shop.ShopNewbieStartDate = TimeHelper.CurrentTimeStamp();
            crud.Update(shop);
        }
    }

    /// <summary>
    /// The player closed the growth pack recommendation: not recommended again at this rank.
    /// </summary>
    public void CloseRecommendPopup(string specialShopId)
    {
        UserSpecialShop shop = crud.FindById(specialShopId);
        UserInfo userInfo = CRUDFactory.GetCRUDByModel<UserInfo>().FindOne();
        if (shop != null && userInfo != null)
        {
            shop.LastRecommendRank = userInfo.Rank.ToString();
            crud.Update(shop);
        }
        SF.Get<GrowthPackService>().ClearCache();
    }

    /// <summary>
    /// At the first login of a day (inside the login's transaction): the buy counts of DAILY
    /// offers are reset, of WEEKLY ones in a new week, of MONTHLY ones in a new month.
    /// </summary>
    public void CheckResetBuyTimes()
    {
        UserPreferenceService preference = SF.Get<UserPreferenceService>();
        long now = TimeHelper.CurrentTimeStamp();
        long lastReset = preference.GetLong(LAST_RESET_BUY_TIMES, 0L);
        foreach (UserSpecialShop shop in crud.GetListAll())
        {
            if (shop == null || shop.MasterSpecialShop == null || shop.BuyTimes == 0)
            {
                continue;
            }
            bool reset = false;
            switch (shop.MasterSpecialShop.LimitBuyType)
            {
                case LimitBuyTypeEnum.DAILY:
                    reset = lastReset < TimeHelper.BeginDayTimeStamp(now);
                    break;
                case LimitBuyTypeEnum.WEEKLY:
                    reset = lastReset < TimeHelper.BeginWeekTimeStamp(now);
                    break;
                case LimitBuyTypeEnum.MONTHLY:
                    reset = lastReset < TimeHelper.BeginMonthTimeStamp(now);
                    break;
            }
            if (reset)
            {
                shop.BuyTimes = 0;
                crud.Update(shop);
            }
        }
        preference.SetLong(LAST_RESET_BUY_TIMES, now);
    }

    /// <summary>
    /// The diamond package of an offer has been paid: the goods are given (item reward, the draws
    /// of each gacha sold, or the growth pack) and the offer counts one more purchase.
    /// isFromPopup tells a purchase made from an offer dialog rather than the shop page. The goods
    /// are given first (the gacha draws keep their own transaction), then the count is saved.
    /// </summary>
    public BuySpecialShopResult OnBuySpecialShopSuccess(MasterSpecialShop master, MasterDiamondPackage diamondPackage, string transactionId, string transactionReceipt, bool isFromPopup = false)
    {
        BuySpecialShopResult result = new BuySpecialShopResult();
        UserSpecialShop shop = master != null ? crud.FindById(master.Id) : null;
        if (master == null)
        {
            result.result = BusinessResult.FAIL;
            result.errorCode = BusinessResult.ERROR_CODE_SPECIAL_SHOP_NOT_FOUND;
            result.errorMessage = BusinessResult.ERROR_MESSAGE_SPECIAL_SHOP_NOT_FOUND;
            return result;
        }
        if (shop == null)
        {
            shop = new UserSpecialShop();
            shop.Id = master.Id;
            shop.LastRecommendRank = string.Empty;
        }

        switch (master.GoodsType)
        {
            case GoodsTypeEnum.ITEM:
                if (!string.IsNullOrEmpty(master.ItemSellId))
                {
                    BusinessResult reward = SF.Get<Gamerewardservice>().ReceiveReward(master.ItemSellId, false, ActionLogType.BUY_SPECIAL_SHOP, master.Id, true);
                    if (reward.result != BusinessResult.SUCCESS)
                    {
                        SF.Get<GiftboxService>().SendGift(master.ItemSellId, SourceTypeEnum.SHOP_BONUS, master.Id, master.Title, false);
                    }
                }
                break;
            case GoodsTypeEnum.GACHA:
            case GoodsTypeEnum.GACHA_NEWBIE:
                GachaService gachaService = SF.Get<GachaService>();
                string packageId = diamondPackage != null ? diamondPackage.Id : string.Empty;
                foreach (CommonObj.ItemPriority sell in master.GachaSellList.OrderBy(g => g.Priority))
                {
                    MasterGacha gacha = gachaService.FindById(sell.Id);
                    if (gacha == null)
                    {
                        continue;
                    }
                    GachaService.PlayGachaResult draw = gachaService.PlayGacha(gacha.Id, Math.Max(1, gacha.BatchQuantity), false, string.Empty, packageId, true);
                    if (draw.result != BusinessResult.FAIL)
                    {
                        result.lstUserMonster.AddRange(draw.userMonsterLst);
                        result.lstUserSkillJewel.AddRange(draw.userSkillJewelLst);
                        result.lstUserMaterialId.AddRange(draw.userMaterialIdLst);
                    }
                }
                break;
            case GoodsTypeEnum.GROWTH_PACK:
                if (!string.IsNullOrEmpty(master.GrowthPackId))
                {
                    SF.Get<GrowthPackService>().InitGrowthPack(master.Id, master.GrowthPackId);
                }
                SF.Get<GrowthPackService>().ClearCache();
                break;
        }
        StorageHelper.Begin();
        shop.BuyTimes++;
        shop.IsAlreadyBuy = true;
        crud.Update(shop);
        StorageHelper.Commit();

        Logger.Log("Buy special shop " + master.Id + (isFromPopup ? " (dialog)" : " (shop)") + ", transaction " + transactionId);
        UserDataSyncService.SyncForLogic(DataLogicType.BUY_SPECIAL_SHOP);
        result.result = BusinessResult.SUCCESS;
        return result;
    }

    /// <summary>
    /// What a purchase gave: the monsters, skill jewels and materials drawn by its gachas.
    /// </summary>
    public class BuySpecialShopResult : BusinessResult
    {
        public List<UserMonsterNew> lstUserMonster = new List<UserMonsterNew>();
        public List<UserSkillJewelNew> lstUserSkillJewel = new List<UserSkillJewelNew>();
        public List<string> lstUserMaterialId = new List<string>();

        public List<UserMaterial> ListUserMaterialGacha()
        {
            List<UserMaterial> list = new List<UserMaterial>();
            CRUD<UserMaterial> materialCrud = CRUDFactory.GetCRUDByModel<UserMaterial>();
            foreach (string id in lstUserMaterialId)
            {
                UserMaterial material = materialCrud.FindById(id);
                if (material != null)
                {
                    list.Add(material);
                }
            }
            return list;
        }
    }
}
