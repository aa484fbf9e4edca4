/*
 * Wraps a WWW request with the id of the resource it fetches and the Time.time at which the
 * wrapper was made, so callers can poll isDone and error.
 */
using UnityEngine;
using System.Collections;
using AppData;

/// <summary>
/// WWW object wrapper with isDone/error util.
/// </summary>
public class WWWDownloading
{
    public string ResourceId;
    WWW _www;
    /// <summary>
    /// Set at construction, not when the request began, so the timeout counts from when the wrapper
    /// was created.
    /// </summary>
    float _startTime;

    public WWWDownloading(WWW www, string resourceId)
    {
        this._www = www;
        this._startTime = Time.time;
        this.ResourceId = resourceId;
    }

    public WWW www
    {
        get
        {
            return this._www;
        }
        set
        {
            _www = value;
        }
    }
    public bool isDone
    {
        get
        {
            if (this._www.isDone)
                return true;
            return false;
        }
    }

    public string error
    {
        get
        {
            // A finished request with a null or empty error reports null.
            if (this._www.isDone && string.IsNullOrEmpty(this._www.error))
                return null;
            
            if (this._www.isDone)
                return this._www.error;

            // An unfinished request reports an error only once it runs past
            // GameSetting.LocalFileTimeout() since construction.
            if (Time.time - this._startTime > GameSetting.LocalFileTimeout()) {
                return "Load Timeout : " + _www.url;
            }
               
            return null;
        }
    }

    /// <summary>
    /// Logs before and after the request completes, and whether the bundle came back null.
    /// </summary>
    IEnumerator DebugWWW()
    {
        Debug.Log("Before yield Id:" + ResourceId);
        yield return _www;
        Debug.Log("After yield Id:" + ResourceId);
        var bundle = _www.assetBundle;
        Debug.Log(string.Format("After yield Resource timeout Id: {0}, AssetBundle Null? {1}, URL {2}", ResourceId, (bundle == null), _www.url));
    }
}
