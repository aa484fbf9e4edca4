// Stand-in of the game's server: the path the client calls on a new day of play (LoginBonusService.ServicesLoginNewDay,
// after the login bonus and login stamps were given locally).
//   /api/rental/reset_current_rental {} -> body.current_rental: the user's rentals of the day start again from 0
//                                       (UserInfo.CurrentRental is reset on the client at the same time)
using System;
using System.Text.Json.Nodes;

namespace GameServer
{
    public sealed partial class User
    {
        /// <summary>How often this user's monsters were rented out since the day began.</summary>
        public int CurrentRental { get; set; }
        /// <summary>When the day's rentals were last reset (ms).</summary>
        public long CurrentRentalResetAt { get; set; }
    }

    internal static class LoginBonus
    {
        public static void Map(Server s)
        {
            s.Map("/api/rental/reset_current_rental", ResetCurrentRental, Access.Token, mutates: true);
        }

        private static ApiReply ResetCurrentRental(ApiCall call)
        {
            lock (call.State.SyncRoot)
            {
                call.User.CurrentRental = 0;
                call.User.CurrentRentalResetAt = Clock.NowMs();
            }
            return Envelope.Ok(call, new JsonObject { ["current_rental"] = 0 });
        }
    }
}
