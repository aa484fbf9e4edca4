/*
 * Turns raw numeric ids into fixed analytics labels by pairing each kind of game object with a
 * prefix and a zero-padded number, and turns rewards into compact summary strings. Each typed
 * method parses its string id as a long, logs any parse failure and falls back to 0, then formats
 * it with its pattern. The two GameReward overloads build on these methods. Each one writes
 * "label:count-" pieces into a StringBuilder, trims the final dash and returns
 * DEFAULT_STRING_VALUE when nothing was written. GameRewardMetric merges per-gift dictionaries of
 * numeric strings into totals per key.
 */
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System;
using AppData;

/*
 * GA format
 * ID-RANK: Ran + 3 number
 * ID-ITEM : Ite + 4 number
 * ID-MATERIAL : Mat + 4 number
 * ID-MONSTER : Mon + 4number
 * ID-SKILL-JEWEL : Jew + 4 number
 * ID-SKILL : Ski + 4 number
 * ID-STAGE : Stage+4
 * ID-AREA : Area+4
 * ID-QUESTTICKET : QT+4
 * ID-GACHA : Gacha+4 ex: Gacha0001
 * ID-Mission : Mission+4
 */
namespace GADefine
{
    /// <summary>
    /// Static helper with no instance state; every member is static and is used through the class
    /// name.
    /// </summary>
    class Format
    {
        /// <summary>
        /// Returned by both GameReward overloads when the input is null or empty, or when no part
        /// of the reward produced any text.
        /// </summary>
        public static string DEFAULT_STRING_VALUE = "NA";

        public static long DEFAULT_NUMBER_VALUE = 1;

        /// <summary>
        /// The pattern pads to three digits and the others to four; padding is a minimum width, so
        /// Rank(1234) gives "Ran1234".
        /// </summary>
        private static string RANK_FORMAT = "Ran{0:000}";

        private static string ITEM_FORMAT = "Ite{0:0000}";

        public static string MATERIAL_FORMAT = "Mat{0:0000}";

        public static string MONSTER_FORMAT = "Mon{0:0000}";

        public static string SKILL_JEWEL_FORMAT = "Jew{0:0000}";

        public static string SKILL_FORMAT = "Ski{0:0000}";

        public static string STAGE_FORMAT = "Stage{0:0000}";

        public static string AREA_FORMAT = "Area{0:0000}";

        public static string QUEST_TICKET_FORMAT = "QT{0:0000}";

        public static string GACHA_FORMAT = "Gacha{0:0000}";

        public static string MISSION_FORMAT = "Mission{0:0000}";

        public static string EVRARIO_POINT = "WP";

        public static string FRIEND_POINT = "FP";

        public static string BATTLE_POINT = "BP";
        
        public static string GOLD = "Gold";

        public static string DIAMOND = "Dia";

        public static string MEDAL = "Mel";


        /// <summary>
        /// The id is passed as a string, and format specifiers such as 0000 only act on formattable
        /// values like numbers. A string id is therefore inserted unpadded: "12" with ITEM_FORMAT
        /// gives "Ite12". The typed methods below parse to a long first so that padding applies.
        /// </summary>
        public static string FormatId(string id, string format)
        {
            return string.Format(format, id);
        }

        /// <summary>
        /// Formats an int directly, so 5 gives "Ran005" and -5 gives "Ran-005".
        /// </summary>
        public static string Rank(int value)
        {
            return string.Format(RANK_FORMAT, value);
        }

        /// <summary>
        /// long.Parse throws on null, non-numeric or out-of-range text. Each case is only logged,
        /// and id keeps its initial 0, so "abc" yields "Mission0000" while "12" yields
        /// "Mission0012". Every typed method below follows this same parse, log and fallback path
        /// with its own pattern.
        /// </summary>
        public static string Mission(string value)
        {
            long id = 0;
            try
            {
                id = long.Parse(value);
            }
            catch (Exception e)
            {
                Logger.LogMe(e.Message);
            }
            return string.Format(MISSION_FORMAT, id);
        }

        /// <summary>
        /// Same parse-or-zero path as Mission: "7" gives "Gacha0007".
        /// </summary>
        public static string Gacha(string value)
        {
            long id = 0;
            try
            {
                id = long.Parse(value);
            }
            catch (Exception e)
            {
                Logger.LogMe(e.Message);
            }
            return string.Format(GACHA_FORMAT, id);
        }

        /// <summary>
        /// Same parse-or-zero path: "15" gives "Stage0015".
        /// </summary>
        public static string Stage(string value)
        {
            long id = 0;
            try
            {
                id = long.Parse(value);
            }
            catch (Exception e)
            {
                Logger.LogMe(e.Message);
            }
            return string.Format(STAGE_FORMAT, id);
        }

        public static string Area(string value)
        {
            long id = 0;
            try
            {
                id = long.Parse(value);
            }
            catch (Exception e)
            {
                Logger.LogMe(e.Message);
            }

            return string.Format(AREA_FORMAT, id);
        }

