// Stand-in of the game's server: its small in-memory state. Sessions (checkstatus: id -> key), registered users with
// their login token, the data they uploaded (sync_user_data, backup_data), the records the server itself adds for a
// user (sync_server_data), their push tokens and action logs. Optionally kept in a JSON file (Server.StateFile), so a
// client that keeps its local data can log in again after the server restarts. All members lock the state.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.Json;
using System.Text.Json.Nodes;

namespace GameServer
{
    public sealed class Session
    {
        public string Id { get; set; }
        public string Key { get; set; }
        public long Created { get; set; }
        public Dictionary<string, string> Headers { get; set; } = new Dictionary<string, string>();
    }

    /// <summary>One record the server made for a user, sent by sync_server_data to a client older than Version.</summary>
    public sealed class ServerRecord
    {
        public long Version { get; set; }
        public string Type { get; set; }
        public string Action { get; set; }
        public string Id { get; set; }
        public string Data { get; set; }
    }

    public sealed partial class User
    {
        /// <summary>24 hex digits, the form the client checks (SyncUserFriend.IsUserIdFormat).</summary>
        public string UserId { get; set; }
        /// <summary>The 9-digit number players search a user by (UserInfo.customer_id); a user without one is found by its id.</summary>
        public string CustomerId { get { return _customerId ?? UserId; } set { _customerId = value; } }
        private string _customerId;
        public string UserKey { get; set; }
        public string Nickname { get; set; }
        public long RegisterDate { get; set; }
        public string RegisterApiId { get; set; }
        /// <summary>The register request's device fields (vendor ids, android_id, imei, serial_number, root flags...).</summary>
        public Dictionary<string, string> Device { get; set; } = new Dictionary<string, string>();
        public string Token { get; set; }
        public string SessionId { get; set; }
        public long LastLogin { get; set; }
        public int LoginCount { get; set; }
        public List<string> PushTokens { get; set; } = new List<string>();
        /// <summary>The user's data as uploaded: table (user model name) -> record id -> record JSON text.</summary>
        public Dictionary<string, Dictionary<string, string>> Data { get; set; } = new Dictionary<string, Dictionary<string, string>>();
        public long LastSyncTime { get; set; }
        public int SyncCount { get; set; }
        public string LastLogicType { get; set; }
        public long LastBackupTime { get; set; }
        public string LastBackupDigest { get; set; }
        public int BackupCount { get; set; }
        public List<ServerRecord> ServerRecords { get; set; } = new List<ServerRecord>();
        public long ServerDataVersion { get; set; }
        /// <summary>Uploaded action log entries (each ActionWriter.ToDict as JSON text).</summary>
        public List<string> ActionLogs { get; set; } = new List<string>();
        public bool IsAlpha { get; set; }
        /// <summary>Friends' user ids, and the ids of users whose friend request waits for this user.</summary>
        public List<string> Friends { get; set; } = new List<string>();
        public List<string> FriendRequests { get; set; } = new List<string>();

        public void SetRecord(string table, string id, string json)
        {
            Dictionary<string, string> t;
            if (!Data.TryGetValue(table, out t))
            {
                t = new Dictionary<string, string>();
                Data[table] = t;
            }
            t[id] = json;
        }

        public bool RemoveRecord(string table, string id)
        {
            Dictionary<string, string> t;
            return Data.TryGetValue(table, out t) && t.Remove(id);
        }

        public string GetRecord(string table, string id)
        {
            Dictionary<string, string> t;
            string v;
            return Data.TryGetValue(table, out t) && t.TryGetValue(id, out v) ? v : null;
        }

        [System.Text.Json.Serialization.JsonIgnore]
        public int RecordCount
        {
            get { int n = 0; foreach (var t in Data.Values) n += t.Count; return n; }
        }
    }

    public sealed partial class State
    {
        private readonly object _lock = new object();

        public Dictionary<string, Session> Sessions { get; set; } = new Dictionary<string, Session>();
        public Dictionary<string, User> Users { get; set; } = new Dictionary<string, User>();
        /// <summary>Action logs sent without a known user (token unknown).</summary>
        public List<string> OrphanActionLogs { get; set; } = new List<string>();
        /// <summary>The number of the next user register makes: its customer id, and in hex its user id.</summary>
        public long NextUserNumber { get; set; } = 100000001;
        /// <summary>Error reports the client sent to /api/log/retry (query text).</summary>
        public List<string> ClientErrorLogs { get; set; } = new List<string>();

