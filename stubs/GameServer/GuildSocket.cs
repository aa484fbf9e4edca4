// Stand-in of the game's server: the guild websocket /ws/guild/connect (MultiGuildService, Guildprotobuf). Each frame
// is a MessagePackage {1: type, 2: message bytes, 3: version} (protobuf wire format, read and written here):
//   GUILD_JOIN_ROOM {1 guild_id, 2 order, ... 8 token}  -> GUILD_ACCEPT_ROOM {1 user_id} and GUILD_CHAT_HISTORY
//                                                         {1 repeated chat} with the guild's messages after "order";
//                                                         a user not in that guild gets GUILD_ERROR {1 code, 2 text}
//   GUILD_PING                                          -> GUILD_PING
//   GUILD_CHAT_ROOM {1 user_id, 2 content, 3 client_order, 5 emoticon...} -> numbered (4 server_order), stamped with
//                                                         the time the stand-in took it (9 time, unix ms), kept in the
//                                                         guild's chat (the history sends it too), and sent to every
//                                                         connection in the room
//   GUILD_API_REQUEST_MESSAGE {1 client_order, 2 api_route, 3 param} -> GUILD_API_RESPONSE_MESSAGE {1 client_order,
//                                                         2 status_code, 3 data}: the route's HTTP handler answers,
//                                                         param/data encrypted with the session key as over HTTP
// Guild.cs pushes GUILD_NOTIFY_MESSAGE {1 user_id, 2 action, 3 target_id, 4 time} to the room on a member change.
// GUILD_NOTIFY_BATTLE {1 guild_id, 2 repeated host_multi room id}: the co-op rooms the guild's members host, sent to the
// room when a member makes one (ProtobufSocket) and to a member joining the room while there are any.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Text.Json.Nodes;
using System.Threading.Tasks;

namespace GameServer
{
    internal static class GuildSocket
    {
        public const string Path = "/ws/guild/connect";
        private const int ERROR = 0, PING = 1, JOIN_ROOM = 2, ACCEPT_ROOM = 3, CHAT_ROOM = 4, CHAT_HISTORY = 5, NOTIFY = 6, NOTIFY_BATTLE = 8, API_REQUEST = 9, API_RESPONSE = 10;
        private const string RoomKey = "guild";

        public static void Map(Server s)
        {
            s.Sockets.OnMessage(Path, (c, data, binary) => OnMessage(s, c, data));
        }

        private static async Task OnMessage(Server s, WsConnection c, byte[] data)
        {
            Dictionary<int, List<object>> pack = Pb.Read(data);
            int type = (int)Pb.Long(pack, 1);
            byte[] msg = Pb.Bytes(pack, 2) ?? new byte[0];
            switch (type)
            {
                case PING:
                    await c.Send(Package(PING, new byte[0])).ConfigureAwait(false);
                    break;
                case JOIN_ROOM:
                    await Join(s, c, Pb.Read(msg)).ConfigureAwait(false);
                    break;
                case CHAT_ROOM:
                    await Chat(s, c, Pb.Read(msg)).ConfigureAwait(false);
                    break;
                case API_REQUEST:
                    await Api(s, c, Pb.Read(msg)).ConfigureAwait(false);
                    break;
                default:
                    s.Log("guild socket: message type " + type + " ignored");
                    break;
            }
        }

        private static byte[] Package(int type, byte[] message)
        {
            Pb w = new Pb();
            w.Varint(1, (ulong)type);
            w.Bytes(2, message);
            w.Varint(3, 1);
            return w.ToArray();
        }

        private static byte[] ChatBytes(GuildChatRec m)
        {
            Pb w = new Pb();
            w.Str(1, m.UserId);
            w.Str(2, m.Content);
            w.Varint(3, m.ClientOrder);
            w.Varint(4, m.ServerOrder);
            w.Varint(5, (ulong)m.Emoticon);
            w.Varint(6, m.IsHide ? 1UL : 0UL);
            w.Varint(7, 0);
            w.Varint(9, (ulong)m.Time);
            return w.ToArray();
        }

        private static async Task Error(WsConnection c, int code, string text)
        {
            Pb w = new Pb();
            w.Varint(1, (ulong)code);
            w.Str(2, text);
            await c.Send(Package(ERROR, w.ToArray())).ConfigureAwait(false);
        }

        private static async Task Join(Server s, WsConnection c, Dictionary<int, List<object>> m)
        {
            string guildId = Pb.Str(m, 1);
            ulong after = (ulong)Pb.Long(m, 2);
            User u = c.User ?? s.State.FindUserByToken(Pb.Str(m, 8));
            GuildRec g;
            byte[] history;
            lock (s.State.SyncRoot)
            {
                if (u == null || !s.State.Guilds.TryGetValue(guildId ?? string.Empty, out g) || g.Member(u.UserId) == null) g = null;
                Pb h = new Pb();
                if (g != null)
                {
                    foreach (GuildChatRec r in g.Chat.Where(r => r.ServerOrder > after)) h.Bytes(1, ChatBytes(r));
                }
                history = h.ToArray();
            }
            if (g == null)
            {
                await Error(c, Guild.NOT_MEMBER, "not a member of guild " + guildId).ConfigureAwait(false);
                return;
            }
            c.User = u;
            c.Items[RoomKey] = g.Id;
            s.Log("guild socket: " + u.UserId + " joined room " + g.Id);
            Pb a = new Pb();
            a.Str(1, u.UserId);
            await c.Send(Package(ACCEPT_ROOM, a.ToArray())).ConfigureAwait(false);
            await c.Send(Package(CHAT_HISTORY, history)).ConfigureAwait(false);
            NotifyBattle(s, g.Id, c);
        }

