// Stand-in of the game's server: its clock, which may run ahead of the machine's (a new day for the daily logic: login
// bonus, login stamps, daily resets), and the time server the client measures its clock against (TimeHelper,
// NTPClient, setting GAME_NTP_HOST).
//   GAME_SERVER_DAYS_AHEAD=n   (environment, read when the server is made) puts Clock n days ahead of the machine.
//   NTP over UDP on port 123 of GAME_NTP_HOST, when that setting names this machine (127.0.0.1/localhost): answers
//   each request with Clock's time (mode 4, the client's transmit time echoed as originate), so the client's clock
//   follows the stand-in's. Run such a host in its own network namespace (unshare -n) so the port is its own.
using System;
using System.Net;
using System.Net.Sockets;
using System.Threading;

namespace GameServer
{
    public static class ServerTime
    {
        private static readonly DateTime NtpBase = new DateTime(1900, 1, 1, 0, 0, 0, DateTimeKind.Utc);
        private static readonly object Gate = new object();
        private static UdpClient _ntp;

        public static void Map(Server s)
        {
            long days;
            if (long.TryParse(Environment.GetEnvironmentVariable("GAME_SERVER_DAYS_AHEAD"), out days)) Clock.OffsetMs = days * 86400000L;
            string host = Environment.GetEnvironmentVariable("GAME_NTP_HOST");
            if (host == "127.0.0.1" || host == "localhost") StartNtp();
        }

        /// <summary>Starts answering NTP requests on 127.0.0.1:123 (once; false when the port cannot be had).</summary>
        public static bool StartNtp()
        {
            lock (Gate)
            {
                if (_ntp != null) return true;
                try { _ntp = new UdpClient(new IPEndPoint(IPAddress.Loopback, 123)); }
                catch (SocketException) { return false; }
            }
            new Thread(Answer) { IsBackground = true, Name = "ntp stand-in" }.Start();
            return true;
        }

        private static void Answer()
        {
            while (true)
            {
                IPEndPoint from = new IPEndPoint(IPAddress.Any, 0);
                byte[] req;
                try { req = _ntp.Receive(ref from); }
                catch (Exception) { return; }
                if (req.Length < 48) continue;
                byte[] rep = new byte[48];
                rep[0] = 0x1C; // leap 0, version 3, mode 4 (server)
                rep[1] = 1;    // stratum
                Array.Copy(req, 40, rep, 24, 8); // originate = the client's transmit time
                Write(rep, 32, Clock.NowMs());
                Write(rep, 40, Clock.NowMs());
                try { _ntp.Send(rep, rep.Length, from); } catch (Exception) { }
            }
        }

        // An NTP time stamp (seconds since 1900, then a 32-bit fraction, big-endian) of a Unix time in ms.
        private static void Write(byte[] b, int at, long unixMs)
        {
            ulong ms = (ulong)(unixMs + (long)(DateTime.UnixEpoch - NtpBase).TotalMilliseconds);
            ulong sec = ms / 1000, frac = (ms % 1000) * 0x100000000UL / 1000;
            for (int i = 3; i >= 0; i--) { b[at + i] = (byte)(sec & 0xFF); sec >>= 8; }
            for (int i = 7; i >= 4; i--) { b[at + i] = (byte)(frac & 0xFF); frac >>= 8; }
        }
    }
}
