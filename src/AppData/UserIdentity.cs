/*
 * Stores a model name and a current id as strings alongside this record's Id, and converts them to
 * and from a JSON-style dictionary under the keys id, model_name and current_id.
 */
using System.Collections.Generic;
using MiniJSON;

namespace AppData {
    public class UserIdentity : BaseModel, JsonSerializer, UserModel {
        public UserIdentity() {
        }

		/// <summary>
		/// クラス名
		/// </summary>
		/// <value>The name of the model.</value>
		public string ModelName { get; internal set; }

		/// <summary>
		/// 現idの最大値
		/// </summary>
		/// <value>The current identifier.</value>
		public string CurrentId { get; internal set; }

        // CacheModel
        public string GetId() {
            return this.Id.ToString();
        }
        // JsonSerializer
        public string Serialize() {
            return Json.Serialize ( this.ToDict () );
        }
        // JsonSerializer
        public Dictionary<string, object> ToDict() {
            var dict = GetDefaultDict ();
            dict.Add ("id", this.Id);
            dict.Add("model_name", this.ModelName);
            dict.Add("current_id", this.CurrentId);
            return dict;
        }
        // JsonSerializer
        public void Deserialize(Dictionary<string, object> dict) {
            ParseObject ( dict );
        }
        // JsonSerializer
        public void Deserialize(string json) {
            // JSON whose top level is not an object gives null and is ignored, so the fields stay
            // unchanged.
            Dictionary<string, object> dict = Json.Deserialize ( json ) as Dictionary<string, object>;
            if ( null != dict ) {
                ParseObject ( dict );
            }
        }
        /// <summary>
        /// Inside this class, only this method assigns ModelName and CurrentId, and their internal
        /// setters keep code outside the assembly from changing them. A missing key gives an empty
        /// string.
        /// </summary>
        void ParseObject(Dictionary<string, object> data) {
            if ( null != data ) {
                this.Id =  JsonParser.GetString( data, "id" ,string.Empty);
				this.ModelName =  JsonParser.GetString( data, "model_name" ,string.Empty);
				this.CurrentId =  JsonParser.GetString( data, "current_id" ,string.Empty);
            }
        }

        /// <summary>
        /// Does nothing in this class.
        /// </summary>
        public void ResetRef() {
        }
    }
}
