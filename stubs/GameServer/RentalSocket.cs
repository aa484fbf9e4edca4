// Stand-in of the game's server: the rental websocket /ws/protobuf/rental/connect (MultiRentalService,
// Rentalprotobuf). Each frame is a RentalPackage {1: type, 2: message bytes, 3: version} in the protobuf wire format,
// read and written with GuildSocket.Pb. The monster and profile travel as opaque CustomData bytes, passed on as they came.
//   PING                                   -> nothing (the client's heartbeat only keeps the connection)
//   CREATE_SESSION {1 user_monster, 2 user_custom_data, 3 accept_ttl, 4 monster_id, 5 rent_users, 6 lat, 7 lng}
//                                          -> SESSION_INFO {1 id, 2 leasing_user {1 name, 2 custom_data}, 3 user_monster}:
//                                             the monster waits for a guest; a second open session of the same
//                                             connection: ERROR {1 code LIMIT_ROOM, 2 msg}. With accept_ttl > 0 a session
//                                             not finished within that many seconds ends with SESSION_TIME_OUT to both.
//   SEARCH_RENTAL {1 lat, 2 lng}           -> SEARCH_RESULT {1 repeated session}: the waiting sessions of other users
//                                             within NEARBY_KM of the searcher (both positions known), not lent to this
//                                             user already (rent_users)
//   JOIN_SESSION {1 session_id, 2 rent_user} -> to the host JOIN_SESSION {1 session_id, 2 rent_user}, to the guest
//                                             ACCEPT_JOIN {1 session_id, 2 leasing_user, 3 monster}; a session that is
//                                             gone: ERROR ROOM_NOT_EXIST, one with a guest already: ERROR FULL_ROOM
//   ACCEPT_RENTAL {}                       -> once host and guest both accepted, FINISH_SESSION {1 session_id,
//                                             2 rental_at, 3 release_at} (ms; release_at = rental_at + the master
//                                             MasterAppSetting rental_expire_time seconds) to both; the rental is kept
//                                             in State.Rentals. Before a guest joined: ERROR NOT_SUPPORT_ACTION
//   QUIT_SESSION {}                        -> the session ends: the other side gets QUIT_SESSION (the host) or
//                                             CLOSED_SESSION (the guest)
// A session whose host connection closed is dropped.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Text.Json.Nodes;
using System.Threading.Tasks;
using Pb = GameServer.GuildSocket.Pb;

namespace GameServer
{
    /// <summary>A finished rental: the host's monster lent to the guest.</summary>
    public sealed class RentalRecord
    {
        public string SessionId { get; set; }
        public string HostUserId { get; set; }
        public string GuestUserId { get; set; }
        public string MonsterId { get; set; }
        /// <summary>The host's user monster lent (the id inside the session's monster data).</summary>
        public string UserMonsterId { get; set; }
        public long RentalAt { get; set; }
        public long ReleaseAt { get; set; }
        /// <summary>Ended early or at its time by one side's release (/api/userrental/release).</summary>
        public bool Released { get; set; }
        /// <summary>What the guest's quests with the monster gave, as the guest last sent it (/api/rental/set_reward).</summary>
        public string RewardList { get; set; }
        public long RentalPoint { get; set; }
    }

    public sealed partial class State
    {
        public List<RentalRecord> Rentals { get; set; } = new List<RentalRecord>();
    }

    internal static class RentalSocket
    {
        public const string Path = "/ws/protobuf/rental/connect";
        public const double NEARBY_KM = 1.0;
        private const int ERROR = 0, PING = 1, CREATE_SESSION = 3, SESSION_INFO = 4, SEARCH_RENTAL = 5, SEARCH_RESULT = 6,
            JOIN_SESSION = 7, ACCEPT_JOIN = 8, ACCEPT_RENTAL = 9, FINISH_SESSION = 10, QUIT_SESSION = 11, CLOSED_SESSION = 12,
            SESSION_TIME_OUT = 13;
        private const int ROOM_NOT_EXIST = 7, NOT_SUPPORT_ACTION = 9, LIMIT_ROOM = 10, FULL_ROOM = 3;

        private sealed class Session
        {
            public string Id;
            public WsConnection Host, Guest;
            public string HostName;
            public byte[] HostData, Monster, GuestUser;
            public string MonsterId;
            public List<string> RentUsers = new List<string>();
            public bool HasPosition;
            public double Lat, Lng;
            public bool HostAccepted, GuestAccepted, Done;
        }

        private static readonly List<Session> Sessions = new List<Session>();

        public static void Map(Server s)
        {
            s.Sockets.OnMessage(Path, (c, data, binary) => OnMessage(s, c, data));
        }

