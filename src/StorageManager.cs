/*
 * Serves as a static gateway to two SQLite databases, a master one and a user one, selected
 * everywhere by an isUser flag, plus disk file, hashing and encoding helpers. Init resolves each
 * database's encrypted file name from PlayerPrefs, opens it and applies the key from getDBKey.
 * After that every query goes through SqlDB, which throws until Init has run. Tables are id/value
 * pairs, and the setters read the current value first to choose INSERT or UPDATE. The reset
 * routines clear CRUD tables and preference stores while restoring the stored database names so
 * the same files keep opening.
 */
using System;
using System.Collections.Generic;
using System.Text;
using UnityEngine;

using System.IO;
using UnityORM;
using System.Security.Cryptography;
using CodeStage.AntiCheat.ObscuredTypes;

/// <summary>
/// Handle log and DB local
/// </summary>
public class StorageManager
{

    /// <summary>
    /// When true, FactoryInit builds a MonoSqliteDatabase and InitWrongWay uses its path argument,
    /// so it must be set before the first Init.
    /// </summary>
    public static bool isUnitTest;
    /// <summary>
    /// Master database connection, null until Init(..., false) and again after Reset.
    /// </summary>
    private static SqliteDatabase sqlDB;
    /// <summary>
    /// User database connection, handled like sqlDB but selected with isUser true.
    /// </summary>
    private static SqliteDatabase sqlUserDB;
    /// <summary>
    /// Cached size estimate from GetTotalSizeDownloaded; zero means not yet computed, and nothing
    /// here clears it.
    /// </summary>
    private static int totalSizeDownloaded;

    #region const variables

    public const string DATAVERSION_TABLE_NAME = "DataVersion";
    public const string PREF_TABLE_NAME = "Preference";
    public const string USER_PREF_TABLE_NAME = "UserPreference";
    public const string RESOURCE_TABLE_NAME = "Resource";
    public const string RESOURCE_FILE_TABLE_NAME = "ResourceFile";
    public const string META_TABLE = "MetaTable";

    public const string CURRENT_MASTER_DB_VERSION = "current_master_db_version";
    /// <summary>
    /// Column names of every key/value table made by CreateTableIfNotExist: id is the TEXT primary
    /// key, value the TEXT payload.
    /// </summary>
    public const string KEY = "id";
    public const string VALUE = "value";
    /// <summary>
    /// The bool-returning writers report success only when ExecuteNonQuery returns this value.
    /// </summary>
    public const int SQL_QUERY_OK = 0;
    public const string DBKEY = "<DB_KEY>";
    public const string DB_CONTENT_KEY = "<DB_CONTENT_KEY>";
    /// <summary>
    /// PlayerPrefs keys that hold the encrypted file names of the master and user databases,
    /// restored by both reset routines. puk is the ObscuredPrefs key used by getUserKey.
    /// </summary>
    private const string PREF_DB_MASTER_KEY = "pdmk";
    private const string PREF_DB_USER_KEY = "pduk";
    private const string PREF_USER_KEY = "puk";
    public const string RECEIPT_ID = "receipt";
    public const string LAST_UPDATE_MASTER_DATA = "lastupdatemasterdata";
    public const string LAST_PUBLISH_ID = "lastupdateresource";

    /// <summary>
    /// Row ids inside preference tables of the user database: VENDOR_ID in Preference, USER_ID in
    /// UserPreference.
    /// </summary>
    public const string VENDOR_ID = "100";
    public const string USER_ID = "101";

    public const string DB_VERSION = "DB_VERSION";
    /// <summary>
    /// Row ids in the master database's DataVersion table for the master and resource versions.
    /// </summary>
    public const string MASTER_VERSION = "1000";
    public const string RESOURCE_VERSION = "1001";
    public const string SERVER_DATA_VERSION = "SDV";

    #endregion

    #region implementation

    /// <summary>
    /// Uses the default SqliteDatabase at runtime and MonoSqliteDatabase when isUnitTest is set.
    /// </summary>
    private static SqliteDatabase FactoryInit()
    {
        if (!isUnitTest)
        {
            return new SqliteDatabase();
        }

        return new MonoSqliteDatabase();
    }

    /// <summary>
    /// Closes and nulls both connections so the next Init opens them again. Quit closes them but
    /// leaves the fields set, so a later Init would skip reopening.
    /// </summary>
    public static void Reset()
    {
        if (sqlDB != null)
        {
            sqlDB.Close();
            sqlDB = null;
        }

        if (sqlUserDB != null)
        {
            sqlUserDB.Close();
            sqlUserDB = null;
        }
    }

    /// <summary>
    /// Data Access object
    /// </summary>
    public static SqliteDatabase SqlDB (bool isUser)
    {
        // Every query helper comes through here, so using any of them before Init throws instead
        // of passing on a null connection.
        if (isUser)
        {
            if (sqlUserDB == null)
            {
                throw new Exception("StorageManager is not inited");
            }

            return sqlUserDB;
        }


        if (sqlDB == null)
        {
            throw new Exception("StorageManager is not inited");
        }

        return sqlDB;
    }

    /// <summary>
    /// Initialize variable sqlDB
    /// </summary>
    public static void Init()
    {
        // Opens the user database first, then the master one, both under the persistent data
        // folder; a call for a connection already open does nothing.
        Init(PathHelper.PersistentDataPath, true);
        Init(PathHelper.PersistentDataPath, false);
    }

