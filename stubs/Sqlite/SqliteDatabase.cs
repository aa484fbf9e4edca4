// Stand-in for the SQLite wrapper of the Unity SQLite kit (UnityORM.SqliteDatabase), written from its callers
// (src/StorageManager.cs, src/StorageHelper.cs, src/UnityORM/MonoSqliteDatabase.cs, src/ChangeUserDataForTest.cs),
// over Microsoft.Data.Sqlite: Open(path) opens or creates the database file, ExecuteNonQuery runs one or more
// statements and returns 0 on success (StorageManager.SQL_QUERY_OK) and throws on an SQL error, Query returns
// the rows, Close closes. Raw "BEGIN;"/"COMMIT;"/"ROLLBACK;" statements work as the callers send them.
// Values come back as strings, as the callers read them ((string)row["value"], Int32.Parse((string)row["TOTAL"])):
// INTEGER and REAL are turned into invariant-culture text, NULL stays null, a BLOB stays a byte[].
// Key(key): the real library hands the key to SQLCipher, which encrypts the file. There is no cipher here: the key
// is only kept, and the database file stays plain, readable SQLite. That is a limit of this stand-in.
// One connection per object; calls from several threads are serialized.
using System;
using System.Globalization;
using Microsoft.Data.Sqlite;

namespace UnityORM
{
    public class SqliteDatabase
    {
        private readonly object gate = new object();
        private SqliteConnection connection;
        private string key;

        public SqliteDatabase()
        {
        }

        /// <summary>Opens (creating it if missing) the database file at path; an open connection is closed first.</summary>
        public void Open(string path)
        {
            if (string.IsNullOrEmpty(path))
            {
                throw new ArgumentException("A database path is needed.", "path");
            }
            lock (gate)
            {
                CloseConnection();
                SqliteConnectionStringBuilder builder = new SqliteConnectionStringBuilder();
                builder.DataSource = path;
                builder.Mode = SqliteOpenMode.ReadWriteCreate;
                builder.Pooling = false;
                SqliteConnection opened = new SqliteConnection(builder.ToString());
                opened.Open();
                connection = opened;
            }
        }

        /// <summary>
        /// Takes the SQLCipher key. There is no cipher in this stand-in: the key is kept and nothing is encrypted.
        /// </summary>
        public void Key(string key)
        {
            lock (gate)
            {
                RequireOpen();
                this.key = key;
            }
        }

        /// <summary>Runs the statement(s); returns 0 on success and throws SqliteException on an SQL error.</summary>
        public int ExecuteNonQuery(string query)
        {
            lock (gate)
            {
                RequireOpen();
                using (SqliteCommand command = connection.CreateCommand())
                {
                    command.CommandText = query;
                    command.ExecuteNonQuery();
                }
                return 0;
            }
        }

        /// <summary>Runs a query and returns its column names and rows (values as strings, see the file header).</summary>
        public SqliteQueryResult Query(string query)
        {
            lock (gate)
            {
                RequireOpen();
                SqliteQueryResult result = new SqliteQueryResult();
                using (SqliteCommand command = connection.CreateCommand())
                {
                    command.CommandText = query;
                    using (SqliteDataReader reader = command.ExecuteReader())
                    {
                        for (int i = 0; i < reader.FieldCount; i++)
                        {
                            result.Columns.Add(reader.GetName(i));
                        }
                        while (reader.Read())
                        {
                            object[] row = new object[reader.FieldCount];
                            for (int i = 0; i < row.Length; i++)
                            {
                                row[i] = ToValue(reader.GetValue(i));
                            }
                            result.Rows.Add(row);
                        }
                    }
                }
                return result;
            }
        }

        /// <summary>Closes the connection; closing a closed database does nothing.</summary>
        public void Close()
        {
            lock (gate)
            {
                CloseConnection();
            }
        }

        private static object ToValue(object value)
        {
            if (value == null || value is DBNull)
            {
                return null;
            }
            if (value is byte[])
            {
                return value;
            }
            IFormattable formattable = value as IFormattable;
            if (formattable != null)
            {
                if (value is double)
                {
                    return ((double)value).ToString("R", CultureInfo.InvariantCulture);
                }
                return formattable.ToString(null, CultureInfo.InvariantCulture);
            }
            return value.ToString();
        }

        private void RequireOpen()
        {
            if (connection == null)
            {
                throw new InvalidOperationException("The database is not open.");
            }
        }

        private void CloseConnection()
        {
            if (connection != null)
            {
                connection.Dispose();
                connection = null;
            }
        }
    }
}
