using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using AppData;

public partial class StageService
{
    /// <summary>
    /// Rewards from a stage clear, computed by ClearStage and applied by ReceiveReward.
    /// </summary>
    public class ClearStageResult
    {
        public ClearStageResult()
        {
            MultiReward = new List<CommonObj.Reward>();
            DropRewardList = new List<CommonObj.Reward>();
            RentalRewardList = new List<UserRental.RentalReward>();
            HostBonusRewardList = new List<CommonObj.Reward>();
            KillerReward = new List<CommonObj.Reward>();
            FirstMeetDict = new Dictionary<string, KeyValuePair<int, int>>();
        }

        public List<string> UserList { get; set; }

        public int GainUserExp { get; set; }

        public int ObtainGold { get; set; }
        public int ObtainFriendPoint { get; set; }

        /// <summary>
        /// Total exp for monster leader
        /// </summary>
        public int GainWaveExp { get; set; }

        public int PassiveBonusGold { get; set; }

        public int PassiveBonusUserExp { get; set; }

        public int PassiveBonusWaveExp { get; set; }

        public int CampaignBonusGold { get; set; }

        public int CampaignBonusUserExp { get; set; }

        public int CampaignBonusWaveExp { get; set; }

        public UserArea UserAreaInfo { get; set; }

        public UserStage UserStageInfo { get; set; }

        /// <summary>
        /// Reward for first clear area
        /// </summary>
        public CommonObj.Reward FirstClearAreaReward { get; set; }

        /// <summary>
        /// Reward for first clear stage
        /// </summary>
        public CommonObj.Reward FirstClearReward { get; set; }

        /// <summary>
        /// Reward stay open
        /// </summary>
        public CommonObj.Reward BonusReward { get; set; }

        /// <summary>
        /// Reward for reaching helper point targets
        /// </summary>
        public List<CommonObj.Reward> SupportReward { get; set; }

        /// <summary>
        /// Reward multi battle
        /// </summary>
        public List<CommonObj.Reward> MultiReward { get; set; }

        /// <summary>
        /// Reward random monster die in battle
        /// </summary>
        public List<CommonObj.Reward> KillerReward { get; set; }

        /// <summary>
        /// Reward when clear stage perfectly
        /// </summary>
        public CommonObj.Reward PerfectReward { get; set; }

        /// <summary>
        /// Player can receive perfect reward if !IsContinue && !IsDieAllMonster
        /// </summary>
        public bool IsReceivePerfectReward
        {
            get
            {
                // The perfect reward is lost when the player continued or lost every owned
                // monster.
                return !IsContinue && !IsDieAllMonster;
            }
        }

        /// <summary>
        /// Reward drop boss
        /// </summary>
        public List<CommonObj.Reward> DropRewardList { get; set; }

        /// <summary>
        /// Drop reward has been receive
        /// </summary>
        public bool IsReceiveDropReward { get; set; }

        /// <summary>
        /// Reward for helper monster and host monster
        /// </summary>
        public List<UserRental.RentalReward> RentalRewardList { get; set; }

        /// <summary>
        /// Reward for host monster
        /// </summary>
        public List<CommonObj.Reward> HostBonusRewardList { get; set; }

        /// <summary>
        /// Monster effort value
        /// </summary>
        public AppData.MasterStage.MonsterValue EffortValue { get; set; }

        public List<Battle.Character> MonsterList { get; set; }

        public bool IsFirstClear { get; set; }

        /// <summary>
        /// Is stage play solo or multi
        /// </summary>
        public bool IsMulti { get; set; }

        /// <summary>
        /// String client id
        /// num Diamond num firstMeetCount
        /// </summary>
        public Dictionary<string, KeyValuePair<int,int>> FirstMeetDict { get; set; }

        /// <summary>
        /// Is stage clear by continue
        /// </summary>
        public bool IsContinue { get; set; }

        /// <summary>
        /// Is all the friend monster in team die
        /// </summary>
        public bool IsDieAllMonster { get; set; }

        /// <summary>
        /// Helper point receive after clear a multi quest
        /// </summary>
        public int AddHelperPoint { get; set; }

        /// <summary>
        /// Helper point has been reset after reaching the last support reward target
        /// </summary>
        public bool ResetHelperPoint { get; set; }

        public Battle.Battle Battle { get; set; }

