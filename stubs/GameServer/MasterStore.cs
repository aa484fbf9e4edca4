// Stand-in of the game's server: its master data. The rows come from ONE source shared with the client's first-run
// seed, the SQL text asset src/Resources/Tutorial/adr/pro/master, which the client replays one statement a line
// (MasterDataService.QueryInitMaster) into key/value tables "(id TEXT PRIMARY KEY, value TEXT)". This class reads the
// same lines: INSERT statements become rows (table -> id -> value text), every other statement is kept as it is for
// the master DB download. The master version is the DataVersion row '1000' (StorageManager.MASTER_VERSION).
// Changes made at run time (SetRow/DeleteRow) get a new version each, so sync_masterdata sends them to a client
// whose segment_key is older.
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;

namespace GameServer
{
    public sealed class MasterStore
    {
        public const string DATAVERSION_TABLE = "DataVersion";
        public const string MASTER_VERSION_ID = "1000";
        public const string RESOURCE_VERSION_ID = "1001";

        public sealed class Change
        {
            public long Version;
            public string Table;
            public string Id;
            public bool Deleted;
        }

        private readonly object _lock = new object();
        // Tables in the order they first appear; rows in the order they were inserted.
        private readonly List<string> _tableOrder = new List<string>();
        private readonly Dictionary<string, List<string>> _rowOrder = new Dictionary<string, List<string>>(StringComparer.Ordinal);
        private readonly Dictionary<string, Dictionary<string, string>> _tables = new Dictionary<string, Dictionary<string, string>>(StringComparer.Ordinal);
        private readonly List<string> _otherStatements = new List<string>();
        private readonly List<Change> _changes = new List<Change>();

        /// <summary>The file the rows were read from (null when none was found).</summary>
        public string SourcePath { get; private set; }

        /// <summary>The master version of the rows as read from the file (DataVersion '1000'; 0 when absent).</summary>
        public long BaseVersion { get; private set; }

        /// <summary>The resource version as read from the file (DataVersion '1001'; 0 when absent).</summary>
        public long ResourceVersion { get; private set; }

        /// <summary>The current master version: the base version, moved on by each change made at run time.</summary>
        public long Version { get; private set; }

        /// <summary>The master version given to rows whose file has no DataVersion '1000' row.</summary>
        public const long DEFAULT_VERSION = 2;

        /// <summary>Whether the file itself set the master version (DataVersion '1000' &gt; 0).</summary>
        public bool HasFileVersion { get; private set; }

        /// <summary>Lines of the file that were not understood (for the log).</summary>
        public int SkippedLines { get; private set; }

        public static MasterStore Load(string path)
        {
            MasterStore store = new MasterStore();
            if (!string.IsNullOrEmpty(path) && File.Exists(path))
            {
                store.SourcePath = path;
                store.LoadText(File.ReadAllText(path, Encoding.UTF8));
            }
            return store;
        }

        /// <summary>Searches upward from the start folder (default: the current folder, then the program's folder) for
        /// src/Resources/Tutorial/adr/pro/master (the asset may also carry a file extension such as .txt or .bytes).</summary>
        public static string FindDefaultPath(string start = null)
        {
            foreach (string origin in new[] { start, Directory.GetCurrentDirectory(), AppContext.BaseDirectory, Environment.GetEnvironmentVariable("GAME_RESOURCES") })
            {
                if (string.IsNullOrEmpty(origin)) continue;
                DirectoryInfo dir = new DirectoryInfo(origin);
                while (dir != null)
                {
                    string folder = Path.Combine(dir.FullName, "src", "Resources", "Tutorial", "adr", "pro");
                    if (Directory.Exists(folder))
                    {
                        string exact = Path.Combine(folder, "master");
                        if (File.Exists(exact)) return exact;
                        string any = Directory.GetFiles(folder, "master.*").OrderBy(f => f.EndsWith(".meta", StringComparison.Ordinal) ? 1 : 0).FirstOrDefault(f => !f.EndsWith(".meta", StringComparison.Ordinal));
                        if (any != null) return any;
                    }
                    dir = dir.Parent;
                }
            }
            return null;
        }