        /// <summary>
        /// Used by the MasterGameReward overload for ItemList entries; "3" gives "Ite0003".
        /// </summary>
        public static string Item(string value)
        {
            long id = 0;
            try
            {
                id = long.Parse(value);
            }
            catch (Exception e)
            {
                Logger.LogMe(e.Message);
            }

            return string.Format(ITEM_FORMAT, id);
        }

        public static string Material(string value)
        {
            long id = 0;
            try
            {
                id = long.Parse(value);
            }
            catch (Exception e)
            {
                Logger.LogMe(e.Message);
            }

            return string.Format(MATERIAL_FORMAT, id);
        }

        public static string Monster(string value)
        {
            long id = 0;
            try
            {
                id = long.Parse(value);
            }
            catch (Exception e)
            {
                Logger.LogMe(e.Message);
            }

            return string.Format(MONSTER_FORMAT, id);
        }

        /// <summary>
        /// Used by both GameReward overloads for jewel ids; an unparsable id becomes "Jew0000".
        /// </summary>
        public static string Jewel(string value)
        {
            long id = 0;
            try
            {
                id = long.Parse(value);
            }
            catch (Exception e)
            {
                Logger.LogMe(e.Message);
            }

            return string.Format(SKILL_JEWEL_FORMAT, id);
        }

        public static string Skill(string value)
        {
            long id = 0;
            try
            {
                id = long.Parse(value);
            }
            catch (Exception e)
            {
                Logger.LogMe(e.Message);
            }

            return string.Format(SKILL_FORMAT, id);
        }

        public static string QuestTicket(string value)
        {
            long id = 0;
            try
            {
                id = long.Parse(value);
            }
            catch (Exception e)
            {
                Logger.LogMe(e.Message);
            }

            return string.Format(QUEST_TICKET_FORMAT, id);
        }

        /// <summary>
        /// Fixed order: gold, diamond, battle points, friend points, then jewels, materials,
        /// monsters, items and quest tickets. Currency fields appear only when positive. List
        /// entries appear whatever their Num. Example: Gold 100, Diamond 0 and one jewel with Id
        /// "3" and Num 2 give "Gold:100-Jew0003:2-", trimmed to "Gold:100-Jew0003:2".
        /// </summary>
        public static string GameReward(MasterGameReward reward)
        {
            if (reward == null)
            {
                return DEFAULT_STRING_VALUE;
            }

            StringBuilder sb = new StringBuilder();

            if (reward.Gold > 0)
            {
                sb.Append(GOLD).Append(":").Append(reward.Gold).Append("-");
            }

            if (reward.Diamond > 0)
            {
                sb.Append(DIAMOND).Append(":").Append(reward.Diamond).Append("-");
            }

            if (reward.BattlePoint > 0)
            {
                sb.Append(BATTLE_POINT).Append(":").Append(reward.BattlePoint).Append("-");
            }


            if (reward.FriendPoint > 0)
            {
                sb.Append(FRIEND_POINT).Append(":").Append(reward.FriendPoint).Append("-");
            }

            //Jewel
            if (reward.JewelList != null && reward.JewelList.Count > 0)
            {
                foreach (var jewel in reward.JewelList)
                {
                    sb.Append(Jewel(jewel.Id)).Append(":").Append(jewel.Num).Append("-");
                }
            }

            //Material
            if (reward.MaterialList != null && reward.MaterialList.Count > 0)
            {
                foreach (var material in reward.MaterialList)
                {
                    sb.Append(Material(material.Id)).Append(":").Append(material.Num).Append("-");
                }
            }

            //Monster
            if (reward.MonsterList != null && reward.MonsterList.Count > 0)
            {
                foreach (var monster in reward.MonsterList)
                {
                    sb.Append(Monster(monster.Id)).Append(":").Append(monster.Num).Append("-");
                }
            }

            //Item
            if (reward.ItemList != null && reward.ItemList.Count > 0)
            {
                foreach (var item in reward.ItemList)
                {
                    sb.Append(Item(item.Id)).Append(":").Append(item.Num).Append("-");
                }
            }

            //QuestTicket
            if (reward.QuestTicketList != null && reward.QuestTicketList.Count > 0)
            {
                foreach (var quest in reward.QuestTicketList)
                {
                    sb.Append(QuestTicket(quest.Id)).Append(":").Append(quest.Num).Append("-");
                }
            }

            // Every piece ends with "-", so dropping the last character removes only the trailing
            // separator. The length guard keeps an empty builder from getting a negative length.
            if (sb.Length >= 1)
            {
                sb.Length = sb.Length - 1;
            }

            // Reached when no field or list contributed, such as all currencies at zero and every
            // list null or empty.
            if (sb.Length == 0)
            {
                return DEFAULT_STRING_VALUE;
            }

            return sb.ToString();
        }


