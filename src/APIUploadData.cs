/*
 * Defines a retrying, GUI-flagged upload to the upload-data address with after-login headers,
 * returning a sync time.
 */
using System.Collections.Generic;

public class APIUploadData : APIBase<long>
{
    public override bool IsRetry()
    {
        return true;
    }


    public override bool IsGUI()
    {
        return true;
    }


    public override string GetUrl()
    {
        return SettingHelper.UploadDataApi();
    }


    public override Dictionary<string, string> GetHeader()
    {
        return HeaderHelper.AfterLogin();
    }


    public override long PreProcess(Dictionary<string, object> dict)
    {
        // Reads "last_sync_time" from the top level of the reply, not from "body"; 0 is the
        // fallback passed.
        return JsonParser.GetLong(dict, "last_sync_time", 0);
    }
}
