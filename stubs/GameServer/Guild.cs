// Stand-in of the game's server: the guild paths (GuildService and the scout API classes), answered from a small
// in-memory state of guilds, their members, join requests, scouts, history and chat (State.Guilds, kept in the
// state file with the users).
// What one call changes the next shows. Status codes are the ones the client's guild screens branch on:
//   1001 guild full (approve), 1030 guild full (join), 1004 no such guild, 1006 bad name, 1007 bad about, 1013 same name, 1016 already in a guild,
//   1010 a name holding a banned word, 1009 an about text holding one (the banned words of WordCheck),
//   1020 not a member, 1022 not master/sub-master, 1023 no such request, 1027 members remain (disband), 1104 the scouted player turned scouting off,
//   1026 checked in today, 1031 the master may not leave, 1032 a sub-master may not leave, 1033 not a sub-master (retire),
//   1026 the member to dismiss is no sub-master (GuildMemberStatusCode.MemberIsMember).
// Paths (prefix /api/guild/): get_my_guild, active_guild, recommend, search, get, join, cancel_request, auto_join,
// join_newbie, over_newbie_rank, check_guild_name, check_guild_about, create, leave, disband, get_member,
// get_guild_request, get_member_request, approve_request, deny_request, kick_member, change_master,
// promote_submaster, dissmiss_submaster, retire_submaster, check_change_guild_name, check_change_guild_about,
// check_change_guild_mark, update_info, history, scout, scout_by_master, scout_by_user, scout_remove, scout_setting,
// update_member_info, checkin. Replies carry the keys GuildService's OnComplete* methods read (guild_info, members,
// my_info, guilds, request_count, requested_guilds, requests, history, guild_scout, last_checkin, reward...).
// A change that concerns the guild's members is also pushed over /ws/guild as a notify message (GuildSocket.cs);
// update_member_info pushes CHANGE_MEMBER_INFO (the others' games fetch the member list again: a new chat icon shows on
// the chat rows they draw next), with no history entry.
// Heroes Challenge (HeroesChallengeService; prefix /api/heroes_challenge/): end_battle adds a won battle's score as the
// player's best in that area of the season and answers {old_score: the best before it in that area, ...season info}; get_my_season_info answers the
// player's and the guild's ranks and scores; get_list_guild_ranking, get_list_personal_ranking (global or in a
// guild), get_guild_detail_ranking rank from those scores ({data: [...]}); get_guild_achievement and
// get_user_achievement list the asked seasons' results. A guild's score is the sum of its members' scores.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.Json.Nodes;

namespace GameServer
{
    /// <summary>
    /// Guild handlers share one State: a user's guild is found by scanning every guild's member
    /// list (GuildOf), and the role checks in Managed gate the master and sub-master paths before
    /// any change is made. Joining by any path goes through AddMember, which also drops the user's
    /// waiting requests in every other guild. Most changes then call AddHistory, which appends an
    /// entry whose time is kept strictly above the previous entry's, and pushes the same action to
    /// the guild's socket. Heroes Challenge ranks are rebuilt on every call from HeroesScores, so a
    /// guild's score and rank always follow its current members.
    /// </summary>
    public sealed class GuildMemberRec
    {
        public string UserId { get; set; }
        /// <summary>GuildMemberRoleEnum name: MASTER, SUBMASTER, MEMBER.</summary>
        public string Role { get; set; } = "MEMBER";
        public long JoinedAt { get; set; }
        public long LastCheckin { get; set; }
        public int TotalCheckin { get; set; }
        public string ChatIcon { get; set; } = string.Empty;
        public string About { get; set; } = string.Empty;
        public string AvatarId { get; set; } = string.Empty;
        public bool ShowChatShortcut { get; set; } = true;
        public bool AcceptPromote { get; set; } = true;
    }

    public sealed class GuildChatRec
    {
        public string UserId { get; set; }
        public string Content { get; set; }
        public ulong ClientOrder { get; set; }
        public ulong ServerOrder { get; set; }
        public int Emoticon { get; set; }
        public bool IsHide { get; set; }
        /// <summary>When the stand-in took the message (unix ms).</summary>
        public long Time { get; set; }
    }

    public sealed class GuildRec
    {
        public string Id { get; set; }
        public string Name { get; set; }
        public string About { get; set; } = string.Empty;
        public string Icon { get; set; } = string.Empty;
        public string News { get; set; } = string.Empty;
        public bool AutoJoin { get; set; } = true;
        public bool Newbie { get; set; }
        public bool IconChanged { get; set; }
        public long CreateAt { get; set; }
        public long LastChangeNews { get; set; }
        public List<GuildMemberRec> Members { get; set; } = new List<GuildMemberRec>();
        /// <summary>Waiting join requests: user id -> time asked.</summary>
        public Dictionary<string, long> Requests { get; set; } = new Dictionary<string, long>();
        /// <summary>Users scouted by the guild: user id -> time.</summary>
        public Dictionary<string, long> Scouts { get; set; } = new Dictionary<string, long>();
        public List<JsonObject> History { get; set; } = new List<JsonObject>();
        public List<GuildChatRec> Chat { get; set; } = new List<GuildChatRec>();
        public ulong LastServerOrder { get; set; }

        public GuildMemberRec Member(string userId)
        {
            return Members.FirstOrDefault(m => m.UserId == userId);
        }

        public GuildMemberRec Master
        {
            get { return Members.FirstOrDefault(m => m.Role == "MASTER"); }
        }
    }

    public sealed partial class State
    {
        /// <summary>Guilds by id.</summary>
        public Dictionary<string, GuildRec> Guilds { get; set; } = new Dictionary<string, GuildRec>();
        public long NextGuildNumber { get; set; } = 1;
        /// <summary>Users who turned scouting off (scout_setting false).</summary>
        [System.Text.Json.Serialization.JsonIgnore]
        public HashSet<string> ScoutOff { get; set; } = new HashSet<string>();

