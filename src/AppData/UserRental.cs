/*
 * Holds one rental record and converts it to and from the flat JSON dictionaries used for storage.
 * ParseObject reads every key with a fixed default, ToDict writes the same keys back, and
 * Serialize and Deserialize(string) wrap these with MiniJSON. Rewards sit in the nested
 * RentalReward list, where each reward's own keys and its rental type share one flat dictionary.
 * The UserMonster property prefers the player's stored monster, found through CRUDFactory by
 * UserMonsterId, over the MonsterObj copy parsed from the record.
 */
using System.Collections.Generic;
using MiniJSON;

namespace AppData
{
	/// <summary>
	/// A monster rented from another player (the guest side of a lease): Id is the rental session,
	/// UserLeaseId the host's lease, MonsterObj the rented monster as received, and RewardList the
	/// rewards earned with it for the host.
	/// </summary>
	public class UserRental : BaseModel, JsonSerializer, UserModel
	{
		public UserRental(){}

        public string UserLeaseId{ set; get;}
        public string UserMonsterId{ set; get;}
        public UserMonster MonsterObj{ set; get;}
        public long CreateDate{ set; get;}
        public List<RentalReward> RewardList{ set; get;}
        public int RentalPoint{ set; get;}
        public UserRentalStatusEnum StatusType{ set; get;}
        public long RentalDate{ set; get;}
        public long ReleaseDate{ set; get;}
        public long MonsterReturnTime{ set; get;}

        /// <summary>
        /// A reward earned with the rented monster, with the kind of reward it was.
        /// </summary>
        public class RentalReward
        {
            public enum RentalRewardTypeEnum
            {
                NONE,
                BONUS
            }

            public RentalReward()
            {
            }

            public RentalReward(CommonObj.Reward reward, RentalRewardTypeEnum rentalRewardType)
            {
                Reward = reward;
                RentalRewardType = rentalRewardType;
            }

            /// <summary>
            /// Reads the reward from the same dictionary as the type, so the reward keys and
            /// "rental_reward_type" sit side by side, matching what ToDict writes. With null data,
            /// Reward stays null and RentalRewardType keeps its default value NONE.
            /// </summary>
            public RentalReward(Dictionary<string, object> data)
            {
                if (data != null)
                {
                    RentalRewardType = JsonParser.ParseEnumDefault<RentalRewardTypeEnum>(JsonParser.GetString(data, "rental_reward_type", string.Empty));
                    Reward = new CommonObj.Reward(data);
                }
            }

            public CommonObj.Reward Reward { set; get; }
            public RentalRewardTypeEnum RentalRewardType { set; get; }

            /// <summary>
            /// A null list gives an empty list. An entry that is not a dictionary is cast to null
            /// and still yields an element, one whose Reward is null.
            /// </summary>
            public static List<RentalReward> ParseList(List<object> list)
            {
                var retList = new List<RentalReward>();
                if (list == null)
                {
                    return retList;
                }
                foreach (object data in list)
                {
                    retList.Add(new RentalReward(data as Dictionary<string, object>));
                }
                return retList;
            }

            /// <summary>
            /// The reward's own keys plus "rental_reward_type".
            /// </summary>
            public Dictionary<string, object> ToDict()
            {
                var dict = new Dictionary<string, object>();
                // A null Reward writes only "rental_reward_type". Reading such a dictionary back
                // still builds a Reward from it, because the constructor only checks the
                // dictionary for null.
                if (Reward != null)
                {
                    dict.Add("reward_type", Reward.RewardType.ToString());
                    dict.Add("num", Reward.Num);
                    dict.Add("monster_id", Reward.MonsterId);
                    dict.Add("jewel_id", Reward.JewelId);
                    dict.Add("material_id", Reward.MaterialId);
                    dict.Add("ticket_id", Reward.TicketId);
                    dict.Add("overlimit", Reward.OverLimit);
                }
                dict.Add("rental_reward_type", RentalRewardType.ToString());
                return dict;
            }

