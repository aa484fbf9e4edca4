/*
 * Loads textures from local asset bundles or local resource files in a coroutine and hands each
 * result to the caller's callback. Loaded textures are cached by file name, so a later request
 * with caching on gets the texture back at once. Names requested as tutorial images are also
 * recorded, so ClearTutorialImage can destroy just those entries, while DestroyCache and
 * DestroyCacheTip empty the whole cache. The sprite helpers wrap the texture loader and always
 * load a plain resource, not a bundle and not a tutorial image.
 */
using UnityEngine;
using BriteLix;
using System.Collections.Generic;
using System.Collections;
using System;

public class StreamingTextureManager : Singleton<StreamingTextureManager> {

    public static string PREFIX = "BUILD-IN";

    private Dictionary<string, Texture2D> dictCache = new Dictionary<string, Texture2D> ();
    /// <summary>
    /// Every tutorial request appends its name, including duplicates and cache hits; ClearCacheById
    /// skips names that are already gone.
    /// </summary>
    private List<string> listTutorial = new List<string>();

    public StreamingTextureManager(){
    }

    public void LoadStreamingAssetToTexture(string fileName, Action<Texture2D> action, bool isAssetBundle = true, bool isTutorial = false, bool isCache = true){
        if (isTutorial) {
            listTutorial.Add (fileName);
        }
        Texture2D tex = null;
        // On a cache hit the callback runs synchronously, before this method returns; a null
        // callback is allowed.
        if (isCache && dictCache.TryGetValue (fileName, out tex)) {
            if (action != null) {
                action(tex);
            }
            return;
        }
        try{
            // Two requests for the same uncached name both start a load; the later result is not
            // cached because the key already exists, but it is still passed to its own callback.
            StartCoroutine (LoadTextureByName (fileName, action, isAssetBundle, isCache));   
        }catch {
            Debug.LogError (fileName);
        }
    }

    public void LoadLocalImageToSprite(string filename, Action<Sprite> action, bool isCache = true)
    {
        this.LoadStreamingAssetToTexture(filename, delegate(Texture2D texture)
        {
            // The sprite spans the whole texture, with its pivot at Vector2.zero, the bottom-left
            // corner.
            Sprite sprite = SpriteUtil.Create(texture, new Rect(0f, 0f, (float) texture.width, (float) texture.height), Vector2.zero);
            action(sprite);
        }, false, false, isCache);
    }

    public void ClearTutorialImage(){
        if (listTutorial.Count > 0) {
            for(int i = 0; i < listTutorial.Count; ++i){
                ClearCacheById (listTutorial [i]);
            }
        }
        listTutorial.Clear ();
    }

    private void Update(){

    }

    private IEnumerator LoadTextureByName(string fileName , Action<Texture2D> action , bool isAssetBundle = true, bool isCache = true)
    {
        string fullPath = isAssetBundle ? PathHelper.GetLocalAssetBundlePath (fileName) : PathHelper.GetLocalResourcePath(fileName);
        string uriPath = PathHelper.WWWPath (fullPath);
        WWW www = new WWW (uriPath);
        yield return www;
        // On error only a log line is written and the callback is not called.
        if (www.error != null) {
            Logger.Log ("Load Error: "+fileName);
        } else {
            // For a bundle the texture is the bundle's mainAsset cast with as, which gives null
            // when that asset is not a Texture2D.
            var tex = isAssetBundle ? www.assetBundle.mainAsset as Texture2D : www.texture;
            if (!dictCache.ContainsKey (fileName) && isCache) {
                dictCache.Add (fileName, tex);
            }
            if (action != null) {
                action (tex);
            }
            if (www.isDone && isAssetBundle) {
                // Unload(false) releases the bundle but keeps the assets already loaded from it,
                // so the cached texture stays usable.
                www.assetBundle.Unload (false);
            }
            if (www != null && www.isDone) {
                www.Dispose ();
            }
        }
    }

    public void DestroyCache(){
        foreach (KeyValuePair<string,Texture2D> pair in dictCache) {
            var tex = pair.Value;
            if (tex != null) {
                DestroyImmediate (tex, true);
                tex = null;
            }
        }
        dictCache.Clear ();
    }


    public static StreamingTextureManager Instance
    {
        set
        {
            Singleton<StreamingTextureManager>.mInstance = (StreamingTextureManager) value;
        }
        get
        {
            return (StreamingTextureManager) Singleton<StreamingTextureManager>.mInstance;
        }
    }

    public void ClearCacheById(string id){
        Texture2D tex = null;
        if (this.dictCache.TryGetValue(id, out tex)) {
            if (tex != null) {
                DestroyImmediate (tex, true);
                tex = null;
            }
            dictCache.Remove (id);      
        }
    }

    public void DestroyCacheTip()
    {
        foreach (KeyValuePair<string, Texture2D> pair in dictCache)
        {
            Texture2D tex = pair.Value;
            // The default background keeps its texture, but its entry is still dropped by the
            // Clear below.
            if (tex != null && pair.Key != "Images/BGScene/img_default.jpg")
            {
                DestroyImmediate(tex, true);

            }
        }
        dictCache.Clear();
    }

    public void LoadLocalImageToSprite(string filename, Action<Sprite> action, Vector2 pivor, bool isCache = true)
    {
        this.LoadStreamingAssetToTexture(filename, delegate(Texture2D texture)
        {
            Sprite sprite = SpriteUtil.Create(texture, new Rect(0f, 0f, (float)texture.width, (float)texture.height), pivor);
            action(sprite);
        }, false, false, isCache);
    }
}
