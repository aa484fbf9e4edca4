// Stand-in of the game's server: the room websocket /ws/protobuf/connect (MultiManager, MultiService, Gameprotobuf)
// used by PvP and the arena. Each frame is a MessagePackage {1: type, 2: message bytes, 3: package type, 4: version}
// (protobuf wire format, read and written here). Rooms live in State.PvpRooms; a connection is in at most one room.
//   PING                                 -> PONG (startup setting time_ping = 1: the client pings each second)
//   SEARCH_ROOM {1 user_id, 5 room_type, 6 passcode, 7 auto_match, 13 user_custom_data, 20 season, 26 require_bot,
//                32/33 bot rules}        -> an open room of that type and season (searchable, not started, not full,
//                                           another master; with a passcode: the room of that passcode) as
//                                           SEARCH_ROOM_RESULT {1 [ShownRoom]}. Ranked (PVP_GACHI*) auto-match with
//                                           no such room: when another player searched the same season within
//                                           SearchWindowMs, EXIST_MATCH_ENEMY_GACHI {1 allow_bot=false} (this one
//                                           makes the room the other then finds); else, when the search allows a
//                                           bot, EXIST_MATCH_ENEMY_GACHI {allow_bot=true} (the client plays its own
//                                           bot); else nothing (the client searches again). A 1v1 auto-match
//                                           (PVP_NORMAL) with no room, when another player searched so within
//                                           SearchWindowMs, gets EXIST_MATCH (this one makes the room the other then
//                                           finds). Other searches with no
//                                           room get an empty SEARCH_ROOM_RESULT; a 1v1 auto-match (PVP_NORMAL) that
//                                           asks for a bot also gets BOT_INFO_MATCHING {1 name, 2 the user data of the
//                                           latest other player who searched so, playing its first three monsters}
//                                           (the team its bot plays), or NO_BOT
//                                           when none did (the client makes up its bot).
//   CREATE_ROOM {1 name, 2 passcode, 3 type, 4/5 min/max point, 6/7 max a/b, 10 friends only, 13 room data, 14 user
//                data, 16 attributes, 26 message, 28 for bot, 30 season, 33/34 guild only, 31/32/38
//                arena rank/class/league} -> ACCEPT_ROOM {1 user_id, 2 name, 3 RoomDto, 4 [PlayerDto]}: the sender is
//                                           the room's master and only member; a co-op room is told to the
//                                           host's guild (GuildSocket.NotifyBattle)
//   JOIN_ROOM {1 room_id, 2 passcode, 5 data, 6 skip_passcode, ...}, JOIN_ROOM_MATCHING (the auto-match's join, the same
//                fields)                 -> ACCEPT_ROOM to every member (the joiner's
//                                           id); ERROR {1 code, 2 text} when the room is gone, started, full or the
//                                           passcode differs
//   QUIT_ROOM                            -> QUIT_ROOM {1 user_id, 2 name, 3 team, 4 members} to the others; the
//                                           master leaving a room not yet started closes it (CLOSE_ROOM {1 room_id})
//   CHANGE_SLOT {1 user_id, 2 slot, 3 team}, USER_CUSTOM_DATA {1 user_id, 2 data} -> kept and sent to every member
//   ROOM_CUSTOM_DATA {1 room_id, 2 data} -> kept and sent to the other members
//   UPDATE_SLOTS {1 [TeamInfo {1 user_id, 2 slot, 3 team}]} -> from the master: kept, and sent to every member as
//                                           SERVER_UPDATE_TEAM (the same list)
//   ALLOW_SEARCH {1 allow}               -> the room is (not) found by searches (a co-op room is from its making)
//   CHANGE_PASSCODE {1 passcode}         -> from the master: kept (a passcode search then finds the room)
//   CHANGE_MAX_PLAYER {1 max_a, 2 max_b} -> from the master: kept, and sent to every member
//   KICK {1 user_id, 2 kicked_by}        -> from the master: sent to every member, then the kicked member leaves as
//                                           by QUIT_ROOM
//   START_GAME {1 at_least}              -> from the master, with at least that many members: the room starts and
//                                           every member gets START_GAME
//   BEGIN_TICK {1 duration}              -> BEGIN_TICK {1 duration, 2 tick_at, 3 server_time} to every member;
//                                           GET_TICK -> the room's BEGIN_TICK to the sender
//   GAMETALK / PRIVATE_GAMETALK          -> relayed unchanged to the other members
//   UPDATE_BATTLE_RESULT_GACHI           -> no answer (the result is kept from /api/arena/end_battle, Arena.cs)
//   CANCEL_MATCHING                      -> no answer; the sender's ranked search is forgotten
// A member whose connection closes leaves its room as by QUIT_ROOM (the others are told).
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using Wire = GameServer.GuildSocket.Pb;