        /// <summary>Heroes Challenge scores: season id -> user id -> area id -> best score.</summary>
        public Dictionary<string, Dictionary<string, Dictionary<string, long>>> HeroesScores { get; set; } = new Dictionary<string, Dictionary<string, Dictionary<string, long>>>();

        /// <summary>The guild the user is a member of, or null.</summary>
        public GuildRec GuildOf(string userId)
        {
            lock (SyncRoot) return Guilds.Values.FirstOrDefault(g => g.Member(userId) != null);
        }
    }

    internal static class Guild
    {
        public const int FULL = 1001, NO_GUILD = 1004, NAME_ERR = 1006, ABOUT_ERR = 1007, SAME_NAME = 1013, IN_GUILD = 1016,
            NOT_MEMBER = 1020, NOT_PERMITTED = 1022, NO_REQUEST = 1023, MEMBERS_REMAIN = 1027, MASTER_LEAVE = 1031,
            SUB_LEAVE = 1032, NOT_SUB = 1033, JOIN_FULL = 1030, CHECKED_IN = 1026, NG_NAME = 1010, NG_ABOUT = 1009, SCOUT_OFF = 1104, IS_MEMBER = 1026;
        /// <summary>GuildConfig defaults (max_guild_member, max_sub_main).</summary>
        public const int MaxMember = 30, MaxSub = 3, MaxName = 12, MaxAbout = 100;

        public static void Map(Server s)
        {
            string p = "/api/guild/";
            s.Map(p + "get_my_guild", GetMyGuild, Access.Token);
            s.Map(p + "active_guild", call => Envelope.Ok(call, new JsonObject()), Access.Token);
            s.Map(p + "recommend", Recommend, Access.Token);
            s.Map(p + "search", Search, Access.Token);
            s.Map(p + "get", Get, Access.Token);
            s.Map(p + "join", Join, Access.Token);
            s.Map(p + "cancel_request", CancelRequest, Access.Token);
            s.Map(p + "auto_join", AutoJoin, Access.Token);
            s.Map(p + "join_newbie", JoinNewbie, Access.Token);
            s.Map(p + "over_newbie_rank", call => Envelope.Ok(call, new JsonObject()), Access.Token);
            s.Map(p + "check_guild_name", call => Reply(call, CheckName(call, call.Str("name"), null)), Access.Token);
            s.Map(p + "check_guild_about", call => Reply(call, CheckAbout(call, call.Str("about"))), Access.Token);
            s.Map(p + "create", Create, Access.Token);
            s.Map(p + "leave", Leave, Access.Token);
            s.Map(p + "disband", Disband, Access.Token);
            s.Map(p + "get_member", GetMember, Access.Token);
            s.Map(p + "get_guild_request", GetGuildRequest, Access.Token);
            s.Map(p + "get_member_request", GetMemberRequest, Access.Token);
            s.Map(p + "approve_request", Approve, Access.Token);
            s.Map(p + "deny_request", Deny, Access.Token);
            s.Map(p + "kick_member", Kick, Access.Token);
            s.Map(p + "change_master", ChangeMaster, Access.Token);
            s.Map(p + "promote_submaster", PromoteSub, Access.Token);
            s.Map(p + "dissmiss_submaster", DismissSub, Access.Token);
            s.Map(p + "retire_submaster", RetireSub, Access.Token);
            s.Map(p + "check_change_guild_name", call => Reply(call, CheckName(call, call.Str("name"), MyGuild(call))), Access.Token);
            s.Map(p + "check_change_guild_about", call => Reply(call, CheckAbout(call, call.Str("about"))), Access.Token);
            s.Map(p + "check_change_guild_mark", call => Reply(call, MyGuild(call) == null ? NOT_MEMBER : 0), Access.Token);
            s.Map(p + "update_info", UpdateInfo, Access.Token);
            s.Map(p + "history", History, Access.Token);
            s.Map(p + "scout", Scout, Access.Token);
            s.Map(p + "scout_by_master", ScoutByMaster, Access.Token);
            s.Map(p + "scout_by_user", ScoutByUser, Access.Token);
            s.Map(p + "scout_remove", ScoutRemove, Access.Token);
            s.Map(p + "scout_setting", ScoutSetting, Access.Token);
            s.Map(p + "update_member_info", UpdateMemberInfo, Access.Token);
            s.Map(p + "checkin", Checkin, Access.Token);
            GuildSocket.Map(s);
            HeroesChallenge.Map(s);
        }

        // ---- views ----
        public static JsonObject GuildInfo(State st, GuildRec g)
        {
            GuildMemberRec master = g.Master;
            User mu = master == null ? null : st.FindUser(master.UserId);
            long today = DayOf(Clock.NowMs());
            return new JsonObject
            {
                ["guild_id"] = g.Id, ["name"] = g.Name, ["about"] = g.About, ["icon"] = g.Icon, ["news"] = g.News,
                ["master_id"] = master == null ? string.Empty : master.UserId,
                ["master_nickname"] = mu == null ? string.Empty : (mu.Nickname ?? string.Empty),
                ["master_last_login"] = mu == null ? 0 : mu.LastLogin,
                ["level"] = 1, ["point"] = 0, ["auto_join"] = g.AutoJoin,
                ["member_counter"] = g.Members.Count, ["max_member"] = MaxMember, ["is_max_member"] = g.Members.Count >= MaxMember,
                ["create_at"] = g.CreateAt,
                ["today_checkin_counter"] = g.Members.Count(m => m.LastCheckin > 0 && DayOf(m.LastCheckin) == today),
                ["yesterday_checkin_counter"] = g.Members.Count(m => m.LastCheckin > 0 && DayOf(m.LastCheckin) == today - 1),
                ["active"] = true, ["newbie"] = g.Newbie, ["last_change_news"] = g.LastChangeNews, ["icon_changed"] = g.IconChanged,
                ["list_guild_member"] = Members(st, g),
            };
        }

