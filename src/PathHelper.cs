/*
 * Resolves the app's data, streaming-asset and persistent paths and decides where each master
 * resource file is read from. The path fields are filled lazily by `InitPath`. When
 * SceneManager.Instance exists, a coroutine also loads an index file from streaming assets, splits
 * it on '@', and stores the names in `_localFile` as the set of bundled files. Before the tutorial
 * is finished, resources named in that set resolve to the bundled streaming path; otherwise they
 * resolve under the persistent "files" folder. `_existCheck` caches positive existence checks by
 * id until `ClearCache`.
 */
using UnityEngine;
using System;
using System.Collections;
using System.IO;
using System.Collections.Generic;
using AppData;

public class PathHelper
{
    private const string FOLDER_FILE = "files";
    public const string HARD_LOCAL_PATH = "Resources/adr/localres_product/";
    public const string INDEX_LOCAL_FILE = "mondraid.ab";
    private const string ASSETBUNDLE_STREAMING_PATH = "{0}/Resources/adr/";
    private const string ASSETBUNDLE_SUFFIX = "_adr.ab";
    /// <summary>
    /// Used as a set of bundled file names (every value is true). It is filled only by the
    /// coroutine branch of `InitPath`.
    /// </summary>
    static Dictionary<string, bool> _localFile = new Dictionary<string, bool>();

    /// <summary>
    /// Only positive results are cached, so a missing file is checked on disk again on every call.
    /// </summary>
    static Dictionary<string, bool> _existCheck = new Dictionary<string, bool>();

    /// <summary>
    /// `_localFile` stays empty after this until `InitPath` takes its coroutine branch again.
    /// </summary>
    public static void ClearCache()
    {
        _localFile.Clear();
        _existCheck.Clear();
    }

    static string _applicationDataPath = string.Empty;
    public static string DataPath
    {
        get
        {
            // Either branch of `InitPath` sets the fields before returning, because StartCoroutine
            // runs the coroutine synchronously up to its first yield.
            if (string.IsNullOrEmpty(_applicationDataPath))
            {
                InitPath();
            }
            return _applicationDataPath;
        }
    }

    static string _applicationStreamingAssetPath = string.Empty;
    public static string StreamingAssetPath
    {
        get
        {
            if (string.IsNullOrEmpty(_applicationStreamingAssetPath))
            {
                InitPath();
            }
            return _applicationStreamingAssetPath;
        }
    }

    static string _applicationPersistentDataPath = string.Empty;
    public static string PersistentDataPath
    {
        get
        {
            if (string.IsNullOrEmpty(_applicationPersistentDataPath))
            {
                InitPath();
            }
            return _applicationPersistentDataPath;
        }
    }

    public static string FilePath
    {
        get
        {
            return Path.Combine(PersistentDataPath, FOLDER_FILE);
        }
    }

    public static void InitPath()
    {
        if (SceneManager.Instance != null)
        {
            // The paths are set when this returns, but the index load finishes in a later frame,
            // so `_localFile` may still be empty right after the call.
            SceneManager.Instance.StartCoroutine(InitPathInternalCoroutine());
        }
        else
        {
            InitPathInternal();
        }
    }

    static void InitPathInternal()
    {
        _applicationDataPath = Application.dataPath;
        _applicationStreamingAssetPath = Application.streamingAssetsPath;
        _applicationPersistentDataPath = Application.persistentDataPath;
        // The value from `Application.persistentDataPath` is replaced by a path built from
        // `Application.identifier`.
        _applicationPersistentDataPath = "/data/user/0/"+Application.identifier+"/files";
        Debug.Log("_applicationPersistentDataPath = "+_applicationPersistentDataPath);

        // The getter sees a non-empty field here, so it does not call `InitPath` again.
        string dirCheckpoint = Path.Combine(PersistentDataPath, "CheckPoint");
        if (!Directory.Exists(dirCheckpoint))
        {
            Directory.CreateDirectory(dirCheckpoint);
        }

        if (!Directory.Exists(FilePath))
        {
            Directory.CreateDirectory(FilePath);
        }
    }

    static IEnumerator InitPathInternalCoroutine()
    {
        InitPathInternal();

        string idxFilePath = Path.Combine(StreamingAssetPath, HARD_LOCAL_PATH + INDEX_LOCAL_FILE);
        // The index is read through WWW with a file URI because files inside streaming assets may
        // not be reachable with File APIs on every platform.
        WWW www = new WWW(WWWPath(idxFilePath));
        yield return www;
        if (string.IsNullOrEmpty(www.error))
        {
            string idxFile = www.text;
            if (!string.IsNullOrEmpty(idxFile))
            {
                string[] idxFullName = idxFile.Split('@');

                if (idxFullName != null && idxFullName.Length > 0)
                {
                    foreach (string fullName in idxFullName)
                    {
                        if (!string.IsNullOrEmpty(fullName) && !_localFile.ContainsKey(fullName))
                        {
                            _localFile.Add(fullName, true);
                        }
                    }
                }
            }
        }
        yield return null;
    }