            /// <summary>
            /// The list must not be null, since foreach over null throws. ToDict below passes an
            /// empty list in place of a null RewardList.
            /// </summary>
            public static List<object> ToList(List<RentalReward> list)
            {
                var retList = new List<object>();
                foreach (var item in list)
                {
                    retList.Add(item.ToDict());
                }
                return retList;
            }
        }

		public string GetId ()
		{
			return Id;
		}

        public string Serialize()
        {
            return Json.Serialize(ToDict());
        }

        /// <summary>
        /// Starts from the base class's GetDefaultDict and adds the keys ParseObject reads. Enums
        /// go out as their names, and a null MonsterObj is written as a null value.
        /// </summary>
        public Dictionary<string, object> ToDict()
        {
            var dict = GetDefaultDict();
            dict.Add ("id", Id);
            dict.Add ("user_lease_id", UserLeaseId);
            dict.Add ("user_monster_id", UserMonsterId);
            dict.Add("monster_obj", MonsterObj != null ? MonsterObj.ToDict() : null);
            dict.Add("create_date", CreateDate);
            dict.Add("reward_list", RentalReward.ToList(RewardList ?? new List<RentalReward>()));
            dict.Add("rental_point", RentalPoint);
            dict.Add("status_type", StatusType.ToString());
            dict.Add ("rental_date", RentalDate);
            dict.Add ("release_date", ReleaseDate);
            dict.Add ("monster_return_time", MonsterReturnTime);
			return dict;
		}

		public void Deserialize (Dictionary<string, object> dict)
		{
			ParseObject (dict);
		}

		public void Deserialize (string json)
		{
			var data = Json.Deserialize(json) as Dictionary<string, object>;
			if (data != null) {
				ParseObject(data);
			}
		}

		/// <summary>
		/// Fields are set only when data is not null, so a null dictionary leaves the object as it
		/// was. Absent keys take the defaults passed here: empty strings and zero numbers.
		/// </summary>
		public void ParseObject (Dictionary<string, object> data)
		{
			if (data != null) {
				ParseDefaultData(data);
				Id                   = JsonParser.GetString(data, "id", string.Empty);
				UserLeaseId          = JsonParser.GetString (data, "user_lease_id", string.Empty);
                CreateDate           = JsonParser.GetLong(data, "create_date", 0);
				UserMonsterId        = JsonParser.GetString (data, "user_monster_id", string.Empty);
                // A new UserMonster is always built and assigned, even when "monster_obj" is
                // absent. After parsing, MonsterObj is therefore not null, and the UserMonster
                // property has a fallback.
                UserMonster monster= new UserMonster();
                monster.ParseObject(JsonParser.GetDict(data, "monster_obj", null));
                MonsterObj = monster;
                RewardList = RentalReward.ParseList(JsonParser.GetListDict(data, "reward_list", null));
                RentalPoint = JsonParser.GetInt(data, "rental_point", 0);
				StatusType =  JsonParser.ParseEnumDefault<UserRentalStatusEnum>(JsonParser.GetString(data, "status_type", string.Empty));
				RentalDate = JsonParser.GetLong(data, "rental_date", 0);
				ReleaseDate = JsonParser.GetLong(data, "release_date", 0);
				MonsterReturnTime = JsonParser.GetLong(data, "monster_return_time", 0);
			}
		}

        /// <summary>
        /// The rented monster: the player's own record of it when there is one, else the copy
        /// received with the rental.
        /// </summary>
        public UserMonster UserMonster
        {
			get
			{
				// Queries the store on every read, with no caching. An empty or null UserMonsterId
				// skips the lookup and returns MonsterObj directly.
				UserMonster own = string.IsNullOrEmpty(UserMonsterId) ? null : CRUDFactory.GetCRUDByModel<UserMonster>().FindById(UserMonsterId);
				return own ?? MonsterObj;
			}
        }

        public void ResetRef()
        {
        }
	}
}
