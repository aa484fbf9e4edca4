// Stand-in of the game's server: the arena paths (ArenaService, ArenaOfflineService), answered from the battle results
// the clients sent. Each user has one record a season (online and offline apart): points, league (MAIN unless the state
// says another), wins, losses, draws, give-ups, disconnects, best damage, win streak, the play-off's counts, and the
// history of its battles. Point rule of this stand-in: a win gives
// WinPoint (+ StreakPoint for each earlier win in a row), a loss takes LossPoint (never below 0), a draw nothing; there
// is no time bonus. end_battle sends the parts: battle_point (the whole), battle_point_origin (the win's or loss's
// points), super_win_point (the streak's) and time_point 1 (the time bonus multiplier).
// League rule of this stand-in (after the point rule): a MAIN player whose points reach the record's next play-off point
// (DefaultNextPlayOffPoint unless the state sets one) goes to PLAYOFF with its play-off counts cleared (just_up_status
// MAIN_TO_PLAYOFF); in PLAYOFF each battle counts a play-off win, a loss (also a give-up or disconnect) or a draw;
// reaching the wins needed (total_play_off_win, DefaultPlayOffWin) moves the player to MASTER (PLAYOFF_TO_MASTER), using
// up the matches (total_play_off_match, DefaultPlayOffMatch) first moves it back to MAIN (PLAYOFF_TO_MAIN) with its next
// play-off point PlayOffPointStep higher; any other battle is NONE. The records send next_play_off_point, play_off_win,
// play_off_lose, play_off_draw, total_play_off_win, total_play_off_match, starterThreshold/stepThreshold (the default
// play-off point and the step), point_show_badge (PointShowBadge: the arena shows the points still needed from there
// down); end_battle also just_up_status.
//   /api/arena/end_battle(_offline)   {room_id, season_id, win_type, winner, user_id_1, max_damage_1, total_damage_1,
//                                     total_damage_2, over_time, died_user_monsters_1, ...} -> {data: ArenaResult}: the
//                                     caller's (user_id_1) record updated by the result (the same room counts once)
//   /api/arena/get_arena_achievement  {} -> {total_win, total_lose, total_draw, total_give_up, total_disconnect} of the
//                                     caller over all seasons
//   /api/arena/get_achivement(_offline) {user_id, season_list} -> {data: [season record; a fresh record's row, not kept,
//                                     for a season running now (its master row's start_date..end_season_date) that the
//                                     user has no record of], best_achievement: the record with the highest best point,
//                                     left out when there is none}
//   /api/arena/get_ranking_list(_offline) {season_id, from_rank, to_rank} -> {data: [ranking rows], my_ranking (rank 0
//                                     when the caller has no result that season), ranking_time}
//   /api/arena/get_near_ranking       {season_id, distance} -> as above, the rows within distance of the caller's rank
//   /api/arena/get_mvp_list           {season_id} -> {data: rows ordered by the highest damage dealt, ranking_time}
//   /api/arena/get_top1_all_season    {} -> {data: the first-ranked row of each season}
//   /api/arena/get_arena_point_history(_offline) {season_id, distance} -> {user_info_common, best_point, list_history:
//                                     the caller's last `distance` battles, newest first}
//   /api/arena/get_playoff_history    {season_id} -> as above, the battles played while the record's league was PLAYOFF
//   /api/pvp/inserthistorypvp         {monster_1..3: {card_session_id, sum_power, monster_id, monster_power,
//                                     user_monster}} -> {}: the caller's 1v1 team kept in the PvP history
//   /api/pvp/gethistorypvp            {monster_1..3 as above} -> {history_data: [{user_monster}]}: the monsters of the
//                                     kept team of another player whose summed power is nearest the sent one's (the
//                                     newest on a tie), none when no other player has one
//   /api/gachimode/list_ranking       {gachi_season_id} -> {top_ranking: [UserInfoCommon] of the first ten, my_ranking:
//                                     {legend_rank, gachi_star}}: the players ranked by the arena battles they played
//                                     within that MasterGachiSeason's start_date..end_date (points gained, then wins);
//                                     legend_rank is the caller's place (0 when not ranked), gachi_star its wins there
//   /api/gachimode/get_reward         {gachi_season_id} -> {gachi_reward: [the MasterGameReward row named by the
//                                     season's reward_id]} (empty when it names none)
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.Json.Nodes;