        /// <summary>The records a newly registered user starts with (download_user_data with no data uploaded yet, or
        /// with "is_init_data"). Default: the user's UserInfo row built from the registration. Tests and the host may
        /// replace it.</summary>
        [System.Text.Json.Serialization.JsonIgnore]
        public Func<User, List<ServerRecord>> InitialUserData { get; set; }

        public object SyncRoot { get { return _lock; } }

        public State()
        {
            InitialUserData = DefaultInitialUserData;
        }

        public static List<ServerRecord> DefaultInitialUserData(User user)
        {
            JsonObject info = new JsonObject
            {
                ["id"] = user.UserId,
                ["nickname"] = user.Nickname ?? string.Empty,
                ["customer_id"] = user.CustomerId,
                ["rank"] = 1,
                ["register_date"] = user.RegisterDate,
            };
            // The starter team: team "1" with one monster of each of the first three master monsters (61, 65, 69), each
            // with its collection record as owned (state 1, as the client saves a monster it gets); teams "2" to "5"
            // start with empty slots (the client's team screens scroll through the teams the user has, and a borrowed
            // monster may join any team but the first).
            List<ServerRecord> records = new List<ServerRecord>();
            JsonArray team = new JsonArray();
            foreach (string monsterId in new[] { "61", "65", "69" })
            {
                string id = user.UserId + "-" + monsterId;
                team.Add(id);
                JsonObject m = new JsonObject { ["id"] = id, ["monster_id"] = monsterId, ["level"] = 1, ["received_date"] = user.RegisterDate,
                    ["active_skill_list"] = new JsonArray(), ["unlock_skill_list"] = new JsonArray(), ["action_history_list"] = new JsonArray(), ["unlock_skill_awake_list"] = new JsonArray() };
                records.Add(new ServerRecord { Type = "UserMonster", Action = "INSERT", Id = id, Data = m.ToJsonString() });
                records.Add(new ServerRecord { Type = "UserMonsterCollection", Action = "INSERT", Id = monsterId, Data = new JsonObject { ["id"] = monsterId, ["state"] = 1, ["first_time_collected"] = user.RegisterDate }.ToJsonString() });
            }
            records.Add(new ServerRecord { Type = "UserTeam", Action = "INSERT", Id = "1", Data = new JsonObject { ["id"] = "1", ["user_monster_id_list"] = team }.ToJsonString() });
            for (int t = 2; t <= 5; t++)
                records.Add(new ServerRecord { Type = "UserTeam", Action = "INSERT", Id = t.ToString(), Data = new JsonObject { ["id"] = t.ToString(), ["user_monster_id_list"] = new JsonArray("", "", "") }.ToJsonString() });
            info["current_team_id"] = "1";
            info["monster_leader_id"] = (string)team[0];
            records.Insert(0, new ServerRecord { Type = "UserInfo", Action = "INSERT", Id = user.UserId, Data = info.ToJsonString() });
            return records;
        }

        public Session NewSession()
        {
            lock (_lock)
            {
                Session s = new Session { Id = Guid.NewGuid().ToString("N"), Key = Security.NewSessionKey(), Created = Clock.NowMs() };
                Sessions[s.Id] = s;
                return s;
            }
        }

        public Session FindSession(string id)
        {
            if (string.IsNullOrEmpty(id)) return null;
            lock (_lock)
            {
                Session s;
                return Sessions.TryGetValue(id, out s) ? s : null;
            }
        }

        public User FindUser(string userId)
        {
            if (string.IsNullOrEmpty(userId)) return null;
            lock (_lock)
            {
                User u;
                return Users.TryGetValue(userId, out u) ? u : Users.Values.FirstOrDefault(x => x.CustomerId == userId);
            }
        }

        public User FindUserByToken(string token)
        {
            if (string.IsNullOrEmpty(token)) return null;
            lock (_lock)
            {
                return Users.Values.FirstOrDefault(u => u.Token == token);
            }
        }

