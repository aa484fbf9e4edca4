/*
 * Loads ten intro popup resource ids, IntroResource1 through IntroResource10, from the inherited
 * Config dictionary. Deserialize passes Config to ParseObject, which does nothing on null. Config
 * must therefore be set beforehand, or all ten ids stay null.
 */
using System.Collections.Generic;
using MiniJSON;

namespace AppData
{
    public class IntroGameConfig : MasterConfig, ConfigSerialzer
    {
        /// <summary>
        /// Popup 1
        /// </summary>
        public string IntroResource1 { get; private set; }

        /// <summary>
        /// Popup 2
        /// </summary>
        public string IntroResource2 { get; private set; }

        /// <summary>
        /// Popup 3
        /// </summary>
        public string IntroResource3 { get; private set; }

        /// <summary>
        /// Popup 4
        /// </summary>
        public string IntroResource4 { get; private set; }

        /// <summary>
        /// Popup 5
        /// </summary>
        public string IntroResource5 { get; private set; }

        /// <summary>
        /// Popup 6
        /// </summary>
        public string IntroResource6 { get; private set; }

        /// <summary>
        /// Popup 7
        /// </summary>
        public string IntroResource7 { get; private set; }

        /// <summary>
        /// Popup 8
        /// </summary>
        public string IntroResource8 { get; private set; }

        /// <summary>
        /// Popup 9
        /// </summary>
        public string IntroResource9 { get; private set; }

        /// <summary>
        /// Popup 10
        /// </summary>
        public string IntroResource10 { get; private set; }


        #region ConfigSerialzer members
        /// <summary>
        /// Parses again from the current Config each time it is called, replacing the earlier
        /// values.
        /// </summary>
        public void Deserialize()
        {
            ParseObject(Config);
        }

        /// <summary>
        /// Maps the key intro_resource_N to IntroResourceN for N from 1 to 10. Adding an eleventh
        /// popup needs both a new property and a new line here.
        /// </summary>
        private void ParseObject(Dictionary<string, object> data)
        {
            if (data != null)
            {
                // Once data is non-null, each missing key gives string.Empty, so an absent popup
                // shows up as an empty id rather than null. Only a null Config leaves the ids
                // null.
                this.IntroResource1 = JsonParser.GetString(data, "intro_resource_1", string.Empty);
                this.IntroResource2 = JsonParser.GetString(data, "intro_resource_2", string.Empty);
                this.IntroResource3 = JsonParser.GetString(data, "intro_resource_3", string.Empty);
                this.IntroResource4 = JsonParser.GetString(data, "intro_resource_4", string.Empty);
                this.IntroResource5 = JsonParser.GetString(data, "intro_resource_5", string.Empty);
                this.IntroResource6 = JsonParser.GetString(data, "intro_resource_6", string.Empty);
                this.IntroResource7 = JsonParser.GetString(data, "intro_resource_7", string.Empty);
                this.IntroResource8 = JsonParser.GetString(data, "intro_resource_8", string.Empty);
                this.IntroResource9 = JsonParser.GetString(data, "intro_resource_9", string.Empty);
                this.IntroResource10 = JsonParser.GetString(data, "intro_resource_10", string.Empty);
            }
        }
        #endregion

        /// <summary>
        /// Has an empty body; nothing is reset.
        /// </summary>
        public void ResetRef()
        {
        }
    }
}
