/*
 * Holds one reward row's icon, name, quantity, skill master data and display flags, and exposes
 * itself for sorting through ISort.
 */
#region

using AppData;

#endregion

namespace UI
{
    public class RewardModelController : ISort
    {
        /// <summary>
        /// Quantity starts as null, while icon and name start empty.
        /// </summary>
        private string _rewardQuantity;
        private string _iconReward = string.Empty;
        private string _rewardName = string.Empty;

        /// <summary>
        /// The sort key is set by the caller; the class never fills it.
        /// </summary>
        public string SortKey
        {
            get;
            set;
        }

        /// <summary>
        /// Returns this same object, so sorting gets the row itself back.
        /// </summary>
        public object SortData
        {
            get { return this; }
        }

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

        public bool IsShowLine { get; set; }

        public bool IsSkillJewel { get; set; }
    }
}