        public static JsonObject MemberInfo(State st, GuildRec g, GuildMemberRec m)
        {
            JsonObject info = Common(st.FindUser(m.UserId), m.UserId);
            return new JsonObject
            {
                ["user_id"] = m.UserId, ["guild_id"] = g.Id, ["mem_id"] = m.UserId, ["role"] = m.Role, ["avatar_id"] = m.AvatarId,
                ["joined_at"] = m.JoinedAt, ["last_checkin"] = m.LastCheckin, ["total_checkin"] = m.TotalCheckin,
                ["user_info_common"] = info,
                ["chat_icon"] = m.ChatIcon, ["about"] = m.About, ["show_guild_chat_shortcut"] = m.ShowChatShortcut, ["accept_promote"] = m.AcceptPromote,
            };
        }

        private static JsonArray Members(State st, GuildRec g)
        {
            return Envelope.ToArray(g.Members.Select(m => (JsonNode)MemberInfo(st, g, m)));
        }

        private static JsonArray Requests(State st, GuildRec g)
        {
            JsonArray a = new JsonArray();
            foreach (var r in g.Requests.OrderBy(r => r.Value))
            {
                User u = st.FindUser(r.Key);
                a.Add(new JsonObject { ["user_id"] = r.Key, ["guild_id"] = g.Id, ["requested_at"] = r.Value, ["avatar_id"] = string.Empty,
                    ["user_info_common"] = Common(u, r.Key) });
            }
            return a;
        }

        private static JsonObject Full(ApiCall call, GuildRec g, GuildMemberRec me)
        {
            return new JsonObject { ["guild_info"] = GuildInfo(call.State, g), ["members"] = Members(call.State, g), ["my_info"] = MemberInfo(call.State, g, me) };
        }

        // ---- helpers ----
        /// <summary>The public profile of a user (StartPath.UserInfoCommon), or its id and nickname when the user has no
        /// data uploaded yet.</summary>
        public static JsonObject Common(User u, string id)
        {
            JsonObject c = u == null ? null : StartPath.UserInfoCommon(u);
            return c ?? new JsonObject { ["id"] = id, ["customer_id"] = id, ["nickname"] = u == null ? string.Empty : (u.Nickname ?? string.Empty) };
        }

        private static long DayOf(long ms)
        {
            return ms / 86400000L;
        }

        private static ApiReply Fail(int code)
        {
            return Envelope.Error(code, "guild error " + code);
        }

        private static ApiReply Reply(ApiCall call, int code)
        {
            return code != 0 ? Fail(code) : Envelope.Ok(call, new JsonObject());
        }

        private static GuildRec MyGuild(ApiCall call)
        {
            return call.State.GuildOf(call.User.UserId);
        }

        private static void AddHistory(ApiCall call, GuildRec g, string action, string targetId = null, string icon = null)
        {
            User target = targetId == null ? null : call.State.FindUser(targetId);
            // History ids are made from the time, so each entry gets a later time than the one before.
            long time = Math.Max(Clock.NowMs(), g.History.Count == 0 ? 0 : Envelope.Long(g.History[g.History.Count - 1], "time") + 1);
            g.History.Add(new JsonObject
            {
                ["guild_id"] = g.Id, ["time"] = time, ["user_id"] = call.User.UserId,
                ["nickname"] = call.User.Nickname ?? string.Empty, ["target_user"] = targetId ?? string.Empty,
                ["target_nickname"] = target == null ? string.Empty : (target.Nickname ?? string.Empty), ["action"] = action, ["icon"] = icon ?? g.Icon,
            });
            GuildSocket.Notify(call.Server, g.Id, call.User.UserId, action, targetId ?? string.Empty);
        }

        private static int CheckName(ApiCall call, string name, GuildRec own)
        {
            name = name == null ? string.Empty : name.Trim();
            if (name.Length == 0 || name.Length > MaxName) return NAME_ERR;
            if (WordCheck.HasNotGoodWord(call.State, name)) return NG_NAME;
            if (call.State.Guilds.Values.Any(g => g != own && string.Equals(g.Name, name, StringComparison.OrdinalIgnoreCase))) return SAME_NAME;
            return 0;
        }

        private static int CheckAbout(ApiCall call, string about)
        {
            about = about == null ? string.Empty : about.Trim();
            if (about.Length == 0 || about.Length > MaxAbout) return ABOUT_ERR;
            return WordCheck.HasNotGoodWord(call.State, about) ? NG_ABOUT : 0;
        }

        /// <summary>The caller's guild when the caller is its master (or a sub-master, when allowed), else the error code.</summary>
        private static GuildRec Managed(ApiCall call, bool subAllowed, out int code)
        {
            GuildRec g = MyGuild(call);
            code = 0;
            if (g == null) { code = NOT_MEMBER; return null; }
            string role = g.Member(call.User.UserId).Role;
            if (role == "MASTER" || (subAllowed && role == "SUBMASTER")) return g;
            code = NOT_PERMITTED;
            return null;
        }

        private static GuildMemberRec AddMember(ApiCall call, GuildRec g, string userId, string role)
        {
            foreach (GuildRec other in call.State.Guilds.Values) other.Requests.Remove(userId);
            GuildMemberRec m = new GuildMemberRec { UserId = userId, Role = role, JoinedAt = Clock.NowMs() };
            g.Members.Add(m);
            return m;
        }

        // ---- find, create, join, leave ----
        private static ApiReply GetMyGuild(ApiCall call)
        {
            GuildRec g = MyGuild(call);
            if (g == null) return Envelope.Ok(call, new JsonObject { ["has_guild"] = false, ["my_info"] = new JsonObject() });
            JsonObject body = Full(call, g, g.Member(call.User.UserId));
            body["has_guild"] = true;
            body["guild_scout"] = ScoutList(call, g);
            return Envelope.Ok(call, body);
        }

        private static IEnumerable<GuildRec> Open(ApiCall call)
        {
            return call.State.Guilds.Values.Where(g => g.Member(call.User.UserId) == null).OrderByDescending(g => g.Members.Count).ThenBy(g => g.CreateAt);
        }

        private static int RequestCount(ApiCall call)
        {
            return call.State.Guilds.Values.Count(g => g.Requests.ContainsKey(call.User.UserId));
        }

