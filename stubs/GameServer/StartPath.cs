// Stand-in of the game's server: the other paths the client calls between login and My Page, answered from the users
// the server knows and their uploaded data.
//   /api/userinfo/getuserinfocommon {user_list: "id,id"} -> body {user_info_common_list: [UserInfoCommon]} for the
//                                   known users among them (UserInfoServiceAsync / UserInfoCommonService)
//   /api/quest/venturer             {num_venturer} -> body {user_venturer: [UserInfoCommon]}: up to num_venturer other
//                                   users (StageService.OnRequestGetVenturerComplete keeps those with a leader)
// A UserInfoCommon is built from the user's copy: its UserInfo record (id, nickname, rank, dates, titles, class) and
// "leader_obj", the UserMonster record named by monster_leader_id.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.Json.Nodes;

namespace GameServer
{
    internal static class StartPath
    {
        private static readonly string[] InfoFields = { "nickname", "rank", "last_play_date", "head_title", "tail_title", "last_play_quest", "arena_class", "season_id", "can_view_collection" };

        public static void Map(Server s)
        {
            s.Map("/api/userinfo/getuserinfocommon", GetUserInfoCommon, Access.Token);
            s.Map("/api/quest/venturer", Venturer, Access.Token);
        }

        /// <summary>The public profile of a user (UserInfoCommon.Deserialize keys), or null when it has no UserInfo.</summary>
        public static JsonObject UserInfoCommon(User user)
        {
            JsonObject info = Envelope.ParseObject(user.GetRecord("UserInfo", user.UserId));
            if (info == null && user.Data.ContainsKey("UserInfo")) info = Envelope.ParseObject(user.Data["UserInfo"].Values.FirstOrDefault());
            if (info == null) return null;
            JsonObject c = new JsonObject { ["id"] = user.UserId, ["customer_id"] = user.CustomerId };
            foreach (string f in InfoFields)
            {
                JsonNode n;
                if (info.TryGetPropertyValue(f, out n) && n != null) c[f] = n.DeepClone();
            }
            if (!c.ContainsKey("nickname")) c["nickname"] = user.Nickname ?? string.Empty;
            JsonObject leader = Envelope.ParseObject(user.GetRecord("UserMonster", Envelope.Str(info, "monster_leader_id") ?? string.Empty));
            if (leader != null) c["leader_obj"] = leader;
            c["good_job"] = user.GoodJobVoters.Count;
            c["count_good_job"] = user.NewGoodJobs;
            return c;
        }

        private static ApiReply GetUserInfoCommon(ApiCall call)
        {
            JsonArray list = new JsonArray();
            string ids = call.Str("user_list", string.Empty);
            foreach (string id in ids.Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries).Select(x => x.Trim()).Distinct())
            {
                User u = call.State.FindUser(id);
                JsonObject c = u == null ? null : UserInfoCommon(u);
                if (c != null) list.Add(c);
            }
            return Envelope.Ok(call, new JsonObject { ["user_info_common_list"] = list });
        }

        private static ApiReply Venturer(ApiCall call)
        {
            long n = call.Long("num_venturer", 10);
            JsonArray list = new JsonArray();
            foreach (User u in call.State.Users.Values.Where(u => u.UserId != call.User.UserId).OrderByDescending(u => u.LastLogin))
            {
                if (list.Count >= n) break;
                JsonObject c = UserInfoCommon(u);
                if (c != null) list.Add(c);
            }
            return Envelope.Ok(call, new JsonObject { ["user_venturer"] = list });
        }
    }
}
