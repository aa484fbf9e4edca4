// Stand-in of the game's server: the My Page hub's paths.
//   /api/multi/searchroom {is_alpha, min_point, max_point, user_point, pass_code, check_friend, lobby}
//                         -> body.roomExist: whether an open co-op room of another player fits the search (the room's
//                         point within min_point..max_point, the caller's user_point within the room's range, same
//                         alpha flag, same pass code and lobby when given, the owner a friend when check_friend)
//   /api/push/getinfo     {notification_id} -> body {notification_id, opened}: the push the player opened the game
//                         from is counted for the user (a blank id is refused, 2)
// GAME_SERVER_NOTICES=<file> (environment, read when the server is made): master rows in the master file's INSERT line
// form that the server's staff publish after the start (news, admin messages); each is set at run time, so the
// client's next master sync (sync_masterdata) takes it.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.Json.Nodes;

namespace GameServer
{
    /// <summary>An open co-op room as the search sees it.</summary>
    public sealed class MultiRoom
    {
        public string RoomId { get; set; }
        public string OwnerId { get; set; }
        /// <summary>The room's own point (its owner's level).</summary>
        public long Point { get; set; }
        /// <summary>The range of user points the room accepts.</summary>
        public long MinPoint { get; set; }
        public long MaxPoint { get; set; } = long.MaxValue;
        public bool IsAlpha { get; set; }
        public string PassCode { get; set; }
        public string Lobby { get; set; }
        public bool IsOpen { get; set; } = true;
    }

    public sealed partial class State
    {
        /// <summary>Co-op rooms open for others to join.</summary>
        public List<MultiRoom> MultiRooms { get; set; } = new List<MultiRoom>();
    }

    public sealed partial class User
    {
        /// <summary>How often the user opened the game from each push notification (getinfo).</summary>
        public Dictionary<string, int> OpenedPushes { get; set; } = new Dictionary<string, int>();
    }

    internal static class MyPage
    {
        public static void Map(Server s)
        {
            s.Map("/api/multi/searchroom", SearchRoom, Access.Token);
            s.Map("/api/push/getinfo", PushOnClick, Access.Token, mutates: true);
            string notices = Environment.GetEnvironmentVariable("GAME_SERVER_NOTICES");
            if (string.IsNullOrEmpty(notices) || !System.IO.File.Exists(notices)) return;
            foreach (string line in System.IO.File.ReadAllLines(notices))
            {
                string table;
                List<KeyValuePair<string, string>> rows;
                if (SqlLine.TryParseInsert(line.Trim(), out table, out rows))
                    foreach (var row in rows) s.Master.SetRow(table, row.Key, row.Value);
            }
        }

        private static ApiReply SearchRoom(ApiCall call)
        {
            bool isAlpha = call.Bool("is_alpha");
            long min = call.Long("min_point"), max = call.Long("max_point", long.MaxValue), point = call.Long("user_point");
            string passCode = call.Str("pass_code"), lobby = call.Str("lobby");
            bool checkFriend = call.Bool("check_friend");
            bool exist;
            lock (call.State.SyncRoot)
            {
                exist = call.State.MultiRooms.Any(r => r.IsOpen && r.OwnerId != call.User.UserId && r.IsAlpha == isAlpha
                    && r.Point >= min && r.Point <= max && point >= r.MinPoint && point <= r.MaxPoint
                    && (string.IsNullOrEmpty(passCode) || passCode == r.PassCode)
                    && (string.IsNullOrEmpty(lobby) || lobby == r.Lobby)
                    && (!checkFriend || call.User.Friends.Contains(r.OwnerId)));
            }
            return Envelope.Ok(call, new JsonObject { ["roomExist"] = exist });
        }

        private static ApiReply PushOnClick(ApiCall call)
        {
            string id = call.Str("notification_id");
            if (string.IsNullOrEmpty(id)) return Envelope.Error(Envelope.INVALID_DATA, "getinfo needs a notification_id");
            int opened;
            lock (call.State.SyncRoot)
            {
                call.User.OpenedPushes.TryGetValue(id, out opened);
                call.User.OpenedPushes[id] = ++opened;
            }
            return Envelope.Ok(call, new JsonObject { ["notification_id"] = id, ["opened"] = opened });
        }
    }
}