namespace GameServer
{
    /// <summary>A player in a websocket room.</summary>
    public sealed class PvpMember
    {
        public string UserId { get; set; }
        public string Name { get; set; }
        public string ConnectionId { get; set; }
        public uint Slot { get; set; }
        public int Team { get; set; }
        public bool Master { get; set; }
        public byte[] CustomData { get; set; }
        public int ArenaRank { get; set; }
        public string ArenaClass { get; set; }
        public string StatusLeague { get; set; }
    }

    /// <summary>A websocket room (co-op, PvP or arena).</summary>
    public sealed class PvpRoom
    {
        public string Id { get; set; }
        public string Name { get; set; }
        public string Passcode { get; set; }
        public int Type { get; set; }
        public string SeasonId { get; set; }
        public string StageId { get; set; }
        public string PointType { get; set; }
        public int MaxA { get; set; }
        public int MaxB { get; set; }
        public int AtLeastPlayer { get; set; }
        public bool ForBot { get; set; }
        public bool AllowSearch { get; set; }
        public bool Started { get; set; }
        public long CreatedAt { get; set; }
        public long TickAt { get; set; }
        public int TickDuration { get; set; }
        public byte[] CustomData { get; set; }
        /// <summary>A co-op room's conditions (its leader level range, attributes, friends or guild only, message).</summary>
        public long MinPoint { get; set; }
        public long MaxPoint { get; set; }
        public List<string> Attributes { get; set; } = new List<string>();
        public bool CheckFriend { get; set; }
        public bool CheckGuild { get; set; }
        public string GuildId { get; set; }
        public string Message { get; set; }
        public List<PvpMember> Members { get; set; } = new List<PvpMember>();
        public string MasterId { get { PvpMember m = Members.FirstOrDefault(x => x.Master); return m == null ? null : m.UserId; } }
    }

    /// <summary>A player's last room search.</summary>
    public sealed class PvpSearch
    {
        public string UserId { get; set; }
        public int Type { get; set; }
        public string SeasonId { get; set; }
        public long Time { get; set; }
        /// <summary>The searcher's name and user data (PlayerData bytes), kept for 1v1 auto-match searches.</summary>
        public string Name { get; set; }
        public byte[] Data { get; set; }
    }

    public sealed partial class State
    {
        /// <summary>Open websocket rooms by id.</summary>
        public Dictionary<string, PvpRoom> PvpRooms { get; set; } = new Dictionary<string, PvpRoom>();
        /// <summary>Last ranked or 1v1 auto-match search of each user (user id keys).</summary>
        public Dictionary<string, PvpSearch> PvpSearches { get; set; } = new Dictionary<string, PvpSearch>();
        /// <summary>Name and user data (PlayerData) of each user's last 1v1 auto-match search (user id keys): the
        /// teams the bots of other players' searches play.</summary>
        public Dictionary<string, PvpSearch> PvpBotTeams { get; set; } = new Dictionary<string, PvpSearch>();
        /// <summary>Messages the room socket answered, in order ("TYPE user").</summary>
        public List<string> PvpLog { get; set; } = new List<string>();
    }

    internal static class ProtobufSocket
    {
        public const string Path = "/ws/protobuf/connect";
        public const long SearchWindowMs = 6000;
        private const string RoomKey = "pvp-room";
        private const int ERROR = 0, GAMETALK = 3, PRIVATE_GAMETALK = 4, CREATE_ROOM = 9, JOIN_ROOM = 10, ACCEPT_ROOM = 11,
            QUIT_ROOM = 12, PING = 13, PONG = 14, START_GAME = 15, CHANGE_SLOT = 17, KICK = 21, CLOSE_ROOM = 24, ROOM_CUSTOM_DATA = 26,
            USER_CUSTOM_DATA = 27, SEARCH_ROOM = 28, SEARCH_ROOM_RESULT = 29, ALLOW_SEARCH = 31, CHANGE_MAX_PLAYER = 35, SERVER_UPDATE_TEAM = 36,
            UPDATE_SLOTS = 38, KEEP_CONNECT = 39, CHANGE_PASSCODE = 40,
            BEGIN_TICK = 42, GET_TICK = 43, EXIST_MATCH = 44, JOIN_ROOM_MATCHING = 47, EXIST_MATCH_ENEMY_GACHI = 53, UPDATE_BATTLE_RESULT_GACHI = 57,
            CANCEL_MATCHING = 60, BOT_INFO_MATCHING = 61, NO_BOT = 62;
        private const int MULTI = 0, PVP_NORMAL = 1, PVP_GACHI = 2, PVP_GACHI_OFFLINE = 3;
        private const uint ROOM_NOT_FOUND = 1, ROOM_FULL = 2, WRONG_PASSCODE = 3, NOT_IN_ROOM = 4;

