// Stand-in of the game's server: the master data paths, served from MasterStore (the master SQL text asset shared
// with the client's first-run seed).
//   /api/data/sync_masterdata     {segment_key, empty_models} -> body {data:[{type,action,id,data}], data_total,
//                                 next_segment, end_of_data} (MasterDataService.FetchDataFromServer/_ParseData). A
//                                 client older than the file's master version gets every Master* row; a client at the
//                                 version gets the changes made since, plus the rows of the tables it reports empty.
//                                 next_segment is the server's master version. Always encrypted.
//   /resource/master/adr_encrypt  GET (GameSetting.DbFilePath; "?v=guid") -> the master DB file: the SQL text one
//                                 statement a line, gzip, AES with the session key as raw IV || cipher bytes
//                                 (SyncViewModel.DownloadMasterDataDB -> SecurityService.DecryptByte -> GZip).
//   /api/data/sync_resource       {segment_key} -> body {data:[], data_total, data_size, remain_data, end_of_data,
//                                 next_segment} (ResourceService.FetchMetaResource). The resource records are the master
//                                 rows of MasterResource, so none are sent here; next_segment is the resource version.
//   /resource/<resource_url>      GET, also /resource_resize/ (SettingHelper.DownloadResourceServer) -> the file of the
//                                 MasterResource row with that resource_url: empty, as no art is kept here (the engine
//                                 stand-in makes a blank texture of it).
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.Json.Nodes;

namespace GameServer
{
    internal static class MasterData
    {
        public const string DB_FILE_PATH = "/resource/master/adr_encrypt";

        public static void Map(Server s)
        {
            s.Map("/api/data/sync_masterdata", SyncMasterData, Access.Token, alwaysEncrypt: true);
            s.Map(DB_FILE_PATH, DownloadDb, Access.Token);
            s.Map("/api/data/sync_resource", SyncResource, Access.Token, alwaysEncrypt: true);
            foreach (var row in s.Master.Rows("MasterResource"))
            {
                JsonObject resource = Envelope.ParseObject(row.Value);
                string url = resource == null ? null : Envelope.Str(resource, "resource_url");
                if (string.IsNullOrEmpty(url)) continue;
                s.Map("/resource/" + url, DownloadResource, Access.Open);
                s.Map("/resource_resize/" + url, DownloadResource, Access.Open);
            }
        }

        private static ApiReply DownloadResource(ApiCall call)
        {
            return Envelope.Raw(new byte[0], "application/octet-stream", false);
        }

        private static JsonObject Record(string table, string action, long id, string valueJson)
        {
            JsonObject r = new JsonObject { ["type"] = table, ["action"] = action, ["id"] = id };
            if (valueJson != null)
            {
                JsonObject data = Envelope.ParseObject(valueJson);
                if (data == null) return null;
                r["data"] = data;
            }
            return r;
        }

        private static void AddTable(MasterStore master, string table, List<JsonNode> into, HashSet<string> sent, Action<string> log)
        {
            foreach (var row in master.Rows(table))
            {
                long id;
                if (!long.TryParse(row.Key, out id))
                {
                    log("master row " + table + "/" + row.Key + " has no numeric id: not sent");
                    continue;
                }
                JsonObject r = Record(table, "INSERT", id, row.Value);
                if (r == null)
                {
                    log("master row " + table + "/" + row.Key + " is not a JSON object: not sent");
                    continue;
                }
                into.Add(r);
                sent.Add(table + "\n" + row.Key);
            }
        }

        private static ApiReply SyncMasterData(ApiCall call)
        {
            MasterStore master = call.Server.Master;
            long segment = call.Long("segment_key", 0);
            List<JsonNode> data = new List<JsonNode>();
            HashSet<string> sent = new HashSet<string>();
            HashSet<string> fullTables = new HashSet<string>();
            if (segment < master.BaseVersion)
            {
                foreach (string table in master.MasterTables)
                {
                    AddTable(master, table, data, sent, call.Server.Log);
                    fullTables.Add(table);
                }
            }
            else
            {
                // The latest change of each row after the client's version.
                var latest = master.ChangesAfter(segment).GroupBy(c => c.Table + "\n" + c.Id).Select(g => g.Last());
                foreach (MasterStore.Change c in latest)
                {
                    if (!MasterStore.IsMasterModelTable(c.Table)) continue;
                    long id;
                    if (!long.TryParse(c.Id, out id)) continue;
                    string value = master.GetRow(c.Table, c.Id);
                    JsonObject r = value == null ? Record(c.Table, "DELETE", id, null) : Record(c.Table, "INSERT", id, value);
                    if (r == null) continue;
                    data.Add(r);
                    sent.Add(c.Table + "\n" + c.Id);
                }
            }
            JsonArray empty = call.Json["empty_models"] as JsonArray;
            if (empty != null)
            {
                HashSet<string> known = new HashSet<string>(master.MasterTables);
                foreach (JsonNode n in empty)
                {
                    string table = n == null ? null : n.ToString();
                    if (table == null || !known.Contains(table) || fullTables.Contains(table)) continue;
                    List<JsonNode> rows = new List<JsonNode>();
                    AddTable(master, table, rows, new HashSet<string>(), call.Server.Log);
                    foreach (JsonObject r in rows)
                    {
                        if (sent.Add(table + "\n" + Envelope.Str(r, "id"))) data.Add(r);
                    }
                }
            }
            JsonObject body = new JsonObject
            {
                ["data"] = Envelope.ToArray(data),
                ["data_total"] = data.Count,
                ["next_segment"] = master.Version,
                ["end_of_data"] = true,
            };
            return Envelope.Ok(call, body);
        }

        private static ApiReply DownloadDb(ApiCall call)
        {
            return Envelope.Raw(call.Server.Master.BuildDbDump(), "application/octet-stream", true);
        }

        private static ApiReply SyncResource(ApiCall call)
        {
            long segment = call.Long("segment_key", 0);
            JsonObject body = new JsonObject
            {
                ["data"] = new JsonArray(),
                ["data_total"] = 0,
                ["data_size"] = 0,
                ["remain_data"] = 0,
                ["end_of_data"] = true,
                ["next_segment"] = Math.Max(segment, call.Server.Master.ResourceVersion),
            };
            return Envelope.Ok(call, body);
        }
    }
}
