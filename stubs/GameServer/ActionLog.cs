// Stand-in of the game's server: the action log upload (on the action log host, which startup points at this server).
//   /api/data/sync_action_data  {"actions":[ActionWriter.ToDict()...]} (ActionLogSyncService.Sync) -> each entry is
//                               kept with the user (State.User.ActionLogs); body {count, total}. The client ignores
//                               the content and deletes the entries it sent.
//   /lanbeto/event              one event of the game's own event log (GarveTec.LANBETOLog, posted to the action log
//                               host): kept with its user_id's user (ActionLogs), else with the orphan logs; body {}.
using System;
using System.Text.Json.Nodes;

namespace GameServer
{
    internal static class ActionLog
    {
        public static void Map(Server s)
        {
            s.Map("/api/data/sync_action_data", Upload, Access.Token, mutates: true);
            s.Map("/lanbeto/event", Event, Access.Open, mutates: true);
        }

        private static ApiReply Event(ApiCall call)
        {
            if (call.Json == null) return Envelope.Error(Envelope.INVALID_DATA, "an event is a JSON object");
            string userId = call.Json["user_id"] != null ? call.Json["user_id"].ToString() : null;
            User user = userId != null ? call.State.FindUser(userId) : null;
            (user != null ? user.ActionLogs : call.State.OrphanActionLogs).Add(call.Json.ToJsonString());
            return Envelope.Ok(call, new JsonObject());
        }

        private static ApiReply Upload(ApiCall call)
        {
            JsonArray actions = call.Json["actions"] as JsonArray;
            if (actions == null) return Envelope.Error(Envelope.INVALID_DATA, "sync_action_data needs an actions list");
            int count = 0;
            foreach (JsonNode a in actions)
            {
                if (a == null) continue;
                JsonObject o = Envelope.AsObject(a);
                call.User.ActionLogs.Add(o != null ? o.ToJsonString() : a.ToJsonString());
                count++;
            }
            return Envelope.Ok(call, new JsonObject { ["count"] = count, ["total"] = call.User.ActionLogs.Count });
        }
    }
}
