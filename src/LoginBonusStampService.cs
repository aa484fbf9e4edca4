using System.Collections.Generic;
using System.Linq;
using System;
using AppData;
#if LOGGER
    using logger;
#endif

public class LoginBonusStampService : DomainService<MasterLoginBonusStamp>
{
    private CRUD<UserLoginBonusStamp> userLoginBonusStampCrud;
    private CRUD<UserInfo> userInfoCrud;
    public Dictionary<string, int> Days = new Dictionary<string, int>();
    private int RESET_TIME = 9;
    public LoginBonusStampService()
    {
        crud = CRUDFactory.GetCRUDByModel<MasterLoginBonusStamp>();
        userInfoCrud = CRUDFactory.GetCRUDByModel<UserInfo>();
        userLoginBonusStampCrud = CRUDFactory.GetCRUDByModel<UserLoginBonusStamp>();
        this.UserGetLoginBonusStampMaster = new List<MasterLoginBonusStamp>();
        this.GifInfo = new List<MasterGameReward>();
    }

    public bool HaveNewGift { get; internal set; }

    public List<MasterGameReward> GifInfo { get; internal set; }

    public List<MasterLoginBonusStamp> UserGetLoginBonusStampMaster { get; internal set; }

    private long LastBonus()
    {
        List<UserLoginBonusStamp> models = userLoginBonusStampCrud.GetListAll();
        if (models == null || models.Count == 0)
        {
            return 0;
        }

        UserLoginBonusStamp loginBonus = models.OrderByDescending(m => m.Time).FirstOrDefault();
        return loginBonus.Time;
    }

    public void resetBug()
    {
        List<UserLoginBonusStamp> models = userLoginBonusStampCrud.GetListAll();
        if (models == null || models.Count == 0)
        {
            return;
        }
        foreach (UserLoginBonusStamp item in models)
        {
            item.Time = 0;
            userLoginBonusStampCrud.Update(item);
        }
    }

    private List<MasterLoginBonusStamp> GetAllBonusAvailable()
    {
        //get priority NewUser hightest
        var userInfo = userInfoCrud.FindOne();
        var masterLoginBonusStamps = crud.GetListAll();
        List<MasterLoginBonusStamp> result = null;
        if (masterLoginBonusStamps != null)
        {
            var models = masterLoginBonusStamps.Where(
                item => TimeHelper.InDate(item.StartDate, item.EndDate) && (!item.IsNewUser || item.IsActiveForRegisterDate(userInfo.RegisterDate))
                ).OrderBy(item => (item.IsNewUser ? 0 : 1) * 1000000000 + item.Priority);
            result = models.ToList();
        }
        return result;
    }

