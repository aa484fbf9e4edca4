// Stand-in of the game's server: the account and system paths of the start (title to sync).
//   /api/system/checkstatus  plain {} -> {"status":200,"body":{"id":<session>,"ssk":<session key>}} (plain; the
//                            client's AndroidInterface stand-in takes ssk as the key itself; SceneManager.CheckStatus)
//   /api/system/startup      {device_id, api_id} -> the game settings (GameSetting.ParseObject), always encrypted
//   /api/user/register       RegisterParams -> body.user_id (a new id of 24 hex digits, its 9-digit customer id beside it; a resent register gets the same one)
//   /api/user/login          LoginParams -> body.token, is_user_alpha (user_key must match the registered one, else
//                            409 DEVICE_CHANGED; an unknown user_id gives 410 USER_NOT_EXISTED)
//   /api/system/time         -> body.time (server time, ms)
//   /api/system/session_key  -> body.sessionKey
//   /api/system/addtoken     {token} -> body.success
//   /api/data/check_restore  {user_id} -> body (restoring: status 600, GameDefine.DATA_IS_RESTORING_STATUS_CODE)
//   /api/user/change_nickname {nickname} -> body.nickname (blank: 1001 NICKNAME_BLANK; holding one of the banned words
//                            of WordCheck: 1004 NICKNAME_NOTGOOD_WORD)
//   /api/log/retry           GET ?query (the client's error report) -> body
using System;
using System.Collections.Generic;
using System.Text.Json.Nodes;

namespace GameServer
{
    /// <summary>
    /// Registers each handler with the Server under its path, along with the access it needs and
    /// whether it changes state; every handler reads its fields from the ApiCall and answers
    /// through Envelope.Ok or Envelope.Error. Users, sessions, restoring ids and error logs live on
    /// call.State and call.Server, so a user must be registered before login can find it, and login
    /// sets the token and session id kept on that user.
    /// </summary>
    internal static class Account
    {
        /// <summary>GameDefine.DATA_IS_RESTORING_STATUS_CODE.</summary>
        public const int DATA_IS_RESTORING = 600;

        private static readonly HashSet<string> NotDeviceFields = new HashSet<string> { "api_id", "nickname", "user_key", "user_id", "sig" };

        public static void Map(Server s)
        {
            s.Map("/api/system/checkstatus", CheckStatus, Access.Open);
            s.Map("/api/system/startup", Startup, Access.Session, alwaysEncrypt: true);
            s.Map("/api/user/register", Register, Access.Session, mutates: true);
            s.Map("/api/user/login", Login, Access.Session, mutates: true);
            s.Map("/api/system/time", Time, Access.Session);
            s.Map("/api/system/session_key", SessionKey, Access.Token);
            s.Map("/api/system/addtoken", AddToken, Access.Token, mutates: true);
            s.Map("/api/data/check_restore", CheckRestore, Access.Token);
            s.Map("/api/user/change_nickname", ChangeNickname, Access.Token, mutates: true);
            s.Map("/api/log/retry", LogRetry, Access.Open);
        }

        private static ApiReply CheckStatus(ApiCall call)
        {
            if (call.Server.Maintenance != null)
            {
                ApiReply m = Envelope.Error(503, call.Server.Maintenance);
                m.Top["title"] = call.Server.Maintenance;
                m.Top["url"] = string.Empty;
                return m;
            }
            Session session = call.State.NewSession();
            foreach (string h in new[] { "x-appversion", "x-appid", "x-devicetype", "User-Agent" })
            {
                string v = call.Header(h);
                if (v != null) session.Headers[h] = v;
            }
            return Envelope.Ok(call, new JsonObject { ["id"] = session.Id, ["ssk"] = session.Key });
        }

        private static ApiReply Startup(ApiCall call)
        {
            string ws = "ws" + call.BaseUrl.Substring("http".Length);
            JsonObject body = new JsonObject
            {
                ["server_url"] = call.BaseUrl,
                ["action_log_url"] = call.BaseUrl,
                ["s3_resource_url"] = call.BaseUrl,
                ["backup_resource_url"] = call.BaseUrl,
                ["ws_connection_url"] = ws + "/ws/protobuf",
                ["ws_rental_url"] = ws + "/ws/protobuf/rental",
                ["ws_guild_url"] = ws + "/ws/guild",
                ["master_db_version"] = Math.Max(1, call.Server.Master.Version),
                ["master_version"] = call.Server.Master.Version,
                ["resource_version"] = call.Server.Master.ResourceVersion,
                ["server_time"] = Clock.NowMs(),
                ["delta_time_limit"] = call.Server.DeltaTimeLimitMinutes,
            };
            foreach (var kv in call.Server.StartupSettings)
            {
                body[kv.Key] = kv.Value == null ? null : kv.Value.DeepClone();
            }
            string deviceId = call.Str("device_id");
            if (deviceId != null) call.Session.Headers["device_id"] = deviceId;
            return Envelope.Ok(call, body);
        }

