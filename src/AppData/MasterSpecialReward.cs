/*
 * Holds one special reward record parsed from a JSON dictionary: title, type, description, a list
 * of rewards and a diamond count. It refers to no other records, so there is nothing to cache and
 * ResetRef is empty.
 */
using System.Collections.Generic;

namespace AppData
{
    public class MasterSpecialReward : JsonSerializer

    {
        #region Constructors

        public MasterSpecialReward() { }

        #endregion

        #region Member Variable

        public string Id { get; private set; }

        public string Title { get; private set; }

        public SpecialRewardType SpecialRewardType { get; private set; }

        public string Description { get; private set; }

        public List<CommonObj.Reward> RewardList { get; private set; }

        public ushort Diamond { get; private set; }

        #endregion

        #region JsonSerializer implement methods

        public string GetId()
        {
            // Returns the string Id unchanged; throws when Id is null.
            return Id.ToString();
        }

        public string Serialize()
        {
            return CRUDFactory.GetCRUDByModel<MasterSpecialReward>().GetSerializeFromDB(Id);
        }

        public void Deserialize(Dictionary<string, object> dict)
        {
            ParseObject(dict);
        }
        public void Deserialize(string json)
        {
            // JSON that is not an object leaves the properties as they were.
            Dictionary<string, object> dict = MiniJSON.Json.Deserialize(json) as Dictionary<string, object>;

            if (dict != null)
            {
                ParseObject(dict);
            }
        }

        private void ParseObject(Dictionary<string, object> data)
        {
            if (data == null)
                return;
            
            Id = JsonParser.GetString(data, "id");
            Title = JsonParser.GetString(data, "title");
            SpecialRewardType = JsonParser.ParseEnumDefault<SpecialRewardType> (JsonParser.GetString(data, "special_reward_type"));
            Description = JsonParser.GetString(data, "description");
            // The JSON key is special_reward_list, even though the property is named RewardList.
            RewardList = CommonObj.Reward.ParseList(JsonParser.GetListDict(data, "special_reward_list"));
            // Read as a ushort, so the diamond amount is held in the range 0 to 65535.
            Diamond = JsonParser.GetUshort(data, "diamond");
        }
        #endregion

        #region refs - Use to cache ref data - call resetRef when updating when updating database

        /// <summary>
        /// Follows the same refs pattern as the other records but has nothing to clear.
        /// </summary>
        public void ResetRef()
        {
        }

        #endregion

    }
}