namespace GameServer
{
    /// <summary>One battle in a user's arena history.</summary>
    public sealed class ArenaBattleEntry
    {
        public string RoomId { get; set; }
        public long Time { get; set; }
        public long Point { get; set; }
        public string Result { get; set; }
        public int Index { get; set; }
        /// <summary>The record's league when the battle was played (null: the record's league).</summary>
        public string League { get; set; }
        /// <summary>The league move of the battle (ArenaJustUpEnum's names), sent as just_up_status.</summary>
        public string JustUp { get; set; }
    }

    /// <summary>A user's record of one arena season.</summary>
    public sealed class ArenaSeasonRecord
    {
        public string UserId { get; set; }
        public string SeasonId { get; set; }
        public long Point { get; set; }
        /// <summary>The league (ArenaLeagueTypeEnum's names: MAIN, MASTER, PLAYOFF), sent as status_league.</summary>
        public string League { get; set; } = "MAIN";
        /// <summary>The play-off's wins needed and matches (as the state says; the league rule's defaults), sent as
        /// total_play_off_win and total_play_off_match.</summary>
        public int TotalPlayOffWin { get; set; } = Arena.DefaultPlayOffWin;
        public int TotalPlayOffMatch { get; set; } = Arena.DefaultPlayOffMatch;
        /// <summary>The points that take a MAIN player to the play-off, sent as next_play_off_point.</summary>
        public long NextPlayOffPoint { get; set; } = Arena.DefaultNextPlayOffPoint;
        /// <summary>The current (or last) play-off's wins, losses and draws.</summary>
        public int PlayOffWin { get; set; }
        public int PlayOffLose { get; set; }
        public int PlayOffDraw { get; set; }
        public long OldPoint { get; set; }
        public long BestPoint { get; set; }
        public int OldRank { get; set; }
        public int Win { get; set; }
        public int Lose { get; set; }
        public int Draw { get; set; }
        public int GiveUp { get; set; }
        public int Disconnect { get; set; }
        public long MaxDamage { get; set; }
        public int Streak { get; set; }
        /// <summary>The team of the last battle (deck_1 of end_battle, UserMonster objects), as JSON.</summary>
        public string Deck { get; set; }
        public List<ArenaBattleEntry> History { get; set; } = new List<ArenaBattleEntry>();
    }

    /// <summary>One monster of a 1v1 team kept in the PvP history.</summary>
    public sealed class PvpHistoryEntry
    {
        public string UserId { get; set; }
        public string CardSessionId { get; set; }
        public long SumPower { get; set; }
        public string MonsterId { get; set; }
        /// <summary>The UserMonster object as sent, JSON.</summary>
        public string UserMonster { get; set; }
        public long Time { get; set; }
    }

    public sealed partial class State
    {
        /// <summary>The 1v1 teams sent to /api/pvp/inserthistorypvp, oldest first.</summary>
        public List<PvpHistoryEntry> PvpHistory { get; set; } = new List<PvpHistoryEntry>();
        /// <summary>Online arena records ("user/season" keys).</summary>
        public Dictionary<string, ArenaSeasonRecord> ArenaRecords { get; set; } = new Dictionary<string, ArenaSeasonRecord>();
        /// <summary>Offline arena records ("user/season" keys).</summary>
        public Dictionary<string, ArenaSeasonRecord> ArenaOfflineRecords { get; set; } = new Dictionary<string, ArenaSeasonRecord>();
    }

    internal static class Arena
    {
        public const long WinPoint = 30;
        public const long StreakPoint = 5;
        public const long LossPoint = 15;
        public const long DefaultNextPlayOffPoint = 100;
        public const long PlayOffPointStep = 100;
        public const int DefaultPlayOffWin = 2;
        public const int DefaultPlayOffMatch = 3;
        public const long PointShowBadge = 100;