    public static void InitWrongWay(string persistenDataPath)
    {
        // The caller's folder is honoured only in unit-test mode and ignored otherwise.
        if (isUnitTest)
        {
            Init(persistenDataPath, true);
            Init(persistenDataPath, false);
        }
        else
        {
            Init(PathHelper.PersistentDataPath, true);
            Init(PathHelper.PersistentDataPath, false);
        }
    }

    /// <summary>
    /// Cache for the database key, filled on first use and kept for the life of the process.
    /// </summary>
    static string sqlDBKey = string.Empty;
    static string getDBKey()
    {
        // Built once from the native cipher key, the DBKEY constant and the login message's
        // version, so a different version string gives a different key. Its first 16 characters
        // also encrypt the stored database file names.
        if (string.IsNullOrEmpty(sqlDBKey))
        {
            FacebookMessage.Login login = new FacebookMessage.Login();
            var version = login.GetVersion();
            sqlDBKey = NativeHelper.GetSqlCipherKey() + DBKEY + version;
            Logger.LogMe("DB key initialized");
        }

        return sqlDBKey;
    }

    public static void Init(string dataFolder, bool isUser)
    {
        // The name is resolved before the null check, so the first call for each database creates
        // and stores its encrypted file name even when the connection is already open.
        var dbName = isUser ? getUserDBName() : getDBName();
        if (isUser)
        {
            if (sqlUserDB == null)
            {
                string dbPath = Path.Combine(dataFolder, dbName);
                Logger.Log("DB Path: " + dbPath);
                // The field is assigned before Open, so if Open or Key throws, the error is only
                // logged and SqlDB later returns this instance rather than throwing.
                sqlUserDB = FactoryInit();
                try
                {
                    sqlUserDB.Open(dbPath);
                    // The key is applied right after Open, before any query reaches the file.
                    sqlUserDB.Key(getDBKey());
                }
                catch (Exception ex)
                {
                    Logger.Log(ex);
                }
            }
        }
        else
        {
            if (sqlDB == null)
            {
                string dbPath = Path.Combine(dataFolder, dbName);
                Logger.Log("DB Path: " + dbPath);
                sqlDB = FactoryInit();
                try
                {
                    sqlDB.Open(dbPath);
                    sqlDB.Key(getDBKey());
                }
                catch (Exception ex)
                {
                    Logger.Log(ex);
                }
            }
        }
    }

    public static void Quit()
    {
        // Throws from SqlDB if either database was never initialized; the fields stay set
        // afterwards, unlike Reset.
        SqlDB(false).Close();
        SqlDB(true).Close();
    }
	
    public static void CreateTableIfNotExist (string tableName, bool isUser)
    {
        try
        {
            // Creates the two-column shape (id TEXT PRIMARY KEY, value TEXT) that every reader and
            // writer below relies on. Failures are logged, not thrown.
            SqlDB(isUser).ExecuteNonQuery(string.Format(
                                              "CREATE TABLE IF NOT EXISTS {0} ({1} TEXT PRIMARY KEY, {2} TEXT);",
                                              tableName, KEY, VALUE));
        }
        catch (Exception ex)
        {
            Logger.Log(ex);
        }
    }

    public static string EncodeTo64(string toEncode)
    {
        try
        {
            // ASCII turns every non-ASCII character into '?', so only 7-bit text survives a round
            // trip. For example "ab" encodes to "YWI=". A null input throws inside the try and
            // yields an empty string.
            byte[] toEncodeAsBytes = Encoding.ASCII.GetBytes(toEncode);
            string returnValue = Convert.ToBase64String(toEncodeAsBytes);
            return returnValue;
        }
        catch
        {
            return string.Empty;
        }
    }

    public static string DecodeFrom64(string encodedData)
    {
        try
        {
            // Malformed Base64 or null input is caught and yields an empty string, which cannot be
            // told apart from an empty payload.
            byte[] encodedDataAsBytes = Convert.FromBase64String(encodedData);
            string returnValue = Encoding.ASCII.GetString(encodedDataAsBytes);
            return returnValue;
        }
        catch
        {
            return string.Empty;
        }
    }


    /// <summary>
    /// XORs each character with the key character at the same index modulo the key length, so a
    /// second call with the same key restores the text. For example 'A' (0x41) with key "k" (0x6B)
    /// gives 0x2A ('*'), and 0x2A with "k" gives 'A' again. The key must be non-empty for non-empty
    /// text, since i % 0 throws.
    /// </summary>
    public static string EncryptOrDecrypt(string text, string key)
    {
        StringBuilder res = new StringBuilder();
        for (int i = 0; i < text.Length; i++)
        {
            char c = text[i];
            uint tempC = (uint)c;
            int mod = i % key.Length;
            char cKey = key[mod];
            uint tempCKey = cKey;
            uint temp = tempC ^ tempCKey;
            char cRes = (char)temp;
            res.Append(cRes);
        }

        return res.ToString();
    }

    /// <summary>
    /// Doubles single quotes so values can sit inside '...' SQL literals. SQLite reads '' back as
    /// one quote, so the stored text equals the input. Null becomes an empty string.
    /// </summary>
    protected static string FormatString(string input)
    {
        if (input == null)
        {
            return string.Empty;
        }

        return input.Replace("'", "''");
    }

