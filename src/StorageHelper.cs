/*
 * Adds explicit transactions and a single stored purchase receipt on top of StorageManager's
 * SQLite access. Begin, Commit and Rollback set a static flag for the chosen database, then send
 * the SQL statement through Execute. The receipt lives in one UserPreference row of the user
 * database.
 */
using System;
using UnityORM;

public class StorageHelper : StorageManager
{
    private const string TRANSACTION_BEGIN = "BEGIN;";
    private const string TRANSACTION_COMMIT = "COMMIT;";
    private const string TRANSACTION_ROLLBACK = "ROLLBACK;";
    /// <summary>
    /// These flags mirror only the last Begin, Commit or Rollback made through this class, one per
    /// database, and are never read back from SQLite.
    /// </summary>
    private static bool isInTransaction = false;
    private static bool isInTransactionUser = false;

    public StorageHelper()
    {
    }

    /// <summary>
    /// The flag is set before the statement runs, so it stays true even when Execute returns false.
    /// </summary>
    public static bool Begin(bool isUser = true)
    {
        if (isUser)
        {
            isInTransactionUser = true;
        }
        else
        {
            isInTransaction = true;
        }
        return Execute(TRANSACTION_BEGIN, isUser);
    }

    public static bool Commit(bool isUser = true)
    {
        if (isUser)
        {
            isInTransactionUser = false;
        }
        else
        {
            isInTransaction = false;
        }
        return Execute(TRANSACTION_COMMIT, isUser);
    }

    public static void Rollback(bool isUser = true)
    {
        if (isUser)
        {
            isInTransactionUser = false;
        }
        else
        {
            isInTransaction = false;
        }
        Execute(TRANSACTION_ROLLBACK, isUser);
    }

    public static bool IsInTransaction(bool isUser)
    {
        if (isUser)
        {
            return isInTransactionUser;
        }
        return isInTransaction;
    }

    /// <summary>
    /// Goes through InsertResource's upsert, so a new receipt replaces the earlier one.
    /// </summary>
    public static bool StoreReceipt(string receipt)
    {
        return InsertResource(USER_PREF_TABLE_NAME, RECEIPT_ID, receipt, true);
    }

    public static string GetLastReceipt()
    {
        return GetResourceContentString(USER_PREF_TABLE_NAME, RECEIPT_ID, true);
    }

    public static bool DeleteLastReceipt()
    {
        return DeleteResource(USER_PREF_TABLE_NAME, RECEIPT_ID, true);
    }

    /// <summary>
    /// Format "N" gives 32 lowercase hex digits without hyphens.
    /// </summary>
    public static string GenerateUniqueId()
    {
        return Guid.NewGuid().ToString("N");
    }
}
