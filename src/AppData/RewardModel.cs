/*
 * Describes a reward group by its id, icon name and legend flag, together with a collection of
 * items that each carry an icon, a name and an amount as strings. Items implement ISort, so a
 * sorter can order them by SortKey and get the item itself back as SortData.
 */
using UnityEngine;
using Foundation.Databinding.Model;

namespace AppData
{
    public class RewardModel 
	{
		/// <summary>
		/// The collection is created with the model, so it is not null unless this public field is
		/// reassigned.
		/// </summary>
		public ObservableCollection<RewardModelItem> ListRewardModelItem = new ObservableCollection<RewardModelItem> ();
        /// <summary>
        /// The id starts as "1" rather than empty, so a model whose ID is never assigned still has
        /// one.
        /// </summary>
        private string _id = "1";

        private string _iconName = string.Empty;

        private bool _isLegendReward = false;
        public bool IsLegendReward
        {
            get
            {
                return _isLegendReward;
            }
            set
            {
                _isLegendReward = value;
            }
        }

        public string IconName
        {
            get
            {
                return _iconName;
            }
            set
            {
                _iconName = value;
            }
        }

        public string ID
        {
            get
            {
                return _id;
            }
            set
            {
                _id = value;
            }
        }
	}//class
    public class RewardModelItem : ISort {
        public string SortKey {get;set;}
        
        /// <summary>
        /// Returns the item itself, so the sorted payload is this same object; SortKey is null
        /// until it is assigned.
        /// </summary>
        public object SortData {
            get {
                return this;
            }
        }
        
        private string _iconReward = string.Empty;

        private string _rewardName = string.Empty;

        private string _rewardNum = string.Empty;

        public string IconReward
        {
            get
            {
                return _iconReward;
            }
            set
            {
                _iconReward = value;
            }
        }

        public string RewardName
        {
            get
            {
                return _rewardName;
            }
            set
            {
                _rewardName = value;
            }
        }

        public string RewardNum
        {
            get
            {
                return _rewardNum;
            }
            set
            {
                _rewardNum = value;
            }
        }

    }
}//namespace