    public void Bonus(double numDayNotLogin)
    {
        long lastTimeTick = LastBonus();
        long currentTimeTick = TimeHelper.CurrentTimeStamp();
        // just allow login bonus 1 time in a day
        if (lastTimeTick > currentTimeTick) return;
        DateTime lastTime = new DateTime(1970, 01, 1, 0, 0, 0).AddMilliseconds(Convert.ToDouble(lastTimeTick)).AddHours(RESET_TIME);
        DateTime currentTime = new DateTime(1970, 01, 1, 0, 0, 0).AddMilliseconds(Convert.ToDouble(currentTimeTick)).AddHours(RESET_TIME);

        if (lastTime.ToShortDateString().Equals(currentTime.ToShortDateString()))
        {
            return;
        }
        List<MasterLoginBonusStamp> models = GetAllBonusAvailable();

        if (models != null && models.Count > 0)
        {
            //-----------------ComeBack Login Bonus
            foreach (MasterLoginBonusStamp m in models)
            {
                UnityEngine.Debug.LogError(m.Id);
                if (m.IsComeBack)
                {
                    UserLoginBonusStamp userBonus = userLoginBonusStampCrud.FindById(m.Id);
                    UnityEngine.Debug.LogError(string.Format("num day not log in {0} master data {1} && {2}", numDayNotLogin, m.numDayShowComeBack, GameSetting.numberDaysNotLoginToBecomeComebackUser()));

                    if ((numDayNotLogin >= GameSetting.numberDaysNotLoginToBecomeComebackUser() &&
                                        (userBonus == null || userBonus.Day >= m.LastDay
                                        || TimeHelper.CurrentTimeStamp() > userBonus.EndFirstDay() + (m.numDayShowComeBack - 1) * 3600 * 1000 * 24))
                    ||
                    (userBonus != null && userBonus.Day < m.LastDay
                        && TimeHelper.CurrentTimeStamp() <= userBonus.EndFirstDay() + (m.numDayShowComeBack - 1) * 3600 * 1000 * 24))
                    {
                        UserGetLoginBonusStampMaster.Add(m);
                        FindGift(m);
                        UnityEngine.Debug.LogError("add login bonus " + m.Id);
                    }
                }
            }
            //-----------------new user bonus always on the first item
            if (models[0].IsNewUser)
            {
                UserLoginBonusStamp userBonus = userLoginBonusStampCrud.FindById(models[0].Id);
                if (userBonus == null
                || userBonus.Day < models[0].LastDay
                && TimeHelper.CurrentTimeStamp() <= userBonus.EndFirstDay() + (models[0].LastDay - 1) * 3600 * 1000 * 24)
                {
                    UserGetLoginBonusStampMaster.Insert(0, models[0]);
                    FindGift(models[0]);
                    return;//to make sure new user bonus always on the first item

                }
            }
            models = models.Where(item => !item.IsNewUser && !item.IsComeBack).ToList();
            foreach (MasterLoginBonusStamp item in models)
            {
                UserGetLoginBonusStampMaster.Add(item);
                FindGift(item);
            }

            UserGetLoginBonusStampMaster = UserGetLoginBonusStampMaster.OrderBy(i => i.Priority).ToList();
        }
    }

    private void FindGift(MasterLoginBonusStamp item)
    {
        UserLoginBonusStamp userBonus = userLoginBonusStampCrud.FindById(item.Id);
        int day = 0;
        if (userBonus == null)
        {
            day = 1;
            setBonusDay(item, day);
            userBonus = new UserLoginBonusStamp();
            UpdateAndFindReward(item, userBonus, day);
        }
        else
        {
            if (userBonus.Time > TimeHelper.CurrentTimeStamp())
            {
                UnityEngine.Debug.LogWarning("Cheat time login bonus");
                return;
            }
            day = userBonus.Day + 1;
            if (day < 1)
            {
                day = 1;
            }
            setBonusDay(item, day);
            UpdateAndFindReward(item, userBonus, day);
        }
    }

    private void setBonusDay(MasterLoginBonusStamp item, int day)
    {
        if (Days.ContainsKey(item.Id))
        {
            Days.Remove(item.Id);
        }
        Days.Add(item.Id, day);
    }

    private void UpdateAndFindReward(MasterLoginBonusStamp item, UserLoginBonusStamp userBonus, int day)
    {
        UpdateUserLogoinBonusStamp(item, userBonus, day);
        FindRewardInDay(item, userBonus, day);
    }

    private void UpdateUserLogoinBonusStamp(MasterLoginBonusStamp item, UserLoginBonusStamp userBonus, int day)
    {
        userBonus.Id = item.Id;
        userBonus.Day = day;
        userBonus.Time = TimeHelper.CurrentTimeStamp();
        userLoginBonusStampCrud.Insert(userBonus);
    }

    private void FindRewardInDay(MasterLoginBonusStamp item, UserLoginBonusStamp userBonus, int day)
    {
        if (day < 1 || item == null)
        {
            RemoveMasterLoginBonusStampNoGift(item);
            return;
        }
        List<MasterLoginBonusStamp.Reward> dateRewards = item.RewardObjList;
        if (dateRewards != null && dateRewards.Count > 0)
        {
            int lastDay = 1;
            MasterLoginBonusStamp.Reward firstIdxRewad = null;
            foreach (MasterLoginBonusStamp.Reward dateReward in dateRewards)
            {
                if (dateReward.Idx > lastDay)
                {
                    lastDay = dateReward.Idx;
                }
                if (dateReward.Idx == 1)
                {
                    firstIdxRewad = dateReward;
                }
                if (dateReward.Idx == day)
                {
                    GiveGift(dateReward.RewardId, item, day);

                    WriteActionLog(item, day, dateReward);

                    return;
                }
            }
            if (item.IsLoop && day > lastDay)
            {
                UpdateUserLogoinBonusStamp(item, userBonus, 1);
                setBonusDay(item, 1);
                if (firstIdxRewad != null)
                {
                    GiveGift(firstIdxRewad.RewardId, item, 1);
                    WriteActionLog(item, day, firstIdxRewad);
                    return;
                }
            }
            RemoveMasterLoginBonusStampNoGift(item);
        }
    }

