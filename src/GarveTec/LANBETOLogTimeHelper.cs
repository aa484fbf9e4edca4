/*
 * Gives the current UTC time as whole milliseconds since the Unix epoch.
 */
using System;

namespace GarveTec
{
    public class LANBETOLogTimeHelper
    {
        /// <summary>
        /// 1970 01 01 00:00:00
        /// </summary>
        protected static DateTime EPOCH_TIME = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);

        public static long GetCurrentTime()
        {
            // For example, 1.5 seconds after the epoch gives 1500.
            return Convert.ToInt64((DateTime.UtcNow - EPOCH_TIME).TotalSeconds * 1000);
        }
    }
}