        /// <summary>
        /// Works from a flat list of typed rewards. It sums gold and diamond across all entries and
        /// groups jewels, materials, monsters and tickets by their id, summing Num for each group.
        /// Battle points, friend points and items are not read here. Groups come out in the order
        /// their keys first appear in the list.
        /// </summary>
        public static string GameReward(List<CommonObj.Reward> reward)
        {
            if (reward == null || reward.Count == 0)
            {
                return DEFAULT_STRING_VALUE;
            }

            StringBuilder sb = new StringBuilder();


            // Example: two GOLD rewards with Num 50 and 30 sum to 80 and produce "Gold:80-"; a
            // total of zero writes nothing.
            var gold = reward.Where(s => s.RewardType == RewardTypeEnum.GOLD).Sum(s => s.Num);

            if (gold > 0)
            {
                sb.Append(GOLD).Append(":").Append(gold).Append("-");
            }

            var diamond = reward.Where(s => s.RewardType == RewardTypeEnum.DIAMOND).Sum(s => s.Num);

            if (diamond > 0)
            {
                sb.Append(DIAMOND).Append(":").Append(diamond).Append("-");
            }


            //Jewel

            IEnumerable<IGrouping<string, CommonObj.Reward>> jewels = reward.Where(s => s.RewardType == RewardTypeEnum.JEWEL).GroupBy(s => s.JewelId);
            if (jewels != null && jewels.Count() > 0)
            {
                foreach (var jewel in jewels)
                {
                    // Two JEWEL rewards with JewelId "5" and Num 1 and 2 collapse into one group,
                    // written as "Jew0005:3-".
                    sb.Append(Jewel(jewel.Key)).Append(":").Append(jewel.Sum(s => s.Num)).Append("-");
                }
            }

            //Material
            IEnumerable<IGrouping<string, CommonObj.Reward>> materials = reward.Where(s => s.RewardType == RewardTypeEnum.MATERIAL).GroupBy(s => s.MaterialId);
            if (materials != null && materials.Count() > 0)
            {
                foreach (var material in materials)
                {
                    sb.Append(Material(material.Key)).Append(":").Append(material.Sum(s => s.Num)).Append("-");
                }
            }

            //Monster
            IEnumerable<IGrouping<string, CommonObj.Reward>> monsters = reward.Where(s => s.RewardType == RewardTypeEnum.MONSTER).GroupBy(s => s.MonsterId);
            if (monsters != null && monsters.Count() > 0)
            {
                foreach (var monster in monsters)
                {
                    sb.Append(Monster(monster.Key)).Append(":").Append(monster.Sum(s => s.Num)).Append("-");
                }
            }

            //QuestTicket
            IEnumerable<IGrouping<string, CommonObj.Reward>> tickets = reward.Where(s => s.RewardType == RewardTypeEnum.TICKET).GroupBy(s => s.TicketId);
            if (tickets != null && tickets.Count() > 0)
            {
                foreach (var ticket in tickets)
                {
                    sb.Append(QuestTicket(ticket.Key)).Append(":").Append(ticket.Sum(s => s.Num)).Append("-");
                }
            }

            if (sb.Length >= 1)
            {
                sb.Length = sb.Length - 1;
            }

            if (sb.Length == 0)
            {
                return DEFAULT_STRING_VALUE;
            }

            return sb.ToString();
        }

        public static Dictionary<int, string> GameRewardMetric(UserGift reward)
        {
            Dictionary<int, string> ret = new Dictionary<int, string>();
            if (reward == null)
            {
                return ret;
            }
            return ret;
        }

        /// <summary>
        /// Merges the dictionary of each gift by key, adding values parsed as ints. A null list
        /// makes the foreach throw.
        /// </summary>
        public static Dictionary<int, string> GameRewardMetric(List<UserGift> reward)
        {
            Dictionary<int, string> ret = new Dictionary<int, string>();

            foreach (var r in reward)
            {
                Dictionary<int, string> dict = GameRewardMetric(r);
                foreach (var entry in dict)
                {
                    int value = 0;
                    // TryParse leaves value at 0 for non-numeric text, so such entries fail the
                    // positive check and are dropped, along with zero and negative counts.
                    int.TryParse(entry.Value, out value);
                    if (value > 0)
                    {
                        if (ret.ContainsKey(entry.Key))
                        {
                            int current = 0;
                            int.TryParse(ret[entry.Key], out current);
                            // Running totals are kept as strings. For the same key, "2" then "5"
                            // becomes "7", which is re-parsed when the next value for that key
                            // arrives.
                            int total = value + current;
                            ret[entry.Key] = total.ToString();
                        }
                        else
                        {
                            ret.Add(entry.Key, entry.Value);
                        }
                    }
                }
            }
            return ret;
        }


        public static Dictionary<int, string> GameRewardMetric(List<CommonObj.Reward> reward)
        {
            Dictionary<int, string> ret = new Dictionary<int, string>();
            if (reward == null)
            {
                return ret;
            }

            return ret;
        }
    }
}
