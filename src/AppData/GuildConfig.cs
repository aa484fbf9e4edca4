using System.Collections.Generic;
using MiniJSON;
using static CommonObj;

namespace AppData
{
    using Item = CommonObj.Item;
    /// <summary>
    /// Guild settings. The setters are public, so other code can overwrite these values after
    /// Deserialize has run.
    /// </summary>
    public class GuildConfig : MasterConfig, ConfigSerialzer
    {

        /// <summary>
        /// Condition with GoodJob mission.
        /// </summary>
        /// <value><c>GoodJobCondition</c> property.</value>
        public int GoodJobCondition { get; set; }

        /// <summary>
        /// Condition with Gold mission.
        /// </summary>
        /// <value><c>GoldCondition</c> property.</value>
        public int GoldCondition { get; set; }

        /// <summary>
        /// Gets or sets the maximum guild member.
        /// </summary>
        /// <value>The maximum guild member.</value>
        public int MaxGuildMember { get; set; }

        /// <summary>
        /// Gets or sets the maximum guild newbie member.
        /// </summary>
        /// <value>The maximum guild newbie member.</value>
        public int MaxGuildNewbieMember { get; set; }

        public int MaxSubMain { get; set; }

        public int DiamondChangeGuildName { get; set; }

        public int DiamondChangeGuildMark { get; set; }

        public int ApplyGuildConcurrentNum { get; set; }

        public int AutoCancelApplyDay { get; set; }

        public int LimitWaitApproveDay { get; set; }

        /// <summary>
        /// Content for News when create Newbie
        /// </summary>
        public string NewbieNews { get; set; }

        /// <summary>
        /// Content for Description when create Newbie
        /// </summary>
        public string NewbieDescription { get; set; }

        /// <summary>
        /// Condition join Newbie
        /// </summary>
        public int NewbieRankCondition { get; set; }

        /// <summary>
        /// Banner lock guild
        /// </summary>
        public string LockGuildBannerId { get; set; }

        /// <summary>
        /// Banner unlock guild
        /// </summary>
        public string UnlockGuildBannerId { get; set; }

        /// <summary>
        /// Image create guild
        /// </summary>
        public string CreateGuildImageId { get; set; }

        /// <summary>
        /// CheckIn Reward List
        /// </summary>
        public List<RewardRange> CheckInRewardList { get; set; }

        /// <summary>
        /// Default Mark Guild
        /// </summary>
        public string DefaultGuildMarkId { get; set; }

        /// <summary>
        /// List item guild mark
        /// </summary>
        public List<Item> ListGuildMark { get; set; }

        /// <summary>
        /// Image create guild
        /// </summary>
        public string CreateGuildAvailableImageId { get; set; }

        /// <summary>
        /// Time join another Guild
        /// </summary>
        public int NewbieForceLeaveGuild { get; set; }

        /// <summary>
        /// Notify rank list
        /// </summary>
        public List<Item> NotifyRankList { get; set; }

        /// <summary>
        /// Notify resource id
        /// </summary>
        public string GuildChatNotifyResourceId { get; set; }

        /// <summary>
        /// Notify resource list
        /// </summary>
        public List<NotifyResource> GuildChatNotifyResourceList { get; set; }

        /// <summary>
        /// Notify resource id
        /// </summary>
        public string AdminCommentNotifyResourceId { get; set; }

        #region ConfigSerialzer members
        /// <summary>
        /// Reads the inherited Config dictionary. When it is null, the properties keep their
        /// previous values, which start as 0 and null.
        /// </summary>
        public void Deserialize()
        {
            ParseObject(Config);
        }

        /// <summary>
        /// The defaults apply only to missing keys. For example, a config without
        /// "max_guild_member" gives a limit of 30, and a config without "gold_condition" gives
        /// 1000000.
        /// </summary>
        private void ParseObject(Dictionary<string, object> data)
        {
            if (data != null)
            {
                this.GoodJobCondition = JsonParser.GetInt(data, "good_job_condition", 1000);
                this.GoldCondition = JsonParser.GetInt(data, "gold_condition", 1000000);
                this.MaxGuildMember = JsonParser.GetInt(data, "max_guild_member", 30);
                this.MaxGuildNewbieMember = JsonParser.GetInt(data, "max_guild_newbie_member", 30);
                this.MaxSubMain = JsonParser.GetInt(data, "max_sub_main", 3);
                this.DiamondChangeGuildName = JsonParser.GetInt(data, "diamond_change_guild_name", 5);
                this.DiamondChangeGuildMark = JsonParser.GetInt(data, "diamond_change_guild_mark", 5);
                this.ApplyGuildConcurrentNum = JsonParser.GetInt(data, "apply_guild_concurrent_num", 10);
                this.AutoCancelApplyDay = JsonParser.GetInt(data, "auto_cancel_apply_day", 7);
                this.LimitWaitApproveDay = JsonParser.GetInt(data, "limit_wait_approve_day", 10);
                this.NewbieNews = JsonParser.GetString(data, "newbie_news", string.Empty);
                this.NewbieDescription = JsonParser.GetString(data, "newbie_description", string.Empty);
                this.LockGuildBannerId = JsonParser.GetString(data, "lock_guild_banner_id", string.Empty);
                this.UnlockGuildBannerId = JsonParser.GetString(data, "unlock_guild_banner_id", string.Empty);
                this.CreateGuildImageId = JsonParser.GetString(data, "create_guild_image_id", string.Empty);
                // The list properties become null when their key is missing.
                this.CheckInRewardList = RewardRange.ParseList(JsonParser.GetListDict(data, "checkin_reward_list", null));
                this.DefaultGuildMarkId = JsonParser.GetString(data, "default_guild_mark_id", string.Empty);
                this.ListGuildMark = Item.ParseList(JsonParser.GetListDict(data, "list_guild_mark", null));
                this.CreateGuildAvailableImageId = JsonParser.GetString(data, "create_guild_available_image_id", string.Empty);
                // The key ends in "_day" but the property name does not. The default is 2.
                this.NewbieForceLeaveGuild = JsonParser.GetInt(data, "newbie_force_leave_guild_day", 2);
                // NewbieRankCondition reads the key "newbie_rank", which does not match the
                // property name. The default is rank 50.
                this.NewbieRankCondition = JsonParser.GetInt(data, "newbie_rank", 50);
                this.NotifyRankList = Item.ParseList(JsonParser.GetListDict(data, "notify_rank_list", null));
                this.GuildChatNotifyResourceId = JsonParser.GetString(data, "guild_chat_notify_resource_id", string.Empty);
                this.GuildChatNotifyResourceList= NotifyResource.ParseList(JsonParser.GetListDict(data, "guild_chat_notify_resource_list", null));
                this.AdminCommentNotifyResourceId = JsonParser.GetString(data, "admin_comment_notify_resource_id", string.Empty);
            }
        }
        #endregion

        public void ResetRef()
        {
        }
    }
}
