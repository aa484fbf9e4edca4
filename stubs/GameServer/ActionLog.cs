// Stand-in of the game's server: the action log upload (on the action log host, which startup points at this server).
//   /api/data/sync_action_data  {"actions":[ActionWriter.ToDict()...]} (ActionLogSyncService.Sync) -> each entry is
//                               kept with the user (State.User.ActionLogs); body {count, total}. The client ignores
//                               the content and deletes the entries it sent.
using System;
using System.Text.Json.Nodes;

namespace GameServer
{
    internal static class ActionLog
    {
        public static void Map(Server s)
        {
            s.Map("/api/data/sync_action_data", Upload, Access.Token, mutates: true);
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
