/*
 * Records one batch of tickets the player received: the ticket id, quantity counts, day-based
 * receive and expiry values, and a stored expired flag. It serializes these to and from a
 * snake_case dictionary. IsTicketExpire works out expiry from the remaining count and the expiry
 * day, without reading the stored IsExpired flag.
 */
#region

using System.Collections.Generic;
using MiniJSON;
using UnityEngine;

#endregion

namespace AppData
{
    public class UserTicketHistory : BaseModel, JsonSerializer, UserModel
    {
        public UserTicketHistory()
        {
            // A new object gets a fresh GUID. Deserialize replaces it with the stored id, or with
            // an empty string if the key is missing.
            Id = GuidService.GetGUID();
        }

        public string TicketId { get; set; }
        public int Quantity { get; set; }
        public int DecreaseQuantity { get; set; }
        public int ReceiveDate { get; set; }
        public int ExpireDate { get; set; }
        public bool IsExpired { get; set; }

        public string GetId()
        {
            return Id;
        }

        public string Serialize()
        {
            return Json.Serialize(ToDict());
        }

        public Dictionary<string, object> ToDict()
        {
            var dict = GetDefaultDict();
            dict.Add("id", Id);
            dict.Add("ticket_id", TicketId);
            dict.Add("quantity", Quantity);
            dict.Add("decrease_quantity", DecreaseQuantity);
            dict.Add("receive_date", ReceiveDate);
            dict.Add("expire_date", ExpireDate);
            dict.Add("is_expired", IsExpired);
            return dict;
        }

        public void Deserialize(Dictionary<string, object> dict)
        {
            ParseObject(dict);
        }

        public void Deserialize(string json)
        {
            var dict = Json.Deserialize(json) as Dictionary<string, object>;
            if (dict != null) ParseObject(dict);
        }

        private void ParseObject(Dictionary<string, object> data)
        {
            if (data == null) return;
            ParseDefaultData(data);
            Id = JsonParser.GetString(data, "id", string.Empty);
            TicketId = JsonParser.GetString(data, "ticket_id", string.Empty);
            Quantity = JsonParser.GetInt(data, "quantity", 0);
            DecreaseQuantity = JsonParser.GetInt(data, "decrease_quantity", 0);
            ReceiveDate = JsonParser.GetInt(data, "receive_date", 0);
            ExpireDate = JsonParser.GetInt(data, "expire_date", 0);
            IsExpired = JsonParser.GetBool(data, "is_expired", false);
        }

        public bool IsTicketExpire
        {
            get
            {
                // Today's value is CurrentTimeStamp divided by MILISECOND_IN_DAY, so ExpireDate is
                // compared as a day count. A DecreaseQuantity of 0 or less counts as expired
                // before the date is checked. Example: with nowDay 100 and DecreaseQuantity 2,
                // ExpireDate 100 is still valid and ExpireDate 99 is expired.
                var nowDay = TimeHelper.CurrentTimeStamp() / TimeHelper.MILISECOND_IN_DAY;
                if (DecreaseQuantity <= 0)
                    return true;
                if (ExpireDate >= nowDay)
                    return false;
                return true;
            }
        }


        public void ResetRef()
        {
        }
    }
} // namespace AppData
