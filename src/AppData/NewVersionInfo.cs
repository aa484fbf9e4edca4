/*
 * Holds a new-version notice read from a parsed JSON dictionary: ParseObject fills all six fields
 * and the properties only read them back. The constructor sets nothing, so before ParseObject runs
 * the string properties are null and IsForceUpdate is false. No property has a setter, so
 * ParseObject is the only way to change the values.
 */
using System.Collections.Generic;

namespace AppData
{
    public class NewVersionInfo
    {
        private string _title;
        private string _message;
        private string _url;
        private bool _isForceUpdate;
        private string _detailButton;
        private string _detailUrl;

        public NewVersionInfo(){}

        #region properties
        public string Title
        {
            get
            {
                return _title;
            }
        }

        public string Message
        {
            get
            {
                return _message;
            }
        }

        public string Url
        {
            get
            {
                return _url;
            }
        }

        public bool IsForceUpdate
        {
            get
            {
                return _isForceUpdate;
            }
        }

        public string DetailButton
        {
            get
            {
                return _detailButton;
            }
        }

        public string DetailUrl
        {
            get
            {
                return _detailUrl;
            }
        }

        #endregion

        /// <summary>
        /// Each key is read with a fallback of an empty string or false, passed to JsonParser for
        /// when the key gives no value. Calling this again overwrites all six fields.
        /// </summary>
        public void ParseObject(Dictionary<string, object> data)
        {
            _title = JsonParser.GetString(data, "title", string.Empty);
            _message = JsonParser.GetString(data, "message", string.Empty);
            // Url is filled from the "action" key, and DetailUrl below from "detail_link".
            _url = JsonParser.GetString(data, "action", string.Empty);
            _detailButton = JsonParser.GetString(data, "detail_button", string.Empty);
            _detailUrl = JsonParser.GetString(data, "detail_link", string.Empty);
            _isForceUpdate = JsonParser.GetBool(data, "is_force_update", false);
        }
    }
}
