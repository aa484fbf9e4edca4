// Stand-in of the game's server: monster rental counters (LoginBonusService on a new day, MonsterRentalViewModel).
//   /api/rental/reset_current_rental {} -> {}: the user's rentals of the day (UserInfo current_rental) start again at 0
//   /api/rental/get_current_rental   {} -> body {current_rental}: the user's rentals of the day
//   /api/userrental/release          {session_id, rental_data} -> {}: the rental of that session (RentalRecord) ends;
//                                    a session the user had no part in is refused (2). When it ends, the lender's
//                                    lease ends too: her UserLease record (as her copy holds it, else {id: session,
//                                    user_rent_id, user_monster_id, monster_obj, create_date, rental_date,
//                                    release_date}) comes to her once, as a server record with status_type RELEASE,
//                                    is_reward false and the reward_list and rental_point of what the guest's quests
//                                    gave, and leaves her copy (syn_rental_data gives running leases only); the game
//                                    ends the lease on its side from it (RentalService.SynRelease: the gift and My
//                                    Page's return-complete dialog)
//   /api/rental/set_reward           {session_id, reward_list, rental_point} -> {}: the guest's totals of the quests won
//                                    with the borrowed monster, kept on the running rental; another user's or an ended
//                                    rental is refused (2)
//   /api/userrental/gettransaction   {session_id, user_status: BE_RENTAL (lender) | RENTAL (guest)} -> body
//                                    {rental_session: {resultStatus 200, resultMessage, transactionStatus, ...}}: a
//                                    running rental of this user on that side is SUCCESS with userMonsterId, rentalTime,
//                                    leaseTime, userRentalId (guest), userBeRentalId (lender), userInfoCommon (the other
//                                    player) and userMonster (the lender's monster); a session that never finished, or
//                                    has ended, is FAIL
// The count is the current_rental field of the user's UserInfo record as uploaded by sync_user_data.
using System.Linq;
using System.Text.Json.Nodes;

namespace GameServer
{
    internal static class Rental
    {
        public static void Map(Server s)
        {
            s.Map("/api/rental/reset_current_rental", ResetCurrentRental, Access.Token, false, true);
            s.Map("/api/rental/get_current_rental", GetCurrentRental, Access.Token);
            s.Map("/api/userrental/release", Release, Access.Token, mutates: true);
            s.Map("/api/rental/set_reward", SetReward, Access.Token);
            s.Map("/api/userrental/gettransaction", GetTransaction, Access.Token);
        }

        private static ApiReply ResetCurrentRental(ApiCall call)
        {
            User u = call.User;
            JsonObject info = Envelope.ParseObject(u.GetRecord("UserInfo", u.UserId));
            if (info != null)
            {
                info["current_rental"] = 0;
                u.SetRecord("UserInfo", u.UserId, info.ToJsonString());
            }
            return Envelope.Ok(call, new JsonObject());
        }

        private static ApiReply Release(ApiCall call)
        {
            string id = call.Str("session_id");
            RentalRecord r;
            lock (call.State.SyncRoot) r = call.State.Rentals.FirstOrDefault(x => x.SessionId == id && (x.HostUserId == call.User.UserId || x.GuestUserId == call.User.UserId));
            if (r == null) return Envelope.Error(Envelope.INVALID_DATA, "no rental " + id);
            User host = call.State.FindUser(r.HostUserId);
            if (!r.Released && host != null)
            {
                JsonObject lease = Envelope.ParseObject(host.GetRecord("UserLease", r.SessionId)) ?? new JsonObject
                {
                    ["id"] = r.SessionId,
                    ["user_rent_id"] = r.GuestUserId,
                    ["user_monster_id"] = r.UserMonsterId,
                    ["monster_obj"] = Envelope.ParseObject(host.GetRecord("UserMonster", r.UserMonsterId ?? string.Empty)),
                    ["create_date"] = r.RentalAt,
                    ["rental_date"] = r.RentalAt,
                    ["release_date"] = r.ReleaseAt,
                };
                lease["status_type"] = "RELEASE";
                lease["reward_list"] = JsonNode.Parse(r.RewardList ?? "[]");
                lease["rental_point"] = r.RentalPoint;
                lease["is_reward"] = false;
                call.State.AddServerRecord(r.HostUserId, "UserLease", r.SessionId, lease.ToJsonString());
                lock (call.State.SyncRoot) host.RemoveRecord("UserLease", r.SessionId);
            }
            r.Released = true;
            return Envelope.Ok(call, new JsonObject());
        }

        private static ApiReply SetReward(ApiCall call)
        {
            string id = call.Str("session_id");
            RentalRecord r;
            lock (call.State.SyncRoot) r = call.State.Rentals.FirstOrDefault(x => x.SessionId == id && x.GuestUserId == call.User.UserId && !x.Released);
            if (r == null) return Envelope.Error(Envelope.INVALID_DATA, "no running rental " + id + " of this user");
            r.RewardList = (call.Json["reward_list"] as JsonArray ?? new JsonArray()).ToJsonString();
            r.RentalPoint = call.Long("rental_point");
            return Envelope.Ok(call, new JsonObject());
        }

        private static ApiReply GetTransaction(ApiCall call)
        {
            string id = call.Str("session_id");
            bool lender = call.Str("user_status") == "BE_RENTAL";
            RentalRecord r;
            lock (call.State.SyncRoot) r = call.State.Rentals.FirstOrDefault(x => x.SessionId == id && (lender ? x.HostUserId : x.GuestUserId) == call.User.UserId);
            JsonObject session = new JsonObject { ["resultStatus"] = 200 };
            if (r == null || r.Released)
            {
                session["resultMessage"] = (r == null ? "no finished rental " : "rental ended ") + id;
                session["transactionStatus"] = "FAIL";
                return Envelope.Ok(call, new JsonObject { ["rental_session"] = session });
            }
            session["resultMessage"] = string.Empty;
            session["transactionStatus"] = "SUCCESS";
            session["userMonsterId"] = r.UserMonsterId;
            session["rentalTime"] = r.RentalAt;
            session["leaseTime"] = r.ReleaseAt;
            session["userRentalId"] = r.GuestUserId;
            session["userBeRentalId"] = r.HostUserId;
            User host = call.State.FindUser(r.HostUserId), other = call.State.FindUser(lender ? r.GuestUserId : r.HostUserId);
            JsonObject info = other == null ? null : StartPath.UserInfoCommon(other);
            if (info != null) session["userInfoCommon"] = info;
            JsonObject monster = host == null ? null : Envelope.ParseObject(host.GetRecord("UserMonster", r.UserMonsterId ?? string.Empty));
            if (monster != null) session["userMonster"] = monster;
            return Envelope.Ok(call, new JsonObject { ["rental_session"] = session });
        }

        private static ApiReply GetCurrentRental(ApiCall call)
        {
            User u = call.User;
            JsonObject info = Envelope.ParseObject(u.GetRecord("UserInfo", u.UserId));
            JsonNode n = null;
            long count = 0;
            if (info != null && info.TryGetPropertyValue("current_rental", out n) && n != null) long.TryParse(n.ToString(), out count);
            return Envelope.Ok(call, new JsonObject { ["current_rental"] = count });
        }
    }
}
