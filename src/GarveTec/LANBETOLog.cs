/*
 * Collects game events and posts each one at once as a JSON object over HTTP. The setup calls
 * (Init or InitLogInstance, the project, user id and user info setters, and the pre-action) fill
 * static state. LogEvent sends nothing until one of the init calls has run; then it runs the
 * pre-action, validates the builder and snapshots the shared state under a lock. Send turns the
 * event into MiniJSON text, adds headers and starts a WWW request, removing finished requests from
 * the same list on each call.
 */
using System;
using System.Collections.Generic;
using System.Text;
using MiniJSON;
using UnityEngine;

namespace GarveTec
{
    /// <summary>
    /// The game's own event log. Each LogEvent exports its builder, stamps it with the project, the
    /// user id, the user info set so far, the screen and the time, and posts it as JSON to the action
    /// log server of GameSetting. Requests still in flight are kept until they finish.
    /// </summary>
    public static class LANBETOLog
    {
        /// <summary>
        /// Appended to the URL returned by ActionLogUrl for every request.
        /// </summary>
        private const string EVENT_PATH = "/lanbeto/event";

        private static string projectId;
        private static string apiKey;
        private static string alternateProjectId;
        private static string alternateApiKey;
        private static string userId;
        /// <summary>
        /// Merged across calls; a later value for the same key replaces the earlier one. It is read
        /// and written only under sync.
        /// </summary>
        private static readonly Dictionary<string, object> userInfo = new Dictionary<string, object>();
        private static Action logEventPreAction;
        private static string currentScreen;
        private static string previousScreen;
        private static bool initialized;
        /// <summary>
        /// Keeps started requests referenced. A finished request is removed, and a failure
        /// reported, only when the next event is sent.
        /// </summary>
        private static readonly List<WWW> sending = new List<WWW>();
        /// <summary>
        /// Guards userInfo, the sending list and the snapshot LogEvent takes of the user and screen
        /// state.
        /// </summary>
        private static readonly object sync = new object();

        public static void Init(string logProjectId, string logApiKey, int sessionTimeout, int flushInterval)
        {
            projectId = logProjectId;
            apiKey = logApiKey;
            // Until this or InitLogInstance runs, LogEvent drops every event.
            initialized = true;
        }

        public static void SetAlternateProjectId(string logProjectId, string logApiKey)
        {
            alternateProjectId = logProjectId;
            alternateApiKey = logApiKey;
        }

        /// <summary>
        /// Starts the log on its own when Init was never called (projects left empty).
        /// </summary>
        public static void InitLogInstance()
        {
            initialized = true;
        }

        public static void SetUserId(string id)
        {
            userId = id;
        }

        public static void SetUserInfo(string key, object value)
        {
            lock (sync)
            {
                userInfo[key] = value;
            }
        }

        /// <summary>
        /// A null dictionary is ignored. Entries are merged into the existing info rather than
        /// replacing it.
        /// </summary>
        public static void SetUserInfo(Dictionary<string, object> info)
        {
            if (info == null)
            {
                return;
            }
            lock (sync)
            {
                foreach (var kv in info)
                {
                    userInfo[kv.Key] = kv.Value;
                }
            }
        }

        /// <summary>
        /// The action runs before every event, so the caller can refresh the user info it carries.
        /// </summary>
        public static void SetLogEventPreAction(Action action)
        {
            logEventPreAction = action;
        }

        public static void LogScreen(string screenName, string previousScreenName)
        {
            // The screen fields are set before logging, so this SCREEN_VIEW event already carries
            // its own screen in the screen and previous_screen fields.
            currentScreen = screenName;
            previousScreen = previousScreenName;
            LogEvent(new LANBETOLogBuilder().SetName("SCREEN_VIEW")
                .Append("screen_name", screenName)
                .Append("previous_screen_name", previousScreenName));
        }

        /// <summary>
        /// Forgets the user (after a data reset); the project settings stay.
        /// </summary>
        public static void Reset()
        {
            lock (sync)
            {
                // initialized and the pre-action are left unchanged, so events keep being sent
                // with a null user id and empty info until they are set again.
                userId = null;
                userInfo.Clear();
                currentScreen = null;
                previousScreen = null;
            }
        }

        public static void LogEvent(ILogBuilder builder)
        {
            // Events logged before initialization, or with a null builder, are dropped without a
            // warning.
            if (builder == null || !initialized)
            {
                return;
            }
            if (logEventPreAction != null)
            {
                try
                {
                    // The pre-action runs before Validate, so it also runs for events that are
                    // then rejected. If it throws, a warning is logged and the event still goes
                    // ahead.
                    logEventPreAction();
                }
                catch (Exception e)
                {
                    Debug.LogWarning("LANBETOLog pre action: " + e.Message);
                }
            }
            if (!builder.Validate())
            {
                Debug.LogWarning("LANBETOLog: event without a name is not sent");
                return;
            }

            Dictionary<string, object> evt = new Dictionary<string, object>();
            lock (sync)
            {
                evt.Add("project_id", projectId);
                if (!string.IsNullOrEmpty(alternateProjectId))
                {
                    evt.Add("alternate_project_id", alternateProjectId);
                }
                evt.Add("user_id", userId);
                // A copy is taken so that a SetUserInfo call on another thread cannot change the
                // dictionary while Json.Serialize walks it outside the lock.
                evt.Add("user_info", new Dictionary<string, object>(userInfo));
                evt.Add("screen", currentScreen);
                evt.Add("previous_screen", previousScreen);
            }
            // Milliseconds since the Unix epoch, in UTC.
            evt.Add("time", DateTimeOffset.UtcNow.ToUnixTimeMilliseconds());
            // Only a LANBETOLogBuilder contributes the name and need_count keys. Other ILogBuilder
            // implementations send just their exported params.
            LANBETOLogBuilder logBuilder = builder as LANBETOLogBuilder;
            if (logBuilder != null)
            {
                evt.Add("name", logBuilder.Name);
                evt.Add("need_count", logBuilder.GetNeedCount());
            }
            evt.Add("params", new Dictionary<string, object>(builder.Export()));
            Send(evt);
        }

        private static void Send(Dictionary<string, object> evt)
        {
            string url = AppData.GameSetting.ActionLogUrl();
            // Without a URL the event is discarded silently and finished requests are not pruned.
            if (string.IsNullOrEmpty(url))
            {
                return;
            }
            byte[] body = Encoding.UTF8.GetBytes(Json.Serialize(evt));
            Dictionary<string, string> headers = new Dictionary<string, string>();
            headers.Add("Content-Type", "application/json");
            if (!string.IsNullOrEmpty(apiKey))
            {
                // The API key header is added only when Init supplied one.
                headers.Add("x-api-key", apiKey);
            }
            lock (sync)
            {
                // Finished requests are dropped; a failed one is only reported, the game goes on.
                sending.RemoveAll(w =>
                {
                    if (!w.isDone)
                    {
                        return false;
                    }
                    if (!string.IsNullOrEmpty(w.error))
                    {
                        Debug.LogWarning("LANBETOLog send failed: " + w.error);
                    }
                    return true;
                });
                try
                {
                    // A WWW created with a body sends a POST request and starts at once. If
                    // construction throws, the warning is logged and this event is lost.
                    sending.Add(new WWW(url + EVENT_PATH, body, headers));
                }
                catch (Exception e)
                {
                    Debug.LogWarning("LANBETOLog send failed: " + e.Message);
                }
            }
        }
    }
}
