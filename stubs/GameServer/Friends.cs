// Stand-in of the game's server: friends (FriendService, SyncUserFriend), between the users this server knows.
//   /api/friend/syncfriend {} -> body {request: "id,id" (the waiting requests to and from this user), friend: "id,id"}
//   /api/friend/search   {customer_id} -> body {user_info_common: UserInfoCommon} of the user with that customer id
//                        (User.CustomerId, else its user id; empty body: no such user)
//   /api/friend/invite   {friend_id} -> {}: a request from this user waits for friend_id; 601 already friends,
//                        604 already requested, 2 no such user
//   /api/friend/response {friend_id ("id,id"), is_accept} -> {}: the waiting requests of those users are answered;
//                        accepted ones make both users friends
//   /api/friend/remove   {friend_id} -> {}: the two users are friends no more
//   /api/friend/favorite {friend_id, method ADD|DELETE} -> {}: the friend is (no longer) one of this user's favourites
//   /api/goodjob/go      {friend_id, action ADD|REMOVE|RESET} -> body {user_info_common}: this user's good-job vote for
//                        friend_id is given (ADD) or taken back (REMOVE); RESET (friend_id: this user) sets the count of
//                        votes received since the last reset back to 0. good_job: votes held, count_good_job: new ones.
//                        A vote given is told to friend_id's notification socket (InfoSocket.GoodJob)
//   /api/goodjob/has_voted {friend_id} -> body {has_voted}: whether this user's vote for friend_id stands
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.Json.Nodes;

namespace GameServer
{
    public sealed partial class User
    {
        /// <summary>The friends this user marked as favourites.</summary>
        public List<string> FavouriteFriends { get; set; } = new List<string>();
        /// <summary>The users whose good-job vote for this user stands, and how many votes came since the last reset.</summary>
        public List<string> GoodJobVoters { get; set; } = new List<string>();
        public int NewGoodJobs { get; set; }
    }

    internal static class Friends
    {
        public const int ALREADY_FRIEND = 601;
        public const int ALREADY_REQUEST = 604;

        public static void Map(Server s)
        {
            s.Map("/api/friend/syncfriend", SyncFriend, Access.Token);
            s.Map("/api/friend/search", Search, Access.Token);
            s.Map("/api/friend/invite", Invite, Access.Token, false, true);
            s.Map("/api/friend/response", Response, Access.Token, false, true);
            s.Map("/api/friend/remove", Remove, Access.Token, false, true);
            s.Map("/api/friend/favorite", Favorite, Access.Token, false, true);
            s.Map("/api/goodjob/go", GoodJob, Access.Token, false, true);
            s.Map("/api/goodjob/has_voted", HasVoted, Access.Token);
            InfoSocket.Map(s);
        }

        private static ApiReply SyncFriend(ApiCall call)
        {
            return Envelope.Ok(call, new JsonObject
            {
                ["request"] = string.Join(",", call.User.FriendRequests.Concat(call.State.Users.Values
                    .Where(u => u.FriendRequests.Contains(call.User.UserId)).Select(u => u.UserId)).Distinct()),
                ["friend"] = string.Join(",", call.User.Friends),
            });
        }

        private static ApiReply Search(ApiCall call)
        {
            string customerId = call.Str("customer_id", string.Empty).Trim();
            User u = call.State.Users.Values.FirstOrDefault(x => x.CustomerId == customerId);
            JsonObject info = u == null || u == call.User ? null : StartPath.UserInfoCommon(u);
            JsonObject body = new JsonObject();
            if (info != null)
            {
                info["customer_id"] = customerId;
                body["user_info_common"] = info;
            }
            return Envelope.Ok(call, body);
        }

        private static ApiReply Invite(ApiCall call)
        {
            User me = call.User;
            User other = call.State.FindUser(call.Str("friend_id", string.Empty).Trim());
            if (other == null || other == me) return Envelope.Error(Envelope.INVALID_DATA, "no such user");
            if (me.Friends.Contains(other.UserId)) return Envelope.Error(ALREADY_FRIEND, "already friends");
            if (other.FriendRequests.Contains(me.UserId)) return Envelope.Error(ALREADY_REQUEST, "already requested");
            other.FriendRequests.Add(me.UserId);
            return Envelope.Ok(call, new JsonObject());
        }

