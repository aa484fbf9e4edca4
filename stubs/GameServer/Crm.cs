// Stand-in of the game's server: partner-app (CRM) campaigns. A campaign is a MasterCRMEvent row of the master data;
// the server keeps who joined it. A user event goes out as {master_event_id, device_type, pair_user_id, event_status,
// is_full_when_join, list_reward} (AppData.UserCRMEvent).
//   /api/crm_event/get_event      {} -> body.user_events (the user's joined campaigns; CRMService.SyncAllCRMEvent)
//   /api/crm_event/join_event     {event_id, source} -> body.user_event (joining again gives the same event; unknown
//                                 campaign or outside its dates: 10009, number_full_member_reception reached: 10008)
//   /api/crm_event/update_collabo {event_id} -> body.user_event (as kept; not joined: 10009)
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.Json.Nodes;

namespace GameServer
{
    public sealed class CrmJoin
    {
        public string EventId { get; set; }
        public string Source { get; set; }
        public string DeviceType { get; set; }
        public string Status { get; set; } = "UserCRMEventStatusNew";
        public long Joined { get; set; }
    }

    public sealed partial class User
    {
        /// <summary>Campaigns this user joined, by MasterCRMEvent id.</summary>
        public Dictionary<string, CrmJoin> CrmEvents { get; set; } = new Dictionary<string, CrmJoin>();
    }

    internal static class Crm
    {
        public const int FULL = 10008, ENDED = 10009;
        private const string EVENT_TABLE = "MasterCRMEvent";

        public static void Map(Server s)
        {
            s.Map("/api/crm_event/get_event", GetEvent, Access.Token);
            s.Map("/api/crm_event/join_event", JoinEvent, Access.Token, mutates: true);
            s.Map("/api/crm_event/update_collabo", UpdateCollabo, Access.Token);
        }

        private static JsonObject UserEvent(CrmJoin j)
        {
            return new JsonObject
            {
                ["master_event_id"] = j.EventId,
                ["device_type"] = j.DeviceType,
                ["pair_user_id"] = string.Empty,
                ["event_status"] = j.Status,
                ["is_full_when_join"] = false,
                ["list_reward"] = new JsonArray(),
            };
        }

        private static ApiReply GetEvent(ApiCall call)
        {
            lock (call.State.SyncRoot)
            {
                JsonArray list = new JsonArray();
                foreach (CrmJoin j in call.User.CrmEvents.Values) list.Add(UserEvent(j));
                return Envelope.Ok(call, new JsonObject { ["user_events"] = list });
            }
        }

        private static ApiReply JoinEvent(ApiCall call)
        {
            string id = call.Str("event_id") ?? string.Empty;
            lock (call.State.SyncRoot)
            {
                CrmJoin joined;
                if (call.User.CrmEvents.TryGetValue(id, out joined)) return Envelope.Ok(call, new JsonObject { ["user_event"] = UserEvent(joined) });
                JsonObject master = Envelope.ParseObject(call.Server.Master.GetRow(EVENT_TABLE, id) ?? string.Empty);
                if (master == null) return Envelope.Error(ENDED, "no such campaign");
                long now = Clock.NowMs(), start = Envelope.Long(master, "start_date"), end = Envelope.Long(master, "end_date");
                if ((start > 0 && now < start) || (end > 0 && now >= end)) return Envelope.Error(ENDED, "the campaign is not open");
                long limit = Envelope.Long(master, "number_full_member_reception");
                int members = call.State.Users.Values.Count(u => u.CrmEvents.ContainsKey(id));
                if (limit > 0 && members >= limit) return Envelope.Error(FULL, "the campaign is full");
                joined = new CrmJoin
                {
                    EventId = id,
                    Source = call.Str("source") ?? string.Empty,
                    DeviceType = call.Header("x-devicetype") == "IOS" ? "IOS" : "ANDROID",
                    Joined = now,
                };
                call.User.CrmEvents[id] = joined;
                return Envelope.Ok(call, new JsonObject { ["user_event"] = UserEvent(joined) });
            }
        }

        private static ApiReply UpdateCollabo(ApiCall call)
        {
            string id = call.Str("event_id") ?? string.Empty;
            lock (call.State.SyncRoot)
            {
                CrmJoin joined;
                if (!call.User.CrmEvents.TryGetValue(id, out joined)) return Envelope.Error(ENDED, "the campaign was not joined");
                return Envelope.Ok(call, new JsonObject { ["user_event"] = UserEvent(joined) });
            }
        }
    }
}