        public static void Map(Server s)
        {
            s.Sockets.OnMessage(Path, (c, data, binary) => OnMessage(s, c, data));
            s.Sockets.OnClose(Path, c => OnClose(s, c));
            // The client pings on a wall-clock timer (time_ping seconds) and drops the socket when no PONG came for
            // connect_time_out seconds of game time; frames run faster than the wall clock here, so it pings each second.
            if (!s.StartupSettings.ContainsKey("time_ping")) s.StartupSettings["time_ping"] = 1;
        }

        private sealed class Out
        {
            public WsConnection To;
            public byte[] Frame;
        }

        private static async Task OnMessage(Server s, WsConnection c, byte[] data)
        {
            Dictionary<int, List<object>> pack = Wire.Read(data);
            int type = (int)Wire.Long(pack, 1);
            Dictionary<int, List<object>> m = Wire.Read(Wire.Bytes(pack, 2) ?? new byte[0]);
            if (type != PING) s.Log("protobuf socket: " + IncomingName(type) + " from " + UserIdOf(c));
            List<Out> outs = new List<Out>();
            List<WsConnection> open = s.Sockets.Connections.Where(x => x.Path == Path && x.IsOpen).ToList();
            lock (s.State.SyncRoot)
            {
                DropClosed(s.State, open);
                switch (type)
                {
                    case PING: outs.Add(To(c, PONG, new byte[0])); break;
                    case KEEP_CONNECT: break;
                    case SEARCH_ROOM: Search(s, c, m, outs); break;
                    case CREATE_ROOM: Create(s, c, m, outs); break;
                    case JOIN_ROOM:
                    case JOIN_ROOM_MATCHING: Join(s, c, m, open, outs); break;
                    case QUIT_ROOM: Quit(s, c, open, outs); break;
                    case CHANGE_SLOT: ChangeSlot(s, c, m, open, outs); break;
                    case USER_CUSTOM_DATA: UserData(s, c, m, open, outs); break;
                    case ROOM_CUSTOM_DATA: RoomData(s, c, m, open, outs); break;
                    case UPDATE_SLOTS: UpdateSlots(s, c, m, Wire.Bytes(pack, 2) ?? new byte[0], open, outs); break;
                    case ALLOW_SEARCH:
                        { PvpRoom r = RoomOf(s.State, c); if (r != null) r.AllowSearch = Wire.Long(m, 1) != 0; }
                        break;
                    case CHANGE_MAX_PLAYER: MaxPlayers(s, c, m, Wire.Bytes(pack, 2) ?? new byte[0], open, outs); break;
                    case KICK: Kick(s, c, m, Wire.Bytes(pack, 2) ?? new byte[0], open, outs); break;
                    case CHANGE_PASSCODE:
                        {
                            PvpRoom r = RoomOf(s.State, c);
                            if (r != null && r.MasterId == UserIdOf(c)) r.Passcode = string.IsNullOrEmpty(Wire.Str(m, 1)) ? null : Wire.Str(m, 1);
                        }
                        break;
                    case START_GAME: Start(s, c, m, open, outs); break;
                    case BEGIN_TICK: Tick(s, c, (int)Wire.Long(m, 1), true, open, outs); break;
                    case GET_TICK: Tick(s, c, 0, false, open, outs); break;
                    case GAMETALK:
                    case PRIVATE_GAMETALK:
                        {
                            PvpRoom r = RoomOf(s.State, c);
                            if (r != null) foreach (WsConnection x in Others(r, c, open)) outs.Add(To(x, type, Wire.Bytes(pack, 2) ?? new byte[0]));
                        }
                        break;
                    case UPDATE_BATTLE_RESULT_GACHI: break;   // the result is kept from /api/arena/end_battle (Arena.cs)
                    case CANCEL_MATCHING: s.State.PvpSearches.Remove(UserIdOf(c)); break;
                    default:
                        s.Log("protobuf socket: message type " + type + " ignored");
                        break;
                }
                LogOuts(s.State, outs);
            }
            foreach (Out o in outs) await o.To.Send(o.Frame).ConfigureAwait(false);
        }

        private static async Task OnClose(Server s, WsConnection c)
        {
            List<Out> outs = new List<Out>();
            lock (s.State.SyncRoot)
            {
                if (RoomOf(s.State, c) != null) s.Log("protobuf socket: connection of " + UserIdOf(c) + " closed in a room");
                Leave(s, c, null, outs);
                LogOuts(s.State, outs);
            }
            foreach (Out o in outs) await o.To.Send(o.Frame).ConfigureAwait(false);
        }

        /// <summary>Each out-frame's type and addressee into PvpLog (the caller holds the state's lock).</summary>
        private static void LogOuts(State st, List<Out> outs)
        {
            foreach (Out o in outs) st.PvpLog.Add(Name(Wire.Long(Wire.Read(o.Frame), 1)) + " " + (o.To.User != null ? o.To.User.UserId : "?"));
        }