        private static ApiReply Recommend(ApiCall call)
        {
            int start = (int)call.Long("index_start", 0), size = (int)call.Long("size", 10);
            JsonArray list = Envelope.ToArray(Open(call).Where(g => g.Members.Count < MaxMember && !g.Newbie).Skip(start).Take(size).Select(g => (JsonNode)GuildInfo(call.State, g)));
            return Envelope.Ok(call, new JsonObject { ["guilds"] = list, ["request_count"] = RequestCount(call) });
        }

        private static ApiReply Search(ApiCall call)
        {
            string pattern = (call.Str("pattern") ?? string.Empty).Trim();
            IEnumerable<GuildRec> found = Open(call).Where(g => pattern.Length == 0 || g.Id == pattern || g.Name.IndexOf(pattern, StringComparison.OrdinalIgnoreCase) >= 0);
            JsonArray requested = Envelope.ToArray(call.State.Guilds.Values.Where(g => g.Requests.ContainsKey(call.User.UserId)).Select(g => (JsonNode)g.Id));
            return Envelope.Ok(call, new JsonObject
            {
                ["guilds"] = Envelope.ToArray(found.Take(100).Select(g => (JsonNode)GuildInfo(call.State, g))),
                ["request_count"] = RequestCount(call), ["requested_guilds"] = requested,
            });
        }

        private static ApiReply Get(ApiCall call)
        {
            GuildRec g;
            if (!call.State.Guilds.TryGetValue(call.Str("guild_id") ?? string.Empty, out g)) return Fail(NO_GUILD);
            return Envelope.Ok(call, new JsonObject { ["guild_info"] = GuildInfo(call.State, g), ["members"] = Members(call.State, g), ["applied"] = g.Requests.ContainsKey(call.User.UserId) });
        }

        private static ApiReply JoinInto(ApiCall call, GuildRec g)
        {
            if (MyGuild(call) != null) return Fail(IN_GUILD);
            if (g.Members.Count >= MaxMember) return Fail(JOIN_FULL);
            if (!g.AutoJoin)
            {
                g.Requests[call.User.UserId] = Clock.NowMs();
                AddHistory(call, g, "REQUEST");
                return Envelope.Ok(call, new JsonObject { ["auto_join"] = false });
            }
            GuildMemberRec m = AddMember(call, g, call.User.UserId, "MEMBER");
            AddHistory(call, g, "JOIN");
            JsonObject body = Full(call, g, m);
            body["auto_join"] = true;
            return Envelope.Ok(call, body);
        }

        private static ApiReply Join(ApiCall call)
        {
            GuildRec g;
            if (!call.State.Guilds.TryGetValue(call.Str("guild_id") ?? string.Empty, out g)) return Fail(NO_GUILD);
            return JoinInto(call, g);
        }

        private static ApiReply CancelRequest(ApiCall call)
        {
            GuildRec g;
            if (!call.State.Guilds.TryGetValue(call.Str("guild_id") ?? string.Empty, out g)) return Fail(NO_GUILD);
            if (g.Member(call.User.UserId) != null) return Fail(IN_GUILD);
            if (!g.Requests.Remove(call.User.UserId)) return Fail(NO_REQUEST);
            AddHistory(call, g, "CANCEL_REQUEST");
            return Envelope.Ok(call, new JsonObject());
        }

        private static ApiReply AutoJoin(ApiCall call)
        {
            GuildRec g = Open(call).FirstOrDefault(x => x.AutoJoin && !x.Newbie && x.Members.Count < MaxMember);
            if (g == null) return Fail(NO_GUILD);
            return JoinInto(call, g);
        }

        private static ApiReply JoinNewbie(ApiCall call)
        {
            if (MyGuild(call) != null) return Fail(IN_GUILD);
            GuildRec g = call.State.Guilds.Values.FirstOrDefault(x => x.Newbie && x.Members.Count < MaxMember);
            if (g == null)
            {
                g = NewGuild(call.State, "Newbie " + call.State.NextGuildNumber, string.Empty, string.Empty, true);
                g.Newbie = true;
            }
            GuildMemberRec m = AddMember(call, g, call.User.UserId, "MEMBER");
            AddHistory(call, g, "JOIN");
            return Envelope.Ok(call, Full(call, g, m));
        }

        private static GuildRec NewGuild(State st, string name, string about, string icon, bool autoJoin)
        {
            GuildRec g = new GuildRec { Id = (st.NextGuildNumber++).ToString(), Name = name, About = about, Icon = icon ?? string.Empty, AutoJoin = autoJoin, CreateAt = Clock.NowMs() };
            st.Guilds[g.Id] = g;
            return g;
        }

        private static ApiReply Create(ApiCall call)
        {
            if (MyGuild(call) != null) return Fail(IN_GUILD);
            int code = CheckName(call, call.Str("name"), null);
            if (code == 0) code = CheckAbout(call, call.Str("about"));
            if (code != 0) return Fail(code);
            GuildRec g = NewGuild(call.State, call.Str("name").Trim(), call.Str("about").Trim(), call.Str("icon"), call.Bool("is_auto_join", true));
            GuildMemberRec m = AddMember(call, g, call.User.UserId, "MASTER");
            AddHistory(call, g, "CREATE");
            return Envelope.Ok(call, Full(call, g, m));
        }

        private static ApiReply Leave(ApiCall call)
        {
            GuildRec g = MyGuild(call);
            if (g == null) return Fail(NOT_MEMBER);
            GuildMemberRec me = g.Member(call.User.UserId);
            if (me.Role == "MASTER" && g.Members.Count > 1) return Fail(MASTER_LEAVE);
            if (me.Role == "SUBMASTER") return Fail(SUB_LEAVE);
            g.Members.Remove(me);
            AddHistory(call, g, "LEFT");
            if (g.Members.Count == 0) call.State.Guilds.Remove(g.Id);
            return Envelope.Ok(call, new JsonObject());
        }