    /// <summary>
    /// Returns its input unchanged; readers pass every fetched value through it.
    /// </summary>
    public static string UnformatString(string input)
    {
        return input;
    }

    /// <summary>
    /// Writes two lowercase hex digits per byte, so {0x0A, 0xFF} gives "0aff" and an MD5 digest
    /// becomes 32 characters.
    /// </summary>
    private static string ByteArrayToString(byte[] ba)
    {
        StringBuilder hex = new StringBuilder(ba.Length * 2);
        foreach (byte b in ba)
            hex.AppendFormat("{0:x2}", b);
        return hex.ToString();
    }

    public static string MD5(string input)
    {
        // Hashes the ASCII bytes, so every non-ASCII character hashes as '?'.
        byte[] inputBytes = Encoding.ASCII.GetBytes(input);
        MD5CryptoServiceProvider md5Hash = new MD5CryptoServiceProvider();
        string hash = ByteArrayToString(md5Hash.ComputeHash(inputBytes));
        return hash;
    }

    public static string MD5(byte[] inputBytes)
    {
        MD5CryptoServiceProvider md5Hash = new MD5CryptoServiceProvider();
        string hash = ByteArrayToString(md5Hash.ComputeHash(inputBytes));
        return hash;
    }

    public static bool Checksum(string path, string checksum)
    {
        // Returns true without hashing when the game setting disables checks or no expected hash
        // is given.
        if (!AppData.GameSetting.EnableChecksumFile() || string.IsNullOrEmpty(checksum))
        {
            return true;
        }

        // Any path containing ".apk" is accepted without hashing.
        if (path.Contains(".apk"))
        {
            return true;
        }

        if (File.Exists(path))
        {
            using (var md5 = new MD5CryptoServiceProvider())
            using (var stream = File.OpenRead(path))
            {
                string hash = ByteArrayToString(md5.ComputeHash(stream));
                // Ordinal comparison with the lowercase hex from ByteArrayToString, so an
                // uppercase expected hash does not match.
                bool ret = string.Equals(hash, checksum);
                return ret;
            }
        }

        // A missing file fails the check.
        return false;
    }

    public static bool IsDataStored(string fileName, string checksum)
    {
        // Looks only under PathHelper.FilePath; on a checksum mismatch the file is deleted so a
        // later write starts fresh.
        string dataPath = Path.Combine(PathHelper.FilePath, fileName);
        if (File.Exists(dataPath))
        {
            if (Checksum(dataPath, checksum))
            {
                return true;
            }

            File.Delete(dataPath);
            return false;
        }

        return false;
    }

    /// <summary>
    /// Always replaces a file already at the target; the checksum argument is not consulted. IO
    /// errors are logged and reported as false.
    /// </summary>
    public static bool StoreRawDataToDisk(byte[] data, string fileName, string checksum)
    {
        try
        {
            var dataPath = Path.Combine(PathHelper.FilePath, fileName);

            if (File.Exists(dataPath))
            {
                File.Delete(dataPath);
            }

            File.WriteAllBytes(dataPath, data);
            return true;
        }
        catch (Exception ex)
        {
            Logger.Log(ex.ToString());
            return false;
        }
    }



    /// <summary>
    /// Unlike the overload above, keeps an existing file and writes only when the name is free.
    /// Errors are logged and not reported.
    /// </summary>
    public static void StoreRawDataToDisk(byte[] data, string fileName)
    {
        try
        {
            var dataPath = Path.Combine(PathHelper.FilePath, fileName);

            if (File.Exists(dataPath))
            {
                return;
            }

            File.WriteAllBytes(dataPath, data);
        }
        catch (Exception ex)
        {
            Logger.Log(ex.ToString());
        }
    }

    /// <summary>
    /// Returns null on any read error, including a missing file, after logging it.
    /// </summary>
    public static byte[] ReadRawDataFromDisk(string fileName)
    {
        try
        {
            var dataPath = Path.Combine(PathHelper.FilePath, fileName);
            return File.ReadAllBytes(dataPath);
        }
        catch (Exception ex)
        {
            Logger.Log(ex.ToString());
        }
        return null;
    }

    public static void DeleteDataFromDisk(string path)
    {
        if (File.Exists(path))
        {
            File.Delete(path);
        }
    }

    /// <summary>
    /// Upsert: reads the current value and issues INSERT when it reads empty, otherwise UPDATE.
    /// GetResourceContentString returns empty both for a missing row and on a read error, so either
    /// case takes the INSERT branch. The table name is placed into the SQL as given, while id and
    /// content are quote-escaped.
    /// </summary>
    public static bool InsertResource (string table, string id, string content, bool isUser)
    {
        try
        {
            string oldContent = GetResourceContentString(table, id, isUser);
            if (string.IsNullOrEmpty(oldContent))
            {
                string cmd = string.Format("INSERT INTO {0} VALUES('{1}','{2}');",
                                           table, FormatString(id), FormatString(content));

                return (SQL_QUERY_OK == SqlDB(isUser).ExecuteNonQuery(cmd));
            }
            else
            {
                string cmd = string.Format("UPDATE {0} SET {1}='{2}' WHERE {3}='{4}';", table, VALUE,
                                           FormatString(content),
                                           KEY, FormatString(id));

                return (SQL_QUERY_OK == SqlDB(isUser).ExecuteNonQuery(cmd));
            }
        }
        catch (Exception ex)
        {
            Logger.Log(ex.ToString());
            return false;
        }
    }