        public static void Map(Server s)
        {
            s.Map("/api/arena/end_battle", c => EndBattle(c, c.State.ArenaRecords), Access.Token, mutates: true);
            s.Map("/api/arena/end_battle_offline", c => EndBattle(c, c.State.ArenaOfflineRecords), Access.Token, mutates: true);
            s.Map("/api/arena/get_arena_achievement", Totals, Access.Token);
            s.Map("/api/arena/get_achivement", c => Achievement(c, c.State.ArenaRecords, "MasterArenaSeason"), Access.Token);
            s.Map("/api/arena/get_achivement_offline", c => Achievement(c, c.State.ArenaOfflineRecords, "MasterArenaSeasonOffline"), Access.Token);
            s.Map("/api/arena/get_ranking_list", c => Ranking(c, c.State.ArenaRecords, false), Access.Token);
            s.Map("/api/arena/get_ranking_list_offline", c => Ranking(c, c.State.ArenaOfflineRecords, false), Access.Token);
            s.Map("/api/arena/get_near_ranking", c => Ranking(c, c.State.ArenaRecords, true), Access.Token);
            s.Map("/api/arena/get_mvp_list", Mvp, Access.Token);
            s.Map("/api/arena/get_top1_all_season", Top1, Access.Token);
            s.Map("/api/arena/get_arena_point_history", c => History(c, c.State.ArenaRecords, false), Access.Token);
            s.Map("/api/arena/get_arena_point_history_offline", c => History(c, c.State.ArenaOfflineRecords, false), Access.Token);
            s.Map("/api/arena/get_playoff_history", c => History(c, c.State.ArenaRecords, true), Access.Token);
            s.Map("/api/pvp/inserthistorypvp", InsertPvpHistory, Access.Token, mutates: true);
            s.Map("/api/pvp/gethistorypvp", GetPvpHistory, Access.Token);
            s.Map("/api/gachimode/list_ranking", GachiRanking, Access.Token);
            s.Map("/api/gachimode/get_reward", GachiReward, Access.Token);
        }

        /// <summary>The three monsters of the request's team (monster_1..3) as history entries of the caller.</summary>
        private static List<PvpHistoryEntry> PvpTeam(ApiCall call)
        {
            List<PvpHistoryEntry> team = new List<PvpHistoryEntry>();
            for (int i = 1; i <= 3; i++)
            {
                JsonNode n;
                if (call.Json == null || !call.Json.TryGetPropertyValue("monster_" + i, out n) || !(n is JsonObject o)) continue;
                team.Add(new PvpHistoryEntry
                {
                    UserId = call.User.UserId,
                    CardSessionId = o["card_session_id"]?.ToString(),
                    SumPower = o["sum_power"] is JsonValue v && v.TryGetValue(out long p) ? p : 0,
                    MonsterId = o["monster_id"]?.ToString(),
                    UserMonster = o["user_monster"]?.ToJsonString(),
                    Time = Clock.NowMs(),
                });
            }
            return team;
        }

        private static ApiReply InsertPvpHistory(ApiCall call)
        {
            List<PvpHistoryEntry> team = PvpTeam(call);
            if (team.Count != 3) return Envelope.Error(Envelope.INVALID_DATA, "monster_1, monster_2 and monster_3 are needed");
            lock (call.State.SyncRoot) call.State.PvpHistory.AddRange(team);
            return Envelope.Ok(call, new JsonObject());
        }

        private static ApiReply GetPvpHistory(ApiCall call)
        {
            List<PvpHistoryEntry> team = PvpTeam(call);
            long power = team.Count > 0 ? team[0].SumPower : 0;
            JsonArray data = new JsonArray();
            lock (call.State.SyncRoot)
            {
                IGrouping<string, PvpHistoryEntry> nearest = call.State.PvpHistory.Where(h => h.UserId != call.User.UserId && h.UserMonster != null)
                    .GroupBy(h => h.CardSessionId).OrderBy(g => Math.Abs(g.First().SumPower - power)).ThenByDescending(g => g.First().Time).FirstOrDefault();
                if (nearest != null)
                    foreach (PvpHistoryEntry h in nearest.Take(3)) data.Add(new JsonObject { ["user_monster"] = JsonNode.Parse(h.UserMonster) });
            }
            return Envelope.Ok(call, new JsonObject { ["history_data"] = data });
        }