        private static ApiReply Disband(ApiCall call)
        {
            int code;
            GuildRec g = Managed(call, false, out code);
            if (g == null) return Fail(code);
            if (g.Members.Count > 1) return Fail(MEMBERS_REMAIN);
            call.State.Guilds.Remove(g.Id);
            AddHistory(call, g, "CLOSE");
            return Envelope.Ok(call, new JsonObject());
        }

        // ---- manage ----
        private static ApiReply GetMember(ApiCall call)
        {
            GuildRec g;
            if (!call.State.Guilds.TryGetValue(call.Str("guild_id") ?? string.Empty, out g)) return Fail(NO_GUILD);
            JsonObject body = new JsonObject { ["members"] = Members(call.State, g) };
            body["requests"] = g.Member(call.User.UserId) != null ? Requests(call.State, g) : new JsonArray();
            return Envelope.Ok(call, body);
        }

        private static ApiReply GetGuildRequest(ApiCall call)
        {
            return Envelope.Ok(call, new JsonObject { ["guilds"] = Envelope.ToArray(call.State.Guilds.Values.Where(g => g.Requests.ContainsKey(call.User.UserId)).Select(g => (JsonNode)GuildInfo(call.State, g))) });
        }

        private static ApiReply GetMemberRequest(ApiCall call)
        {
            GuildRec g = MyGuild(call);
            if (g == null) return Fail(NOT_MEMBER);
            return Envelope.Ok(call, new JsonObject { ["requests"] = Requests(call.State, g) });
        }

        private static ApiReply Approve(ApiCall call)
        {
            int code;
            GuildRec g = Managed(call, true, out code);
            if (g == null) return Fail(code);
            string target = call.Str("mem_id") ?? string.Empty;
            if (call.State.GuildOf(target) != null) { g.Requests.Remove(target); return Fail(IN_GUILD); }
            if (!g.Requests.ContainsKey(target)) return Fail(NO_REQUEST);
            if (g.Members.Count >= MaxMember) return Fail(FULL);
            AddMember(call, g, target, "MEMBER");
            AddHistory(call, g, "APPROVE", target);
            return Envelope.Ok(call, new JsonObject());
        }

        private static ApiReply Deny(ApiCall call)
        {
            int code;
            GuildRec g = Managed(call, true, out code);
            if (g == null) return Fail(code);
            string target = call.Str("mem_id") ?? string.Empty;
            if (!g.Requests.Remove(target)) return Fail(NO_REQUEST);
            return Envelope.Ok(call, new JsonObject());
        }

        private static ApiReply Kick(ApiCall call)
        {
            int code;
            GuildRec g = Managed(call, true, out code);
            if (g == null) return Fail(code);
            GuildMemberRec t = g.Member(call.Str("mem_id") ?? string.Empty);
            if (t == null) return Fail(NOT_MEMBER);
            if (t.Role == "MASTER" || (t.Role == "SUBMASTER" && g.Member(call.User.UserId).Role != "MASTER")) return Fail(NOT_PERMITTED);
            g.Members.Remove(t);
            AddHistory(call, g, "KICK", t.UserId);
            return Envelope.Ok(call, new JsonObject());
        }

        private static ApiReply ChangeMaster(ApiCall call)
        {
            int code;
            GuildRec g = Managed(call, false, out code);
            if (g == null) return Fail(code);
            GuildMemberRec t = g.Member(call.Str("mem_id") ?? string.Empty);
            if (t == null || t.UserId == call.User.UserId) return Fail(NOT_MEMBER);
            t.Role = "MASTER";
            g.Member(call.User.UserId).Role = "MEMBER";
            AddHistory(call, g, "PROMOTE_MASTER", t.UserId);
            return Envelope.Ok(call, new JsonObject());
        }

        private static ApiReply PromoteSub(ApiCall call)
        {
            int code;
            GuildRec g = Managed(call, false, out code);
            if (g == null) return Fail(code);
            GuildMemberRec t = g.Member(call.Str("mem_id") ?? string.Empty);
            if (t == null) return Fail(NOT_MEMBER);
            if (t.Role != "MEMBER") return Fail(IN_GUILD);
            if (g.Members.Count(m => m.Role == "SUBMASTER") >= MaxSub) return Fail(FULL);
            t.Role = "SUBMASTER";
            AddHistory(call, g, "PROMOTE_SUB_MASTER", t.UserId);
            return Envelope.Ok(call, new JsonObject());
        }

        private static ApiReply DismissSub(ApiCall call)
        {
            int code;
            GuildRec g = Managed(call, false, out code);
            if (g == null) return Fail(code);
            GuildMemberRec t = g.Member(call.Str("mem_id") ?? string.Empty);
            if (t == null) return Fail(NOT_MEMBER);
            if (t.Role != "SUBMASTER") return Fail(IS_MEMBER);
            t.Role = "MEMBER";
            AddHistory(call, g, "DISMISS_SUB_MASTER", t.UserId);
            return Envelope.Ok(call, new JsonObject());
        }

        private static ApiReply RetireSub(ApiCall call)
        {
            GuildRec g = MyGuild(call);
            if (g == null) return Fail(NOT_MEMBER);
            GuildMemberRec me = g.Member(call.User.UserId);
            if (me.Role != "SUBMASTER") return Fail(NOT_SUB);
            me.Role = "MEMBER";
            AddHistory(call, g, "RETIRE_SUB_MASTER");
            return Envelope.Ok(call, new JsonObject());
        }