        /// <summary>
        /// Apply newbie bonus rate
        /// </summary>
        public bool IsNewbieBonus { get; set; }
        /// <summary>
        /// Convert all value to dictionary
        /// </summary>
        public Dictionary<string, object> ToDict()
        {
            Dictionary<string, object> dict = new Dictionary<string, object>();
            dict.Add("gain_user_exp", GainUserExp);
            dict.Add("gain_wave_exp", GainWaveExp);
            dict.Add("obtain_gold", ObtainGold);
            dict.Add("obtain_friend_point", ObtainFriendPoint);
            dict.Add("passive_bonus_gold", PassiveBonusGold);
            dict.Add("passive_bonus_user_exp", PassiveBonusUserExp);
            dict.Add("passive_bonus_wave_exp", PassiveBonusWaveExp);
            dict.Add("campaign_bonus_gold", CampaignBonusGold);
            dict.Add("campaign_bonus_user_exp", CampaignBonusUserExp);
            dict.Add("campaign_bonus_wave_exp", CampaignBonusWaveExp);

            dict.Add("helper_point", AddHelperPoint);

            if (FirstClearAreaReward != null)
            {
                dict.Add("first_clear_area_reward_obj", FirstClearAreaReward.ToDict());
            }

            if (BonusReward != null)
            {
                dict.Add("bonus_reward", BonusReward.ToDict());
            }

            if (PerfectReward != null)
            {
                dict.Add("perfect_reward", PerfectReward.ToDict());
                dict.Add("is_receive_perfect_reward", IsReceivePerfectReward);
            }

            if (FirstClearReward != null && UserStageInfo != null)
            {
                dict.Add("first_clear_reward", FirstClearReward.ToDict());
                dict.Add("first_clear_type", UserStageInfo.MasterStage.FirstClearRewardType.ToString()); 
            }

            if (SupportReward != null)
            {
                dict.Add("support_reward", SupportReward.ConvertAll<Dictionary<string, object>>(s => s.ToDict()));
            }

            dict.Add("multi_reward", MultiReward.ConvertAll(s => s.ToDict()));
            dict.Add("killer_reward", KillerReward.ConvertAll(s => s.ToDict()));
            dict.Add("drop_reward_list", DropRewardList.ConvertAll(s => s.ToDict()));
            dict.Add("is_receive_drop_reward", IsReceiveDropReward);
            dict.Add("host_bonus_reward_list", HostBonusRewardList.ConvertAll(s => s.ToDict()));
            dict.Add("rental_reward_list", RentalRewardList.ConvertAll(s => s.ToDict()));

            return dict;
        }

        public FirstClearRewardType FirstClearRewardType
        {
            get
            {
                if (UserStageInfo != null)
                    return UserStageInfo.MasterStage.FirstClearRewardType;
                return FirstClearRewardType.NONE;
            }
        }

        /// <summary>
        /// In single play the first entry of UserList is treated as the helper. UserList must
        /// already be set.
        /// </summary>
        public String HelperId
        {
            get
            {
                var helperId = String.Empty;
                if (!IsMulti)
                {
                    helperId = UserList.FirstOrDefault();
                }

                return helperId;
            }
        }

        /// <summary>
        /// The newbie bonus scales the whole sum by BonusGoldUser percent. For example, 1000 at 150
        /// gives 1500.
        /// </summary>
        public int TotalGold
        {
            get
            {
                if (IsNewbieBonus)
                {
                    var setting = CRUDFactory.GetCRUDByModel<AppData.MasterAppSetting>().FindOne();
                    if (setting != null)
                    {
                        return (int)((this.ObtainGold + PassiveBonusGold + CampaignBonusGold) * (setting.BonusGoldUser / 100.0f));
                    }
                }
                return this.ObtainGold + PassiveBonusGold + CampaignBonusGold;
            }
        }

        /// <summary>
        /// Same newbie scaling as TotalGold, but by BonusExpUser percent.
        /// </summary>
        public int TotalUserExp
        {
            get
            {
                if (IsNewbieBonus)
                {
                    var setting = CRUDFactory.GetCRUDByModel<AppData.MasterAppSetting>().FindOne();
                    if (setting != null)
                    {
                        return (int)((this.GainUserExp + PassiveBonusUserExp + CampaignBonusUserExp) * (setting.BonusExpUser / 100.0f));
                    }
                }
                return this.GainUserExp + PassiveBonusUserExp + CampaignBonusUserExp;
            }
        }

        public int TotalWaveExp
        {
            get
            {
                return this.GainWaveExp + PassiveBonusWaveExp + CampaignBonusWaveExp;
            }
        }

    }
}
