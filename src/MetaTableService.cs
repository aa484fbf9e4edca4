/*
 * Brings the local schema up to LATEST_VERSION: the stored version decides whether the base tables
 * and then the per-model tables get created.
 */
using MiniJSON;
using UnityEngine;
using UnityORM;

public class MetaTableService
{

    public const long LATEST_VERSION = 1;

    public MetaTableService()
    {
    }

    public static void ForceFullTable()
    {
        // The stored version comes back as a string, and long.Parse throws if it is not a number.
        long version = long.Parse(StorageManager.GetMetaTableVersion());
        if (version == 0)
        {
            CreateTable("Preference", true);
            CreateTable("MetaTable", false);
            CreateTable("DataVersion", false);
            CreateTable(typeof(ActionWriter).Name.ToString(), true);
            CreateTable("UserPreference", true);
        }

        // With LATEST_VERSION at 1, a stored 0 runs both this block and the base-table block above
        // in the same call.
        if (version < LATEST_VERSION)
        {
            // Table creation and the version update sit between Begin and Commit, and the new
            // version is set before Commit.
            StorageHelper.Begin(false);
            foreach (MasterModelEnum item in System.Enum.GetValues(typeof(MasterModelEnum)))
            {
                if(item == MasterModelEnum.NONE)
                {
                    continue;
                }
                string name = item.ToString();
                CreateTable(name, false);
            }

            foreach (UserModelEnum item in System.Enum.GetValues(typeof(UserModelEnum)))
            {
                if (item == UserModelEnum.NONE)
                {
                    continue;
                }
                string name = item.ToString();
                CreateTable(name, true);
            }
            StorageManager.SetMetaTableVersion(LATEST_VERSION);
            StorageHelper.Commit(false);
        }
    }

    private static void CreateTable(string tableName, bool isUser)
    {
        StorageManager.CreateTableIfNotExist(tableName, isUser);

    }

}
