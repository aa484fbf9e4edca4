/*
 * Shows the guild check-in reward table. BeforeShow loads the reward ranges from GuildConfig and
 * wraps each in a GuildCheckInReward holding the icon, range title and description from the
 * matching master reward; OK returns result 0.
 */
using UnityEngine;
using System.Collections.Generic;
using Foundation.Databinding.Model;
using AppData;
using static CommonObj;
using System;

namespace GuildCheckIn
{
    public class GuildCheckInReward
    {
        /// <summary>
        /// When no master reward has this RewardId, Icon, Title and Descriptions all stay null.
        /// </summary>
        public GuildCheckInReward(RewardRange reward)
        {
            MasterGameReward master = SF.Get<Gamerewardservice>().FindById(reward.RewardId);
            if (master != null)
            {
                Icon = master.ImageId;
                Descriptions = master.Title;
                // A range of 1 to 5 gives "1～5" plus the title suffix; From equal to To, say 10,
                // gives "10" plus the suffix.
                if (reward.From != reward.To)
                {
                    Title = string.Format("{0}～{1}", reward.From, reward.To) + GameDefine.GUILD_CHECKED_REAWRD_TITLE;
                }
                else
                {
                    Title = reward.From.ToString() + GameDefine.GUILD_CHECKED_REAWRD_TITLE;
                }
                Descriptions = master.Title;
            }
        }

        public string Icon;
        public string Title;
        public string Descriptions;
    }
}

public class DialogGuildCheckInRewardViewModel : DialogContext
{    

    public ObservableCollection<GuildCheckIn.GuildCheckInReward> listRewards = new ObservableCollection<GuildCheckIn.GuildCheckInReward>();

    public override void BeforeShow()
    {
        base.BeforeShow();
        LoadData();
    }

    public void LoadData()
    {
        List<RewardRange> lstCheckInReward = GetCheckInRewardGuild();
        if (lstCheckInReward != null && lstCheckInReward.Count > 0)
        {
            // Rebuilt only when the count differs from the config list; an empty or missing config
            // list leaves the current entries as they are.
            if (listRewards == null || listRewards.Count != lstCheckInReward.Count)
            {
                if ( listRewards != null)
                {
                    listRewards.Clear();
                }
                for (int i = 0; i < lstCheckInReward.Count; i++)
                {
                    listRewards.Add(new GuildCheckIn.GuildCheckInReward(lstCheckInReward[i]));
                }
            }
        }
    }

    public void OnClickOK()
    {
        DialogCallBack(0);
    }

    /// <summary>
    /// Returns null when GuildConfig is absent.
    /// </summary>
    private List<RewardRange> GetCheckInRewardGuild()
    {
        List<RewardRange> list = null;
        GuildConfig config = SF.Get<MasterAppSettingService>().GetConfig<GuildConfig>();
        if (config != null)
        {
            list = config.CheckInRewardList;
        }
        return list;
    }
}
