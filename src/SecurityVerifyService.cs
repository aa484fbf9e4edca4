using System;
using System.Collections.Generic;

/// <summary>
/// Checks the local user database after login and on resume: every user table is read back and
/// each record must be a JSON object whose "id" matches its row key. Records that do not (edited
/// or damaged by hand) are reported as an exception to analytics; nothing is changed here.
/// Returns the number of bad records found.
/// </summary>
public static class SecurityVerifyService
{
    public static int VerifyDatabase()
    {
        int badRecords = 0;
        try
        {
            foreach (UserModelEnum model in Enum.GetValues(typeof(UserModelEnum)))
            {
                if (model == UserModelEnum.NONE)
                {
                    continue;
                }
                string table = model.ToString();
                Dictionary<string, string> rows = StorageManager.GetAllResourcesString(table, true);
                if (rows == null)
                {
                    continue;
                }
                foreach (var row in rows)
                {
                    var record = MiniJSON.Json.Deserialize(row.Value) as Dictionary<string, object>;
                    string id = record == null ? null : JsonParser.GetString(record, "id", null);
                    if (record == null || (id != null && id != row.Key))
                    {
                        badRecords++;
                        Logger.Log("VerifyDatabase: bad record " + table + "/" + row.Key);
                    }
                }
            }
        }
        catch (Exception ex)
        {
            Logger.Log("VerifyDatabase failed: " + ex.Message);
            return badRecords;
        }
        if (badRecords > 0 && GoogleAnalyticHelper.Instance != null)
        {
            GoogleAnalyticHelper.Instance.LogExceptionMainThread("Verify database: " + badRecords + " bad user records");
        }
        return badRecords;
    }
}
