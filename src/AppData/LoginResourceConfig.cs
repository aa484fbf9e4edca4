/*
 * Loads login popup settings from the inherited Config dictionary through Deserialize: a day
 * count, three popup image ids and a page id.
 */
using System.Collections.Generic;
using MiniJSON;

namespace AppData
{
    public class LoginResourceConfig : MasterConfig, ConfigSerialzer
    {
        /// <summary>
        /// START AFTER N DAY
        /// </summary>
        public int StartAfterNDay { get; private set; }

        /// <summary>
        /// ID POPUP A IMG
        /// </summary>
        public string PopupAImageId { get; private set; }

        /// <summary>
        /// PAGE ID
        /// </summary>
        public string PageId { get; private set; }

        /// <summary>
        /// ID POPUP B IMG
        /// </summary>
        public string PopupBImageId { get; private set; }

        /// <summary>
        /// ID POPUP C IMG
        /// </summary>
        public string PopupCImageId { get; private set; }


        #region ConfigSerialzer members
        public void Deserialize()
        {
            ParseObject(Config);
        }

        /// <summary>
        /// A null dictionary leaves StartAfterNDay at 0, not 6, because the fallback is applied
        /// only inside this branch.
        /// </summary>
        private void ParseObject(Dictionary<string, object> data)
        {
            if (data != null)
            {
                // StartAfterNDay is the only number here and falls back to 6; the ids fall back to
                // string.Empty.
                this.StartAfterNDay = JsonParser.GetInt(data, "start_after_n_day", 6);
                this.PopupAImageId = JsonParser.GetString(data, "popup_a_image_id", string.Empty);
                this.PageId = JsonParser.GetString(data, "page_id", string.Empty);
                this.PopupBImageId = JsonParser.GetString(data, "popup_b_image_id", string.Empty);
                this.PopupCImageId = JsonParser.GetString(data, "popup_c_image_id", string.Empty);
            }
        }
        #endregion

        public void ResetRef()
        {
        }
    }
}
