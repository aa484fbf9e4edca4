using System;
using System.Collections.Generic;
using System.Linq;
using AppData;
using BriteLix;
using static CommonObj;

/// <summary>
/// The monthly pass ("Mon-Pass"): the pass on sale (MasterPassBonus within StartDate..EndDate) and
/// the player's pass (one UserPassBonus record). A bought pass runs EffectDay days from
/// ReceivedTime and gives one reward a day (MasterPassBonus.AllRewards, day 1 at index 0), plus
/// the chosen monsters on TYPE_TWO passes; it also frees the stamina of pass-only areas. From the
/// start of its last day until GetEndBuyContinue the pass can be bought again with a continue
/// reward.
/// </summary>
public class PassBonusService : DomainService<UserPassBonus>, IService
{
    private const string MONSTER_ONE_KEY = "_MONSTER_ONE";
    private const string MONSTER_TWO_KEY = "_MONSTER_TWO";

    private CRUD<MasterPassBonus> _masterCrud;
    private CRUD<UserInfo> _userInfoCrud;

    public PassBonusService()
    {
        Init();
    }

    public void Init()
    {
        crud = CRUDFactory.GetCRUDByModel<UserPassBonus>();
        _masterCrud = CRUDFactory.GetCRUDByModel<MasterPassBonus>();
        _userInfoCrud = CRUDFactory.GetCRUDByModel<UserInfo>();
    }

    /// <summary>
    /// The pass on sale now, or null.
    /// </summary>
    public MasterPassBonus GetShopPackagePassBonus()
    {
        return _masterCrud.GetListAll().Where(p => p != null && TimeHelper.InDate(p.StartDate, p.EndDate))
            .OrderByDescending(p => p.StartDate).FirstOrDefault();
    }

    /// <summary>
    /// True while the pass is still on sale.
    /// </summary>
    public bool CheckExpiredPackage(MasterPassBonus passBonus)
    {
        if (passBonus == null)
        {
            return false;
        }
        if (passBonus.StartDate <= 0 || passBonus.EndDate <= 0)
        {
            return true;
        }
        return TimeHelper.InDate(passBonus.StartDate, passBonus.EndDate);
    }

    /// <summary>
    /// The player's pass record (bought or not), or null.
    /// </summary>
    public UserPassBonus GetUserPassBonus()
    {
        return crud.FindOne();
    }

    private static bool IsRunning(UserPassBonus pass, long now)
    {
        return pass != null && pass.IsBought && pass.MasterPassBonus != null && pass.ReceivedTime <= now && now < pass.GetEndTime();
    }

    /// <summary>
    /// The player's pass while it runs, or null.
    /// </summary>
    public UserPassBonus BoughtPassBonus()
    {
        UserPassBonus pass = GetUserPassBonus();
        return IsRunning(pass, TimeHelper.CurrentTimeStamp()) ? pass : null;
    }

    /// <summary>
    /// The pass the My Page banner stands for: the running one, else the last one bought.
    /// </summary>
    public UserPassBonus BannerPassBonus()
    {
        UserPassBonus pass = BoughtPassBonus();
        if (pass != null)
        {
            return pass;
        }
        pass = GetUserPassBonus();
        return pass != null && pass.IsBought && pass.MasterPassBonus != null ? pass : null;
    }

    /// <summary>
    /// AVAILABLE while a pass runs; otherwise, with a pass on sale, NOT_ANY_BUY for a player who
    /// never bought one and CURRENT_NOT_BUY for one whose pass ended; NONE when nothing is on sale.
    /// </summary>
    public PassBonusBuyStatus GetBuyStatus()
    {
        if (BoughtPassBonus() != null)
        {
            return PassBonusBuyStatus.AVAILABLE;
        }
        if (GetShopPackagePassBonus() == null)
        {
            return PassBonusBuyStatus.NONE;
        }
        UserPassBonus pass = GetUserPassBonus();
        if (pass == null || !pass.IsBought)
        {
            return PassBonusBuyStatus.NOT_ANY_BUY;
        }
        return PassBonusBuyStatus.CURRENT_NOT_BUY;
    }

    /// <summary>
    /// True from the start of the last day of the player's pass until GetEndBuyContinue, while a
    /// pass is on sale: buying then gives the continue reward.
    /// </summary>
    public bool IsHaveContinueReward()
    {
        UserPassBonus pass = GetUserPassBonus();
        if (pass == null || !pass.IsBought || pass.MasterPassBonus == null || GetShopPackagePassBonus() == null)
        {
            return false;
        }
        long now = TimeHelper.CurrentTimeStamp();
        return now >= pass.GetEndTime() - TimeHelper.MILISECOND_IN_DAY && now < pass.GetEndBuyContinue();
    }

