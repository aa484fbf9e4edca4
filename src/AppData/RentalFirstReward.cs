/*
 * Stores the reward granted for a rental, including the rental, session and monster it belongs to,
 * a head count and one nested Reward, and converts it to and from MiniJSON data. ToDict and
 * ParseObject use the same keys, so Serialize output can be read back by Deserialize. The nested
 * Reward is written as its own dictionary under "reward" and parsed by the Reward constructor.
 */
using System.Collections.Generic;
using UnityEngine;


namespace AppData
{
    public class RentalFirstReward : BaseModel, JsonSerializer, UserModel
    {
        public RentalFirstReward()
        {
        }

        //
        // Properties
        //
        public string Id { get; set; }

        public string UserRentalId { get; set; }

        public string SessionId { get; set; }

        public string UserMonsterId { get; set; }

        public int CountPeople { get; set; }

        public Reward RewardObj { get; set; }

        //
        // Methods
        //
        public string GetId()
        {
            return Id;
        }

        public string Serialize()
        {
            return MiniJSON.Json.Serialize(ToDict());
        }

        public Dictionary<string, object> ToDict()
        {
            // A null RewardObj is written as a null "reward" value instead of being left out.
            return new Dictionary<string, object>
            {
                {
                    "id",
                    Id
                },
                {
                    "user_rental_id",
                    UserRentalId
                },
                {
                    "session_id",
                    SessionId
                },
                {
                    "user_monster_id",
                    UserMonsterId
                },
                {
                    "count_people",
                    CountPeople
                },
                {
                    "reward",
                    RewardObj?.ToDict()
                }
            };
        }
        public void Deserialize(Dictionary<string, object> dict)
        {
            ParseObject(dict);
        }

        public void Deserialize(string json)
        {
            // Text that is not a JSON object is ignored and leaves every property unchanged.
            if (MiniJSON.Json.Deserialize(json) is Dictionary<string, object> data)
            {
                ParseObject(data);
            }
        }

        public void ParseObject(Dictionary<string, object> data)
        {
            if (data != null)
            {
                Id = data.GetString("id");
                
                UserRentalId = data.GetString("user_rental_id");

                SessionId = data.GetString("session_id");

                UserMonsterId = data.GetString("user_monster_id");

                // A missing count_people reads as 0.
                CountPeople = data.GetInt("count_people", 0);

                var rewardData = data.GetDict("reward");

                // A Reward is created even when "reward" is absent, so after parsing RewardObj is
                // never null; its fields then keep their default values.
                RewardObj = new Reward(rewardData);
            }
        }
        /// <summary>
        /// Nothing is cached in this class, so there is nothing to reset.
        /// </summary>
        public void ResetRef()
        {

        }

        public class Reward
        {
            /// <summary>
            /// Each id key is read independently, so a reward carries whichever ids the data
            /// supplies whatever its RewardType is.
            /// </summary>
            public Reward(Dictionary<string, object> data)
            {
                if(data != null)
                {
                    RewardType = JsonParser.ParseEnumDefault<RewardTypeEnum>(data.GetString("reward_type"));

                    Num = data.GetInt("num", 0);

                    MonsterId = data.GetString("monster_id");

                    JewelId = data.GetString("jewel_id");

                    MaterialId = data.GetString("material_id");

                    TicketId = data.GetString("ticket_id");
                }
                
            }

            public RewardTypeEnum RewardType { get; set; }

            public int Num { get; set; }

            public string MonsterId { get; set; }

            public string JewelId { get; set; }

            public string MaterialId { get; set; }

            public string TicketId { get; set; }

            /// <summary>
            /// Writes the same six keys the constructor reads; reward_type holds the RewardType
            /// enum value as it is.
            /// </summary>
            public Dictionary<string, object> ToDict()
            {
                var data = new Dictionary<string, object>()
                {
                    { "reward_type", RewardType },
                    { "num", Num },
                    { "monster_id", MonsterId },
                    { "jewel_id", JewelId },
                    { "material_id", MaterialId },
                    { "ticket_id", TicketId }
                };

                return data;
            }
        }
    }
}
