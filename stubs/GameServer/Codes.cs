// Stand-in of the game's server: serial (campaign) codes and the codes it hands out for partner apps. The server
// keeps the codes it knows (added by a test or by code through State.AddSerialCode / AddOtherAppCodes); each is
// redeemed once by a user.
//   /api/serialcode/get              {code} -> body.code (a known code, first time for this user; unknown: 3001,
//                                    already redeemed by this user: 3003, no uses left: 3005; SceneManager.SerialCodeResult)
//   /api/serialcodeforotherapp/get   {serial_code_for_other_app_id} -> body.code (the next free code of that
//                                    campaign, the same one again for a user who already got one; unknown campaign:
//                                    3001, none left: 3005; SerialCodeForOtherAppService.OnGetCode)
using System;
using System.Collections.Generic;
using System.Text.Json.Nodes;

namespace GameServer
{
    public sealed class SerialCode
    {
        public string Code { get; set; }
        /// <summary>How many users may redeem it in all (0: any number).</summary>
        public int Uses { get; set; }
        public List<string> RedeemedBy { get; set; } = new List<string>();
    }

    public sealed partial class State
    {
        /// <summary>Serial codes the server knows, by code.</summary>
        public Dictionary<string, SerialCode> SerialCodes { get; set; } = new Dictionary<string, SerialCode>();
        /// <summary>Partner-app campaigns: campaign id -> the codes not handed out yet.</summary>
        public Dictionary<string, Queue<string>> OtherAppCodes { get; set; } = new Dictionary<string, Queue<string>>();

        public void AddSerialCode(string code, int uses = 0)
        {
            lock (SyncRoot) SerialCodes[code] = new SerialCode { Code = code, Uses = uses };
        }

        public void AddOtherAppCodes(string campaignId, params string[] codes)
        {
            lock (SyncRoot)
            {
                Queue<string> q;
                if (!OtherAppCodes.TryGetValue(campaignId, out q)) OtherAppCodes[campaignId] = q = new Queue<string>();
                foreach (string c in codes) q.Enqueue(c);
            }
        }
    }

    public sealed partial class User
    {
        /// <summary>Partner-app codes handed to this user: campaign id -> code.</summary>
        public Dictionary<string, string> OtherAppCodes { get; set; } = new Dictionary<string, string>();
    }

    internal static class Codes
    {
        public const int NOT_FOUND = 3001, USED = 3003, USED_UP = 3005;

        public static void Map(Server s)
        {
            s.Map("/api/serialcode/get", GetSerialCode, Access.Token, mutates: true);
            s.Map("/api/serialcodeforotherapp/get", GetOtherAppCode, Access.Token, mutates: true);
        }

        private static ApiReply GetSerialCode(ApiCall call)
        {
            string code = (call.Str("code") ?? string.Empty).Trim();
            lock (call.State.SyncRoot)
            {
                SerialCode known;
                if (!call.State.SerialCodes.TryGetValue(code, out known)) return Envelope.Error(NOT_FOUND, "unknown serial code");
                if (known.RedeemedBy.Contains(call.User.UserId)) return Envelope.Error(USED, "the serial code was already used");
                if (known.Uses > 0 && known.RedeemedBy.Count >= known.Uses) return Envelope.Error(USED_UP, "the serial code has no uses left");
                known.RedeemedBy.Add(call.User.UserId);
                return Envelope.Ok(call, new JsonObject { ["code"] = code });
            }
        }

        private static ApiReply GetOtherAppCode(ApiCall call)
        {
            string id = call.Str("serial_code_for_other_app_id") ?? string.Empty;
            lock (call.State.SyncRoot)
            {
                string given;
                if (call.User.OtherAppCodes.TryGetValue(id, out given)) return Envelope.Ok(call, new JsonObject { ["code"] = given });
                Queue<string> free;
                if (!call.State.OtherAppCodes.TryGetValue(id, out free)) return Envelope.Error(NOT_FOUND, "unknown campaign");
                if (free.Count == 0) return Envelope.Error(USED_UP, "no codes left for this campaign");
                given = free.Dequeue();
                call.User.OtherAppCodes[id] = given;
                return Envelope.Ok(call, new JsonObject { ["code"] = given });
            }
        }
    }
}