    /// <summary>
    /// Days of rewards left on the running pass (0 without one).
    /// </summary>
    public int RemainDay()
    {
        UserPassBonus pass = BoughtPassBonus();
        if (pass == null)
        {
            return 0;
        }
        return Math.Max(0, pass.MasterPassBonus.EffectDay - pass.ReceiveRewardDay);
    }

    /// <summary>
    /// The 0-based day of the next reward: the number of rewards already received.
    /// </summary>
    public int CurrentDay()
    {
        UserPassBonus pass = GetUserPassBonus();
        return pass != null ? pass.ReceiveRewardDay : 0;
    }

    /// <summary>
    /// The day (1-based) of the reward received last.
    /// </summary>
    public int ReceiveRewardDay()
    {
        return CurrentDay();
    }

    /// <summary>
    /// The reward of the next day to receive, or null when all are received.
    /// </summary>
    public MasterGameReward GetNextReward()
    {
        UserPassBonus pass = GetUserPassBonus();
        if (pass == null || pass.MasterPassBonus == null)
        {
            return null;
        }
        List<MasterGameReward> rewards = pass.MasterPassBonus.AllRewards;
        return pass.ReceiveRewardDay < rewards.Count ? rewards[pass.ReceiveRewardDay] : null;
    }

    /// <summary>
    /// Every day's reward of the player's pass except the next one to receive.
    /// </summary>
    public List<MasterGameReward> GetCurrentListRewardExceptNext()
    {
        UserPassBonus pass = GetUserPassBonus();
        if (pass == null || pass.MasterPassBonus == null)
        {
            return new List<MasterGameReward>();
        }
        List<MasterGameReward> rewards = new List<MasterGameReward>(pass.MasterPassBonus.AllRewards);
        if (pass.ReceiveRewardDay < rewards.Count)
        {
            rewards.RemoveAt(pass.ReceiveRewardDay);
        }
        return rewards;
    }

    public List<MasterGameReward> GetAllReward(string passBonusId)
    {
        MasterPassBonus master = _masterCrud.FindById(passBonusId);
        return master != null ? new List<MasterGameReward>(master.AllRewards) : new List<MasterGameReward>();
    }

    /// <summary>
    /// True while a pass runs and within its stamina period: pass-only areas are open and the
    /// harder stages cost no stamina.
    /// </summary>
    public bool IsAvailableStamina()
    {
        UserPassBonus pass = BoughtPassBonus();
        if (pass == null)
        {
            return false;
        }
        long now = TimeHelper.CurrentTimeStamp();
        return pass.StaminaStart <= now && now < pass.StaminaEnd;
    }

    /// <summary>
    /// True when the mission is cleared (reward ready or taken), or when the player has no such
    /// mission.
    /// </summary>
    public bool IsClearMission(string missionId)
    {
        UserMission mission = CRUDFactory.GetCRUDByModel<UserMission>().FindById(missionId);
        return mission == null || mission.StatusType == MissionStatusTypeEnum.COMPLETED || mission.StatusType == MissionStatusTypeEnum.DONE;
    }

    /// <summary>
    /// True when today's reward of the running pass is not received yet.
    /// </summary>
    public bool HasReward()
    {
        UserPassBonus pass = BoughtPassBonus();
        if (pass == null)
        {
            return false;
        }
        return pass.ReceiveRewardDay < pass.MasterPassBonus.EffectDay
            && pass.LastReceivedReward < TimeHelper.BeginDayTimeStamp(TimeHelper.CurrentTimeStamp());
    }