        private static ApiReply Register(ApiCall call)
        {
            string nickname = call.Str("nickname", string.Empty);
            string userKey = call.Str("user_key");
            if (string.IsNullOrEmpty(userKey)) return Envelope.Error(Envelope.INVALID_DATA, "register needs a user_key");
            Dictionary<string, string> device = new Dictionary<string, string>();
            foreach (var kv in call.Json)
            {
                if (!NotDeviceFields.Contains(kv.Key)) device[kv.Key] = Envelope.Str(call.Json, kv.Key);
            }
            User user = call.State.Register(nickname, userKey, device, call.ApiId);
            call.Server.Log("registered user " + user.UserId + " (" + nickname + ")");
            return Envelope.Ok(call, new JsonObject { ["user_id"] = user.UserId });
        }

        private static ApiReply Login(ApiCall call)
        {
            string userId = call.Str("user_id");
            User user = call.State.FindUser(userId);
            if (user == null) return Envelope.Error(Envelope.USER_NOT_EXISTED, "no user " + userId);
            if (user.UserKey != call.Str("user_key")) return Envelope.Error(Envelope.DEVICE_CHANGED, "this account is used on another device");
            if (string.IsNullOrEmpty(call.Str("sig"))) return Envelope.Error(Envelope.INVALID_DATA, "login needs a sig");
            user.Token = Guid.NewGuid().ToString("N");
            user.SessionId = call.Session.Id;
            user.LastLogin = Clock.NowMs();
            user.LoginCount++;
            return Envelope.Ok(call, new JsonObject
            {
                ["token"] = user.Token,
                ["user_id"] = user.UserId,
                ["is_user_alpha"] = user.IsAlpha
            });
        }

        private static ApiReply Time(ApiCall call)
        {
            return Envelope.Ok(call, new JsonObject { ["time"] = Clock.NowMs() });
        }

        private static ApiReply SessionKey(ApiCall call)
        {
            Session s = call.Session ?? call.State.FindSession(call.User.SessionId);
            return Envelope.Ok(call, new JsonObject { ["sessionKey"] = s == null ? string.Empty : s.Key });
        }

        private static ApiReply AddToken(ApiCall call)
        {
            string token = call.Str("token");
            bool ok = !string.IsNullOrEmpty(token);
            if (ok && !call.User.PushTokens.Contains(token)) call.User.PushTokens.Add(token);
            return Envelope.Ok(call, new JsonObject { ["success"] = ok });
        }

        private static ApiReply CheckRestore(ApiCall call)
        {
            string userId = call.Str("user_id");
            User user = call.State.FindUser(userId) ?? call.User;
            if (call.Server.RestoringUsers.Contains(user.UserId))
                return Envelope.Error(DATA_IS_RESTORING, "the data of " + user.UserId + " is being restored");
            return Envelope.Ok(call, new JsonObject { ["user_id"] = user.UserId, ["is_restoring"] = false });
        }

        private static ApiReply ChangeNickname(ApiCall call)
        {
            string nickname = call.Str("nickname");
            if (string.IsNullOrWhiteSpace(nickname)) return Envelope.Error(Envelope.NICKNAME_BLANK, "the nickname is blank");
            if (WordCheck.HasNotGoodWord(call.State, nickname)) return Envelope.Error(Envelope.NICKNAME_NOTGOOD_WORD, "the nickname holds a banned word");
            call.User.Nickname = nickname;
            return Envelope.Ok(call, new JsonObject { ["nickname"] = nickname });
        }

        private static ApiReply LogRetry(ApiCall call)
        {
            string text = call.Query == null ? string.Empty : call.Query.ToString();
            call.State.ClientErrorLogs.Add(text);
            call.Server.Log("client error report: " + text);
            return Envelope.Ok(call, new JsonObject());
        }
    }
}
