/*
 * Unlocks titles by comparing the player's rank, good-job count and achievement totals with each
 * master title's Number threshold, and stores a user title record for each threshold reached. The
 * nickname is built from the chosen head title's BeforeMessage and the chosen tail title's
 * AfterMessage. The public isFirstPlay flag ties the methods together. CheckUnlockShougou sets it
 * when no user titles are stored. While it is set, GetHeadTitle and GetTailTitle force title "1"
 * into the user info. UpdateShougou clears it.
 */
#define LOGGER
using AppData;
using System.Collections.Generic;
using System.Linq;
using System;

public class UserShougouService : DomainService<UserShougou>
{
    /// <summary>
    /// Reads the master title table; a user title record reuses its master title's Id as its own
    /// Id.
    /// </summary>
    private CRUD<MasterShougou> masterShougouCrud;

    private UserInfoService userInfoService = SF.Get<UserInfoService>();

    /// <summary>
    /// Fetched on the first CheckUnlockShougou call and reused afterwards, so later calls do not
    /// refresh the achievement totals.
    /// </summary>
    private UserAchievementWrapper userAchievement;

    private AppData.UserInfo userInfo;

    public bool isFirstPlay;

    public UserShougouService()
    {
        fda = CRUDFactory.GetCRUDByModel<UserShougou>();
        masterShougouCrud = CRUDFactory.GetCRUDByModel<MasterShougou>();
    }
    /// <summary>
    /// 保存称号信息
    /// </summary>
    /// <param name="masterShougouId">称号ID</param>
    /// <param name="state">初始状态</param>
    public void Save(string masterShougouId, int state)
    {
        // An unknown title is inserted, marked new with the given state, only when a matching
        // master title exists; an Id with no master row is ignored.
        UserShougou userShougou = fda.FindById(masterShougouId);
        if (userShougou == null)
        {
            MasterShougou masterShougou = masterShougouCrud.FindById(masterShougouId);
            if (masterShougou != null)
            {
                userShougou = new UserShougou();
                userShougou.Id = masterShougouId;
                userShougou.State = (byte)state;
                userShougou.IsNew = true;
                fda.Insert(userShougou, null, null);
            }
        }
        else
        {
            // A title already at state 1 is left as it is, so a later call with another state
            // cannot change an unlocked title.
            if (userShougou.State == 1)
                return;

            userShougou.State = (byte)state;
            fda.Update(userShougou, null, null);
        }
    }

    public void UpdateListShougou(List<UserShougou> listShougou)
    {
        foreach (UserShougou us in listShougou)
        {
            fda.Update(us, null, null);
        }
    }

    public List<string> GetListIdAll()
    {
        return fda.GetListIdAll();
    }

    /// <summary>
    /// 检查称号解锁条件
    /// </summary>
    public void CheckUnlockShougou()
    {
        if (userAchievement == null)
        {
            userAchievement = SF.Get<AchievementService>().FindOne();
        }

        // User info is refetched on every call so that rank and good-job counts are current.
        userInfo = userInfoService.FindOne();

        List<MasterShougou> masterShougou = masterShougouCrud.GetListAll();
        List<string> lstUserCurrent = fda.GetListIdAll();
        // No stored titles means a new player. isFirstPlay stays true until the player picks
        // titles through UpdateShougou.
        if(lstUserCurrent == null || lstUserCurrent.Count == 0)
        {
            isFirstPlay = true;
        }
        // Only titles the player does not hold yet are checked, and each threshold met is saved
        // with state 1. For example, a RANK title with Number 10 unlocks once userInfo.Rank is 10
        // or more. Types not listed fall to default and are not unlocked here.
        foreach (MasterShougou shougou in masterShougou)
        {
            if (!lstUserCurrent.Contains(shougou.Id))
            {
                switch (shougou.ShougouType)
                {
                    case MasterShougou.ShougouEnum.RANK:
                        if (userInfo.Rank >= shougou.Number)
                        {
                            Save(shougou.Id, 1);
                        }
                        break;
                    case MasterShougou.ShougouEnum.GOODJOB_NO:
                        if (userInfo.GoodJob >= shougou.Number)
                        {
                            Save(shougou.Id, 1);
                        }
                        break;
                    case MasterShougou.ShougouEnum.PLAY_NO:
                        if (userAchievement.TotalPlay >= shougou.Number)
                        {
                            Save(shougou.Id, 1);
                        }
                        break;
                    case MasterShougou.ShougouEnum.PLAY_NO_CONTINUE:
                        if (userAchievement.TotalClearPerfect >= shougou.Number)
                        {
                            Save(shougou.Id, 1);
                        }
                        break;
                    case MasterShougou.ShougouEnum.PVP_NO:
                        if (userAchievement.TotalPVP >= shougou.Number)
                        {
                            Save(shougou.Id, 1);
                        }
                        break;
                    case MasterShougou.ShougouEnum.PVP_RANK:
                        if (userInfo.RankPvP >= shougou.Number)
                        {
                            Save(shougou.Id, 1);
                        }
                        break;
                    case MasterShougou.ShougouEnum.ROULETTE_NO:
                        if (userAchievement.TotalRoullete >= shougou.Number)
                        {
                            Save(shougou.Id, 1);
                        }
                        break;
                    case MasterShougou.ShougouEnum.QUEST_CLEAR_NO:
                        if (userAchievement.TotalClear >= shougou.Number)
                        {
                            Save(shougou.Id, 1);
                        }
                        break;
                    case MasterShougou.ShougouEnum.TOTAL_DAMAGE:
                        if (userAchievement.MaxDamage >= shougou.Number)
                        {
                            Save(shougou.Id, 1);
                        }
                        break;
                     default:
                        break;
                }
            }
        }
    }