    public static string GetResourceContentString (string table, string id, bool isUser)
    {
        try
        {
            // Matches on the id column and uses only the first returned row.
            string cmd = string.Format("SELECT * FROM {0} WHERE {1}='{2}';", table, KEY, FormatString(id));
            DataTable dt = SqlDB(isUser).ExecuteQuery(cmd);
            if (dt.Rows.Count > 0)
            {
                // The value is cast to string, so a non-string value throws here and is reported
                // as empty.
                return UnformatString((string)dt[0][VALUE]);
            }

            return string.Empty;
        }
        catch (Exception ex)
        {
            Logger.Log(ex.ToString());
            return string.Empty;
        }
    }

    /// <summary>
    /// There is no try/catch, so an uninitialized database or a missing table throws to the caller.
    /// </summary>
    public static int CountData (string table, bool isUser)
    {
        string cmd = string.Format("SELECT count(*) AS TOTAL FROM {0}", table);
        DataTable dt = SqlDB(isUser).ExecuteQuery(cmd);
        if (dt.Rows.Count > 0)
        {
            // The TOTAL column is cast to string before parsing.
            return Int32.Parse(UnformatString((string)dt[0]["TOTAL"]));
        }

        return 0;
    }

    /// <summary>
    /// Returns one row in SQLite's unspecified order, or null when the table is empty or the query
    /// fails.
    /// </summary>
    public static DataRow GetFirstResourceContentString (string table, bool isUser)
    {
        try
        {
            string cmd = string.Format("SELECT * FROM {0} LIMIT 1;", table);
            DataTable dt = SqlDB(isUser).ExecuteQuery(cmd);
            if (dt.Rows.Count > 0)
            {
                return dt[0];
            }

            return null;
        }
        catch (Exception ex)
        {
            Logger.Log(ex.ToString());
            return null;
        }
    }

    public static bool DeleteResource (string table, string id, bool isUser)
    {
        try
        {

            string cmd = string.Format("DELETE FROM {0} WHERE {1}='{2}';", table, KEY, FormatString(id));
            return (SQL_QUERY_OK == SqlDB(isUser).ExecuteNonQuery(cmd));
        }
        catch (Exception ex)
        {
            Logger.Log(ex.ToString());
            return false;
        }
    }

    public static bool DeleteAllResource (string table, bool isUser)
    {
        try
        {
            string cmd = string.Format("DELETE FROM {0};", table);
            return (SQL_QUERY_OK == SqlDB(isUser).ExecuteNonQuery(cmd));
        }
        catch (Exception ex)
        {
            Logger.Log(ex.ToString());
            return false;
        }
    }

    /// <summary>
    /// Deletes ids one at a time and continues past failures. The result is false if any delete
    /// failed, and true for an empty list.
    /// </summary>
    public static bool DeleteResourceList (string tableName, List<string> listId, bool isUser)
    {
        bool isSuccess = true;
        foreach (string id in listId)
        {
            bool ok = DeleteResource(tableName, id, isUser);
            if (!ok)
            {
                isSuccess = false;
            }
        }

        return isSuccess;
    }

    public static Dictionary<string, string> GetAllResourcesString (string table, bool isUser)
    {
        try
        {
            // Any error, such as a non-string value or a repeated id, drops the rows collected so
            // far and returns an empty dictionary.
            string cmd = string.Format("SELECT * FROM {0};", table);
            DataTable dt = SqlDB(isUser).ExecuteQuery(cmd);
            var listDic = new Dictionary<string, string>();
            foreach (DataRow row in dt.Rows)
            {
                listDic.Add(row[KEY].ToString(), UnformatString((string)row[VALUE]));
            }

            return listDic;
        }
        catch (Exception ex)
        {
            Logger.Log(ex.ToString());
            return new Dictionary<string, string>();
        }
    }

    public static bool DropAllTable(bool isUser, List<string> excepts = null)
    {
        bool result = true;
        // Asks sqlite_master for one ready-made DROP statement per table. Each runs on its own, so
        // a failure only sets the result to false and the rest still run.
        string query = "select 'drop table ' || name || ';' as data, name as tb_name from sqlite_master where type = 'table';";
        DataTable dt = SqlDB(isUser).ExecuteQuery(query);

        foreach (DataRow row in dt.Rows)
        {
            string tbName = row["tb_name"].ToString();
            // Names in excepts match case-sensitively; a null list affects every table.
            if (excepts == null || !excepts.Contains(tbName))
            {
                string data = row["data"].ToString();

                bool ok = (SQL_QUERY_OK == SqlDB(isUser).ExecuteNonQuery(data));
                if (!ok)
                {
                    result = false;
                }
            }
        }

        return result;
    }

    public static bool DeleteAllTable(bool isUser, List<string> excepts = null)
    {
        bool result = true;
        // Same pattern as DropAllTable but empties each table with DELETE and keeps its schema.
        string query = "select 'delete from ' || name || ';' as data, name as tb_name from sqlite_master where type = 'table';";
        DataTable dt = SqlDB(isUser).ExecuteQuery(query);

        foreach (DataRow row in dt.Rows)
        {
            string tbName = row["tb_name"].ToString();
            if (excepts == null || !excepts.Contains(tbName))
            {
                string data = row["data"].ToString();

                bool ok = (SQL_QUERY_OK == SqlDB(isUser).ExecuteNonQuery(data));
                if (!ok)
                {
                    result = false;
                }
            }
        }

        return result;
    }

