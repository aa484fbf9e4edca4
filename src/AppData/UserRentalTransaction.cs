/*
 * Stores one rental transaction as a flat dictionary of id, monster id and two status enums.
 * Deserialize and Serialize wrap the private ParseObject and ToDict through MiniJSON.
 */
using MiniJSON;
using System.Collections.Generic;

namespace AppData
{
    /// <summary>
    /// A rental exchange still open on this device: Id is the rental session id, with the monster
    /// lent or borrowed and where the exchange stands.
    /// </summary>
    public class UserRentalTransaction : BaseModel, JsonSerializer, UserModel
    {
        public UserRentalTransaction()
        {
        }

        public string UserMonsterID { get; set; }

        public RentalTransisionStatus Status { get; set; }

        public RentalStatusTypeEnum RentalStatus { get; set; }

        public string GetId()
        {
            return Id;
        }

        public string Serialize()
        {
            return Json.Serialize(ToDict());
        }

        /// <summary>
        /// Both enums are written by name with ToString, and ParseObject reads them back from those
        /// names. Renaming an enum member therefore makes names already stored stop matching.
        /// </summary>
        public Dictionary<string, object> ToDict()
        {
            Dictionary<string, object> dict = GetDefaultDict();
            dict.Add("id", Id);
            dict.Add("user_monster_id", UserMonsterID);
            dict.Add("status", Status.ToString());
            dict.Add("rental_status", RentalStatus.ToString());
            return dict;
        }

        /// <summary>
        /// Goes straight to ParseObject, which ignores a null dictionary.
        /// </summary>
        public void Deserialize(Dictionary<string, object> dict)
        {
            ParseObject(dict);
        }

        public void Deserialize(string json)
        {
            Dictionary<string, object> dict = Json.Deserialize(json) as Dictionary<string, object>;
            if (dict != null)
            {
                ParseObject(dict);
            }
        }

        /// <summary>
        /// A null dictionary changes nothing. The "user_monster_id" key feeds the UserMonsterID
        /// property, and absent keys take the empty-string defaults passed here.
        /// </summary>
        private void ParseObject(Dictionary<string, object> data)
        {
            if (data != null)
            {
                ParseDefaultData(data);
                Id = JsonParser.GetString(data, "id", string.Empty);
                UserMonsterID = JsonParser.GetString(data, "user_monster_id", string.Empty);
                Status = JsonParser.ParseEnumDefault<RentalTransisionStatus>(JsonParser.GetString(data, "status", string.Empty));
                RentalStatus = JsonParser.ParseEnumDefault<RentalStatusTypeEnum>(JsonParser.GetString(data, "rental_status", string.Empty));
            }
        }

        public void ResetRef()
        {
        }
    }
}