        private static async Task OnMessage(Server s, WsConnection c, byte[] data)
        {
            Dictionary<int, List<object>> pack = Pb.Read(data);
            int type = (int)Pb.Long(pack, 1);
            Dictionary<int, List<object>> msg = Pb.Read(Pb.Bytes(pack, 2) ?? new byte[0]);
            switch (type)
            {
                case PING:
                    break;
                case CREATE_SESSION:
                    await Create(s, c, msg).ConfigureAwait(false);
                    break;
                case SEARCH_RENTAL:
                    await Search(c, msg).ConfigureAwait(false);
                    break;
                case JOIN_SESSION:
                    await Join(c, msg).ConfigureAwait(false);
                    break;
                case ACCEPT_RENTAL:
                    await Accept(s, c).ConfigureAwait(false);
                    break;
                case QUIT_SESSION:
                    await Quit(c).ConfigureAwait(false);
                    break;
                default:
                    s.Log("rental socket: message type " + type + " ignored");
                    break;
            }
        }

        private static string UserId(WsConnection c)
        {
            return c.User != null ? c.User.UserId : c.Id;
        }

        private static void DropClosed()
        {
            lock (Sessions) Sessions.RemoveAll(x => x.Done || !x.Host.IsOpen);
        }

        private static async Task Create(Server s, WsConnection c, Dictionary<int, List<object>> msg)
        {
            DropClosed();
            Session open;
            lock (Sessions) open = Sessions.FirstOrDefault(x => x.Host == c);
            if (open != null)
            {
                await c.Send(Error(LIMIT_ROOM, "can't create or join more than one room")).ConfigureAwait(false);
                return;
            }
            Session session = new Session
            {
                Id = Guid.NewGuid().ToString("N"),
                Host = c,
                HostName = c.UserName ?? (c.User != null ? c.User.Nickname : string.Empty),
                Monster = Pb.Bytes(msg, 1) ?? new byte[0],
                HostData = Pb.Bytes(msg, 2) ?? new byte[0],
                MonsterId = Pb.Str(msg, 4),
                RentUsers = Pb.Strs(msg, 5),
                HasPosition = msg.ContainsKey(6) && msg.ContainsKey(7),
            };
            if (session.HasPosition)
            {
                session.Lat = Double(msg, 6);
                session.Lng = Double(msg, 7);
            }
            lock (Sessions) Sessions.Add(session);
            s.Log("rental session " + session.Id + " opened by " + UserId(c) + " for monster " + session.MonsterId);
            await c.Send(Package(SESSION_INFO, SessionBytes(session))).ConfigureAwait(false);
            long ttl = Pb.Long(msg, 3);
            if (ttl > 0)
            {
                _ = Task.Delay(TimeSpan.FromSeconds(ttl)).ContinueWith(async t =>
                {
                    bool expired;
                    lock (Sessions) expired = !session.Done && Sessions.Remove(session);
                    if (!expired) return;
                    session.Done = true;
                    await session.Host.Send(Package(SESSION_TIME_OUT, new byte[0])).ConfigureAwait(false);
                    if (session.Guest != null) await session.Guest.Send(Package(SESSION_TIME_OUT, new byte[0])).ConfigureAwait(false);
                });
            }
        }

        private static async Task Search(WsConnection c, Dictionary<int, List<object>> msg)
        {
            DropClosed();
            bool hasPosition = msg.ContainsKey(1) && msg.ContainsKey(2);
            double lat = hasPosition ? Double(msg, 1) : 0, lng = hasPosition ? Double(msg, 2) : 0;
            string me = UserId(c);
            List<Session> found;
            lock (Sessions)
                found = Sessions.Where(x => x.Guest == null && UserId(x.Host) != me && !x.RentUsers.Contains(me)
                    && hasPosition && x.HasPosition && DistanceKm(lat, lng, x.Lat, x.Lng) <= NEARBY_KM).ToList();
            Pb result = new Pb();
            foreach (Session x in found) result.Bytes(1, SessionBytes(x));
            await c.Send(Package(SEARCH_RESULT, result.ToArray())).ConfigureAwait(false);
        }

        private static async Task Join(WsConnection c, Dictionary<int, List<object>> msg)
        {
            DropClosed();
            string id = Pb.Str(msg, 1);
            Session session;
            lock (Sessions) session = Sessions.FirstOrDefault(x => x.Id == id && UserId(x.Host) != UserId(c));
            if (session == null)
            {
                await c.Send(Error(ROOM_NOT_EXIST, "Room does not exist")).ConfigureAwait(false);
                return;
            }
            lock (Sessions)
            {
                if (session.Guest == null) session.Guest = c;
            }
            if (session.Guest != c)
            {
                await c.Send(Error(FULL_ROOM, "Room is full")).ConfigureAwait(false);
                return;
            }
            session.GuestUser = Pb.Bytes(msg, 2) ?? new byte[0];
            Pb toHost = new Pb();
            toHost.Str(1, session.Id);
            toHost.Bytes(2, session.GuestUser);
            await session.Host.Send(Package(JOIN_SESSION, toHost.ToArray())).ConfigureAwait(false);
            Pb toGuest = new Pb();
            toGuest.Str(1, session.Id);
            toGuest.Bytes(2, UserBytes(session.HostName, session.HostData));
            toGuest.Bytes(3, MonsterBytes(session.Monster));
            await c.Send(Package(ACCEPT_JOIN, toGuest.ToArray())).ConfigureAwait(false);
        }

