/*
 * Display models for pass bonus rows: RewardPassBonus is one day's row with a coloured day label
 * and its icons, and RewardPassBonusIcon is one icon with a formatted quantity.
 */
using Foundation.Databinding;
using Foundation.Databinding.View;
using UnityEngine;
using AppData;

namespace UI
{
    public class RewardPassBonus
    {
        public System.Collections.Generic.List<RewardPassBonusIcon> ListRewardIcon = new System.Collections.Generic.List<RewardPassBonusIcon>();
        public RewardPassBonus(string _day, System.Collections.Generic.List<RewardPassBonusIcon> _reward1,bool _isGotReward = false)
        {
            // Copies the given icons into this row's own list, so later adds or removes on the
            // caller's list do not reach it.
            ListRewardIcon.AddRange(_reward1);
            IsGotReward = _isGotReward;
            // An unreceived day gets a white colour tag and a received day a grey one, placed
            // before the formatted day text.
            if (!IsGotReward)
            {
                DayGetReward = "<#FFFFFFFF>" + string.Format(GameDefine.GOT_REWARD_PASS_BONUS, _day);
            }
            else
            {
                DayGetReward = "<#898989FF>" + string.Format(GameDefine.GOT_REWARD_PASS_BONUS, _day);
            }
        }

        public bool IsGotReward { get; set; }
        public string DayGetReward { get; set; }
    }

    public class RewardPassBonusIcon
    {
        public RewardPassBonusIcon(string _image, int _numReward, bool _isSkill = false, AppData.MasterSkill _skillJewel = null, bool _isGotReward = false, bool _isShowTextSample = false)
        {
            Image = _image;
            // A count of 1 or less shows no quantity, while 3 becomes x3. A colour tag is then
            // prefixed either way: white when not yet received, grey when received.
            if (_numReward > 1)
            {
                NumReward = "x" + _numReward;
            }
            else
            {
                NumReward = string.Empty;
            }
            IsSkill = _isSkill;
            // The skill is kept only for skill icons; otherwise SkillJewel stays null.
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
            IsShowTextSample = _isShowTextSample;
        }
        public string Image { get; set; }
        public string NumReward { get; set; }
        public bool IsSkill { get; set; }
        public MasterSkill SkillJewel { get; set; }
        public bool IsGotReward { get; set; }
        public bool IsShowTextSample { get; set; }
    }
}
