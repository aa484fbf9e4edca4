/*
 * Estimates how far the local UTC clock is from an NTP server's clock. FetchTime sends one 48-byte
 * UDP request to port 123 on the first address resolved for TimeServer, stamping the local send
 * time into it with SetDate. It then reads the server's timestamps back with GetMilliSeconds and
 * stores the difference, in milliseconds, in OffsetTime. All timestamps count from BaseTime, the
 * NTP epoch.
 */
using System;
using System.Net;
using System.Net.Sockets;

public class NTPClient
{
    const byte NTPDataLength = 48;
    const byte offOriginateTimestamp = 24;
    const byte offReceiveTimestamp = 32;
    const byte offTransmitTimestamp = 40;
    static readonly DateTime BaseTime = new DateTime(1900, 1, 1, 0, 0, 0);
    /// <summary>
    /// Shared buffer for both the request and the reply; each FetchTime call overwrites it.
    /// </summary>
    byte[] NTPData = new byte[NTPDataLength];

    /// <summary>
    /// Milliseconds to add to local UTC time to get server time; it changes only when FetchTime
    /// returns true.
    /// </summary>
    public long OffsetTime;
    public string TimeServer = "time.apple.com";

    /// <summary>
    /// Reads a big-endian 64-bit timestamp: four bytes of whole seconds, then four bytes of a
    /// 1/2^32 fraction, returned as milliseconds. For seconds 2 and fraction 0x80000000, the result
    /// is 2*1000 + 0x80000000*1000/0x100000000 = 2500.
    /// </summary>
    long GetMilliSeconds(byte offset)
    {
        long ul1 = (long)NTPData [offset + 0] << 24 | (long)NTPData [offset + 1] << 16 | (long)NTPData [offset + 2] << 8 | (long)NTPData [offset + 3];
        long ul2 = (long)NTPData [offset + 4] << 24 | (long)NTPData [offset + 5] << 16 | (long)NTPData [offset + 6] << 8 | (long)NTPData [offset + 7];
        return ul1 * 1000 + ul2 * 1000 / 0x100000000L;
    }

    /// <summary>
    /// Inverse of GetMilliSeconds: 2500 ms after BaseTime gives intpart 2 and fractpart
    /// 500*0x100000000/1000 = 0x80000000, each written most significant byte first.
    /// </summary>
    void SetDate(byte offset, DateTime date)
    {
        
        ulong intpart = 0;
        ulong fractpart = 0;
        ulong totalMilliSeconds = (ulong)(date - BaseTime).TotalMilliseconds;

        intpart = totalMilliSeconds / 1000;                                                     
        fractpart = (totalMilliSeconds % 1000 * 0x100000000L) / 1000;                           

        ulong milliseconds = intpart;
        for (int i = 3; i >= 0; i--)
        {
            NTPData [offset + i] = (byte)(milliseconds % 256);
            milliseconds /= 256;
        }

        milliseconds = fractpart;
        for (int i = 7; i >= 4; i--)
        {
            NTPData [offset + i] = (byte)(milliseconds % 256);
            milliseconds /= 256;
        }
    }

    public bool FetchTime(int TimeOut = 2000)
    {
        try
        {
            var addresslist = Dns.GetHostEntry(TimeServer);

            if (addresslist.AddressList.Length < 1)
                return false;

            IPEndPoint ep = new IPEndPoint(addresslist.AddressList [0], 123);

            Socket s = new Socket(
				ep.AddressFamily,
				SocketType.Dgram,
				ProtocolType.Udp);

            s.SendTimeout = TimeOut;
            s.ReceiveTimeout = TimeOut;

            // The low three bits of the first byte are the mode, 3 here for a client request; the
            // reply check below expects 4.
            NTPData [0] = 0x1B;      

            for (int i = 1; i < NTPDataLength; i++)
                NTPData [i] = 0;

            s.Connect(ep);

            // The server copies this transmit timestamp into the originate field of its reply,
            // which is read back below.
            SetDate(offTransmitTimestamp, DateTime.UtcNow);
            s.Send(NTPData);
            int i32DataReceived = s.Receive(NTPData);
            long requestReceived = (long)(DateTime.UtcNow - BaseTime).TotalMilliseconds;

            if (i32DataReceived < NTPDataLength || (NTPData [0] & 0x7) != 4) 
                return false;

            long receive = GetMilliSeconds(offReceiveTimestamp);
            long originate = GetMilliSeconds(offOriginateTimestamp);
            long transmit = GetMilliSeconds(offTransmitTimestamp);
            // Standard NTP offset ((T2 - T1) + (T3 - T4)) / 2, which cancels network delay when it
            // is the same in both directions. Example: originate 1000, receive 1600, transmit 1610
            // and local arrival 1210 give (600 - (-400)) / 2 = 500, so the server runs 500 ms
            // ahead.
            OffsetTime = ((receive - originate) - (requestReceived - transmit)) / 2;
            return true;
        } catch (Exception)
        {
            return false;
        }
    }
}