    private void RemoveMasterLoginBonusStampNoGift(MasterLoginBonusStamp item)
    {
        try
        {
            UserGetLoginBonusStampMaster.Remove(item);
        }
        catch (Exception e)
        {
            Logger.Log("Error RemoveMasterLoginBonusStampNoGift " + e.Message);
        }
    }

    private static void WriteActionLog(MasterLoginBonusStamp item, int day, MasterLoginBonusStamp.Reward reward)
    {
        var actionLog = new LoginBonusStampAction(item.Id, item.Title, day, reward.RewardId);
        var writer = ActionWriter.InitWithAction(actionLog);
        writer.Write();

        var dict = actionLog.Serialize();

        GarveTec.LANBETOLogBuilder lanbetoLogBuilder = new GarveTec.LANBETOLogBuilder();
        lanbetoLogBuilder.SetName("LOGIN_BONUS_STAMP");
        foreach (var kp in dict)
            lanbetoLogBuilder.Append(kp.Key, kp.Value);

        GarveTec.LANBETOLog.LogEvent(lanbetoLogBuilder);
    }

    private void GiveGift(string gamerewardId, MasterLoginBonusStamp item, int day)
    {
        if (string.IsNullOrEmpty(gamerewardId))
        {
            UnityEngine.Debug.LogWarning("Empty gamereward config loginbonus");
            return;
        }
        CRUD<MasterGameReward> masterGameRewardCrud = CRUDFactory.GetCRUDByModel<MasterGameReward>();
        MasterGameReward masterGameReward = masterGameRewardCrud.FindById(gamerewardId);

        Dictionary<string, object> log = new Dictionary<string, object>();
        try
        {
            log.Add("day_index", day.ToString());
            log.Add("bouns_id", item.Id);
            log.Add("bouns_title", item.Title);
            log.Add("gamereward_id", masterGameReward.Id);
            log.Add("gamereward_title", masterGameReward.Title);
        }
        catch (Exception e)
        {
            Logger.Log(e.Message);
        }
        SF.Get<GiftboxService>().SendGift(masterGameReward, SourceTypeEnum.LOGIN_STAMP, log);
        HaveNewGift = true;
        GifInfo.Add(masterGameReward);
    }

    private string GetGameRewardInfo(string gamerewardId)
    {
        return "LoginBonus Stamp\n You have some gift form game reward " + gamerewardId;
    }

    public void ClearNotification(bool isClearComeBackStamp = false)
    {
        HaveNewGift = false;
        for (int i = 0; i < UserGetLoginBonusStampMaster.Count; i++)
        {
            if (UserGetLoginBonusStampMaster[i].IsComeBack == isClearComeBackStamp)
            {
                UserGetLoginBonusStampMaster.RemoveAt(i);
                --i;
            }
        }

        GifInfo.Clear();
    }

    public List<MasterGameReward> getListBonus(MasterLoginBonusStamp bonus)
    {
        if (bonus == null || bonus.RewardObjList == null || bonus.RewardObjList.Count == 0) return null;
        List<MasterGameReward> result = new List<MasterGameReward>();
        CRUD<MasterGameReward> masterGameRewardCrud = CRUDFactory.GetCRUDByModel<MasterGameReward>();
        List<AppData.MasterLoginBonusStamp.Reward> temp = bonus.RewardObjList;
        temp = temp.OrderBy(i => i.Idx).ToList();
        foreach (var item in temp)
        {
            MasterGameReward tempReward = masterGameRewardCrud.FindById(item.RewardId);
            result.Add(tempReward);
        }
        return result;
    }
}