        private static string Name(long type)
        {
            switch (type)
            {
                case ERROR: return "ERROR";
                case ACCEPT_ROOM: return "ACCEPT_ROOM";
                case QUIT_ROOM: return "QUIT_ROOM";
                case PONG: return "PONG";
                case START_GAME: return "START_GAME";
                case CHANGE_SLOT: return "CHANGE_SLOT";
                case KICK: return "KICK";
                case CHANGE_MAX_PLAYER: return "CHANGE_MAX_PLAYER";
                case CLOSE_ROOM: return "CLOSE_ROOM";
                case USER_CUSTOM_DATA: return "USER_CUSTOM_DATA";
                case SEARCH_ROOM_RESULT: return "SEARCH_ROOM_RESULT";
                case SERVER_UPDATE_TEAM: return "SERVER_UPDATE_TEAM";
                case BEGIN_TICK: return "BEGIN_TICK";
                case EXIST_MATCH: return "EXIST_MATCH";
                case EXIST_MATCH_ENEMY_GACHI: return "EXIST_MATCH_ENEMY_GACHI";
                case BOT_INFO_MATCHING: return "BOT_INFO_MATCHING";
                case NO_BOT: return "NO_BOT";
                default: return type.ToString();
            }
        }

        private static string IncomingName(int type)
        {
            switch (type)
            {
                case SEARCH_ROOM: return "SEARCH_ROOM";
                case CREATE_ROOM: return "CREATE_ROOM";
                case JOIN_ROOM: return "JOIN_ROOM";
                case JOIN_ROOM_MATCHING: return "JOIN_ROOM_MATCHING";
                case START_GAME: return "START_GAME";
                case GAMETALK: return "GAMETALK";
                case GET_TICK: return "GET_TICK";
                case UPDATE_SLOTS: return "UPDATE_SLOTS";
                case UPDATE_BATTLE_RESULT_GACHI: return "UPDATE_BATTLE_RESULT_GACHI";
                case CANCEL_MATCHING: return "CANCEL_MATCHING";
                case CHANGE_PASSCODE: return "CHANGE_PASSCODE";
                default: return Name(type);
            }
        }

        private static Out To(WsConnection c, int type, byte[] message)
        {
            Wire w = new Wire();
            w.Varint(1, (ulong)type);
            w.Bytes(2, message);
            w.Varint(3, 1);
            return new Out { To = c, Frame = w.ToArray() };
        }

        private static Out Error(WsConnection c, uint code, string text)
        {
            Wire w = new Wire();
            w.Varint(1, code);
            w.Str(2, text);
            return To(c, ERROR, w.ToArray());
        }

        private static string UserIdOf(WsConnection c)
        {
            return c.User != null ? c.User.UserId : c.Id;
        }

        private static PvpRoom RoomOf(State st, WsConnection c)
        {
            object id;
            PvpRoom r;
            if (c.Items.TryGetValue(RoomKey, out id) && st.PvpRooms.TryGetValue((string)id, out r) && r.Members.Any(x => x.ConnectionId == c.Id)) return r;
            return null;
        }

        private static IEnumerable<WsConnection> Members(PvpRoom r, List<WsConnection> open)
        {
            return r.Members.Select(m => open.FirstOrDefault(x => x.Id == m.ConnectionId)).Where(x => x != null);
        }

        private static IEnumerable<WsConnection> Others(PvpRoom r, WsConnection c, List<WsConnection> open)
        {
            return Members(r, open).Where(x => x.Id != c.Id);
        }

        /// <summary>Drops members whose connection is gone, and the rooms left empty.</summary>
        private static void DropClosed(State st, List<WsConnection> open)
        {
            foreach (PvpRoom r in st.PvpRooms.Values.ToList())
            {
                r.Members.RemoveAll(m => open.All(x => x.Id != m.ConnectionId));
                if (r.Members.Count == 0) st.PvpRooms.Remove(r.Id);
                else if (!r.Members.Any(m => m.Master)) r.Members[0].Master = true;
            }
        }

        private static bool IsRanked(int type)
        {
            return type == PVP_GACHI || type == PVP_GACHI_OFFLINE;
        }

        private static bool Searchable(PvpRoom r, int type, string seasonId, string me)
        {
            return r.Type == type && r.AllowSearch && !r.Started && !r.ForBot && r.Members.Count < Math.Max(2, r.MaxA + r.MaxB)
                && (!IsRanked(type) || (r.SeasonId ?? string.Empty) == (seasonId ?? string.Empty)) && r.MasterId != me;
        }

