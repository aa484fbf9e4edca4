/*
 * Holds the values for one arena point reward row: icon, name, quantity, skill master data and
 * state flags.
 */
#region

using Gameprotobuf;
using AppData;

#endregion

namespace UI
{
    public class RewardArenaPointController
    {
        /// <summary>
        /// Unlike icon and name, the quantity starts as null.
        /// </summary>
        private string _rewardQuantity;
        private string _iconReward = string.Empty;
        private string _rewardName = string.Empty;

        public string IconReward
        {
            set { _iconReward = value; }
            get { return _iconReward; }
        }

        public string RewardName
        {
            get { return _rewardName; }

            set { _rewardName = value; }
        }

        public string RewardQuantity
        {
            get { return _rewardQuantity; }

            set { _rewardQuantity = value; }
        }

        public MasterSkill MasterData { get; set; }

        public bool IsSkillJewel { get; set; }

        /// <summary>
        /// Plain flags set by callers; this class reads none of them.
        /// </summary>
        public bool IsCurrentReward { get; set; }

        public bool IsReceiveReward { get; set; }
    }
}
