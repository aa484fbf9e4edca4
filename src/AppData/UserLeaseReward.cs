/*
 * Holds one leased monster's reward record for a user and converts it to and from a dictionary and
 * JSON form. Serialize goes through ToDict, which adds this class's keys on top of GetDefaultDict.
 * Both Deserialize overloads lead to ParseObject, which runs ParseDefaultData first and then reads
 * each key with a fallback value. StorageType reports LocalOnly. UserMonster and UserInfoCommon
 * run a fresh service lookup by stored id on every read and keep no cached copy.
 */
using System.Collections.Generic;
using MiniJSON;

namespace AppData
{
    public class UserLeaseReward : BaseModel, JsonSerializer, UserModel 
    {

        public string UserMonsterID {get;set;}
        public RentalStatusTypeEnum RentalStatus {get;set;}
        public List<UserLease.Reward> RewardList {get; set;}
        public int RentalPoint {get;set;}
        public string UserRentId {get;set;}
      
        public UserLeaseReward()
        {

        }

        public override StorageTypeEnum StorageType()
        {
            return StorageTypeEnum.LocalOnly;
        }

        public string GetId()
        {
            return Id;
        }

        public string Serialize()
        {
            return Json.Serialize (ToDict ());
        }

        public Dictionary<string, object> ToDict()
        {
            var dict = GetDefaultDict ();
            dict.Add ("id", Id);
            dict.Add ("usermonsterid", UserMonsterID);
            // The enum value itself is stored here, but ParseObject reads this key back as a
            // string through ParseEnumDefault, so a round trip relies on the enum serializing as a
            // string.
            dict.Add ("rentalstatus", RentalStatus);
            dict.Add ("user_rent_id", UserRentId);
			List<object> rewardList = new List<object>();
			// RewardList must be assigned before ToDict is called: the constructor leaves it null,
			// and iterating a null list throws.
			foreach (UserLease.Reward reward in RewardList)
			{
				rewardList.Add(reward.ToDict());
			}
            dict.Add("reward_list", rewardList);
            dict.Add("rental_point", RentalPoint);

            return dict;
        }

        public void Deserialize(Dictionary<string, object> dict)
        {
            ParseObject(dict);
        }

        public void Deserialize(string json)
        {
        
            // The cast with `as` gives null when the JSON top level is not an object, and the
            // instance is then left as it was.
            var dict = Json.Deserialize(json) as Dictionary<string, object>;

            if (dict != null)
            {
                ParseObject(dict);
            }
        }

        private void ParseObject(Dictionary<string, object> data)
        {
            if (data != null)
            {
                ParseDefaultData(data);
                Id = JsonParser.GetString(data, "id", string.Empty);
                UserMonsterID = JsonParser.GetString (data, "usermonsterid", string.Empty);
                UserRentId = JsonParser.GetString (data, "user_rent_id", string.Empty);
                RentalStatus = JsonParser.ParseEnumDefault<RentalStatusTypeEnum> (JsonParser.GetString (data, "rentalstatus", string.Empty));
                // A missing reward_list key yields an empty list, so ParseList always receives a
                // list.
                RewardList = UserLease.Reward.ParseList(JsonParser.GetListDict(data, "reward_list", new List<object>()));
                RentalPoint = JsonParser.GetInt(data, "rental_point", 0);
            }
        }

        public UserMonster UserMonster {
            get {
                return SF.Get<MonsterService> ().FindById (UserMonsterID);
            }
        }

        public UserInfoCommon UserInfoCommon {
            get{ 
                return SF.Get<UserInfoCommonService> ().FindById (UserRentId);
            }
        }

        public void ResetRef(){

        }
    }
}