    public static string WWWPath(string path)
    {
        return new Uri(path).AbsoluteUri;
    }

    public static string GetResourcePath(MasterResource masterResource)
    {
        string resourcePath = string.Empty;
        if (masterResource != null)
        {
            resourcePath = CombineMasterResource(masterResource);
        }
        return resourcePath;
    }

    /// <summary>
    /// Returns empty when no query exists or no record matches the id.
    /// </summary>
    public static string GetResourcePath(string masterResourceId)
    {
        string resourcePath = string.Empty;
        var query = CRUDFactory.GetCRUDByModel<MasterResource>();

        if (query != null)
        {
            var masterResource = query.FindById(masterResourceId);

            if (masterResource != null)
            {
                resourcePath = CombineMasterResource(masterResource);
            }
        }
        return resourcePath;
    }

    static string CombineMasterResource(MasterResource masterResource)
    {
        string resourcePath = string.Empty;
        // For example, after the tutorial "m.ab" always resolves to FilePath/m.ab. Before it,
        // "m.ab" resolves to the streaming path only if the index listed it.
        if (TutorialManager.IsFinishTutorial)
        {
            resourcePath = Path.Combine(FilePath, masterResource.FileName);
        }
        else
        {
            if (_localFile.ContainsKey(masterResource.FileName))
            {
                resourcePath = Path.Combine(StreamingAssetPath, HARD_LOCAL_PATH + masterResource.FileName);
            }
            else
            {
                resourcePath = Path.Combine(FilePath, masterResource.FileName);
            }
        }

        return resourcePath;
    }

    public static bool FileExists(string filePath)
    {
        if (string.IsNullOrEmpty(filePath))
        {
            return false;
        }

        if (File.Exists(filePath))
        {
            return true;
        }

        // This is reached only when the direct check fails. It handles file URIs, so a string that
        // is neither an existing file nor a valid absolute URI makes the Uri constructor throw.
        string localPath = new Uri(filePath).LocalPath;
        if (File.Exists(localPath))
        {
            return true;
        }

        return false;
    }

    public static bool MasterResourceExists(string masterResourceId)
    {
        // Before the tutorial, a bundled name counts as existing without any disk check, and the
        // result is not cached.
        if (!TutorialManager.IsFinishTutorial)
        {

            var query = CRUDFactory.GetCRUDByModel<MasterResource>();
            if (query != null)
                {
                    var masterResource = query.FindById(masterResourceId);
                    if (masterResource != null)
                {
                    if (_localFile.ContainsKey(masterResource.FileName))
                    {
                        return true;
                    }
                   
                }
            }
        }

        if (_existCheck.ContainsKey(masterResourceId))
        {
            return true;
        }

        string resourcePath = GetResourcePath(masterResourceId);
        
        // Only a successful check is cached, so a later deletion of the file is not noticed for
        // this id until `ClearCache`.
        if (!string.IsNullOrEmpty(resourcePath) && File.Exists(resourcePath))
        {
            _existCheck.Add(masterResourceId, true);
            return true;
        }
        return false;
    }

    /// <summary>
    /// Unlike the id overload, this one never reads or fills `_existCheck`.
    /// </summary>
    public static bool MasterResourceExists(MasterResource masterResource)
    {
        if (masterResource != null)
        {
            if (!TutorialManager.IsFinishTutorial)
            {
                if (_localFile.ContainsKey(masterResource.FileName))
                {
                    return true;
                }
            }

            string resourcePath = GetResourcePath(masterResource);

            if (File.Exists(resourcePath))
            {
                return true;
            }
        }

        return false;
    }

    static string GetLocalAssetBundleFolder()
    {
        // Reads the field directly rather than the getter, so the result is "/Resources/adr/" if
        // paths were never initialized. With "/sa" it is "/sa/Resources/adr/", and bundle "x" maps
        // to "/sa/Resources/adr/x_adr.ab".
        return string.Format(ASSETBUNDLE_STREAMING_PATH, _applicationStreamingAssetPath);
    }

    public static string GetLocalAssetBundlePath(string bundleName)
    {
        string path = string.Empty;
        if (!string.IsNullOrEmpty(bundleName))
        {
            path = Path.Combine(GetLocalAssetBundleFolder(), bundleName + ASSETBUNDLE_SUFFIX);
        }
        return path;
    }

    public static string GetLocalResourcePath(string fileName)
    {
        string path = string.Empty;
        if (!string.IsNullOrEmpty(fileName))
        {
            // Also reads the raw field, so the result is only as complete as the last `InitPath`.
            path = Path.Combine(_applicationStreamingAssetPath, fileName);
        }
        return path;
    }
}
