// Stand-in of the game's server: the user data paths. The server keeps a copy of each user's tables (State.User.Data:
// table = user model name -> record id -> record JSON), fed by the client's uploads, and hands it back.
//   /api/data/sync_user_data     {"data_sync":[{id, record_id, action_type, model, data?}], "logic_type",
//                                "server_data_version"} (UserDataSyncService.Upload; "data" is the record's
//                                Serialize() text for INSERT/OVERWRITE/SYNC_ONLY) -> the changes are applied;
//                                top-level "last_sync_time" (APIUploadData reads it there), body {accepted, rejected}.
//   /api/data/backup_data        {"data":{table:[records]},"is_force"} -> the copy is replaced by the backup's tables;
//                                body.is_backup_already when the same data was backed up before and is_force is false.
//   /api/data/sync_server_data   {segment_key} -> body {data:[{type,action,id,data}], data_total, next_segment,
//                                end_of_data}: the records the server made for the user after segment_key
//                                (ServerDataService.Sync; State.AddServerRecord adds them).
//   /api/data/download_user_data {} or {"is_init_data":true} -> the same shape with every record of the user's copy;
//                                a user with no data yet (or is_init_data) gets the initial data (State.InitialUserData),
//                                which becomes the copy (UserDataDownloader).
//   /api/data/syn_rental_data    {} -> the same shape with the copy's UserLease and UserRental records
//                                (RentalDataServer.Sync; the client clears those tables first).
using System;
using System.Collections.Generic;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using System.Text.Json.Nodes;

namespace GameServer
{
    internal static class UserData
    {
        private static readonly string[] RentalTables = { "UserLease", "UserRental" };

        public static void Map(Server s)
        {
            s.Map("/api/data/sync_user_data", SyncUserData, Access.Token, mutates: true);
            s.Map("/api/data/backup_data", BackupData, Access.Token, mutates: true);
            s.Map("/api/data/sync_server_data", SyncServerData, Access.Token, alwaysEncrypt: true);
            s.Map("/api/data/download_user_data", DownloadUserData, Access.Token, alwaysEncrypt: true, mutates: true);
            s.Map("/api/data/syn_rental_data", SyncRentalData, Access.Token, alwaysEncrypt: true);
        }

        private static ApiReply SyncUserData(ApiCall call)
        {
            User user = call.User;
            JsonArray changes = call.Json["data_sync"] as JsonArray;
            if (changes == null) return Envelope.Error(Envelope.INVALID_DATA, "sync_user_data needs a data_sync list");
            int accepted = 0, rejected = 0;
            foreach (JsonNode n in changes)
            {
                JsonObject c = n as JsonObject;
                string model = Envelope.Str(c, "model");
                string action = Envelope.Str(c, "action_type", string.Empty);
                string id = Envelope.Str(c, "record_id");
                if (string.IsNullOrEmpty(id)) id = Envelope.Str(c, "id");
                if (c == null || string.IsNullOrEmpty(model) || string.IsNullOrEmpty(id))
                {
                    rejected++;
                    continue;
                }
                if (action == "DELETE")
                {
                    user.RemoveRecord(model, id);
                    accepted++;
                    continue;
                }
                JsonObject record = Envelope.AsObject(c["data"]);
                if (record == null)
                {
                    // INSERT/OVERWRITE/SYNC_ONLY carry the record; without it (the record was gone) nothing is stored.
                    call.Server.Log("sync_user_data: " + action + " " + model + "/" + id + " without data");
                    rejected++;
                    continue;
                }
                user.SetRecord(model, id, record.ToJsonString());
                accepted++;
            }
            user.LastSyncTime = Clock.NowMs();
            user.SyncCount++;
            user.LastLogicType = call.Str("logic_type");
            JsonObject body = new JsonObject
            {
                ["accepted"] = accepted,
                ["rejected"] = rejected,
                ["last_sync_time"] = user.LastSyncTime,
                ["server_data_version"] = user.ServerDataVersion,
            };
            return Envelope.Ok(call, body, new JsonObject { ["last_sync_time"] = user.LastSyncTime });
        }

        private static ApiReply BackupData(ApiCall call)
        {
            User user = call.User;
            JsonObject data = call.Json["data"] as JsonObject;
            if (data == null) return Envelope.Error(Envelope.INVALID_DATA, "backup_data needs a data object");
            bool isForce = call.Bool("is_force");
            string digest = Convert.ToHexString(SHA256.HashData(Encoding.UTF8.GetBytes(data.ToJsonString())));
            bool already = !isForce && digest == user.LastBackupDigest;
            if (!already)
            {
                foreach (var kv in data)
                {
                    JsonArray records = kv.Value as JsonArray;
                    if (records == null) continue;
                    Dictionary<string, string> table = new Dictionary<string, string>();
                    foreach (JsonNode r in records)
                    {
                        JsonObject o = Envelope.AsObject(r);
                        string id = Envelope.IdOf(o);
                        if (o == null || string.IsNullOrEmpty(id)) continue;
                        table[id] = o.ToJsonString();
                    }
                    user.Data[kv.Key] = table;
                }
                user.LastBackupDigest = digest;
                user.LastBackupTime = Clock.NowMs();
                user.BackupCount++;
            }
            return Envelope.Ok(call, new JsonObject { ["is_backup_already"] = already, ["backup_time"] = user.LastBackupTime });
        }