        private static ArenaSeasonRecord Record(Dictionary<string, ArenaSeasonRecord> table, string userId, string seasonId, bool create)
        {
            ArenaSeasonRecord r;
            if (!table.TryGetValue(userId + "/" + seasonId, out r) && create)
                table[userId + "/" + seasonId] = r = new ArenaSeasonRecord { UserId = userId, SeasonId = seasonId };
            return r;
        }

        /// <summary>The season's records, best first (points, then wins, then fewer losses).</summary>
        private static List<ArenaSeasonRecord> Ranked(Dictionary<string, ArenaSeasonRecord> table, string seasonId)
        {
            return table.Values.Where(r => r.SeasonId == seasonId)
                .OrderByDescending(r => r.Point).ThenByDescending(r => r.Win).ThenBy(r => r.Lose).ThenBy(r => r.UserId, StringComparer.Ordinal).ToList();
        }

        private static int RankOf(Dictionary<string, ArenaSeasonRecord> table, ArenaSeasonRecord r)
        {
            return r == null ? 0 : Ranked(table, r.SeasonId).IndexOf(r) + 1;   // 0 for a record not in the table
        }

        /// <summary>A season record in UserArenaSeason.ParseObjectFromServer keys (plus the ranking row keys).</summary>
        private static JsonObject Row(ApiCall call, Dictionary<string, ArenaSeasonRecord> table, ArenaSeasonRecord r)
        {
            JsonObject o = new JsonObject
            {
                ["season_id"] = r.SeasonId,
                ["old_rank"] = r.OldRank,
                ["current_rank"] = RankOf(table, r),
                ["current_point"] = r.Point,
                ["current_rank_point"] = r.Point,
                ["status_league"] = r.League,
                ["total_play_off_win"] = r.TotalPlayOffWin,
                ["total_play_off_match"] = r.TotalPlayOffMatch,
                ["next_play_off_point"] = r.NextPlayOffPoint,
                ["play_off_win"] = r.PlayOffWin,
                ["play_off_lose"] = r.PlayOffLose,
                ["play_off_draw"] = r.PlayOffDraw,
                ["starterThreshold"] = DefaultNextPlayOffPoint,
                ["stepThreshold"] = PlayOffPointStep,
                ["point_show_badge"] = PointShowBadge,
                ["old_rank_point"] = r.OldPoint,
                ["best_point"] = r.BestPoint,
                ["win"] = r.Win,
                ["lose"] = r.Lose,
                ["draw"] = r.Draw,
                ["lose_give_up"] = r.GiveUp,
                ["lose_disconnect"] = r.Disconnect,
                ["max_damage"] = r.MaxDamage,
                ["super_win"] = r.Streak,
                ["monster_list"] = (r.Deck == null ? null : JsonNode.Parse(r.Deck) as JsonArray) ?? new JsonArray(),
            };
            User u = call.State.FindUser(r.UserId);
            JsonObject info = u == null ? null : StartPath.UserInfoCommon(u);
            if (info != null) o["user_info_common"] = info;
            return o;
        }

