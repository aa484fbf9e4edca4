/*
 * Stores one monster rental as a cache-only model. It holds the rented monster's data, the reward
 * entries and the rental times and status, and it round-trips through ToDict and ParseObject. The
 * nested Reward type parses and writes each reward entry. Two getters look up the live user
 * monster and the renter's profile in storage on every read, by UserMonsterId and UserRentId.
 */
using System.Collections.Generic;
using MiniJSON;

namespace AppData
{
	public class UserLease : BaseModel, JsonSerializer ,UserModel
	{
		public UserLease(){}

        public string UserRentId{ set; get;}
        public string UserMonsterId{ set; get;}
        public UserMonster MonsterObj{ set; get;}
        public long CreateDate{ set; get;}
        public List<Reward> RewardList{ set; get;}
        public int RentalPoint{ set; get;}
        public UserRentalStatusEnum StatusType{ set; get;}
        public long RentalDate{ set; get;}
        public long ReleaseDate{ set; get;}
        public bool IsReward{ set; get;}
        /// <summary>
        /// モンスターの予定返却日時
        /// </summary>
        public long MonsterReturnTime{ set; get;}

        /// <summary>
        /// One reward entry, read from and written to a dictionary with matching keys.
        /// </summary>
        public class Reward
        {
            public Reward(Dictionary<string, object> data)
            {
                // A null dictionary leaves every property at its type default.
                if (data != null)
                {
                    // A missing or unknown reward type name falls back to the enum's default.
                    RewardType = JsonParser.ParseEnumDefault<RewardTypeEnum>(JsonParser.GetString(data, "reward_type", string.Empty));
                    Num = JsonParser.GetInt(data, "num", 0);
                    MonsterId = JsonParser.GetString(data, "monster_id", string.Empty);
                    JewelId = JsonParser.GetString(data, "jewel_id", string.Empty);
                    MaterialId = JsonParser.GetString(data, "material_id", string.Empty);
                    TicketId = JsonParser.GetString(data, "ticket_id", string.Empty);
                }
            }

            /// <summary>
            /// 報酬タイプ
            /// </summary>
            public RewardTypeEnum RewardType { set; get; }
            /// <summary>
            /// 数
            /// </summary>
            public int Num { set; get; }
            /// <summary>
            /// モンスターID
            /// </summary>
            public string MonsterId { set; get; }
            /// <summary>
            /// ジュエルID
            /// </summary>
            public string JewelId { set; get; }
            /// <summary>
            /// 素材ID
            /// </summary>
            public string MaterialId { set; get; }
            /// <summary>
            /// チケットID
            /// </summary>
            public string TicketId { set; get; }

            /// <summary>
            /// リストで戻す
            /// </summary>
            /// <param name="list"></param>
            /// <returns></returns>
            public static List<Reward> ParseList(List<object> list)
            {
                var retList = new List<Reward>();
                // Each element is cast to a dictionary and turned into a Reward, in order.
                foreach (object dataOfMonster in list)
                {
                    var viewData = (Dictionary<string, object>)dataOfMonster;
                    var item = new Reward(viewData);
                    retList.Add(item);
                }
                return retList;
            }

            /// <summary>
            /// 辞書に変換する
            /// </summary>
            /// <returns>The dict.</returns>
            public Dictionary<string, object> ToDict()
            {
                return new Dictionary<string, object>()
                {
                    {"reward_type", RewardType},
                    {"num", Num},
                    {"monster_id", MonsterId},
                    {"jewel_id", JewelId},
                    {"material_id", MaterialId},
                    {"ticket_id", TicketId}
                };
            }

            /// <summary>
            /// リストの状態で辞書を返す
            /// </summary>
            /// <returns>The list.</returns>
            /// <param name="list">List.</param>
            public static List<object> ToList(List<Reward> list)
            {
                // Gives one ToDict dictionary for each reward, in order.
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
        public override StorageTypeEnum StorageType()
        {
            // Marks this model as held only in the cache.
            return StorageTypeEnum.CacheOnly;
        }
        public Dictionary<string, object> ToDict()
        {
            // MonsterObj and RewardList must be non-null here. ParseObject always sets both, using
            // an empty reward list when the key is missing.
            var dict = GetDefaultDict();
            dict.Add ("id", Id);
            dict.Add ("user_rent_id", UserRentId);
            dict.Add ("user_monster_id", UserMonsterId);
            dict.Add("monster_obj", MonsterObj.ToDict());
            dict.Add("create_date", CreateDate);
            var reward_list = new List<object>();
            // Gives the same result as Reward.ToList.
            foreach(var item in RewardList)
            {
                reward_list.Add(item.ToDict());
            }
            dict.Add("reward_list", reward_list);
            dict.Add("rental_point", RentalPoint);
            // Written as the enum's name, which matches the text form that ParseObject parses
            // back.
            dict.Add("status_type", StatusType.ToString());
            dict.Add ("rental_date", RentalDate);
            dict.Add ("release_date", ReleaseDate);
            dict.Add ("is_reward", IsReward);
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
		public void ParseObject (Dictionary<string, object> data)
		{
			if (data != null) {
				ParseDefaultData(data);
				Id                   = JsonParser.GetString(data, "id", string.Empty);
				UserRentId           = JsonParser.GetString (data, "user_rent_id", string.Empty);
                CreateDate           = JsonParser.GetLong(data, "create_date", 0);
				UserMonsterId        = JsonParser.GetString (data, "user_monster_id", string.Empty);
                // A UserMonster is always created, even when "monster_obj" is missing.
                UserMonster monster= new UserMonster();
                monster.ParseObject(JsonParser.GetDict(data, "monster_obj", null));
                MonsterObj = monster;
                // A missing "reward_list" gives an empty list, so ToDict can iterate it safely.
                RewardList = Reward.ParseList(JsonParser.GetListDict(data, "reward_list", new List<object>()));
                RentalPoint = JsonParser.GetInt(data, "rental_point", 0);
				// A missing or unknown status name falls back to the enum's default.
				StatusType =  JsonParser.ParseEnumDefault<UserRentalStatusEnum>(JsonParser.GetString(data, "status_type", string.Empty));
				RentalDate = JsonParser.GetLong(data, "rental_date", 0);
				ReleaseDate = JsonParser.GetLong(data, "release_date", 0);
				IsReward = JsonParser.GetBool(data, "is_reward", false);
				MonsterReturnTime = JsonParser.GetLong(data, "monster_return_time", 0);
			}
		}

		UserMonster _userMonster;
        /// <summary>
        /// モンスター情報（残りのHP計算するため）
        /// </summary>
        public UserMonster UserMonster
        {
			get
			{
				// Looked up by UserMonsterId on every read, separately from the MonsterObj copy
				// taken from the data; the field is overwritten each time.
				_userMonster = SF.Get<MonsterService>().FindById(UserMonsterId);
				return _userMonster;
			}
        }

		/// <summary>
		/// ユーザー情報
		/// </summary>
        public UserInfoCommon UserInfoCommon
        {
            get
            {
                // UserRentId is used as the profile id, and the lookup runs on every read.
                var crudui = CRUDFactory.GetCRUDByModel<UserInfoCommon>();
                return crudui.FindById(UserRentId);
            }
        }
        public void ResetRef()
        {

        }
	}
	

}