    /// <summary>
    /// Meta table stores versions of master resource and app
    /// </summary>
    /// <returns>The meta table version.</returns>
    public static string GetMetaTableVersion()
    {
        try
        {
            // Reads MetaTable's DB_VERSION row from the master database. A missing row or any
            // error gives the string "0".
            string sql = string.Format("SELECT * FROM {0} WHERE {1}='{2}';", META_TABLE, KEY, DB_VERSION);
            DataTable dt = SqlDB(false).ExecuteQuery(sql);
            if (dt.Rows.Count > 0)
            {
                return (string)dt[0][VALUE];
            }

            return "0";
        }
        catch (Exception ex)
        {
            Logger.Log(ex.ToString(), "GetMetaTableVersion");
            return "0";
        }
    }

    public static bool SetMetaTableVersion(long version)
    {
        try
        {
            // Same read-then-insert-or-update as InsertResource on the master database; the
            // number's text needs no quote escaping.
            string oldVersion = GetResourceContentString(META_TABLE, DB_VERSION, false);
            if (string.IsNullOrEmpty(oldVersion))
            {
                string cmd = string.Format("INSERT INTO {0} VALUES('{1}','{2}');",
                                           META_TABLE, DB_VERSION, version.ToString());
                return (SQL_QUERY_OK == SqlDB(false).ExecuteNonQuery(cmd));
            }
            else
            {
                string cmd = string.Format("UPDATE {0} SET {1}='{2}' WHERE {3}='{4}';", META_TABLE, VALUE, version.ToString(),
                                           KEY, DB_VERSION);

                return (SQL_QUERY_OK == SqlDB(false).ExecuteNonQuery(cmd));
            }
        }
        catch (Exception ex)
        {
            Logger.Log(ex.ToString());
            return false;
        }
    }

    // master resource version
    public static long GetMasterVersion()
    {
        try
        {
            // A missing row, an unparsable value and an error all give 0, so 0 also means no
            // version stored.
            string sql = string.Format("SELECT * FROM {0} WHERE {1}='{2}';", DATAVERSION_TABLE_NAME, KEY, MASTER_VERSION);
            DataTable dt = SqlDB(false).ExecuteQuery(sql);
            if (dt.Rows.Count > 0)
            {
                return Int64.Parse(dt[0][VALUE].ToString());
            }

            return 0;
        }
        catch (Exception ex)
        {
            Logger.Log(ex.ToString(), "GetMasterVersion");
            return 0;
        }
    }

    public static bool SetMasterVersion(long version)
    {
        try
        {
            string oldVersion = GetResourceContentString(DATAVERSION_TABLE_NAME, MASTER_VERSION, false);
            if (string.IsNullOrEmpty(oldVersion))
            {
                string cmd = string.Format("INSERT INTO {0} VALUES('{1}','{2}');",
                                           DATAVERSION_TABLE_NAME, MASTER_VERSION, version.ToString());
                return (SQL_QUERY_OK == SqlDB(false).ExecuteNonQuery(cmd));
            }
            else
            {
                string cmd = string.Format("UPDATE {0} SET {1}='{2}' WHERE {3}='{4}';", DATAVERSION_TABLE_NAME, VALUE, version.ToString(),
                                           KEY, MASTER_VERSION);

                return (SQL_QUERY_OK == SqlDB(false).ExecuteNonQuery(cmd));
            }
        }
        catch (Exception ex)
        {
            Logger.Log(ex.ToString());
            return false;
        }
    }

    /// <summary>
    /// Gets the empty master data models. Usages check after updated master data
    /// </summary>
    /// <returns>The empty master data models.</returns>
    public static List<string> GetEmptyMasterDataModels()
    {
        List<string> result = new List<string>();
        try
        {
            SqliteDatabase db = SqlDB(false);
            // Each enum member except NONE names a master table. A table counts as empty when its
            // LIMIT 1 query returns no rows or throws, for instance when the table does not exist.
            foreach (MasterModelEnum modelEnum in Enum.GetValues(typeof(MasterModelEnum)))
            {
                if (modelEnum == MasterModelEnum.NONE)
                {
                    continue;
                }

                string table = modelEnum.ToString();
                string sql = string.Format("SELECT * FROM {0} LIMIT 1;", table);
                try
                {
                    DataTable dt = db.ExecuteQuery(sql);
                    if (dt.Rows.Count == 0)
                    {
                        result.Add(table);
                    }
                }
                catch (Exception tableEx)
                {
                    Logger.Log(tableEx.ToString(), "GetEmptyMasterDataModels");
                    result.Add(table);
                }
            }
        }
        catch (Exception ex)
        {
            // Reached when the master database is not initialized; the returned list is then
            // empty, the same as when every table has data.
            Logger.Log(ex.ToString(), "GetEmptyMasterDataModels");
        }

        return result;
    }