        public void LoadText(string text)
        {
            lock (_lock)
            {
                foreach (string raw in text.Split('\n'))
                {
                    string line = raw.TrimEnd('\r').Trim();
                    if (line.Length == 0) continue;
                    if (line[0] == '\uFEFF') line = line.Substring(1).Trim();
                    if (line.Length == 0) continue;
                    List<KeyValuePair<string, string>> rows;
                    string table;
                    if (SqlLine.TryParseInsert(line, out table, out rows))
                    {
                        foreach (var row in rows) PutRow(table, row.Key, row.Value);
                    }
                    else if (SqlLine.IsStatement(line))
                    {
                        string created = SqlLine.CreatedTable(line);
                        if (created != null) EnsureTable(created);
                        _otherStatements.Add(line);
                    }
                    else
                    {
                        SkippedLines++;
                    }
                }
                BaseVersion = ReadLong(DATAVERSION_TABLE, MASTER_VERSION_ID);
                ResourceVersion = ReadLong(DATAVERSION_TABLE, RESOURCE_VERSION_ID);
                HasFileVersion = BaseVersion > 0;
                if (!HasFileVersion && RowCount > 0)
                {
                    // The client takes a master version of 1 or less as "not initialized" and rejects a master DB
                    // file that leaves it at 0 (SyncViewModel.DownloadMasterDataDB), so rows without a version get
                    // the first initialized one, carried by the dump.
                    BaseVersion = DEFAULT_VERSION;
                    PutRow(DATAVERSION_TABLE, MASTER_VERSION_ID, BaseVersion.ToString());
                }
                Version = BaseVersion;
            }
        }

        private long ReadLong(string table, string id)
        {
            string v = GetRow(table, id);
            long n;
            return v != null && long.TryParse(v.Trim().Trim('"'), out n) ? n : 0;
        }

        private void EnsureTable(string table)
        {
            if (!_tables.ContainsKey(table))
            {
                _tables[table] = new Dictionary<string, string>(StringComparer.Ordinal);
                _rowOrder[table] = new List<string>();
                _tableOrder.Add(table);
            }
        }

        private void PutRow(string table, string id, string value)
        {
            EnsureTable(table);
            if (!_tables[table].ContainsKey(id)) _rowOrder[table].Add(id);
            _tables[table][id] = value;
        }

        public IList<string> Tables
        {
            get { lock (_lock) return _tableOrder.ToList(); }
        }

        /// <summary>The master model tables (named Master*), the ones sync_masterdata sends.</summary>
        public IList<string> MasterTables
        {
            get { lock (_lock) return _tableOrder.Where(IsMasterModelTable).ToList(); }
        }

        public static bool IsMasterModelTable(string table)
        {
            return table.StartsWith("Master", StringComparison.Ordinal) && table.Length > "Master".Length;
        }

        public string GetRow(string table, string id)
        {
            lock (_lock)
            {
                Dictionary<string, string> t;
                string v;
                return _tables.TryGetValue(table, out t) && t.TryGetValue(id, out v) ? v : null;
            }
        }

        /// <summary>(id, value) of a table in insertion order; empty when the table does not exist.</summary>
        public List<KeyValuePair<string, string>> Rows(string table)
        {
            lock (_lock)
            {
                List<KeyValuePair<string, string>> result = new List<KeyValuePair<string, string>>();
                List<string> order;
                if (_rowOrder.TryGetValue(table, out order))
                    foreach (string id in order) result.Add(new KeyValuePair<string, string>(id, _tables[table][id]));
                return result;
            }
        }

        public int RowCount
        {
            get { lock (_lock) return _tables.Values.Sum(t => t.Count); }
        }

        /// <summary>Sets a master row at run time (the value is the record's JSON text); the master version moves on.</summary>
        public long SetRow(string table, string id, string valueJson)
        {
            lock (_lock)
            {
                PutRow(table, id, valueJson);
                return Record(table, id, false);
            }
        }

        public long DeleteRow(string table, string id)
        {
            lock (_lock)
            {
                Dictionary<string, string> t;
                if (_tables.TryGetValue(table, out t) && t.Remove(id)) _rowOrder[table].Remove(id);
                return Record(table, id, true);
            }
        }

        private long Record(string table, string id, bool deleted)
        {
            Version = Version + 1;
            _changes.Add(new Change { Version = Version, Table = table, Id = id, Deleted = deleted });
            // The dump carries the version too, so a client loading the DB file ends at this version.
            string dv = Version.ToString();
            PutRow(DATAVERSION_TABLE, MASTER_VERSION_ID, dv);
            return Version;
        }

        /// <summary>Changes made at run time after the given version, oldest first.</summary>
        public List<Change> ChangesAfter(long version)
        {
            lock (_lock) return _changes.Where(c => c.Version > version).ToList();
        }

        /// <summary>The master DB file as the client loads it (SyncViewModel.DownloadMasterDataDB): the SQL text, one
        /// statement a line (the file's own non-INSERT statements first, then one INSERT for each current row), gzip.
        /// Encryption with the session key is left to the caller.</summary>
        public byte[] BuildDbDump()
        {
            StringBuilder sb = new StringBuilder();
            lock (_lock)
            {
                HashSet<string> created = new HashSet<string>(StringComparer.Ordinal);
                foreach (string s in _otherStatements)
                {
                    sb.Append(s).Append('\n');
                    string t = SqlLine.CreatedTable(s);
                    if (t != null) created.Add(t);
                }
                foreach (string table in _tableOrder)
                {
                    if (!created.Contains(table))
                        sb.Append("CREATE TABLE IF NOT EXISTS ").Append(table).Append(" (id TEXT PRIMARY KEY, value TEXT);\n");
                    foreach (string id in _rowOrder[table])
                    {
                        sb.Append("INSERT OR REPLACE INTO ").Append(table).Append(" VALUES(")
                          .Append(SqlLine.Quote(id)).Append(',').Append(SqlLine.Quote(_tables[table][id])).Append(");\n");
                    }
                }
            }
            byte[] plain = new UTF8Encoding(false).GetBytes(sb.ToString());
            using (MemoryStream ms = new MemoryStream())
            {
                using (GZipStream gz = new GZipStream(ms, CompressionLevel.Optimal, true))
                {
                    gz.Write(plain, 0, plain.Length);
                }
                return ms.ToArray();
            }
        }
    }