        private static ApiReply UpdateInfo(ApiCall call)
        {
            int code;
            GuildRec g = Managed(call, true, out code);
            if (g == null) return Fail(code);
            JsonObject j = call.Json;
            if (j.ContainsKey("name") && (code = CheckName(call, call.Str("name"), g)) != 0) return Fail(code);
            if (j.ContainsKey("about") && (code = CheckAbout(call, call.Str("about"))) != 0) return Fail(code);
            bool markChanged = false;
            if (j.ContainsKey("name")) { g.Name = call.Str("name").Trim(); AddHistory(call, g, "CHANGE_NAME"); }
            if (j.ContainsKey("icon")) { markChanged = g.IconChanged && g.Icon != call.Str("icon"); g.Icon = call.Str("icon") ?? string.Empty; g.IconChanged = true; AddHistory(call, g, "CHANGE_MARK"); }
            if (j.ContainsKey("is_auto_join")) { g.AutoJoin = call.Bool("is_auto_join"); AddHistory(call, g, g.AutoJoin ? "CHANGE_JOIN_OPTION_TO_ON" : "CHANGE_JOIN_OPTION_TO_OFF"); }
            if (j.ContainsKey("about")) { g.About = call.Str("about").Trim(); AddHistory(call, g, "CHANGE_ABOUT"); }
            if (j.ContainsKey("news")) { g.News = call.Str("news") ?? string.Empty; g.LastChangeNews = Clock.NowMs(); AddHistory(call, g, "CHANGE_NEWS"); }
            return Envelope.Ok(call, new JsonObject { ["guild_info"] = GuildInfo(call.State, g), ["is_did_change_mark"] = markChanged });
        }

        private static ApiReply History(ApiCall call)
        {
            GuildRec g = MyGuild(call);
            if (g == null) return Fail(NOT_MEMBER);
            long after = call.Long("last_action_time", 0);
            return Envelope.Ok(call, new JsonObject { ["history"] = Envelope.ToArray(g.History.Where(h => Envelope.Long(h, "time") > after).Select(h => h.DeepClone())) });
        }

        // ---- scouting and member settings ----
        private static JsonArray ScoutList(ApiCall call, GuildRec g)
        {
            JsonArray a = new JsonArray();
            foreach (var s in g.Scouts.OrderBy(s => s.Value))
            {
                User u = call.State.FindUser(s.Key);
                JsonObject c = u == null ? null : StartPath.UserInfoCommon(u);
                if (c != null) a.Add(new JsonObject { ["client_info_common"] = c, ["scouted_at"] = s.Value });
            }
            return a;
        }

        private static ApiReply Scout(ApiCall call)
        {
            int code;
            GuildRec g = Managed(call, true, out code);
            if (g == null) return Fail(code);
            string target = call.Str("client_id") ?? string.Empty;
            if (call.State.FindUser(target) == null) return Fail(NOT_MEMBER);
            if (call.State.GuildOf(target) != null) return Fail(IN_GUILD);
            if (call.State.ScoutOff.Contains(target)) return Fail(SCOUT_OFF);
            g.Scouts[target] = Clock.NowMs();
            AddHistory(call, g, "SCOUT_ADD", target);
            return Envelope.Ok(call, new JsonObject());
        }

        private static ApiReply ScoutByMaster(ApiCall call)
        {
            GuildRec g = MyGuild(call);
            if (g == null) return Fail(NOT_MEMBER);
            return Envelope.Ok(call, new JsonObject { ["guild_scout"] = ScoutList(call, g) });
        }

        private static ApiReply ScoutByUser(ApiCall call)
        {
            JsonArray a = Envelope.ToArray(call.State.Guilds.Values.Where(g => g.Scouts.ContainsKey(call.User.UserId))
                .Select(g => (JsonNode)new JsonObject { ["guild_info"] = GuildInfo(call.State, g), ["scouted_at"] = g.Scouts[call.User.UserId] }));
            return Envelope.Ok(call, new JsonObject { ["guild_scout"] = a });
        }

        private static ApiReply ScoutRemove(ApiCall call)
        {
            JsonArray data = call.Json["data"] as JsonArray;
            int removed = 0;
            if (data != null)
            {
                foreach (JsonNode n in data)
                {
                    JsonObject o = Envelope.AsObject(n);
                    GuildRec g;
                    string client = Envelope.Str(o, "client_id") ?? string.Empty;
                    // Only the scouted user or the scouting guild's members may remove a scout.
                    if (o == null || !call.State.Guilds.TryGetValue(Envelope.Str(o, "guild_id") ?? string.Empty, out g)) continue;
                    if (client != call.User.UserId && g.Member(call.User.UserId) == null) continue;
                    if (g.Scouts.Remove(client)) removed++;
                }
            }
            return Envelope.Ok(call, new JsonObject { ["removed"] = removed });
        }

        private static ApiReply ScoutSetting(ApiCall call)
        {
            if (call.Bool("is_scout_setting", true)) call.State.ScoutOff.Remove(call.User.UserId);
            else call.State.ScoutOff.Add(call.User.UserId);
            return Envelope.Ok(call, new JsonObject { ["is_scout_setting"] = !call.State.ScoutOff.Contains(call.User.UserId) });
        }

        private static ApiReply UpdateMemberInfo(ApiCall call)
        {
            GuildRec g = MyGuild(call);
            if (g == null) return Fail(NOT_MEMBER);
            GuildMemberRec me = g.Member(call.User.UserId);
            JsonObject j = call.Json;
            if (j["is_show_guild_chat_shortcut"] != null) me.ShowChatShortcut = call.Bool("is_show_guild_chat_shortcut");
            if (j["chat_icon"] != null) me.ChatIcon = call.Str("chat_icon");
            if (j["is_accept_promote"] != null) me.AcceptPromote = call.Bool("is_accept_promote");
            if (j["about"] != null) me.About = call.Str("about");
            if (j["avatar_id"] != null) me.AvatarId = call.Str("avatar_id");
            GuildSocket.Notify(call.Server, g.Id, call.User.UserId, "CHANGE_MEMBER_INFO", string.Empty);
            return Envelope.Ok(call, new JsonObject { ["my_info"] = MemberInfo(call.State, g, me) });
        }

        private static ApiReply Checkin(ApiCall call)
        {
            GuildRec g = MyGuild(call);
            if (g == null) return Fail(NOT_MEMBER);
            GuildMemberRec me = g.Member(call.User.UserId);
            long now = Clock.NowMs();
            // One check-in a day; the first one of the day carries the day's gift.
            if (me.LastCheckin > 0 && DayOf(me.LastCheckin) == DayOf(now)) return Fail(CHECKED_IN);
            me.LastCheckin = now;
            me.TotalCheckin++;
            AddHistory(call, g, "CHECKIN");
            return Envelope.Ok(call, new JsonObject { ["last_checkin"] = me.LastCheckin, ["reward"] = true });
        }
    }
}