        private static void Search(Server s, WsConnection c, Dictionary<int, List<object>> m, List<Out> outs)
        {
            State st = s.State;
            string me = UserIdOf(c);
            int type = (int)Wire.Long(m, 5);
            string passcode = Wire.Str(m, 6);
            bool auto = Wire.Long(m, 7) != 0;
            string season = Wire.Str(m, 20);
            bool bot = Wire.Long(m, 26) != 0 || Wire.Long(m, 32) != 0 || Wire.Long(m, 33) != 0;
            long now = Clock.NowMs();
            List<PvpRoom> rooms;
            if (!string.IsNullOrEmpty(passcode))
                rooms = st.PvpRooms.Values.Where(r => r.Type == type && r.Passcode == passcode && !r.Started && r.MasterId != me).ToList();
            else
                rooms = st.PvpRooms.Values.Where(r => Searchable(r, type, season, me)).OrderBy(r => r.CreatedAt).ToList();
            bool other = auto && string.IsNullOrEmpty(passcode) && rooms.Count == 0
                         && st.PvpSearches.Values.Any(x => x.UserId != me && x.Type == type && x.SeasonId == season && now - x.Time <= SearchWindowMs
                                                           && !st.PvpRooms.Values.Any(r => r.Members.Any(p => p.UserId == x.UserId)));
            if (IsRanked(type) && auto && string.IsNullOrEmpty(passcode))
            {
                if (rooms.Count > 0)
                {
                    st.PvpSearches.Remove(me);
                    outs.Add(To(c, SEARCH_ROOM_RESULT, Result(rooms.Take(1))));
                    return;
                }
                if (other || bot)
                {
                    st.PvpSearches.Remove(me);
                    Wire w = new Wire();
                    w.Varint(1, other ? 0UL : 1UL);
                    outs.Add(To(c, EXIST_MATCH_ENEMY_GACHI, w.ToArray()));
                    s.Log("protobuf socket: " + me + " matched " + (other ? "another player (makes the room)" : "a bot"));
                    return;
                }
                st.PvpSearches[me] = new PvpSearch { UserId = me, Type = type, SeasonId = season, Time = now };
                return;
            }
            if (type == PVP_NORMAL && other)
            {
                // Another player searches 1v1 too: this one makes the room (ScenePvPAutojoin.OnExistMacth) the other then finds.
                st.PvpSearches.Remove(me);
                outs.Add(To(c, EXIST_MATCH, new byte[0]));
                s.Log("protobuf socket: " + me + " matched another player (makes the room)");
                return;
            }
            outs.Add(To(c, SEARCH_ROOM_RESULT, Result(rooms.Take(20))));
            if (type != PVP_NORMAL || !auto || !string.IsNullOrEmpty(passcode)) return;
            st.PvpSearches[me] = new PvpSearch { UserId = me, Type = type, Time = now };
            byte[] mine = Wire.Bytes(m, 13);
            if (bot)
            {
                PvpSearch team = st.PvpBotTeams.Values.Where(x => x.UserId != me).OrderBy(x => x.Time).LastOrDefault();
                Wire w = new Wire();
                if (team != null)
                {
                    // The bot plays the first three monsters of the team (PlayerData 12 select_monster) unless it names its picks.
                    Wire picks = new Wire();
                    if (!Wire.Read(team.Data).ContainsKey(12)) for (ulong i = 0; i < 3; i++) picks.Varint(12, i);
                    w.Str(1, team.Name);
                    w.Bytes(2, team.Data.Concat(picks.ToArray()).ToArray());
                }
                outs.Add(To(c, team != null ? BOT_INFO_MATCHING : NO_BOT, w.ToArray()));
                s.Log("protobuf socket: " + me + (team != null ? " gets the bot team of " + team.Name : " gets no bot team"));
            }
            if (mine != null && mine.Length > 0)
                st.PvpBotTeams[me] = new PvpSearch { UserId = me, Type = type, Time = now, Data = mine,
                    Name = c.User != null && !string.IsNullOrEmpty(c.User.Nickname) ? c.User.Nickname : c.UserName };
        }

        private static byte[] Result(IEnumerable<PvpRoom> rooms)
        {
            Wire w = new Wire();
            foreach (PvpRoom r in rooms)
            {
                Wire x = new Wire();
                x.Str(1, r.Id);
                x.Str(2, r.Name);
                x.Varint(3, (ulong)r.Type);
                x.Varint(4, (ulong)(r.Started ? 3 : r.Members.Count >= Math.Max(2, r.MaxA + r.MaxB) ? 2 : 1));
                x.Str(5, r.MasterId);
                x.Varint(6, (ulong)r.Members.Count);
                x.Varint(7, string.IsNullOrEmpty(r.Passcode) ? 0UL : 1UL);
                x.Varint(8, r.CheckFriend ? 1UL : 0UL);
                x.Str(9, r.StageId);
                x.Bytes(10, r.CustomData ?? new byte[0]);
                x.Varint(11, (ulong)r.MinPoint);
                x.Varint(12, (ulong)r.MaxPoint);
                x.Varint(13, (ulong)r.MaxA);
                x.Varint(14, (ulong)r.MaxB);
                foreach (string a in r.Attributes) x.Str(19, a);
                x.Varint(20, r.AllowSearch ? 1UL : 0UL);
                x.Str(21, r.Message);
                x.Varint(23, r.CheckGuild ? 1UL : 0UL);
                x.Str(24, r.GuildId);
                w.Bytes(1, x.ToArray());
            }
            return w.ToArray();
        }

