/*
 * Stores UserLeaseReward records and converts one into gifts. SendGift levels up a copy of the
 * rented monster with the reward's RentalPoint, sends experience derived from the overflow as
 * gifts, and returns the gifts with the remaining experience. The constructor leaves fda unset, so
 * Init must run before any other method.
 */
using UnityEngine;
using System.Collections.Generic;
using System;
using BriteLix;

public class UserLeaseRewardService : DomainService<AppData.UserLeaseReward>, IService
{
  
    public UserLeaseRewardService()
    {
    }   
    public void Init()
    {
        fda = CRUDFactory.GetCRUDByModel<AppData.UserLeaseReward>();
    }

    public void UpdateUserLeaseReward(AppData.UserLeaseReward ob)
    {  
        if (ob != null) {
            fda.Update(ob);
        }  
    }

    public void DeleteUserLeaseReward(string UserLeaseRewardId, Action callBack = null)
    {
        fda.Delete(UserLeaseRewardId, callBack);
    }

    public List<AppData.UserLeaseReward> GetListAllUserLeaseReward()
    {
        return fda.GetListAll();
    }
      
    public RewardRental SendGift(AppData.UserLeaseReward userLeaseReward){
        if (userLeaseReward == null) {
            return null;
        }

        AppData.UserLease userLease = new AppData.UserLease();
        userLease.UserMonsterId = userLeaseReward.UserMonsterID;
        userLease.RewardList = new List<AppData.UserLease.Reward>();
        userLease.RewardList = userLeaseReward.RewardList;
        userLease.RentalPoint = userLeaseReward.RentalPoint;
       
        RewardRental rewardRental = new RewardRental();
        StrengthenBL strengthenBL = new StrengthenBL();
        AppData.UserMonster userMonster = SF.Get<MonsterService>
            ().GetUserMonsterById(userLease.UserMonsterId);
       
        // The level-up runs on the MemberClone result with an emptied UnlockSkillList, not on the
        // monster returned by MonsterService.
        var userMonsterCopy = (AppData.UserMonster)userMonster.MemberClone(); 
        userMonsterCopy.UnlockSkillList = new List<string>();
        var strengthenResult = strengthenBL.MonsterLevelUp(userMonsterCopy, userLease.RentalPoint, false);
       
        // The points absorbed by levelling are RentalPoint minus the overflow.
        long leftExp = userLease.RentalPoint - strengthenResult.OverExp;

        // The overflow is scaled by one tenth and capped at 2000. For example, OverExp 25,000
        // gives 2500, capped to 2000, and 12,345 gives 1234.5, which Math.Round's default to-even
        // rule makes 1234.
        int exp = (int)Math.Round(strengthenResult.OverExp / 10d);
        int expUp = exp >= 2000 ? 2000 : exp;
        UserGiftService userGiftService = new UserGiftService();
        List<AppData.UserGift> responseList = userGiftService.SendGift(userLease, expUp, true);// NV-1995: request=true
         
        rewardRental.UserGiftLst = responseList;
        rewardRental.EXP = leftExp;

        return rewardRental;
       
    }

    /// <summary>
    /// Returns false as soon as a stored reward has this Id, and true when none does or the list is
    /// null or empty.
    /// </summary>
    public bool ValidateRewardRental(string Id){
        bool valid = true;
        List<AppData.UserLeaseReward> userLeaseRewardLst =  GetListAllUserLeaseReward();
        if (userLeaseRewardLst != null && userLeaseRewardLst.Count > 0){
            for (int i = 0; i < userLeaseRewardLst.Count; i++){
                if (userLeaseRewardLst[i].Id == Id){
                    valid = false;
                    break;
                }
            }
        }   
        
        return valid;
    }

    public class RewardRental{
        public List<AppData.UserGift> UserGiftLst;
        public long EXP;
        public RewardRental(){}

    }
}
