// Stand-in of the game's server: monster rental counters (LoginBonusService on a new day, MonsterRentalViewModel).
//   /api/rental/reset_current_rental {} -> {}: the user's rentals of the day (UserInfo current_rental) start again at 0
//   /api/rental/get_current_rental   {} -> body {current_rental}: the user's rentals of the day
//   /api/userrental/release          {session_id, rental_data} -> {}: the rental of that session (RentalRecord) ends;
//                                    a session the user had no part in is refused (2)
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
            s.Map("/api/userrental/release", Release, Access.Token);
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
            r.Released = true;
            return Envelope.Ok(call, new JsonObject());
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
