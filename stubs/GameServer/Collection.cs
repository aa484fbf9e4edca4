// Stand-in of the game's server: another player's collection book (CollectionRewardService.GetCustomerCollectionReward
// and GetCustomerCollectionFamily, used when the series list is opened for a friend or guild member), answered from that
// user's copy of its tables (State.User.Data, fed by its own uploads).
//   /api/collection/get_collection_reward {user_id} -> body {rewards: [the user's UserCollectionReward records]}
//   /api/collection/get_collection_family {user_id, ids: [family ids]} -> body {family: [the user's UserCollectionFamily
//                                         records with those ids]}
//   an unknown user_id -> status INVALID_DATA
// Startup also tells the client the collection book's reward button is on (is_show_collection_reward) unless set otherwise.
using System.Collections.Generic;
using System.Linq;
using System.Text.Json.Nodes;

namespace GameServer
{
    internal static class Collection
    {
        public const string REWARD_TABLE = "UserCollectionReward";
        public const string FAMILY_TABLE = "UserCollectionFamily";

        public static void Map(Server s)
        {
            s.Map("/api/collection/get_collection_reward", GetCollectionReward, Access.Token);
            s.Map("/api/collection/get_collection_family", GetCollectionFamily, Access.Token);
            if (!s.StartupSettings.ContainsKey("is_show_collection_reward")) s.StartupSettings["is_show_collection_reward"] = true;
        }

        private static ApiReply GetCollectionReward(ApiCall call)
        {
            lock (call.State.SyncRoot)
            {
                User u = call.State.FindUser(call.Str("user_id", string.Empty).Trim());
                if (u == null) return Envelope.Error(Envelope.INVALID_DATA, "no such user");
                JsonObject body = new JsonObject();
                body["rewards"] = Records(u, REWARD_TABLE, null);
                return Envelope.Ok(call, body);
            }
        }

        private static ApiReply GetCollectionFamily(ApiCall call)
        {
            HashSet<string> ids = new HashSet<string>();
            JsonArray asked = call.Json["ids"] as JsonArray;
            if (asked != null)
            {
                foreach (JsonNode n in asked)
                {
                    if (n != null) ids.Add(n.ToString());
                }
            }
            lock (call.State.SyncRoot)
            {
                User u = call.State.FindUser(call.Str("user_id", string.Empty).Trim());
                if (u == null) return Envelope.Error(Envelope.INVALID_DATA, "no such user");
                JsonObject body = new JsonObject();
                body["family"] = Records(u, FAMILY_TABLE, ids);
                return Envelope.Ok(call, body);
            }
        }

        /// <summary>The user's records of a table as JSON objects, only those whose id is in ids (all when ids is null).</summary>
        private static JsonArray Records(User u, string table, HashSet<string> ids)
        {
            JsonArray list = new JsonArray();
            Dictionary<string, string> records;
            if (!u.Data.TryGetValue(table, out records)) return list;
            foreach (KeyValuePair<string, string> r in records.OrderBy(r => r.Key, System.StringComparer.Ordinal))
            {
                if (ids != null && !ids.Contains(r.Key)) continue;
                JsonObject o = Envelope.ParseObject(r.Value);
                if (o != null) list.Add(o);
            }
            return list;
        }
    }
}