    /// <summary>
    /// Sends today's reward (and the day's monsters of a TYPE_TWO pass) to the gift box and counts
    /// the day; returns the reward, or null when there is none to receive.
    /// </summary>
    public MasterGameReward CheckGetReward()
    {
        if (!HasReward())
        {
            return null;
        }
        UserPassBonus pass = BoughtPassBonus();
        MasterPassBonus master = pass.MasterPassBonus;
        List<MasterGameReward> rewards = master.AllRewards;
        int day = pass.ReceiveRewardDay + 1;
        MasterGameReward reward = pass.ReceiveRewardDay < rewards.Count ? rewards[pass.ReceiveRewardDay] : null;
        string description = string.Format(GameDefine.GOT_REWARD_PASS_BONUS, day);
        PassBonusAction action = new PassBonusAction(ShopActionType.RECEIVE_REWARD);
        action.PassBonusId = master.Id;
        action.PassBonusType = pass.PackageChoiceType;
        action.EffectDay = master.EffectDay;
        action.CurrentDay = day;
        action.ReceiveReward = reward;

        StorageHelper.Begin();
        GiftboxService giftboxService = SF.Get<GiftboxService>();
        if (reward != null)
        {
            giftboxService.SendGift(reward.Id, SourceTypeEnum.PASS_BONUS, master.Id, description, false);
        }
        SourceTypeEnum monsterSource = pass.PackageChoiceType == MonpassPackageChoice.SINGLE ? SourceTypeEnum.PASS_BONUS_TYPE_TWO_SINGLE : SourceTypeEnum.PASS_BONUS_TYPE_TWO_DOUBLE;
        foreach (Dictionary<string, int> slot in pass.ListMonsterReward(day))
        {
            foreach (KeyValuePair<string, int> monster in slot)
            {
                if (string.IsNullOrEmpty(monster.Key) || monster.Value <= 0)
                {
                    continue;
                }
                giftboxService.SendGift(new UserGift()
                {
                    PresentType = RewardTypeEnum.MONSTER,
                    SourceType = monsterSource,
                    EventId = master.Id,
                    MonsterObj = new ObjNum(monster.Key, monster.Value),
                    Title = master.RewardPopupTitle,
                    Description = description,
                });
                if (monster.Key == pass.MonsterChoiceOne)
                {
                    action.CreateDictMonsterOne(monster.Key, monster.Value);
                }
                else
                {
                    action.CreateDictMonsterTwo(monster.Key, monster.Value);
                }
            }
        }
        pass.ReceiveRewardDay = day;
        pass.CurrentReward = day;
        pass.CurrentRewardId = reward != null ? reward.Id : string.Empty;
        pass.LastReceivedReward = TimeHelper.CurrentTimeStamp();
        crud.Update(pass);
        StorageHelper.Commit();
        ActionWriter.InitWithAction(action).Write();
        UserDataSyncService.InvokeIfNeeded();
        return reward;
    }

    /// <summary>
    /// At the first login of a day: a pass whose time is over is marked ended.
    /// </summary>
    public void UpdateNewDay()
    {
        UserPassBonus pass = GetUserPassBonus();
        if (pass == null || !pass.IsBought || pass.IsEnd || pass.MasterPassBonus == null)
        {
            return;
        }
        if (TimeHelper.CurrentTimeStamp() >= pass.GetEndTime())
        {
            pass.IsEnd = true;
            crud.Update(pass);
        }
    }

    /// <summary>
    /// True once for a pass that has ended while a pass is on sale (the expired dialog shows).
    /// </summary>
    public bool CheckNotifyExpired()
    {
        UserPassBonus pass = GetUserPassBonus();
        MasterPassBonus shop = GetShopPackagePassBonus();
        if (pass == null || !pass.IsBought || pass.NotifyExpired || pass.MasterPassBonus == null || shop == null)
        {
            return false;
        }
        if (TimeHelper.CurrentTimeStamp() < pass.GetEndTime())
        {
            return false;
        }
        pass.IsEnd = true;
        pass.NotifyExpired = true;
        crud.Update(pass);
        PassBonusAction action = new PassBonusAction(ShopActionType.NOTIFY_EXPIRED);
        action.PassBonusId = pass.MasterPassBonusId;
        action.PassBonusType = pass.PackageChoiceType;
        action.EffectDay = pass.MasterPassBonus.EffectDay;
        action.CurrentDay = pass.ReceiveRewardDay;
        ActionWriter.InitWithAction(action).Write();
        return true;
    }

    /// <summary>
    /// True when a pass is on sale and the player has none running.
    /// </summary>
    public bool CanShowDialogBuy()
    {
        return GetShopPackagePassBonus() != null && BoughtPassBonus() == null;
    }

    /// <summary>
    /// CanShowDialogBuy, and the buy dialog was not shown within the last DayShowPopupStart days.
    /// </summary>
    public bool CanAutoShowDialogBuy()
    {
        if (!CanShowDialogBuy())
        {
            return false;
        }
        MasterPassBonus shop = GetShopPackagePassBonus();
        UserPassBonus pass = GetUserPassBonus();
        long lastShow = pass != null ? pass.ShowDialogBuyTime : 0;
        if (lastShow <= 0)
        {
            return true;
        }
        long nextShow = TimeHelper.BeginDayTimeStamp(lastShow) + Math.Max(1, shop.DayShowPopupStart) * TimeHelper.MILISECOND_IN_DAY;
        return TimeHelper.CurrentTimeStamp() >= nextShow;
    }

    /// <summary>
    /// Records that the buy dialog was shown now, so the automatic one waits DayShowPopupStart
    /// days.
    /// </summary>
    public void SkipShowDay()
    {
        UserPassBonus pass = GetUserPassBonus();
        if (pass == null)
        {
            pass = NewRecord();
        }
        pass.ShowDialogBuyTime = TimeHelper.CurrentTimeStamp();
        crud.Update(pass);
    }

