using UnityEngine;

namespace UnityORM
{
    /// <summary>
    /// Adds nothing to SqliteDatabase and only runs its default constructor.
    /// </summary>
    public class MonoSqliteDatabase : SqliteDatabase
    {
        public MonoSqliteDatabase()
        {
        }
    }

    /// <summary>
    /// ExecuteQuery for every SqliteDatabase: runs the query and fills a DataTable, one DataRow per
    /// row with the values under their column names.
    /// </summary>
    public static class SqliteDatabaseQuery
    {
        public static DataTable ExecuteQuery(this SqliteDatabase database, string query)
        {
            SqliteQueryResult result = database.Query(query);
            DataTable table = new DataTable();
            table.Columns.AddRange(result.Columns);
            foreach (object[] values in result.Rows)
            {
                table.AddRow(values);
            }
            return table;
        }
    }
}
