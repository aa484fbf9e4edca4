/*
 * Turns resource ids into textures and sprites and caches both. An id is looked up in the
 * MasterResource table and fetched through WWWTexture2DService; textures go into dictCache and the
 * sprites built from them into spriteCache. Requests for an id that is already loading are merged
 * in dictLoading, so one load serves every waiting callback. Sprites assigned in the inspector are
 * registered under PREFIX plus their name at Start and again after DestroyCache. Backgrounds come
 * either from a mapped resource id or from a file under BG_FOLDER loaded through
 * StreamingTextureManager.
 */
using UnityEngine;
using BriteLix;
using System.Collections.Generic;
using System;
using System.Collections;
using AppData;

public class TextureManager : Singleton<TextureManager> {

    public static string PREFIX = "BUILD-IN";

    private const string BG_FOLDER = "Images/BGScene";

    private const string BG_EXT = ".jpg";

    private CRUD<MasterResource> crud = CRUDFactory.GetCRUDByModel<MasterResource>();

    private Dictionary<string, Texture2D> dictCache = new Dictionary<string, Texture2D> ();

    private Dictionary<string, Sprite> spriteCache = new Dictionary<string, Sprite> ();

    /// <summary>
    /// Holds one combined callback per id that is loading; the entry exists from the first request
    /// until the load ends, with or without a texture.
    /// </summary>
    private Dictionary<string, Action<Sprite>> dictLoading = new Dictionary<string, Action<Sprite>> ();

    /// <summary>
    /// Ids that ClearDialogTexture will later destroy and remove from both caches.
    /// </summary>
    private List<string> listDialogSprite = new List<string> ();

    /// <summary>
    /// spriteList and spriteName are parallel: spriteName needs at least as many entries as
    /// spriteList, matched by index.
    /// </summary>
    public List<Sprite> spriteList;
    public List<string> spriteName;

    public TextureManager(){
    }

    public static TextureManager Instance
    {
        set
        {
            Singleton<TextureManager>.mInstance = (TextureManager) value;
        }
        get
        {
            return (TextureManager) Singleton<TextureManager>.mInstance;
        }
    }

    public void Start() {
        if (spriteList != null)
        {
            for(int i=0; i<spriteList.Count; ++i)
            {
                // The check is on the sprite, not the key, so a sprite listed twice is registered
                // once; the same name given with two different sprites would make Add throw.
                if (!spriteCache.ContainsValue(spriteList[i])) {
                    spriteCache.Add(PREFIX + spriteName[i], spriteList[i]);
                }
            }
        }
    }

    /// <summary>
    /// The default pivot is (0,0) and the default border is zero; a nonzero border builds a
    /// full-rect sprite at 100 pixels per unit with that border.
    /// </summary>
    public void LoadResourceToSprite(string resourceId, Action<Sprite> action, bool isDialog = false, Vector2 pivotVector = new Vector2 (), Vector4 border = new Vector4 ()){
        if (resourceId != null) {
            if (isDialog && !listDialogSprite.Contains (resourceId)) {
                listDialogSprite.Add (resourceId);
            }
            Sprite sprite;
            // Lookup order is the sprite cache, then the texture cache, then a load already
            // running, then a new load; the first two call back synchronously.
            if (spriteCache.TryGetValue (resourceId, out sprite)) {
                action (sprite);
                return;
            }
            Texture2D texture2D = null;
            if (dictCache.TryGetValue (resourceId, out texture2D))
            {
                if (!spriteCache.ContainsKey (resourceId)) {
                    if (new Vector4 () != border) {
                        sprite = Sprite.Create(texture2D, new Rect(0f, 0f, (float) texture2D.width, (float) texture2D.height), pivotVector, 100f, 0u, SpriteMeshType.FullRect, border);
                    } else {
                        sprite = SpriteUtil.Create(texture2D, new Rect(0f, 0f, (float) texture2D.width, (float) texture2D.height), pivotVector);
                    }
                    spriteCache.Add (resourceId, sprite);
                } else {
                    spriteCache.TryGetValue (resourceId, out sprite);
                }
                action (sprite);
                return;
            }
            if (dictLoading.ContainsKey (resourceId)) {
                // For example, two requests for id A before it loads: the first registers its
                // callback and starts the coroutine, the second is appended here, and both receive
                // the same sprite, built with the first request's pivot and border.
                dictLoading[resourceId] += action;
                return;
            } else {
                dictLoading.Add (resourceId, action);
            }
            StartCoroutine (LoadTextureAndCreateSprite (resourceId, action, pivotVector, border));
        } else {
            Logger.Log ("Resource id null");
            // A null id calls back with null at once.
            action (null);
        }
    }

    public void LoadTexture(string resourceId, Action<Texture2D> action, bool isCache = true){
        StartCoroutine (LoadTextureInternal (resourceId, action, isCache));
    }

    private string GetBackgroundPath(ContextBackgroundType bgType){
        // For example, a value named Day gives Images/BGScene/day.jpg.
        return BG_FOLDER + "/" + bgType.ToString().ToLower () + BG_EXT;
    }