    // vendor id is istore_id, msp_id and gp_id
    public static string GetVendorId()
    {
        try
        {
            // Read from the user database, as SetVendorId writes it, not from the master one.
            string sql = string.Format("SELECT * FROM {0} WHERE {1}='{2}';", PREF_TABLE_NAME, KEY, VENDOR_ID);
            DataTable dt = SqlDB(true).ExecuteQuery(sql);
            if (dt.Rows.Count > 0)
            {
                return dt[0][VALUE].ToString();
            }

            return string.Empty;
        }
        catch (Exception ex)
        {
            Logger.Log(ex.ToString(), "GetVendorId");
            return string.Empty;
        }
    }

    /// <summary>
    /// Stores vendor Id
    /// </summary>
    public static void SetVendorId(string s)
    {
        try
        {
            // The ExecuteNonQuery result is ignored, so only thrown errors, which are logged,
            // reveal a failed write.
            string oldVaule = GetResourceContentString(PREF_TABLE_NAME, VENDOR_ID, true);
            if (string.IsNullOrEmpty(oldVaule))
            {
                string cmd = string.Format("INSERT INTO {0} VALUES('{1}','{2}');",
                                           PREF_TABLE_NAME, VENDOR_ID, FormatString(s));
                SqlDB(true).ExecuteNonQuery(cmd);
            }
            else
            {
                string cmd = string.Format("UPDATE {0} SET {1}='{2}' WHERE {3}='{4}';", PREF_TABLE_NAME, VALUE,
                                           FormatString(s),
                                           KEY, VENDOR_ID);
                SqlDB(true).ExecuteNonQuery(cmd);
            }
        }
        catch (Exception ex)
        {
            Logger.Log(ex.ToString());
        }
    }

    //userId
    public static string GetUserId()
    {
        try
        {
            // An empty string means either no stored user id or a read error.
            string sql = string.Format("SELECT * FROM {0} WHERE {1}='{2}';", USER_PREF_TABLE_NAME, KEY, USER_ID);
            DataTable dt = SqlDB(true).ExecuteQuery(sql);
            if (dt.Rows.Count > 0)
            {
                return dt[0][VALUE].ToString();
            }

            return string.Empty;
        }
        catch (Exception ex)
        {
            Logger.Log(ex.ToString(), "GetUserId");
            return string.Empty;
        }
    }

    public static bool SetUserId(string userId)
    {
        try
        {
            // Same upsert as InsertResource on the user database's UserPreference table.
            string oldVaule = GetResourceContentString(USER_PREF_TABLE_NAME, USER_ID, true);
            if (string.IsNullOrEmpty(oldVaule))
            {
                string cmd = string.Format("INSERT INTO {0} VALUES('{1}','{2}');",
                                           USER_PREF_TABLE_NAME, USER_ID, FormatString(userId));
                return (SQL_QUERY_OK == SqlDB(true).ExecuteNonQuery(cmd));
            }
            else
            {
                string cmd = string.Format("UPDATE {0} SET {1}='{2}' WHERE {3}='{4}';", USER_PREF_TABLE_NAME, VALUE,
                                           FormatString(userId),
                                           KEY, USER_ID);
                return (SQL_QUERY_OK == SqlDB(true).ExecuteNonQuery(cmd));
            }
        }
        catch (Exception ex)
        {
            Logger.Log(ex.ToString());
            return false;
        }
    }

    // resource version
    public static long GetResourceVersion()
    {
        try
        {
            // Same rules as GetMasterVersion, for the RESOURCE_VERSION row.
            string sql = string.Format("SELECT * FROM {0} WHERE {1}='{2}';", DATAVERSION_TABLE_NAME, KEY, RESOURCE_VERSION);
            DataTable dt = SqlDB(false).ExecuteQuery(sql);
            if (dt.Rows.Count > 0)
            {
                return Int64.Parse(dt[0][VALUE].ToString());
            }

            return 0;
        }
        catch (Exception ex)
        {
            Logger.Log(ex.ToString(), "GetResourceVersion");
            return 0;
        }
    }

    public static bool SetResourceVersion(long version)
    {
        try
        {
            string oldVaule = GetResourceContentString(DATAVERSION_TABLE_NAME, RESOURCE_VERSION, false);
            if (string.IsNullOrEmpty(oldVaule))
            {
                string cmd = string.Format("INSERT INTO {0} VALUES('{1}','{2}');",
                                           DATAVERSION_TABLE_NAME, RESOURCE_VERSION, version.ToString());
                return (SQL_QUERY_OK == SqlDB(false).ExecuteNonQuery(cmd));
            }
            else
            {
                string cmd = string.Format("UPDATE {0} SET {1}='{2}' WHERE {3}='{4}';", DATAVERSION_TABLE_NAME, VALUE, version.ToString(),
                                           KEY, RESOURCE_VERSION);

                return (SQL_QUERY_OK == SqlDB(false).ExecuteNonQuery(cmd));
            }
        }
        catch (Exception ex)
        {
            Logger.Log(ex.ToString());
            return false;
        }
    }

    /// <summary>
    /// Gives the same lowercase MD5 hex digest as MD5(byte[]).
    /// </summary>
    public static string Checksum(byte[] bytes)
    {
        MD5CryptoServiceProvider md5Hash = new MD5CryptoServiceProvider();
        string hash = ByteArrayToString(md5Hash.ComputeHash(bytes));
        return hash;
    }