    public void LogShowDialogBuy()
    {
        MasterPassBonus shop = GetShopPackagePassBonus();
        PassBonusAction action = new PassBonusAction(ShopActionType.SHOW);
        if (shop != null)
        {
            action.PassBonusId = shop.Id;
            action.EffectDay = shop.EffectDay;
            action.DiamondPackageId = shop.DiamondPackageAdrId;
        }
        ActionWriter.InitWithAction(action).Write();
    }

    private UserPassBonus NewRecord()
    {
        UserInfo userInfo = _userInfoCrud.FindOne();
        UserPassBonus pass = new UserPassBonus();
        pass.Id = userInfo != null && !string.IsNullOrEmpty(userInfo.Id) ? userInfo.Id : "1";
        return pass;
    }

    /// <summary>
    /// Keeps the monsters chosen for a TYPE_TWO pass until its purchase completes (also across a
    /// restart, for a purchase resumed later).
    /// </summary>
    public void SetMonsterPassBonus(MasterPassBonus passBonus, string monsterOneId, string monsterTwoId)
    {
        UserPreferenceService preference = SF.Get<UserPreferenceService>();
        preference.SetString(GameDefine.PASS_BONUS_PACKAGE_ID + MONSTER_ONE_KEY, monsterOneId ?? string.Empty);
        preference.SetString(GameDefine.PASS_BONUS_PACKAGE_ID + MONSTER_TWO_KEY, monsterTwoId ?? string.Empty);
    }

    /// <summary>
    /// The purchase of the pass on sale has completed: the pass starts now for EffectDay days
    /// (a renewal in the continue window also sends the continue reward), the chosen monsters are
    /// set when isChooseMonster, and the purchase is logged.
    /// </summary>
    public void BuyPassBonus(string transactionId, string transactionReceipt, MonpassPackageChoice choice, bool isContinue, bool isChooseMonster)
    {
        MasterPassBonus master = GetShopPackagePassBonus();
        if (master == null)
        {
            return;
        }
        long now = TimeHelper.CurrentTimeStamp();
        StorageHelper.Begin();
        UserPassBonus pass = GetUserPassBonus() ?? NewRecord();
        pass.MasterPassBonusId = master.Id;
        pass.ResetRef();
        pass.IsBought = true;
        pass.IsEnd = false;
        pass.NotifyExpired = false;
        pass.ReceivedTime = now;
        pass.ReceiveRewardDay = 0;
        pass.CurrentReward = 0;
        pass.CurrentRewardId = string.Empty;
        pass.LastReceivedReward = 0;
        pass.PackageChoiceType = choice;
        pass.StaminaStart = now;
        pass.StaminaEnd = pass.GetEndTime();
        if (isChooseMonster)
        {
            UserPreferenceService preference = SF.Get<UserPreferenceService>();
            pass.MonsterChoiceOne = preference.GetString(GameDefine.PASS_BONUS_PACKAGE_ID + MONSTER_ONE_KEY, string.Empty);
            pass.MonsterChoiceTwo = choice == MonpassPackageChoice.DOUBLE ? preference.GetString(GameDefine.PASS_BONUS_PACKAGE_ID + MONSTER_TWO_KEY, string.Empty) : string.Empty;
        }
        crud.Update(pass);

        PassBonusAction action = new PassBonusAction(ShopActionType.BUY);
        action.PassBonusId = master.Id;
        action.PassBonusType = choice;
        action.EffectDay = master.EffectDay;
        action.DiamondPackageId = choice == MonpassPackageChoice.SINGLE ? master.DiamondPackageAdrId : master.DiamondPackageAdrDoubleId;
        if (isContinue)
        {
            string rewardId = choice == MonpassPackageChoice.SINGLE ? master.BuyContinueRewardSingleId : master.BuyContinueRewardDoubleId;
            SourceTypeEnum source = choice == MonpassPackageChoice.SINGLE ? SourceTypeEnum.PASS_BONUS_BUY_CONTINUE_SINGLE : SourceTypeEnum.PASS_BONUS_BUY_CONTINUE_DOUBLE;
            if (!string.IsNullOrEmpty(rewardId))
            {
                SF.Get<GiftboxService>().SendGift(rewardId, source, master.Id, master.Title, false);
                action.RewardBuyContinue = CRUDFactory.GetCRUDByModel<MasterGameReward>().FindById(rewardId);
            }
        }
        StorageHelper.Commit();
        ActionWriter.InitWithAction(action).Write();
        UserDataSyncService.InvokeIfNeeded();
    }
}
