// Stand-in for the LWF runtime (LWFObject, global namespace): the component that loads an LWF animation and plays it
// on its GameObject. Load builds the LWFInstance at once (nothing is read from the path) and runs the load callbacks;
// Update advances it by Time.deltaTime while the GameObject is active. Nothing is drawn.
using System;
using System.Collections.Generic;
using LWF;
using UnityEngine;

public class LWFObject : MonoBehaviour
{
    private static Func<string, byte[]> s_dataLoader;
    private static Func<string, Texture2D> s_textureLoader;
    private static Action<Texture2D> s_textureUnloader;

    private readonly List<Action<LWFObject>> _loadCallbacks = new List<Action<LWFObject>>();

    /// <summary>The loaded animation (null before Load).</summary>
    public LWFInstance lwf;

    /// <summary>True from Load until the object is destroyed; the game also clears it itself.</summary>
    public bool isAlive;

    private string _path;
    private Camera _camera;
    private bool _autoUpdate = true;
    private float _alpha = 1f;

    /// <summary>Sets the loaders used to read .lwf data and textures (kept; nothing is read).</summary>
    public static void SetLoader(Func<string, byte[]> lwfDataLoader = null, Func<string, Texture2D> textureLoader = null, Action<Texture2D> textureUnloader = null)
    {
        s_dataLoader = lwfDataLoader;
        s_textureLoader = textureLoader;
        s_textureUnloader = textureUnloader;
    }

    public bool Load(string path, string texturePrefix = "", string fontPrefix = "", float zOffset = 0f, float zRate = 1f, int renderQueueOffset = 0, Camera camera = null, bool autoUpdate = true, bool reload = false)
    {
        if (lwf != null)
        {
            lwf.Destroy();
        }
        _path = path;
        _camera = camera;
        _autoUpdate = autoUpdate;
        string movieName = path ?? "";
        int slash = movieName.LastIndexOf('/');
        if (slash >= 0)
        {
            movieName = movieName.Substring(slash + 1);
        }
        lwf = new LWFInstance(movieName);
        lwf.alpha = _alpha;
        isAlive = true;
        foreach (Action<LWFObject> callback in _loadCallbacks.ToArray())
        {
            callback(this);
        }
        return true;
    }

    public bool Load(string path, string texturePrefix, Camera lwfCam)
    {
        return Load(path, texturePrefix, "", 0f, 1f, 0, lwfCam);
    }

    /// <summary>Runs the callback after each Load (at once when already loaded).</summary>
    public void AddLoadCallback(Action<LWFObject> callback)
    {
        if (callback == null)
        {
            return;
        }
        _loadCallbacks.Add(callback);
        if (lwf != null)
        {
            callback(this);
        }
    }

    public void SetAlpha(float alpha)
    {
        _alpha = alpha;
        if (lwf != null)
        {
            lwf.alpha = alpha;
        }
    }

    private void Update()
    {
        if (lwf != null && _autoUpdate)
        {
            lwf.Exec(Time.deltaTime);
        }
    }

    private void OnDestroy()
    {
        isAlive = false;
        if (lwf != null)
        {
            lwf.Destroy();
        }
        _loadCallbacks.Clear();
    }
}