    // user server data version
    public static long GetServerDataVersion()
    {
        try
        {
            // Kept in the user database's UserPreference table under SERVER_DATA_VERSION; a
            // missing row or unparsable value gives 0.
            string sql = string.Format("SELECT * FROM {0} WHERE {1}='{2}';", USER_PREF_TABLE_NAME, KEY, SERVER_DATA_VERSION);
            DataTable dt = SqlDB(isUser: true).ExecuteQuery(sql);
            if (dt.Rows.Count > 0)
            {
                return Int64.Parse(dt[0][VALUE].ToString());
            }

            // Return 0 is not exists data version
            return 0;
        }
        catch (Exception ex)
        {
            Logger.Log(ex.ToString(), "GetServerDataVersion");
            return 0;
        }
    }

    public static bool SetServerDataVersion(long version)
    {
        try
        {
            // Same read-then-insert-or-update as SetResourceVersion, but on the user database.
            string oldVaule = GetResourceContentString(USER_PREF_TABLE_NAME, SERVER_DATA_VERSION, isUser: true);
            if (string.IsNullOrEmpty(oldVaule))
            {
                string cmd = string.Format("INSERT INTO {0} VALUES('{1}','{2}');",
                                           USER_PREF_TABLE_NAME, SERVER_DATA_VERSION, version.ToString());
                return (SQL_QUERY_OK == SqlDB(isUser: true).ExecuteNonQuery(cmd));
            }
            else
            {
                string cmd = string.Format("UPDATE {0} SET {1}='{2}' WHERE {3}='{4}';", USER_PREF_TABLE_NAME, VALUE, version.ToString(),
                                           KEY, SERVER_DATA_VERSION);

                return (SQL_QUERY_OK == SqlDB(isUser: true).ExecuteNonQuery(cmd));
            }
        }
        catch (Exception ex)
        {
            Logger.Log(ex.ToString());
            return false;
        }
    }

    public static void ResetChangeDevice()
    {
        SF.Reset();
        // Every user CRUD table is cleared, except that UserPreference keeps its INIT_MASTER row.
        List<BaseCRUD> userCruds = CRUDFactory.getAllUserCRUD();
        foreach (BaseCRUD crud in userCruds)
        {
            // The table name match is case-insensitive here. The cast expects that table's CRUD to
            // be a UserCRUD<AppData.UserPreference>.
            if (USER_PREF_TABLE_NAME.Equals(crud.GetTableName(), StringComparison.OrdinalIgnoreCase))
            {
                UserCRUD<AppData.UserPreference> preferCrud = crud as UserCRUD<AppData.UserPreference>;
                // Rows are deleted one by one so INIT_MASTER can be skipped.
                List<string> allPrefers = preferCrud.GetListIdAll();
                foreach (string key in allPrefers)
                {
                    if ("INIT_MASTER".Equals(key))
                    {
                        continue;
                    }

                    preferCrud.Delete(key);
                }
            }
            else
            {
                crud.DeleteAll();
            }
        }

        // Reset PlayerPrefs
        string dbMaster = PlayerPrefs.GetString(PREF_DB_MASTER_KEY);
        // Both encrypted database names are read before PlayerPrefs.DeleteAll and written back
        // afterwards, so getDBName and getUserDBName still find the same files.
        string dbUser = PlayerPrefs.GetString(PREF_DB_USER_KEY);
        PlayerPrefs.DeleteAll();

        PlayerPrefs.SetString(PREF_DB_MASTER_KEY, dbMaster);
        PlayerPrefs.SetString(PREF_DB_USER_KEY, dbUser);
    }

    public static void ResetTutorial()
    {
        SF.Reset();
        List<BaseCRUD> allCruds = CRUDFactory.getAllUserCRUD();

        // The user account table is skipped by an exact, case-sensitive name match, while
        // UserPreference keeps both INIT_USER_DATA and INIT_MASTER.
        string accountTableKey = UserModelEnum.UserAccount.ToString();
        foreach (BaseCRUD crud in allCruds)
        {
            if (USER_PREF_TABLE_NAME.Equals(crud.GetTableName(), StringComparison.OrdinalIgnoreCase))
            {
                UserCRUD<AppData.UserPreference> preferCrud = crud as UserCRUD<AppData.UserPreference>;
                List<string> allPrefers = preferCrud.GetListIdAll();
                foreach (string key in allPrefers)
                {
                    if ("INIT_USER_DATA".Equals(key) || "INIT_MASTER".Equals(key))
                    {
                        continue;
                    }

                    preferCrud.Delete(key);
                }
            }
            else
            {
                if (accountTableKey.Equals(crud.GetTableName()))
                {
                    continue;
                }

                crud.DeleteAll();
            }
        }

        // Reset PlayerPrefs
        string dbMaster = PlayerPrefs.GetString(PREF_DB_MASTER_KEY);
        string dbUser = PlayerPrefs.GetString(PREF_DB_USER_KEY);
        // Besides the database names, USER_TERM (0 when absent) and the master DB version in
        // ObscuredPrefs are saved before both stores are wiped and restored after.
        int userTerm = PlayerPrefs.GetInt("USER_TERM", 0);

        int currentMasterDbVersion = ObscuredPrefs.GetInt(CURRENT_MASTER_DB_VERSION);

        PlayerPrefs.DeleteAll();
        ObscuredPrefs.DeleteAll();
        PlayerPrefs.SetString(PREF_DB_MASTER_KEY, dbMaster);
        PlayerPrefs.SetString(PREF_DB_USER_KEY, dbUser);
        PlayerPrefs.SetInt("USER_TERM", userTerm);
        ObscuredPrefs.SetInt(CURRENT_MASTER_DB_VERSION, currentMasterDbVersion);
    }

