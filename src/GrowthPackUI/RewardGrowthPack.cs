/*
 * Display models for one growth pack reward tier and its icons, built by the growth pack detail
 * dialog. Each carries a got flag and preformatted rich-text strings whose colour tag depends on
 * that flag.
 */
using AppData;
using System.Collections.Generic;

namespace GrowthPackUI
{
    public class RewardGrowthPack
    {
        public List<RewardGrowthPackIcon> ListRewardIcon = new List<RewardGrowthPackIcon>();

        /// <summary>
        /// Copies the tier's got flag onto every icon. This changes only the flag; the colour tag
        /// already in each icon's NumReward was set from the icon's own flag.
        /// </summary>
        public RewardGrowthPack(int _rank, List<RewardGrowthPackIcon> _reward, bool _isGotReward = false)
        {
            for (var i = 0; i < _reward.Count; i++)
            {
                _reward[i].IsGotReward = _isGotReward;
            }

            Rank = _rank;

            ListRewardIcon.AddRange(_reward);

            IsGotReward = _isGotReward;

            if (!IsGotReward)
            {
                // Rank text is formatted with the rank and prefixed with one colour tag for tiers
                // still to get and another for tiers already got.
                RankGetReward = "<#FFFFFFFF>" + string.Format(GameDefine.GROWTH_PACK_RANK_GOT_REWARD, _rank);
            }
            else
            {
                RankGetReward = "<#898989FF>" + string.Format(GameDefine.GROWTH_PACK_RANK_GOT_REWARD, _rank);
            }
        }

        public bool IsGotReward { get; set; }

        public string RankGetReward { get; set; }

        public int Rank { get; set; }
    }

    public class RewardGrowthPackIcon
    {
        /// <summary>
        /// NumReward becomes "x" + count + unit (50 with unit U gives x50U), or stays empty for
        /// counts of zero or below; SkillJewel is kept only when _isSkill is true.
        /// </summary>
        public RewardGrowthPackIcon(string _image, int _numReward, string _unit, bool _isSkill, MasterSkill _skillJewel, bool _isGotReward = false)
        {
            Image = _image;

            if (_numReward > 0)
            {
                NumReward = "x" + _numReward + _unit;
            }
            else
            {
                NumReward = string.Empty;
            }

            IsSkill = _isSkill;

            if (IsSkill)
            {
                SkillJewel = _skillJewel;
            }

            IsGotReward = _isGotReward;

            if (!IsGotReward)
            {
                NumReward = "<#FFFFFFFF>" + NumReward;
            }
            else
            {
                NumReward = "<#898989FF>" + NumReward;
            }
        }

        public string Image { get; set; }

        public string NumReward { get; set; }

        public bool IsSkill { get; set; }

        public MasterSkill SkillJewel { get; set; }

        public bool IsGotReward { get; set; }
    }
}