        private static async Task Chat(Server s, WsConnection c, Dictionary<int, List<object>> m)
        {
            object room;
            if (c.User == null || !c.Items.TryGetValue(RoomKey, out room))
            {
                await Error(c, Guild.NOT_MEMBER, "join a room first").ConfigureAwait(false);
                return;
            }
            GuildChatRec rec;
            lock (s.State.SyncRoot)
            {
                GuildRec g;
                if (!s.State.Guilds.TryGetValue((string)room, out g) || g.Member(c.User.UserId) == null) g = null;
                if (g == null) rec = null;
                else
                {
                    rec = new GuildChatRec { UserId = c.User.UserId, Content = Pb.Str(m, 2) ?? string.Empty, ClientOrder = (ulong)Pb.Long(m, 3),
                        ServerOrder = ++g.LastServerOrder, Emoticon = (int)Pb.Long(m, 5), IsHide = Pb.Long(m, 6) != 0, Time = Clock.NowMs() };
                    g.Chat.Add(rec);
                }
            }
            if (rec == null)
            {
                await Error(c, Guild.NOT_MEMBER, "not a member of the room's guild").ConfigureAwait(false);
                return;
            }
            s.Log("guild socket: chat " + rec.ServerOrder + " in room " + room + " from " + rec.UserId);
            await Room(s, (string)room, Package(CHAT_ROOM, ChatBytes(rec))).ConfigureAwait(false);
        }

        private static async Task Room(Server s, string guildId, byte[] frame)
        {
            foreach (WsConnection x in s.Sockets.Connections)
            {
                object r;
                if (x.Path == Path && x.Items.TryGetValue(RoomKey, out r) && (string)r == guildId) await x.Send(frame).ConfigureAwait(false);
            }
        }

        /// <summary>Pushes GUILD_NOTIFY_BATTLE {1 guild_id, 2 host_multi [room ids]}: the open co-op rooms (type 0)
        /// hosted by the guild's members, to the guild's room, or to one member joining it when there are any; does not wait.</summary>
        public static void NotifyBattle(Server s, string guildId, WsConnection only = null)
        {
            Pb w = new Pb();
            lock (s.State.SyncRoot)
            {
                GuildRec g;
                if (guildId == null || !s.State.Guilds.TryGetValue(guildId, out g)) return;
                List<string> hosts = s.State.PvpRooms.Values.Where(r => r.Type == 0 && !r.Started && r.MasterId != null && g.Member(r.MasterId) != null).Select(r => r.Id).ToList();
                if (only != null && hosts.Count == 0) return;
                w.Str(1, g.Id);
                foreach (string id in hosts) w.Str(2, id);
            }
            byte[] frame = Package(NOTIFY_BATTLE, w.ToArray());
            s.Log("guild socket: battle hosts in room " + guildId + " sent");
            Task.Run(() => only == null ? Room(s, guildId, frame) : only.Send(frame));
        }

        /// <summary>Pushes a notify message (GuildNotifyMessage) to the guild's room; does not wait.</summary>
        public static void Notify(Server s, string guildId, string userId, string action, string targetId)
        {
            if (s == null) return;
            Pb w = new Pb();
            w.Str(1, userId);
            w.Str(2, action);
            w.Str(3, targetId);
            w.Varint(4, (ulong)Clock.NowMs());
            byte[] frame = Package(NOTIFY, w.ToArray());
            Task.Run(() => Room(s, guildId, frame));
        }

