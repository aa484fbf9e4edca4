/*
 * Records one diamond purchase receipt: its package, status, receipt text, raw store JSON, payload
 * and server verification time, kept in local storage only. Properties have internal setters, and
 * ParseObject reads back the same keys that ToDict writes. IsDone and IsFinished group the status
 * values into two end states, and the second also counts the coin-added state.
 */
namespace AppData
{
    using System;
    using System.Collections.Generic;

    public class UserDiamondReceipt : BaseModel, JsonSerializer, UserModel
    {
        public UserDiamondReceipt()
        {
        }

        public string DiamonPackageId { get; internal set; }

        public UserDiamondReceiptStatus Status { get; internal set; }

        public string Receipt { get; internal set; }

        public long ServerVerifyTime { get; internal set; }

        /// <summary>
        /// Returns Payload; there is no separate purchase id field.
        /// </summary>
        public string IdOfPurchase
        {
            get
            {
                return this.Payload;
            }
        }

        public string OriginalJson { get; internal set; }

        public string Payload { get; internal set; }

        public string GetId() { return this.Id; }

        public override StorageTypeEnum StorageType()
        {
            return StorageTypeEnum.LocalOnly;
        }

        #region Serializable
        public string Serialize() { return MiniJSON.Json.Serialize(this.ToDict()); }

        public Dictionary<string, object> ToDict()
        {
            var result = GetDefaultDict();
            result.Add("id", this.Id);
            result.Add("diamon_package_id", this.DiamonPackageId);
            result.Add("status", this.Status);
            result.Add("receipt", this.Receipt);
            // ServerVerifyTime is stored under verify_success_time and OriginalJson under
            // origin_json, and ParseObject uses the same keys.
            result.Add("verify_success_time", this.ServerVerifyTime);
            result.Add("origin_json", this.OriginalJson);
            result.Add("payload", this.Payload);
            return result;
        }
        public void Deserialize(Dictionary<string, object> dict)
        {
            ParseObject(dict);
        }

        public void Deserialize(string json)
        {
            var data = MiniJSON.Json.Deserialize(json) as Dictionary<string, object>;
            if (data != null)
                ParseObject(data);
        }
        #endregion

        private void ParseObject(Dictionary<string, object> data)
        {
            if(data != null)
            {
                this.ParseDefaultData(data);  
                this.Id = JsonParser.GetString(data, "id", string.Empty);  
                this.DiamonPackageId = JsonParser.GetString(data, "diamon_package_id", string.Empty);
				// UserDiamondReceiptStatusNew is passed as the fallback status.
				this.Status = JsonParser.GetEnum(data, "status", UserDiamondReceiptStatus.UserDiamondReceiptStatusNew);
                this.Receipt = JsonParser.GetString(data, "receipt", string.Empty);
                this.ServerVerifyTime = JsonParser.GetLong(data, "verify_success_time", 0);
                this.OriginalJson = JsonParser.GetString(data, "origin_json", string.Empty);
                this.Payload = JsonParser.GetString(data, "payload", string.Empty);
            }
        }

        /// <summary>
        /// Counts Fail and Completed as done but not AddedCoin. A receipt whose coins were added
        /// but not yet completed is therefore still open here, though IsFinished treats it as
        /// finished.
        /// </summary>
        public bool IsDone()
        {
			return this.Status == UserDiamondReceiptStatus.UserDiamondReceiptStatusFail || this.Status == UserDiamondReceiptStatus.UserDiamondReceiptStatusCompleted;
        }

		public bool IsFinished()
		{
			return this.Status == UserDiamondReceiptStatus.UserDiamondReceiptStatusFail || this.Status == UserDiamondReceiptStatus.UserDiamondReceiptStatusAddedCoin || this.Status == UserDiamondReceiptStatus.UserDiamondReceiptStatusCompleted;
		}

        public void ResetRef ()
        {
            
        }
    }
}