        private static byte[] RoomDto(PvpRoom r)
        {
            Wire w = new Wire();
            w.Str(1, r.Id);
            w.Varint(2, (ulong)(r.Started ? 3 : r.Members.Count >= Math.Max(2, r.MaxA + r.MaxB) ? 2 : 1));
            w.Varint(3, string.IsNullOrEmpty(r.Passcode) ? 0UL : 1UL);
            w.Str(4, r.Passcode);
            w.Str(5, r.Name);
            w.Varint(6, (ulong)r.Members.Count);
            w.Str(10, r.PointType);
            w.Str(11, r.MasterId);
            w.Varint(12, (ulong)r.MaxA);
            w.Varint(13, (ulong)r.MaxB);
            w.Varint(14, (ulong)r.Type);
            w.Str(17, r.StageId);
            if (r.CustomData != null) w.Bytes(18, r.CustomData);
            w.Varint(19, (ulong)r.CreatedAt);
            w.Varint(24, r.AllowSearch ? 1UL : 0UL);
            w.Varint(25, (ulong)r.AtLeastPlayer);
            w.Varint(32, r.Started ? 1UL : 0UL);
            return w.ToArray();
        }

        private static byte[] PlayerDto(PvpMember p)
        {
            Wire w = new Wire();
            w.Str(1, p.UserId);
            w.Str(2, p.Name);
            w.Varint(4, p.Master ? 1UL : 0UL);
            w.Varint(5, p.Slot);
            w.Varint(6, (ulong)p.Team);
            if (p.CustomData != null) w.Bytes(8, p.CustomData);
            w.Varint(13, (ulong)p.ArenaRank);
            w.Str(14, p.ArenaClass);
            w.Str(15, p.StatusLeague);
            return w.ToArray();
        }

        private static byte[] Accept(PvpRoom r, PvpMember who)
        {
            Wire w = new Wire();
            w.Str(1, who.UserId);
            w.Str(2, who.Name);
            w.Bytes(3, RoomDto(r));
            foreach (PvpMember p in r.Members) w.Bytes(4, PlayerDto(p));
            return w.ToArray();
        }

        private static PvpMember Member(WsConnection c, byte[] data, Dictionary<int, List<object>> m, int rank, int cls, int league)
        {
            return new PvpMember
            {
                UserId = UserIdOf(c),
                Name = c.User != null && !string.IsNullOrEmpty(c.User.Nickname) ? c.User.Nickname : c.UserName,
                ConnectionId = c.Id,
                CustomData = data,
                ArenaRank = (int)Wire.Long(m, rank),
                ArenaClass = Wire.Str(m, cls),
                StatusLeague = Wire.Str(m, league),
            };
        }

        private static void Create(Server s, WsConnection c, Dictionary<int, List<object>> m, List<Out> outs)
        {
            State st = s.State;
            Leave(s, c, null, outs);
            PvpRoom r = new PvpRoom
            {
                Id = Guid.NewGuid().ToString("N").Substring(0, 12),
                Name = Wire.Str(m, 1),
                Passcode = Wire.Str(m, 2),
                Type = (int)Wire.Long(m, 3),
                MaxA = (int)Wire.Long(m, 6),
                MaxB = (int)Wire.Long(m, 7),
                PointType = Wire.Str(m, 9),
                StageId = Wire.Str(m, 12),
                CustomData = Wire.Bytes(m, 13),
                AtLeastPlayer = (int)Wire.Long(m, 25),
                ForBot = Wire.Long(m, 28) != 0,
                SeasonId = Wire.Str(m, 30),
                CreatedAt = Clock.NowMs(),
                MinPoint = Wire.Long(m, 4),
                MaxPoint = Wire.Long(m, 5),
                Attributes = Wire.Strs(m, 16),
                CheckFriend = Wire.Long(m, 10) != 0,
                CheckGuild = Wire.Long(m, 33) != 0,
                GuildId = Wire.Str(m, 34),
                Message = Wire.Str(m, 26),
            };
            r.AllowSearch = r.Type == MULTI;   // co-op rooms are found from the start (their client sends no ALLOW_SEARCH)
            PvpMember me = Member(c, Wire.Bytes(m, 14), m, 31, 32, 38);
            me.Master = true;
            if (r.Type == MULTI) me.Slot = 1;   // co-op rooms: slot 1 is the host's, joiners take the next free one
            r.Members.Add(me);
            st.PvpRooms[r.Id] = r;
            st.PvpSearches.Remove(me.UserId);
            c.Items[RoomKey] = r.Id;
            s.Log("protobuf socket: " + me.UserId + " made room " + r.Id + " (type " + r.Type + ", season " + r.SeasonId + ")");
            outs.Add(To(c, ACCEPT_ROOM, Accept(r, me)));
            if (r.Type == MULTI) foreach (GuildRec g in st.Guilds.Values.Where(g => g.Member(me.UserId) != null)) GuildSocket.NotifyBattle(s, g.Id);
        }

