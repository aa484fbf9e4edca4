// Stand-in of the game's server: the quest paths (QuestService), answered from the helpers players reported after their
// stage clears and the rewards sent to helpers.
//   /api/quest/insertquesthistory {user_info_common: JSON text of a UserInfoCommon, stage_condition_id}
//                                 -> {} ; keeps that helper under the stage condition (newest first, one entry a user)
//   /api/quest/questhistory       {num, stage_condition_id} -> {user_venturer: [UserInfoCommon]}: up to num helpers kept
//                                 for that condition, newest first, not the caller
//   /api/quest/insertstagehistory {user_info_common, stage_id, attribute_type} -> {} ; keeps that helper under the stage
//   /api/quest/stagehistory       {num, stage_id} -> {user_venturer: [UserInfoCommon]}: as questhistory, for the stage
//   /api/quest/clearstage         {user_id, reward: JSON text of a MasterAdminReward} -> {} ; the friend points earned
//                                 for helping go to that user (QuestRewards; unknown users are refused with 410, but a
//                                 helper the client made itself (id ending "-NPC") is no user: answered {} , nothing kept)
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.Json.Nodes;

namespace GameServer
{
    /// <summary>A helper a player reported after a clear: who, and the profile the client sent.</summary>
    public sealed class QuestHelperEntry
    {
        public string UserId { get; set; }
        public string AttributeType { get; set; }
        public string Info { get; set; }
        public long Time { get; set; }
    }

    public sealed partial class State
    {
        /// <summary>Helpers by stage condition id (insertquesthistory), newest first.</summary>
        public Dictionary<string, List<QuestHelperEntry>> QuestConditionHistory { get; set; } = new Dictionary<string, List<QuestHelperEntry>>();
        /// <summary>Helpers by stage id (insertstagehistory), newest first.</summary>
        public Dictionary<string, List<QuestHelperEntry>> QuestStageHistory { get; set; } = new Dictionary<string, List<QuestHelperEntry>>();
    }

    public sealed partial class User
    {
        /// <summary>Rewards other players' clears sent to this user as their helper (clearstage), as MasterAdminReward JSON.</summary>
        public List<string> QuestRewards { get; set; } = new List<string>();
        /// <summary>Friend points earned as a helper (sum of the rewards' friend_point).</summary>
        public long HelperFriendPoint { get; set; }
    }

    internal static class Quest
    {
        /// <summary>At most this many helpers are kept for one stage or condition.</summary>
        private const int Keep = 50;

        public static void Map(Server s)
        {
            s.Map("/api/quest/insertquesthistory", InsertQuestHistory, Access.Token, mutates: true);
            s.Map("/api/quest/questhistory", QuestHistory, Access.Token);
            s.Map("/api/quest/insertstagehistory", InsertStageHistory, Access.Token, mutates: true);
            s.Map("/api/quest/stagehistory", StageHistory, Access.Token);
            s.Map("/api/quest/clearstage", ClearStage, Access.Token, mutates: true);
        }

        /// <summary>A value the client sends either as JSON text (Serialize()) or as an object.</summary>
        private static JsonObject ObjectOrText(JsonObject json, string key)
        {
            JsonNode n;
            if (json == null || !json.TryGetPropertyValue(key, out n) || n == null) return null;
            if (n is JsonObject o) return o;
            return n is JsonValue v && v.TryGetValue(out string text) ? Envelope.ParseObject(text) : null;
        }

        private static ApiReply Insert(ApiCall call, Dictionary<string, List<QuestHelperEntry>> table, string keyName)
        {
            string key = call.Str(keyName);
            JsonObject info = ObjectOrText(call.Json, "user_info_common");
            if (string.IsNullOrEmpty(key) || info == null) return Envelope.Error(Envelope.INVALID_DATA, keyName + " and user_info_common are needed");
            string userId = Envelope.Str(info, "id") ?? Envelope.Str(info, "customer_id") ?? call.User.UserId;
            JsonNode attr;
            string attribute = call.Json.TryGetPropertyValue("attribute_type", out attr) && attr != null ? attr.ToString() : null;
            lock (call.State.SyncRoot)
            {
                List<QuestHelperEntry> list;
                if (!table.TryGetValue(key, out list)) table[key] = list = new List<QuestHelperEntry>();
                list.RemoveAll(e => e.UserId == userId);
                list.Insert(0, new QuestHelperEntry { UserId = userId, AttributeType = attribute, Info = info.ToJsonString(), Time = Clock.NowMs() });
                if (list.Count > Keep) list.RemoveRange(Keep, list.Count - Keep);
            }
            return Envelope.Ok(call, new JsonObject());
        }

        private static ApiReply History(ApiCall call, Dictionary<string, List<QuestHelperEntry>> table, string keyName)
        {
            string key = call.Str(keyName, string.Empty);
            long num = call.Long("num", 10);
            JsonArray list = new JsonArray();
            lock (call.State.SyncRoot)
            {
                List<QuestHelperEntry> entries;
                if (table.TryGetValue(key, out entries))
                    foreach (QuestHelperEntry e in entries.Where(e => e.UserId != call.User.UserId).Take((int)Math.Max(0, num)))
                    {
                        JsonObject o = Envelope.ParseObject(e.Info);
                        if (o != null) list.Add(o);
                    }
            }
            return Envelope.Ok(call, new JsonObject { ["user_venturer"] = list });
        }

        private static ApiReply InsertQuestHistory(ApiCall call) { return Insert(call, call.State.QuestConditionHistory, "stage_condition_id"); }
        private static ApiReply QuestHistory(ApiCall call) { return History(call, call.State.QuestConditionHistory, "stage_condition_id"); }
        private static ApiReply InsertStageHistory(ApiCall call) { return Insert(call, call.State.QuestStageHistory, "stage_id"); }
        private static ApiReply StageHistory(ApiCall call) { return History(call, call.State.QuestStageHistory, "stage_id"); }

        private static ApiReply ClearStage(ApiCall call)
        {
            JsonObject reward = ObjectOrText(call.Json, "reward");
            User helper = call.State.FindUser(call.Str("user_id"));
            if (reward == null) return Envelope.Error(Envelope.INVALID_DATA, "reward is needed");
            if (helper == null && call.Str("user_id", string.Empty).EndsWith("-NPC", StringComparison.Ordinal)) return Envelope.Ok(call, new JsonObject());
            if (helper == null) return Envelope.Error(Envelope.USER_NOT_EXISTED, "unknown user");
            lock (call.State.SyncRoot)
            {
                helper.QuestRewards.Add(reward.ToJsonString());
                helper.HelperFriendPoint += Envelope.Long(reward, "friend_point");
            }
            return Envelope.Ok(call, new JsonObject());
        }
    }
}