        public User Register(string nickname, string userKey, Dictionary<string, string> device, string apiId)
        {
            lock (_lock)
            {
                // A resent register (the client retries with the same api_id) gets the same account.
                if (!string.IsNullOrEmpty(apiId))
                {
                    User again = Users.Values.FirstOrDefault(u => u.RegisterApiId == apiId);
                    if (again != null) return again;
                }
                while (Users.ContainsKey(NextUserNumber.ToString("x24"))) NextUserNumber++;
                User user = new User
                {
                    UserId = NextUserNumber.ToString("x24"),
                    CustomerId = NextUserNumber.ToString(),
                    UserKey = userKey,
                    Nickname = nickname,
                    RegisterDate = Clock.NowMs(),
                    RegisterApiId = apiId,
                    Device = device ?? new Dictionary<string, string>()
                };
                NextUserNumber++;
                Users[user.UserId] = user;
                return user;
            }
        }

        /// <summary>Adds a record the server made for the user (a gift, a friend...), sent by the next sync_server_data.</summary>
        public ServerRecord AddServerRecord(string userId, string type, string id, string dataJson, string action = "INSERT")
        {
            lock (_lock)
            {
                User u = FindUser(userId);
                if (u == null) throw new ArgumentException("unknown user " + userId);
                u.ServerDataVersion++;
                ServerRecord r = new ServerRecord { Version = u.ServerDataVersion, Type = type, Id = id, Action = action, Data = dataJson };
                u.ServerRecords.Add(r);
                // The server's copy of the user's data holds the change too.
                if (action == "DELETE")
                {
                    Dictionary<string, string> t;
                    if (u.Data.TryGetValue(type, out t)) t.Remove(id);
                }
                else
                {
                    u.SetRecord(type, id, dataJson);
                }
                return r;
            }
        }

        // ---- file ----
        private static readonly JsonSerializerOptions FileOptions = new JsonSerializerOptions { WriteIndented = true };

        public void SaveTo(string path)
        {
            if (string.IsNullOrEmpty(path)) return;
            string json;
            lock (_lock)
            {
                json = JsonSerializer.Serialize(new Saved { Users = Users, NextUserNumber = NextUserNumber, OrphanActionLogs = OrphanActionLogs, Guilds = Guilds, NextGuildNumber = NextGuildNumber, HeroesScores = HeroesScores, NotGoodWords = NotGoodWords, ArenaRecords = ArenaRecords }, FileOptions);
            }
            string dir = Path.GetDirectoryName(Path.GetFullPath(path));
            if (!string.IsNullOrEmpty(dir)) Directory.CreateDirectory(dir);
            string tmp = path + ".tmp";
            File.WriteAllText(tmp, json);
            File.Move(tmp, path, true);
        }

        public void LoadFrom(string path)
        {
            if (string.IsNullOrEmpty(path) || !File.Exists(path)) return;
            Saved s = JsonSerializer.Deserialize<Saved>(File.ReadAllText(path));
            if (s == null) return;
            lock (_lock)
            {
                Users = s.Users ?? new Dictionary<string, User>();
                NextUserNumber = s.NextUserNumber > 0 ? s.NextUserNumber : NextUserNumber;
                OrphanActionLogs = s.OrphanActionLogs ?? new List<string>();
                Guilds = s.Guilds ?? new Dictionary<string, GuildRec>();
                NextGuildNumber = s.NextGuildNumber > 0 ? s.NextGuildNumber : NextGuildNumber;
                HeroesScores = s.HeroesScores ?? HeroesScores;
                NotGoodWords = s.NotGoodWords ?? NotGoodWords;
                ArenaRecords = s.ArenaRecords ?? ArenaRecords;
            }
        }

        private sealed class Saved
        {
            public Dictionary<string, User> Users { get; set; }
            public long NextUserNumber { get; set; }
            public List<string> OrphanActionLogs { get; set; }
            public Dictionary<string, GuildRec> Guilds { get; set; }
            public long NextGuildNumber { get; set; }
            public Dictionary<string, Dictionary<string, Dictionary<string, long>>> HeroesScores { get; set; }
            public List<string> NotGoodWords { get; set; }
            public Dictionary<string, ArenaSeasonRecord> ArenaRecords { get; set; }
        }
    }

    public static class Clock
    {
        /// <summary>Milliseconds since 1970 (UTC), the unit of the client's time stamps (TimeHelper.CurrentTimeStamp).</summary>
        /// <summary>Added to the machine clock, so the stand-in's time can run ahead (a new day) (ServerTime).</summary>
        public static long OffsetMs { get; set; }

        public static long NowMs()
        {
            return DateTimeOffset.UtcNow.ToUnixTimeMilliseconds() + OffsetMs;
        }
    }
}
