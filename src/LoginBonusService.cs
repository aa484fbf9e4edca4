/*
 * Grants daily login bonuses and runs the once-per-day reset work for the player.
 * ServicesLoginNewDay compares the last play date with now, and on a new day it updates the user
 * record, missions, shop counts and login achievements, then calls Bonus and the stamp and pass
 * services between StorageHelper.Begin and Commit. Bonus checks whether the last stored bonus fell
 * on the previous day, using a day boundary shifted by RESET_TIME. For each master bonus active
 * now, it then advances or restarts that bonus's day counter and sends the matching reward to the
 * gift box. Granted rewards collect in GifInfo, with HaveNewGift set, until ClearNotification.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using AppData;
using UnityEngine;

//handle login bonus logic
public class LoginBonusService : DomainService<MasterLoginBonus> {

    /// <summary>
    /// Hours added to both times in Bonus before their dates are compared; 14:59 becomes 23:59 the
    /// same day while 15:00 becomes 00:00 the next, so the bonus day rolls over at 15:00 of the
    /// epoch-based clock.
    /// </summary>
    private int RESET_TIME = 9;

    private CRUD<UserLoginBonus> userLoginBonusCrud;

    private GiftboxService giftboxService;

    public LoginBonusService() {
        crud = CRUDFactory.GetCRUDByModel<MasterLoginBonus>();
        userLoginBonusCrud = CRUDFactory.GetCRUDByModel<UserLoginBonus>();
        GifInfo = new List<MasterGameReward>();
        giftboxService = SF.Get<GiftboxService>();
    }

    public bool HaveNewGift{
        get; internal set;
    }
    public List<MasterGameReward> GifInfo{
        get; internal set;
    }

    private bool Consecutive(long lastTime) {
        return true;
    }

    /// <summary>
    /// Latest Time among all stored UserLoginBonus records, or 0 when there are none, which Bonus
    /// turns into the epoch, a date that never matches today.
    /// </summary>
    private long LastBonus() {
        var bonusData = userLoginBonusCrud.GetListAll();
        if (bonusData == null || bonusData.Count == 0) {
            return 0;
        }
        var lastItem = bonusData.OrderByDescending(m => m.Time).FirstOrDefault();
        return lastItem.Time;
    }

    /// <summary>
    /// Null when the master table returns null; otherwise only the bonuses whose StartDate to
    /// EndDate span TimeHelper.InDate accepts, which may be an empty list.
    /// </summary>
    private List<MasterLoginBonus> GetAllBonusAvailable() {
        var bonusAvailable = crud.GetListAll();
        List<MasterLoginBonus> listBonusAvailable = null;
        if (bonusAvailable != null) {
            var query = bonusAvailable.Where(item => TimeHelper.InDate(item.StartDate, item.EndDate ));
            listBonusAvailable = query.ToList();
        }
        return listBonusAvailable;
    }

    public void Bonus() {
        var lastBonus = LastBonus();
        var now = TimeHelper.CurrentTimeStamp();
        if (lastBonus > now) {
            return;
        }
        System.DateTime lastPlayed = new System.DateTime(1970, 1, 1, 0, 0, 0).AddMilliseconds(System.Convert.ToDouble(lastBonus)).AddHours(RESET_TIME);
        System.DateTime current = new System.DateTime(1970, 1, 1, 0, 0, 0).AddMilliseconds(System.Convert.ToDouble(now)).AddHours(RESET_TIME);
        if (lastPlayed.ToShortDateString().Equals(current.ToShortDateString())) {
            //Come to same day -> do nothing
            return;
        }
        System.DateTime nextDayOfLast = lastPlayed.AddDays(1);
        // isNext holds only when today is exactly one shifted day after the last bonus; a gap of
        // two or more days restarts every existing counter at day 1.
        bool isNext = nextDayOfLast.ToShortDateString().Equals(current.ToShortDateString());
        var listAvailable = GetAllBonusAvailable();
        if (listAvailable != null && listAvailable.Count > 0) {
            foreach (var item in listAvailable) {
                FindGift(item, isNext);
            }
        }
    }

    /// <summary>
    /// User records share the master bonus id, so each active bonus keeps its own day count; a
    /// bonus seen for the first time starts at day 1 whatever consecutive says.
    /// </summary>
    private void FindGift(MasterLoginBonus item, bool consecutive) {
        var usr = userLoginBonusCrud.FindById(item.Id);
        int day = 0;
        if (usr == null) {
            day = 1;
            usr = new AppData.UserLoginBonus();
            UpdateAndFindReward(item, usr, day);
        } else {
            //not new 
            if (usr.Time > TimeHelper.CurrentTimeStamp()) {
                Debug.LogWarning("Cheat time login bonus");
                return;
            }
            
            if (consecutive) {
                day = usr.Day + 1;
            } else {
                day = 1;
            }
            UpdateAndFindReward(item, usr, day);
        }
    }

    /// <summary>
    /// Stores the day and the current time before rewarding, so the next LastBonus sees this visit
    /// even when no reward matches the day.
    /// </summary>
    private void UpdateAndFindReward(MasterLoginBonus item, UserLoginBonus userBonus, int day) {
        userBonus.Id = item.Id;
        userBonus.Day = day;
        userBonus.Time = TimeHelper.CurrentTimeStamp();
        userLoginBonusCrud.Insert(userBonus);
        FindRewardInDay(item, day);
    }

    /// <summary>
    /// Gives the reward whose Idx equals day; while scanning it keeps the reward with the highest
    /// Idx and gives that one when day is past every Idx. With Idx 1 to 7 and day 9 the Idx 7
    /// reward is given; with Idx 1, 3 and 7 and day 5 nothing is.
    /// </summary>
    private void FindRewardInDay(MasterLoginBonus item, int day) {
        if (day < 1 || item == null) {
            return;
        }
        var list = item.RewardObjList;
        
        if (list != null && list.Count > 0) {
            int daybehigh = 0;
            string gameRewardi = string.Empty;
            foreach (var i in list) {
                if (i.Idx == day) {
                    GiveGift(i.RewardId, item, day);
                    LoginBonusAction action = new LoginBonusAction (item.Id,item.Title,day,i.RewardId);

                    ActionWriter writer = ActionWriter.InitWithAction(action);
                    writer.Write();
                    return;
                }
                if (daybehigh < i.Idx) {
                    daybehigh = i.Idx;
                    gameRewardi = i.RewardId;
                }
            }
            if (daybehigh == 0) {
                return;
            }
            if (day > daybehigh && !string.IsNullOrEmpty(gameRewardi)) {
                GiveGift(gameRewardi, item, day);

                LoginBonusAction action = new LoginBonusAction (item.Id,item.Title,day,gameRewardi);

                ActionWriter writer = ActionWriter.InitWithAction(action);
                writer.Write();
            }
        }
    }

    private void GiveGift(string gamerewardId, MasterLoginBonus item, int day) {
        if (string.IsNullOrEmpty(gamerewardId)) {
            Debug.LogWarning("Empty gamereward config loginbonus");
            return;
        }
        CRUD<MasterGameReward> gameRewardCrud = CRUDFactory.GetCRUDByModel<MasterGameReward>();
        var gamerewardObj = gameRewardCrud.FindById(gamerewardId);
        var data = new Dictionary<string, object>();
		// An exception while filling this dictionary is only logged, and the gift is still sent
		// with whatever keys were added.
		try{
			data.Add("day_index", day.ToString());
			data.Add("bouns_id", item.Id);
			data.Add("bouns_title", item.Title );
			data.Add("gamereward_id", gamerewardObj.Id);
			data.Add("gamereward_title", gamerewardObj.Title );
		}catch(Exception ex){
			Logger.Log(ex.Message);
		}
        giftboxService.SendGift(gamerewardObj, SourceTypeEnum.LOGIN_BONUS,data);
        // Stays set across calls until ClearNotification, so GifInfo gathers every reward given in
        // the meantime.
        HaveNewGift = true;
        GifInfo.Add(gamerewardObj);
    }

    public void ClearNotification() {
        HaveNewGift = false;
        GifInfo.Clear();
    }
    public void ServicesLoginNewDay()
    {
        var userInfoCrud = CRUDFactory.GetCRUDByModel<UserInfo>();
        MissionService missionService = SF.Get<MissionService>();
        LoginBonusService loginBonusService = SF.Get<LoginBonusService>();
        LoginBonusStampService loginBonusStampService = SF.Get<LoginBonusStampService>();
        AchievementService achievementService = SF.Get<AchievementService>();

		TicketService ticketService = SF.Get<TicketService> ();
        PassBonusService passBonusService = SF.Get<PassBonusService>();
        SpecialShopService specialShopService = SF.Get<SpecialShopService>();

        UserInfo userInfo = userInfoCrud.FindOne();
        if (userInfo != null)
        {
            long last = userInfo.LastPlayDate;

            DateTime lastTimeFormatted = TimeHelper.ConvertTickToDayTime(last); ;
            DateTime currentTimeFormatted = TimeHelper.ConvertTickToDayTime(TimeHelper.CurrentTimeStamp());

            // Only the date parts are compared, and LastPlayDate is set to now below, so later
            // calls on the same converted day skip this block.
            if (DateTime.Parse(lastTimeFormatted.ToShortDateString()) < DateTime.Parse(currentTimeFormatted.ToShortDateString()))
            {
                int daynotlogin = 0;
                if (last > 0)
                {
                    // The 1:20 and 1:00 times make the span whole days plus 20 minutes, so Days
                    // counts calendar days: last play on the 3rd and now on the 10th gives 7; with
                    // no previous play it stays 0.
                    DateTime NoLoginTime = new DateTime(currentTimeFormatted.Year, currentTimeFormatted.Month, currentTimeFormatted.Day, 1, 20, 0);
                    DateTime LastLoginTime = new DateTime(lastTimeFormatted.Year, lastTimeFormatted.Month, lastTimeFormatted.Day, 1, 0, 0);
                    daynotlogin = (NoLoginTime - LastLoginTime).Days;
                }
                StorageHelper.Begin(true);
                userInfo.TotalLogin++;
                userInfo.CurrentRental = 0;
                userInfo.FriendHelpedList.Clear();
                userInfo.ReceiveFriendPointList.Clear();
                userInfo.LastPlayDate = TimeHelper.CurrentTimeStamp();

                userInfoCrud.Update(userInfo);

				ticketService.CheckTicketHistoryNewDay ();

                //============New Day============ //
                missionService.ResetMission();
                specialShopService.CheckResetBuyTimes();

              
                var userAchievement = achievementService.FindOne();
                userAchievement.TotalLoginDays++;
                missionService.CompleteTotalLogin();

                // The last > 0 check keeps a first-time player from counting as a returning one.
                if (daynotlogin >= GameSetting.numberDaysNotLoginToBecomeComebackUser() && last > 0) {
                    missionService.ResetAllComeBackMission();                        
                }

                // Grows only when the last play was exactly the previous converted day; any gap
                // restarts the count at 1 for today.
                if (lastTimeFormatted.AddDays(1).ToShortDateString().Equals(currentTimeFormatted.ToShortDateString()))
                {
                    userAchievement.ConsecutiveLoginDays++;
                }
                else
                {
                    userAchievement.ConsecutiveLoginDays = 1;
                }
                // Bonus makes its own same-day check with the RESET_TIME shift, so it can still
                // decline to grant anything here.
                loginBonusService.Bonus();

                loginBonusStampService.Bonus(daynotlogin);

                //Up date PassBonus in login
                passBonusService.UpdateNewDay();

                //reset current rental
                new APIResetCurrentRental().Request();
                StorageHelper.Commit(true);
            }
        }
    }
}