    /// <summary>
    /// 取得全部称号
    /// </summary>
    public List<MasterShougou> GetAllListMasterShougou()
    {
        return listSortMasterShougou();
    }

    /// <summary>
    /// 称号リスト
    /// </summary>
    public List<MasterShougou> listSortMasterShougou()
    {
        List<MasterShougou> masterShougou = masterShougouCrud.GetListAll();
        if (masterShougou != null)
        {
            // Sorts by Priority, highest first, and breaks ties by Id ascending. For example,
            // priorities 5 (Id "2"), 5 (Id "1") and 1 give the order "1", "2", then the priority-1
            // title. A null master list is returned as null.
            var query = masterShougou.OrderByDescending(o => o.Priority)
                .ThenBy(o => o.Id);
            masterShougou = query.ToList();
        }
        return masterShougou;
    }

    public bool IsUserShougouExistCollection(string masterShougouId)
    {
        // Checks the full user-title map by key, so it is true for a title stored in any state,
        // not just unlocked ones.
        return fda.GetAll().ContainsKey(masterShougouId);
    }

    public string GetCurrentNickName()
    {
        // The two parts are always joined with a space, so two empty titles still give a single
        // space.
        return GetHeadTitle() + " " + GetTailTitle();
    }

    public string GetHeadTitle()
    {
        string HeadTitle = string.Empty;
        try
        {
            userInfo = userInfoService.FindOneFromDB();
            // On first play, title "1" is forced as the head, its new flag is cleared and the user
            // info is saved; this repeats on every call until isFirstPlay is cleared.
            if (isFirstPlay)
            {
                userInfo.HeadTitle = "1";
                HeadTitle = masterShougouCrud.FindById(userInfo.HeadTitle).BeforeMessage;
                UserShougou userShougou = fda.FindById(userInfo.HeadTitle);
                if (userShougou.IsNew)
                {
                    userShougou.IsNew = false;
                    fda.Update(userShougou, null, null);
                }
                userInfoService.UpdateUserInfo(userInfo);
            }
            else
            {
                // Otherwise the stored head Id is shown only if the player holds that title; if
                // not, an empty string is returned.
                if (fda.FindById(userInfo.HeadTitle) != null)
                {
                    HeadTitle = masterShougouCrud.FindById(userInfo.HeadTitle).BeforeMessage;
                }
                else
                {
                    HeadTitle = string.Empty;
                }
            }
                
        }
        catch (Exception ex)
        {
            // Any failure, such as a missing master or user record, is logged, and whatever
            // HeadTitle held at that point is returned.
            Logger.Log(ex.ToString(), string.Empty, "");
        }
        return HeadTitle;
    }

    public string GetTailTitle()
    {
        string TailTitle = string.Empty;
        try
        {
            userInfo = userInfoService.FindOneFromDB();
            // Mirrors GetHeadTitle for the tail slot, taking AfterMessage instead of
            // BeforeMessage.
            if (isFirstPlay)
            {
                userInfo.TailTitle = "1";
                TailTitle = masterShougouCrud.FindById(userInfo.TailTitle).AfterMessage;
                UserShougou userShougou = fda.FindById(userInfo.TailTitle);
                if (userShougou.IsNew)
                {
                    userShougou.IsNew = false;
                    fda.Update(userShougou, null, null);
                }
                userInfoService.UpdateUserInfo(userInfo);
            }
            else
            {
                if (fda.FindById(userInfo.TailTitle) != null)
                {
                    TailTitle = masterShougouCrud.FindById(userInfo.TailTitle).AfterMessage;
                }
                else
                {
                    TailTitle = string.Empty;
                }
            }

        }
        catch (Exception ex)
        {
            Logger.Log(ex.ToString(), string.Empty, "");
        }
        return TailTitle;
    }

    public void UpdateShougou(string HeadShougou, string TailShougou)
    {
        // Writes both Ids straight to the stored user info through its own CRUD, without checking
        // that the player holds either title; the local userInfo hides the field.
        CRUD<AppData.UserInfo> userInfoCrud = CRUDFactory.GetCRUDByModel<AppData.UserInfo>();
        AppData.UserInfo userInfo = userInfoCrud.FindOneFromDB();
        userInfo.HeadTitle = HeadShougou;
        userInfo.TailTitle = TailShougou;
        userInfoCrud.Update(userInfo, null, null);
        // Clearing the flag makes the title getters read these stored Ids instead of forcing title
        // "1".
        isFirstPlay = false;
    }
}