        private static ApiReply EndBattle(ApiCall call, Dictionary<string, ArenaSeasonRecord> table)
        {
            string seasonId = call.Str("season_id");
            string roomId = call.Str("room_id", string.Empty);
            if (string.IsNullOrEmpty(seasonId)) return Envelope.Error(Envelope.INVALID_DATA, "season_id is needed");
            string me = call.User.UserId;
            string winner = call.Str("winner", string.Empty);
            string winType = call.Str("win_type", "NORMAL");
            JsonObject data;
            lock (call.State.SyncRoot)
            {
                ArenaSeasonRecord r = Record(table, me, seasonId, true);
                int oldRank = RankOf(table, r);
                long oldPoint = r.Point;
                long battlePoint = 0, streakPoint = 0;
                string result, justUp = "NONE";
                ArenaBattleEntry played = roomId.Length > 0 ? r.History.FirstOrDefault(h => h.RoomId == roomId) : null;
                if (played != null)
                {
                    result = played.Result;
                    justUp = played.JustUp ?? justUp;
                }
                else
                {
                    if (winner == me)
                    {
                        result = "WIN";
                        streakPoint = StreakPoint * r.Streak;
                        battlePoint = WinPoint + streakPoint;
                        r.Win++;
                        r.Streak++;
                    }
                    else if (winner.Length == 0 || winType == "DRAW")
                    {
                        result = "DRAW";
                        r.Draw++;
                        r.Streak = 0;
                    }
                    else
                    {
                        result = winType == "GIVE_UP" ? "GIVE_UP" : winType == "DISCONNECT" ? "DISCONNECT" : "LOSE";
                        battlePoint = -Math.Min(LossPoint, r.Point);
                        r.Lose++;
                        if (result == "GIVE_UP") r.GiveUp++;
                        if (result == "DISCONNECT") r.Disconnect++;
                        r.Streak = 0;
                    }
                    r.OldPoint = r.Point;
                    r.OldRank = oldRank;
                    r.Point += battlePoint;
                    r.BestPoint = Math.Max(r.BestPoint, r.Point);
                    r.MaxDamage = Math.Max(r.MaxDamage, call.Long("max_damage_1"));
                    JsonNode deck;
                    if (call.Json.TryGetPropertyValue("deck_1", out deck) && deck is JsonArray) r.Deck = deck.ToJsonString();
                    if (r.League == "PLAYOFF")
                    {
                        if (result == "WIN") r.PlayOffWin++;
                        else if (result == "DRAW") r.PlayOffDraw++;
                        else r.PlayOffLose++;
                        if (r.PlayOffWin >= r.TotalPlayOffWin) justUp = "PLAYOFF_TO_MASTER";
                        else if (r.PlayOffWin + r.PlayOffLose + r.PlayOffDraw >= r.TotalPlayOffMatch) justUp = "PLAYOFF_TO_MAIN";
                    }
                    else if (r.League == "MAIN" && r.Point >= r.NextPlayOffPoint) justUp = "MAIN_TO_PLAYOFF";
                    r.History.Insert(0, new ArenaBattleEntry { RoomId = roomId, Time = Clock.NowMs(), Point = battlePoint, Result = result, Index = r.Win + r.Lose + r.Draw, League = r.League, JustUp = justUp });
                    if (justUp == "MAIN_TO_PLAYOFF")
                    {
                        r.League = "PLAYOFF";
                        r.PlayOffWin = r.PlayOffLose = r.PlayOffDraw = 0;
                    }
                    else if (justUp == "PLAYOFF_TO_MASTER") r.League = "MASTER";
                    else if (justUp == "PLAYOFF_TO_MAIN")
                    {
                        r.League = "MAIN";
                        r.NextPlayOffPoint += PlayOffPointStep;
                    }
                }
                data = Row(call, table, r);
                data["old_rank"] = oldRank;
                data["old_point"] = oldPoint;
                data["battle_point"] = battlePoint;
                data["battle_point_origin"] = battlePoint - streakPoint;
                data["super_win_point"] = streakPoint;
                data["time_point"] = 1;
                data["win_type"] = winType;
                data["winner"] = winner;
                data["just_up_status"] = justUp;
                data["over_time"] = call.Bool("over_time");
                data["total_damage"] = call.Long("total_damage_1");
                data["total_damage_enemy"] = call.Long("total_damage_2");
                data["last_best_point"] = r.BestPoint;
                // No bonus points in this stand-in's point rule; the caller's monsters that died in this battle.
                data["kill_monster_bonus_point"] = new JsonArray();
                JsonNode died;
                data["merged_died_user_monster_ids"] = call.Json.TryGetPropertyValue("died_user_monsters_1", out died) && died is JsonArray
                    ? died.DeepClone() : new JsonArray();
            }
            return Envelope.Ok(call, new JsonObject { ["data"] = data });
        }

        private static ApiReply Totals(ApiCall call)
        {
            lock (call.State.SyncRoot)
            {
                List<ArenaSeasonRecord> mine = call.State.ArenaRecords.Values.Where(r => r.UserId == call.User.UserId).ToList();
                return Envelope.Ok(call, new JsonObject
                {
                    ["total_win"] = mine.Sum(r => r.Win),
                    ["total_lose"] = mine.Sum(r => r.Lose),
                    ["total_draw"] = mine.Sum(r => r.Draw),
                    ["total_give_up"] = mine.Sum(r => r.GiveUp),
                    ["total_disconnect"] = mine.Sum(r => r.Disconnect),
                });
            }
        }