    /// <summary>Reads the few SQL statement forms of the master asset: INSERT [OR x] INTO t [(cols)] VALUES (..),(..);
    /// and CREATE TABLE.</summary>
    internal static class SqlLine
    {
        private static readonly Regex InsertHead = new Regex(
            @"^\s*(?:INSERT|REPLACE)\s+(?:OR\s+\w+\s+)?INTO\s+[""`\[]?(\w+)[""`\]]?\s*(?:\(([^)]*)\))?\s*VALUES\s*",
            RegexOptions.IgnoreCase | RegexOptions.CultureInvariant);

        private static readonly Regex CreateHead = new Regex(
            @"^\s*CREATE\s+TABLE\s+(?:IF\s+NOT\s+EXISTS\s+)?[""`\[]?(\w+)[""`\]]?",
            RegexOptions.IgnoreCase | RegexOptions.CultureInvariant);

        private static readonly Regex Keyword = new Regex(@"^\s*(CREATE|DROP|DELETE|UPDATE|PRAGMA|BEGIN|COMMIT|ALTER|INSERT|REPLACE)\b", RegexOptions.IgnoreCase);

        public static bool IsStatement(string line)
        {
            return Keyword.IsMatch(line);
        }

        public static string CreatedTable(string line)
        {
            Match m = CreateHead.Match(line);
            return m.Success ? m.Groups[1].Value : null;
        }

        public static string Quote(string s)
        {
            return "'" + (s ?? string.Empty).Replace("'", "''") + "'";
        }

        public static bool TryParseInsert(string line, out string table, out List<KeyValuePair<string, string>> rows)
        {
            table = null;
            rows = null;
            Match m = InsertHead.Match(line);
            if (!m.Success) return false;
            table = m.Groups[1].Value;
            int idCol = 0, valueCol = 1;
            if (m.Groups[2].Success && m.Groups[2].Value.Trim().Length > 0)
            {
                string[] cols = m.Groups[2].Value.Split(',').Select(c => c.Trim().Trim('"', '`', '[', ']').ToLowerInvariant()).ToArray();
                idCol = Array.IndexOf(cols, "id");
                valueCol = Array.IndexOf(cols, "value");
                if (idCol < 0 || valueCol < 0) return false;
            }
            rows = new List<KeyValuePair<string, string>>();
            int i = m.Length;
            while (true)
            {
                while (i < line.Length && char.IsWhiteSpace(line[i])) i++;
                if (i >= line.Length || line[i] != '(') break;
                i++;
                List<string> values = new List<string>();
                while (true)
                {
                    while (i < line.Length && char.IsWhiteSpace(line[i])) i++;
                    if (i >= line.Length) return false;
                    string v;
                    if (line[i] == '\'')
                    {
                        StringBuilder sb = new StringBuilder();
                        i++;
                        while (true)
                        {
                            if (i >= line.Length) return false;
                            if (line[i] == '\'')
                            {
                                if (i + 1 < line.Length && line[i + 1] == '\'') { sb.Append('\''); i += 2; continue; }
                                i++;
                                break;
                            }
                            sb.Append(line[i]);
                            i++;
                        }
                        v = sb.ToString();
                    }
                    else
                    {
                        int start = i;
                        while (i < line.Length && line[i] != ',' && line[i] != ')') i++;
                        v = line.Substring(start, i - start).Trim();
                        if (v.Equals("NULL", StringComparison.OrdinalIgnoreCase)) v = null;
                    }
                    values.Add(v);
                    while (i < line.Length && char.IsWhiteSpace(line[i])) i++;
                    if (i >= line.Length) return false;
                    if (line[i] == ',') { i++; continue; }
                    if (line[i] == ')') { i++; break; }
                    return false;
                }
                if (values.Count > Math.Max(idCol, valueCol) && values[idCol] != null)
                    rows.Add(new KeyValuePair<string, string>(values[idCol], values[valueCol] ?? string.Empty));
                while (i < line.Length && char.IsWhiteSpace(line[i])) i++;
                if (i < line.Length && line[i] == ',') { i++; continue; }
                break;
            }
            return rows.Count > 0;
        }
    }
}
