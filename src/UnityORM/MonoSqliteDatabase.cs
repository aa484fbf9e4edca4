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
}