    public void LoadBackgroundImage(ContextBackgroundType backgrountType, Action<Texture2D> action, bool isCache){
        // Mapped backgrounds go through the resource table; any other type is loaded as a local
        // file.
        if (GameDefine.BACKGROUND.ContainsKey (backgrountType)) {
            string resourceId = GameDefine.BACKGROUND [backgrountType];
            Instance.LoadTexture (resourceId, action, isCache);
        } else {
            string fileName = GetBackgroundPath (backgrountType);
            StreamingTextureManager.Instance.LoadStreamingAssetToTexture (fileName, action, false, false, isCache);
        }
    }

    public void LoadBackgroundImageToSprite(ContextBackgroundType backgrountType, Action<Sprite> action, bool isCache){
        LoadBackgroundImage (backgrountType, delegate(Texture2D texture) {
            // A missing texture is passed on as a null sprite.
            if (texture == null) {
                action(null);
                return;
            }
            Sprite sprite = SpriteUtil.Create(texture, new Rect(0f, 0f, (float) texture.width, (float) texture.height), Vector2.zero);
            action(sprite);
        }, isCache);
    }

    private IEnumerator LoadTextureAndCreateSprite(string resourceId, Action<Sprite> action, Vector2 pivot, Vector4 border = new Vector4 ()){
        Action<Texture2D> onTextureLoaded = delegate(Texture2D texture) {
            if (null != texture) {
                Sprite sprite = null;
                if (!spriteCache.ContainsKey (resourceId)) {
                    if (new Vector4 () != border) {
                        sprite = Sprite.Create(texture, new Rect(0f, 0f, (float) texture.width, (float) texture.height), pivot, 100f, 0u, SpriteMeshType.FullRect, border);
                    } else {
                        sprite = SpriteUtil.Create(texture, new Rect(0f, 0f, (float) texture.width, (float) texture.height), pivot);
                    }
                    spriteCache.Add (resourceId, sprite);
                } else {
                    // If a sprite for this id was cached meanwhile, the new texture is destroyed
                    // and the cached sprite is returned.
                    DestroyImmediate (texture, true);
                    texture = null;
                    spriteCache.TryGetValue (resourceId, out sprite);
                }
                // Calling the combined delegate notifies every merged request; removing the entry
                // lets a later request start a new load.
                dictLoading [resourceId] (sprite);
                dictLoading.Remove (resourceId);
            } else {
                Debug.LogWarning ("Load texture null , resourceId = " + resourceId);
                dictLoading [resourceId] (null);
                dictLoading.Remove (resourceId);
            }
        };
        yield return StartCoroutine (LoadTextureInternal (resourceId, onTextureLoaded));
    }

    private IEnumerator LoadTextureInternal(string resourceId, Action<Texture2D> action, bool isCache = true){
        
        Action<Action, Error, string> errorHandler =
            (Action a, Error e, string err) =>
        {
            Debug.LogWarning("Error load resource "+err+"resourceId = "+resourceId);
            // Failures call back with null, so the sprite path still clears its dictLoading entry.
            action(null);
        };

        Action<string, Texture2D> savePic = (string str, Texture2D texture) =>
        {
            if (isCache && !dictCache.ContainsKey(resourceId))
            {
                dictCache.Add(resourceId, texture);
            }
            action(texture);
        };

        MasterResource masterResource = crud.FindById(resourceId);
        if(masterResource != null) {
            // The cache is checked only after the table lookup, so an id missing from the table
            // yields null even if it is cached.
            if (isCache && dictCache.ContainsKey (resourceId)) {
                action(dictCache [resourceId]);
                yield break;
            }
            WWWTexture2DService.GetTexture2D(masterResource, savePic, errorHandler);
        } else {
            action(null);
        }
    }

    private void Update(){

    }

    public void DestroyCache(){
        foreach (KeyValuePair<string,Texture2D> pair in dictCache) {
            var tex = pair.Value;
            if (tex != null) {
                DestroyImmediate (tex, true);
                tex = null;
            }
        }
        foreach (KeyValuePair<string,Sprite> pair in spriteCache) {
            Sprite sprite = pair.Value;
            // Sprites from spriteList are skipped so the inspector assets survive; any other
            // sprite has its texture and itself destroyed.
            if (sprite != null&&!spriteList.Contains(sprite)) {
                DestroyImmediate (sprite.texture, true);
                DestroyImmediate (sprite, true);
                sprite = null;
            }
        }
        dictCache.Clear ();
        spriteCache.Clear ();
        // The inspector sprites are registered again, so PREFIX ids still resolve after a full
        // clear.
        if (spriteList != null)
        {
            for(int i=0; i<spriteList.Count; ++i)
            {
                if (!spriteCache.ContainsKey(PREFIX + spriteName[i])) {
                    spriteCache.Add(PREFIX + spriteName[i], spriteList[i]);
                }
            }
        }
    }

    public void ClearDialogTexture(){
        for (int i = 0; i < listDialogSprite.Count; ++i) {
            // Each dialog id loses both its texture and its sprite.
            ClearCacheById (listDialogSprite [i]);
        }
        listDialogSprite.Clear ();
    }

    public void ClearCacheById(string id){
        Texture2D tex = null;
        if (this.dictCache.TryGetValue(id, out tex)) {
            DestroyImmediate (tex, true);
            tex = null;
            dictCache.Remove (id);      
        }
        Sprite sprite = null;
        if (this.spriteCache.TryGetValue(id, out sprite)) {
            DestroyImmediate (sprite, true);
            sprite = null;
            spriteCache.Remove (id);      
        }
    }
}
