using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Threading;

/// <summary>
/// Game time. Timestamps are milliseconds since 1970-01-01 UTC. The current time is the machine clock
/// corrected by the offset measured against a time server (NTPClient); the server checks the result
/// against its own time (SceneManager.GetServerTime). The time server is taken from the GAME_NTP_HOST
/// setting; with no setting, or when the query fails, the machine clock is used as it is.
/// The game's calendar (days, weeks, daily time windows "HH:mm") is Japan time, UTC+9.
/// </summary>
public static class TimeHelper
{
    public const long MILISECOND_IN_MINUTE = 60L * 1000L;
    public const long MILISECOND_IN_HOUR = 60L * MILISECOND_IN_MINUTE;
    public const long MILISECOND_IN_DAY = 24L * MILISECOND_IN_HOUR;
    public const int SECOND_IN_HOUR = 3600;
    public const int SECOND_IN_DAY = 24 * SECOND_IN_HOUR;

    private const string NtpHostSetting = "GAME_NTP_HOST";
    private static readonly DateTime Epoch = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);
    private static readonly TimeSpan JpOffset = TimeSpan.FromHours(9);

    private static long ntpOffset;
    private static int ntpRunning;

    /// <summary>Progress of the time check: None, NtpDone (offset measured), CheckDone (server agreed).</summary>
    public static TimeStatus Status = TimeStatus.None;

    /// <summary>When set (server setting get_device_time), the machine clock is used without the offset.</summary>
    public static bool IsCheatGetDeviceTime;

    public static long CurrentTimeStamp()
    {
        long now = (long)(DateTime.UtcNow - Epoch).TotalMilliseconds;
        return IsCheatGetDeviceTime ? now : now + Interlocked.Read(ref ntpOffset);
    }

    /// <summary>Measures the clock offset on a worker thread; done(success) then runs on the main thread.</summary>
    public static void UpdateAyncNtpTime(Action<bool> done = null)
    {
        if (Interlocked.Exchange(ref ntpRunning, 1) == 1)
        {
            // A query is already running; report the state we have.
            if (done != null)
            {
                Loom.QueueOnMainThread(() => done(Status != TimeStatus.None));
            }
            return;
        }
        bool ok = false;
        ThreadUtil.ForceRun(() =>
        {
            ok = FetchOffset();
        }, () =>
        {
            Interlocked.Exchange(ref ntpRunning, 0);
            if (Status == TimeStatus.None)
            {
                Status = TimeStatus.NtpDone;
            }
            if (done != null)
            {
                done(ok);
            }
        });
    }

    /// <summary>Coroutine form of UpdateAyncNtpTime: ends when the offset has been measured.</summary>
    public static IEnumerator UpdateNtpTime()
    {
        bool finished = false;
        UpdateAyncNtpTime(ok => finished = true);
        while (!finished)
        {
            yield return null;
        }
    }

    // Queries the configured time server; keeps offset 0 (the machine clock) without one or on failure.
    private static bool FetchOffset()
    {
        string host = Environment.GetEnvironmentVariable(NtpHostSetting);
        if (string.IsNullOrEmpty(host))
        {
            Interlocked.Exchange(ref ntpOffset, 0L);
            return true;
        }
        NTPClient client = new NTPClient();
        client.TimeServer = host;
        if (client.FetchTime())
        {
            Interlocked.Exchange(ref ntpOffset, client.OffsetTime);
            return true;
        }
        return false;
    }

    // ---- conversions ----

    public static DateTime ConvertTickToDayTime(long timestamp)
    {
        return Epoch.AddMilliseconds(timestamp).ToLocalTime();
    }

    /// <summary>The Japan wall-clock time of a timestamp.</summary>
    public static DateTime ConvertTickToDayTimeJP(long timestamp)
    {
        return DateTime.SpecifyKind(Epoch.AddMilliseconds(timestamp) + JpOffset, DateTimeKind.Unspecified);
    }

    /// <summary>Milliseconds of a date: local and UTC dates give their timestamp; a wall-clock date
    /// (unspecified kind, e.g. from GetJPTime) gives its wall-clock milliseconds.</summary>
    public static long ConvertDateTimeToMiliseconds(DateTime date)
    {
        if (date.Kind == DateTimeKind.Local)
        {
            date = date.ToUniversalTime();
        }
        return (long)(DateTime.SpecifyKind(date, DateTimeKind.Utc) - Epoch).TotalMilliseconds;
    }

    /// <summary>A timestamp as Japan wall-clock milliseconds (comparable with ConvertDateTimeToMiliseconds(GetJPTime())).</summary>
    public static long ParseJpTimeToLocalTime(long timestamp)
    {
        return timestamp + (long)JpOffset.TotalMilliseconds;
    }

    /// <summary>Parses a Japan date-time text in the given format to a timestamp; 0 when it does not parse.</summary>
    public static long StringToUnixTime(string text, string format)
    {
        DateTime date;
        if (string.IsNullOrEmpty(text) || !DateTime.TryParseExact(text, format, CultureInfo.InvariantCulture, DateTimeStyles.None, out date))
        {
            return 0L;
        }
        return (long)(DateTime.SpecifyKind(date - JpOffset, DateTimeKind.Utc) - Epoch).TotalMilliseconds;
    }

    public static DateTime GetJPTime()
    {
        return ConvertTickToDayTimeJP(CurrentTimeStamp());
    }

    public static DateTime GetJPToday()
    {
        return GetJPTime().Date;
    }

    public static DayOfWeekTypeEnum DayOfWeek()
    {
        return (DayOfWeekTypeEnum)(int)GetJPTime().DayOfWeek;
    }

    // ---- day, week, month boundaries (Japan time): of now, or of the time given (a stored 0, never, is the epoch's day) ----

    private static long Now(long time)
    {
        return time == 0 ? CurrentTimeStamp() : time;
    }

    private static long JpWallToTimestamp(DateTime jpWall)
    {
        return (long)(DateTime.SpecifyKind(jpWall - JpOffset, DateTimeKind.Utc) - Epoch).TotalMilliseconds;
    }

    public static long BeginDayTimeStamp()
    {
        return BeginDayTimeStamp(CurrentTimeStamp());
    }

    public static long BeginDayTimeStamp(long time)
    {
        return JpWallToTimestamp(ConvertTickToDayTimeJP(time).Date);
    }

    public static long BeginDayTimeStampJP(long time)
    {
        return BeginDayTimeStamp(time);
    }

    /// <summary>Start of the week (Monday 00:00) holding the time.</summary>
    public static long BeginWeekTimeStamp()
    {
        return BeginWeekTimeStamp(CurrentTimeStamp());
    }

    public static long BeginWeekTimeStamp(long time)
    {
        DateTime day = ConvertTickToDayTimeJP(time).Date;
        int sinceMonday = ((int)day.DayOfWeek + 6) % 7;
        return JpWallToTimestamp(day.AddDays(-sinceMonday));
    }

    public static long BeginMonthTimeStamp(long time)
    {
        DateTime day = ConvertTickToDayTimeJP(time).Date;
        return JpWallToTimestamp(new DateTime(day.Year, day.Month, 1));
    }

    /// <summary>End of the day holding the time (the next day's start).</summary>
    public static long TimeToEndDay()
    {
        return TimeToEndDay(CurrentTimeStamp());
    }

    public static long TimeToEndDay(long time)
    {
        return BeginDayTimeStamp(time) + MILISECOND_IN_DAY;
    }

    /// <summary>End of the week holding the time (the next Monday's start).</summary>
    public static long TimeToEndWeek()
    {
        return TimeToEndWeek(CurrentTimeStamp());
    }

    public static long TimeToEndWeek(long time)
    {
        return BeginWeekTimeStamp(time) + 7L * MILISECOND_IN_DAY;
    }

    /// <summary>Whole days from one time to the other (calendar days, Japan time).</summary>
    public static int DurationInDays(long from, long to)
    {
        return (int)Math.Abs((BeginDayTimeStamp(to) - BeginDayTimeStamp(from)) / MILISECOND_IN_DAY);
    }

    // ---- periods and daily windows ----

    /// <summary>True when the time (0 = now) is in [startDate, endDate) (0 = open end) and on one of the days
    /// (no list = every day).</summary>
    public static bool InDate(long startDate, long endDate, List<DayOfWeekTypeEnum> days = null, long time = 0)
    {
        long now = Now(time);
        if (startDate > 0 && now < startDate)
        {
            return false;
        }
        if (endDate > 0 && now >= endDate)
        {
            return false;
        }
        if (days == null || days.Count == 0)
        {
            return true;
        }
        return days.Contains((DayOfWeekTypeEnum)(int)ConvertTickToDayTimeJP(now).DayOfWeek);
    }

    /// <summary>True when the day is in the list; NONE stands for today. No list = every day.</summary>
    public static bool InDayOfWeek(List<DayOfWeekTypeEnum> days, DayOfWeekTypeEnum day)
    {
        if (days == null || days.Count == 0)
        {
            return true;
        }
        if (day == DayOfWeekTypeEnum.NONE)
        {
            day = DayOfWeek();
        }
        return days.Contains(day);
    }

    private static double SecondsOfDay(string clock)
    {
        TimeSpan span;
        if (string.IsNullOrEmpty(clock) || !TimeSpan.TryParse(clock, CultureInfo.InvariantCulture, out span))
        {
            return -1;
        }
        return span.TotalSeconds;
    }

    private static double NowSecondsOfDay(long time = 0)
    {
        return ConvertTickToDayTimeJP(Now(time)).TimeOfDay.TotalSeconds;
    }

    /// <summary>True when the time of day (0 = now) is in the daily window [start, end) ("HH:mm").</summary>
    public static bool InTime(string startTime, string endTime, long time = 0)
    {
        double start = SecondsOfDay(startTime);
        double end = SecondsOfDay(endTime);
        if (start < 0 || end < 0)
        {
            return false;
        }
        double now = NowSecondsOfDay(time);
        return now >= start && now < end;
    }

    /// <summary>True when today's window has not started yet.</summary>
    public static bool NextTime(string startTime, string endTime)
    {
        double start = SecondsOfDay(startTime);
        return start >= 0 && NowSecondsOfDay() < start;
    }

    /// <summary>Seconds from now to the time of day ("HH:mm") today; negative when it has passed.</summary>
    public static double CheckTimeArena(string clock)
    {
        double at = SecondsOfDay(clock);
        if (at < 0)
        {
            return 0;
        }
        return at - NowSecondsOfDay();
    }

    /// <summary>Seconds left in today's window ending at endTime ("HH:mm"); 0 when it has ended.</summary>
    public static long RemainTime(string endTime)
    {
        double end = SecondsOfDay(endTime);
        return end < 0 ? 0 : Math.Max(0L, (long)(end - NowSecondsOfDay()));
    }

    /// <summary>The start of the next arena round, "HH:mm", said as today or tomorrow.</summary>
    public static string CheckNextTimeArena(string nextTime, bool isAddDay)
    {
        return string.Format(isAddDay ? "Next round tomorrow {0}" : "Next round {0}", ShortClock(nextTime));
    }

    public static string CheckNextTimeArenaInDialog(string nextTime, bool isAddDay)
    {
        return string.Format(isAddDay ? "tomorrow at {0}" : "today at {0}", ShortClock(nextTime));
    }

    private static string ShortClock(string clock)
    {
        double seconds = SecondsOfDay(clock);
        if (seconds < 0)
        {
            return clock;
        }
        TimeSpan span = TimeSpan.FromSeconds(seconds);
        return string.Format("{0:00}:{1:00}", (int)span.TotalHours, span.Minutes);
    }

    // ---- remaining time until a timestamp ----

    private static long RemainMs(long endDate)
    {
        return endDate - CurrentTimeStamp();
    }

    public static int RemainDays(long endDate)
    {
        return (int)Math.Max(0L, RemainMs(endDate) / MILISECOND_IN_DAY);
    }

    public static int RemainHours(long endDate)
    {
        return (int)Math.Max(0L, RemainMs(endDate) / MILISECOND_IN_HOUR);
    }

    public static int RemainMinutes(long endDate)
    {
        return (int)Math.Max(0L, RemainMs(endDate) / MILISECOND_IN_MINUTE);
    }

    /// <summary>Minutes left, counting a started minute as whole; 0 when the time has passed.</summary>
    public static int RemainFullMinutes(long endDate)
    {
        long ms = RemainMs(endDate);
        return ms <= 0 ? 0 : (int)((ms + MILISECOND_IN_MINUTE - 1) / MILISECOND_IN_MINUTE);
    }

    public static int RemainFullMinutesRental(long endDate)
    {
        return RemainFullMinutes(endDate);
    }

    private static long ParseDateText(string text)
    {
        if (string.IsNullOrEmpty(text))
        {
            return 0L;
        }
        double clock = SecondsOfDay(text);
        if (clock >= 0)
        {
            return BeginDayTimeStamp() + (long)(clock * 1000);
        }
        string[] formats = { "yyyy/MM/dd/HH:mm:ss", "yyyy/MM/dd H:mm:ss", "yyyy/MM/dd HH:mm:ss", "yyyy/MM/dd HH:mm", "yyyy-MM-dd HH:mm:ss" };
        foreach (string format in formats)
        {
            long parsed = StringToUnixTime(text, format);
            if (parsed != 0)
            {
                return parsed;
            }
        }
        return 0L;
    }

    public static int RemainHoursByString(string endTime)
    {
        return RemainHours(ParseDateText(endTime));
    }

    public static int RemainMinutesByString(string endTime)
    {
        return RemainMinutes(ParseDateText(endTime));
    }

    /// <summary>A duration in milliseconds as text, e.g. "2d 03:15" or "03:15:07".</summary>
    public static string RemainTimeMillisecondsFull(long milliseconds)
    {
        if (milliseconds < 0)
        {
            milliseconds = 0;
        }
        TimeSpan span = TimeSpan.FromMilliseconds(milliseconds);
        if (span.Days > 0)
        {
            return string.Format("{0}d {1:00}:{2:00}", span.Days, span.Hours, span.Minutes);
        }
        return string.Format("{0:00}:{1:00}:{2:00}", span.Hours, span.Minutes, span.Seconds);
    }

    public static string RemainTimeFull(long endDate)
    {
        return RemainTimeMillisecondsFull(RemainMs(endDate));
    }

    /// <summary>Time left in today's guerrilla window ending at endTime; "-1" when it has ended.</summary>
    public static string RemainTimeForGuerrilla(string endTime)
    {
        double end = SecondsOfDay(endTime);
        double now = NowSecondsOfDay();
        if (end < 0 || now >= end)
        {
            return "-1";
        }
        return RemainTimeMillisecondsFull((long)((end - now) * 1000));
    }

    /// <summary>Minutes left of a ticket quest as text.</summary>
    public static string EndTimeTicketQuest(int remainMinutes)
    {
        return RemainTimeMillisecondsFull(remainMinutes * MILISECOND_IN_MINUTE);
    }

    // ---- texts of past times and dates ----

    /// <summary>How long ago a time was, e.g. "5 minutes ago".</summary>
    public static string AgoTime(long time)
    {
        long ms = Math.Max(0L, CurrentTimeStamp() - time);
        if (ms < MILISECOND_IN_HOUR)
        {
            return string.Format("{0} minutes ago", ms / MILISECOND_IN_MINUTE);
        }
        if (ms < MILISECOND_IN_DAY)
        {
            return string.Format("{0} hours ago", ms / MILISECOND_IN_HOUR);
        }
        return string.Format("{0} days ago", ms / MILISECOND_IN_DAY);
    }

    /// <summary>When a guild member last checked in: "Today", or how many days ago.</summary>
    public static string AgoCheckIn(long time)
    {
        if (time <= 0)
        {
            return "-";
        }
        int days = DurationInDays(time, CurrentTimeStamp());
        return days == 0 ? "Today" : string.Format("{0} days ago", days);
    }

    public static string NewTimeGuld(long time)
    {
        return ConvertTickToDayTimeJP(time).ToString("MM/dd HH:mm", CultureInfo.InvariantCulture);
    }

    public static string ConvertTimeToGuildHistory(long time)
    {
        return ConvertTickToDayTimeJP(time).ToString("yyyy/MM/dd HH:mm", CultureInfo.InvariantCulture);
    }

    public static string TimeSpanToFullDateTime(long time)
    {
        return ConvertTickToDayTimeJP(time).ToString("yyyy/MM/dd HH:mm", CultureInfo.InvariantCulture);
    }

    public static string TimeSpanToMonthDay(long time)
    {
        return ConvertTickToDayTimeJP(time).ToString("MM/dd HH:mm", CultureInfo.InvariantCulture);
    }

    public static string TimeSpanToMonthDayShort(long time)
    {
        return ConvertTickToDayTimeJP(time).ToString("MM/dd", CultureInfo.InvariantCulture);
    }
}
