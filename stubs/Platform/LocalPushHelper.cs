// Stand-in for the device's local notification service (the game's native LocalPushHelper): a plain stand-in that
// records the notifications the game schedules (message, seconds from now, id) and prints each one scheduled and each
// cancel; nothing is ever shown.
using System;
using System.Collections.Generic;

public static class LocalPushHelper
{
    public class LocalPush
    {
        public int Id;
        public string Message;
        public long DelaySeconds;
        public DateTime FireAtUtc;
    }

    private static readonly List<LocalPush> _scheduled = new List<LocalPush>();

    /// <summary>The notifications scheduled now, in the order they were made.</summary>
    public static List<LocalPush> Scheduled
    {
        get { lock (_scheduled) { return new List<LocalPush>(_scheduled); } }
    }

    /// <summary>Schedules a notification in delaySeconds; one with the same id replaces the older one. A time not in
    /// the future schedules nothing.</summary>
    public static void CreateLocalpush(string message, long delaySeconds, int id)
    {
        if (delaySeconds <= 0)
        {
            return;
        }
        lock (_scheduled)
        {
            _scheduled.RemoveAll(p => p.Id == id);
            _scheduled.Add(new LocalPush {
                Id = id,
                Message = message,
                DelaySeconds = delaySeconds,
                FireAtUtc = DateTime.UtcNow.AddSeconds(delaySeconds)
            });
        }
        UnityEngine.Debug.Log("[LocalPush] scheduled #" + id + " in " + delaySeconds + " s: " + message);
    }

    public static void CancelAllPush()
    {
        int count;
        lock (_scheduled)
        {
            count = _scheduled.Count;
            _scheduled.Clear();
        }
        UnityEngine.Debug.Log("[LocalPush] all cancelled (" + count + " scheduled)");
    }
}