        private static ApiReply Response(ApiCall call)
        {
            User me = call.User;
            bool accept = call.Bool("is_accept", false);
            List<string> ids = call.Str("friend_id", string.Empty).Split(',').Select(x => x.Trim()).Where(x => x.Length > 0).ToList();
            if (ids.Count == 0 || ids.Any(id => !me.FriendRequests.Contains(id))) return Envelope.Error(Envelope.INVALID_DATA, "no such request");
            foreach (string id in ids)
            {
                me.FriendRequests.Remove(id);
                User other = call.State.FindUser(id);
                if (!accept || other == null) continue;
                if (!me.Friends.Contains(id)) me.Friends.Add(id);
                if (!other.Friends.Contains(me.UserId)) other.Friends.Add(me.UserId);
                other.FriendRequests.Remove(me.UserId);
            }
            return Envelope.Ok(call, new JsonObject());
        }

        private static ApiReply Remove(ApiCall call)
        {
            User me = call.User;
            string id = call.Str("friend_id", string.Empty).Trim();
            if (!me.Friends.Remove(id)) return Envelope.Error(Envelope.INVALID_DATA, "not a friend");
            me.FavouriteFriends.Remove(id);
            User other = call.State.FindUser(id);
            if (other != null)
            {
                other.Friends.Remove(me.UserId);
                other.FavouriteFriends.Remove(me.UserId);
            }
            return Envelope.Ok(call, new JsonObject());
        }

        private static ApiReply Favorite(ApiCall call)
        {
            User me = call.User;
            string id = call.Str("friend_id", string.Empty).Trim();
            if (!me.Friends.Contains(id)) return Envelope.Error(Envelope.INVALID_DATA, "not a friend");
            if (call.Str("method", "ADD") == "DELETE") me.FavouriteFriends.Remove(id);
            else if (!me.FavouriteFriends.Contains(id)) me.FavouriteFriends.Add(id);
            return Envelope.Ok(call, new JsonObject());
        }

        private static ApiReply GoodJob(ApiCall call)
        {
            User me = call.User;
            User target = call.State.FindUser(call.Str("friend_id", string.Empty).Trim());
            if (target == null) return Envelope.Error(Envelope.INVALID_DATA, "no such user");
            string action = call.Str("action", "ADD");
            if (action == "RESET")
            {
                if (target != me) return Envelope.Error(Envelope.INVALID_DATA, "only the user's own count is reset");
                me.NewGoodJobs = 0;
            }
            else if (target == me) return Envelope.Error(Envelope.INVALID_DATA, "no vote for oneself");
            else if (action == "REMOVE")
            {
                if (target.GoodJobVoters.Remove(me.UserId) && target.NewGoodJobs > 0) target.NewGoodJobs--;
            }
            else if (!target.GoodJobVoters.Contains(me.UserId))
            {
                target.GoodJobVoters.Add(me.UserId);
                target.NewGoodJobs++;
                InfoSocket.GoodJob(call.Server, target.UserId);
            }
            JsonObject info = StartPath.UserInfoCommon(target) ?? new JsonObject { ["id"] = target.UserId, ["customer_id"] = target.CustomerId, ["nickname"] = target.Nickname ?? string.Empty };
            info["good_job"] = target.GoodJobVoters.Count;
            info["count_good_job"] = target.NewGoodJobs;
            return Envelope.Ok(call, new JsonObject { ["user_info_common"] = info });
        }

        private static ApiReply HasVoted(ApiCall call)
        {
            User target = call.State.FindUser(call.Str("friend_id", string.Empty).Trim());
            return Envelope.Ok(call, new JsonObject { ["has_voted"] = target != null && target.GoodJobVoters.Contains(call.User.UserId) });
        }
    }
}
