/*
 * Turns resource ids into sprites. Each id is looked up in the MasterResource table, its texture
 * is downloaded through WWWService, and both textures and sprites are cached by id.
 * LoadResourceToSprite checks the sprite cache, then the texture cache, then joins or starts a
 * download. Concurrent requests for the same id are merged into one multicast callback in
 * dictLoading, which fires and is removed when the texture arrives or fails. DestroyCache and
 * ClearCacheById destroy the same cached objects that were handed out to callers.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using AppData;
using BriteLix;
using UnityEngine;


public class TextureTipManager : Singleton<TextureTipManager>
{
    /// <summary>
    /// Textures by resource id, filled by LoadTexture's completion handler when isCache is true.
    /// </summary>
    Dictionary<string, Texture2D> dictCache = new Dictionary<string, Texture2D>();
    /// <summary>
    /// Sprites by resource id. The sprite cache is checked before isTrim is considered, so the
    /// first sprite created for an id is returned for later requests whatever their isTrim value.
    /// </summary>
    Dictionary<string, Sprite> spriteCache = new Dictionary<string, Sprite>();
    /// <summary>
    /// Callbacks waiting on a download, one combined delegate per id. A key being present means a
    /// download for that id is already running.
    /// </summary>
    Dictionary<string, Action<Sprite>> dictLoading = new Dictionary<string, Action<Sprite>>();

    /// <summary>
    /// Fetched from the factory on every access. It may be null, which LoadTexture treats as a
    /// missing resource.
    /// </summary>
    CRUD<MasterResource> crud
    {
        get
        {
            return CRUDFactory.GetCRUDByModel<MasterResource>();
        }
    }

    /// <summary>
    /// Hides the base Instance and returns the shared mInstance field cast to this type.
    /// </summary>
    public static new TextureTipManager Instance
    {
        get { return (TextureTipManager)mInstance; }
        set { mInstance = value; }
    }

    public void LoadResourceToSprite(string resourceId, Action<Sprite> action, bool isTrim = false)
    {
        if (resourceId != null)
        {
            Sprite cacheSprite;
            // Cache hits are delivered synchronously, before this method returns.
            if (spriteCache.TryGetValue(resourceId, out cacheSprite))
            {
                action(cacheSprite);           
                return;
            }

            Texture2D cacheTexture;
            if (dictCache.TryGetValue(resourceId, out cacheTexture) && cacheTexture != null)
            {
                var sprite = cacheSprite;
                if (isTrim)
                {
                    sprite = LoadTexture(cacheTexture);
                }
                else
                {
                    sprite = SpriteUtil.Create(cacheTexture, new Rect(0, 0, cacheTexture.width, cacheTexture.height), Vector2.zero);
                }
                
				action(sprite);

                if (!spriteCache.ContainsKey(resourceId))
                {
                    spriteCache.Add(resourceId, sprite);
                }
                return;
            }

            // A second request for an id already loading is appended to the delegate and receives
            // the same sprite. Its own isTrim has no effect.
            if (dictLoading.ContainsKey(resourceId))
            {
                dictLoading[resourceId] += action;
                return;
            }

            dictLoading.Add(resourceId, action);
            StartCoroutine(LoadTextureAndCreateSprite(resourceId, action, isTrim));
        }
        else
        {
            // A null id reports a null sprite immediately.
            action(null);
        }
    }

    IEnumerator LoadTextureAndCreateSprite(string resourceId, Action<Sprite> action, bool isTrim)
    {
        Action<Texture2D> onTextureLoaded = delegate (Texture2D texture)
        {
            if (texture != null)
            {
                Sprite sprite;
                if (isTrim)
                {
                    sprite = LoadTexture(texture);
                }
                else
                {
                    sprite = SpriteUtil.Create(texture, new Rect(0, 0, texture.width, texture.height), Vector2.zero);
                }
                
				if (!spriteCache.ContainsKey(resourceId))
				{
					spriteCache.Add(resourceId, sprite);
				}
                // The sprite is cached before the merged delegate runs, so a callback that
                // requests the same id again hits the cache instead of starting a new download.
                dictLoading[resourceId](sprite);
                dictLoading.Remove(resourceId);
            }
			else
			{
				dictLoading[resourceId](null);
				dictLoading.Remove(resourceId);         
            }
        };
        // LoadTexture calls back synchronously when the resource is missing, or later once a
        // download finishes.
        yield return StartCoroutine(LoadTexture(resourceId, onTextureLoaded));
    }



    IEnumerator LoadTexture(string resourceId, Action<Texture2D> action, bool isCache = true)
    {
        // Error details are dropped: any download failure reports a null texture, which releases
        // the waiting callbacks with null.
        Action<Action, Error, string> onErrorGUI = delegate (Action a, Error e, string err)
        {
            action(null);
        };

        Action<string, Texture2D> OnComplete = delegate (string str, Texture2D texture)
        {
            // Only the first texture for an id is kept. With isCache false, the texture is passed
            // on without being stored.
            if (isCache && !dictCache.ContainsKey(resourceId))
            {
                dictCache.Add(resourceId, texture);
            }
            action(texture);
        };

        MasterResource resource = null;
        if (crud != null)
        {
            resource = crud.FindById(resourceId);
        }

        // An id absent from the MasterResource table, or an unavailable table, reports null
        // without starting a download.
        if (resource != null)
        {
            GetTexture2D(resource, OnComplete, onErrorGUI);
            yield break;
        }
        else
        {
            action(null);
            yield break;
        }
    }


    public void GetTexture2D(MasterResource dlResource, Action<string, Texture2D> onComplete, Action<Action, Error, string> onErrorGUI)
    {
        Action<string, WWW> deleoWWW = delegate (string id, WWW www)
        {
            Instance.StartCoroutine(FetchTexture2DInternal(id, www, onComplete));
        };

        Instance.StartCoroutine(WWWService.FetchResource(dlResource, deleoWWW, onErrorGUI));
    }

    static IEnumerator FetchTexture2DInternal(string id, WWW www, Action<string, Texture2D> onComplete)
    {

        // The texture is read and delivered first. The WWW is removed from WWWService only after a
        // one-frame wait.
        onComplete(id, www.texture);
        yield return null;
        WWWService.RemoveCompletedWWW(www);

    }

    private void Update()
    {

    }



    /// <summary>
    /// Destroys every cached texture and sprite and empties both caches. Downloads still listed in
    /// dictLoading are not cancelled, and their results will refill the caches.
    /// </summary>
    public void DestroyCache()
    {
        foreach (KeyValuePair<string, Texture2D> entry in dictCache)
        {
            var imgTexture = entry.Value;
            if (imgTexture != null)
            {
                DestroyImmediate(imgTexture, true);
                imgTexture = null;
            }
        }


        foreach (KeyValuePair<string, Sprite> entry in spriteCache)
        {
            var sprite = entry.Value;
            if (sprite != null)
            {
                DestroyImmediate(sprite, true);
                sprite = null;
            }
        }

        dictCache.Clear();
        spriteCache.Clear();
    }

    /// <summary>
    /// Removes one id from both caches and destroys its texture and sprite. If the id is missing
    /// from a cache, that cache is left unchanged.
    /// </summary>
    public void ClearCacheById(string id)
    {
        Texture2D tmpTexture;
        if (dictCache.TryGetValue(id, out tmpTexture))
        {
            DestroyImmediate(tmpTexture, true);
            tmpTexture = null;
            dictCache.Remove(id);
        }

        Sprite tmpSprite;
        if (spriteCache.TryGetValue(id, out tmpSprite))
        {
            DestroyImmediate(tmpSprite, true);
            tmpSprite = null;
            spriteCache.Remove(id);
        }
    }

    /// <summary>
    /// Scans at most the bottom 300 rows for the first pixel with non-zero alpha and starts the
    /// sprite at that row. Example: width 100, first opaque pixel at index 2530 gives offset 25.
    /// Images shorter than 300 pixels are scanned over their full height.
    /// </summary>
    public Sprite LoadTexture(Texture2D texture)
    {
        if (texture != null)
        {
            int offset = Mathf.Min(300, texture.height);
            Color[] pixels = texture.GetPixels(0, 0, texture.width, offset);
            for (int i = 0; i < pixels.Length; ++i)
            {
                if (pixels[i].a != 0)
                {
                    // GetPixels returns rows from the bottom up, left to right, so dividing the
                    // flat index by the width gives the row.
                    offset = i / texture.width;
                    break;
                }
            }
            // If no opaque pixel is found offset stays at the scanned height, so up to 300 rows are dropped.
            return SpriteUtil.Create(texture, new Rect(0, offset, texture.width, texture.height - offset), new Vector2());
        }
        // A null texture yields a null sprite.
        return null;
    }
}