        private static void Join(Server s, WsConnection c, Dictionary<int, List<object>> m, List<WsConnection> open, List<Out> outs)
        {
            State st = s.State;
            string id = Wire.Str(m, 1) ?? string.Empty;
            PvpRoom r;
            if (!st.PvpRooms.TryGetValue(id, out r) || r.Started) { outs.Add(Error(c, ROOM_NOT_FOUND, "room " + id + " is not open")); return; }
            if (r.Members.Count >= Math.Max(2, r.MaxA + r.MaxB)) { outs.Add(Error(c, ROOM_FULL, "room " + id + " is full")); return; }
            if (!string.IsNullOrEmpty(r.Passcode) && Wire.Long(m, 6) == 0 && Wire.Str(m, 2) != r.Passcode) { outs.Add(Error(c, WRONG_PASSCODE, "wrong passcode")); return; }
            Leave(s, c, r, outs);
            PvpMember me = Member(c, Wire.Bytes(m, 5), m, 11, 12, 13);
            if (r.Type == MULTI) me.Slot = (uint)Enumerable.Range(1, 4).First(n => r.Members.All(x => x.Slot != n));
            r.Members.Add(me);
            st.PvpSearches.Remove(me.UserId);
            c.Items[RoomKey] = r.Id;
            s.Log("protobuf socket: " + me.UserId + " joined room " + r.Id);
            byte[] accept = Accept(r, me);
            foreach (WsConnection x in Members(r, open)) outs.Add(To(x, ACCEPT_ROOM, accept));
        }

        /// <summary>Takes the connection out of its room (unless it is the given one), telling the others.</summary>
        private static void Leave(Server s, WsConnection c, PvpRoom keep, List<Out> outs)
        {
            PvpRoom r = RoomOf(s.State, c);
            c.Items.Remove(RoomKey);
            if (r == null || r == keep) return;
            List<WsConnection> open = s.Sockets.Connections.Where(x => x.Path == Path && x.IsOpen).ToList();
            PvpMember me = r.Members.First(x => x.ConnectionId == c.Id);
            List<WsConnection> others = Others(r, c, open).ToList();
            r.Members.Remove(me);
            if (r.Members.Count == 0 || (me.Master && !r.Started))
            {
                s.State.PvpRooms.Remove(r.Id);
                Wire w = new Wire();
                w.Str(1, r.Id);
                foreach (WsConnection x in others) { outs.Add(To(x, CLOSE_ROOM, w.ToArray())); x.Items.Remove(RoomKey); }
                return;
            }
            if (me.Master) r.Members[0].Master = true;
            Wire q = new Wire();
            q.Str(1, me.UserId);
            q.Str(2, me.Name);
            q.Varint(3, (ulong)me.Team);
            foreach (PvpMember p in r.Members) q.Bytes(4, PlayerDto(p));
            foreach (WsConnection x in others) outs.Add(To(x, QUIT_ROOM, q.ToArray()));
        }

        private static void Quit(Server s, WsConnection c, List<WsConnection> open, List<Out> outs)
        {
            Leave(s, c, null, outs);
        }

        private static void MaxPlayers(Server s, WsConnection c, Dictionary<int, List<object>> m, byte[] msg, List<WsConnection> open, List<Out> outs)
        {
            PvpRoom r = RoomOf(s.State, c);
            if (r == null || r.MasterId != UserIdOf(c)) return;
            r.MaxA = (int)Wire.Long(m, 1);
            r.MaxB = (int)Wire.Long(m, 2);
            foreach (WsConnection x in Members(r, open)) outs.Add(To(x, CHANGE_MAX_PLAYER, msg));
        }

        private static void Kick(Server s, WsConnection c, Dictionary<int, List<object>> m, byte[] msg, List<WsConnection> open, List<Out> outs)
        {
            PvpRoom r = RoomOf(s.State, c);
            PvpMember kicked = r != null && r.MasterId == UserIdOf(c) ? r.Members.FirstOrDefault(x => x.UserId == Wire.Str(m, 1) && !x.Master) : null;
            if (kicked == null) return;
            foreach (WsConnection x in Members(r, open)) outs.Add(To(x, KICK, msg));
            WsConnection k = open.FirstOrDefault(x => x.Id == kicked.ConnectionId);
            if (k != null) Leave(s, k, null, outs);
        }