namespace GameServer
{
    internal static class HeroesChallenge
    {
        public static void Map(Server s)
        {
            string p = "/api/heroes_challenge/";
            s.Map(p + "end_battle", EndBattle, Access.Token);
            s.Map(p + "get_my_season_info", call => Envelope.Ok(call, SeasonInfo(call, Season(call))), Access.Token);
            s.Map(p + "get_list_guild_ranking", GuildRanking, Access.Token);
            s.Map(p + "get_list_personal_ranking", PersonalRanking, Access.Token);
            s.Map(p + "get_guild_detail_ranking", GuildDetail, Access.Token);
            s.Map(p + "get_guild_achievement", GuildAchievement, Access.Token);
            s.Map(p + "get_user_achievement", UserAchievement, Access.Token);
        }

        private static string Season(ApiCall call)
        {
            return call.Str("season_id") ?? "0";
        }

        /// <summary>The asked area, or null for all areas (none, or the client's "global" area).</summary>
        private static string Area(ApiCall call)
        {
            string a = call.Str("area_id");
            return string.IsNullOrEmpty(a) || a == "global" ? null : a;
        }

        private static Dictionary<string, Dictionary<string, long>> Scores(State st, string season)
        {
            Dictionary<string, Dictionary<string, long>> d;
            if (!st.HeroesScores.TryGetValue(season, out d)) st.HeroesScores[season] = d = new Dictionary<string, Dictionary<string, long>>();
            return d;
        }

        private static long UserScore(State st, string season, string userId, string area = null)
        {
            Dictionary<string, long> a;
            if (!Scores(st, season).TryGetValue(userId, out a)) return 0;
            if (string.IsNullOrEmpty(area)) return a.Values.Sum();
            long v;
            return a.TryGetValue(area, out v) ? v : 0;
        }

        private static long GuildScore(State st, string season, GuildRec g, string area = null)
        {
            return g.Members.Sum(m => UserScore(st, season, m.UserId, area));
        }

        /// <summary>Players with a score, best first (area null: all areas).</summary>
        private static List<KeyValuePair<string, long>> Players(State st, string season, string area, GuildRec only)
        {
            return Scores(st, season).Keys.Where(u => only == null || only.Member(u) != null)
                .Select(u => new KeyValuePair<string, long>(u, UserScore(st, season, u, area))).Where(x => x.Value > 0)
                .OrderByDescending(x => x.Value).ThenBy(x => x.Key, StringComparer.Ordinal).ToList();
        }

        private static List<KeyValuePair<GuildRec, long>> Guilds(State st, string season, string area)
        {
            return st.Guilds.Values.Select(g => new KeyValuePair<GuildRec, long>(g, GuildScore(st, season, g, area))).Where(x => x.Value > 0)
                .OrderByDescending(x => x.Value).ThenBy(x => x.Key.Id, StringComparer.Ordinal).ToList();
        }

        private static int RankOf<T>(List<KeyValuePair<T, long>> list, Func<T, bool> who)
        {
            int i = list.FindIndex(x => who(x.Key));
            return i < 0 ? 0 : i + 1;
        }

        private static JsonObject GuildCommon(GuildRec g)
        {
            return new JsonObject { ["guild_id"] = g.Id, ["guild_name"] = g.Name, ["guild_icon"] = g.Icon, ["cur_num_member"] = g.Members.Count, ["is_newbie"] = g.Newbie };
        }

        private static JsonArray Areas(State st, string season, string userId, GuildRec g)
        {
            HashSet<string> areas = new HashSet<string>();
            foreach (var u in Scores(st, season)) if ((userId == null || u.Key == userId) && (g == null || g.Member(u.Key) != null)) areas.UnionWith(u.Value.Keys);
            JsonArray a = new JsonArray();
            foreach (string area in areas.OrderBy(x => x, StringComparer.Ordinal))
            {
                long score = userId != null ? UserScore(st, season, userId, area) : GuildScore(st, season, g, area);
                int rank = userId != null ? RankOf(Players(st, season, area, g), x => x == userId) : RankOf(Guilds(st, season, area), x => x == g);
                a.Add(new JsonObject { ["area_id"] = area, ["ranking"] = rank, ["score"] = score, ["user_monsters"] = new JsonArray() });
            }
            return a;
        }

        private static JsonObject SeasonInfo(ApiCall call, string season)
        {
            State st = call.State;
            string me = call.User.UserId;
            GuildRec g = st.GuildOf(me);
            List<KeyValuePair<GuildRec, long>> guilds = Guilds(st, season, null);
            int guildRank = g == null ? 0 : RankOf(guilds, x => x == g);
            int global = RankOf(Players(st, season, null, null), x => x == me);
            int inGuild = g == null ? 0 : RankOf(Players(st, season, null, g), x => x == me);
            return new JsonObject
            {
                ["id"] = season, ["season_id"] = season, ["guild_id"] = g == null ? string.Empty : g.Id, ["guild_name"] = g == null ? string.Empty : g.Name,
                ["cur_guild_rank"] = guildRank, ["old_guild_rank"] = guildRank, ["top_1_guild_score"] = guilds.Count == 0 ? 0 : guilds[0].Value,
                ["cur_personal_global_rank"] = global, ["old_personal_global_rank"] = global,
                ["cur_personal_guild_rank"] = inGuild, ["old_personal_guild_rank"] = inGuild,
                ["old_score"] = UserScore(st, season, me),
                ["personal_global_detail_area_list"] = Areas(st, season, me, null),
                ["personal_guild_detail_area_list"] = g == null ? new JsonArray() : Areas(st, season, me, g),
                ["guild_detail_area_list"] = g == null ? new JsonArray() : Areas(st, season, null, g),
                ["user_info_common"] = Guild.Common(call.User, me),
            };
        }