        private static async Task Api(Server s, WsConnection c, Dictionary<int, List<object>> m)
        {
            uint order = (uint)Pb.Long(m, 1);
            string route = Pb.Str(m, 2) ?? string.Empty;
            string param = Pb.Str(m, 3) ?? string.Empty;
            ApiHandler h = s.HandlerOf(route);
            int transport = 200;
            string data;
            Session session = c.User == null ? null : s.State.FindSession(c.User.SessionId);
            string key = session == null ? null : session.Key;
            ApiCall call = new ApiCall { Method = "WS", Path = route, RawBody = param, State = s.State, Server = s, User = c.User, Session = session, Json = new JsonObject() };
            ApiReply reply;
            string text = param.Trim();
            if (text.Length > 0 && !text.StartsWith("{", StringComparison.Ordinal) && key != null)
            {
                text = Security.DecryptStringFromBase64(text, key) ?? string.Empty;
                call.Encrypted = true;
            }
            call.Json = Envelope.ParseObject(text.Trim()) ?? new JsonObject();
            if (c.User == null) reply = Envelope.Error(Envelope.TOKEN_EXPIRE, "unknown token: log in first");
            else if (h == null) reply = Envelope.Error(Envelope.UNKNOWN_PATH, "The server stand-in does not answer " + route);
            else
            {
                lock (s.State.SyncRoot)
                {
                    try
                    {
                        reply = h(call) ?? Envelope.Error(Envelope.INVALID_DATA, "no answer");
                    }
                    catch (Exception e)
                    {
                        reply = Envelope.Error(Envelope.INVALID_DATA, "server stand-in error: " + e.Message);
                    }
                }
            }
            data = reply.ToJson().ToJsonString();
            lock (s.CallLog) s.CallLog.Add("WS " + route + " -> " + reply.Status);
            s.Log("WS " + route + " -> " + reply.Status + (call.Encrypted ? " (encrypted) " : " ") + (data.Length > 300 ? data.Substring(0, 300) + "..." : data));
            if (call.Encrypted) data = Security.EncryptStringToBase64(data, key);
            Pb w = new Pb();
            w.Varint(1, order);
            w.Varint(2, (ulong)transport);
            w.Str(3, data);
            await c.Send(Package(API_RESPONSE, w.ToArray())).ConfigureAwait(false);
        }

        /// <summary>The protobuf wire format: varints (wire type 0) and length-delimited fields (wire type 2).</summary>
        internal sealed class Pb
        {
            private readonly MemoryStream _out = new MemoryStream();

            public void Varint(int field, ulong v)
            {
                Raw((ulong)(field << 3));
                Raw(v);
            }

            public void Bytes(int field, byte[] b)
            {
                Raw((ulong)((field << 3) | 2));
                Raw((ulong)b.Length);
                _out.Write(b, 0, b.Length);
            }

            public void Str(int field, string s)
            {
                if (s != null) Bytes(field, Encoding.UTF8.GetBytes(s));
            }

            private void Raw(ulong v)
            {
                do
                {
                    byte b = (byte)(v & 0x7F);
                    v >>= 7;
                    if (v != 0) b |= 0x80;
                    _out.WriteByte(b);
                } while (v != 0);
            }

            public byte[] ToArray()
            {
                return _out.ToArray();
            }

            /// <summary>Field number -> values (ulong for varints and fixed, byte[] for length-delimited).</summary>
            public static Dictionary<int, List<object>> Read(byte[] data)
            {
                Dictionary<int, List<object>> f = new Dictionary<int, List<object>>();
                int i = 0;
                while (i < data.Length)
                {
                    ulong key = ReadVarint(data, ref i);
                    int field = (int)(key >> 3);
                    object v;
                    switch ((int)(key & 7))
                    {
                        case 0: v = ReadVarint(data, ref i); break;
                        case 1: v = BitConverter.ToUInt64(data, i); i += 8; break;
                        case 5: v = (ulong)BitConverter.ToUInt32(data, i); i += 4; break;
                        case 2:
                            int len = (int)ReadVarint(data, ref i);
                            byte[] b = new byte[len];
                            Array.Copy(data, i, b, 0, len);
                            i += len;
                            v = b;
                            break;
                        // Group fields (wire types 3 and 4) throw here. The protobuf format still
                        // defines them, though deprecated, and protobuf parsers read or skip them.
                        default: throw new InvalidDataException("wire type " + (key & 7));
                    }
                    List<object> l;
                    if (!f.TryGetValue(field, out l)) f[field] = l = new List<object>();
                    l.Add(v);
                }
                return f;
            }

            private static ulong ReadVarint(byte[] d, ref int i)
            {
                ulong v = 0;
                for (int shift = 0; ; shift += 7)
                {
                    byte b = d[i++];
                    v |= (ulong)(b & 0x7F) << shift;
                    if ((b & 0x80) == 0) return v;
                }
            }

            public static long Long(Dictionary<int, List<object>> f, int field)
            {
                List<object> l;
                // When a field appears more than once, this keeps the first value, whereas
                // protobuf parsers keep the last value of a non-repeated scalar field.
                return f.TryGetValue(field, out l) && l[0] is ulong ? (long)(ulong)l[0] : 0;
            }

            public static byte[] Bytes(Dictionary<int, List<object>> f, int field)
            {
                List<object> l;
                // When a field appears more than once, this also keeps the first value, whereas
                // protobuf parsers keep the last value of a non-repeated string or bytes field.
                return f.TryGetValue(field, out l) ? l[0] as byte[] : null;
            }

            public static string Str(Dictionary<int, List<object>> f, int field)
            {
                byte[] b = Bytes(f, field);
                return b == null ? null : Encoding.UTF8.GetString(b);
            }

            /// <summary>Every value of a repeated string field.</summary>
            public static List<string> Strs(Dictionary<int, List<object>> f, int field)
            {
                List<object> l;
                return f.TryGetValue(field, out l) ? l.Select(b => Encoding.UTF8.GetString((byte[])b)).ToList() : new List<string>();
            }
        }
    }
}