        private static void ChangeSlot(Server s, WsConnection c, Dictionary<int, List<object>> m, List<WsConnection> open, List<Out> outs)
        {
            PvpRoom r = RoomOf(s.State, c);
            if (r == null) { outs.Add(Error(c, NOT_IN_ROOM, "not in a room")); return; }
            PvpMember p = r.Members.FirstOrDefault(x => x.UserId == Wire.Str(m, 1));
            if (p == null) return;
            p.Slot = (uint)Wire.Long(m, 2);
            p.Team = (int)Wire.Long(m, 3);
            Wire w = new Wire();
            w.Str(1, p.UserId);
            w.Varint(2, p.Slot);
            w.Varint(3, (ulong)p.Team);
            foreach (WsConnection x in Members(r, open)) outs.Add(To(x, CHANGE_SLOT, w.ToArray()));
        }

        private static void UserData(Server s, WsConnection c, Dictionary<int, List<object>> m, List<WsConnection> open, List<Out> outs)
        {
            PvpRoom r = RoomOf(s.State, c);
            if (r == null) { outs.Add(Error(c, NOT_IN_ROOM, "not in a room")); return; }
            PvpMember p = r.Members.FirstOrDefault(x => x.UserId == Wire.Str(m, 1));
            if (p == null) return;
            p.CustomData = Wire.Bytes(m, 2);
            Wire w = new Wire();
            w.Str(1, p.UserId);
            if (p.CustomData != null) w.Bytes(2, p.CustomData);
            foreach (WsConnection x in Members(r, open)) outs.Add(To(x, USER_CUSTOM_DATA, w.ToArray()));
        }

        private static void RoomData(Server s, WsConnection c, Dictionary<int, List<object>> m, List<WsConnection> open, List<Out> outs)
        {
            PvpRoom r = RoomOf(s.State, c);
            if (r == null) { outs.Add(Error(c, NOT_IN_ROOM, "not in a room")); return; }
            r.CustomData = Wire.Bytes(m, 2);
            Wire w = new Wire();
            w.Str(1, r.Id);
            if (r.CustomData != null) w.Bytes(2, r.CustomData);
            foreach (WsConnection x in Others(r, c, open)) outs.Add(To(x, ROOM_CUSTOM_DATA, w.ToArray()));
        }

        private static void UpdateSlots(Server s, WsConnection c, Dictionary<int, List<object>> m, byte[] teams, List<WsConnection> open, List<Out> outs)
        {
            PvpRoom r = RoomOf(s.State, c);
            if (r == null) { outs.Add(Error(c, NOT_IN_ROOM, "not in a room")); return; }
            if (!r.Members.First(x => x.ConnectionId == c.Id).Master) return;
            foreach (byte[] info in m.ContainsKey(1) ? m[1].Cast<byte[]>() : Enumerable.Empty<byte[]>())
            {
                Dictionary<int, List<object>> t = Wire.Read(info);
                PvpMember p = r.Members.FirstOrDefault(x => x.UserId == Wire.Str(t, 1));
                if (p == null) continue;
                p.Slot = (uint)Wire.Long(t, 2);
                p.Team = (int)Wire.Long(t, 3);
            }
            foreach (WsConnection x in Members(r, open)) outs.Add(To(x, SERVER_UPDATE_TEAM, teams));
        }

        private static void Start(Server s, WsConnection c, Dictionary<int, List<object>> m, List<WsConnection> open, List<Out> outs)
        {
            PvpRoom r = RoomOf(s.State, c);
            if (r == null) { outs.Add(Error(c, NOT_IN_ROOM, "not in a room")); return; }
            PvpMember me = r.Members.First(x => x.ConnectionId == c.Id);
            int atLeast = (int)Wire.Long(m, 1);
            // A room made for a bot starts with its master alone (the client plays the bot itself).
            if (!me.Master || (!r.ForBot && r.Members.Count < Math.Max(1, atLeast) && atLeast > 0)) return;
            r.Started = true;
            r.AllowSearch = false;
            s.Log("protobuf socket: room " + r.Id + " started with " + r.Members.Count + " member(s)");
            Wire w = new Wire();
            w.Varint(1, (ulong)Math.Max(0, atLeast));
            foreach (WsConnection x in Members(r, open)) outs.Add(To(x, START_GAME, w.ToArray()));
        }

        private static void Tick(Server s, WsConnection c, int duration, bool begin, List<WsConnection> open, List<Out> outs)
        {
            PvpRoom r = RoomOf(s.State, c);
            if (r == null) { outs.Add(Error(c, NOT_IN_ROOM, "not in a room")); return; }
            long now = Clock.NowMs();
            if (begin) { r.TickAt = now; r.TickDuration = duration; }
            Wire w = new Wire();
            w.Varint(1, (ulong)Math.Max(0, r.TickDuration));
            w.Varint(2, (ulong)r.TickAt);
            w.Varint(3, (ulong)now);
            foreach (WsConnection x in begin ? Members(r, open) : new[] { c }) outs.Add(To(x, BEGIN_TICK, w.ToArray()));
        }
    }
}
