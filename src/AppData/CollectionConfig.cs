/*
 * Declares string ids for collection screen artwork: frames, backgrounds and progress images by
 * tier, badges, quantity icons, monster attribute images and stone images. Every property has a
 * private setter. Deserialize hands the inherited Config dictionary to ParseObject, which skips a
 * null dictionary.
 */
using System.Collections.Generic;
using MiniJSON;

namespace AppData
{
    public class CollectionConfig : MasterConfig, ConfigSerialzer
    {
        /// <summary>
        /// Frame ids for each tier, from none up to gold.
        /// </summary>
        public string NoneFrameId { get; private set; }

        public string BronzeFrameId { get; private set; }

        public string SilverFrameId { get; private set; }

        public string GoldFrameId { get; private set; }

        public string BronzeBgImageId { get; private set; }

        public string SilverBgImageId { get; private set; }

        public string GoldBgImageId { get; private set; }

        /// <summary>
        /// Progress image ids run bronze, then silver, then two completion states, normal and full.
        /// </summary>
        public string BronzeProgressImageId { get; private set; }

        public string SilverProgressImageId { get; private set; }

        public string NormalCompleteProgressImageId { get; private set; }

        public string FullCompleteProgressImageId { get; private set; }

        /// <summary>
        /// Badge ids for the limited, new and completion states.
        /// </summary>
        public string LimitBadgeId { get; private set; }

        public string NewBadgeId { get; private set; }

        public string CompleteBadgeId { get; private set; }

        public string NormalCompleteBadgeId { get; private set; }

        public string FullCompleteBadgeId { get; private set; }

        public string BronzeQuantityIcon { get; private set; }

        public string SilverQuantityIcon { get; private set; }

        public string GoldQuantityIcon { get; private set; }

        public string LimitMonsterDetail { get; private set; }

        public string NoneStoneImageId { get; private set; }

        /// <summary>
        /// One image id for each monster attribute, plus AttributeNoneImageId for a monster with no
        /// attribute.
        /// </summary>
        public string AttributeFireImageId { get; private set; }

        public string AttributeTreeImageId { get; private set; }

        public string AttributeWaterImageId { get; private set; }
        
        public string AttributeLightImageId { get; private set; }

        public string AttributeDarkImageId { get; private set; }

        public string AttributeNoneImageId { get; private set; }

        public string StatusProgressBg { get; private set; }

        public string NormalCompleteStatusBg { get; private set; }

        public string FullCompleteStatusBg { get; private set; }

        public string StoneImageId1 { get; private set; }

        public string StoneImageId2 { get; private set; }

        #region ConfigSerialzer members
        public void Deserialize()
        {
            ParseObject(Config);
        }

        private void ParseObject(Dictionary<string, object> data)
        {
            if (data != null)
            {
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