        private static JsonObject Record(string type, string action, string id, string json)
        {
            JsonObject r = new JsonObject { ["type"] = type, ["action"] = action, ["id"] = id };
            JsonObject data = Envelope.ParseObject(json);
            if (data != null) r["data"] = data;
            else if (action != "DELETE") return null;
            return r;
        }

        private static JsonObject Segment(List<JsonNode> records, long nextSegment)
        {
            return new JsonObject
            {
                ["data"] = Envelope.ToArray(records),
                ["data_total"] = records.Count,
                ["next_segment"] = nextSegment,
                ["end_of_data"] = true,
            };
        }

        private static ApiReply SyncServerData(ApiCall call)
        {
            User user = call.User;
            long segment = call.Long("segment_key", 0);
            List<JsonNode> records = new List<JsonNode>();
            foreach (ServerRecord r in user.ServerRecords.Where(r => r.Version > segment).OrderBy(r => r.Version))
            {
                JsonObject o = Record(r.Type, r.Action ?? "INSERT", r.Id, r.Data);
                if (o != null) records.Add(o);
            }
            return Envelope.Ok(call, Segment(records, user.ServerDataVersion));
        }

        // A new monster with no active skills gets its family's roulette skills (skill_id/point), as the client's
        // MonsterService.GetListSkill gives a monster it makes itself.
        private static string StarterSkills(MasterStore master, string data)
        {
            JsonObject m = JsonNode.Parse(data) as JsonObject;
            if (m == null || (m["active_skill_list"] is JsonArray have && have.Count > 0)) return data;
            JsonObject monster = JsonNode.Parse(master.GetRow("MasterMonster", (string)m["monster_id"] ?? string.Empty) ?? "null") as JsonObject;
            JsonObject family = monster == null ? null : JsonNode.Parse(master.GetRow("MasterMonsterFamily", monster["family_id"]?.ToString() ?? string.Empty) ?? "null") as JsonObject;
            JsonArray skills = new JsonArray();
            if (family?["roulette_point_list"] is JsonArray points)
                foreach (JsonNode p in points) skills.Add(new JsonObject { ["id"] = p?["skill_id"]?.ToString(), ["num"] = (int?)p?["point"] ?? 0 });
            m["active_skill_list"] = skills;
            return m.ToJsonString();
        }

        // A new user's monster and skill boxes start at the master setting's default_monster_box and default_skill_box
        // (MasterAppSetting.DefaultMonsterBox, DefaultSkillBox).
        private static string StarterBox(MasterStore master, string data)
        {
            JsonObject info = JsonNode.Parse(data) as JsonObject;
            JsonObject setting = JsonNode.Parse(master.Rows("MasterAppSetting").Select(r => r.Value).FirstOrDefault() ?? "null") as JsonObject;
            if (info == null || info.ContainsKey("monter_box") || setting?["default_monster_box"] == null) return data;
            info["monter_box"] = setting["default_monster_box"].DeepClone();
            if (setting["default_skill_box"] != null) info["skill_box"] = setting["default_skill_box"].DeepClone();
            return info.ToJsonString();
        }

        private static ApiReply DownloadUserData(ApiCall call)
        {
            User user = call.User;
            bool init = call.Bool("is_init_data");
            if (init || user.RecordCount == 0)
            {
                user.Data.Clear();
                foreach (ServerRecord r in call.State.InitialUserData(user))
                {
                    if (r.Action == "DELETE") continue;
                    user.SetRecord(r.Type, r.Id, r.Type == "UserMonster" ? StarterSkills(call.Server.Master, r.Data) : r.Type == "UserInfo" ? StarterBox(call.Server.Master, r.Data) : r.Data);
                }
                call.Server.Log("download_user_data: " + (init ? "initial data again" : "initial data") + " for " + user.UserId + " (" + user.RecordCount + " records)");
            }
            List<JsonNode> records = new List<JsonNode>();
            foreach (var table in user.Data)
            {
                foreach (var row in table.Value)
                {
                    JsonObject o = Record(table.Key, "INSERT", row.Key, row.Value);
                    if (o != null) records.Add(o);
                }
            }
            return Envelope.Ok(call, Segment(records, user.ServerDataVersion));
        }

        private static ApiReply SyncRentalData(ApiCall call)
        {
            User user = call.User;
            List<JsonNode> records = new List<JsonNode>();
            foreach (string table in RentalTables)
            {
                Dictionary<string, string> t;
                if (!user.Data.TryGetValue(table, out t)) continue;
                foreach (var row in t)
                {
                    JsonObject o = Record(table, "INSERT", row.Key, row.Value);
                    if (o != null) records.Add(o);
                }
            }
            return Envelope.Ok(call, Segment(records, user.ServerDataVersion));
        }
    }
}