        private static IEnumerable<string> Seasons(ApiCall call)
        {
            JsonNode n;
            if (call.Json != null && call.Json.TryGetPropertyValue("season_list", out n) && n is JsonArray a)
                foreach (JsonNode s in a) if (s != null) yield return s.ToString();
        }

        /// <summary>Whether the master season row (of the given table) runs now: start_date..end_season_date.</summary>
        private static bool Running(ApiCall call, string seasonTable, string seasonId)
        {
            JsonObject season = Envelope.ParseObject(call.Server.Master.GetRow(seasonTable, seasonId));
            long now = Clock.NowMs();
            return season != null && Envelope.Long(season, "start_date") <= now && now <= Envelope.Long(season, "end_season_date");
        }

        private static ApiReply Achievement(ApiCall call, Dictionary<string, ArenaSeasonRecord> table, string seasonTable)
        {
            string userId = call.Str("user_id", call.User.UserId);
            JsonArray list = new JsonArray();
            JsonObject best = null;
            lock (call.State.SyncRoot)
            {
                List<ArenaSeasonRecord> records = Seasons(call).Select(s => Record(table, userId, s, false)
                    ?? (Running(call, seasonTable, s) ? new ArenaSeasonRecord { UserId = userId, SeasonId = s } : null)).Where(r => r != null).ToList();
                foreach (ArenaSeasonRecord r in records) list.Add(Row(call, table, r));
                ArenaSeasonRecord top = table.Values.Where(r => r.UserId == userId).OrderByDescending(r => r.BestPoint).FirstOrDefault();
                if (top != null) best = Row(call, table, top);
            }
            // No result in any season: no best record (the client reads a missing one as none).
            JsonObject body = new JsonObject { ["data"] = list };
            if (best != null) body["best_achievement"] = best;
            return Envelope.Ok(call, body);
        }

        private static ApiReply Ranking(ApiCall call, Dictionary<string, ArenaSeasonRecord> table, bool near)
        {
            string seasonId = call.Str("season_id", "0");
            JsonArray list = new JsonArray();
            JsonObject mine = new JsonObject();
            lock (call.State.SyncRoot)
            {
                List<ArenaSeasonRecord> ranked = Ranked(table, seasonId);
                ArenaSeasonRecord me = Record(table, call.User.UserId, seasonId, false);
                int myRank = me == null ? 0 : ranked.IndexOf(me) + 1;
                long from, to;
                if (near)
                {
                    long d = call.Long("distance", 5);
                    from = myRank == 0 ? Math.Max(1, ranked.Count - d) : myRank - d;
                    to = myRank == 0 ? ranked.Count : myRank + d;
                }
                else
                {
                    from = call.Long("from_rank", 1);
                    to = call.Long("to_rank", ranked.Count);
                }
                for (int i = 0; i < ranked.Count; i++)
                    if (i + 1 >= from && i + 1 <= to) list.Add(Row(call, table, ranked[i]));
                // A player without a result this season gets an unranked row (rank 0, no points).
                mine = Row(call, table, me ?? new ArenaSeasonRecord { UserId = call.User.UserId, SeasonId = seasonId });
            }
            return Envelope.Ok(call, new JsonObject { ["data"] = list, ["my_ranking"] = mine, ["ranking_time"] = Clock.NowMs() });
        }

        private static ApiReply Mvp(ApiCall call)
        {
            string seasonId = call.Str("season_id", "0");
            JsonArray list = new JsonArray();
            lock (call.State.SyncRoot)
                foreach (ArenaSeasonRecord r in call.State.ArenaRecords.Values.Where(r => r.SeasonId == seasonId && r.MaxDamage > 0)
                             .OrderByDescending(r => r.MaxDamage).ThenBy(r => r.UserId, StringComparer.Ordinal).Take(10))
                    list.Add(Row(call, call.State.ArenaRecords, r));
            return Envelope.Ok(call, new JsonObject { ["data"] = list, ["ranking_time"] = Clock.NowMs() });
        }

