// Stand-in of the game's server: the notification websocket /noti5/ws?tok={token} (InfoWSService, InfoWSResultService,
// Com.Lanbeto.Noti5.Protobuf). Each frame is a Noti5MessageClient {1: msg_type, 2: msg bytes} in the protobuf wire format,
// written and read with GuildSocket.Pb.
//   on open                 -> CONNECT_SUCCESS {} to a connection whose token is a known user's, else TOKEN_INVALID {}
//   PING {}                 -> nothing (the client's 5-second heartbeat only keeps the connection)
//   a good-job vote given   -> EVENT {MondraMsg {1: GOODJOB, 2: GoodJob {1: receive_id}}} to every open connection of the
//   (/api/goodjob/go ADD)      user who received it (Friends.GoodJob calls GoodJob here)
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Pb = GameServer.GuildSocket.Pb;

namespace GameServer
{
    internal static class InfoSocket
    {
        public const string Path = "/noti5/ws";
        private const int PING = 0, EVENT = 1, CONNECT_SUCCESS = 2, TOKEN_INVALID = 3;
        private const int GOODJOB = 0;

        public static void Map(Server s)
        {
            s.Sockets.OnOpen(Path, c => _ = c.Send(Frame(c.User != null ? CONNECT_SUCCESS : TOKEN_INVALID, new byte[0])));
            s.Sockets.OnMessage(Path, (c, data, binary) => OnMessage(s, c, data));
        }

        private static Task OnMessage(Server s, WsConnection c, byte[] data)
        {
            long type = Pb.Long(Pb.Read(data), 1);
            if (type != PING) s.Log("noti5 socket: message type " + type + " ignored");
            return Task.CompletedTask;
        }

        /// <summary>Tells the receiver's open connections that a good-job vote came for it.</summary>
        public static void GoodJob(Server s, string receiverId)
        {
            Pb goodJob = new Pb();
            goodJob.Str(1, receiverId);
            Pb mondra = new Pb();
            mondra.Varint(1, GOODJOB);
            mondra.Bytes(2, goodJob.ToArray());
            byte[] frame = Frame(EVENT, mondra.ToArray());
            List<WsConnection> to = s.Sockets.Connections.Where(c => c.Path == Path && c.User != null && c.User.UserId == receiverId).ToList();
            foreach (WsConnection c in to) _ = c.Send(frame);
            s.Log("noti5 good job for " + receiverId + " sent to " + to.Count + " connection(s)");
        }

        private static byte[] Frame(int type, byte[] msg)
        {
            Pb p = new Pb();
            p.Varint(1, (ulong)type);
            p.Bytes(2, msg);
            return p.ToArray();
        }
    }
}
