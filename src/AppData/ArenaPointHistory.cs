/*
 * Holds a player's arena point record: a best point total, common user info and a list of
 * per-battle entries, each built from a string-keyed dictionary. ArenaPointHistory.ParseList turns
 * a list of dictionaries into records, and each record's ParseObject hands its "list_history"
 * entries to ItemPointHistory.ParseList. An ItemPointHistory keeps the raw result in BattleResult
 * and a normalized copy in GetBattleResult, from which SymbolResult derives its display value.
 * ToDict and ToList write entries back under the same keys the constructor reads.
 */
using System;
using System.Collections.Generic;
using System.Text;

namespace AppData
{
    public class ArenaPointHistory
    {
        public ArenaPointHistory() { }
        /// <summary>
        /// Parsing runs at construction; a null dictionary leaves every property at its default, so
        /// UserInfo and ListPointHistory stay null.
        /// </summary>
        public ArenaPointHistory(Dictionary<string,object> data)
        {
            ParseObject(data);
        }

        public UserInfoCommon UserInfo { get; set; }
        public int BestPoint { get; set; }
		public List<ItemPointHistory> ListPointHistory { get; set; }
        private void ParseObject(Dictionary<string, object> data)
        {
            if (data == null)
            {
                //no thing to parse
                return;
            }
            // A new UserInfoCommon is created whenever data is non-null, and only then is the
            // nested "user_info_common" dictionary parsed into it.
            UserInfo = new UserInfoCommon();
            UserInfo.ParseObject(JsonParser.GetDict(data, "user_info_common"));
            BestPoint = JsonParser.GetInt(data, "best_point");
			ListPointHistory = ItemPointHistory.ParseList(JsonParser.GetListDict(data, "list_history"));
		}

        /// <summary>
        /// Each element is cast directly, so a non-dictionary element throws InvalidCastException,
        /// a null element yields a record with default values, and a null list throws on
        /// enumeration.
        /// </summary>
        public static List<ArenaPointHistory> ParseList(List<object> list)
        {
            List<ArenaPointHistory> rankings = new List<ArenaPointHistory>();
            foreach (object userItemObject in list)
            {
                Dictionary<string, object> userItemDict = (Dictionary<string, object>)userItemObject;
                ArenaPointHistory userItemData = new ArenaPointHistory(userItemDict);
                rankings.Add(userItemData);
            }

            return rankings;
        }

        /// <summary>
        /// One battle in the history, with its room, time, points gained, result and league
        /// placement.
        /// </summary>
        public class ItemPointHistory
        {
            public String RoomId { get; set; }
            public long BattleTime { get; set; }
            public ResultTypeEnum BattleResult { get; set; }
            public int PointReceived { get; set; }

            public int ArenaIndex { get; set; }
            public int LeagueIndex { get; set; }
            public ArenaLeagueTypeEnum BattleLeagueStatus { get; set; } 

            private ResultTypeEnum _getBattleResult;
            /// <summary>
            /// The setter normalizes the stored value: DISCONNECT and the zero (default) enum value
            /// both become GIVE_UP. For example, assigning DISCONNECT and reading back returns
            /// GIVE_UP, while BattleResult still holds DISCONNECT.
            /// </summary>
            public ResultTypeEnum GetBattleResult
            {
                get
                {
                    return _getBattleResult;
                }
                set
                {
                    _getBattleResult = value;
                    if (_getBattleResult == ResultTypeEnum.DISCONNECT || _getBattleResult == 0)
                    {
                        _getBattleResult = ResultTypeEnum.GIVE_UP;
                    }
                }
            }

            /// <summary>
            /// Maps the normalized result to a symbol: WIN, DRAW and NONE keep their own symbol,
            /// and any other result, including a disconnect turned into GIVE_UP, shows as LOSE.
            /// </summary>
            public ArenaSymbolEnum SymbolResult
            {
                get
                {
                    if (GetBattleResult == ResultTypeEnum.WIN)
                    {
                        return ArenaSymbolEnum.WIN;
                    }
                    else if (GetBattleResult == ResultTypeEnum.DRAW)
                    {
                        return ArenaSymbolEnum.DRAW;
                    }
                    else if (GetBattleResult == ResultTypeEnum.NONE)
                    {
                        return ArenaSymbolEnum.NONE;
                    }
                    return ArenaSymbolEnum.LOSE;
                }
            }

            public bool IsMasterLeague
            {
                get
                {
                    return BattleLeagueStatus == ArenaLeagueTypeEnum.MASTER;
                }
            }

            public bool IsPlayOffLeague
            {
                get
                {
                    return BattleLeagueStatus == ArenaLeagueTypeEnum.PLAYOFF;
                }
            }

            public bool IsMainLeague
            {
                get
                {
                    return BattleLeagueStatus == ArenaLeagueTypeEnum.MAIN;
                }
            }
			/// <summary>
			/// MemberwiseClone makes a shallow copy of the entry's fields.
			/// </summary>
			public ItemPointHistory Copy()
			{
				return (ItemPointHistory) MemberwiseClone();
			}

            public ItemPointHistory() { }
            /// <summary>
            /// Enum values arrive as strings and go through ParseEnumDefault; the league status is
            /// read from the "master_league_battle" key and ArenaIndex from "battle_index".
            /// </summary>
            public ItemPointHistory(Dictionary<string, object> data)
            {
                if (data != null)
                {
                    RoomId = JsonParser.GetString(data, "room_id");
                    BattleTime = JsonParser.GetLong(data, "battle_time");
                    PointReceived = JsonParser.GetInt(data, "point_received");
                    BattleResult = JsonParser.ParseEnumDefault<ResultTypeEnum>(JsonParser.GetString(data, "battle_result"));
                    ArenaIndex = JsonParser.GetInt(data, "battle_index");
                    LeagueIndex = JsonParser.GetInt(data, "league_index");
                    BattleLeagueStatus = JsonParser.ParseEnumDefault<ArenaLeagueTypeEnum>(JsonParser.GetString(data, "master_league_battle"));
                }
                // Runs even when data is null, so the normalizing setter always applies; with null
                // data BattleResult has its default value and GetBattleResult therefore becomes
                // GIVE_UP.
                GetBattleResult = BattleResult;
            }

            public static List<ItemPointHistory> ParseList(List<object> list)
            {
                List<ItemPointHistory> lists = new List<ItemPointHistory>();
                foreach (object objectDict in list)
                {
                    Dictionary<string, object> dict = (Dictionary<string, object>)objectDict;
                    ItemPointHistory itemhistoryDict = new ItemPointHistory(dict);
                    lists.Add(itemhistoryDict);
                }
                return lists;
            }

            /// <summary>
            /// Writes the raw BattleResult rather than the normalized GetBattleResult, and stores
            /// enum values as enums rather than strings.
            /// </summary>
            public Dictionary<string, object> ToDict()
            {
                Dictionary<string, object> dict = new Dictionary<string, object>();
                dict.Add("room_id", RoomId);
                dict.Add("battle_time", BattleTime);
                dict.Add("point_received", PointReceived);
                dict.Add("battle_result", BattleResult);
                dict.Add("battle_index", ArenaIndex);
                dict.Add("league_index", LeagueIndex);
                dict.Add("master_league_battle", BattleLeagueStatus);
                return dict;
            }

            /// <summary>
            /// Converts each entry with ToDict, keeping list order.
            /// </summary>
            public static List<object> ToList(List<ItemPointHistory> list)
            {
                List<object> dict = new List<object>();
                foreach (ItemPointHistory item in list)
                {
                    dict.Add(item.ToDict());
                }
                return dict;
            }


        }
    }


}