        private static ApiReply Top1(ApiCall call)
        {
            JsonArray list = new JsonArray();
            lock (call.State.SyncRoot)
                foreach (string season in call.State.ArenaRecords.Values.Select(r => r.SeasonId).Distinct().OrderBy(s => s, StringComparer.Ordinal))
                    list.Add(Row(call, call.State.ArenaRecords, Ranked(call.State.ArenaRecords, season)[0]));
            return Envelope.Ok(call, new JsonObject { ["data"] = list });
        }

        /// <summary>The published MasterGachiSeason row of the request's gachi_season_id, or null.</summary>
        private static JsonObject GachiSeason(ApiCall call)
        {
            return Envelope.ParseObject(call.Server.Master.GetRow("MasterGachiSeason", call.Str("gachi_season_id", string.Empty)));
        }

        private static ApiReply GachiRanking(ApiCall call)
        {
            JsonObject season = GachiSeason(call);
            if (season == null) return Envelope.Error(Envelope.INVALID_DATA, "no such gachi season");
            long start = Envelope.Long(season, "start_date"), end = Envelope.Long(season, "end_date");
            JsonArray top = new JsonArray();
            int myPlace = 0, myWins = 0;
            lock (call.State.SyncRoot)
            {
                var ranked = call.State.ArenaRecords.Values
                    .Select(r => new { r.UserId, Battles = r.History.Where(h => h.Time >= start && h.Time <= end).ToList() })
                    .Where(x => x.Battles.Count > 0)
                    .GroupBy(x => x.UserId)
                    .Select(g => new { UserId = g.Key, Point = g.Sum(x => x.Battles.Sum(h => h.Point)), Wins = g.Sum(x => x.Battles.Count(h => h.Result == "WIN")) })
                    .OrderByDescending(x => x.Point).ThenByDescending(x => x.Wins).ThenBy(x => x.UserId, StringComparer.Ordinal).ToList();
                for (int i = 0; i < ranked.Count; i++)
                {
                    if (ranked[i].UserId == call.User.UserId) { myPlace = i + 1; myWins = ranked[i].Wins; }
                    User u = call.State.FindUser(ranked[i].UserId);
                    JsonObject info = i < 10 && u != null ? StartPath.UserInfoCommon(u) : null;
                    if (info != null) top.Add(info);
                }
            }
            // No gachi level is kept here: gachi_rank is left out (the client reads 0).
            return Envelope.Ok(call, new JsonObject { ["top_ranking"] = top, ["my_ranking"] = new JsonObject { ["legend_rank"] = myPlace, ["gachi_star"] = myWins } });
        }

        private static ApiReply GachiReward(ApiCall call)
        {
            JsonObject season = GachiSeason(call);
            if (season == null) return Envelope.Error(Envelope.INVALID_DATA, "no such gachi season");
            JsonArray list = new JsonArray();
            JsonObject reward = Envelope.ParseObject(call.Server.Master.GetRow("MasterGameReward", Envelope.Str(season, "reward_id", string.Empty)));
            if (reward != null) list.Add(reward);
            return Envelope.Ok(call, new JsonObject { ["gachi_reward"] = list });
        }

        private static ApiReply History(ApiCall call, Dictionary<string, ArenaSeasonRecord> table, bool playOff)
        {
            string seasonId = call.Str("season_id", "0");
            long distance = call.Long("distance", 100);
            JsonArray list = new JsonArray();
            JsonObject body = new JsonObject();
            lock (call.State.SyncRoot)
            {
                ArenaSeasonRecord r = Record(table, call.User.UserId, seasonId, false);
                if (r != null)
                    foreach (ArenaBattleEntry h in r.History.Where(h => !playOff || (h.League ?? r.League) == "PLAYOFF").Take((int)Math.Max(0, distance)))
                        list.Add(new JsonObject
                        {
                            ["room_id"] = h.RoomId,
                            ["battle_time"] = h.Time,
                            ["point_received"] = h.Point,
                            ["battle_result"] = h.Result,
                            ["battle_index"] = h.Index,
                            ["league_index"] = 0,
                            ["master_league_battle"] = h.League ?? r.League,
                        });
                JsonObject info = StartPath.UserInfoCommon(call.User);
                if (info != null) body["user_info_common"] = info;
                body["best_point"] = r == null ? 0 : r.BestPoint;
            }
            body["list_history"] = list;
            return Envelope.Ok(call, body);
        }
    }
}
