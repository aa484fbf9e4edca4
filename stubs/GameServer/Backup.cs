// Stand-in of the game's server: backing an account up to a social (Google) account and restoring it on a new device
// (BackupHelper). The sign-in stand-in's token names its account ("local:<email>:<nonce>").
//   /api/data/backup_account       {social_token, email} -> body.customer_id: the account is kept under that social
//                                  account (the user's data copy is the one sync_user_data keeps); a token of no
//                                  account, or of another e-mail than sent, is refused (5001)
//   /api/data/check_restore_status {customer_id, social_token} (before login) -> body {nickname, rank} of the backed-up
//                                  account; an unknown id, or an account not backed up under that social account, is
//                                  refused (5002)
//   /api/data/restore_account      {social_token, customer_id, vendor_id, android_id, imei, serial_number} (before
//                                  login) -> a login reply {token, user_id, is_user_alpha}: the account moves to this
//                                  device; the old device's key stops working and the first login from that device (same
//                                  vendor_id and android_id) brings the key it will use (wrapping /api/user/login)
using System;
using System.Collections.Generic;
using System.Text.Json.Nodes;

namespace GameServer
{
    public sealed partial class User
    {
        /// <summary>The social account the user backed up to (backup_account), or null.</summary>
        public string BackupAccount { get; set; }
        public long BackupAccountTime { get; set; }
        /// <summary>Set by restore_account: the next login adopts the key it sends.</summary>
        public bool RestorePending { get; set; }
        public int RestoreCount { get; set; }
    }

    internal static class Backup
    {
        public const int INVALID_SOCIAL_TOKEN = 5001;
        public const int NO_BACKUP = 5002;

        public static void Map(Server s)
        {
            s.Map("/api/data/backup_account", BackupAccount, Access.Token, mutates: true);
            s.Map("/api/data/check_restore_status", CheckRestoreStatus, Access.Session);
            s.Map("/api/data/restore_account", RestoreAccount, Access.Session, mutates: true);
            ApiHandler login = s.HandlerOf("/api/user/login");
            if (login != null) s.Map("/api/user/login", call => Login(call, login), Access.Session, mutates: true);
        }

        /// <summary>The account a sign-in token was issued for, or null.</summary>
        private static string AccountOf(string token)
        {
            if (string.IsNullOrEmpty(token) || !token.StartsWith("local:", StringComparison.Ordinal)) return null;
            string[] parts = token.Split(':');
            return parts.Length == 3 && parts[1].Length > 0 ? parts[1] : null;
        }

        private static ApiReply BackupAccount(ApiCall call)
        {
            string account = AccountOf(call.Str("social_token"));
            string email = call.Str("email");
            if (account == null || (!string.IsNullOrEmpty(email) && email != account))
                return Envelope.Error(INVALID_SOCIAL_TOKEN, "the sign-in token is not valid");
            lock (call.State.SyncRoot)
            {
                call.User.BackupAccount = account;
                call.User.BackupAccountTime = Clock.NowMs();
            }
            return Envelope.Ok(call, new JsonObject { ["customer_id"] = call.User.CustomerId });
        }

        /// <summary>The backed-up user a restore request names, or null.</summary>
        private static User Backed(ApiCall call)
        {
            string account = AccountOf(call.Str("social_token"));
            User user = call.State.FindUser(call.Str("customer_id"));
            return account != null && user != null && user.BackupAccount == account ? user : null;
        }

        private static ApiReply CheckRestoreStatus(ApiCall call)
        {
            User user;
            lock (call.State.SyncRoot) user = Backed(call);
            if (user == null) return Envelope.Error(NO_BACKUP, "no backup of this id for this account");
            return Envelope.Ok(call, new JsonObject { ["nickname"] = user.Nickname ?? string.Empty, ["rank"] = Rank(user) });
        }

        private static ApiReply RestoreAccount(ApiCall call)
        {
            lock (call.State.SyncRoot)
            {
                User user = Backed(call);
                if (user == null) return Envelope.Error(NO_BACKUP, "no backup of this id for this account");
                foreach (string k in new[] { "vendor_id", "last_vendor_id", "current_vendor_id", "android_id", "imei", "serial_number" })
                {
                    string v = call.Str(k);
                    if (v != null) user.Device[k] = v;
                }
                user.UserKey = null;
                user.RestorePending = true;
                user.RestoreCount++;
                user.Token = Guid.NewGuid().ToString("N");
                user.SessionId = call.Session != null ? call.Session.Id : user.SessionId;
                user.LastLogin = Clock.NowMs();
                return Envelope.Ok(call, new JsonObject { ["token"] = user.Token, ["user_id"] = user.UserId, ["is_user_alpha"] = user.IsAlpha });
            }
        }

        /// <summary>The first login after a restore brings the new device's key; then login goes on as before.</summary>
        private static ApiReply Login(ApiCall call, ApiHandler login)
        {
            lock (call.State.SyncRoot)
            {
                User user = call.State.FindUser(call.Str("user_id"));
                string key = call.Str("user_key");
                if (user != null && user.RestorePending && !string.IsNullOrEmpty(key) && SameDevice(user, call))
                {
                    user.UserKey = key;
                    user.RestorePending = false;
                }
            }
            return login(call);
        }

        /// <summary>Whether a login comes from the device the account was restored to (its ids as restore_account got them).</summary>
        private static bool SameDevice(User user, ApiCall call)
        {
            foreach (string k in new[] { "vendor_id", "android_id" })
            {
                string had;
                if (user.Device.TryGetValue(k, out had) && had != call.Str(k)) return false;
            }
            return true;
        }

        /// <summary>The rank in the user's data copy (UserInfo), 1 when it has none.</summary>
        private static int Rank(User user)
        {
            Dictionary<string, string> infos;
            if (user.Data != null && user.Data.TryGetValue("UserInfo", out infos))
                foreach (string json in infos.Values)
                {
                    JsonObject o = JsonNode.Parse(json) as JsonObject;
                    long r = Envelope.Long(o, "rank", 0);
                    if (r > 0) return (int)r;
                }
            return 1;
        }
    }
}
