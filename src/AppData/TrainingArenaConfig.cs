/*
 * Loads training arena settings from the inherited Config dictionary through Deserialize: rank
 * conditions for random matching and for completing training, a win reward id, sound ids for
 * opening, two intro popup images and two tutorial flags.
 */
using System.Collections.Generic;
using MiniJSON;
using static CommonObj;

namespace AppData
{
    /// <summary>
    /// Every property has a private setter, so ParseObject is the only code that writes them.
    /// </summary>
    public class TrainingArenaConfig : MasterConfig, ConfigSerialzer
    {
        /// <summary>
        /// Rank required to challenge Training Arena
        /// </summary>
        public int RandomMatchingCondition { get; private set; }

        /// <summary>
        /// Condition with complete training challenge mission.
        /// </summary>
        public int CompleteTrainingCondition { get; private set; }

        public string WinRewardId { get; private set; }

        public string BgSoundTrainingOpenId { get; private set; }

        public string BgSoundEffectTrainingOpenEndId { get; private set; }

        public string PopupIntroImageId1 { get; private set; }

        public string PopupIntroImageId2 { get; private set; }

        /// <summary>
        /// チュートリアル「Conditinal」
        /// </summary>
        public bool G901_0104_01 { get; private set; }

        /// <summary>
        /// チュートリアル「Conditinal」
        /// </summary>
        public bool G901_0303_01 { get; private set; }
        #region ConfigSerialzer members
        public void Deserialize()
        {
            ParseObject(Config);
        }

        private void ParseObject(Dictionary<string, object> data)
        {
            if (data != null)
            {
                // The rank thresholds fall back to 10 and 20; a null Config leaves both at 0.
                this.RandomMatchingCondition = JsonParser.GetInt(data, "random_matching_condition", 10);
                this.CompleteTrainingCondition = JsonParser.GetInt(data, "complete_training_condition", 20);
                this.WinRewardId = JsonParser.GetString(data, "win_reward_id", string.Empty);
                this.BgSoundTrainingOpenId = JsonParser.GetString(data, "bg_sound_training_open_id", string.Empty);
                this.BgSoundEffectTrainingOpenEndId = JsonParser.GetString(data, "bg_sound_effect_training_open_end_id", string.Empty);
                this.PopupIntroImageId1 = JsonParser.GetString(data, "popup_intro_image_id_1", string.Empty);
                this.PopupIntroImageId2 = JsonParser.GetString(data, "popup_intro_image_id_2", string.Empty);
                // These two keys are spelled exactly like the property names, unlike the
                // snake_case keys above. They fall back to true, but stay false if parsing never
                // happens.
                this.G901_0104_01 = JsonParser.GetBool(data, "G901_0104_01", true);
                this.G901_0303_01 = JsonParser.GetBool(data, "G901_0303_01", true);
            }
        }
        #endregion

        /// <summary>
        /// Has an empty body, so calling it has no effect.
        /// </summary>
        public void ResetRef()
        {
        }
    }
}