        private static ApiReply EndBattle(ApiCall call)
        {
            string season = Season(call), area = call.Str("area_id") ?? string.Empty;
            long old = UserScore(call.State, season, call.User.UserId, area);
            long score = call.Long("score", 0);
            if (call.Str("win_type") == "WIN" && score > 0)
            {
                Dictionary<string, long> mine;
                Dictionary<string, Dictionary<string, long>> all = Scores(call.State, season);
                if (!all.TryGetValue(call.User.UserId, out mine)) all[call.User.UserId] = mine = new Dictionary<string, long>();
                long best;
                if (!mine.TryGetValue(area, out best) || score > best) mine[area] = score;
            }
            JsonObject body = SeasonInfo(call, season);
            body["old_score"] = old;
            return Envelope.Ok(call, body);
        }

        private static JsonArray Page<T>(List<T> list, ApiCall call)
        {
            int from = (int)Math.Max(1, call.Long("from_rank", 1)), to = (int)call.Long("to_rank", from + 49);
            return Envelope.ToArray(list.Skip(from - 1).Take(Math.Max(0, to - from + 1)).Select(x => (JsonNode)(object)x));
        }

        private static ApiReply GuildRanking(ApiCall call)
        {
            string season = Season(call), area = Area(call);
            List<KeyValuePair<GuildRec, long>> guilds = Guilds(call.State, season, area);
            List<JsonObject> rows = guilds.Select((x, i) => new JsonObject { ["season_id"] = season, ["area_id"] = call.Str("area_id") ?? string.Empty, ["cur_rank"] = i + 1, ["old_rank"] = i + 1,
                ["cur_score"] = x.Value, ["guild_info_common"] = GuildCommon(x.Key) }).ToList();
            return Envelope.Ok(call, new JsonObject { ["data"] = Page(rows, call) });
        }

        private static List<JsonObject> PersonalRows(ApiCall call, string season, string area, GuildRec g)
        {
            List<KeyValuePair<string, long>> global = Players(call.State, season, area, null);
            return Players(call.State, season, area, g).Select((x, i) =>
            {
                User u = call.State.FindUser(x.Key);
                return new JsonObject { ["season_id"] = season, ["area_id"] = call.Str("area_id") ?? string.Empty, ["cur_rank"] = i + 1, ["old_rank"] = i + 1, ["cur_score"] = x.Value,
                    ["global_ranking"] = RankOf(global, y => y == x.Key), ["user_info_common"] = Guild.Common(u, x.Key),
                    ["guild_info_common"] = call.State.GuildOf(x.Key) == null ? new JsonObject() : GuildCommon(call.State.GuildOf(x.Key)),
                    ["personal_detail_area_list"] = Areas(call.State, season, x.Key, null) };
            }).ToList();
        }

        private static ApiReply PersonalRanking(ApiCall call)
        {
            string season = Season(call), area = Area(call);
            GuildRec g = null;
            if (!call.Bool("is_global", true) && !call.State.Guilds.TryGetValue(call.Str("guild_id") ?? string.Empty, out g)) return Envelope.Error(Guild.NO_GUILD, "guild error 1004");
            return Envelope.Ok(call, new JsonObject { ["data"] = Page(PersonalRows(call, season, area, g), call) });
        }

        private static ApiReply GuildDetail(ApiCall call)
        {
            GuildRec g;
            if (!call.State.Guilds.TryGetValue(call.Str("guild_id") ?? string.Empty, out g)) return Envelope.Error(Guild.NO_GUILD, "guild error 1004");
            return Envelope.Ok(call, new JsonObject { ["data"] = Envelope.ToArray(PersonalRows(call, Season(call), null, g).Select(x => (JsonNode)x)) });
        }

        private static IEnumerable<string> SeasonList(ApiCall call)
        {
            JsonArray a = call.Json["season_list"] as JsonArray;
            return a == null ? call.State.HeroesScores.Keys.ToList() : a.Select(n => n == null ? string.Empty : n.ToString().Trim('"')).ToList();
        }

        private static ApiReply GuildAchievement(ApiCall call)
        {
            GuildRec g;
            if (!call.State.Guilds.TryGetValue(call.Str("guild_id") ?? string.Empty, out g)) return Envelope.Error(Guild.NO_GUILD, "guild error 1004");
            JsonArray data = new JsonArray();
            foreach (string season in SeasonList(call))
            {
                long score = GuildScore(call.State, season, g);
                if (score == 0) continue;
                data.Add(new JsonObject { ["season_id"] = season, ["guild_rank"] = RankOf(Guilds(call.State, season, null), x => x == g), ["guild_score"] = score,
                    ["guild_info_common"] = GuildCommon(g), ["guild_detail_area_list"] = Areas(call.State, season, null, g) });
            }
            return Envelope.Ok(call, new JsonObject { ["data"] = data });
        }

        private static ApiReply UserAchievement(ApiCall call)
        {
            string userId = call.Str("user_id") ?? call.User.UserId;
            User u = call.State.FindUser(userId);
            JsonArray data = new JsonArray();
            foreach (string season in SeasonList(call))
            {
                long score = UserScore(call.State, season, userId);
                if (score == 0) continue;
                GuildRec g = call.State.GuildOf(userId);
                data.Add(new JsonObject
                {
                    ["season_id"] = season, ["guild_rank"] = g == null ? 0 : RankOf(Guilds(call.State, season, null), x => x == g), ["guild_score"] = g == null ? 0 : GuildScore(call.State, season, g),
                    ["guild_info_common"] = g == null ? new JsonObject() : GuildCommon(g), ["guild_detail_area_list"] = new JsonArray(),
                    ["user_info_common"] = Guild.Common(u, userId),
                    ["personal_global_rank"] = RankOf(Players(call.State, season, null, null), x => x == userId), ["personal_global_score"] = score,
                    ["personal_guild_rank"] = g == null ? 0 : RankOf(Players(call.State, season, null, g), x => x == userId), ["personal_guild_score"] = score,
                    ["personal_global_detail_area_list"] = Areas(call.State, season, userId, null),
                });
            }
            return Envelope.Ok(call, new JsonObject { ["data"] = data });
        }
    }
}