    private static void DeleteAllPlayerPrefs(List<string> exceptKeys)
    {
        // not to implement. Done action delete prefs when change device and reset game. key just keep PREF_DB_MASTER_KEY PREF_DB_USER_KEY USER_ID and VENDOR_ID
    }

    /// <summary>
    /// On first run, generates a fresh name, stores it in PlayerPrefs encrypted with the first 16
    /// characters of getDBKey, and returns the plain name. Later runs decrypt the stored value. The
    /// key needs at least 16 characters or Substring throws.
    /// </summary>
    public static string getDBName()
    {
        string cipherDbName = PlayerPrefs.GetString(PREF_DB_MASTER_KEY);
        if (string.IsNullOrEmpty(cipherDbName))
        {
            string dbName = generateDBName();
            string cipherName = SecurityService.EncryptStringToBase64(dbName, getDBKey().Substring(0, 16));
            PlayerPrefs.SetString(PREF_DB_MASTER_KEY, cipherName);
            return dbName;
        }
        else
        {
            string dbName = SecurityService.DecryptStringFromBase64(cipherDbName, getDBKey().Substring(0, 16));
            Logger.Log("DB name: " + dbName);
            return dbName;
        }
    }

    /// <summary>
    /// Same scheme as getDBName under PREF_DB_USER_KEY, so the user database gets its own file.
    /// </summary>
    public static string getUserDBName()
    {
        string cipherDbName = PlayerPrefs.GetString(PREF_DB_USER_KEY);
        if (string.IsNullOrEmpty(cipherDbName))
        {
            string dbName = generateDBName();
            string cipherName = SecurityService.EncryptStringToBase64(dbName, getDBKey().Substring(0, 16));
            Logger.Log("EncryptStringToBase64 name cipher: " + cipherName);
            PlayerPrefs.SetString(PREF_DB_USER_KEY, cipherName);
            return dbName;
        }
        else
        {
            string dbName = SecurityService.DecryptStringFromBase64(cipherDbName, getDBKey().Substring(0, 16));
            Logger.Log("DB_User name: " + dbName);
            return dbName;
        }
    }

    private static string generateDBName()
    {
        // Produces "<whole seconds since 1970><32 hex digits>_adr.ab". The GUID part keeps the
        // master and user names distinct even within the same second.
        TimeSpan t = DateTime.Now.Subtract(new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc));
        var s = t.TotalSeconds;
        string time = ((long)s).ToString();

        string guid = Guid.NewGuid().ToString("N");

        return string.Format("{0}{1}_adr.ab", time, guid);
    }

    /// <summary>
    /// Runs a raw statement for callers such as the transaction helpers. Any exception is logged
    /// with its message, the query and isUser, and reported as false.
    /// </summary>
    public static bool Execute (string query, bool isUser)
    {
        try
        {
            int ret = SqlDB(isUser).ExecuteNonQuery(query);
            return (ret == SQL_QUERY_OK);
        }
        catch (Exception ex)
        {
            Logger.Log(string.Format("[{0}] - [{1}] - IsUser: [{2}]", ex.Message, query, isUser));
            return false;
        }
    }

    /// <summary>
    /// Created once and kept in ObscuredPrefs as a 32-digit hex GUID followed by HmacUtil.Generate
    /// of that GUID with the device's Android id serial. Later calls return the stored value
    /// unchanged.
    /// </summary>
    public static string getUserKey()
    {
        string oldUserKey = ObscuredPrefs.GetString(PREF_USER_KEY);
        if (string.IsNullOrEmpty(oldUserKey))
        {
            string guid = Guid.NewGuid().ToString("N");
            string newUserKey = guid + HmacUtil.Generate(guid, UserDataManager.Instance.GetAndroidIdSerialNo());
            Logger.Log("userKey created");
            ObscuredPrefs.SetString(PREF_USER_KEY, newUserKey);
            return newUserKey;
        }
        else
        {
            Logger.Log("userKey loaded");
            return oldUserKey;
        }
    }

    #endregion

    #region disk memory usage

    public static int GetTotalSizeDownloaded()
    {
        // A positive cached value is returned without touching the disk.
        if (totalSizeDownloaded > 0)
        {
            return totalSizeDownloaded;
        }

        // Counts every file under FilePath, subfolders included, against the number of
        // MasterResource rows.
        int fileCount = Directory.GetFiles(PathHelper.FilePath, "*", SearchOption.AllDirectories).Length;
        int masterFileCount = CRUDFactory.GetCRUDByModel<AppData.MasterResource>().GetAll().Count;
        int totalSize = AppData.GameSetting.CriticalFreeSpaceRequest();

        // When at least as many files exist as master resources, including when there are none,
        // the full size is returned uncached. This also keeps the division below from ever
        // dividing by zero.
        if (fileCount >= masterFileCount)
        {
            return totalSize;
        }

        // Scales the required space by the share of files present, multiplying first so integer
        // division keeps precision: 30 files of 120 with a size of 400 gives 30*400/120 = 100.
        totalSizeDownloaded = fileCount * totalSize / masterFileCount;

        return totalSizeDownloaded;
    }

    #endregion
}
