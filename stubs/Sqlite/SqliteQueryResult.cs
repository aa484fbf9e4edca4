// Stand-in for the SQLite wrapper of the Unity SQLite kit (UnityORM.SqliteDatabase): the neutral result of
// SqliteDatabase.Query, the column names and the rows in column order. The game's own DataTable (src/DataTable.cs)
// lives in the game assembly, which this one cannot see; the game builds its DataTable from this result
// (the ExecuteQuery extension beside src/UnityORM/MonoSqliteDatabase.cs).
using System.Collections.Generic;

namespace UnityORM
{
    public class SqliteQueryResult
    {
        public SqliteQueryResult()
        {
            Columns = new List<string>();
            Rows = new List<object[]>();
        }

        /// <summary>Column names, in the order of the SELECT.</summary>
        public List<string> Columns { get; private set; }

        /// <summary>One array per row, values in column order: a string, or null for SQL NULL (byte[] for a BLOB).</summary>
        public List<object[]> Rows { get; private set; }
    }
}