        private static async Task Accept(Server s, WsConnection c)
        {
            Session session;
            lock (Sessions) session = Sessions.FirstOrDefault(x => !x.Done && (x.Host == c || x.Guest == c));
            if (session == null || session.Guest == null)
            {
                await c.Send(Error(NOT_SUPPORT_ACTION, "not support action")).ConfigureAwait(false);
                return;
            }
            bool finish;
            lock (Sessions)
            {
                if (session.Host == c) session.HostAccepted = true;
                else session.GuestAccepted = true;
                finish = session.HostAccepted && session.GuestAccepted && !session.Done;
                if (finish)
                {
                    session.Done = true;
                    Sessions.Remove(session);
                }
            }
            if (!finish) return;
            long now = Clock.NowMs();
            RentalRecord record = new RentalRecord
            {
                SessionId = session.Id,
                HostUserId = UserId(session.Host),
                GuestUserId = UserId(session.Guest),
                MonsterId = session.MonsterId,
                UserMonsterId = UserMonsterIdOf(session.Monster),
                RentalAt = now,
                ReleaseAt = now + ExpireSeconds(s) * 1000,
            };
            lock (s.State.SyncRoot) s.State.Rentals.Add(record);
            s.Log("rental session " + session.Id + " finished: " + record.HostUserId + " lends monster " + record.MonsterId + " to " + record.GuestUserId);
            Pb finished = new Pb();
            finished.Str(1, record.SessionId);
            finished.Varint(2, (ulong)record.RentalAt);
            finished.Varint(3, (ulong)record.ReleaseAt);
            byte[] frame = Package(FINISH_SESSION, finished.ToArray());
            await session.Host.Send(frame).ConfigureAwait(false);
            await session.Guest.Send(frame).ConfigureAwait(false);
        }

        private static async Task Quit(WsConnection c)
        {
            Session session;
            lock (Sessions)
            {
                session = Sessions.FirstOrDefault(x => !x.Done && (x.Host == c || x.Guest == c));
                if (session != null)
                {
                    session.Done = true;
                    Sessions.Remove(session);
                }
            }
            if (session == null) return;
            if (session.Host == c)
            {
                if (session.Guest != null) await session.Guest.Send(Package(CLOSED_SESSION, new byte[0])).ConfigureAwait(false);
            }
            else await session.Host.Send(Package(QUIT_SESSION, new byte[0])).ConfigureAwait(false);
        }

        /// <summary>The master MasterAppSetting rental_expire_time (seconds a rental lasts).</summary>
        private static long ExpireSeconds(Server s)
        {
            JsonObject setting = Envelope.ParseObject(s.Master.GetRow("MasterAppSetting", "1"));
            JsonNode n;
            long v = 0;
            if (setting != null && setting.TryGetPropertyValue("rental_expire_time", out n) && n != null) long.TryParse(n.ToString(), out v);
            return v;
        }

        /// <summary>Great-circle distance in km.</summary>
        private static double DistanceKm(double lat1, double lng1, double lat2, double lng2)
        {
            double r = Math.PI / 180;
            double dLat = (lat2 - lat1) * r, dLng = (lng2 - lng1) * r;
            double a = Math.Sin(dLat / 2) * Math.Sin(dLat / 2) + Math.Cos(lat1 * r) * Math.Cos(lat2 * r) * Math.Sin(dLng / 2) * Math.Sin(dLng / 2);
            return 6371 * 2 * Math.Atan2(Math.Sqrt(a), Math.Sqrt(1 - a));
        }

        private static byte[] SessionBytes(Session x)
        {
            Pb p = new Pb();
            p.Str(1, x.Id);
            p.Bytes(2, UserBytes(x.HostName, x.HostData));
            p.Bytes(3, MonsterBytes(x.Monster));
            return p.ToArray();
        }

        private static byte[] UserBytes(string name, byte[] customData)
        {
            Pb p = new Pb();
            p.Str(1, name ?? string.Empty);
            p.Bytes(2, customData ?? new byte[0]);
            return p.ToArray();
        }

        /// <summary>The user monster id of a monster message: field 1 of its CustomData (RentalHelperProto.UserMonster).</summary>
        private static string UserMonsterIdOf(byte[] monster)
        {
            byte[] custom = monster == null ? null : Pb.Bytes(Pb.Read(monster), 1);
            return custom == null ? null : Pb.Str(Pb.Read(custom), 1);
        }

        /// <summary>The monster message as it came (its CustomData field inside).</summary>
        private static byte[] MonsterBytes(byte[] monster)
        {
            return monster ?? new byte[0];
        }

        private static byte[] Error(int code, string text)
        {
            Pb p = new Pb();
            p.Varint(1, (ulong)code);
            p.Str(2, text);
            return Package(ERROR, p.ToArray());
        }

        private static byte[] Package(int type, byte[] message)
        {
            Pb p = new Pb();
            p.Varint(1, (ulong)type);
            p.Bytes(2, message);
            p.Varint(3, 1);
            return p.ToArray();
        }

        private static double Double(Dictionary<int, List<object>> m, int field)
        {
            return BitConverter.Int64BitsToDouble(Pb.Long(m, field));
        }
    }
}
